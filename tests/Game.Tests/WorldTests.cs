/*
 * Exercises the island rules end to end on fresh game state. Each test calls Start, which resets
 * the engine and facade, registers the game's proxies and a GUI mediator, feeds them the shipped
 * sitemap's sections and usually enters HomeIsland. Tests then drive IslandData through the small
 * helpers (Build, Micro, Mission, Model) and check mission completion, rewards, unlocks and bricks
 * on the proxies. A Listener records the achivement, changeScene and start_new_game notifications
 * so tests can read their bodies. The save tests write through SaveLoadProxy, start again on the
 * same persistent folder and load into brand new proxies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using view;
using view.components.gui;
using Xunit;

/// <summary>
/// The island rules: the world of the shipped sitemap in WorldProxy and its IslandData, with the
/// player, economy, achievement, unlock code and save proxies, as the game registers them.
/// </summary>
public class WorldTests
{
	/// <summary>Hears what the rules tell the rest of the game.</summary>
	Listener listener;
	/// <summary>
	/// Each Start replaces every one of these with a newly registered proxy, so a test only sees
	/// the proxies of its latest run.
	/// </summary>
	LegoModelProxy models;
	WorldProxy world;
	PlayerProxy player;
	EconomyProxy economy;
	AchivementProxy achivements;
	UnlockCodeProxy codes;
	SaveLoadProxy saveLoad;

	/// <summary>
	/// A new run (on the same machine, when restart): the proxies registered and fed the sitemap's
	/// sections as the sitemap load hands them out, then the player enters HomeIsland.
	/// </summary>
	void Start(bool restart = false, bool enter = true)
	{
		// A restart passes the current persistent folder, so the earlier run's save survives into
		// the next run; otherwise the run starts with nothing saved.
		TestGame.Reset(restart ? Application.persistentDataPath : null);
		IFacade facade = ApplicationFacade.Instance;
		facade.RegisterProxy(new NavigationProxy());
		facade.RegisterProxy(models = new LegoModelProxy());
		facade.RegisterProxy(world = new WorldProxy());
		facade.RegisterProxy(player = new PlayerProxy());
		facade.RegisterProxy(economy = new EconomyProxy());
		facade.RegisterProxy(achivements = new AchivementProxy());
		facade.RegisterProxy(codes = new UnlockCodeProxy());
		facade.RegisterProxy(saveLoad = new SaveLoadProxy());
		// The object is built inactive, so MainGui gets its empty nessecaryEnabledObjects array
		// before Unity runs its Awake and OnEnable on activation.
		GameObject gui = new GameObject("GUI");
		gui.SetActive(false);
		gui.AddComponent<MainGui>().nessecaryEnabledObjects = new GameObject[0];
		gui.SetActive(true);
		facade.RegisterMediator(new MainGuiMediator(gui));
		// Registered last, so it only hears notifications sent after the rest of setup is in
		// place.
		facade.RegisterMediator(listener = new Listener("achivement", "changeScene", "start_new_game"));
		XDocument sitemap = TestGame.Sitemap();
		facade.RetrieveProxy<NavigationProxy>().SetNavigationData(sitemap);
		models.SetModelSettings(sitemap.Descendants("models").First());
		models.SetMicrobuildMission(sitemap.Descendants("microbuild-mission").First());
		economy.SetBricks(0);
		world.SetWorldData(sitemap.Descendants("world").First());
		codes.SetCodeData(sitemap.Descendants("unlockcodes").First());
		// Tests that load a save or take state before any island is entered pass false, so no
		// island is current until the code under test picks one.
		if (enter)
			world.SetCurrentIsland("HomeIsland");
	}

	/// <summary>
	/// The island is looked up on every use rather than cached, so it is whatever island the
	/// WorldProxy holds after SetState or Load.
	/// </summary>
	IslandData Home { get { return world.getIsland("HomeIsland"); } }
	/// <summary>
	/// First throws if no mission on HomeIsland has this id, so a typo fails loudly instead of
	/// passing silently.
	/// </summary>
	MissionData Mission(string id) { return Home.GetAllMissions().First(m => m.id == id); }
	ModelGameData Model(string id) { return models.GetLegoModelGameData(id); }
	void Build(string slotId, string modelId) { Home.SetModelBuild(slotId, Model(modelId), false); }
	/// <summary>
	/// The micro build lands on the slot's position moved dx along x; for example, dx = -30 puts it
	/// thirty units to one side of s1, while MICROBUILDSLOT_CONNECTION_DISTANCE + 1 puts it just
	/// out of reach.
	/// </summary>
	void Micro(string modelId, string nearSlotId, float dx = 0) { Home.AddMicroBuild(Model(modelId), Home.GetBuildSlotData(nearSlotId).position + new Vector3(dx, 0, 0)); }

	#region Jobs
	[Fact]
	public void MissionWhoseGoalsAreMetCompletesAndHandsOutItsRewards()
	{
		Start();
		// Start set zero bricks, so these 50 are added later in setup.
		Assert.Equal(50, economy.currentBricks);
		// the opening mission's blueprints reach the player before any island is entered
		Assert.True(player.HasModel("House") && player.HasModel("Car"));

		Build("s1", "House");

		Assert.True(Mission("house").isCompleted);
		Assert.True(player.HasModel("Windmill"));
		// each clearing creature is won while its obstacle is open
		Assert.True(player.HasModel("31021_Bunny") && Home.GetObstacleData("o1").playerCanClear);
		Assert.False(Mission("house").rewards[0].hasBeenAwarded);
		// 80 is the 50 from setup plus the bricks that completing the house mission hands out.
		Assert.Equal(80, economy.currentBricks);
		Assert.True(world.GetIslandUnlockState()["DesertIsland"]);
		Assert.False(Home.GetBuildSlotData("s5").isLocked);
		Assert.False(world.getIsland("DesertIsland").GetBuildSlotData("t1").isLocked);
		Assert.Equal("Lighthouse", Home.GetBuildSlotData("s5").modelGameData.id);
		Assert.Equal(2, Home.GetBuildSlotData("s5").brokenModules);
		Assert.True(Mission("repair").isActive);
		// the player owns House from the start, so its auto-give list is shown as rewards
		Assert.Equal("Flowerbed", world.GetUnawardedMission("Unawarded_0").rewards[0].modelId[0]);
	}

	[Fact]
	public void SaveAndLoadKeepEverything()
	{
		Start();
		player.AwardModel("31021_Bunny");
		Build("s1", "House");
		Micro("Flowerbed", "s1");
		Assert.True(Home.AddNewMicroBuildMission("s1", "MailBox", "TrashCan"));
		Assert.True(Home.AddNewClearActivity("Grass", "31021_Bunny", ""));
		// Kept so that after loading, the slot's next yield can be checked as exactly 60 seconds
		// after this reset.
		System.DateTime yieldReset = Home.GetBuildSlotData("s1").lastYieldReset;
		string savedAchivements = achivements.GetState().ToString();
		List<string> savedModels = new List<string>(player.GetUnlockedModelIds());

		saveLoad.Save();
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("savegame", string.Empty));

		// Not entering lets Load choose the scene, which the single changeScene below confirms.
		Start(restart: true, enter: false);
		saveLoad.Load();

		Assert.True(world.GetIslandUnlockState()["DesertIsland"]);
		Assert.Equal(2, Home.numVisits);
		BuildslotData s1 = Home.GetBuildSlotData("s1");
		Assert.Equal("House", s1.modelGameData.id);
		Assert.Equal(yieldReset.AddSeconds(60), s1.nextYieldTime);
		Assert.False(s1.hasReward);
		Assert.Equal(2, Home.GetBuildSlotData("s5").brokenModules);
		Assert.False(Home.GetBuildSlotData("s5").isLocked);
		MicrobuildData flowerbed = Home.GetAllMicrobuildData().Single();
		Assert.Equal(new List<string> { "s1" }, flowerbed.connectedBuildSlotIds);
		// The flowerbed was placed with dx 0, so it sits exactly on s1's position.
		Assert.Equal(s1.position, flowerbed.position);
		ObstacleData grass = Home.GetAllObstacleData().Single(o => o.isDynamic);
		Assert.True(grass.playerCanClear);
		List<MissionData> dynamic = Home.GetDynamicMissions();
		Assert.Equal(new[] { GoalEnum.GOALTYPE.MICROBUILDS, GoalEnum.GOALTYPE.CLEAR }, dynamic.Select(m => m.goals[0].type));
		Assert.All(dynamic, m => Assert.False(m.isCompleted));
		Assert.Equal("TrashCan", dynamic[0].rewards[0].modelId[0]);
		Assert.Equal(grass.id, dynamic[1].goals[0].obstacleId);
		Assert.True(Mission("house").isCompleted);
		Assert.True(Mission("repair").isActive);
		Assert.Equal(savedModels, player.GetUnlockedModelIds());
		Assert.Equal(80, economy.currentBricks);
		Assert.Equal(savedAchivements, achivements.GetState().ToString());
		Assert.Equal("HomeIsland", listener.Bodies<ChangeSceneVO>("changeScene").Single().SceneId);

		// the saved dynamic missions still want their micro build and obstacle
		Micro("MailBox", "s1");
		grass.isCleared = true;
		Home.CheckMissionStatus();
		Assert.All(dynamic, m => Assert.True(m.isCompleted));
		// 90 is 80 plus 10 from the clear activity, whose empty blueprint id means a brick reward;
		// the micro build mission gives the TrashCan blueprint instead.
		Assert.Equal(90, economy.currentBricks);
	}

	[Fact]
	public void EmptySaveStartsANewGame()
	{
		Start(enter: false);
		// With nothing saved in this fresh folder, Load starts a new game, moves to HomeIsland and
		// writes a save with the opening 50 bricks.
		saveLoad.Load();

		Assert.Single(listener.heard, n => n.Name == "start_new_game");
		Assert.Equal("HomeIsland", listener.Bodies<ChangeSceneVO>("changeScene").Single().SceneId);
		Assert.Contains("<economy bricks=\"50\" />", PlayerPrefs.GetString("savegame"));
	}

	[Fact]
	public void DynamicMissionsOfEveryKindAppearOnABuiltIslandAndCanBeMet()
	{
		Start();
		foreach (string id in new[] { "Flowerbed", "MailBox", "TrashCan", "31021_Bunny" })
			player.AwardModel(id);
		Build("s1", "House");
		Build("s2", "Windmill");
		Home.SetModelRepaired("s5");
		// A fixed seed makes the dynamic missions this loop draws come out the same on every run.
		Host.RandomSeed = 3;

		HashSet<GoalEnum.GOALTYPE> met = new HashSet<GoalEnum.GOALTYPE>();
		// World checks are repeated, up to 200 times, until one goal of each of the three kinds
		// (micro build, clear, repair) has been met.
		for (int i = 0; i < 200 && met.Count < 3; i++) {
			world.CheckDynamicMissions();
			foreach (MissionData mission in Home.GetDynamicMissions().Where(m => !m.isCompleted)) {
				// Single throws if a dynamic mission ever has other than one goal.
				GoalData goal = mission.goals.Single();
				if (goal.type == GoalEnum.GOALTYPE.MICROBUILDS)
					Micro(goal.microbuildRequired, goal.slotId);
				else if (goal.type == GoalEnum.GOALTYPE.CLEAR) {
					Home.GetObstacleData(goal.obstacleId).isCleared = true;
					Home.CheckMissionStatus();
				}
				else
					Home.SetModelRepaired(goal.slotId);
				Assert.True(mission.isCompleted);
				met.Add(goal.type);
			}
		}
		Assert.Equal(3, met.Count);
	}

	[Fact]
	public void AchivementsFireForBuildsAndForBricksCollected()
	{
		Start();
		for (int i = 0; i < 5; i++)
			Micro("Flowerbed", "s1");
		// With the 50 starting bricks this makes 100, the count the bricks achivement reports.
		economy.AddBricks(50);

		AchivementVO[] fired = listener.Bodies<AchivementVO>("achivement").ToArray();
		// Exactly three: five Flowerbed builds, five builds in the micro build category, and 100
		// bricks collected.
		Assert.Equal(3, fired.Length);
		Assert.Contains(fired, a => a.category == AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD && a.id == "Flowerbed" && a.count == 5);
		Assert.Contains(fired, a => a.category == AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD && a.modelCategory == ModelEnum.CATEGORY.MICROBUILD && a.count == 5);
		Assert.Contains(fired, a => a.category == AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED && a.count == 100);
	}

	[Fact]
	public void UnlockCodeGivesItsModelAndAnUnknownOrEmptyCodeGivesNothing()
	{
		Start();
		Assert.False(player.HasModel("Lighthouse"));
		List<string> owned = new List<string>(player.GetUnlockedModelIds());
		foreach (string code in new[] { "LIGHTHOUSE1", "NOTACODE", "" })
			if (codes.HasCode(code))
				player.AwardModel(codes.GetModelId(code));
		// Only LIGHTHOUSE1 is a known code, so Lighthouse is the one model added, at the end of
		// the list.
		Assert.Equal(owned.Concat(new[] { "Lighthouse" }), player.GetUnlockedModelIds());
	}
	#endregion

	#region Rules
	[Fact]
	public void BuildGoalWantsItsModelOnItsSlot()
	{
		Start();
		// A right model on the wrong slot and a wrong model on the right slot both leave the goal
		// unmet.
		Build("s1", "Windmill");
		Build("s2", "House");
		Assert.False(Mission("house").isCompleted);
		Build("s1", "House");
		Assert.True(Mission("house").isCompleted);
	}

	[Fact]
	public void MicrobuildGoalCountsTheConnectedMicrobuildsOfItsModel()
	{
		Start();
		Micro("Flowerbed", "s1");
		Micro("MailBox", "s1");
		// Just beyond the connection distance, this Flowerbed is not connected to s1 and does not
		// count.
		Micro("Flowerbed", "s1", Config.MICROBUILDSLOT_CONNECTION_DISTANCE + 1);
		Assert.False(Mission("flowers").isCompleted);
		// This is the second connected Flowerbed; the MailBox never counted, so the goal wants
		// two.
		Micro("Flowerbed", "s1", -30);
		Assert.True(Mission("flowers").isCompleted);
		Assert.True(player.HasModel("IceCreamStand"));
	}

	[Fact]
	public void ClearGoalWantsItsObstacleClearedAndItsRewardsUnlockObstacleAndExit()
	{
		Start();
		// Checking while o1 is still standing leaves the grass mission open.
		Home.CheckMissionStatus();
		Assert.False(Mission("grass").isCompleted);
		Assert.True(Home.GetObstacleData("o2").isLocked);
		Home.GetObstacleData("o1").isCleared = true;
		Home.CheckMissionStatus();
		Assert.True(Mission("grass").isCompleted);
		Assert.False(Home.GetObstacleData("o2").isLocked);
		Assert.True(player.HasModel("31014_PowerDigger") && Home.GetObstacleData("o2").playerCanClear);
		Assert.False(Home.GetAllExitData().Single().isLocked);
		Assert.True(Home.GetObstacleData("o3").isLocked);
	}

	[Fact]
	public void RepairGoalWantsItsActiveMissionAndAWholeBuildingAndItsRewardsUnlockDecorationAndObstacle()
	{
		Start();
		// The lighthouse alone cannot complete repair; the goal needs its mission active first.
		Build("s5", "Lighthouse");
		Assert.False(Mission("repair").isCompleted);
		Build("s1", "House");
		// After house completes, s5 holds a broken building, and repair stays open until it is
		// whole.
		Assert.True(Home.GetBuildSlotData("s5").isBroken);
		Assert.False(Mission("repair").isCompleted);
		Home.SetModelRepaired("s5");
		Assert.True(Mission("repair").isCompleted);
		Assert.False(Home.GetAllDecorationData().Single().isLocked);
		Assert.False(Home.GetObstacleData("o3").isLocked);
		Assert.True(player.HasModel("31008_Mech") && Home.GetObstacleData("o3").playerCanClear);
	}

	[Fact]
	public void ObstacleCanBeClearedOnlyWithTheModelThatClearsIt()
	{
		Start();
		ObstacleData grass = Home.GetObstacleData("o1");
		Assert.False(grass.playerCanClear);
		player.AwardModel("31021_Bunny");
		// Entering the island again after the award is what updates which obstacles the player can
		// clear.
		world.SetCurrentIsland("HomeIsland");
		Assert.True(grass.playerCanClear);
		Assert.False(Home.GetObstacleData("o2").playerCanClear);
	}

	[Fact]
	public void DynamicMissionsNeedRoomAndRewardBricksOrTheGivenBlueprint()
	{
		Start();
		// No repair mission is taken here, while clear activities are.
		Assert.False(Home.AddNewRepairMission(""));
		Assert.True(Home.AddNewClearActivity("Rock", "31008_Mech", ""));
		Assert.True(Home.AddNewClearActivity("Rock", "31008_Mech", "CampFire"));
		// A third rock is refused, so HomeIsland has room for two dynamic clear activities.
		Assert.False(Home.AddNewClearActivity("Rock", "31008_Mech", ""));

		foreach (ObstacleData rock in Home.GetAllObstacleData().Where(o => o.isDynamic))
			rock.isCleared = true;
		Home.CheckMissionStatus();
		// 60 is 50 plus 10 from the rock with no blueprint; the CampFire rock gives its blueprint
		// instead of bricks.
		Assert.Equal(60, economy.currentBricks);
		Assert.True(player.HasModel("CampFire"));
		// the next check drops the awarded mission and its rock; the blueprint waits for the player
		Home.CheckMissionStatus();
		Assert.Equal("CampFire", Home.GetDynamicMissions().Single().rewards[0].modelId[0]);
		Assert.Single(Home.GetAllObstacleData(), o => o.isDynamic);
	}

	[Fact]
	public void AStateTakenBeforeAnyIslandIsEnteredRestoresWithNoIsland()
	{
		Start(enter: false);
		Build("s1", "House");

		// Round-tripping the state before any island is entered leaves no current island and adds
		// no dynamic missions.
		world.SetState(world.GetWorldState());

		Assert.Equal(string.Empty, world.currentIslandId);
		Assert.Equal("House", Home.GetBuildSlotData("s1").modelGameData.id);
		Assert.Empty(Home.GetDynamicMissions());
	}

	[Fact]
	public void LoadingTwiceInARunKeepsTheSavedAchivements()
	{
		Start();
		Build("s1", "House");
		saveLoad.Save();
		string saved = achivements.GetState().ToString();
		// Loading twice in one run must neither add to nor reset the achivements the save holds.
		saveLoad.Load();
		saveLoad.Load();
		Assert.Equal(saved, achivements.GetState().ToString());
	}
	#endregion
}
