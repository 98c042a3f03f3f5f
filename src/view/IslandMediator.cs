using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using PureMVC.Interfaces;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;
using model.vo.state;
using view.components.island;
using view.components.sound;

/**
 * View > Mediator > StandardMediator > IslandMediator
 * 
 * Suported notifications:
 * "onSceneChanged", //find the scene's objects
 * "onSceneModelsLoaded", //show the island as its data has it, put the camera back
 * "onSceneLoadComplete", //start the island's music and ambience
 * "onSceneLoadStart", "timer_update", //keep how far the vehicles have come
 * "input", //taps, drags and zooms on the island
 * "guiEvent", //the island's buttons
 * "brick_reward" //a reward brick pops up
 * 
 * Registered proxy vars:
 * WorldProxy, LegoModelProxy, BuildStateProxy, SaveLoadProxy
 * 
 * Description:
 * Sends and handles events between the Island and the rest of the PureMVC application. Builds go
 * through "modelbuild"; every other change of the island's state is made here and saved.
 * 
 **/
namespace view {
	public class IslandMediator : StandardMediator, IMediator {

		public new const string NAME = "IslandMediator";

		// The id of the micro build placed but not built yet.
		private const string NEW_MICRO_BUILD = "new";

		private Island island;
		// The island the scene shows; the current island changes before the scene is left.
		private IslandData islandData;
		private WorldProxy worldProxy;
		private LegoModelProxy legoModelProxy;

		private MicrobuildData placedMicroBuild;
		// The micro build the GUI was last told about; its delete removes this one.
		private MicrobuildData shownMicroBuild;
		private string loadingMicroBuildId;
		// The obstacle that waits for its creature's model to load.
		private string loadingClearObstacleId;

		/// <summary>
		/// viewComponent is the scene root carrying the Island.
		/// </summary>
		public IslandMediator ( object viewComponent ) : base (IslandMediator.NAME, viewComponent) {
			island = (viewComponent as GameObject).GetComponent<Island>();
		}

		public override void OnRegister() {
			base.OnRegister();
			island.OnIslandModeChange += HandleOnIslandModeChange;
			island.OnObstacleSmashed += HandleOnObstacleSmashed;
			island.OnRouteComplete += HandleOnRouteComplete;
			island.OnExit += HandleOnExit;
			island.OnMicroBuildMoved += HandleOnMicroBuildMoved;
			worldProxy = Facade.RetrieveProxy<WorldProxy>();
			legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>();
		}

		public override IList<string> ListNotificationInterests() {
			IList<string> interests = new List<string>();
			interests.Add( "onSceneChanged" );
			interests.Add( "onSceneModelsLoaded" );
			interests.Add( "onSceneLoadComplete" );
			interests.Add( "onSceneLoadStart" );
			interests.Add( "timer_update" );
			interests.Add( "input" );
			interests.Add( "guiEvent" );
			interests.Add( "brick_reward" );
			return interests;
		}

		public override void HandleNotification( INotification note ) {
			switch ( note.Name )
			{
				case "onSceneChanged":
					island.InitializeScene();
					break;
				case "onSceneModelsLoaded":
					islandData = worldProxy.currentIsland;
					island.SetupIsland(islandData, legoModelProxy.GetAllLegoModelVOs());
					island.SetCameraPosition(Facade.RetrieveProxy<BuildStateProxy>().islandCameraPosition);
					if (CollectDecorationRewards()) {
						Save();
					}
					break;
				case "onSceneLoadComplete":
					string islandId = islandData.id;
					island.PlaySound(SoundNames.GetIslandMusicName(islandId), 1f, true);
					island.PlaySound(SoundNames.GetIslandAmbienceName(islandId), 1f, true);
					// The builder turns the ambience down.
					SetSoundGroupVolume("ambience", 1f);
					break;
				case "onSceneLoadStart":
				case "timer_update":
					StoreRouteProgress();
					break;
				case "input":
					island.HandleInput(note.Body as InputVO);
					break;
				case "brick_reward":
					island.SpawnRewardBrick(note.Body as RewardVO);
					break;
				case "guiEvent":
					HandleGuiEvent(note.Body as GuiVO);
					break;
			}
		}

