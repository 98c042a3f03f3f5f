using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;
using view.components.gui;

/**
 * View > Mediator > MainGuiMediator
 *
 * Description:
 * Joins the panels under the GUI root to the proxies, or to "guiEvent" notifications for the
 * scene mediators, and shows, hides and feeds them per scene and per notification. A panel the
 * GUI root does not hold is left out. The GUI root lives through every scene change.
 **/
namespace view
{
	public class MainGuiMediator : Mediator, IMediator
	{
		public new const string NAME = "MainGuiMediator";

		public delegate void GuiEvent();
		public delegate void GuiEventBool(bool value);
		public delegate void GuiEventId(string id);
		public delegate void BuildSlotEvent(BuildslotData data);

		private MainGui mainGui;
		private FrontpagePanel frontpagePanel;
		private SplashScreenPanel splashScreenPanel;
		private LoaderPanel loaderPanel;
		private LoaderPanel3D loaderPanel3D;
		private IslandPanel islandPanel;
		private MapPanel mapPanel;
		private BlueprintPanel blueprintPanel;
		private MicroBuildPanel microBuildPanel;
		private ModelInfoPanel modelInfoPanel;
		private ModelBuildPanel modelBuildPanel;
		private SaveLoadPanel saveLoadPanel;
		private BackPanel backPanel;
		private AchivementPanel achivementPanel;
		private RotateSlider rotateSlider;

		// The view-class of the current scene: "Frontpage", "Island", "ModelBuilder"...
		private string sceneView = string.Empty;
		private bool buildComplete;
		private bool splashShown;
		// The slot whose blueprints are open; null while the micro builds are open.
		private BuildslotData blueprintSlot;

		/// <summary>
		/// viewComponent is the GUI root GameObject; the panels are found under it, active or not.
		/// </summary>
		public MainGuiMediator(object viewComponent) : base(NAME, viewComponent)
		{
			mainGui = GetPanel<MainGui>();
			frontpagePanel = GetPanel<FrontpagePanel>();
			splashScreenPanel = GetPanel<SplashScreenPanel>();
			loaderPanel = GetPanel<LoaderPanel>();
			loaderPanel3D = GetPanel<LoaderPanel3D>();
			islandPanel = GetPanel<IslandPanel>();
			mapPanel = GetPanel<MapPanel>();
			blueprintPanel = GetPanel<BlueprintPanel>();
			microBuildPanel = GetPanel<MicroBuildPanel>();
			modelInfoPanel = GetPanel<ModelInfoPanel>();
			modelBuildPanel = GetPanel<ModelBuildPanel>();
			saveLoadPanel = GetPanel<SaveLoadPanel>();
			backPanel = GetPanel<BackPanel>();
			achivementPanel = GetPanel<AchivementPanel>();
			rotateSlider = GetPanel<RotateSlider>();
			RegisterAccount();
		}

		private T GetPanel<T>() where T : Component
		{
			return (ViewComponent as GameObject).GetComponentsInChildren<T>(true).FirstOrDefault();
		}

