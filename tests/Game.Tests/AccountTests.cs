using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using view.components.gui;
using Xunit;

/// <summary>
/// Account jobs: the endpoint configuration, sign in and out, the account's save and the parents'
/// area. Online runs talk to a local HTTP listener that the test points the game at through
/// CapeEndpointSettings' public fields.
/// </summary>
public class AccountTests : IDisposable
{
	readonly bool overrideUrls = CapeEndpointSettings.DEBUG_OVERRIDE_URLS;
	readonly string configUrl = CapeEndpointSettings.DEBUG_CONFIG_URL;
	LocalServer server;

	public AccountTests()
	{
		TestGame.Reset();
	}

	public void Dispose()
	{
		CapeEndpointSettings.DEBUG_OVERRIDE_URLS = overrideUrls;
		CapeEndpointSettings.DEBUG_CONFIG_URL = configUrl;
		if (server != null) server.Dispose();
		Host.InternetReachability = NetworkReachability.NotReachable;
	}

	#region Helpers
	/// <summary>Serves the game's own config, changed by edit, at a URL on this machine; the game goes online.</summary>
	void Online(Action<XElement> edit)
	{
		XDocument config = XDocument.Parse(((TextAsset)Resources.Load("config")).text);
		edit(config.Root);
		server = new LocalServer(config.ToString());
		CapeEndpointSettings.DEBUG_OVERRIDE_URLS = true;
		CapeEndpointSettings.DEBUG_CONFIG_URL = server.Url + "config.xml";
		Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Button(GameObject parent, string name)
	{
		GameObject go = Child(parent, name, typeof(UIEventTrigger));
		Child(go, "Label", typeof(UILabel));
		return go;
	}

	/// <summary>The parents' panel as its prefab holds it, fields set as the inspector sets them.</summary>
	static ParentsPanel Parents(GameObject parent)
	{
		GameObject go = Child(parent, "ParentsPanel");
		go.SetActive(false);
		foreach (string name in new[] { "CookieButton", "PrivacyButton", "TermsButton", "SupportButton", "NewGameButton", "CancelButton",
			"OKButton", "SwitchButton", "ParentsLock", "WarningBox", "TabletButtonClose", "SaveLego", "LoadLego" })
			Button(go, name);
		GameObject terms = Child(go, "termswindow");
		Child(Child(terms, "ScrollView", typeof(UIScrollView)), "TermsText", typeof(UILabel));
		ParentsPanel panel = go.AddComponent<ParentsPanel>();
		Set(panel, "termswindow", terms);
		Set(panel, "background", Child(go, "Background", typeof(UISprite)));
		Set(panel, "backdrop", Child(go, "Backdrop"));
		Set(panel, "buttonCloseWindow", Child(go, "ButtonCloseWindow"));
		go.SetActive(true);
		return panel;
	}

	/// <summary>What the Bootstrap scene holds for the account: the three persistent objects.</summary>
	static void AccountObjects(GameObject parentsPanel)
	{
		GameObject external = new GameObject("ExternalLoadInterface", typeof(ExternalLoadInterface));
		GameObject endpoint = new GameObject("CapeEndpointConfiguration");
		endpoint.SetActive(false);
		endpoint.AddComponent<CapeEndpointConfiguration>().externalLoadInterface = external;
		endpoint.SetActive(true);
		new GameObject("CapeLegoID").AddComponent<CapeLegoID>().parentsPanel = parentsPanel;
	}

	/// <summary>The front page panel as its prefab holds it.</summary>
	static FrontpagePanel Frontpage(GameObject parent)
	{
		GameObject go = Child(parent, "FrontpagePanel");
		go.SetActive(false);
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
		go.SetActive(true);
		return panel;
	}

	static ParentsPanel Start(int seconds)
	{
		ParentsPanel panel = null;
		Host.RegisterScene("Bootstrap", root => {
			panel = Parents(root);
			AccountObjects(panel.gameObject);
		});
		Application.LoadLevel("Bootstrap");
		Run(seconds);
		return panel;
	}

	static GameObject gui;

	static FrontpagePanel StartGame(int seconds)
	{
		FrontpagePanel front = null;
		Host.RegisterScene("Bootstrap", root => {
			gui = new GameObject("GUI");
			AccountObjects(Parents(gui).gameObject);
			front = Frontpage(gui);
			PureMVC.Patterns.Facade.Instance.RegisterMediator(new view.MainGuiMediator(gui));
		});
		Application.LoadLevel("Bootstrap");
		Run(seconds);
		return front;
	}

	static void Run(float seconds)
	{
		Host.Run((int)Math.Ceiling(seconds / Host.TimeStep));
	}

	static string Label(Component panel, string button)
	{
		return panel.transform.FindChild(button).FindChild("Label").GetComponent<UILabel>().text;
	}
	#endregion

	#region Configuration
	[Fact]
	public void OfflineTheGameReadsItsOwnConfigurationLocaleAndTerms()
	{
		ParentsPanel panel = Start(1);

		CapeEndpointConfiguration config = CapeEndpointConfiguration.Instance;
		Assert.True(config.endpointConfigurationDone);
		Assert.Equal(CapeEndpointConfiguration.eEndPointConfigResult.offline, config.endPointConfigResult);
		Assert.Equal("http://clients.studio.example/creatorworld/state/", config.stateURL);
		Assert.Equal("http://clients.studio.example/creatorworld/android/", config.assetBundlesURL);
		Assert.Equal("Log in", config.locLogIn);
		Assert.Equal("Support", Label(panel, "SupportButton"));
		Assert.StartsWith("Terms of use:", config.currentTerms);
		Assert.Equal(config.currentTerms, panel.transform.FindChild("termswindow").GetComponentInChildren<UILabel>(true).text);
		Assert.False(panel.transform.FindChild("WarningBox").gameObject.activeSelf);
	}

	[Fact]
	public void OnlineTheConfigurationComesFromTheUrlAndIsKeptForTheNextRunOffline()
	{
		Online(c => c.Descendants("endpoints").Elements("support").Single().Value = "http://support.studio.example/");
		Start(1);
		Assert.Equal("http://support.studio.example/", CapeEndpointConfiguration.Instance.supportURL);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "config.xml")));

		server.Dispose();
		Host.InternetReachability = NetworkReachability.NotReachable;
		Host.Reset(null, Application.persistentDataPath);
		Start(1);

		Assert.True(CapeEndpointConfiguration.Instance.endpointConfigurationDone);
		Assert.Equal("http://support.studio.example/", CapeEndpointConfiguration.Instance.supportURL);
	}
	#endregion

	#region Sign in
	[Fact]
	public void TheAccountButtonLogsInAndOutThroughTheSdk()
	{
		Online(c => { });
		FrontpagePanel front = StartGame(3);
		Assert.Equal("Log in", Label(front, "LegoLogIn"));
		Assert.True(front.transform.FindChild("Continue").GetComponent<UIEventTrigger>().enabled);

		front.OnLegoLogInButtonRelease();
		Assert.False(Shown(front, "Quit"));
		Run(0.1f);
		Assert.True(CapeLegoID.Instance.Authenticated);
		Assert.Equal("Log out", Label(front, "LegoLogIn"));
		Assert.Equal(LEGOSDKFacade.LocalPlayerName, front.transform.FindChild("LegoLogIn/LabelName").GetComponent<UILabel>().text);
		Assert.True(Shown(front, "Quit"));

		front.OnLegoLogInButtonRelease();
		Run(0.1f);
		Assert.False(CapeLegoID.Instance.Authenticated);
		Assert.Equal("Log in", Label(front, "LegoLogIn"));
		Assert.True(Shown(front, "Quit"));
	}
	#endregion

	#region Parents' area
	static bool Shown(Component panel, string child)
	{
		return panel.transform.FindChild(child).gameObject.activeSelf;
	}

	[Fact]
	public void TheParentsAreaOpensAfterTheLockIsHeldForTwoSecondsAndItsButtonsWork()
	{
		ParentsPanel panel = Start(1);
		CapeEndpointConfiguration config = CapeEndpointConfiguration.Instance;
		panel.OnSwitchButtonRelease();
		panel.OnParentsLockPress();
		Run(1.9f);
		Assert.False(Shown(panel, "CookieButton"));
		Run(0.2f);
		Assert.True(Shown(panel, "CookieButton"));

		panel.OnCookieButtonPress();
		panel.OnPrivacyButtonPress();
		panel.OnSupportButtonPress();
		foreach (string url in new[] { config.cookieURL, config.privacyURL, config.supportURL })
			Assert.Contains(Host.Log, line => line.EndsWith("OpenURL: " + url));
		panel.OnTermsButtonPress();
		Assert.True(Shown(panel, "termswindow"));
		Assert.Equal(config.currentTerms, panel.transform.FindChild("termswindow").GetComponentInChildren<UILabel>(true).text);
		panel.OnClose();

		panel.OnNewGameButtonPress();
		Assert.Equal(config.locParentsConfirmation, Label(panel, "WarningBox"));
		Assert.Equal("Yes", Label(panel, "OKButton"));
	}

	[Fact]
	public void ALockReleasedBeforeTwoSecondsStaysLocked()
	{
		ParentsPanel panel = Start(1);
		panel.OnSwitchButtonRelease();
		panel.OnParentsLockPress();
		Run(1.5f);
		panel.OnParentsLockRelease();
		Run(1);

		Assert.False(Shown(panel, "CookieButton"));
		Assert.False(Shown(panel, "ParentsLock"));
		Assert.True(Shown(panel, "SwitchButton"));
	}
	#endregion

	#region Gates
	[Fact]
	public void TheKillSwitchShowsItsTextAndClosingQuits()
	{
		Online(c => c.Element("killswitch").Value = "true");
		ParentsPanel panel = Start(1);

		Assert.Equal(CapeEndpointConfiguration.eEndPointConfigResult.killApp, CapeEndpointConfiguration.Instance.endPointConfigResult);
		Assert.True(Shown(panel, "WarningBox"));
		Assert.Equal(CapeEndpointConfiguration.Instance.killText, Label(panel, "WarningBox"));
		Assert.False(Shown(panel, "OKButton"));
		panel.OnSwitchButtonRelease();
		Assert.False(Shown(panel, "ParentsLock"));
		panel.OnClose();
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void AMinimumVersionAboveTheGamesStaysInForceAfterClosing()
	{
		Online(c => c.Element("minimumversion").Value = "1.0.1");
		ParentsPanel panel = Start(1);

		Assert.Equal(CapeEndpointConfiguration.eEndPointConfigResult.versionOld, CapeEndpointConfiguration.Instance.endPointConfigResult);
		Assert.Equal("A newer version of the game is needed. Please update it.", Label(panel, "WarningBox"));
		panel.OnClose();
		Assert.True(Host.QuitRequested);
		panel.OnSwitchButtonRelease();
		Assert.False(Shown(panel, "ParentsLock"));
	}
	#endregion

	/// <summary>A bounded HTTP server on this machine: answers every GET with one body until disposed.</summary>
	sealed class LocalServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Url;

		public LocalServer(string body)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			new Thread(() => {
				for (int n = 0; n < 50 && listener.IsListening; n++)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; }
					context.Response.ContentType = "text/xml";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			if (listener.IsListening) listener.Close();
		}
	}
}
