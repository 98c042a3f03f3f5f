/*
 * Boots the game the way the host does and drives it through account and configuration scenarios,
 * checking panels, proxies, the host log and the loaded level. xUnit builds a new instance for
 * each test, so the constructor resets the game before every test and Dispose undoes what the test
 * changed. A test that goes online calls Online before Start, because the endpoint settings and
 * reachability it sets are read while the game starts. Start builds the Bootstrap scene and
 * advances play; after that the test presses panel handlers directly and uses Run to let frames
 * pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using model;
using UnityEngine;
using view.components.gui;
using view.components.sound;
using Xunit;

/// <summary>
/// Account jobs on a game started as the host starts it: the endpoint configuration, sign in and
/// out, the account's save and the parents' area, and the gates. Online runs talk to an HTTP
/// listener on this machine that the test points the game at through CapeEndpointSettings.
/// </summary>
public class AccountTests : IDisposable
{
	/// <summary>
	/// The static debug settings are captured before the test changes them, so Dispose can put them
	/// back for the next test.
	/// </summary>
	readonly bool overrideUrls = CapeEndpointSettings.DEBUG_OVERRIDE_URLS;
	readonly string configUrl = CapeEndpointSettings.DEBUG_CONFIG_URL;
	LocalServer server;
	FrontpagePanel front;
	ParentsPanel parents;

	public AccountTests()
	{
		TestGame.Reset();
	}

	public void Dispose()
	{
		CapeEndpointSettings.DEBUG_OVERRIDE_URLS = overrideUrls;
		CapeEndpointSettings.DEBUG_CONFIG_URL = configUrl;
		if (server != null) server.Dispose();
		// Unreachable is the state offline tests rely on, so reachability is set back even when
		// the test never went online.
		Host.InternetReachability = NetworkReachability.NotReachable;
	}

	#region Helpers
	/// <summary>
	/// The server's config is the game's own, changed by edit, with its asset base on the same
	/// server, which also holds the sitemap; the game goes online.
	/// </summary>
	void Online(Action<XElement> edit)
	{
		// edit runs on a fresh copy of the game's own config; the asset base path is written after
		// it, so an edit cannot change that path.
		XDocument config = XDocument.Parse(((TextAsset)Resources.Load("config")).text);
		edit(config.Root);
		// A second Online call in one test replaces the old server; the new one listens on a newly
		// probed port.
		if (server != null) server.Dispose();
		server = new LocalServer();
		// Single throws if the config has no assetsbasepath element or more than one.
		config.Descendants("assetsbasepath").Single().Value = server.Url;
		// Files keys are the absolute request paths, the same form the server logs in Requests.
		server.Files["/config.xml"] = config.ToString();
		server.Files["/android/sitemap.xml"] = TestGame.Sitemap().ToString();
		CapeEndpointSettings.DEBUG_OVERRIDE_URLS = true;
		CapeEndpointSettings.DEBUG_CONFIG_URL = server.Url + "config.xml";
		Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>
	/// Fills a private instance field by reflection, as the inspector fills serialized fields; a
	/// misspelt name makes GetField return null and SetValue throw.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Label(panel, child) reads the UILabel on this inner "Label" object.
	/// </summary>
	static void Button(GameObject parent, string name, params Type[] components)
	{
		Child(Child(parent, name, components), "Label", typeof(UILabel));
	}

	/// <summary>The parents' panel as its prefab holds it, fields set as the inspector sets them.</summary>
	internal static ParentsPanel Parents(GameObject gui)
	{
		GameObject go = Child(gui, "ParentsPanel");
		// Each of these becomes a child with a UIEventTrigger and a labelled inner object; Shown
		// and Label look them up by these names.
		foreach (string name in new[] { "CookieButton", "PrivacyButton", "TermsButton", "SupportButton", "NewGameButton", "CancelButton",
			"OKButton", "SwitchButton", "ParentsLock", "WarningBox", "TabletButtonClose", "SaveLego", "LoadLego" })
			Button(go, name, typeof(UIEventTrigger));
		GameObject terms = Child(go, "termswindow");
		Child(Child(terms, "ScrollView", typeof(UIScrollView)), "TermsText", typeof(UILabel));
		ParentsPanel panel = go.AddComponent<ParentsPanel>();
		Set(panel, "termswindow", terms);
		Set(panel, "background", Child(go, "Background", typeof(UISprite)));
		Set(panel, "backdrop", Child(go, "Backdrop"));
		Set(panel, "buttonCloseWindow", Child(go, "ButtonCloseWindow"));
		return panel;
	}

	/// <summary>The front page panel as its prefab holds it.</summary>
	static FrontpagePanel Frontpage(GameObject gui)
	{
		GameObject go = Child(gui, "FrontpagePanel");
		Child(go, "Continue", typeof(UIWidget), typeof(UIEventTrigger));
		GameObject account = Child(go, "LegoLogIn", typeof(UIWidget));
		Child(account, "Label", typeof(UILabel));
		Child(account, "LabelName", typeof(UILabel));
		Child(go, "Quit", typeof(UIWidget));
		Child(Child(go, "QuitConfirm"), "BgMain");
		Child(go, "ButtonClose", typeof(UIWidget));
		Child(go, "ButtonConfirm", typeof(UIWidget));
		FrontpagePanel panel = go.AddComponent<FrontpagePanel>();
		Set(panel, "versionLabel", Child(go, "VersionLabel"));
		return panel;
	}

	/// <summary>
	/// Bootstrap as the host builds it: the account objects, each its own persistent root, then
	/// the GUI root, whose MainGui starts the game; then the given seconds of play. The GUI root's
	/// panels wake in the order of its children.
	/// </summary>
	void Start(float seconds, bool frontpageFirst = false)
	{
		// The callback builds the scene when LoadLevel loads "Bootstrap".
		Host.RegisterScene("Bootstrap", root => {
			GameObject gui = new GameObject("GUI");
			// Keeping the GUI root inactive holds back the wake-up of its components until every
			// child is in place, so the child order alone sets which panel wakes first.
			gui.SetActive(false);
			// frontpageFirst only swaps the order of the two panels under the GUI root.
			if (frontpageFirst) front = Frontpage(gui);
			parents = Parents(gui);
			if (!frontpageFirst) front = Frontpage(gui);
			GameObject external = new GameObject("ExternalLoadInterface", typeof(ExternalLoadInterface));
			// The account objects are separate roots, created before the GUI is activated.
			new GameObject("CapeEndpointConfiguration").AddComponent<CapeEndpointConfiguration>().externalLoadInterface = external;
			new GameObject("CapeLegoID").AddComponent<CapeLegoID>().parentsPanel = parents.gameObject;
			gui.AddComponent<SoundManager>();
			gui.AddComponent<MainGui>().nessecaryEnabledObjects = new GameObject[0];
			gui.SetActive(true);
		});
		Application.LoadLevel("Bootstrap");
		Run(seconds);
	}

	static void Run(float seconds)
	{
		// Seconds become whole host steps, rounded up; with a step of 0.1 s, 0.25 s gives 3 steps.
		Host.Run((int)Math.Ceiling(seconds / Host.TimeStep));
	}

	static CapeEndpointConfiguration Config { get { return CapeEndpointConfiguration.Instance; } }

	static T Proxy<T>() where T : PureMVC.Patterns.Proxy { return ApplicationFacade.Instance.RetrieveProxy<T>(); }

	static string Label(Component panel, string child)
	{
		// FindChild returns null for a missing child, so a wrong name throws here.
		return panel.transform.FindChild(child).FindChild("Label").GetComponent<UILabel>().text;
	}

	static bool Shown(Component panel, string child)
	{
		return panel.transform.FindChild(child).gameObject.activeSelf;
	}

	bool FrontpageLocked
	{
		// Locked means both that Continue's trigger is disabled and that Quit is hidden; either
		// one alone reads as unlocked.
		get { return !front.transform.FindChild("Continue").GetComponent<UIEventTrigger>().enabled && !Shown(front, "Quit"); }
	}

	void LogIn()
	{
		// The same button logs out when signed in; the sign-in test relies on that.
		front.OnLegoLogInButtonRelease();
		Run(0.2f);
	}
	#endregion

	#region Configuration
	[Fact]
	public void OfflineTheGameReadsItsOwnConfigurationLocaleAndTerms()
	{
		Start(3);

		Assert.True(Config.endpointConfigurationDone);
		Assert.Equal(CapeEndpointConfiguration.eEndPointConfigResult.offline, Config.endPointConfigResult);
		Assert.Equal("http://clients.studio.example/creatorworld/state/", Config.stateURL);
		Assert.Equal("http://clients.studio.example/creatorworld/android/", Config.assetBundlesURL);
		Assert.Equal("Support", Label(parents, "SupportButton"));
		Assert.StartsWith("Terms of use:", Config.currentTerms);
		Assert.False(Shown(parents, "WarningBox"));
		Assert.False(FrontpageLocked);
		Assert.Equal("Frontpage", Application.loadedLevelName);
	}

	[Fact]
	public void TheGameStartsWhicheverOfTheFrontPageAndTheParentsPanelWakesFirst()
	{
		Start(3, frontpageFirst: true);

		// With the front page waking first, startup must log no exception.
		Assert.DoesNotContain(Host.Log, l => l.Contains("Exception"));
		Assert.False(FrontpageLocked);
		Assert.True(Shown(parents, "SwitchButton"));
	}

	[Fact]
	public void OnlineTheConfigurationAndSitemapComeFromTheUrlAndTheConfigIsKeptForTheNextRunOffline()
	{
		Online(c => c.Descendants("endpoints").Elements("support").Single().Value = "http://support.studio.example/");
		Start(3);
		Assert.Equal("http://support.studio.example/", Config.supportURL);
		Assert.Equal("Frontpage", Application.loadedLevelName);
		Assert.Contains("GET /android/sitemap.xml", server.Requests);

		// The server goes away and the machine reads as unreachable, so this second run can only
		// use what the first run kept.
		server.Dispose();
		Host.InternetReachability = NetworkReachability.NotReachable;
		// Reset is given the same data folder, so the config kept by the online run is there to be
		// read.
		TestGame.Reset(Application.persistentDataPath);
		Start(3);

		Assert.True(Config.endpointConfigurationDone);
		Assert.Equal("http://support.studio.example/", Config.supportURL);

		// Online again, but the answer is no configuration (here empty): it is read as offline.
		TestGame.Reset(Application.persistentDataPath);
		Online(c => { });
		// The server answers with an empty body instead of a 404.
		server.Files["/config.xml"] = string.Empty;
		Start(3);
		Assert.True(Config.endpointConfigurationDone);
		Assert.Equal("http://support.studio.example/", Config.supportURL);
	}
	#endregion

	#region Sign in
	[Fact]
	public void TheAccountButtonLogsInAndOutThroughTheSdk()
	{
		Online(c => { });
		Start(4);
		// The log length after startup lets the last check look only at lines written by the log
		// in and log out steps.
		int logged = Host.Log.Count;
		Assert.Equal("Log in", Label(front, "LegoLogIn"));
		Assert.False(FrontpageLocked);

		// The close button over the login view cancels the log in and hides itself. The stand-in
		// still answers the cancelled request, on the same frame as the next one.
		front.OnLegoLogInButtonRelease();
		Assert.True(Shown(parents, "TabletButtonClose"));
		parents.OnLegoIDTabletButtonClosePress();
		Assert.False(Shown(parents, "TabletButtonClose"));
		Assert.False(FrontpageLocked);

		front.OnLegoLogInButtonRelease();
		Assert.True(FrontpageLocked);
		Assert.True(Shown(parents, "TabletButtonClose"));
		Run(0.2f);
		Assert.True(CapeLegoID.Instance.Authenticated);
		Assert.False(Shown(parents, "TabletButtonClose"));
		Assert.Equal("Log out", Label(front, "LegoLogIn"));
		Assert.Equal(LEGOSDKFacade.LocalPlayerName, front.transform.FindChild("LegoLogIn/LabelName").GetComponent<UILabel>().text);
		Assert.False(FrontpageLocked);

		// Signed in, the button now logs out.
		LogIn();
		Assert.False(CapeLegoID.Instance.Authenticated);
		Assert.Equal("Log in", Label(front, "LegoLogIn"));
		Assert.False(FrontpageLocked);

		// After a log out the view shows the close button again and closes with it.
		front.OnLegoLogInButtonRelease();
		Assert.True(Shown(parents, "TabletButtonClose"));
		Run(0.2f);
		Assert.True(CapeLegoID.Instance.Authenticated);
		Assert.False(Shown(parents, "TabletButtonClose"));
		Assert.DoesNotContain(Host.Log.Skip(logged), l => l.StartsWith("Error"));
	}
	#endregion

	#region Remote save
	[Fact]
	public void ASignedInSaveGoesToTheAccountAndContinueChoosesItOverAnOlderLocalSave()
	{
		Online(c => { });
		Start(4);
		LogIn();
		front.OnContinueButton();
		Run(1);
		Proxy<EconomyProxy>().SetBricks(123);
		Proxy<SaveLoadProxy>().Save();
		Run(0.2f);

		// The next run, on a device whose own save is an older guest game.
		XElement local = XElement.Parse(PlayerPrefs.GetString("savegame"));
		// An earlier savedAt, a guest account and 5 bricks make this save differ from the
		// account's save of 123 bricks.
		local.SetAttributeValue("savedAt", 1);
		local.SetAttributeValue("legoID", "guest");
		local.Element("economy").SetAttributeValue("bricks", 5);
		string folder = Application.persistentDataPath;
		TestGame.Reset(folder);
		// The local save is written after Reset, so it is on the device when the game starts.
		PlayerPrefs.SetString("savegame", local.ToString());
		Online(c => { });
		Start(4);
		Assert.True(CapeLegoID.Instance.Authenticated);
		front.OnContinueButton();
		Run(1);

		Assert.Equal(123, Proxy<EconomyProxy>().currentBricks);
		Assert.Equal("HomeIsland", Application.loadedLevelName);
	}

	[Fact]
	public void AnAccountSaveWhoseHashDoesNotMatchIsNotLoaded()
	{
		Online(c => { });
		Start(4);
		LogIn();
		// A save whose brick count, 999, differs from any the game has saved, so a load of it
		// would show.
		string forged = "<game savedAt=\"9\" legoID=\"LocalPlayer\"><world /><player unlocked-models=\"\" /><economy bricks=\"999\" />"
			+ "<achivements bricks=\"0\" /></game>";
		// The hash field does not belong to this data, so the account copy fails its check.
		LEGOSDKFacade.Instance.GenericPostRequest(Config.stateURL, Encoding.UTF8.GetBytes("data=" + WWW.EscapeURL(forged) + "&hash=forged"), "");
		Run(0.1f);
		front.OnContinueButton();
		Run(1);

		Assert.NotEqual(999, Proxy<EconomyProxy>().currentBricks);
		Assert.Equal("HomeIsland", Application.loadedLevelName);
	}

	[Fact]
	public void AFailedAccountLoadEndsTheLoadAndTheGameGoesOn()
	{
		Online(c => { });
		Start(4);
		LogIn();
		front.OnContinueButton();
		// No frame has passed since Continue, so the account load is still pending when the
		// failure is delivered.
		Assert.True(CapeLegoID.Instance.isLoadingData);

		// The SDK's answer when the connection drops during the request.
		CapeLegoID.Instance.LEGOIDGetRequestFailedImplementation("The network connection was lost");
		Assert.False(CapeLegoID.Instance.isLoadingData);
		Assert.Contains(Host.Log, l => l.StartsWith("The savegame is"));
	}
	#endregion

	#region Parents' area
	[Fact]
	public void TheParentsAreaOpensAfterTheLockIsHeldForTwoSecondsItsLinksTermsAndNewGameWork()
	{
		Start(3);
		parents.OnSwitchButtonRelease();
		parents.OnParentsLockPress();
		// 1.9 s of holding falls short of the two seconds; the next 0.2 s passes them.
		Run(1.9f);
		Assert.False(Shown(parents, "CookieButton"));
		Run(0.2f);
		Assert.True(Shown(parents, "CookieButton"));
		Assert.True(FrontpageLocked);

		parents.OnCookieButtonPress();
		parents.OnPrivacyButtonPress();
		parents.OnSupportButtonPress();
		// Opened addresses show only in the host log, as lines ending with "OpenURL: " and the
		// address.
		foreach (string url in new[] { Config.cookieURL, Config.privacyURL, Config.supportURL })
			Assert.Contains(Host.Log, line => line.EndsWith("OpenURL: " + url));
		parents.OnTermsButtonPress();
		Assert.True(Shown(parents, "termswindow"));
		Assert.Equal(Config.currentTerms, parents.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "TermsText").text);
		parents.OnClose();

		// 777 bricks mark the old game, so after the new game the count must differ.
		Proxy<EconomyProxy>().SetBricks(777);
		parents.OnNewGameButtonPress();
		Assert.Equal(Config.locParentsConfirmation, Label(parents, "WarningBox"));
		Assert.Equal("Yes", Label(parents, "OKButton"));
		parents.OnOKButtonPress();
		Run(1);
		Assert.NotEqual(777, Proxy<EconomyProxy>().currentBricks);
		Assert.Equal("HomeIsland", Application.loadedLevelName);
	}

	[Fact]
	public void ALockReleasedBeforeTwoSecondsStaysLocked()
	{
		Start(3);
		parents.OnSwitchButtonRelease();
		parents.OnParentsLockPress();
		Run(1.5f);
		// Released at 1.5 s, before the two seconds; the extra second shows the area does not open
		// later.
		parents.OnParentsLockRelease();
		Run(1);

		Assert.False(Shown(parents, "CookieButton"));
		Assert.False(Shown(parents, "ParentsLock"));
		Assert.False(FrontpageLocked);
	}
	#endregion

	#region Gates
	[Fact]
	public void TheKillSwitchLocksTheFrontPageShowsItsTextAndClosingQuits()
	{
		// The edited config turns the kill switch on; six seconds give the online configuration
		// time to arrive.
		Online(c => c.Element("killswitch").Value = "true");
		Start(6);

		Assert.Equal(CapeEndpointConfiguration.eEndPointConfigResult.killApp, Config.endPointConfigResult);
		Assert.True(FrontpageLocked);
		Assert.True(Shown(parents, "WarningBox"));
		Assert.Equal(Config.killText, Label(parents, "WarningBox"));
		Assert.False(Shown(parents, "OKButton"));
		parents.OnSwitchButtonRelease();
		Assert.False(Shown(parents, "ParentsLock"));
		parents.OnClose();
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void AMinimumVersionAboveTheGamesLocksTheFrontPageAndStaysInForceAfterClosing()
	{
		// A minimum version above the game's own must make the configuration report the version as
		// old.
		Online(c => c.Element("minimumversion").Value = "1.0.1");
		Start(6);

		Assert.Equal(CapeEndpointConfiguration.eEndPointConfigResult.versionOld, Config.endPointConfigResult);
		Assert.True(FrontpageLocked);
		Assert.Equal("A newer version of the game is needed. Please update it.", Label(parents, "WarningBox"));
		parents.OnClose();
		Assert.True(Host.QuitRequested);
		// One more frame after the quit request checks that the lock is still in place.
		Host.Step();
		Assert.True(FrontpageLocked);
		parents.OnSwitchButtonRelease();
		Assert.False(Shown(parents, "ParentsLock"));
	}
	#endregion

	/// <summary>A bounded HTTP server on this machine: its files by path, 404 otherwise, until disposed.</summary>
	sealed class LocalServer : IDisposable
	{
		/// <summary>
		/// The listener answers on a background thread while the game runs on the test thread.
		/// </summary>
		readonly HttpListener listener = new HttpListener();
		public readonly string Url;
		public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
		public readonly List<string> Requests = new List<string>();

		public LocalServer()
		{
			// Binding port 0 lets the system pick a free port; the probe is stopped so the
			// listener can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(() => {
				// The thread serves at most 100 requests, then ends; it also stops once the
				// listener is no longer listening.
				for (int n = 0; n < 100 && listener.IsListening; n++)
				{
					HttpListenerContext context;
					// GetContext throws once Dispose closes the listener, which ends the thread.
					try { context = listener.GetContext(); }
					catch (Exception) { return; }
					string path = context.Request.Url.AbsolutePath, body;
					// Each request is logged as method and path, such as "GET
					// /android/sitemap.xml".
					lock (Requests) Requests.Add(context.Request.HttpMethod + " " + path);
					if (Files.TryGetValue(path, out body))
					{
						byte[] bytes = Encoding.UTF8.GetBytes(body);
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					}
					else
						context.Response.StatusCode = 404;
					// Closing the response sends it to the game.
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			// Closing the listener stops it taking requests and ends the serving thread.
			if (listener.IsListening) listener.Close();
		}
	}
}
