/*
 * Exercises the island scene through the running game. IslandScene.Build lays out a scene
 * hierarchy, and World.Start registers it as the "HomeIsland" builder. World.Start also starts a
 * new game, records every "changeIslandMode" body in a fresh listener, and awards models. Each
 * test then enters the island with Play.Go, advances frames through the World helpers (Frames,
 * Until, Drag, Tap, Swipe), and checks the scene's components, the island data from WorldProxy,
 * the recorded modes and the "savegame" string in PlayerPrefs. World.Start must run before Play.Go
 * and before anything reads Home. The listener is replaced on each Start, so Modes only holds
 * changes since the latest Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using model.vo.island;
using view.components.island;

/// <summary>
/// What the island scene HomeIsland holds, placed as the sitemap's world has it: the camera holder
/// on its rail, two areas with the build slots, the obstacles with their collapse steps, a
/// decoration, an exit, the island's ground with a no-build patch, and the road network "roads".
/// Built under the inactive root, so every Awake sees the inspector fields.
/// </summary>
public static class IslandScene
{
	/// <summary>
	/// Centre of the no-build patch. The patch mesh spans 30 units either way in x and z, so a
	/// point lies outside it when the larger of its |dx| and |dz| from here reaches 30.
	/// </summary>
	public static readonly Vector3 NoBuild = new Vector3(150, 0, 150);

	public static void Build(GameObject root)
	{
		// Unity runs Awake when an object first becomes active. Keeping the root inactive holds
		// back every component's Awake until the SetActive(true) at the end.
		root.SetActive(false);
		GameObject holder = Child(root, "CameraHolder", new Vector3(150, 150, -250));
		// The tag is what lets Camera.main, which World.OnScreen uses, find this camera.
		Child(holder, "Main Camera", holder.transform.position).AddComponent<Camera>().tag = "MainCamera";
		CameraHolder cameraHolder = holder.AddComponent<CameraHolder>();
		// Reflection writes the private rail. The four points sit around (150, _, 100): 350 units
		// away in z and 400 in x. They are children of the root, not of the holder.
		Set(cameraHolder, "path", new[] { new Vector3(150, 150, -250), new Vector3(550, 150, 100), new Vector3(150, 150, 450), new Vector3(-250, 150, 100) }
			.Select(p => Child(root, "rail", p)).ToList());
		// A single look target, nested under "LookAt", at the centre of the ground.
		Set(cameraHolder, "lookPath", new List<GameObject> { Child(Child(root, "LookAt", new Vector3(150, 0, 100)), "look", new Vector3(150, 0, 100)) });

		// Area a1 is centred at (150, 0, 0) with a 400 by 100 footprint, so it covers x from -50
		// to 350 and z from -50 to 50. Slot positions come from the island data through
		// World.SlotPosition, so the game must already be started when this runs.
		Area(root, "a1", new Vector3(150, 0, 0), new Vector3(400, 10, 100), "s1", "s2", "s3", "s4");
		Area(root, "a2", new Vector3(0, 0, 200), new Vector3(100, 10, 100), "s5");
		// o1 gets two sinking parts; o2 and o3 get one each.
		Obstacle(root, "o1", new Vector3(300, 0, 40), 2);
		Obstacle(root, "o2", new Vector3(100, 0, 60), 1);
		Obstacle(root, "o3", new Vector3(0, 0, 60), 1);
		Child(root, "d1", new Vector3(0, 0, -60)).AddComponent<Decoration>().id = "d1";
		GameObject exit = Child(root, "e1", new Vector3(-80, 0, 0));
		exit.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
		exit.AddComponent<IslandExit>().id = "e1";

		// A collider of 500 by 400 centred at (150, 0, 100) covers x from -100 to 400 and z from
		// -100 to 300. That is the same rectangle as the IslandMesh quad and the bounds checked
		// for new micro-builds.
		GameObject ground = Child(root, "ActivityArea", new Vector3(150, 0, 100));
		ground.AddComponent<BoxCollider>().size = new Vector3(500, 1, 400);
		ground.AddComponent<ActivityArea>();
		// The mesh children sit at world zero with no rotation or scale, so their mesh vertices
		// are world coordinates even though the parent is offset.
		Mesh(Child(ground, "IslandMesh", Vector3.zero), new Vector3(-100, 0, -100), new Vector3(400, 0, 300)).AddComponent<IslandMesh>();
		// Patch quad from (120, 0, 120) to (180, 0, 180).
		Mesh(Child(ground, "NoBuildMesh", Vector3.zero), NoBuild - new Vector3(30, 0, 30), NoBuild + new Vector3(30, 0, 30)).AddComponent<NoBuildMesh>();

		GameObject roads = Child(root, "roads", Vector3.zero);
		// The waypoints are w0 (200, 0, 20), w1 (240, 0, 50) and w2 (160, 0, 50), named by index.
		GameObject[] waypoints = new[] { new Vector3(200, 0, 20), new Vector3(240, 0, 50), new Vector3(160, 0, 50) }
			.Select((p, i) => Child(roads, "w" + i, p)).ToArray();
		for (int i = 0; i < 3; i++)
		{
			WayPoint waypoint = waypoints[i].AddComponent<WayPoint>();
			waypoint.id = "w" + i;
			// Each waypoint links to the other two. ToArray runs the filter at once, so the
			// captured loop index is read while it still names this waypoint.
			waypoint.connections = waypoints.Where(w => w != waypoints[i]).ToArray();
		}
		roads.AddComponent<RoadNetwork>().id = "roads";
		// Reactivation is where every component added above runs its Awake.
		root.SetActive(true);
	}

	static GameObject Child(GameObject parent, string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.position = position;
		return go;
	}

	static void Set(object target, string field, object value)
	{
		// Only private instance fields declared on the target's own type are found. A wrong name
		// makes GetField return null, and SetValue then throws NullReferenceException.
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	static void Area(GameObject root, string id, Vector3 center, Vector3 size, params string[] slots)
	{
		GameObject area = Child(root, id, center);
		area.AddComponent<BoxCollider>().size = size;
		area.AddComponent<IslandArea>().id = id;
		// Each slot is placed at the position the island data gives for its id.
		foreach (string slot in slots)
			Child(area, slot, World.SlotPosition(slot)).AddComponent<BuildSlot>().id = slot;
	}

	/// <summary>An obstacle whose parts sink one after another.</summary>
	static void Obstacle(GameObject root, string id, Vector3 position, int parts)
	{
		GameObject obstacle = Child(root, id, position);
		obstacle.AddComponent<Obstacle>().id = id;
		// The parts share the obstacle's position, shifted 1 unit along x per index. With
		// nonAnimationYOffset at -2, the sunk parts are expected just below y = -1.9.
		ObstacleAnimation animation = Child(obstacle, "animation", position).AddComponent<ObstacleAnimation>();
		animation.targets = Enumerable.Range(0, parts).Select(i => Child(obstacle, "part" + i, position + Vector3.right * i).transform).ToArray();
		animation.nonAnimationYOffset = -2;
	}

	/// <summary>A flat quad from min to max (x and z).</summary>
	static GameObject Mesh(GameObject go, Vector3 min, Vector3 max)
	{
		Mesh mesh = new Mesh();
		// The corner vertices take y = 0; min and max keep their own y, which is 0 in every call
		// here.
		mesh.vertices = new[] { min, new Vector3(max.x, 0, min.z), max, new Vector3(min.x, 0, max.z) };
		// Both triangles wind clockwise seen from above, which Unity treats as the front face, so
		// the quad faces up.
		mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
		go.AddComponent<MeshCollider>().sharedMesh = mesh;
		return go;
	}
}

/// <summary>
/// The game from its start, its world and the island scene, and a player's mouse.
/// </summary>
public static class World
{
	/// <summary>
	/// Replaced on every Start, so old runs' mode changes drop out.
	/// </summary>
	static Listener heard;
	/// <summary>
	/// A new list on every read, in the order the listener recorded the bodies.
	/// </summary>
	public static List<IslandModeVO> Modes { get { return heard.Bodies<IslandModeVO>("changeIslandMode").ToList(); } }

	public static IFacade Start(params string[] models)
	{
		IFacade game = Play.Start();
		// Registered right after the game starts, so it hears the first mode change of any later
		// island entry.
		game.RegisterMediator(heard = new Listener("changeIslandMode"));
		// The GUI root's camera passes the presses that hit no widget to MainGui.
		view.components.gui.MainGui.instance.gameObject.AddComponent<UICamera>();
		// From here on, entering "HomeIsland" builds the scene with IslandScene.Build.
		Host.RegisterScene("HomeIsland", IslandScene.Build);
		foreach (string model in models)
			game.RetrieveProxy<PlayerProxy>().AwardModel(model);
		return game;
	}

	/// <summary>
	/// Resolved through the current facade on each read. After SaveRestartAndLoad it returns the
	/// reloaded run's island, which is why tests read slot data again afterwards.
	/// </summary>
	public static IslandData Home { get { return ApplicationFacade.Instance.RetrieveProxy<WorldProxy>().getIsland("HomeIsland"); } }
	/// <summary>
	/// Looked up on each read. Tests fetch components through it again after each Play.Go rather
	/// than keeping older ones.
	/// </summary>
	public static Island Island { get { return UnityEngine.Object.FindObjectOfType<Island>(); } }

	public static Vector3 SlotPosition(string id) { return Home.GetBuildSlotData(id).position; }

	public static void Build(string slotId, string modelId)
	{
		// Writes the build into the island data only; tests enter the island again to see the
		// model in the scene.
		Home.SetModelBuild(slotId, ApplicationFacade.Instance.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData(modelId), false);
	}

	public static void Gui(GuiVO.GUI_TYPE type, string id, string model = null)
	{
		// The same id fills the slot, obstacle and micro-build fields, so one helper serves slot,
		// obstacle and micro-build commands. The model id is only passed for placements.
		ApplicationFacade.Instance.SendNotification("guiEvent", new GuiVO { type = type, buildSlotId = id, obstacleId = id, microbuildId = id, legoModelId = model });
	}

	/// <summary>Saves, starts a new run with that save and loads it, which enters the saved island.</summary>
	public static void SaveRestartAndLoad()
	{
		ApplicationFacade.Instance.RetrieveProxy<SaveLoadProxy>().Save();
		// The saved string is kept aside and written back after Start, so the new run loads
		// exactly this save whatever Start left under the key.
		string saved = PlayerPrefs.GetString("savegame");
		Start();
		PlayerPrefs.SetString("savegame", saved);
		ApplicationFacade.Instance.RetrieveProxy<SaveLoadProxy>().Load();
		// The fresh listener hearing a mode change is the sign that the loaded island has been
		// entered.
		Until(() => Modes.Count > 0);
	}

	public static void Frames(int n) { for (int i = 0; i < n; i++) Host.Step(); }

	public static void Until(Func<bool> done, int max = 2000)
	{
		// The condition is checked before each step, so one that already holds costs no frames.
		// After at most max frames (2000 by default) the assert fails the test if it still does
		// not hold.
		for (int i = 0; i < max && !done(); i++) Host.Step();
		Assert.True(done());
	}

	/// <summary>
	/// The implicit conversion to Vector2 drops the depth in z.
	/// </summary>
	public static Vector2 OnScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	/// <summary>Presses the left button at a screen point, moves it in steps to another and lets go.</summary>
	public static void Drag(Vector2 from, Vector2 to, int steps = 10)
	{
		// The press is held for one frame at the start point before any movement.
		Host.MousePosition = from;
		Host.SetMouseButton(0, true);
		Host.Step();
		for (int i = 1; i <= steps; i++)
		{
			// With 10 steps the pointer moves a tenth of the way per frame and ends exactly on the
			// target. A drag takes steps + 2 frames in all.
			Host.MousePosition = Vector2.Lerp(from, to, (float)i / steps);
			Host.Step();
		}
		Host.SetMouseButton(0, false);
		Host.Step();
	}

	/// <summary>
	/// With zero steps the move loop is skipped: one frame pressed and one released at the same
	/// point.
	/// </summary>
	public static void Tap(Vector3 world) { Vector2 p = OnScreen(world); Drag(p, p, 0); }

	/// <summary>One finger touches a screen point, moves in steps to another and lifts.</summary>
	public static void Swipe(Vector2 from, Vector2 to, int steps = 10)
	{
		for (int i = 0; i <= steps + 1; i++)
		{
			// With 10 steps this gives 12 frames: Began, ten Moved, then Ended.
			TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
			// A zero-step swipe would divide 0 by 0, so it uses factor 1. Both of its frames then
			// sit on the end point, which matches a tap where start and end are equal.
			Host.SetTouches(new Touch { position = Vector2.Lerp(from, to, steps == 0 ? 1 : (float)i / steps), phase = phase });
			Host.Step();
		}
		// Clears the touches so later frames see no finger.
		Host.SetTouches();
	}
}

public class IslandTests
{
	[Fact]
	public void EnteringAnIslandShowsItsStateFromTheDataAndTheSaveWithTheModelsBuilt()
	{
		World.Start();
		Play.Go("HomeIsland");
		World.Build("s1", "House");
		// Only s1 is built by the test; the lighthouse on s5 checked below must come from the
		// island's own data.
		World.SaveRestartAndLoad();

		Island island = World.Island;
		BuildSlot house = island.GetBuildSlot("s1"), lighthouse = island.GetBuildSlot("s5");
		Assert.StartsWith("House_", house.model.name);
		// The built model hangs under its slot's transform.
		Assert.Same(house.transform, house.model.transform.parent);
		Assert.StartsWith("Lighthouse_", lighthouse.model.name);
		Assert.True(house.isActive && lighthouse.isActive && !island.GetBuildSlot("s2").HasModel());
		Assert.True(island.GetObstacle("o1").gameObject.activeSelf && island.GetObstacle("o1").isActive);
		// FindObjectsOfType skips inactive objects, so the decoration must be hidden or gone.
		Assert.False(UnityEngine.Object.FindObjectsOfType<Decoration>().Any());
		Assert.False(UnityEngine.Object.FindObjectOfType<IslandExit>().isActive);
		IslandModeVO mode = World.Modes.Last();
		Assert.Equal(IslandEnum.MODE.OVERVIEW, mode.mode);
		// The counts match the five slots and three obstacles placed by IslandScene.
		Assert.Equal(5, mode.buildslots.Length);
		Assert.Equal(3, mode.obstacles.Count);
	}

	[Fact]
	public void TappingABuildSlotSelectsItAndTheGuiGetsIt()
	{
		World.Start();
		Play.Go("HomeIsland");

		World.Tap(World.SlotPosition("s2"));

		IslandModeVO mode = World.Modes.Last();
		Assert.Equal(IslandEnum.MODE.MODEL, mode.mode);
		Assert.Equal("s2", mode.id);
		// The frames let the camera settle into its restricted state inside a1, the area holding
		// s2.
		World.Frames(40);
		CameraHolder camera = UnityEngine.Object.FindObjectOfType<CameraHolder>();
		Assert.Equal(CameraHolder.CAMERA_STATE.RESTRICTED, camera.state);
		Assert.Equal("a1", camera.transform.parent.name);
	}

	[Fact]
	public void ALockedSlotIsNotSelectedUntilItsRewardUnlocksIt()
	{
		World.Start();
		Play.Go("HomeIsland");
		// s5 is still locked here, so tapping it must not produce a mode change for it.
		World.Tap(World.SlotPosition("s5"));
		Assert.DoesNotContain(World.Modes, m => m.id == "s5");

		// The house mission unlocks s5.
		World.Build("s1", "House");
		// Entering again makes the new data show in the scene.
		Play.Go("HomeIsland");
		World.Tap(World.SlotPosition("s5"));
		Assert.Equal("MODEL:s5", World.Modes.Last().mode + ":" + World.Modes.Last().id);
	}

	[Fact]
	public void TheDecorationThatAMissionWinsShowsAndItsRewardIsCollectedAndSaved()
	{
		World.Start();
		World.Build("s1", "House");
		World.Home.SetModelRepaired("s5");
		Play.Go("HomeIsland");

		Assert.True(UnityEngine.Object.FindObjectOfType<Decoration>().isActive);
		World.SaveRestartAndLoad();
		// The reward flag is read from the reloaded run's data, so it must have gone through the
		// save.
		Assert.True(World.Home.GetAllMissions().Single(m => m.id == "repair").rewards.Single(r => r.type == RewardEnum.REWARDTYPE.DECORATION).hasBeenAwarded);
	}

	[Fact]
	public void TheCreatureWalksToTheObstacleSmashesItStepByStepAndTheAcceptClearsIt()
	{
		World.Start("31021_Bunny");
		Play.Go("HomeIsland");
		World.Build("s4", "31021_Bunny");
		Play.Go("HomeIsland");
		Creature bunny = World.Island.GetBuildSlot("s4").model.GetComponent<Creature>();
		// The parts of o1's animation, found by the name of the animation's parent.
		Transform[] parts = UnityEngine.Object.FindObjectsOfType<ObstacleAnimation>().Single(a => a.transform.parent.name == "o1").targets;

		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE, "o1");
		World.Until(() => bunny.state == Creature.CreatureState.SMASHING);
		// The creature must be within 2 units of o1's position when smashing starts.
		Assert.True(Vector3.Distance(bunny.transform.position, new Vector3(300, 0, 40)) < 2);
		World.Until(() => parts[0].position.y < -1.9f);
		// The first part has sunk while the second is still untouched, so the parts go one at a
		// time.
		Assert.Equal(0, parts[1].position.y);
		World.Until(() => World.Home.GetObstacleData("o1").isReadyToBeCleared);
		Assert.True(parts[1].position.y < -1.9f);

		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT, "o1");

		Assert.True(World.Home.GetObstacleData("o1").isCleared);
		Assert.False(World.Island.GetObstacle("o1").gameObject.activeSelf);
		// After the accept, the creature heads back to its own slot.
		Assert.Equal(World.SlotPosition("s4"), bunny.GetCurrentTargetDestination());
		Assert.True(World.Home.GetAllMissions().Single(m => m.id == "grass").isCompleted);
		Assert.True(World.Island.GetComponentsInChildren<IslandExit>().Single().isActive);
		// The cleared obstacle's id must reach the saved string.
		Assert.Contains("o1", PlayerPrefs.GetString("savegame"));
	}

	[Fact]
	public void TheBricksOfACollectedYieldPopUpOverTheSlotAndATapTakesThem()
	{
		World.Start();
		Play.Go("HomeIsland");

		// The reward is spawned at slot s1 with 10 bricks.
		ApplicationFacade.Instance.SendNotification("brick_reward", new RewardVO { type = RewardVO.SPAWN_TYPE.BUILDSLOT, id = "s1", amount = 10 });
		World.Frames(40);

		RewardBrick brick = UnityEngine.Object.FindObjectOfType<RewardBrick>();
		Assert.True(Vector3.Distance(brick.transform.position, World.SlotPosition("s1")) < 5);
		World.Tap(brick.transform.position);
		Assert.True(brick.hasBeenCollected);
		// The frames give the collected brick time to leave the scene.
		World.Frames(20);
		Assert.Null(UnityEngine.Object.FindObjectOfType<RewardBrick>());
	}

	[Fact]
	public void AMovedMicroBuildFollowsTheDragOnTheGroundStaysOffTheNoBuildGroundAndKeepsItsPlace()
	{
		World.Start("Flowerbed");
		Play.Go("HomeIsland");
		World.Home.AddMicroBuild(ApplicationFacade.Instance.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData("Flowerbed"), new Vector3(100, 0, 100));
		Play.Go("HomeIsland");
		MicroBuildSlot flowers = UnityEngine.Object.FindObjectOfType<MicroBuildSlot>();

		World.Gui(GuiVO.GUI_TYPE.START_MOVE, flowers.id);
		// START_MOVE comes first, then a drag from the model's screen point to that of (60, 0,
		// 120) on the ground.
		World.Drag(World.OnScreen(flowers.transform.position), World.OnScreen(new Vector3(60, 0, 120)));

		Assert.True(Vector3.Distance(flowers.transform.position, new Vector3(60, 0, 120)) < 1);
		MicrobuildData data = World.Home.GetAllMicrobuildData().Single();
		Assert.Equal(flowers.transform.position, data.position);
		// The save must hold the new position in the form Separator.Separate gives it.
		Assert.Contains(Separator.Separate(data.position), PlayerPrefs.GetString("savegame"));

		World.Gui(GuiVO.GUI_TYPE.START_MOVE, flowers.id);
		// The second drag aims at the patch centre.
		World.Drag(World.OnScreen(flowers.transform.position), World.OnScreen(IslandScene.NoBuild));

		Vector3 fromPatch = flowers.transform.position - IslandScene.NoBuild;
		Assert.True(Mathf.Max(Mathf.Abs(fromPatch.x), Mathf.Abs(fromPatch.z)) >= 30);
		// The model must have moved more than 20 units toward the patch and stopped outside it.
		// The patch edge at x = 120 lies 60 units from the start.
		Assert.True(Vector3.Distance(flowers.transform.position, new Vector3(60, 0, 120)) > 20);
		// The data entry read earlier still matches the model, so a refused spot is not written.
		Assert.Equal(flowers.transform.position, data.position);
	}

	[Fact]
	public void AVehicleDrivesHomeStartEndHomeKeepsItsProgressAndYieldsAtTheEnd()
	{
		World.Start("Car");
		Play.Go("HomeIsland");
		World.Build("s3", "Car");
		Play.Go("HomeIsland");
		BuildslotData slot = World.Home.GetBuildSlotData("s3");

		World.Gui(GuiVO.GUI_TYPE.START_MOVE, "s3");
		Vehicle car = World.Island.GetBuildSlot("s3").model.GetComponent<Vehicle>();
		Assert.Equal(Creature.CreatureState.PATROL, car.state);
		// Waits for the second sub-route and then 30 frames more, so the car is partway along it
		// when the scene is left.
		World.Until(() => car.currentSubRouteIndex == 1 && car.state == Creature.CreatureState.PATROL);
		World.Frames(30);
		Vector3 left = car.transform.position;

		// Entering again must resume on the same sub-route within 3 units of where it was.
		Play.Go("HomeIsland");
		car = World.Island.GetBuildSlot("s3").model.GetComponent<Vehicle>();
		Assert.Equal(1, car.currentSubRouteIndex);
		Assert.True(Vector3.Distance(left, car.transform.position) < 3);
		World.Frames(20);
		left = car.transform.position;

		World.SaveRestartAndLoad();
		slot = World.Home.GetBuildSlotData("s3");
		car = World.Island.GetBuildSlot("s3").model.GetComponent<Vehicle>();
		Assert.Equal(1, car.currentSubRouteIndex);
		Assert.True(Vector3.Distance(left, car.transform.position) < 3);
		// The route's end names a scene object, found by name.
		Vector3 end = GameObject.Find(World.Home.GetActivityData("drive").GetRoute(slot.currentModelRoute).end).transform.position;
		float nearEnd = float.MaxValue;
		// The closure runs once per frame, keeping the car's closest approach to the route end
		// until the slot has a reward.
		World.Until(() => { nearEnd = Mathf.Min(nearEnd, Vector3.Distance(car.transform.position, end)); return slot.hasReward; });

		Assert.True(nearEnd < 2);
		// Once the reward is there, the car is parked exactly on its slot and no longer moving.
		Assert.Equal(World.SlotPosition("s3"), car.transform.position);
		Assert.False(slot.isMoving);
	}

	[Fact]
	public void AVehicleWhoseRouteLeavesAWaypointWithNoLinksOfItsOwnWaitsThereAndStillYields()
	{
		World.Start("Car");
		World.Build("s3", "Car");
		Play.Go("HomeIsland");
		// w1 as a waypoint whose connections are left unset in the scene: the others lead to it, none from it.
		GameObject.Find("w1").GetComponent<WayPoint>().connectedWaypoints = null;
		BuildslotData slot = World.Home.GetBuildSlotData("s3");

		World.Gui(GuiVO.GUI_TYPE.START_MOVE, "s3");
		World.Until(() => slot.hasReward);

		// The log must report the missing route from w1, and the car still gets home.
		Assert.Contains(Host.Log, l => l.Contains("No route between: w1"));
		Assert.Equal(World.SlotPosition("s3"), World.Island.GetBuildSlot("s3").model.transform.position);
	}

	[Fact]
	public void AWaypointPicksARandomLinkOnlyAmongItsFilledSlots()
	{
		TestGame.Reset();
		WayPoint linked = new GameObject("w1").AddComponent<WayPoint>(), unset = new GameObject("w2").AddComponent<WayPoint>();
		GameObject go = new GameObject("w0");
		// Kept inactive so the connections are set before WayPoint's Awake.
		go.SetActive(false);
		WayPoint waypoint = go.AddComponent<WayPoint>();
		// Slots left empty in the inspector.
		waypoint.connections = new GameObject[] { null, linked.gameObject, null };
		go.SetActive(true);

		// Twenty draws never return an empty slot.
		for (int i = 0; i < 20; i++) Assert.Same(linked, waypoint.GetRandomConnection());
		// A waypoint with no connections set returns null.
		Assert.Null(unset.GetRandomConnection());
	}

	[Fact]
	public void ABlobShadowUnderABuiltModelLeavesTheModelInItsOwnLayers()
	{
		World.Start();
		World.Build("s1", "House");
		Play.Go("HomeIsland");
		GameObject house = World.Island.GetBuildSlot("s1").model;
		// A layer on the model that no shadow code would pick for it.
		house.layer = LayerMask.NameToLayer("UI");
		// GetComponentsInChildren includes the model itself. Objects the shadow adds later are not
		// in this snapshot and so are not checked.
		Dictionary<GameObject, int> layers = house.GetComponentsInChildren<Transform>().ToDictionary(t => t.gameObject, t => t.gameObject.layer);

		view.components.BlobShadow.AddBlobShadow(house);

		Assert.All(layers, l => Assert.Equal(l.Value, l.Key.layer));
	}

	[Fact]
	public void AWaveSheetPlaysItsCellsAtTheFramesPerSecondSet()
	{
		TestGame.Reset();
		GameObject wave = new GameObject("wave");
		wave.AddComponent<MeshRenderer>();
		TextureAnimator animator = new GameObject("waves").AddComponent<TextureAnimator>();
		animator.WaveMeshes = new[] { wave };
		animator.minAnimations = 1;
		animator.maxAnimations = 2;
		// A 4 by 2 sheet, which is the 8 cells counted below.
		animator.x = 4;
		animator.y = 2;
		animator.FPS = 30;

		// Only distinct texture offsets count, so cells shown again add nothing.
		HashSet<Vector2> shown = new HashSet<Vector2>();
		for (int i = 0; i < 30; i++) { Host.Step(); shown.Add(wave.renderer.material.mainTextureOffset); }

		// In one second at 30 frames a second the wave goes through all 8 cells of its sheet.
		Assert.True(shown.Count >= 8);
	}

	[Fact]
	public void TheCameraSpinsOnItsRailZoomsFliesIntoAnAreaPansAndFliesBack()
	{
		World.Start();
		Play.Go("HomeIsland");
		CameraHolder camera = UnityEngine.Object.FindObjectOfType<CameraHolder>();

		// A 300 px drag turns the camera by part of its rail, counted frame by frame as it coasts.
		float turned = 0, last = camera.GetRailPos();
		for (int i = 0; i < 60; i++)
		{
			// The pointer moves 30 px left on each of the first 10 frames, from x 700 to 400. It
			// is held for frames 0 to 10 and then released, leaving 49 frames of coasting.
			Host.MousePosition = new Vector2(700 - 30 * Mathf.Min(i, 10), 300);
			Host.SetMouseButton(0, i <= 10);
			Host.Step();
			// Each frame's change is wrapped into the range -0.5 to 0.5 on a period of 1. A jump
			// from 0.99 to 0.01 gives -0.98, which wraps to 0.02 rather than counting 0.98.
			turned += Mathf.Abs(Mathf.Repeat(camera.GetRailPos() - last + 0.5f, 1f) - 0.5f);
			last = camera.GetRailPos();
		}
		// The camera must have turned, but by less than half the rail.
		Assert.InRange(turned, 0.001f, 0.5f);
		// The wheel is held for one frame only and then given 30 frames to zoom.
		Host.MouseScrollWheel = 0.5f;
		Host.Step();
		Host.MouseScrollWheel = 0;
		World.Frames(30);
		Assert.True(camera.GetZoomLevel() < 0.6f);

		// (30, 0, 220) lies inside a2, which covers x from -50 to 50 and z from 150 to 250.
		World.Tap(new Vector3(30, 0, 220));
		World.Frames(40);
		Assert.Equal(CameraHolder.CAMERA_STATE.RESTRICTED, camera.state);
		Assert.Equal("a2", camera.transform.parent.name);
		Vector3 offset = camera.roamingPlaneOffset;
		// A 28 px drag from the screen centre must pan inside the area.
		World.Drag(new Vector2(512, 384), new Vector2(540, 384));
		Assert.NotEqual(offset, camera.roamingPlaneOffset);

		World.Gui(GuiVO.GUI_TYPE.BACK, null);
		World.Frames(40);
		Assert.Equal(CameraHolder.CAMERA_STATE.RAIL, camera.state);
		Assert.Equal(IslandEnum.MODE.OVERVIEW, World.Modes.Last().mode);
	}

	[Fact]
	public void AnExitLeadsToItsIslandOnlyWhenThatIslandIsOpen()
	{
		World.Start();
		Play.Go("HomeIsland");
		World.Home.GetAllExitData().Single().isLocked = false;
		Play.Go("HomeIsland");
		Vector3 exit = UnityEngine.Object.FindObjectOfType<IslandExit>().transform.position;

		// The exit is open, but its target island is still locked, so nothing loads.
		World.Tap(exit);
		World.Frames(10);
		Assert.Equal("HomeIsland", Application.loadedLevelName);

		ApplicationFacade.Instance.RetrieveProxy<WorldProxy>().getIsland("DesertIsland").isLocked = false;
		World.Tap(exit);
		World.Until(() => Application.loadedLevelName == "DesertIsland");
		Assert.Equal("DesertIsland", ApplicationFacade.Instance.RetrieveProxy<WorldProxy>().currentIslandId);
	}

	[Fact]
	public void ALockedObstacleIsNotClearedAndASmashedOneKeepsItsCreatureUntilAccepted()
	{
		World.Start("31021_Bunny", "31014_PowerDigger");
		Play.Go("HomeIsland");
		World.Build("s4", "31021_Bunny");
		// Updates the obstacle status for both creature ids before the island is entered.
		World.Home.CheckObstacleStatus(new List<string> { "31021_Bunny", "31014_PowerDigger" });
		Play.Go("HomeIsland");

		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE, "o2");
		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE, "o1");
		World.Until(() => World.Home.GetObstacleData("o1").isReadyToBeCleared);
		Play.Go("HomeIsland");

		// o2 received the clear command first, yet no model is assigned to it.
		Assert.False(World.Island.GetObstacle("o2").HasModel());
		// The smashed o1 holds the very object that sits on s4.
		Assert.Same(World.Island.GetBuildSlot("s4").model, World.Island.GetObstacle("o1").model);
	}

	[Fact]
	public void ACreatureWonDuringTheVisitIsLoadedAndClearsItsObstacle()
	{
		World.Start("31021_Bunny");
		Play.Go("HomeIsland");
		World.Build("s4", "31021_Bunny");
		Play.Go("HomeIsland");
		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE, "o1");
		World.Until(() => World.Home.GetObstacleData("o1").isReadyToBeCleared);
		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT, "o1");
		// The digger is not owned at this point.
		Assert.False(ApplicationFacade.Instance.RetrieveProxy<LegoModelProxy>().HasModel("31014_PowerDigger"));

		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE, "o2");
		World.Until(() => World.Home.GetObstacleData("o2").isReadyToBeCleared);
		World.Gui(GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT, "o2");

		Assert.True(World.Home.GetObstacleData("o2").isCleared);
		// No logged line may mention an exception along the way.
		Assert.DoesNotContain(Host.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void ClearingABuildSlotTakesItsModelDownAndSavesTheEmptySlot()
	{
		World.Start();
		Play.Go("HomeIsland");
		World.Build("s2", "House");
		Play.Go("HomeIsland");

		World.Gui(GuiVO.GUI_TYPE.CLEAR, "s2");
		World.Frames(2);

		Assert.False(World.Island.GetBuildSlot("s2").HasModel());
		Assert.False(World.Home.GetBuildSlotData("s2").isBuildOn);
		// Skipping all but one leaves only the latest mode, which must still be s2's model mode.
		Assert.Equal(new[] { "MODEL:s2" }, World.Modes.Skip(World.Modes.Count - 1).Select(m => m.mode + ":" + m.id));
		// The saved string must no longer hold the house's model attribute.
		Assert.DoesNotContain("mi=\"House\"", PlayerPrefs.GetString("savegame"));
	}

	[Fact]
	public void APlacedMicroBuildIsBuiltWhereItWasLetGoOrRemoved()
	{
		World.Start("Flowerbed");
		Play.Go("HomeIsland");

		World.Gui(GuiVO.GUI_TYPE.PLACE_MICRO_BUILD, null, "Flowerbed");
		World.Until(() => UnityEngine.Object.FindObjectOfType<MicroBuildSlot>() != null);
		// The placement that is not yet built is removed through the id "new".
		World.Gui(GuiVO.GUI_TYPE.REMOVE_MICRO_BUILD, "new");
		World.Frames(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType<MicroBuildSlot>());

		World.Gui(GuiVO.GUI_TYPE.PLACE_MICRO_BUILD, null, "Flowerbed");
		World.Until(() => UnityEngine.Object.FindObjectOfType<MicroBuildSlot>() != null);
		MicroBuildSlot placed = UnityEngine.Object.FindObjectOfType<MicroBuildSlot>();
		// (20, 0, 30) lies inside a1.
		World.Drag(World.OnScreen(placed.transform.position), World.OnScreen(new Vector3(20, 0, 30)));
		World.Gui(GuiVO.GUI_TYPE.BUILD_MICRO_BUILD, null);
		World.Until(() => Application.loadedLevelName == "ModelBuilder");

		BuildStateProxy build = ApplicationFacade.Instance.RetrieveProxy<BuildStateProxy>();
		Assert.True(build.isMicroBuild);
		Assert.Equal("s1", build.currentConnectedBuildSlotId);
		// The builder gets the drop point within 1 unit.
		Assert.True(Vector3.Distance(new Vector3(20, 0, 30), build.buildWorldPosition) < 1);
	}

	[Fact]
	public void ANewMicroBuildIsPlacedOnAFreeSpotOfTheIslandGround()
	{
		World.Start("Flowerbed", "MailBox");
		World.Build("s1", "House");
		Play.Go("HomeIsland");
		// Only log lines written after this count are checked.
		int logged = Host.Log.Count;
		List<Vector3> spots = new List<Vector3>();

		foreach (string micro in new[] { "Flowerbed", "MailBox" })
		{
			World.Gui(GuiVO.GUI_TYPE.PLACE_MICRO_BUILD, null, micro);
			// Waits until a micro-build slot carrying this model has appeared.
			World.Until(() => UnityEngine.Object.FindObjectsOfType<MicroBuildSlot>().Any(m => m.model.name.StartsWith(micro)));
			spots.Add(UnityEngine.Object.FindObjectOfType<MicroBuildSlot>().transform.position);
		}

		Assert.DoesNotContain(Host.Log.Skip(logged), l => l.StartsWith("Error"));
		Assert.NotEqual(spots[0], spots[1]);
		foreach (Vector3 spot in spots)
		{
			Vector3 fromPatch = spot - IslandScene.NoBuild;
			// A strict bound: a spot on the patch edge fails here, where the drag test allows it.
			Assert.True(Mathf.Max(Mathf.Abs(fromPatch.x), Mathf.Abs(fromPatch.z)) > 30);
			// Strictly inside the island mesh's rectangle.
			Assert.True(spot.x > -100 && spot.x < 400 && spot.z > -100 && spot.z < 300);
			// More than 10 units from every build slot in the island data.
			Assert.All(World.Home.GetAllBuildSlotData(), slot => Assert.True(Vector3.Distance(slot.position, spot) > 10));
		}
	}

	[Fact]
	public void DraggingPastAnAreasEdgeMovesOnToTheAreaThatWayOrBackToTheRail()
	{
		World.Start();
		Play.Go("HomeIsland");
		CameraHolder camera = UnityEngine.Object.FindObjectOfType<CameraHolder>();
		// Starts inside a2 and waits for the camera to settle there.
		World.Tap(new Vector3(30, 0, 220));
		World.Frames(40);

		// A 600 px drag from right to left must carry the camera on to a1.
		World.Drag(new Vector2(812, 384), new Vector2(212, 384));
		World.Frames(40);
		Assert.Equal("AREA:a1", World.Modes.Last().mode + ":" + World.Modes.Last().id);
		Assert.Equal("a1", camera.transform.parent.name);

		// A 300 px drag in screen y must leave the area and return to the rail.
		World.Drag(new Vector2(512, 234), new Vector2(512, 534));
		World.Frames(40);
		Assert.Equal(IslandEnum.MODE.OVERVIEW, World.Modes.Last().mode);
		Assert.Equal(CameraHolder.CAMERA_STATE.RAIL, camera.state);
	}

	[Fact]
	public void TheKeptCameraComesBackInItsAreaAndOnTheRailWhenTheAreaIsNotOnThisIsland()
	{
		World.Start();
		BuildStateProxy build = ApplicationFacade.Instance.RetrieveProxy<BuildStateProxy>();
		// The kept camera position is set before entry, so it is applied when the island loads.
		build.islandCameraPosition = new CameraPositionVO { state = CameraHolder.CAMERA_STATE.RESTRICTED, areaId = "a2", zoomLevel = 0.8f };
		Play.Go("HomeIsland");
		CameraHolder camera = UnityEngine.Object.FindObjectOfType<CameraHolder>();
		Assert.Equal("a2", camera.transform.parent.name);
		Assert.Equal("AREA:a2", World.Modes.Last().mode + ":" + World.Modes.Last().id);

		// "t-area" names no area in this scene, so the camera falls back to the rail.
		build.islandCameraPosition = new CameraPositionVO { state = CameraHolder.CAMERA_STATE.RESTRICTED, areaId = "t-area", zoomLevel = 0.8f };
		Play.Go("HomeIsland");
		Assert.Equal(CameraHolder.CAMERA_STATE.RAIL, UnityEngine.Object.FindObjectOfType<CameraHolder>().state);
		Assert.Equal(IslandEnum.MODE.OVERVIEW, World.Modes.Last().mode);
	}

	[Fact]
	public void AOneFingerTouchTapsASlotAndTurnsTheCameraAsTheMouseDoes()
	{
		World.Start();
		Play.Go("HomeIsland");
		CameraHolder camera = UnityEngine.Object.FindObjectOfType<CameraHolder>();

		Vector2 slot = World.OnScreen(World.SlotPosition("s2"));
		// A zero-step swipe on s2's screen point acts as a tap.
		World.Swipe(slot, slot, 0);
		Assert.Equal("MODEL:s2", World.Modes.Last().mode + ":" + World.Modes.Last().id);

		World.Gui(GuiVO.GUI_TYPE.BACK, null);
		World.Frames(40);
		float rail = camera.GetRailPos();
		// The same 300 px leftward move as the mouse drag, made with one finger.
		World.Swipe(new Vector2(700, 300), new Vector2(400, 300));
		World.Frames(10);
		Assert.NotEqual(rail, camera.GetRailPos());
	}
}
