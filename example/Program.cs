// The host that starts the game, as the engine would: it loads the scene Bootstrap, whose GUI root
// carries the SoundManager and MainGui (MainGui.Awake starts Main), runs the frame loop until the
// game quits or for the frames given, and prints the log as it is written.
//   dotnet run --project example -- [frames] [scene id ...]
// Scene ids after the frame count are visited in turn, each two seconds after the scene before it
// has loaded, as a player would pick them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using model;
using model.vo;
using view.components.gui;
using view.components.sound;

class Program
{
	static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		Watch watch = null;
		Host.Reset();
		Host.EchoLog = true;
		Host.RegisterScene("Bootstrap", root =>
		{
			// The account objects, each its own persistent root, made before the GUI root so the
			// GUI mediator finds the external load interface when the game starts.
			GameObject external = new GameObject("ExternalLoadInterface", typeof(ExternalLoadInterface));
			new GameObject("CapeEndpointConfiguration").AddComponent<CapeEndpointConfiguration>().externalLoadInterface = external;
			new GameObject("CapeLegoID", typeof(CapeLegoID));
			GameObject gui = new GameObject("GUI");
			gui.SetActive(false);
			gui.AddComponent<SoundManager>();
			gui.AddComponent<UICamera>();
			gui.AddComponent<MainGui>().nessecaryEnabledObjects = new GameObject[0];
			gui.AddComponent<LevelLog>();
			gui.SetActive(true);
			watch = new Watch(args.Skip(1));
			ApplicationFacade.Instance.RegisterMediator(watch);
		});
		Application.LoadLevel("Bootstrap");
		for (int n = 0; n < frames && !Host.QuitRequested; n++)
		{
			Host.Step();
			watch.Visit();
		}
	}
}

// Writes what the game does into the log, and changes scene for the player. Made once the game has
// started, since a notifier takes the facade when it is built.
class Watch : Mediator
{
	readonly Queue<string> visits;
	int visitFrame = -1;

	public Watch(IEnumerable<string> visits) : base("Watch", null) { this.visits = new Queue<string>(visits); }

	public override IList<string> ListNotificationInterests()
	{
		return new List<string> { "onInitializeComplete", "onSceneLoadStart", "teardownScene", "onSceneChanged", "onSceneModelsLoaded", "onSceneLoadComplete", "timer_update", "alert" };
	}

	public override void HandleNotification(INotification note)
	{
		string line = "[frame " + Time.frameCount + "] " + note.Name;
		NavigationProxy navigation = Facade.RetrieveProxy<NavigationProxy>();
		switch (note.Name)
		{
			case "onInitializeComplete":
				XDocument sitemap = Facade.RetrieveProxy<SitemapAndLoginProxy>().GetSitemap();
				line += ": sitemap version " + sitemap.Descendants("version").First().Attribute("version").Value
					+ "; scenes " + Ids(sitemap, "scene") + "; models " + Ids(sitemap, "model") + "; islands " + Ids(sitemap, "island");
				break;
			case "onSceneLoadStart":
				line += " " + navigation.GetCurrentScene();
				break;
			case "teardownScene":
				line += " " + ((SceneTearDownVO)note.Body).sceneId;
				break;
			case "onSceneChanged":
			case "onSceneModelsLoaded":
				line += ", progress " + navigation.GetLoadProgress().ToString("0.##");
				break;
			case "onSceneLoadComplete":
				string mediator = navigation.GetNodeById(navigation.GetCurrentScene()).Attribute("mediator-class").Value.Split('.').Last();
				line += ", progress " + navigation.GetLoadProgress().ToString("0.##") + ": " + mediator + (Facade.HasMediator(mediator) ? " registered" : " missing");
				visitFrame = Time.frameCount + 60;
				break;
		}
		Debug.Log(line);
	}

	public void Visit()
	{
		if (visits.Count == 0 || Time.frameCount != visitFrame) return;
		SendNotification("changeScene", new ChangeSceneVO { SceneId = visits.Dequeue() });
	}

	static string Ids(XDocument sitemap, string element)
	{
		return string.Join(",", sitemap.Descendants(element).Select(e => e.Attribute("id").Value));
	}
}

// Writes each scene load into the log (it sits on the GUI root, which lasts).
class LevelLog : MonoBehaviour
{
	void OnLevelWasLoaded(int level) { Debug.Log("[frame " + Time.frameCount + "] scene " + Application.loadedLevelName + " loaded"); }
}
