/*
 * Drives the model builder end to end on a running game. BuilderScene fills the builder scene's
 * root with its cameras, planes and inspector fields. Builder starts the game on HomeIsland,
 * registers that scene under "ModelBuilder" and offers helpers that wait for the builder, find
 * groups by id and steer the mouse. BuilderTests combines them to check paying, building,
 * repairing, micro builds, camera control, touch speed and drop rules. Builder keeps one Listener
 * in a static field, so Start must run before Done or any wait on the builder is used, and each
 * Start replaces what Done reads.
 */
using System.Collections.Generic;
using System.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using model.vo.island;
using view.components.build;

/// <summary>
/// What the builder scene holds, with the inspector fields set: the builder on the root with its
/// ghost materials and the two planes that show the ghost textures, the camera rail holder with the
/// main camera, and the two ghost cameras, each drawing one ghost layer into its texture.
/// </summary>
public static class BuilderScene
{
	/// <summary>
	/// Builder.Start registers this under "ModelBuilder", so it receives that scene's root. The
	/// root stays inactive while components are added and fields filled, so the builder and camera
	/// holder only wake on the final SetActive(true), with every field already set.
	/// </summary>
	public static void Build(GameObject root)
	{
		root.SetActive(false);
		GameObject holder = Child(root, "CameraHolder");
		// The holder's camera carries the MainCamera tag, so a Camera.main lookup finds the
		// builder's rail camera.
		holder.AddComponent<Camera>().tag = "MainCamera";
		holder.AddComponent<CameraHolder>();
		ModelBuilder builder = root.AddComponent<ModelBuilder>();
		builder.ghostMaterial = new Material(Shader.Find("Transparent/Diffuse"));
		builder.ghostMaterialClear = new Material(Shader.Find("Transparent/Diffuse"));
		// Each ghost camera is named after the layer it draws, "Ghostmodel" for one and
		// "GhostmodelSel" for the other.
		builder.cameraGhost = GhostCamera(root, "Ghostmodel");
		builder.cameraGhostSel = GhostCamera(root, "GhostmodelSel");
		builder.renderTargetPlane = Plane(holder, "ShapesPlane");
		builder.renderTargetPlaneTargetObj = Plane(holder, "SelectedShapePlane");
		root.SetActive(true);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GhostModelCamera GhostCamera(GameObject root, string layer)
	{
		GameObject go = Child(root, layer + "Camera");
		Camera camera = go.AddComponent<Camera>();
		// The mask holds only the named layer's bit; a layer at index 8 gives 1 << 8 = 256. An
		// undefined name makes NameToLayer return -1, and C# masks the shift count to five bits,
		// so the mask becomes 1 << 31.
		camera.cullingMask = 1 << LayerMask.NameToLayer(layer);
		// Each ghost camera draws into its own 512×512 texture with a 24-bit depth buffer instead
		// of the screen.
		camera.targetTexture = new RenderTexture(512, 512, 24);
		return go.AddComponent<GhostModelCamera>();
	}

	static Transform Plane(GameObject holder, string name)
	{
		GameObject go = Child(holder, name);
		// Each plane gets a renderer with an unlit transparent material to show a ghost texture
		// on. Both planes hang under the camera holder, so they move with the builder's camera.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return go.transform;
	}
}

/// <summary>
/// The game on HomeIsland with the builder scene, and the player's hand in the builder.
/// </summary>
public static class Builder
{
	/// <summary>
	/// Set by Start and shared by every test that uses Builder; a later Start replaces it.
	/// </summary>
	static Listener heard;
	/// <summary>
	/// The listener is read again on each access. A read taken before the last group is placed is
	/// empty, and a read taken after holds the buildModeEvent bodies heard since Start.
	/// </summary>
	public static List<BuildModeVO> Done { get { return heard.Bodies<BuildModeVO>("buildModeEvent").ToList(); } }

	public static IFacade Start()
	{
		IFacade game = World.Start();
		// The listener is registered before the scene is registered and the game moves, so no
		// buildModeEvent sent later in the session is missed.
		game.RegisterMediator(heard = new Listener("buildModeEvent"));
		Host.RegisterScene("ModelBuilder", BuilderScene.Build);
		Play.Go("HomeIsland");
		return game;
	}