		public override void OnRemove() {
			legoModelProxy.OnAssetLoaded -= HandleOnAssetLoaded;
			legoModelProxy.OnAssetLoaded -= HandleOnClearerLoaded;
			this.ViewComponent = null;
		}

		private void HandleGuiEvent(GuiVO guiVO) {
			IslandData data = islandData;
			switch (guiVO.type) {
				case GuiVO.GUI_TYPE.SELECT_BUILDSLOT:
					island.SelectBuildSlot(guiVO.buildSlotId);
					break;
				case GuiVO.GUI_TYPE.BUILD:
					SendModelBuild(guiVO.legoModelId, guiVO.buildSlotId, Vector3.zero);
					break;
				case GuiVO.GUI_TYPE.REPAIR:
					SendModelBuild(data.GetBuildSlotData(guiVO.buildSlotId).modelGameData.id, guiVO.buildSlotId, Vector3.zero);
					break;
				case GuiVO.GUI_TYPE.CLEAR:
					ClearBuildSlot(data.GetBuildSlotData(guiVO.buildSlotId));
					break;
				case GuiVO.GUI_TYPE.CLEAR_OBSTACLE:
					ObstacleData obstacle = data.GetObstacleData(guiVO.obstacleId);
					// The creature must be the player's and the obstacle open.
					if (!obstacle.isLocked && obstacle.playerCanClear && !obstacle.isCleared) {
						if (legoModelProxy.HasModel(obstacle.modelRequired)) {
							island.ClearObstacle(obstacle.id, obstacle.modelRequired);
						}
						else {
							loadingClearObstacleId = obstacle.id;
							legoModelProxy.OnAssetLoaded -= HandleOnClearerLoaded;
							legoModelProxy.OnAssetLoaded += HandleOnClearerLoaded;
							legoModelProxy.LoadModel(obstacle.modelRequired);
						}
					}
					break;
				case GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT:
					AcceptClear(data.GetObstacleData(guiVO.obstacleId));
					break;
				case GuiVO.GUI_TYPE.START_MOVE:
					if (data.GetAllMicrobuildData().Any(m => m.id == guiVO.buildSlotId)) {
						island.StartMicroBuildMove(guiVO.buildSlotId);
					}
					else {
						StartMove(data, data.GetBuildSlotData(guiVO.buildSlotId));
					}
					break;
				case GuiVO.GUI_TYPE.PLACE_MICRO_BUILD:
					RemovePlacedMicroBuild();
					loadingMicroBuildId = guiVO.legoModelId;
					legoModelProxy.OnAssetLoaded += HandleOnAssetLoaded;
					legoModelProxy.LoadModel(guiVO.legoModelId);
					break;
				case GuiVO.GUI_TYPE.BUILD_MICRO_BUILD:
					if (placedMicroBuild != null) {
						string slotId = guiVO.buildSlotIds != null && guiVO.buildSlotIds.Count > 0 ? guiVO.buildSlotIds[0] : placedMicroBuild.connectedBuildSlotIds.FirstOrDefault();
						SendModelBuild(placedMicroBuild.modelGameData.id, slotId, placedMicroBuild.position);
					}
					break;
				case GuiVO.GUI_TYPE.REMOVE_MICRO_BUILD:
					RemoveMicroBuild(data);
					break;
				case GuiVO.GUI_TYPE.BACK:
					RemovePlacedMicroBuild();
					island.Back();
					break;
			}
		}

		private void HandleOnIslandModeChange(IslandModeVO vo) {
			SendNotification("changeIslandMode", vo);
		}