		public override void OnRegister()
		{
			base.OnRegister();
			if (mainGui != null)
			{
				mainGui.OnAllKnobsFixed += HandleOnAllKnobsFixed;
			}
			if (frontpagePanel != null)
			{
				frontpagePanel.OnLoadGame += HandleOnLoadGame;
				frontpagePanel.OnQuitGame += HandleOnQuitGame;
			}
			if (loaderPanel != null)
			{
				loaderPanel.OnProgressRequest += HandleOnProgressRequest;
				loaderPanel.OnFillAnimComplete += loaderPanel.AnimOut;
				loaderPanel.OnAnimatedOut += HandleOnLoaderAnimatedOut;
			}
			if (islandPanel != null)
			{
				islandPanel.OnBuildIcon += HandleOnBuildIcon;
				islandPanel.OnClearIcon += HandleOnClearIcon;
				islandPanel.OnAcceptClearDone += HandleOnAcceptClearDone;
				islandPanel.OnAttention += HandleOnAttention;
				islandPanel.OnCollectYield += CollectYield;
				islandPanel.OnCollectReward += HandleOnCollectReward;
				islandPanel.OnExit += HandleOnExit;
			}
			if (mapPanel != null)
			{
				mapPanel.OnShowMapClicked += HandleOnShowMapClicked;
				mapPanel.OnIslandClicked += HandleOnIslandClicked;
			}
			if (blueprintPanel != null)
			{
				blueprintPanel.OnUnlockCodeEnter += HandleOnUnlockCodeEnter;
				blueprintPanel.OnUnlockCode += HandleOnUnlockCode;
				blueprintPanel.OnStartBuild += HandleOnStartBuild;
				blueprintPanel.OnPlaceMicroBuild += HandleOnPlaceMicroBuild;
				blueprintPanel.OnClose += HandleOnBlueprintClose;
			}
			if (modelInfoPanel != null)
			{
				modelInfoPanel.OnClear += HandleOnClear;
				modelInfoPanel.OnStartMove += HandleOnStartMove;
				modelInfoPanel.OnRepair += HandleOnRepair;
				modelInfoPanel.OnCollectYield += CollectYield;
				modelInfoPanel.OnShowClearWindow += HandleOnShowClearWindow;
				modelInfoPanel.OnNeedBubble += HandleOnShowMicroBuild;
			}
			if (modelBuildPanel != null)
			{
				modelBuildPanel.OnShowCurrentSlotModels += OpenBlueprints;
			}
			if (microBuildPanel != null)
			{
				microBuildPanel.OnShowMicroBuild += HandleOnShowMicroBuild;
				microBuildPanel.OnAcceptMicroBuild += HandleOnAcceptMicroBuild;
				microBuildPanel.OnDeleteMicroBuild += HandleOnDeleteMicroBuild;
			}
			if (rotateSlider != null)
			{
				rotateSlider.OnSlider += HandleOnSlider;
			}
			if (saveLoadPanel != null)
			{
				saveLoadPanel.OnSaveGame += HandleOnSaveGame;
				saveLoadPanel.OnLoadGame += HandleOnLoadGame;
				saveLoadPanel.OnClearGame += HandleOnClearGame;
			}
			if (backPanel != null)
			{
				backPanel.OnNavigateBack += HandleOnNavigateBack;
				backPanel.OnNavigateExit += HandleOnNavigateExit;
			}
			// The game opens on the front page; no other scene's panel shows before its scene.
			ShowScenePanels("Frontpage");
			if (splashScreenPanel != null)
			{
				splashScreenPanel.SetAsActive(true);
				splashShown = true;
			}
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> interests = new List<string>();
			interests.Add("onInitializeComplete");
			interests.Add("onSceneLoadStart");
			interests.Add("onSceneChanged");
			interests.Add("onSceneLoadComplete");
			interests.Add("start_new_game");
			interests.Add("changeIslandMode");
			interests.Add("moveMicroBuild");
			interests.Add("buildModeEvent");
			interests.Add("economy_changed");
			interests.Add("player_update");
			interests.Add("achivement");
			return interests;
		}