	/// <summary>Waits for the builder to open and scatter the model, and for its camera to settle.</summary>
	public static void Opens()
	{
		// The group count only rises once the model is scattered, so the wait ends when the kit
		// exists, not merely when the instance is set.
		World.Until(() => ModelBuilder.instance != null && ModelBuilder.instance.GetNumTotalGroups() > 0);
		// No condition is checked for the camera; a fixed 90 frames are given for it to settle.
		World.Frames(90);
	}

	public static BrickGroup Group(string id)
	{
		// Single throws when no group, or more than one group, has the id, so a wrong id fails at
		// once instead of acting on another group.
		return ModelBuilder.instance.GetComponentsInChildren<BrickGroup>().Single(g => g.id == id);
	}

	/// <summary>The spot the group fills in the finished model.</summary>
	public static Vector3 Place(string id) { return Group(id).startPosition; }

	public static void Gui(GuiVO.GUI_TYPE type, float amount = 0)
	{
		// The notification goes straight to the facade under "guiEvent"; amount carries the slider
		// value for ROTATE and is 0 otherwise.
		ApplicationFacade.Instance.SendNotification("guiEvent", new GuiVO { type = type, amount = amount });
	}

	public static void Click(BrickGroup group) { World.Tap(group.transform.position); }

	/// <summary>
	/// Presses on the group, pulls it up and steers it, watching it on the screen, over a spot in the
	/// world (or that many pixels above it), and lets go there.
	/// </summary>
	public static void Drag(BrickGroup group, Vector3 spot, float above = 0)
	{
		// The press starts at the group's own screen point. The 20-pixel move in the next step
		// turns the press into a drag before any steering.
		Host.MousePosition = World.OnScreen(group.transform.position);
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.MousePosition += new Vector3(0, 20, 0);
		Host.Step();
		for (int i = 0; i < 30; i++)
		{
			// Each step moves the pointer by half the screen gap between the group's current point
			// and the target (plus the offset above). While the group follows the pointer, the gap
			// halves each step, for example 200 px, then 100, then 50, and after 30 steps it is
			// far below a pixel.
			Host.MousePosition += (Vector3)(World.OnScreen(spot) + new Vector2(0, above) - World.OnScreen(group.transform.position)) / 2;
			Host.Step();
		}
		Host.SetMouseButton(0, false);
		// After the release, 30 frames let the drop snap or return before the caller asserts.
		World.Frames(30);
	}

	public static void Assemble(string id)
	{
		Click(Group(id));
		// The group is looked up again by id on each poll until it reports assembled.
		World.Until(() => Group(id).isAssembled);
	}
}

public class BuilderTests
{
	[Fact]
	public void AModelPickedForASlotIsPaidBuiltAndContinuePutsItOnTheSlot()
	{
		IFacade game = Builder.Start();
		EconomyProxy economy = game.RetrieveProxy<EconomyProxy>();
		// The brick count is read before the slot is tapped, so the later check sees only the
		// price of the build.
		int bricks = economy.currentBricks;
		World.Tap(World.SlotPosition("s1"));
		World.Frames(40);
		// The tap and 40 frames let the island camera move to s1. Its position is kept to check
		// that the camera stands there again after Continue.
		Vector3 islandCamera = Object.FindObjectOfType<CameraHolder>().transform.position;

		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();

		// Opening the House build takes 20 bricks.
		Assert.Equal(bricks - 20, economy.currentBricks);
		Assert.Equal("House", game.RetrieveProxy<BuildStateProxy>().currentModelId);
		BrickGroup walls = Builder.Group("walls");
		// The walls start scattered, at (0, 0, 8) local to the builder and unassembled, while the
		// base already stands in its place.
		Assert.Equal(new Vector3(0, 0, 8), walls.transform.localPosition);
		Assert.False(walls.isAssembled);
		Assert.True(Builder.Group("base").isPlacedCorrect);

		Builder.Assemble("walls");
		Builder.Drag(walls, Builder.Place("walls"));
		Assert.True(walls.isPlacedCorrect);
		// The roof is placed only after the walls stand, because a group whose dependencies are
		// loose does not snap (see the dependency test below).
		Builder.Assemble("roof");
		Builder.Drag(Builder.Group("roof"), Builder.Place("roof"));
		// With the window still loose, no buildModeEvent has been sent yet.
		Assert.Empty(Builder.Done);
		Builder.Drag(Builder.Group("window"), Builder.Place("window"));

		BuildModeVO done = Builder.Done.Single();
		// The single completion event reports all 4 modules placed, and a correct drop has snapped
		// the walls to within 0.01 of their place.
		Assert.Equal(4, done.modulesPlacedCorrect);
		Assert.Equal(4, done.modulesTotal);
		Assert.True(Vector3.Distance(walls.transform.position, Builder.Place("walls")) < 0.01f);

		Builder.Gui(GuiVO.GUI_TYPE.CONTINUE);
		// Continue returns to the island; the wait ends once slot s1 there holds a model, and the
		// save already names it.
		World.Until(() => World.Island != null && World.Island.GetBuildSlot("s1").HasModel());
		Assert.Equal("House", World.Home.GetBuildSlotData("s1").modelGameData.id);
		Assert.Contains("House", PlayerPrefs.GetString("savegame"));
		World.Frames(40);
		// After 40 frames the island camera is back within one unit of where it stood before the
		// build.
		Assert.True(Vector3.Distance(islandCamera, Object.FindObjectOfType<CameraHolder>().transform.position) < 1);
	}