		/// <summary>
		/// ModelBuildCommand pays, keeps the camera and opens the builder.
		/// </summary>
		private void SendModelBuild(string modelId, string slotId, Vector3 worldPosition) {
			BuildActionVO action = new BuildActionVO();
			action.modelType = modelId;
			action.buildSlotId = slotId;
			action.worldPosition = worldPosition;
			SendNotification("modelbuild", action);
		}

		private void Save() {
			StoreRouteProgress();
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}

		private void StoreRouteProgress() {
			if (islandData == null) {
				return;
			}
			foreach (BuildslotData slotData in islandData.GetAllBuildSlotData()) {
				island.StoreRouteProgress(slotData);
			}
		}

		#region Build slots
		/// <summary>
		/// The model is taken down; the slot is empty and yields nothing.
		/// </summary>
		private void ClearBuildSlot(BuildslotData slotData) {
			slotData.modelGameData = null;
			slotData.brokenModules = 0;
			slotData.ResetYield();
			slotData.Reset();
			island.ClearBuildSlot(slotData.id);
			island.ChangeMode(IslandEnum.MODE.MODEL, slotData.id);
			Save();
		}

		/// <summary>
		/// A vehicle sets out on a route of its class from one of its slot's move activities.
		/// </summary>
		private void StartMove(IslandData data, BuildslotData slotData) {
			if (!slotData.isBuildOn || !slotData.modelGameData.canMove || slotData.isMoving || slotData.moveMissionComplete) {
				return;
			}
			VehicleEnum.VEHICLE_CLASS vehicleClass = slotData.modelGameData.vehicleClass;
			ActivityData activity = slotData.activityIds.Select(a => data.GetActivityData(a))
				.FirstOrDefault(a => a != null && a.type == ActivityEnum.TYPE.MOVE && a.GetAllRoutes().Any(r => r.vehicleClass == vehicleClass));
			if (activity == null) {
				return;
			}
			RouteData route = activity.GetRandomRoute(vehicleClass);
			slotData.isMoving = true;
			slotData.currentModelActivity = activity.id;
			slotData.currentModelRoute = route.id;
			island.StartDriveMission(slotData.id, route);
			Save();
		}

		/// <summary>
		/// A finished trip yields.
		/// </summary>
		private void HandleOnRouteComplete(string slotId) {
			BuildslotData slotData = islandData.GetBuildSlotData(slotId);
			slotData.isMoving = false;
			slotData.moveMissionComplete = true;
			slotData.currentRouteProgress = 1f;
			slotData.currentRouteSubRoute = -1;
			Save();
		}
		#endregion

		#region Obstacles
		private void HandleOnObstacleSmashed(string obstacleId) {
			islandData.GetObstacleData(obstacleId).isReadyToBeCleared = true;
			Save();
		}

		/// <summary>
		/// A creature won during the visit is loaded first, then clears as one loaded on entry.
		/// </summary>
		private void HandleOnClearerLoaded(string id, LegoModelVO model) {
			ObstacleData obstacle = islandData.GetObstacleData(loadingClearObstacleId);
			if (id != obstacle.modelRequired) {
				return;
			}
			legoModelProxy.OnAssetLoaded -= HandleOnClearerLoaded;
			loadingClearObstacleId = null;
			island.ClearObstacle(obstacle.id, id);
		}

		/// <summary>
		/// The smashed obstacle is cleared, which may meet a CLEAR goal.
		/// </summary>
		private void AcceptClear(ObstacleData obstacle) {
			if (!obstacle.isReadyToBeCleared) {
				return;
			}
			obstacle.isReadyToBeCleared = false;
			obstacle.isCleared = true;
			island.FinishClearing(obstacle.id);
			islandData.CheckMissionStatus();
			island.UpdateIsland(islandData);
			CollectDecorationRewards();
			Save();
		}
		#endregion