		public override void HandleNotification(INotification note)
		{
			switch (note.Name)
			{
				case "onInitializeComplete":
					// Every panel of the GUI root has woken by now.
					parentsPanelAwake = true;
					HandleOnEnableParentsButton(parentsButtonEnabled);
					LegoModelProxy legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>();
					if (islandPanel != null)
					{
						islandPanel.SetBlueprints(legoModelProxy.GetAllLegoModelGameData());
						islandPanel.SetModelVOs(legoModelProxy.GetAllLegoModelVOs());
					}
					if (blueprintPanel != null)
					{
						blueprintPanel.SetModelVOs(legoModelProxy.GetAllLegoModelVOs());
					}
					if (modelInfoPanel != null)
					{
						modelInfoPanel.SetModelVOs(legoModelProxy.GetAllLegoModelVOs());
					}
					break;
				case "onSceneLoadStart":
					HandleOnSceneLoadStart();
					break;
				case "onSceneChanged":
					HandleOnSceneChanged();
					break;
				case "onSceneLoadComplete":
					HandleOnSceneLoadComplete();
					break;
				case "start_new_game":
					TravelTo(Scripts.Core.SceneNames.HOME_ISLAND);
					break;
				case "changeIslandMode":
					HandleOnChangeIslandMode(note.Body as IslandModeVO);
					break;
				case "moveMicroBuild":
					MicrobuildData microBuildData = (note.Body as MoveMicrobuildVO).microBuildData;
					if (microBuildPanel != null)
					{
						microBuildPanel.UpdateMicroBuildData(microBuildData);
					}
					if (islandPanel != null)
					{
						islandPanel.UpdateCurrentMicroBuildData(microBuildData);
					}
					if (modelInfoPanel != null)
					{
						modelInfoPanel.UpdateCurrentMicroBuildData(microBuildData);
					}
					break;
				case "buildModeEvent":
					// The model is complete: Exit now continues to the island with it.
					buildComplete = true;
					ShowButtons(backPanel, false, true);
					break;
				case "economy_changed":
				case "player_update":
					// An open blueprint list is drawn again with the new bricks and models.
					if (blueprintPanel != null && blueprintPanel.gameObject.activeSelf)
					{
						OpenBlueprints(blueprintSlot);
					}
					break;
				case "achivement":
					if (achivementPanel != null)
					{
						achivementPanel.ShowAchivement(note.Body as AchivementVO);
					}
					break;
			}
		}

		public override void OnRemove()
		{
			this.ViewComponent = null;
		}

		/// <summary>
		/// A dynamic mission was added to the current island.
		/// </summary>
		public void UpdateDynamicMission()
		{
			UpdateMissions();
		}

		/// <summary>
		/// The new game of the parents' menu: the saves are deleted, the world, player, economy and
		/// achievements start over from the sitemap, and the fresh game is saved, which starts it
		/// ("start_new_game").
		/// </summary>
		public void NewGame()
		{
			SaveLoadProxy saveLoadProxy = Facade.RetrieveProxy<SaveLoadProxy>();
			saveLoadProxy.ClearSavedGames();
			Facade.RetrieveProxy<PlayerProxy>().SetAllowedModelIds(new List<string>());
			Facade.RetrieveProxy<EconomyProxy>().SetBricks(0);
			Facade.RetrieveProxy<AchivementProxy>().ResetState();
			Facade.RetrieveProxy<BuildStateProxy>().ResetCameraPositionVO();
			// Last, as the first start does it: the world's opening rewards go to the fresh player.
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
			worldProxy.ResetState();
			worldProxy.SetWorldData(Facade.RetrieveProxy<SitemapAndLoginProxy>().GetSitemap().Descendants("world").First());
			saveLoadProxy.Save(true);
		}

		#region Scenes
		private void HandleOnSceneLoadStart()
		{
			ShowScenePanels(string.Empty);
			if (islandPanel != null)
			{
				islandPanel.Clear();
			}
			if (microBuildPanel != null)
			{
				microBuildPanel.Clear();
			}
			if (loaderPanel != null)
			{
				loaderPanel.gameObject.SetActive(true);
				loaderPanel.SetProgress(0);
				loaderPanel.AnimIn();
			}
			if (loaderPanel3D != null)
			{
				NavigationProxy navigationProxy = Facade.RetrieveProxy<NavigationProxy>();
				bool isIsland = GetViewClass(navigationProxy.GetCurrentScene()) == "Island";
				GameObject prefab = isIsland ? Resources.Load("IslandPreviewMeshes/preview_" + navigationProxy.GetCurrentScene()) as GameObject : null;
				loaderPanel3D.gameObject.SetActive(true);
				loaderPanel3D.AddModel(prefab, isIsland, false);
			}
		}