	[Fact]
	public void BackLeavesTheBuilderAndRefundsThePrice()
	{
		IFacade game = Builder.Start();
		int bricks = game.RetrieveProxy<EconomyProxy>().currentBricks;
		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();

		Builder.Gui(GuiVO.GUI_TYPE.BACK);
		World.Until(() => World.Island != null);

		// Back gives back the price taken on opening, and slot s1 stays unbuilt.
		Assert.Equal(bricks, game.RetrieveProxy<EconomyProxy>().currentBricks);
		Assert.False(World.Home.GetBuildSlotData("s1").isBuildOn);
	}

	[Fact]
	public void ARepairScattersOnlyTheBrokenModulesAndContinueRepairsTheSlot()
	{
		IFacade game = Builder.Start();
		World.Build("s5", "Lighthouse");
		// The Lighthouse stands on s5 with two broken modules before the repair is asked for.
		World.Home.GetBuildSlotData("s5").brokenModules = 2;

		World.Gui(GuiVO.GUI_TYPE.REPAIR, "s5");
		Builder.Opens();

		Assert.Equal(2, game.RetrieveProxy<BuildStateProxy>().repairCount);
		// Only the two broken groups start out of place. Their ids are sorted so the comparison
		// does not depend on child order.
		Assert.Equal(new[] { "gallery", "lamp" }, ModelBuilder.instance.GetComponentsInChildren<BrickGroup>().Where(g => !g.isPlacedCorrect).Select(g => g.id).OrderBy(id => id));
		Builder.Drag(Builder.Group("gallery"), Builder.Place("gallery"));
		Builder.Drag(Builder.Group("lamp"), Builder.Place("lamp"));
		// Placing both broken groups finishes the repair, which raises exactly one buildModeEvent.
		Assert.Single(Builder.Done);

		Builder.Gui(GuiVO.GUI_TYPE.CONTINUE);
		World.Until(() => World.Island != null);
		Assert.False(World.Home.GetBuildSlotData("s5").isBroken);
	}

	[Fact]
	public void AMicroBuildOnceBuiltStandsOnTheIslandWhereItWasAskedFor()
	{
		Builder.Start();
		World.Gui(GuiVO.GUI_TYPE.PLACE_MICRO_BUILD, null, "Flowerbed");
		World.Until(() => Object.FindObjectOfType<view.components.island.MicroBuildSlot>() != null);
		// Placing the micro build first puts a MicroBuildSlot on the island; its position is the
		// spot the finished build must keep.
		Vector3 spot = Object.FindObjectOfType<view.components.island.MicroBuildSlot>().transform.position;

		// The build request carries no slot id; the micro build is tied to the slot already
		// placed.
		World.Gui(GuiVO.GUI_TYPE.BUILD_MICRO_BUILD, null);
		Builder.Opens();
		Builder.Drag(Builder.Group("bed"), Builder.Place("bed"));
		Builder.Drag(Builder.Group("flowers"), Builder.Place("flowers"));
		Builder.Gui(GuiVO.GUI_TYPE.CONTINUE);
		World.Until(() => World.Island != null && Object.FindObjectOfType<view.components.island.MicroBuildSlot>() != null);

		Assert.Equal(spot, World.Home.GetAllMicrobuildData().Single(m => m.modelGameData.id == "Flowerbed").position);
		Assert.Equal(spot, Object.FindObjectOfType<view.components.island.MicroBuildSlot>().transform.position);
	}

