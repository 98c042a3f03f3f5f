/*
 * Checks the GUI panels and MainGuiMediator on a game started by Main.startup. Each test hands
 * panel builders to Start, which creates them under an inactive GUI root with the object names and
 * private fields their components look up, then activates the root, starts the game, registers a
 * Listener and steps until the front page shows. The island helpers add build slots, obstacles and
 * exits for the current island's data and report them with "changeIslandMode". Taps call
 * BuildButton handlers directly, and assertions read either the panels' active flags or what the
 * Listener heard. The static proxy properties go through ApplicationFacade.Instance on each use,
 * so they follow the facade of the latest Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using model;
using model.vo;
using model.vo.island;
using model.vo.state;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using view;
using view.components.build;
using view.components.gui;
using view.components.island;
using view.components.sound;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The GUI: MainGuiMediator and the panels under the GUI root, built as the Bootstrap scene holds
/// them (the names their code looks up, the inspector fields set), on a game started as Main
/// starts it. A tap is the handler the button's UIEventTrigger calls.
/// </summary>
public class GuiTests
{
	/// <summary>Hears what the GUI asks of the scene mediators.</summary>
	class Listener : Mediator
	{
		/// <summary>
		/// Every GuiVO body heard, in order; Last picks the newest one of a type.
		/// </summary>
		public List<GuiVO> events = new List<GuiVO>();
		/// <summary>
		/// The names of all notifications heard, whatever their body, so an event such as
		/// brick_reward can be checked by name alone.
		/// </summary>
		public List<string> names = new List<string>();
		/// <summary>
		/// Scene ids taken from ChangeSceneVO bodies, in the order they were asked for.
		/// </summary>
		public List<string> scenes = new List<string>();
		/// <summary>
		/// Only the latest BuildActionVO is kept; a later one overwrites an earlier one.
		/// </summary>
		public BuildActionVO build;
		public Listener() : base("GuiTestsListener", null) { }
		public override IList<string> ListNotificationInterests() { return new List<string> { "guiEvent", "brick_reward", "changeScene", "modelbuild" }; }
		public override void HandleNotification(INotification note)
		{
			names.Add(note.Name);
			if (note.Body is GuiVO) events.Add((GuiVO)note.Body);
			if (note.Body is ChangeSceneVO) scenes.Add(((ChangeSceneVO)note.Body).SceneId);
			if (note.Body is BuildActionVO) build = (BuildActionVO)note.Body;
		}
		/// <summary>
		/// Returns null when no event of that type was heard, so tests can assert Null or NotNull
		/// on it.
		/// </summary>
		public GuiVO Last(GuiVO.GUI_TYPE type) { return events.LastOrDefault(e => e.type == type); }
	}

	/// <summary>
	/// Set by Start; Find, Panel and Bubble search under it.
	/// </summary>
	GameObject gui;
	MainGuiMediator mediator;
	readonly Listener heard = new Listener();
	static IFacade Facade { get { return ApplicationFacade.Instance; } }
	static WorldProxy World { get { return Facade.RetrieveProxy<WorldProxy>(); } }
	static PlayerProxy Player { get { return Facade.RetrieveProxy<PlayerProxy>(); } }
	static EconomyProxy Economy { get { return Facade.RetrieveProxy<EconomyProxy>(); } }
	static NavigationProxy Navigation { get { return Facade.RetrieveProxy<NavigationProxy>(); } }

	#region Scene building
	/// <summary>
	/// The GUI root with the given panels; the game starts on it (Main) and runs to the front page.
	/// </summary>
	void Start(params Action<GameObject>[] panels)
	{
		// TestGame.Reset runs before ApplicationFacade.Instance is read for this run.
		TestGame.Reset();
		IFacade facade = ApplicationFacade.Instance;
		gui = new GameObject("GUI");
		// The root stays inactive while the panels are built, so no panel component wakes before
		// its children and fields exist. SoundManager and MainGui are added after the panels, and
		// MainGui gets an empty nessecaryEnabledObjects array.
		gui.SetActive(false);
		foreach (Action<GameObject> panel in panels) panel(gui);
		gui.AddComponent<SoundManager>();
		gui.AddComponent<MainGui>().nessecaryEnabledObjects = new GameObject[0];
		gui.SetActive(true);
		// The listener is registered only after startup, so it hears nothing sent during startup
		// itself.
		Main.startup();
		facade.RegisterMediator(heard);
		mediator = facade.RetrieveMediator<MainGuiMediator>();
		RunUntilShown("Frontpage");
	}

	/// <summary>Frames until the scene is loaded and the loader (if any) has gone.</summary>
	void RunUntilShown(string scene)
	{
		// The loader is looked up once, before the loop. Without a Loader panel it is null, and
		// only the scene name and load progress count.
		LoaderPanel loader = Panel<LoaderPanel>();
		// The loop runs at most 600 steps. The scene counts as shown when its name is loaded, the
		// progress has reached 1 and the loader panel is inactive; otherwise the run fails with
		// "did not load".
		for (int i = 0; i < 600; i++)
		{
			if (Application.loadedLevelName == scene && Navigation.GetLoadProgress() >= 1f && (loader == null || !loader.gameObject.activeSelf)) return;
			Host.Step();
		}
		throw new Exception(scene + " did not load");
	}

	static void Run(int frames) { for (int i = 0; i < frames; i++) Host.Step(); }

	/// <summary>
	/// Includes inactive objects and returns null when that panel was not built.
	/// </summary>
	T Panel<T>() where T : Component { return gui.GetComponentsInChildren<T>(true).FirstOrDefault(); }

	GameObject Find(string name) { return Find(gui, name); }

	/// <summary>
	/// Inactive children are searched too, and the first match in hierarchy order wins, so with
	/// shared names such as SwitchButton or BgMain the first one built is found. First throws when
	/// no object has the name.
	/// </summary>
	static GameObject Find(GameObject root, string name) { return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject; }

	/// <summary>The live copy of a bubble template, by its button's id.</summary>
	GameObject Bubble(string template, string id)
	{
		// Unlike Find, only active BuildButtons count, matched by the start of their name and
		// their id; the result is null when no such bubble shows.
		return gui.GetComponentsInChildren<BuildButton>().FirstOrDefault(b => b.name.StartsWith(template) && b.id == id)?.gameObject;
	}

	/// <summary>The panel shows, as the island scene shows it, with the island's missions.</summary>
	void Show(Component panel)
	{
		// The panel is activated before the mission update.
		panel.gameObject.SetActive(true);
		mediator.UpdateDynamicMission();
	}

	/// <summary>
	/// Throws when the object has no BuildButton, since GetComponent then returns null.
	/// </summary>
	static void Tap(GameObject button) { button.GetComponent<BuildButton>().UIEventTriggerOnClick(); }

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

	static BuildButton Button(GameObject parent, string name)
	{
		// Each button is a widget with an event trigger and a BuildButton. Its id stays unset
		// unless the caller sets it, as Map does for the island buttons.
		GameObject go = Child(parent, name);
		go.AddComponent<UIWidget>();
		go.AddComponent<UIEventTrigger>();
		return go.AddComponent<BuildButton>();
	}

	static void Widgets(GameObject parent, params string[] names)
	{
		foreach (string name in names) Add<UIWidget>(parent, name);
	}

	/// <summary>An inspector field.</summary>
	static void Set(object target, string field, object value)
	{
		// Reflection reaches public and private instance fields by name. For a wrong name GetField
		// returns null and the SetValue call throws, and a value the field's type cannot take
		// makes SetValue throw ArgumentException, so a bad setup fails when the panel is built.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static void Frontpage(GameObject gui)
	{
		GameObject panel = Child(gui, "FrontpagePanel");
		// Continue also gets a UIEventTrigger because the parents' lock test reads that trigger's
		// enabled flag.
		Add<UIWidget>(panel, "Continue").gameObject.AddComponent<UIEventTrigger>();
		GameObject login = Add<UIWidget>(panel, "LegoLogIn").gameObject;
		Add<UILabel>(login, "Label");
		Add<UILabel>(login, "LabelName");
		Add<UIWidget>(panel, "Quit");
		Widgets(Child(panel, "QuitConfirm"), "BgMain", "ButtonClose", "ButtonConfirm");
		// The Version object is set as versionLabel, whose active flag OnVersionNumberShow toggles
		// in the front page test.
		Set(panel.AddComponent<FrontpagePanel>(), "versionLabel", Child(panel, "Version"));
	}

	static void Loader(GameObject gui)
	{
		GameObject panel = Child(gui, "LoaderPanel");
		UIWidget box = Add<UIWidget>(panel, "Box");
		UIWidget icon = Add<UIWidget>(panel, "LegoIDIcon");
		// The progress bar gets both widgets because the loader test reads bar.value during a
		// load.
		UIProgressBar bar = Add<UIProgressBar>(panel, "ProgressBar");
		bar.foregroundWidget = Add<UIWidget>(bar.gameObject, "Foreground");
		bar.backgroundWidget = Add<UIWidget>(bar.gameObject, "Background");
		LoaderPanel loader = panel.AddComponent<LoaderPanel>();
		Set(loader, "box", box);
		// The box and the icon each get the tween LoaderPanel's fields point to.
		Set(loader, "boxAnim", box.gameObject.AddComponent<TweenPosition>());
		Set(loader, "legoIDIcon", icon);
		Set(loader, "legoIDIconAnim", icon.gameObject.AddComponent<TweenScale>());
		Set(loader, "progressBar", bar);
		Set(loader, "loopLoader", Add<UIWidget>(panel, "LoopLoader"));
		GameObject panel3D = Child(gui, "LoaderPanel3D");
		LoaderPanel3D loader3D = panel3D.AddComponent<LoaderPanel3D>();
		// LoaderPanel3D's four dummies are children named after their fields, so Find reaches them
		// by field name.
		foreach (string field in new[] { "waterAndSky", "planeDummy", "boatDummy", "defaultDummy" })
			Set(loader3D, field, Child(panel3D, field));
		Set(loader3D, "modelAnimIn", new AnimationCurve());
		// The boat and plane prefabs are given as resource paths, not as objects.
		Set(loader3D, "boatPrefab", "Prefabs/Loader/Boat");
		Set(loader3D, "planePrefab", "Prefabs/Loader/Plane");
	}

	static void Blueprints(GameObject gui)
	{
		GameObject panel = Child(gui, "BlueprintPanel");
		// BlueprintButton carries the background, name, cost and state widgets, including
		// Insufficient, which the blueprint test checks on each listed button.
		GameObject print = Button(panel, "BlueprintButton").gameObject;
		Add<UIWidget>(print, "BlueprintBg");
		Add<UILabel>(print, "ModelName");
		Add<UILabel>(print, "Cost");
		Widgets(print, "Unlocked", "Insufficient", "costPos1");
		GameObject window = Add<UIWidget>(panel, "Window").gameObject;
		window.AddComponent<DepthSort>();
		Widgets(window, "ButtonClose", "BgMain", "MicrobuildLogo", "BlueprintLogo", "ScrollForeground");
		GameObject tabs = Add<UIWidget>(window, "Tabs").gameObject;
		// Each of the three tabs is a widget with a BlueprintTab, which the blueprint test clicks
		// by name.
		foreach (string name in new[] { "ButtonBuilding", "ButtonCreature", "ButtonVehicle" }) Add<UIWidget>(tabs, name).gameObject.AddComponent<BlueprintTab>();
		GameObject scroll = Add<UIScrollView>(window, "ScrollView").gameObject;
		// The Grid holds the buttons Prints reads; their names carry the model id after the first
		// underscore.
		Add<UIDragScrollView>(scroll, "Grid").gameObject.AddComponent<BoxCollider>();
		Button(panel, "UnlockButton");
		Widgets(panel, "LockIcon", "UnlockReadyIcon", "CodeWindow");
		Add<UIInput>(panel, "Input");
		GameObject award = Add<UIWidget>(panel, "AwardWindow").gameObject;
		award.AddComponent<DepthSort>();
		Add<UIWidget>(award, "Blueprint");
		Button(award, "AcceptRewardButton");
		// The scroll bar sits in the window and is handed to the panel as winScrollbar.
		Set(panel.AddComponent<BlueprintPanel>(), "winScrollbar", Add<UIScrollBar>(window, "Scrollbar"));
	}

	static void ModelBuild(GameObject gui)
	{
		GameObject panel = Child(gui, "ModelBuildPanel");
		// OpenBlueprints presses this SwitchButton to ask for the slot's model list.
		Button(panel, "SwitchButton");
		panel.AddComponent<ModelBuildPanel>();
	}

	static void Map(GameObject gui)
	{
		GameObject panel = Child(gui, "MapPanel");
		GameObject map = Add<UIWidget>(panel, "Map").gameObject;
		UISprite sprite = Add<UISprite>(map, "MapSprite");
		sprite.atlas = sprite.gameObject.AddComponent<UIAtlas>();
		// The sprite gets an atlas with an unlit transparent colored material.
		sprite.atlas.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
		foreach (string island in Scripts.Core.SceneNames.ALL_ISLANDS)
		{
			// Each island in SceneNames.ALL_ISLANDS gets a button named "<island>_button" with its
			// id set, plus cloud and path widgets. The map test expects a locked island's button
			// hidden and its cloud shown.
			Button(map, island + "_button").id = island;
			Widgets(map, island + "_cloud", island + "_path");
		}
		Button(panel, "SwitchButton");
		Button(map, "Close");
		// The map widget is the panel's mapScaleRoot.
		panel.AddComponent<MapPanel>().mapScaleRoot = map.transform;
	}

	static void Back(GameObject gui)
	{
		GameObject panel = Child(gui, "BackPanel");
		// Back and Exit are the widgets whose active flags the tests read to tell which one the
		// panel offers.
		Widgets(panel, "Back", "Exit");
		panel.AddComponent<BackPanel>();
	}

	static void Island(GameObject gui)
	{
		GameObject panel = Child(gui, "IslandPanel");
		panel.AddComponent<UIWidget>();
		// Every bubble template is a BuildButton directly under the panel; Bubble finds the copies
		// by these names as prefixes.
		foreach (string name in new[] { "RewardBubble", "BuildHereBubble", "ClearBubble", "RepairBubble", "ClearBubbleLocked", "ClearBubbleBunny", "ClearBubbleDigger", "ClearBubbleMech", "ClearBubbleSmall", "BuildBubble", "AttentionBubble", "HappyBubble", "ExitBubble", "ClearBubbleMissionBunny", "ClearBubbleMissionDigger", "ClearBubbleMissionMech" })
			Button(panel, name);
		// BuildHereBubble also holds a BuildCategory sprite.
		Add<UISprite>(Find(panel, "BuildHereBubble"), "BuildCategory");
		UIWidget window = Add<UIWidget>(panel, "RewardWindow");
		window.gameObject.AddComponent<DepthSort>();
		GameObject rewardPanel = Child(panel, "IslandRewardPanel");
		// The 3D reward stands beside the 2D panel, not in it: the accept hides the panel and the
		// display's coroutine then hides the display and destroys the preview.
		IslandRewardDisplay display = Add<IslandRewardDisplay>(panel, "IslandReward3D");
		Set(display, "guiCamera3D", Add<Camera>(display.gameObject, "GuiCamera3D"));
		Set(display, "islandHolder", Child(display.gameObject, "IslandHolder").transform);
		IslandPanel islandPanel = panel.AddComponent<IslandPanel>();
		Set(islandPanel, "islandRewardPanel", rewardPanel.transform);
		Set(islandPanel, "islandRewardPanel3D", display);
		Set(islandPanel, "rewardWindow", window);
		Set(islandPanel, "rewardBlueprint", Add<UIWidget>(window.gameObject, "RewardBlueprint"));
		Set(islandPanel, "rewardWindowBg", Add<UIWidget>(window.gameObject, "RewardWindowBg"));
		// The reward window's accept button is a BuildButton, so Tap can press it; the 3D reward's
		// accept sits on the 2D reward panel.
		Set(islandPanel, "acceptRewardButton", Button(window.gameObject, "AcceptRewardButton"));
		Set(islandPanel, "acceptRewardIslandButton", Button(rewardPanel, "AcceptRewardIslandButton"));
	}

	static void ModelInfo(GameObject gui)
	{
		GameObject panel = Child(gui, "ModelInfoPanel");
		panel.AddComponent<UIWidget>();
		// RepairButton and DeleteButton are plain widgets the panel shows or hides, while the
		// bubbles and the clear buttons are BuildButtons.
		Widgets(panel, "RepairButton", "DeleteButton");
		foreach (string name in new[] { "RepairBubble", "RewardBubble", "NeedBubble", "HappyBubble", "ClearAcceptButton", "ClearRejectButton" }) Button(panel, name);
		GameObject window = Add<UIWidget>(panel, "ClearWindow").gameObject;
		window.AddComponent<DepthSort>();
		Add<UIWidget>(window, "ClearBlueprint");
		GameObject move = Child(panel, "MoveButton");
		MoveMissionButton button = move.AddComponent<MoveMissionButton>();
		// MoveMissionButton gets one sprite per field name, each named as its field. The vehicle
		// test reads missionCompleteSprite, and it reads the Progress bar set just below.
		foreach (string field in new[] { "spriteBoat", "spriteCar", "spriteHeli", "spritePlane", "spriteTrain", "missionSprite", "missionCompleteSprite", "fill", "bg" })
			Set(button, field, Add<UISprite>(move, field));
		Set(button, "progressBar", Add<UIProgressBar>(move, "Progress"));
		Set(panel.AddComponent<ModelInfoPanel>(), "startMovingButton", button);
	}

	static void MicroBuild(GameObject gui)
	{
		GameObject panel = Child(gui, "MicroBuildPanel");
		MicroBuildPanel microBuildPanel = panel.AddComponent<MicroBuildPanel>();
		// The bubble originals and the three buttons reach the panel as private fields. The
		// buttons are named after their fields, so Find("acceptButton") and Find("switchButton")
		// reach them.
		Set(microBuildPanel, "happyBubbleOriginal", Button(panel, "HappyBubble").gameObject);
		Set(microBuildPanel, "attentionBubbleOriginal", Button(panel, "AttentionBubble").gameObject);
		foreach (string name in new[] { "acceptButton", "deleteButton", "switchButton" }) Set(microBuildPanel, name, Button(panel, name));
	}

	static void Achivements(GameObject gui)
	{
		GameObject panel = Child(gui, "AchivementPanel");
		Add<UILabel>(panel, "Label");
		// One widget per achievement kind; the toast tests read their active flags and the panel's
		// first UILabel.
		Widgets(panel, "AchivementHolder", "3in1", "bricks", "buildings", "vehicles", "creatures", "microbuilds");
		panel.AddComponent<AchivementPanel>();
	}
	#endregion

	#region Island
	/// <summary>
	/// The home island entered with the player's models; its slots, obstacles and exits stand in
	/// the island scene, and the island mediator reports them ("changeIslandMode").
	/// </summary>
	void EnterIsland(int bricks, params string[] models)
	{
		// Models are awarded and the brick count set before any island object exists.
		foreach (string id in models) Player.AwardModel(id);
		World.SetCurrentIsland("HomeIsland");
		Economy.SetBricks(bricks);
		// The scene object is named HomeIsland, which the obstacle test finds by name to add
		// another obstacle.
		GameObject scene = new GameObject("HomeIsland");
		Camera camera = Add<Camera>(scene, "Camera");
		camera.tag = "MainCamera";
		// A camera tagged MainCamera, placed at (0, 50, -100).
		camera.transform.position = new Vector3(0, 50, -100);
		IslandData island = World.currentIsland;
		// One object per slot, obstacle and exit in the island's data, each named and given the id
		// of its entry.
		foreach (string id in island.GetAllBuildSlotData().Select(d => d.id)) Add<BuildSlot>(scene, id).id = id;
		foreach (string id in island.GetAllObstacleData().Select(d => d.id)) Add<Obstacle>(scene, id).id = id;
		foreach (string id in island.GetAllExitData().Select(d => d.id)) Add<IslandExit>(scene, id).id = id;
		// The island starts in overview mode, with no slot selected.
		ChangeIslandMode(IslandEnum.MODE.OVERVIEW, null);
	}

	/// <summary>The builder scene: the builder with its camera holder and ghost cameras.</summary>
	static void BuilderScene(GameObject root)
	{
		// Unlike the BuilderScene in BuilderTests, no ghost materials or culling masks are set and
		// both planes sit under the root. Every renderer found then gets an unlit transparent
		// colored material.
		ModelBuilder builder = root.AddComponent<ModelBuilder>();
		Add<Camera>(Child(root, "CameraHolder"), "Camera").gameObject.AddComponent<CameraHolder>();
		builder.cameraGhost = Add<Camera>(root, "Ghost").gameObject.AddComponent<GhostModelCamera>();
		builder.cameraGhostSel = Add<Camera>(root, "GhostSelected").gameObject.AddComponent<GhostModelCamera>();
		builder.renderTargetPlane = Add<MeshRenderer>(root, "Shapes").transform;
		builder.renderTargetPlaneTargetObj = Add<MeshRenderer>(root, "SelectedShape").transform;
		foreach (MeshRenderer renderer in root.GetComponentsInChildren<MeshRenderer>())
			renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
	}

	/// <summary>A model stands on the slot, in the data and in the scene.</summary>
	static void Build(string slotId, string modelId, bool notAPlayerBuild)
	{
		// SetModelBuild changes only the data. Only active slots whose data is built but which
		// have no model object get a child named after the model id. So when Build runs on s1
		// three times, the slot keeps the object of the first model.
		World.currentIsland.SetModelBuild(slotId, Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData(modelId), notAPlayerBuild);
		foreach (BuildSlot slot in Object.FindObjectsOfType<BuildSlot>().Where(b => World.currentIsland.GetBuildSlotData(b.id).isBuildOn && b.model == null))
			slot.model = Child(slot.gameObject, World.currentIsland.GetBuildSlotData(slot.id).modelGameData.id);
	}

	/// <summary>The slot is selected and its model list asked for (the model build panel's switch).</summary>
	void OpenBlueprints(string slotId)
	{
		// The slot is selected in MODEL mode first, so the press on SwitchButton asks for that
		// slot's blueprints.
		ChangeIslandMode(IslandEnum.MODE.MODEL, slotId);
		Find("SwitchButton").GetComponent<BuildButton>().UIEventTriggerOnPress();
	}

	/// <summary>
	/// Includes inactive buttons under Grid.
	/// </summary>
	BuildButton[] Prints() { return Find("Grid").GetComponentsInChildren<BuildButton>(true); }

	/// <summary>
	/// Reads the child's own active flag, whatever its parents' state.
	/// </summary>
	static bool Shown(GameObject parent, string child) { return Find(parent, child).activeSelf; }

	void ChangeIslandMode(IslandEnum.MODE mode, string slotId)
	{
		// The slots, obstacles and exits are collected from the scene on each call, so objects
		// added after EnterIsland are reported too.
		Facade.SendNotification("changeIslandMode", new IslandModeVO
		{
			mode = mode, id = slotId,
			buildslots = Object.FindObjectsOfType<BuildSlot>(),
			obstacles = Object.FindObjectsOfType<Obstacle>().ToList(),
			exits = Object.FindObjectsOfType<IslandExit>().ToList()
		});
	}
	#endregion

	[Fact]
	public void FrontPageContinueStartsANewGameThenLoadsTheSaveQuitAsksAndTheVersionLabelToggles()
	{
		Start(Frontpage);
		FrontpagePanel panel = Panel<FrontpagePanel>();
		Assert.True(panel.gameObject.activeSelf);
		// OnVersionNumberShow toggles the version label: the first call shows it, the second hides
		// it.
		panel.OnVersionNumberShow();
		Assert.True(Find("Version").activeSelf);
		panel.OnVersionNumberShow();
		Assert.False(Find("Version").activeSelf);

		// With no save yet, Continue starts a new game on HomeIsland, and the save already records
		// 50 bricks.
		panel.OnContinueButton();
		Assert.Equal("HomeIsland", Navigation.GetCurrentScene());
		Assert.Equal("HomeIsland", World.currentIslandId);
		Assert.Contains("<economy bricks=\"50\"", PlayerPrefs.GetString("savegame", ""));

		Economy.SetBricks(77);
		Facade.RetrieveProxy<SaveLoadProxy>().Save();
		Facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "Frontpage" });
		RunUntilShown("Frontpage");
		// After 77 bricks are saved and the front page is shown again, Continue loads the save and
		// overwrites the 0 set just before.
		Economy.SetBricks(0);
		panel.OnContinueButton();
		Assert.Equal(77, Economy.currentBricks);
		Assert.Equal("HomeIsland", Navigation.GetCurrentScene());

		Facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "Frontpage" });
		RunUntilShown("Frontpage");
		// Quit only opens the confirm window; the quit request is made only on the confirm.
		panel.OnQuitButton();
		Assert.True(Find("BgMain").activeSelf);
		Assert.False(Host.QuitRequested);
		panel.OnQuitConfirmButton();
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void AParentsLockPressedLateAndLetGoEarlyGivesTheFrontPageBackAndStaysLocked()
	{
		Start(Frontpage, g => AccountTests.Parents(g));
		ParentsPanel parents = Panel<ParentsPanel>();
		UIEventTrigger continueButton = Find("Continue").GetComponent<UIEventTrigger>();
		// Releasing the switch disables Continue. Then the lock is pressed 45 frames later and let
		// go 30 frames after that. 90 frames on, Continue is enabled again and CookieButton stays
		// hidden.
		parents.OnSwitchButtonRelease();
		Assert.False(continueButton.enabled);
		Run(45);
		parents.OnParentsLockPress();
		Run(30);
		parents.OnParentsLockRelease();
		Run(90);
		Assert.True(continueButton.enabled);
		Assert.False(Find("CookieButton").activeSelf);
	}

	[Fact]
	public void LoaderShowsDuringASceneChangeWithTheProgressAndGoesWhenTheSceneIsComplete()
	{
		Start(Loader, Frontpage);
		LoaderPanel loader = Panel<LoaderPanel>();
		UIProgressBar bar = loader.GetComponentInChildren<UIProgressBar>(true);
		// Before any scene change the loader is hidden and the front page shows.
		Assert.False(loader.gameObject.activeSelf);
		Assert.True(Panel<FrontpagePanel>().gameObject.activeSelf);

		Facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "Frontpage" });
		// A scene change shows the loader at once, hides the front page and starts the bar at 0.
		// defaultDummy then has a first child named MissingLoaderObject.
		Assert.True(loader.gameObject.activeSelf);
		Assert.False(Panel<FrontpagePanel>().gameObject.activeSelf);
		Assert.Equal(0f, bar.value);
		Assert.Equal("MissingLoaderObject", Find("defaultDummy").transform.GetChild(0).name);
		Run(2);
		// Two steps later the bar stands strictly inside the range 0.01 to 0.99.
		Assert.InRange(bar.value, 0.01f, 0.99f);

		RunUntilShown("Frontpage");
		Assert.False(loader.gameObject.activeSelf);
		Assert.True(Panel<FrontpagePanel>().gameObject.activeSelf);
		Assert.Equal(1f, bar.value, 2);

		// To an island the loader shows its preview under the boat dummy and the boat by the water.
		int logged = Host.Log.Count;
		Facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "HomeIsland" });
		Assert.True(loader.gameObject.activeSelf);
		Assert.NotNull(Find("boatDummy").GetComponentInChildren<IslandPreview>());
		Assert.StartsWith("Boat", Find("waterAndSky").transform.GetChild(0).name);
		RunUntilShown("HomeIsland");
		Assert.DoesNotContain(Host.Log.Skip(logged), l => l.StartsWith("Error") || l.StartsWith("Exception"));
	}

	[Fact]
	public void BlueprintsListTheOwnedModelsTheSlotTakesByTabMarkTheUnaffordableAndAPickAsksForTheBuild()
	{
		Start(Blueprints, ModelBuild);
		// With 25 bricks the House is affordable and the Windmill is marked Insufficient.
		EnterIsland(25, "House", "Windmill", "Car");
		OpenBlueprints("s1");
		BlueprintPanel panel = Panel<BlueprintPanel>();
		Assert.True(panel.gameObject.activeSelf);
		// The building tab lists House, Windmill and Lighthouse in that order. The vehicle tab
		// then lists nothing, though a Car is owned.
		Assert.Equal(new[] { "House", "Windmill", "Lighthouse" }, Prints().Select(b => b.name.Split('_')[1]));
		Assert.False(Shown(Prints()[0].gameObject, "Insufficient"));
		Assert.True(Shown(Prints()[1].gameObject, "Insufficient"));
		Find("ButtonVehicle").GetComponent<BlueprintTab>().UIEventTriggerOnClick();
		Run(1);
		Assert.Empty(Prints());
		Find("ButtonBuilding").GetComponent<BlueprintTab>().UIEventTriggerOnClick();
		Run(1);

		// A pick closes the panel, and the listener's latest BuildActionVO names the model and the
		// slot.
		Tap(Prints()[0].gameObject);
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal("House", heard.build.modelType);
		Assert.Equal("s1", heard.build.buildSlotId);
	}

	[Fact]
	public void AValidUnlockCodeShowsAcceptAndAcceptingGivesAndShowsTheModelAWrongOneDoesNeither()
	{
		Start(Blueprints, ModelBuild);
		EnterIsland(0, "House");
		OpenBlueprints("s1");
		BlueprintPanel panel = Panel<BlueprintPanel>();
		UIInput input = panel.GetComponentInChildren<UIInput>(true);

		// A wrong code keeps UnlockButton hidden, a tap on it gives no model and no award, and the
		// input is cleared.
		input.value = "wrong";
		panel.HandleOnInputChange();
		Assert.False(Find("UnlockButton").activeSelf);
		Tap(Find("UnlockButton"));
		Assert.False(Player.HasModel("Lighthouse"));
		Assert.False(Find("AwardWindow").activeSelf);
		Assert.Equal("", input.value);

		// "lighthouse1" shows UnlockButton. Its tap gives the Lighthouse, opens the award window
		// and saves the model.
		input.value = "lighthouse1";
		panel.HandleOnInputChange();
		Assert.True(Find("UnlockButton").activeSelf);
		Tap(Find("UnlockButton"));
		Assert.True(Player.HasModel("Lighthouse"));
		Assert.True(Find("AwardWindow").activeSelf);
		Assert.Contains("Lighthouse", PlayerPrefs.GetString("savegame", ""));
	}

	[Fact]
	public void TheEmptyCodeIsNeverACode()
	{
		Start(Blueprints, ModelBuild);
		EnterIsland(0, "House");
		// The code data has one Windmill entry without a code, and the input is left untouched.
		// Neither the input check nor a tap may unlock the Windmill.
		Facade.RetrieveProxy<UnlockCodeProxy>().SetCodeData(System.Xml.Linq.XElement.Parse("<unlockcodes><unlockcode model-id=\"Windmill\"/></unlockcodes>"));
		OpenBlueprints("s1");
		Panel<BlueprintPanel>().HandleOnInputChange();
		Assert.False(Find("UnlockButton").activeSelf);
		Tap(Find("UnlockButton"));
		Assert.False(Player.HasModel("Windmill"));
	}

	[Fact]
	public void MapOpensWithTheLockStatesTravelsToAnUnlockedIslandAndNotToALockedOne()
	{
		Start(Map, Back);
		World.SetCurrentIsland("HomeIsland");
		Panel<MapPanel>().gameObject.SetActive(true);
		Panel<BackPanel>().gameObject.SetActive(true);
		// While the map is open, the back panel offers Back.
		Tap(Find("SwitchButton"));
		Assert.True(Panel<MapPanel>().mapVisible);
		Assert.True(Find("Back").activeSelf);
		// Travelling to the current island only closes the map, and the back panel then offers
		// Exit.
		Tap(Find("HomeIsland_button"));
		Run(20);
		Assert.False(Panel<MapPanel>().mapVisible);
		Assert.True(Find("Exit").activeSelf && !Find("Back").activeSelf);
		Tap(Find("SwitchButton"));
		Assert.True(Find("HomeIsland_button").activeSelf);
		// A locked island's button is hidden and its cloud shows.
		Assert.False(Find("DesertIsland_button").activeSelf);
		Assert.True(Find("DesertIsland_cloud").activeSelf);

		// A tap on the locked island's button moves nothing; the scene is still the front page, as
		// the island data alone never changed the scene.
		Tap(Find("DesertIsland_button"));
		Run(20);
		Assert.Equal("Frontpage", Navigation.GetCurrentScene());

		// Once DesertIsland is unlocked, reopening the map shows its button, and its tap closes
		// the map and loads that island.
		World.getIsland("DesertIsland").isLocked = false;
		Tap(Find("SwitchButton"));
		Assert.True(Find("DesertIsland_button").activeSelf);
		Tap(Find("DesertIsland_button"));
		Run(20);
		Assert.False(Panel<MapPanel>().mapVisible);
		Assert.Equal("DesertIsland", Navigation.GetCurrentScene());
	}

	[Fact]
	public void IslandBubblesShowTheMissionsObstaclesYieldsAndRepairsAndEachTapSendsItsEvent()
	{
		Start(Island);
		EnterIsland(0, "31021_Bunny");
		IslandData island = World.currentIsland;
		Build("s2", "House", true);
		// s2 holds a House built as a non-player build, with a yield due one second ago.
		island.GetBuildSlotData("s2").nextYieldTime = DateTime.Now.AddSeconds(-1);
		Show(Panel<IslandPanel>());
		Run(1);
		// No exit bubble shows yet.
		Assert.False(Find("ExitBubble").activeSelf);

		Tap(Bubble("BuildHereBubble", "s1"));
		Assert.Equal("s1", heard.Last(GuiVO.GUI_TYPE.SELECT_BUILDSLOT).buildSlotId);
		Tap(Bubble("ClearBubble", "o1"));
		Assert.Equal("o1", heard.Last(GuiVO.GUI_TYPE.CLEAR_OBSTACLE).obstacleId);
		Tap(Bubble("RewardBubble", "s2"));
		// Collecting the s2 yield pays 10 bricks and sends brick_reward.
		Assert.Equal(10, Economy.currentBricks);
		Assert.Contains("brick_reward", heard.names);

		// The bunny of slot s4 has cleared o1.
		GameObject bunny = new GameObject("Bunny_1");
		Creature creature = bunny.AddComponent<Creature>();
		// The creature is disabled so its Update does not run; only its parent slot and being o1's
		// model take part.
		creature.enabled = false;
		creature.parentBuildSlot = GameObject.Find("s4").GetComponent<BuildSlot>();
		GameObject.Find("o1").GetComponent<Obstacle>().model = bunny;
		island.GetObstacleData("o1").isReadyToBeCleared = true;
		Run(1);
		// With o1 ready to be cleared, its reward bubble sends CLEAR_OBSTACLE_ACCEPT. Once the
		// data marks o1 cleared, that bubble is gone a frame later.
		Tap(Bubble("RewardBubble", "o1"));
		Assert.Equal("o1", heard.Last(GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT).obstacleId);
		island.GetObstacleData("o1").isCleared = true;
		Run(1);
		Assert.Null(Bubble("RewardBubble", "o1"));

		// The house mission is done: its blueprint waits in the reward window, and its lighthouse
		// reward stands broken on s5.
		Build("s1", "House", false);
		// Building s1 as a player build finishes the house mission; the mission update and one
		// frame bring up the repair bubble and the reward window.
		mediator.UpdateDynamicMission();
		Run(1);
		Tap(Bubble("RepairBubble", "s5"));
		Assert.Equal("s5", heard.Last(GuiVO.GUI_TYPE.REPAIR).buildSlotId);
		Assert.True(Find("RewardWindow").activeSelf);
		// The accept hides the window, marks the mission's blueprint reward as awarded and saves
		// the Windmill.
		Tap(Find("AcceptRewardButton"));
		Assert.False(Find("RewardWindow").activeSelf);
		Assert.True(island.GetAllMissions().First(m => m.id == "house").rewards.First(r => r.type == RewardEnum.REWARDTYPE.BLUEPRINT).hasBeenAwarded);
		Assert.Contains("Windmill", PlayerPrefs.GetString("savegame", ""));

		// Then its DesertIsland reward shows the island's preview spinning and holds back the exit
		// bubble; after its accept the later blueprint popups (the bunny, the digger of the grass
		// mission, the house's micro builds) show, then the exit, which leads to its island only
		// while that island is open.
		int logged = Host.Log.Count;
		// Unlocking the first exit in the data brings up the island reward.
		island.GetAllExitData()[0].isLocked = false;
		Run(1);
		IslandPreview preview = Find("IslandHolder").GetComponentInChildren<IslandPreview>();
		Assert.StartsWith("preview_DesertIsland", preview.name);
		// The preview's y angle must change within two frames.
		float turn = preview.transform.localEulerAngles.y;
		Run(2);
		Assert.NotEqual(turn, preview.transform.localEulerAngles.y);
		Assert.False(Find("RewardWindow").activeSelf);
		Assert.Null(Bubble("ExitBubble", "DesertIsland"));
		Tap(Find("AcceptRewardIslandButton"));
		Run(2);
		Assert.False(Find("IslandReward3D").activeSelf);
		// Within two frames of the accept, the 3D display is hidden and the preview destroyed. The
		// check uses Unity's overloaded == for destroyed objects.
		Assert.True(preview == null);
		// Four more reward windows follow, each accepted with 30 frames between them, and the exit
		// bubble stays away through all of them.
		for (int i = 0; i < 4; i++)
		{
			Assert.True(Find("RewardWindow").activeSelf);
			Assert.Null(Bubble("ExitBubble", "DesertIsland"));
			Tap(Find("AcceptRewardButton"));
			Run(30);
		}
		Assert.NotNull(Bubble("ExitBubble", "DesertIsland"));
		Assert.DoesNotContain(Host.Log.Skip(logged), l => l.StartsWith("Error") || l.StartsWith("Exception"));

		// With DesertIsland locked again, the exit tap sends no change to it; once unlocked, the
		// same tap loads it.
		World.getIsland("DesertIsland").isLocked = true;
		Tap(Bubble("ExitBubble", "DesertIsland"));
		Assert.DoesNotContain("DesertIsland", heard.scenes);
		World.getIsland("DesertIsland").isLocked = false;
		Tap(Bubble("ExitBubble", "DesertIsland"));
		Assert.Equal("DesertIsland", Navigation.GetCurrentScene());
	}

	[Fact]
	public void ModelInfoShowsForABuiltSlotAndItsButtonsCollectClearRepairAndMove()
	{
		Start(ModelInfo);
		EnterIsland(0);
		IslandData island = World.currentIsland;
		Build("s2", "House", true);
		island.GetBuildSlotData("s2").nextYieldTime = DateTime.Now.AddSeconds(-1);
		// s2 holds a House with a yield due and s3 a Car, both non-player builds.
		Build("s3", "Car", true);
		ModelInfoPanel panel = Panel<ModelInfoPanel>();

		ChangeIslandMode(IslandEnum.MODE.MODEL, "s2");
		// Selecting s2 shows the panel with DeleteButton and without MoveButton.
		Assert.True(panel.gameObject.activeSelf);
		Assert.True(Find("DeleteButton").activeSelf);
		Assert.False(Find("MoveButton").activeSelf);
		Run(1);
		Tap(Bubble("RewardBubble", "s2"));
		Assert.Equal(10, Economy.currentBricks);
		// The clear press opens ClearWindow, and its accept sends CLEAR for s2.
		panel.OnClearButtonPress();
		Assert.True(Find("ClearWindow").activeSelf);
		Tap(Find("ClearAcceptButton"));
		Assert.Equal("s2", heard.Last(GuiVO.GUI_TYPE.CLEAR).buildSlotId);
		island.GetBuildSlotData("s2").brokenModules = 2;
		// Two broken modules plus UpdateButtons(true) bring up RepairButton, and its release sends
		// REPAIR for s2.
		panel.UpdateButtons(true);
		Assert.True(Find("RepairButton").activeSelf);
		panel.OnRepairButtonRelease();
		Assert.Equal("s2", heard.Last(GuiVO.GUI_TYPE.REPAIR).buildSlotId);

		ChangeIslandMode(IslandEnum.MODE.MODEL, "s3");
		// The Car on s3 shows MoveButton, and its release sends START_MOVE for s3. Back in
		// overview mode the panel hides.
		Assert.True(Find("MoveButton").activeSelf);
		panel.OnMoveButtonRelease();
		Assert.Equal("s3", heard.Last(GuiVO.GUI_TYPE.START_MOVE).buildSlotId);
		ChangeIslandMode(IslandEnum.MODE.OVERVIEW, null);
		Assert.False(panel.gameObject.activeSelf);
	}

	[Fact]
	public void AnObstacleWithoutDataHoldsBackNoOtherObstaclesBubble()
	{
		Start(Island);
		EnterIsland(0);
		List<Obstacle> obstacles = Object.FindObjectsOfType<Obstacle>().ToList();
		Obstacle gone = Add<Obstacle>(GameObject.Find("HomeIsland"), "gone");
		gone.id = "gone";
		// "gone" has no data on the island and is put first in the list, before the obstacles that
		// do.
		obstacles.Insert(0, gone);
		Facade.SendNotification("changeIslandMode", new IslandModeVO { mode = IslandEnum.MODE.OVERVIEW, buildslots = Object.FindObjectsOfType<BuildSlot>(), obstacles = obstacles, exits = new List<IslandExit>() });
		Show(Panel<IslandPanel>());
		Run(1);
		// The small clear bubbles of o2 and o3 must still show after it.
		Assert.NotNull(Bubble("ClearBubbleSmall", "o2"));
		Assert.NotNull(Bubble("ClearBubbleSmall", "o3"));
	}

	[Fact]
	public void AnInactiveMissionOfASlotHidesNotTheBubblesOfItsActiveMicroBuildMission()
	{
		Start(Island, MicroBuild);
		EnterIsland(0);
		// The repair mission of s5 waits inactive while a micro build mission asks for a flowerbed there.
		IslandData island = World.currentIsland;
		// s5 is unlocked and given a Lighthouse, then a micro build mission asks for a Flowerbed
		// there.
		island.GetBuildSlotData("s5").isLocked = false;
		Build("s5", "Lighthouse", true);
		island.AddNewMicroBuildMission("s5", "Flowerbed", null);
		Panel<MicroBuildPanel>().gameObject.SetActive(true);
		Show(Panel<IslandPanel>());
		// The micro build being moved is connected to no slot.
		MicrobuildState state = new MicrobuildState { id = "m1", connectedBuildSlotIds = new List<string>() };
		Facade.SendNotification("moveMicroBuild", new MoveMicrobuildVO { microBuildData = new MicrobuildData(state, Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData("Flowerbed")) });
		Run(1);
		// Two attention bubbles for s5 must show.
		Assert.Equal(2, gui.GetComponentsInChildren<BuildButton>().Count(b => b.name.StartsWith("AttentionBubble") && b.id == "s5"));
	}

	[Fact]
	public void AVehicleWhoseMoveIsCompleteShowsItsCompleteSpriteTheFirstTimeItIsSelected()
	{
		Start(ModelInfo);
		EnterIsland(0);
		Build("s3", "Car", true);
		// The Car on s3 has its move mission complete before it is first selected.
		World.currentIsland.GetBuildSlotData("s3").moveMissionComplete = true;
		ChangeIslandMode(IslandEnum.MODE.MODEL, "s3");
		Assert.True(Find("missionCompleteSprite").activeSelf);
		// Selecting it shows missionCompleteSprite and hides the Progress bar.
		Assert.False(Find("Progress").activeSelf);
	}

	[Fact]
	public void AYieldIsPaidOnceWhicheverBubbleCollectsItAndTheOtherBubbleGoes()
	{
		Start(Island, ModelInfo);
		EnterIsland(0);
		Build("s2", "House", true);
		World.currentIsland.GetBuildSlotData("s2").nextYieldTime = DateTime.Now.AddSeconds(-1);
		Show(Panel<IslandPanel>());
		ChangeIslandMode(IslandEnum.MODE.MODEL, "s2");
		Run(1);
		// With the island panel shown and s2 selected, both panels show a reward bubble for s2.
		Assert.Equal(2, gui.GetComponentsInChildren<BuildButton>().Count(b => b.name.StartsWith("RewardBubble") && b.id == "s2"));

		Tap(Bubble("RewardBubble", "s2"));
		Run(1);
		// One tap pays 10 bricks once, and a frame later neither bubble shows.
		Assert.Equal(10, Economy.currentBricks);
		Assert.Null(Bubble("RewardBubble", "s2"));
	}

	[Fact]
	public void MicroBuildsListThePlayersMicroBuildsAndPlaceOneAndAPlacedOneIsAccepted()
	{
		Start(Blueprints, MicroBuild);
		EnterIsland(10, "House", "Flowerbed", "MailBox");
		Show(Panel<MicroBuildPanel>());
		Tap(Find("switchButton"));
		// The micro build list holds Flowerbed and MailBox but not the House; ids are sorted so
		// the order of the buttons does not matter.
		Assert.Equal(new[] { "Flowerbed", "MailBox" }, Prints().Select(b => b.id).OrderBy(id => id));
		Tap(Prints().First(b => b.id == "Flowerbed").gameObject);
		Assert.False(Panel<BlueprintPanel>().gameObject.activeSelf);
		Assert.Equal("Flowerbed", heard.Last(GuiVO.GUI_TYPE.PLACE_MICRO_BUILD).legoModelId);

		// The moved micro build is connected to s1. Its accept sends BUILD_MICRO_BUILD with the
		// Flowerbed and that one slot id.
		MicrobuildState state = new MicrobuildState { id = "m1", connectedBuildSlotIds = new List<string> { "s1" } };
		Facade.SendNotification("moveMicroBuild", new MoveMicrobuildVO { microBuildData = new MicrobuildData(state, Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData("Flowerbed")) });
		Assert.True(Find("acceptButton").activeSelf);
		Tap(Find("acceptButton"));
		Assert.Equal("Flowerbed", heard.Last(GuiVO.GUI_TYPE.BUILD_MICRO_BUILD).microbuildId);
		Assert.Equal(new[] { "s1" }, heard.Last(GuiVO.GUI_TYPE.BUILD_MICRO_BUILD).buildSlotIds);
	}

	[Fact]
	public void AnAchivementShowsItsToast()
	{
		Start(Achivements);
		EnterIsland(0);
		Panel<AchivementPanel>().gameObject.SetActive(true);
		// Adding 100 bricks shows the bricks toast, not the buildings one, and the panel's first
		// label reads "100".
		Economy.AddBricks(100);
		Assert.True(Find("bricks").activeSelf);
		Assert.False(Find("buildings").activeSelf);
		Assert.Equal("100", Panel<AchivementPanel>().GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void BuildingTheThreeModelsOfOneSetShowsTheSetToast()
	{
		Start(Achivements);
		EnterIsland(0);
		Panel<AchivementPanel>().gameObject.SetActive(true);
		// The 3in1 toast is hidden first, so only finishing the set can show it. Up to 600 frames
		// are given for it to appear.
		Find("3in1").SetActive(false);
		foreach (string model in new[] { "Windmill", "Lighthouse", "House" })
			Build("s1", model, false);
		for (int i = 0; i < 600 && !Find("3in1").activeSelf; i++) Run(1);
		Assert.True(Find("3in1").activeSelf);
	}

	[Fact]
	public void OnTheIslandBackClosesTheBlueprintsAndExitLeavesForTheFrontPage()
	{
		Start(Back, Blueprints, ModelBuild);
		EnterIsland(0, "House");
		Panel<BackPanel>().gameObject.SetActive(true);
		OpenBlueprints("s1");
		Assert.True(Find("Back").activeSelf);
		// Back closes the blueprints and the panel offers Exit, which asks for the front page.
		Panel<BackPanel>().OnBackButtonPress();
		Assert.False(Panel<BlueprintPanel>().gameObject.activeSelf);
		Assert.True(Find("Exit").activeSelf);
		Panel<BackPanel>().OnExitButtonPress();
		Assert.Equal("Frontpage", heard.scenes.Last());
	}

	[Fact]
	public void InTheBuilderTheKnobsStartTheBuildBackGivesItUpAndExitContinuesOnceTheModelIsComplete()
	{
		Start(Back);
		Host.RegisterScene("ModelBuilder", BuilderScene);
		EnterIsland(50, "House");
		// The build state is set directly. The scene change then builds the registered builder
		// scene, and three frames later exactly one ALL_KNOBS_FIXED event has been heard.
		Facade.RetrieveProxy<BuildStateProxy>().currentModelId = "House";
		Facade.RetrieveProxy<BuildStateProxy>().currentBuildSlotId = "s1";
		Facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "ModelBuilder" });
		RunUntilShown("ModelBuilder");
		Run(3);
		Assert.Single(heard.events, e => e.type == GuiVO.GUI_TYPE.ALL_KNOBS_FIXED);
		Assert.True(Find("Back").activeSelf);
		Assert.False(Find("Exit").activeSelf);
		// Before the model is complete, Exit sends no CONTINUE and Back sends BACK.
		Panel<BackPanel>().OnExitButtonPress();
		Assert.Null(heard.Last(GuiVO.GUI_TYPE.CONTINUE));
		Panel<BackPanel>().OnBackButtonPress();
		Assert.NotNull(heard.Last(GuiVO.GUI_TYPE.BACK));

		Facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "ModelBuilder" });
		RunUntilShown("ModelBuilder");
		// After reopening, a complete buildModeEvent (4 of 4) swaps Back for Exit, which then
		// sends CONTINUE.
		Facade.SendNotification("buildModeEvent", new BuildModeVO { modulesTotal = 4, modulesPlacedCorrect = 4 });
		Assert.False(Find("Back").activeSelf);
		Assert.True(Find("Exit").activeSelf);
		Panel<BackPanel>().OnExitButtonPress();
		Assert.NotNull(heard.Last(GuiVO.GUI_TYPE.CONTINUE));
	}

	[Fact]
	public void TheNewGameResetsTheWorldPlayerEconomyAndAchivementsSavesAndStartsOnHomeIsland()
	{
		// Started without panels, only MainGuiMediator itself is used.
		Start();
		EnterIsland(0, "Windmill");
		Economy.AddBricks(100);
		World.getIsland("DesertIsland").isLocked = false;
		// NewGame drops the Windmill, locks DesertIsland again and resets the bricks to 50. It
		// also saves achievements with 50 bricks and goes to HomeIsland.
		mediator.NewGame();
		Assert.False(Player.HasModel("Windmill"));
		Assert.True(World.getIsland("DesertIsland").isLocked);
		Assert.Equal(50, Economy.currentBricks);
		Assert.Contains("<achivements bricks=\"50\"", PlayerPrefs.GetString("savegame", ""));
		Assert.Equal("HomeIsland", Navigation.GetCurrentScene());
	}
}
