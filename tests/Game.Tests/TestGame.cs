using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Xunit;

// The engine and the facade are singletons: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts every test on a fresh engine and a fresh facade, as a new run of the game would.
/// </summary>
public static class TestGame
{
	/// <summary>
	/// Given the persistent folder of an earlier run, what that run saved there stays.
	/// </summary>
	public static void Reset(string persistentDataPath = null)
	{
		Host.Reset(null, persistentDataPath);
		PureMVC.Patterns.Facade.Reset();
		// The model store is a plain singleton, made anew by a new run.
		typeof(utils.ModelResources).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Main starts once a run.
		typeof(Main).GetProperty("INITIALIZED").SetValue(null, false);
	}

	/// <summary>The sitemap the game ships.</summary>
	public static XDocument Sitemap()
	{
		return XDocument.Load(Path.Combine(Application.streamingAssetsPath, "sitemap.xml"));
	}
}

/// <summary>
/// Hears the notifications a test names, as a mediator of the game would.
/// </summary>
public class Listener : Mediator
{
	readonly string[] interests;
	public readonly List<INotification> heard = new List<INotification>();

	public Listener(params string[] interests) : base("Listener:" + string.Join(",", interests), null) { this.interests = interests; }
	public override IList<string> ListNotificationInterests() { return interests; }
	public override void HandleNotification(INotification note) { heard.Add(note); }
	public IEnumerable<T> Bodies<T>(string name) { return heard.Where(n => n.Name == name).Select(n => (T)n.Body); }
}