		private void HandleOnSceneChanged()
		{
			sceneView = GetViewClass(Facade.RetrieveProxy<NavigationProxy>().GetCurrentScene());
			buildComplete = false;
			if (sceneView == "Island")
			{
				UpdateMissions();
				if (islandPanel != null && microBuildPanel != null)
				{
					islandPanel.SetBluePrintAnimOutPos(Vector3.zero, microBuildPanel.GetMicroBuildButtonPosition());
				}
			}
		}

		private void HandleOnSceneLoadComplete()
		{
			if (splashShown)
			{
				splashShown = false;
				splashScreenPanel.SetAsActive(false);
			}
			if (sceneView == "ModelBuilder" && mainGui != null)
			{
				// MainGui raises OnAllKnobsFixed once the knobs are fixed; that starts the build.
				mainGui.checkKnobFix = true;
			}
			if (loaderPanel != null && loaderPanel.gameObject.activeSelf)
			{
				// The scene's panels show once the loader has filled and gone.
				loaderPanel.DoFillAnim(Facade.RetrieveProxy<NavigationProxy>().GetLoadProgress());
			}
			else
			{
				ShowScenePanels(sceneView);
			}
		}

		private void HandleOnProgressRequest()
		{
			loaderPanel.SetProgress(Facade.RetrieveProxy<NavigationProxy>().GetLoadProgress());
		}

		private void HandleOnLoaderAnimatedOut()
		{
			loaderPanel.gameObject.SetActive(false);
			if (loaderPanel3D != null)
			{
				loaderPanel3D.RemoveModel();
			}
			ShowScenePanels(sceneView);
		}

		private string GetViewClass(string sceneId)
		{
			XElement node = Facade.RetrieveProxy<NavigationProxy>().GetNodeById(sceneId);
			return node != null ? node.AttributeValueOrDefault("view-class") : string.Empty;
		}

		/// <summary>
		/// Shows the panels of the scene's view-class and hides the others; an empty view hides
		/// them all.
		/// </summary>
		private void ShowScenePanels(string view)
		{
			bool island = view == "Island";
			bool builder = view == "ModelBuilder";
			SetActive(frontpagePanel, view == "Frontpage");
			SetActive(islandPanel, island);
			SetActive(mapPanel, island);
			SetActive(microBuildPanel, island);
			SetActive(modelInfoPanel, false);
			SetActive(modelBuildPanel, false);
			SetActive(blueprintPanel, false);
			SetActive(rotateSlider, builder);
			SetActive(backPanel, island || builder);
			SetActive(achivementPanel, island || builder);
			if (island)
			{
				ShowButtons(backPanel, false, true);
				if (mapPanel != null)
				{
					mapPanel.ShowButtons(true);
				}
			}
			if (builder)
			{
				ShowButtons(backPanel, !buildComplete, buildComplete);
			}
			if (achivementPanel != null && achivementPanel.gameObject.activeSelf && achivementPanel.HasAchivementQue())
			{
				// Toasts that came while the panel was hidden play now.
				achivementPanel.ShowAchivement();
			}
		}

