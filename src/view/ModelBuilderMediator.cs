using System.Collections.Generic;
using UnityEngine;

using PureMVC.Interfaces;
using model;
using model.vo;
using view.components.build;
using view.components;
using model.vo.legomodel;

/**
 * View > Mediator > StandardMediator > ModelBuilderMediator
 * 
 * Suported notifications:
 * "onSceneChanged", //reset scene
 * "input", //handle user input
 * "onSceneLoadStart" //set ModelBuilder as active
 * "onSceneModelsLoaded" //hide all 3d models
 * 
 * Registered proxy vars:
 * LegoModelProxy
 * 
 * Description:
 * Sends and handles events between Modelbuilder components and the rest of the PureMVC application.
 * Desactivates all it's children during changed scene, until scene models are loaded.
 * 
 **/
namespace view {
    public class ModelBuilderMediator : StandardMediator, IMediator {

        /**
     * Constructor
     *
     * @param   viewComponent  The ModelBuilder MB controlling the scene/game logic.
     **/

        public new const string NAME = "ModelBuilderMediator";

        private LegoModelProxy legoModelProxy;
  		private ModelBuilder modelBuilder;
  		
  		private BuildStateProxy buildStateProxy;
		
		/// <summary>
		/// viewComponent must be a GameObject that carries a ModelBuilder. Otherwise modelBuilder
		/// is null and OnRegister throws when it subscribes.
		/// </summary>
		public ModelBuilderMediator ( object viewComponent ) : base (ModelBuilderMediator.NAME, viewComponent){
			//set the reference for easier referencing
			modelBuilder = (viewComponent as GameObject).GetComponent<ModelBuilder>();
		}

		/**
		 * Called when the mediator is registered with the PureMVC API by the view it represents.
		 **/
		public override void OnRegister() {
			base.OnRegister();
            // Each completed build is reported to the rest of the application as a buildModeEvent.
            modelBuilder.OnBuildComplete += HandleOnBuildComplete;
			//get a reference to the model
			legoModelProxy = Facade.RetrieveProxy( "LegoModelProxy" ) as LegoModelProxy;
			// Both proxies must be registered before this mediator, or the guiEvent and continue
			// handlers will dereference null.
			buildStateProxy = Facade.RetrieveProxy<BuildStateProxy>();
		}
		
		/**
		 * PureMVC: returns a list of notification names the mediator about, so it can be called from the API.
		 **/
		public override IList<string> ListNotificationInterests() {
			IList<string> interests = new List<string>();
			interests.Add( "onSceneChanged" );
			interests.Add( "onSceneLoadStart" );
			interests.Add( "onSceneModelsLoaded" );
			interests.Add( "teardownScene" );
			interests.Add( "input" );
			interests.Add( "guiEvent" );
			return interests;
		}

