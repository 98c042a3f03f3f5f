/*
 * Tests the model proxy that holds the model catalogue and loads model bundles, driven the way the
 * scene loads drive it. Start resets the test game, registers a fresh proxy and a Listener on the
 * facade, and hands the proxy the sitemap's models, brickpackages and microbuild-mission sections.
 * Load then requests bundles and steps the host until they are present. Each test reads back the
 * catalogue, the value objects, the notifications the Listener recorded or the load progress. The
 * last test drives the external file loader on its own, checking how it numbers requests and what
 * it does when a file is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using model;
using model.vo.legomodel;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using utils;
using Xunit;

/// <summary>
/// The model catalogue and the model bundles, through LegoModelProxy as the scene loads use it.
/// </summary>
public class ModelTests
{
	/// <summary>Hears the model notifications, as SoundMediator does.</summary>
	Listener listener;
	/// <summary>
	/// Returns the ids carried by the listener's notifications of the given name, in the order
	/// heard; listener is only assigned in Start, so Start must run first.
	/// </summary>
	string[] Ids(string name) { return listener.Bodies<LegoModelVO>(name).Select(vo => vo.id).ToArray(); }

	/// <summary>The proxy registered and fed the sitemap's sections, as the sitemap load does.</summary>
	LegoModelProxy Start()
	{
		TestGame.Reset();
		IFacade facade = ApplicationFacade.Instance;
		LegoModelProxy proxy = new LegoModelProxy();
		facade.RegisterProxy(proxy);
		// The listener is assigned inline so Ids can read it; it records only the loaded and
		// unloaded model notifications.
		facade.RegisterMediator(listener = new Listener("onLegoModelLoaded", "onLegoModelUnLoaded"));
		XDocument sitemap = TestGame.Sitemap();
		// Each setter gets the first matching section; First throws if a section is absent, which
		// fails the test during setup rather than in an assertion.
		proxy.SetModelSettings(sitemap.Descendants("models").First());
		proxy.SetBrickPackages(sitemap.Descendants("brickpackages").First());
		proxy.SetMicrobuildMission(sitemap.Descendants("microbuild-mission").First());
		return proxy;
	}

	/// <summary>
	/// LoadModels completes over host frames, so the loop steps until HasModels holds for every id.
	/// The cap of 20 steps ends the wait when an id never loads, as "Nope" does below, instead of
	/// hanging.
	/// </summary>
	static void Load(LegoModelProxy proxy, params string[] ids)
	{
		proxy.LoadModels(ids);
		for (int i = 0; i < 20 && !proxy.HasModels(ids); i++)
			Host.Step();
	}

	[Fact]
	public void LoadModelsFillsEachModelReportsProgressAndEndsWithAllPresent()
	{
		LegoModelProxy proxy = Start();
		// Progress is sampled once before loading and again on each OnAssetLoaded, so three assets
		// give 0, 1/3, 2/3 and 1.
		List<float> progress = new List<float> { proxy.GetLoadProgress() };
		proxy.OnAssetLoaded += (id, vo) => progress.Add(proxy.GetLoadProgress());

		Load(proxy, "BasicBricks", "House", "Car");

		Assert.True(proxy.HasModels(new[] { "BasicBricks", "House", "Car" }));
		Assert.Equal(new[] { 0f, 1 / 3f, 2 / 3f, 1f }, progress);
		// BasicBricks counts toward progress but sends no loaded notification; only House and Car
		// appear.
		Assert.Equal(new[] { "House", "Car" }, Ids("onLegoModelLoaded"));
		LegoModelVO house = proxy.GetLegoModelVO("House");
		Assert.Equal(20, house.modelGameData.price);
		Assert.Equal(new[] { "base", "walls", "window", "roof" }, house.modelBuildData.modules.Select(m => m.id));
		Assert.Equal(3, house.modelBuildData.camera.path.Length);
		Assert.Equal("3039", house.modelBuildData.GetBrick("5").designId);
		Assert.True(house.HasBrick("3039") && house.HasDecoration("603159") && house.HasDecoration("604514"));
		Assert.Equal("21", house.GetMaterial(21).name);
		// Material 21 resolves to its own entry, while the unknown id 999 falls back to one named
		// HotPink.
		Assert.Equal("HotPink", house.GetMaterial(999).name);
		Assert.Equal("House", house.prebuildModel.name);
		Assert.Equal("House_low", house.prebuildModelLow.name);
		LegoModelVO car = proxy.GetLegoModelVO("Car");
		// GetSoundId maps the short name to an id, which GetSound turns back into the clip named
		// engine.
		Assert.Equal("engine", car.GetSound(car.GetSoundId("engine")).name);
	}

	[Fact]
	public void AModelWhoseBundleFailsToLoadLetsTheRestLoad()
	{
		LegoModelProxy proxy = Start();

		// The failing id comes first, so the test shows it does not block the two after it.
		Load(proxy, "Nope", "House", "Car");

		Assert.True(proxy.HasModels(new[] { "House", "Car" }));
		Assert.Equal(new[] { "House", "Car" }, Ids("onLegoModelLoaded"));
		// Unlike the complete batch in the first test, which ends at 1, progress reads 0 once this
		// wait ends.
		Assert.Equal(0f, proxy.GetLoadProgress());
	}

	[Fact]
	public void CatalogueHasTheSitemapsCategoriesSlotsPricesYieldsAndAutoGive()
	{
		// Nothing is loaded here: every value comes from the sitemap sections given in Start.
		LegoModelProxy proxy = Start();

		// Both sides are sorted, so only the set of creature ids is compared, not their order.
		Assert.Equal(ObstacleEnum.MODEL_REQUIRED.OrderBy(id => id), proxy.GetLegoModelGameDataCategory(ModelEnum.CATEGORY.CREATURE).Select(d => d.id).OrderBy(id => id));
		Assert.Equal(3, proxy.GetLegoModelGameDataCategory(ModelEnum.CATEGORY.BUILDING).Count);
		Assert.Equal(3, proxy.GetLegoModelGameDataCategory(ModelEnum.CATEGORY.VEHICLE).Count);
		Assert.Equal(6, proxy.GetLegoModelGameDataCategory(ModelEnum.CATEGORY.MICROBUILD).Count);
		Assert.Equal(new[] { "Car" }, proxy.GetLegoModelGameDataBuildslotCategory(BuildslotEnum.CATEGORY.TRACKS).Select(d => d.id));
		ModelGameData lighthouse = proxy.GetLegoModelGameData("Lighthouse");
		// The five fields are packed into one array so a single assertion reports all of them
		// together.
		Assert.Equal(new object[] { 40, 120, 25, "1002", true }, new object[] { lighthouse.price, lighthouse.yieldTime, lighthouse.yieldMax, lighthouse.sku, lighthouse.canYield });
		ModelGameData car = proxy.GetLegoModelGameData("Car");
		Assert.True(car.canMove && !car.canYield && car.vehicleClass == VehicleEnum.VEHICLE_CLASS.CAR && car.speed == 8);
		Assert.Equal(new[] { "CampFire", "Barbecue" }, proxy.GetAutoGive("Lighthouse").Select(d => d.id));
		// A model without auto-give yields an empty sequence, not null.
		Assert.Empty(proxy.GetAutoGive("Car"));
		Assert.Equal(new[] { "CampFire", "Barbecue" }, proxy.GetMicrobuildMission("Lighthouse"));
	}

	[Fact]
	public void UnloadKeepsWhatTheIslandNeedsAndSendsUnloadedForTheRest()
	{
		LegoModelProxy proxy = Start();
		Load(proxy, "BasicBricks", "House", "Car");

		// Only House and Grass are named, yet Rubble and Rock survive as well, while BasicBricks
		// and Car are unloaded and each gets an unloaded notification.
		proxy.RemoveLegoModelVOs(new List<string> { "House", "Grass" });

		Assert.Equal(new[] { "BasicBricks", "Car" }, Ids("onLegoModelUnLoaded"));
		Assert.True(proxy.HasModels(new[] { "House", "Grass", "Rubble", "Rock" }));
		Assert.False(proxy.HasModel("Car") || proxy.HasModel("BasicBricks"));
		LegoModelVO car = proxy.GetLegoModelVO("Car");
		// The unloaded Car keeps its value object and catalogue data (price 15), but its bundle
		// parts and build data are cleared.
		Assert.True(car.prebuildModel == null && car.modelBuildData == null && car.modelGameData.price == 15);
	}

	[Fact]
	public void BricksLoadedAfterAModelAreGivenToIt()
	{
		LegoModelProxy proxy = Start();
		// Flowerbed is requested before the brick package, so the bricks reach it only after it
		// has loaded.
		Load(proxy, "Flowerbed", "BasicBricks");

		LegoModelVO flowerbed = proxy.GetLegoModelVO("Flowerbed");
		Assert.True(flowerbed.HasBrick("3022") && flowerbed.HasBrick("3068") && flowerbed.HasDecoration("604514"));
		// 3001 stays absent, so not every brick id reaches the model.
		Assert.False(flowerbed.HasBrick("3001"));
	}

	[Fact]
	public void BuildDataDefaultsLocksDependenciesAndCameraRail()
	{
		LegoModelProxy proxy = Start();
		Load(proxy, "House");

		ModelBuildData data = proxy.GetLegoModelVO("House").modelBuildData;
		ModuleData walls = data.GetModule("walls");
		Assert.True(data.GetModule("base").buildLocked && !walls.buildLocked);
		Assert.Empty(walls.buildGroupDependencies);
		Assert.Equal(new[] { "walls" }, data.GetModule("roof").buildGroupDependencies);
		Assert.Equal(new Vector3(0, 0.32f, 0), walls.localPosition);
		Assert.Equal(new Vector3(0, 0, 8), walls.buildStartLocalPosition);
		BrickData window = data.GetBrick("4");
		Assert.Equal(new object[] { "window", "603159", "1" }, new object[] { window.moduleId, window.decoId, window.materialId });
		Assert.Equal(window.localPosition, window.buildStartLocalPosition);
		Assert.Equal(Quaternion.identity, window.buildStartLocalRotation);
		Assert.Equal(data.camera.path.Length, data.camera.lookPath.Length);
		// Against the module list base, walls, window, roof, the repair order for 4 runs in
		// reverse and leaves out the locked base.
		Assert.Equal(new[] { "roof", "window", "walls" }, data.GetModuleRepairOrder(4));
	}

	[Fact]
	public void AutoGiveLeavesOutUnknownIds()
	{
		LegoModelProxy proxy = Start();
		// A second SetModelSettings call with a one-model section makes Kit known for this test.
		proxy.SetModelSettings(XElement.Parse("<models><model id='Kit' auto-give='House,Nope,Car'/></models>"));

		Assert.Equal(new[] { "House", "Car" }, proxy.GetAutoGive("Kit").Select(d => d.id));
	}

	[Fact]
	public void FileLoaderNumbersFromOneGivesNullForAFailedLoadAndGoesOn()
	{
		TestGame.Reset();
		List<KeyValuePair<int, object>> loaded = new List<KeyValuePair<int, object>>();
		int empty = 0;
		ExternalFileLoader.Instance.OnFileLoaded += (id, content) => loaded.Add(new KeyValuePair<int, object>(id, content));
		ExternalFileLoader.Instance.OnQueueEmpty += () => empty++;

		// Requests are numbered from 1 in call order. The missing bundle and the sitemap use plain
		// paths, and the bundle uses a file URL.
		int missing = ExternalFileLoader.Instance.LoadFile(Path.Combine(Application.streamingAssetsPath, "Nope.unity3d"));
		int sitemap = ExternalFileLoader.Instance.LoadFile(Path.Combine(Application.streamingAssetsPath, "sitemap.xml"));
		int bundle = ExternalFileLoader.Instance.LoadFile("file://" + Path.Combine(Application.streamingAssetsPath, "House.unity3d"));
		// The loop steps while isLoading is set, capped at 10 frames.
		for (int i = 0; i < 10 && ExternalFileLoader.Instance.isLoading; i++)
			Host.Step();

		Assert.Equal(new[] { 1, 2, 3 }, new[] { missing, sitemap, bundle });
		Assert.Equal(new[] { 1, 2, 3 }, loaded.Select(l => l.Key));
		// The missing file still reports its id, with null content, and the queue moves on to the
		// next two.
		Assert.Null(loaded[0].Value);
		Assert.StartsWith("<?xml", (string)loaded[1].Value);
		Assert.IsType<AssetBundle>(loaded[2].Value);
		// OnQueueEmpty fires once, after all three requests, not after each one.
		Assert.Equal(1, empty);
	}
}