		private void SetActive(Component panel, bool value)
		{
			if (panel != null)
			{
				panel.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// A hidden back panel is set when its scene shows it.
		/// </summary>
		private void ShowButtons(BackPanel panel, bool back, bool exit)
		{
			if (panel != null && panel.gameObject.activeInHierarchy)
			{
				panel.ShowButtons(back, exit);
			}
		}

		/// <summary>
		/// The island buttons step aside while the blueprints are open; Back closes them.
		/// </summary>
		private void ShowIslandButtons(bool value)
		{
			SetActive(microBuildPanel, value);
			if (mapPanel != null)
			{
				mapPanel.ShowButtons(value);
			}
			ShowButtons(backPanel, !value, value);
		}

		/// <summary>
		/// The island's scene loads; the scene change makes it the current island.
		/// </summary>
		private void TravelTo(string islandId)
		{
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = islandId;
			SendNotification("changeScene", changeSceneVO);
		}
		#endregion

		#region Island
		private void UpdateMissions()
		{
			List<MissionData> missions = Facade.RetrieveProxy<WorldProxy>().GetCurrentIslandMissions();
			if (islandPanel != null)
			{
				islandPanel.UpdateMissions(missions);
			}
			if (microBuildPanel != null)
			{
				microBuildPanel.UpdateMissions(missions);
			}
			if (modelInfoPanel != null)
			{
				modelInfoPanel.UpdateMissions(missions);
			}
		}

		private void HandleOnChangeIslandMode(IslandModeVO vo)
		{
			IslandData island = Facade.RetrieveProxy<WorldProxy>().currentIsland;
			BuildslotData[] slotData = island.GetAllBuildSlotData().ToArray();
			if (islandPanel != null)
			{
				if (vo.buildslots != null)
				{
					islandPanel.UpdateBuildSlots(vo.buildslots, slotData);
				}
				if (vo.obstacles != null)
				{
					islandPanel.UpdateObstacles(vo.obstacles, island.GetAllObstacleData());
				}
				if (vo.exits != null)
				{
					islandPanel.UpdateExits(vo.exits, island.GetAllExitData());
				}
			}
			if (microBuildPanel != null && vo.buildslots != null)
			{
				microBuildPanel.UpdateBuildSlots(vo.buildslots, slotData);
			}

			// A selected slot shows its model's info, or the models that can be built on it.
			BuildslotData selected = vo.mode == IslandEnum.MODE.MODEL ? island.GetBuildSlotData(vo.id) : null;
			if (modelInfoPanel != null)
			{
				if (modelInfoPanel.gameObject.activeSelf)
				{
					modelInfoPanel.UpdateButtons(false);
				}
				modelInfoPanel.gameObject.SetActive(selected != null && selected.isBuildOn);
				if (modelInfoPanel.gameObject.activeSelf)
				{
					modelInfoPanel.currentBuildslotData = selected;
					modelInfoPanel.currentBuildslot = vo.buildslots.First(b => b.id == vo.id);
					modelInfoPanel.UpdateMissions(Facade.RetrieveProxy<WorldProxy>().GetCurrentIslandMissions());
					modelInfoPanel.UpdateButtons(true);
				}
			}
			if (modelBuildPanel != null)
			{
				modelBuildPanel.currentBuildslotData = selected;
				modelBuildPanel.gameObject.SetActive(selected != null && !selected.isBuildOn);
			}
			ShowButtons(backPanel, selected != null, selected == null);
		}

		private void HandleOnBuildIcon(string slotId)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.SELECT_BUILDSLOT, buildSlotId = slotId });
			OpenBlueprints(Facade.RetrieveProxy<WorldProxy>().currentIsland.GetBuildSlotData(slotId));
		}