	/// <summary>The builder open on the House, and its camera rail.</summary>
	static CameraHolder HousesRail()
	{
		Builder.Start();
		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();
		return ModelBuilder.instance.GetComponentInChildren<CameraHolder>();
	}

	[Fact]
	public void TheRotateSliderTurnsTheBuildersCamera()
	{
		CameraHolder rail = HousesRail();
		float at = rail.GetRailPos();
		Vector3 seen = rail.transform.position;

		// The slider held half way to the right, as MainGuiMediator passes it on each frame.
		Builder.Gui(GuiVO.GUI_TYPE.ROTATE, 0.5f);
		World.Frames(1);

		// At 0.5 the test expects the rail to move by 0.005 in one frame, and the camera's
		// position to change with it.
		Assert.Equal(at + 0.005f, rail.GetRailPos(), 3);
		Assert.NotEqual(seen, rail.transform.position);
	}

	[Fact]
	public void TheWheelAndAPinchZoomTheBuildersCamera()
	{
		CameraHolder rail = HousesRail();

		// A wheel value of 2 is held for one frame, then 30 frames let the zoom ease to 0.9.
		Host.MouseScrollWheel = 2f;
		World.Frames(1);
		Host.MouseScrollWheel = 0;
		World.Frames(30);
		Assert.Equal(0.9f, rail.GetZoomLevel(), 2);

		// Two fingers move one inch (96 px) further apart.
		Host.SetTouches(Finger(0, 400, TouchPhase.Began), Finger(1, 600, TouchPhase.Began));
		World.Frames(1);
		Host.SetTouches(Finger(0, 352, TouchPhase.Moved), Finger(1, 648, TouchPhase.Moved));
		World.Frames(1);
		Host.SetTouches(Finger(0, 352, TouchPhase.Ended), Finger(1, 648, TouchPhase.Ended));
		World.Frames(1);
		// Clearing the touches ends the gesture before the zoom is given 30 frames to ease.
		Host.SetTouches();
		World.Frames(30);
		Assert.Equal(0.85f, rail.GetZoomLevel(), 2);
	}

	static Touch Finger(int id, float x, TouchPhase phase)
	{
		// Every touch sits at a height of 60 px and only x varies, so the distance between two
		// fingers is the difference of their x values.
		return new Touch { fingerId = id, position = new Vector2(x, 60), phase = phase };
	}

	[Fact]
	public void TheBuildersCameraTurnsToThePointItIsToldToLookAt()
	{
		CameraHolder rail = HousesRail();
		// The target lies 3 units to the side of the roof's place, so the camera has to turn to a
		// point other than the model's own roof place.
		Vector3 roof = Builder.Place("roof") + new Vector3(3, 0, 0);

		rail.LookAt(roof);
		World.Frames(120);

		// After 120 frames the camera's forward axis must be within one degree of the line to the
		// target.
		Assert.True(Vector3.Angle(rail.transform.forward, roof - rail.transform.position) < 1);
	}

	static input.TouchData Point(input.TouchState state, int x, uint time)
	{
		// Touch data at a fixed y of 60, with the given x and time stamp.
		return new input.TouchData { x = x, y = 60, touchState = state, time = time };
	}