		/**
		 * PureMVC: Handle all notifications this mediator is interested in.
		 **/
		public override void HandleNotification( INotification note ) {
			switch ( note.Name )
			{
	    		//when the scene is changed, 
    			case "onSceneChanged":
    				modelBuilder.InitializeScene();
    				break;
    			case "onSceneLoadStart":
    				// The builder stays inactive from the start of a scene load until its models
    				// have loaded.
    				modelBuilder.gameObject.SetActive(false);
    				break;
    			case "onSceneModelsLoaded":
    				modelBuilder.gameObject.SetActive(true);
    				SoundVO buildLoopVO = new SoundVO("build_loop");
    				buildLoopVO.loop = true;
    				buildLoopVO.fadeTime = 3f;
    				
					// This VO has an empty id because ChangeSound reads only groupId and volume.
					// It turns the ambience group down to 0.1 before the build loop starts fading
					// in over 3 seconds.
					SoundVO ambienceVO = new SoundVO(string.Empty);
					ambienceVO.groupId = "ambience";
					ambienceVO.volume = 0.1f;
					
					SendNotification ("ChangeSound", ambienceVO);
					SendNotification("StartSound", buildLoopVO);
    				break;
    			case "input":
    				modelBuilder.HandleInput( note.Body as InputVO );
    				break;
    			case "guiEvent":
    				GuiVO guiVO = note.Body as GuiVO;
    				switch(guiVO.type) {
    					case GuiVO.GUI_TYPE.ALL_KNOBS_FIXED:
              LegoModelVO legoModelVO = legoModelProxy.GetLegoModelVO(buildStateProxy.currentModelId);
              // repairCount is passed through so the builder knows whether this is a repair rather
              // than a fresh build.
              modelBuilder.Build(legoModelVO, buildStateProxy.repairCount);
			        break;
	    				case GuiVO.GUI_TYPE.BACK:
	    					ChangeSceneVO changeVO = new ChangeSceneVO();
	    					
                LegoModelVO cLegoModelVO = legoModelProxy.GetLegoModelVO(buildStateProxy.currentModelId);
                // Leaving with BACK refunds the model's price to the economy before the mediator
                // returns to the current island.
                Facade.RetrieveProxy<EconomyProxy>().AddBricks(cLegoModelVO.modelGameData.price);
						
	    					WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
	    					changeVO.SceneId = worldProxy.currentIslandId;
    						SendNotification( "changeScene", changeVO );
	    					break;
						case GuiVO.GUI_TYPE.CONTINUE:
							OnContinue();
  	    					break;
  	    				case GuiVO.GUI_TYPE.ROTATE:
  	    					modelBuilder.RotateCamera( guiVO.amount );
  	    					break;
    				}
					break;
			}
		}
		
        private GameObject GetGameObject() {
			return this.ViewComponent as GameObject;
		}
		
		/**
	 * Called by the API when the associated view is removed from it.
     * Should dispose all references, to prevent memory leaks.
	 **/
		public override void OnRemove() {
			modelBuilder.OnBuildComplete -= HandleOnBuildComplete;
			this.ViewComponent = null;
		}

		/// <summary>
		/// Sends the number of correctly placed groups together with the total, so listeners can
		/// compute progress.
		/// </summary>
		private void HandleOnBuildComplete () {
			BuildModeVO buildModeVO = new BuildModeVO();
			buildModeVO.modulesPlacedCorrect = modelBuilder.GetNumGroupsPlacedCorrect();
			buildModeVO.modulesTotal = modelBuilder.GetNumTotalGroups();
			SendNotification ( "buildModeEvent", buildModeVO );
		}

		private void OnContinue () {
			LegoModelVO legoModelVO = legoModelProxy.GetLegoModelVO(buildStateProxy.currentModelId);
	
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>( "WorldProxy" );
			// Microbuilds are placed at a world position. Other models occupy the current build
			// slot and are flagged as repaired when repairCount is above zero.
			if(legoModelVO.modelGameData.category == ModelEnum.CATEGORY.MICROBUILD) {
				worldProxy.currentIsland.AddMicroBuild(legoModelVO.modelGameData, buildStateProxy.buildWorldPosition);
			}
			else {
				worldProxy.currentIsland.SetModelBuild(buildStateProxy.currentBuildSlotId, legoModelVO.modelGameData, buildStateProxy.repairCount > 0);
				worldProxy.currentIsland.SetModelRepaired(buildStateProxy.currentBuildSlotId);
			}
			
			if (legoModelVO.modelGameData.canYield) {
				worldProxy.currentIsland.StartYielding(buildStateProxy.currentBuildSlotId);
			}
						
			ChangeSceneVO changeVO = new ChangeSceneVO();
			changeVO.SceneId = worldProxy.currentIslandId;
			
			// PureMVC dispatches notifications synchronously, so scene change handlers run before
			// the save. The island changes made above are already in place by then.
			SendNotification( "changeScene", changeVO );
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}
		
    }
}
