using System.IO;
using System.Reflection;
using System.Xml.Linq;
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
