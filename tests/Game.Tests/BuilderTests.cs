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
	public static void Build(GameObject root)
	{
		root.SetActive(false);
		GameObject holder = Child(root, "CameraHolder");
		holder.AddComponent<Camera>().tag = "MainCamera";
		holder.AddComponent<CameraHolder>();
		ModelBuilder builder = root.AddComponent<ModelBuilder>();
		builder.ghostMaterial = new Material(Shader.Find("Transparent/Diffuse"));
		builder.ghostMaterialClear = new Material(Shader.Find("Transparent/Diffuse"));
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
		camera.cullingMask = 1 << LayerMask.NameToLayer(layer);
		camera.targetTexture = new RenderTexture(512, 512, 24);
		return go.AddComponent<GhostModelCamera>();
	}

	static Transform Plane(GameObject holder, string name)
	{
		GameObject go = Child(holder, name);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return go.transform;
	}
}

/// <summary>
/// The game on HomeIsland with the builder scene, and the player's hand in the builder.
/// </summary>
public static class Builder
{
	public static readonly List<BuildModeVO> Done = new List<BuildModeVO>();

	class Spy : Mediator
	{
		public Spy() : base("BuilderTestsSpy", null) { }
		public override IList<string> ListNotificationInterests() { return new List<string> { "buildModeEvent" }; }
		public override void HandleNotification(INotification note) { Done.Add((BuildModeVO)note.Body); }
	}

	public static IFacade Start()
	{
		IFacade game = World.Start();
		// The GUI root's camera passes the presses that hit no widget to MainGui.
		view.components.gui.MainGui.instance.gameObject.AddComponent<UICamera>();
		Done.Clear();
		game.RegisterMediator(new Spy());
		Host.RegisterScene("ModelBuilder", BuilderScene.Build);
		Play.Go("HomeIsland");
		return game;
	}

	/// <summary>Waits for the builder to open and scatter the model, and for its camera to settle.</summary>
	public static void Opens()
	{
		World.Until(() => ModelBuilder.instance != null && ModelBuilder.instance.GetNumTotalGroups() > 0);
		World.Frames(90);
	}

	public static BrickGroup Group(string id)
	{
		return ModelBuilder.instance.GetComponentsInChildren<BrickGroup>().Single(g => g.id == id);
	}

	/// <summary>The spot the group fills in the finished model.</summary>
	public static Vector3 Place(string id) { return Group(id).startPosition; }

	public static void Gui(GuiVO.GUI_TYPE type, float amount = 0)
	{
		ApplicationFacade.Instance.SendNotification("guiEvent", new GuiVO { type = type, amount = amount });
	}

	public static void Click(BrickGroup group) { World.Tap(group.transform.position); }

	/// <summary>
	/// Presses on the group, pulls it up and steers it, watching it on the screen, over a spot in the
	/// world, and lets go there.
	/// </summary>
	public static void Drag(BrickGroup group, Vector3 spot)
	{
		Host.MousePosition = World.OnScreen(group.transform.position);
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.MousePosition += new Vector3(0, 20, 0);
		Host.Step();
		for (int i = 0; i < 20; i++)
		{
			Host.MousePosition += (Vector3)(World.OnScreen(spot) - World.OnScreen(group.transform.position));
			Host.Step();
		}
		Host.SetMouseButton(0, false);
		World.Frames(30);
	}

	public static void Assemble(string id)
	{
		Click(Group(id));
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
		int bricks = economy.currentBricks;
		World.Tap(World.SlotPosition("s1"));
		World.Frames(40);
		CameraHolder island = Object.FindObjectOfType<CameraHolder>();
		Vector3 islandCamera = island.transform.position;

		World.Gui(GuiVO.GUI_TYPE.BUILD, "s1", "House");
		Builder.Opens();

		Assert.Equal(bricks - 20, economy.currentBricks);
		Assert.Equal("House", game.RetrieveProxy<BuildStateProxy>().currentModelId);
		BrickGroup walls = Builder.Group("walls");
		Assert.Equal(new Vector3(0, 0, 8), walls.transform.localPosition);
		Assert.False(walls.isAssembled);
		Assert.True(Builder.Group("base").isPlacedCorrect);

		Builder.Assemble("walls");
		Builder.Drag(walls, Builder.Place("walls"));
		Assert.True(walls.isPlacedCorrect);
		Builder.Assemble("roof");
		Builder.Drag(Builder.Group("roof"), Builder.Place("roof"));
		Assert.Empty(Builder.Done);
		Builder.Drag(Builder.Group("window"), Builder.Place("window"));

		BuildModeVO done = Builder.Done.Single();
		Assert.Equal(4, done.modulesPlacedCorrect);
		Assert.Equal(4, done.modulesTotal);
		Assert.True(Vector3.Distance(walls.transform.position, Builder.Place("walls")) < 0.01f);

		Builder.Gui(GuiVO.GUI_TYPE.CONTINUE);
		World.Until(() => World.Island != null && World.Island.GetBuildSlot("s1").HasModel());
		Assert.Equal("House", World.Home.GetBuildSlotData("s1").modelGameData.id);
		Assert.Contains("House", PlayerPrefs.GetString("savegame"));
		World.Frames(40);
		island = Object.FindObjectOfType<CameraHolder>();
		Assert.True(Vector3.Distance(islandCamera, island.transform.position) < 1);
	}
}