		private void HandleOnClearIcon(string obstacleId)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.CLEAR_OBSTACLE, obstacleId = obstacleId });
		}

		private void HandleOnAcceptClearDone(string obstacleId)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT, obstacleId = obstacleId });
		}

		/// <summary>
		/// The attention bubble of a broken slot asks for the repair; on any other slot it wants a
		/// micro build.
		/// </summary>
		private void HandleOnAttention(string slotId)
		{
			if (Facade.RetrieveProxy<WorldProxy>().currentIsland.GetBuildSlotData(slotId).isBroken)
			{
				SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.REPAIR, buildSlotId = slotId });
			}
			else
			{
				HandleOnShowMicroBuild();
			}
		}

		/// <summary>
		/// A building yields its yieldMax, a vehicle back from its move the rewards of the slot's
		/// activities; the bricks fly from the slot ("brick_reward"). Either panel's bubble
		/// collects it once, and the other's goes.
		/// </summary>
		private void CollectYield(string slotId)
		{
			IslandData island = Facade.RetrieveProxy<WorldProxy>().currentIsland;
			BuildslotData slot = island.GetBuildSlotData(slotId);
			if (modelInfoPanel != null)
			{
				modelInfoPanel.UpdateButtons(false);
			}
			if (islandPanel != null)
			{
				islandPanel.Clear();
			}
			if (!slot.hasReward)
			{
				return;
			}
			int amount = slot.modelGameData.canMove ? slot.activityIds.Select(a => island.GetActivityData(a)).Where(a => a != null).Sum(a => a.reward) : slot.modelGameData.yieldMax;
			slot.ResetYield();
			Facade.RetrieveProxy<EconomyProxy>().AddBricks(amount);
			SendNotification("brick_reward", new RewardVO { type = RewardVO.SPAWN_TYPE.BUILDSLOT, id = slotId, amount = amount });
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}

		/// <summary>
		/// The blueprint the reward window showed (the mission's first one not yet awarded) is
		/// awarded; the mission may be an island's or an "Unawarded_n" one.
		/// </summary>
		private void HandleOnCollectReward(string missionId)
		{
			MissionData mission = Facade.RetrieveProxy<WorldProxy>().GetCurrentIslandMissions().FirstOrDefault(m => m.id == missionId);
			if (mission != null)
			{
				RewardData reward = mission.rewards.FirstOrDefault(r => r.type == RewardEnum.REWARDTYPE.BLUEPRINT && !r.hasBeenAwarded);
				if (reward != null)
				{
					reward.hasBeenAwarded = true;
				}
			}
			UpdateMissions();
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}

		private void HandleOnShowMapClicked(bool show)
		{
			if (show)
			{
				mapPanel.SetIslandsUnlocked(Facade.RetrieveProxy<WorldProxy>().GetIslandUnlockState());
			}
			mapPanel.ShowMap(show);
			SetActive(microBuildPanel, !show);
			ShowButtons(backPanel, show, !show);
		}

		/// <summary>
		/// The map has closed; where it does not travel, the island buttons come back as closing
		/// it brings them.
		/// </summary>
		private void HandleOnIslandClicked(string islandId)
		{
			if (CanTravelTo(islandId))
			{
				TravelTo(islandId);
			}
			else
			{
				HandleOnShowMapClicked(false);
			}
		}

		private void HandleOnExit(string islandId)
		{
			if (CanTravelTo(islandId))
			{
				TravelTo(islandId);
			}
		}

		/// <summary>
		/// Only an unlocked island other than the current one is travelled to.
		/// </summary>
		private bool CanTravelTo(string islandId)
		{
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
			bool unlocked;
			return worldProxy.GetIslandUnlockState().TryGetValue(islandId, out unlocked) && unlocked && islandId != worldProxy.currentIslandId;
		}

		private void HandleOnClear(BuildslotData data)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.CLEAR, buildSlotId = data.id });
		}

		private void HandleOnStartMove(BuildslotData data)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.START_MOVE, buildSlotId = data.id });
		}

		private void HandleOnRepair(BuildslotData data)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.REPAIR, buildSlotId = data.id });
		}

		private void HandleOnShowClearWindow(bool show)
		{
			if (mapPanel != null)
			{
				mapPanel.ShowButtons(!show);
			}
			SetActive(backPanel, !show);
		}

		private void HandleOnShowMicroBuild()
		{
			OpenBlueprints(null);
		}

		private void HandleOnAcceptMicroBuild(MicrobuildData data)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.BUILD_MICRO_BUILD, microbuildId = data.modelGameData.id, buildSlotIds = data.connectedBuildSlotIds });
		}

		private void HandleOnDeleteMicroBuild(MicrobuildData data)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.REMOVE_MICRO_BUILD, microbuildId = data.modelGameData.id });
		}
		#endregion

		#region Blueprints
		/// <summary>
		/// For a slot: the player's models the slot allows, by tab, opening on the first one's
		/// category. Without a slot: the player's micro builds (none: the panel stays shut).
		/// </summary>
		private void OpenBlueprints(BuildslotData slot)
		{
			if (blueprintPanel == null)
			{
				return;
			}
			List<ModelGameData> allUnlocked = Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelGameDatas(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
			int bricks = Facade.RetrieveProxy<EconomyProxy>().currentBricks;
			List<ModelGameData> prints = slot == null ? allUnlocked.Where(m => m.category == ModelEnum.CATEGORY.MICROBUILD).ToList() : allUnlocked.Where(m => slot.modelsAllowed.Contains(m.id)).ToList();
			if (slot == null && prints.Count == 0)
			{
				return;
			}
			blueprintSlot = slot;
			blueprintPanel.gameObject.SetActive(true);
			blueprintPanel.currentBuildslotData = slot;
			blueprintPanel.modelsSelectable = true;
			if (slot == null)
			{
				blueprintPanel.SetBlueprints(prints, bricks, true, allUnlocked);
			}
			else
			{
				blueprintPanel.SetBlueprints(prints, bricks, false, prints.Count > 0 ? prints[0].category : ModelEnum.CATEGORY.NONE, allUnlocked);
			}
			ShowIslandButtons(false);
		}

		private void HandleOnBlueprintClose()
		{
			ShowIslandButtons(true);
		}

		/// <summary>
		/// The picked model is built on the panel's slot ("modelbuild").
		/// </summary>
		private void HandleOnStartBuild(string modelId)
		{
			BuildslotData slot = blueprintPanel.currentBuildslotData;
			blueprintPanel.Hide();
			BuildActionVO buildActionVO = new BuildActionVO();
			buildActionVO.modelType = modelId;
			buildActionVO.buildSlotId = slot.id;
			SendNotification("modelbuild", buildActionVO);
		}

		private void HandleOnPlaceMicroBuild(string modelId)
		{
			blueprintPanel.Hide();
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.PLACE_MICRO_BUILD, legoModelId = modelId });
		}

		/// <summary>
		/// The empty code is never a code.
		/// </summary>
		private bool IsUnlockCode(string code)
		{
			return code != string.Empty && Facade.RetrieveProxy<UnlockCodeProxy>().HasCode(code);
		}

		private void HandleOnUnlockCodeEnter(string code)
		{
			blueprintPanel.ShowUnlockCodeAccepted(IsUnlockCode(code), code);
		}

		/// <summary>
		/// The code is checked again: the panel sends what was typed.
		/// </summary>
		private void HandleOnUnlockCode(string code)
		{
			if (!IsUnlockCode(code))
			{
				blueprintPanel.ResetUnlockCode();
				return;
			}
			string modelId = Facade.RetrieveProxy<UnlockCodeProxy>().GetModelId(code);
			Facade.RetrieveProxy<PlayerProxy>().AwardModel(modelId);
			blueprintPanel.ShowModel(Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelVO(modelId));
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}
		#endregion

		#region Panels
		private void HandleOnAllKnobsFixed()
		{
			// MainGui raises this every frame until the flag is cleared.
			mainGui.checkKnobFix = false;
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.ALL_KNOBS_FIXED });
		}

		private void HandleOnLoadGame()
		{
			Facade.RetrieveProxy<SaveLoadProxy>().Load();
		}

		private void HandleOnSaveGame()
		{
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}

		private void HandleOnClearGame()
		{
			Facade.RetrieveProxy<SaveLoadProxy>().ClearSavedGames();
		}

		private void HandleOnQuitGame()
		{
			Application.Quit();
		}

		private void HandleOnSlider(float amount)
		{
			SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.ROTATE, amount = amount });
		}

		/// <summary>
		/// Back closes an open window first. In the builder it gives up the build; on the island
		/// it is the island's (its mediator leaves a selected model).
		/// </summary>
		private void HandleOnNavigateBack()
		{
			if (blueprintPanel != null && blueprintPanel.gameObject.activeSelf)
			{
				blueprintPanel.Hide();
			}
			else if (mapPanel != null && mapPanel.mapVisible)
			{
				HandleOnShowMapClicked(false);
			}
			else
			{
				SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.BACK });
			}
		}

		/// <summary>
		/// Exit leaves the island for the front page; in the builder, once the model is complete,
		/// it continues to the island with it.
		/// </summary>
		private void HandleOnNavigateExit()
		{
			if (sceneView == "ModelBuilder")
			{
				if (buildComplete)
				{
					SendGuiEvent(new GuiVO { type = GuiVO.GUI_TYPE.CONTINUE });
				}
				return;
			}
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = Scripts.Core.SceneNames.FRONTPAGE;
			SendNotification("changeScene", changeSceneVO);
		}

		private void SendGuiEvent(GuiVO vo)
		{
			SendNotification("guiEvent", vo);
		}
		#endregion

		#region Account
		private ParentsPanel parentsPanel;
		// The front page may ask for the parents' button before the parents' panel has woken (the
		// engine fixes no order of Awake); the last state asked for waits until the game is
		// initialized.
		private bool parentsPanelAwake;
		private bool parentsButtonEnabled = true;

		/// <summary>
		/// Joins the account objects to the GUI. ExternalLoadInterface raises five of its events
		/// without a null check, so all six are subscribed here, before CapeLegoID sends anything.
		/// </summary>
		private void RegisterAccount()
		{
			parentsPanel = GetPanel<ParentsPanel>();

			ExternalLoadInterface external = Object.FindObjectOfType<ExternalLoadInterface>();
			if (external != null)
			{
				external.OnExternalLoadDone += HandleOnExternalLoadDone;
				external.OnLoggedIn += HandleOnLoggedIn;
				external.OnLoggedOut += HandleOnLoggedOut;
				external.OnLogInCanceled += HandleOnLogInCanceled;
				external.OnEndpointSettingsReady += HandleOnEndpointSettingsReady;
				external.OnEnableFrontpageButtons += HandleOnEnableFrontpageButtons;
			}
			if (parentsPanel != null)
			{
				parentsPanel.OnEnableFrontPagePanel += HandleOnEnableFrontPagePanel;
				parentsPanel.OnNewGame += NewGame;
			}
			if (frontpagePanel != null)
			{
				frontpagePanel.OnEnableParentsButton += HandleOnEnableParentsButton;
			}
		}

		/// <summary>
		/// Online on a device the sitemap's external copy lies under the asset base that the
		/// endpoint configuration names, so its load waits for the settings (ExternalLoadInterface
		/// reports them); elsewhere it starts with the game.
		/// </summary>
		public static bool SitemapWaitsForEndpointSettings
		{
			get
			{
				return !Application.isEditor && !Application.isWebPlayer &&
					Application.internetReachability != NetworkReachability.NotReachable &&
					Object.FindObjectOfType<ExternalLoadInterface>() != null;
			}
		}

		/// <summary>
		/// True when the front page is showing; its fields are filled in its Awake, so a hidden
		/// panel that never woke is left alone.
		/// </summary>
		private bool FrontpageShown
		{
			get { return frontpagePanel != null && frontpagePanel.gameObject.activeInHierarchy; }
		}

		private void HandleOnExternalLoadDone()
		{
			Facade.RetrieveProxy<SaveLoadProxy>().LoadGameExternalDone();
		}

		private void HandleOnLoggedIn()
		{
			if (FrontpageShown)
			{
				frontpagePanel.LoggedIn();
			}
		}

		private void HandleOnLoggedOut()
		{
			if (FrontpageShown)
			{
				frontpagePanel.LoggedOut();
			}
		}

		private void HandleOnLogInCanceled()
		{
			if (FrontpageShown)
			{
				frontpagePanel.CancelLogIn();
			}
		}

		private void HandleOnEnableFrontpageButtons()
		{
			if (FrontpageShown)
			{
				frontpagePanel.enableButtons(true);
			}
		}

		private void HandleOnEndpointSettingsReady()
		{
			if (SitemapWaitsForEndpointSettings)
			{
				Facade.RetrieveProxy<SitemapAndLoginProxy>().LoadSitemapData();
			}
		}

		private void HandleOnEnableFrontPagePanel(bool enable)
		{
			if (FrontpageShown)
			{
				frontpagePanel.enableButtons(enable);
			}
		}

		private void HandleOnEnableParentsButton(bool enable)
		{
			parentsButtonEnabled = enable;
			if (parentsPanelAwake && parentsPanel != null && parentsPanel.gameObject.activeInHierarchy)
			{
				parentsPanel.enableParentsButton(enable);
			}
		}
		#endregion
	}
}