		#region Decorations
		/// <summary>
		/// The decorations that completed missions have won show on the island once it is updated;
		/// their rewards then count as collected, which lets the GUI's popups go on. True when any
		/// was collected, for the caller to save.
		/// </summary>
		private bool CollectDecorationRewards() {
			List<RewardData> won = islandData.GetAllMissions().Where(m => m.isCompleted).SelectMany(m => m.rewards)
				.Where(r => r.type == RewardEnum.REWARDTYPE.DECORATION && !r.hasBeenAwarded).ToList();
			won.ForEach(r => r.hasBeenAwarded = true);
			return won.Count > 0;
		}
		#endregion

		#region Exits
		/// <summary>
		/// An open exit leads to its island once that island is open too.
		/// </summary>
		private void HandleOnExit(string exitId) {
			ExitData exit = islandData.GetAllExitData().Find(e => e.id == exitId);
			IslandData target = worldProxy.getIsland(exit.islandId);
			if (target == null || target.isLocked) {
				return;
			}
			ChangeSceneVO changeVO = new ChangeSceneVO();
			changeVO.SceneId = exit.islandId;
			SendNotification("changeScene", changeVO);
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}
		#endregion

		#region Micro builds
		private void HandleOnAssetLoaded(string id, LegoModelVO model) {
			if (id != loadingMicroBuildId) {
				return;
			}
			legoModelProxy.OnAssetLoaded -= HandleOnAssetLoaded;
			loadingMicroBuildId = null;
			MicrobuildState state = new MicrobuildState();
			state.id = NEW_MICRO_BUILD;
			state.rotation = Quaternion.identity;
			placedMicroBuild = new MicrobuildData(state, model.modelGameData);
			island.PlaceMicroBuild(placedMicroBuild);
			SendMoveMicroBuild(placedMicroBuild, placedMicroBuild.position);
		}

		/// <summary>
		/// A micro build counts for the slots near where it was let go. One already built keeps
		/// its new place; a placed one waits for the build.
		/// </summary>
		private void HandleOnMicroBuildMoved(MicroBuildSlot slot) {
			IslandData data = islandData;
			MicrobuildData microBuildData = slot.id == NEW_MICRO_BUILD ? placedMicroBuild : data.GetAllMicrobuildData().Find(m => m.id == slot.id);
			SendMoveMicroBuild(microBuildData, slot.transform.position);
			if (microBuildData != placedMicroBuild) {
				island.StopMicroBuildMove();
				data.CheckMissionStatus();
				Save();
			}
		}

		private void SendMoveMicroBuild(MicrobuildData microBuildData, Vector3 position) {
			microBuildData.position = position;
			microBuildData.connectedBuildSlotIds = islandData.GetAllBuildSlotData()
				.Where(b => Vector3.Distance(b.position, position) <= Config.MICROBUILDSLOT_CONNECTION_DISTANCE).Select(b => b.id).ToList();
			SendMoveMicroBuild(microBuildData);
		}

		/// <summary>
		/// The GUI shows the accept and delete of this micro build; none when it is null.
		/// </summary>
		private void SendMoveMicroBuild(MicrobuildData microBuildData) {
			shownMicroBuild = microBuildData;
			MoveMicrobuildVO vo = new MoveMicrobuildVO();
			vo.microBuildData = microBuildData;
			vo.lastPosition = microBuildData != null ? microBuildData.position : Vector3.zero;
			SendNotification("moveMicroBuild", vo);
		}

		private void RemovePlacedMicroBuild() {
			if (placedMicroBuild != null) {
				island.RemoveMicroBuild(NEW_MICRO_BUILD);
				placedMicroBuild = null;
				SendMoveMicroBuild(null);
			}
		}

		/// <summary>
		/// The micro build the GUI shows goes: a placed one, or a built one from the island.
		/// </summary>
		private void RemoveMicroBuild(IslandData data) {
			if (shownMicroBuild == null) {
				return;
			}
			if (shownMicroBuild == placedMicroBuild) {
				RemovePlacedMicroBuild();
			}
			else {
				data.GetAllMicrobuildData().Remove(shownMicroBuild);
				island.RemoveMicroBuild(shownMicroBuild.id);
				SendMoveMicroBuild(null);
				Save();
			}
		}
		#endregion
	}
}
