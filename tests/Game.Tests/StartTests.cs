/*
 * Play starts the game the way the host does and records what follows, and StartTests uses it to
 * check startup, scene changes, the timer, alerts and current island handling. Start resets the
 * test game, registers scene callbacks that log each root name into Levels, and registers
 * Bootstrap so its load builds the GUI root and adds the Spy mediator. It then loads Bootstrap and
 * waits for onSceneLoadComplete. Spy adds each notification it hears to Seen, paired with the
 * navigation load progress at that moment. Until and Go step frames while watching Seen, so Levels
 * and Seen are shared static state that Start clears.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using view.components.gui;
using view.components.sound;

/// <summary>
/// The game started as the host starts it: the Bootstrap scene's GUI root wakes MainGui, which starts
/// Main. Records the scenes loaded and the notifications sent (with the load progress at each).
/// </summary>
public static class Play
{
	public static readonly List<string> Levels = new List<string>();
	public static readonly List<KeyValuePair<INotification, float>> Seen = new List<KeyValuePair<INotification, float>>();

	class Spy : Mediator
	{
		public Spy() : base("Spy", null) { }
		public override IList<string> ListNotificationInterests()
		{
			// Only these names are recorded, so any other notification is invisible to Seen.
			return new List<string> { "onInitializeComplete", "onSceneLoadStart", "teardownScene", "onSceneChanged", "onSceneModelsLoaded", "onSceneLoadComplete", "timer_update", "alert", "onLegoModelLoaded" };
		}
		public override void HandleNotification(INotification note)
		{
			// Progress is read when each notification arrives, which lets a test check that it
			// only grows during a scene change.
			Seen.Add(new KeyValuePair<INotification, float>(note, Facade.RetrieveProxy<NavigationProxy>().GetLoadProgress()));
		}
	}

	/// <summary>Given the persistent folder of an earlier run, what that run left there stays.</summary>
	public static IFacade Start(string persistentDataPath = null)
	{
		// A given persistent path is passed to Reset so files from an earlier run stay there.
		TestGame.Reset(persistentDataPath);
		Levels.Clear();
		Seen.Clear();
		foreach (string scene in new[] { "EmptyScene", "Frontpage", "About", "HomeIsland", "DesertIsland", "ModelBuilder" })
			Host.RegisterScene(scene, root => Levels.Add(root.name));
		Host.RegisterScene("Bootstrap", root =>
		{
			GameObject gui = new GameObject("GUI");
			// The GUI root is built inactive and its SoundManager and MainGui are added before
			// activation.
			gui.SetActive(false);
			gui.AddComponent<SoundManager>();
			gui.AddComponent<MainGui>().nessecaryEnabledObjects = new GameObject[0];
			gui.SetActive(true);
			// Spy is registered inside the Bootstrap load, in time to record onInitializeComplete,
			// the first name the start test expects.
			ApplicationFacade.Instance.RegisterMediator(new Spy());
		});
		Application.LoadLevel("Bootstrap");
		Until("onSceneLoadComplete");
		return ApplicationFacade.Instance;
	}

	public static IEnumerable<string> Names() { return Seen.Select(s => s.Key.Name); }

	/// <summary>Steps frames (at most 20 s) until the notification is sent once more.</summary>
	public static void Until(string name)
	{
		// Counts the sends so far, then steps up to 600 frames until the count grows, asserting
		// with the notification name if it never does.
		int count = Names().Count(n => n == name);
		for (int i = 0; i < 600 && Names().Count(n => n == name) == count; i++) Host.Step();
		Assert.True(Names().Count(n => n == name) > count, name + " not sent");
	}

	/// <summary>Changes scene as the game's senders do and waits until the scene is complete.</summary>
	public static void Go(string sceneId)
	{
		// Seen is cleared first so names and progress reflect only this change.
		Seen.Clear();
		ApplicationFacade.Instance.SendNotification("changeScene", new ChangeSceneVO { SceneId = sceneId });
		Until("onSceneLoadComplete");
	}
}

public class StartTests
{
	[Fact]
	public void StartLoadsTheSitemapThenTheFrontPage()
	{
		IFacade game = Play.Start();

		XDocument sitemap = game.RetrieveProxy<SitemapAndLoginProxy>().GetSitemap();
		Assert.Equal("1", sitemap.Descendants("version").First().Attribute("version").Value);
		Assert.Equal(new[] { "HomeIsland", "DesertIsland" }, game.RetrieveProxy<WorldProxy>().GetAllIslandIds());
		Assert.Equal(ModelEnum.CATEGORY.VEHICLE, game.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData("Car").category);
		Assert.All(new[] { "NavigationProxy", "SitemapAndLoginProxy", "LegoModelProxy", "WorldProxy", "PlayerProxy", "EconomyProxy", "AchivementProxy",
			"BuildStateProxy", "SaveLoadProxy", "UnlockCodeProxy", "TimerProxy", "PageDataProxy" }, name => Assert.True(game.HasProxy(name), name));

		// Startup sends no teardownScene, since no scene came before the front page.
		Assert.Equal(new[] { "onInitializeComplete", "onSceneLoadStart", "onSceneChanged", "onSceneModelsLoaded", "onSceneLoadComplete" }, Play.Names());
		Assert.Equal(new[] { "EmptyScene", "Frontpage" }, Play.Levels);
		Assert.True(game.HasMediator("FrontpageMediator") && game.HasMediator("SoundMediator") && game.HasMediator("MainGuiMediator"));
		// The GUI root outlived both loads, and its SoundManager is the game's one.
		Assert.True(MainGui.instance);
		Assert.Same(MainGui.instance.GetComponent<SoundManager>(), SoundManager.instance);
		// Exactly one SoundManager exists after both loads.
		Assert.Single(Object.FindObjectsOfType<SoundManager>());
	}

	[Fact]
	public void ALocalSitemapCopyThatIsNotXmlIsPassedOverAndTheStartGoesOn()
	{
		TestGame.Reset();
		// The local sitemap copy is truncated XML, and Start is given this persistent path so the
		// file stays in place.
		System.IO.File.WriteAllText(Config.localSitemapPath, "<?xml version=\"1.0\"?><sitemap><version version=\"2\"");

		IFacade game = Play.Start(Application.persistentDataPath);

		// Version 1, not the copy's 2, shows the copy was skipped.
		Assert.Equal("1", game.RetrieveProxy<SitemapAndLoginProxy>().GetSitemap().Descendants("version").First().Attribute("version").Value);
		Assert.Equal(new[] { "EmptyScene", "Frontpage" }, Play.Levels);
	}

	[Fact]
	public void ChangeSceneGoesThroughTheEmptySceneAndBack()
	{
		IFacade game = Play.Start();
		// Levels is cleared so only the scenes of this change are compared.
		Play.Levels.Clear();

		Play.Go("About");
		Assert.Equal(new[] { "EmptyScene", "About" }, Play.Levels);
		// The teardown body names the scene being left.
		Assert.Equal("Frontpage", ((SceneTearDownVO)Play.Seen.Single(s => s.Key.Name == "teardownScene").Key.Body).sceneId);
		Assert.False(game.HasMediator("FrontpageMediator"));
		Assert.True(game.HasMediator("AboutMediator"));
		float[] progress = Play.Seen.Select(s => s.Value).ToArray();
		// Progress never decreases across the change and ends at 1 to three decimal places.
		Assert.Equal(progress.OrderBy(p => p), progress);
		Assert.Equal(1f, progress.Last(), 3);

		Play.Go("Frontpage");
		Assert.Equal(new[] { "EmptyScene", "About", "EmptyScene", "Frontpage" }, Play.Levels);
		Assert.False(game.HasMediator("AboutMediator"));
		Assert.True(game.HasMediator("FrontpageMediator"));
	}

	[Fact]
	public void TheTimerTicksEveryTwoSecondsAndDoesNothingOffAnIsland()
	{
		Play.Start();
		Play.Seen.Clear();
		int logged = Host.Log.Count;

		// At the 600 frames to 20 s rate that Until assumes, 121 frames span just over 4 s, enough
		// for two ticks.
		Host.Run(121);

		Assert.Equal(2, Play.Names().Count(n => n == "timer_update"));
		Assert.DoesNotContain(Host.Log.Skip(logged), l => l.StartsWith("Error"));
	}

	[Fact]
	public void OnAnIslandTheTickMayHandOutADynamicMission()
	{
		IFacade game = Play.Start();
		Play.Go("HomeIsland");
		WorldProxy world = game.RetrieveProxy<WorldProxy>();
		// A House is set into slot s2 on the current island before frames run.
		world.currentIsland.SetModelBuild("s2", game.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData("House"), false);

		Host.Run(600);

		Assert.NotEmpty(world.currentIsland.GetDynamicMissions());
	}

	[Fact]
	public void AnAlertShowsItsMessage()
	{
		IFacade game = Play.Start();

		// An unknown node id raises an alert carrying the lookup's message.
		game.RetrieveProxy<NavigationProxy>().GetNodeById("Nowhere");

		Assert.Equal("NavigationProxy >> No element found in tree with id: Nowhere", Shown(Object.FindObjectOfType<Alert>()));
	}

	[Fact]
	public void TheAboutSceneOpensWithItsAlertAndGetsItsData()
	{
		Play.Start();
		int logged = Host.Log.Count;

		Play.Go("About");

		Assert.StartsWith("This is a test alert message from AboutMediator", Shown(Object.FindObjectOfType<Alert>()));
		// The last notification's body type is not named here, so its XMLData property is read
		// through reflection.
		object data = Play.Seen.Last().Key.Body;
		XDocument about = (XDocument)data.GetType().GetProperty("XMLData").GetValue(data);
		Assert.Equal("about", about.Root.Name.LocalName);
		Assert.DoesNotContain(Host.Log.Skip(logged), l => l.StartsWith("Error"));
	}

	static string Shown(Alert alert)
	{
		// Reads the alert's private message field, since the shown code offers no public way to
		// get it.
		return (string)typeof(Alert).GetField("message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(alert);
	}

	[Fact]
	public void MainStartsOnlyOnce()
	{
		IFacade game = Play.Start();

		// A second startup call followed by five frames must not initialize again or replace the
		// facade.
		Main.startup();
		Host.Run(5);

		Assert.Single(Play.Names(), n => n == "onInitializeComplete");
		Assert.Same(game, ApplicationFacade.Instance);
	}

	[Fact]
	public void AnIslandIdBecomesTheCurrentIslandBeforeItsSceneLoads()
	{
		IFacade game = Play.Start();
		string islandAtLoadStart = null;
		// EmptyScene is registered again to capture currentIslandId when it loads, which happens
		// before the island scene.
		Host.RegisterScene("EmptyScene", root => islandAtLoadStart = game.RetrieveProxy<WorldProxy>().currentIslandId);

		Play.Go("DesertIsland");

		Assert.Equal("DesertIsland", islandAtLoadStart);
		Assert.Equal("DesertIsland", Play.Levels.Last());
	}
}