	[Fact]
	public void ATouchsSpeedIsTakenFromTheUpdateBeforeAndARepeatedTimeIsSkipped()
	{
		TouchGesture touch = new TouchGesture(Point(input.TouchState.TOUCH_DOWN, 0, 100));
		touch.UpdateData(Point(input.TouchState.TOUCH_MOVE, 10, 200));
		touch.UpdateData(Point(input.TouchState.TOUCH_MOVE, 30, 300));
		// From x 10 at time 200 to x 30 at time 300, deltaTime is 300 - 200 = 100 and the speed is
		// 20 px / 100 = 0.2.
		Assert.Equal(100u, touch.deltaTime);
		Assert.Equal(0.2f, touch.currentSpeed, 3);

		// An update with the same time, 300, is skipped, so currentDelta keeps the 20 px of the
		// update before.
		touch.UpdateData(Point(input.TouchState.TOUCH_MOVE, 30, 300));
		Assert.Equal(new Vector2(20, 0), touch.currentDelta);
	}

	[Fact]
	public void APressOnAWidgetIsLeftOut()
	{
		Builder.Start();
		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();
		BrickGroup walls = Builder.Group("walls");

		// NGUI hands the press to a widget, so nothing falls through to MainGui.
		UICamera.fallThrough = null;
		Builder.Click(walls);
		World.Frames(60);
		// With no fall-through target, the press on the walls reaches nothing, and after 60 frames
		// they are still unassembled.
		Assert.False(walls.isAssembled);

		// With MainGui as the fall-through target again, the same click assembles the walls.
		UICamera.fallThrough = view.components.gui.MainGui.instance.gameObject;
		Builder.Assemble("walls");
	}

	[Fact]
	public void AGroupDroppedOnItsTwinsPlaceTakesItAndTheTwinGoesLoose()
	{
		Builder.Start();
		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "Lighthouse");
		Builder.Opens();
		BrickGroup tower1 = Builder.Group("tower1"), tower2 = Builder.Group("tower2");
		// The twins share one similarGroupIds list, so changes to it show on both groups.
		Assert.Same(tower1.similarGroupIds, tower2.similarGroupIds);
		// tower1's loose position is where tower2 is expected to end up after the swap.
		Vector3 loose = tower1.transform.position;

		Builder.Assemble("tower2");
		// tower2 dropped on tower1's place leaves tower1 assembled and snapped there. tower2 goes
		// loose where tower1 lay, and the list then holds only "tower2".
		Builder.Drag(tower2, Builder.Place("tower1"));

		Assert.True(tower1.isPlacedCorrect && tower1.isAssembled);
		Assert.True(Vector3.Distance(tower1.transform.position, Builder.Place("tower1")) < 0.01f);
		Assert.False(tower2.isPlacedCorrect || tower2.isAssembled);
		Assert.True(Vector3.Distance(tower2.transform.position, loose) < 0.01f);
		Assert.Equal(new[] { "tower2" }, tower2.similarGroupIds);
	}

	[Fact]
	public void AGroupWhoseDependenciesAreLooseDoesNotSnapAndGoesBack()
	{
		Builder.Start();
		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();
		BrickGroup roof = Builder.Group("roof");
		Vector3 loose = roof.transform.position;

		Builder.Assemble("roof");
		// The walls are still loose, so the roof dropped on its own place does not snap and
		// returns to where it lay.
		Builder.Drag(roof, Builder.Place("roof"));

		Assert.False(roof.isPlacedCorrect);
		Assert.True(Vector3.Distance(roof.transform.position, loose) < 0.01f);
	}

	[Fact]
	public void ADropNearItsPlaceGoesBackAndADropOnFreeGroundAmongTheKitStays()
	{
		Builder.Start();
		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();
		BrickGroup walls = Builder.Group("walls");
		Vector3 loose = walls.transform.position;
		Builder.Assemble("walls");

		// The snap range is a quarter inch (24 px); a drop closer than one and a half of it goes back.
		Builder.Drag(walls, Builder.Place("walls"), 30);
		Assert.True(Vector3.Distance(walls.transform.position, loose) < 0.01f);

		// (-5, 0, -5) is free ground among the kit. The walls stay there at ground height, more
		// than 2 units from their start, and lastPlacedPos records that spot.
		Builder.Drag(walls, new Vector3(-5, 0, -5));
		Assert.False(walls.isPlacedCorrect);
		Assert.Equal(0, walls.transform.position.y, 3);
		Assert.True(Vector3.Distance(walls.transform.position, loose) > 2);
		Assert.Equal(walls.lastPlacedPos, walls.transform.position);
	}
}
