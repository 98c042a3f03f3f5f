/*
 * Connects a SoundManager on the view GameObject to PureMVC notifications. OnRegister registers
 * the fixed music and effect clips under ids. onLegoModelLoaded adds the clips of each loaded
 * model. StartSound plays a registered id once or as a fading loop, and ChangeSound sets one
 * group's volume. teardownScene unloads the music and ambience of the island just left. OnRegister
 * has to run before any of these notifications arrive, because every case that acts goes through
 * soundManager.
 */
using System.Collections.Generic;
using UnityEngine;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using model;
using model.vo;
using model.vo.legomodel;
using view.components;
using view.components.sound;

/**
 * View > Mediator > SoundMediator
 * 
 * Suported notifications:
 * 
 * Registered proxy vars:
 * 
 * Description:
 * 
 **/
namespace view {
    public class SoundMediator : Mediator, IMediator {

    /**
     * Constructor
     *
     **/
        public new const string NAME = "SoundMediator";

  		/// <summary>
  		/// Assigned in OnRegister, not in the constructor, so it stays null until the mediator is
  		/// registered with the facade.
  		/// </summary>
  		private SoundManager soundManager;

		/**
		 * Constructor
		 **/
		public SoundMediator(object viewComponent)
			: base( SoundMediator.NAME, viewComponent ) {
			
		}

		/**
		 * Called when the mediator is registered with the PureMVC API by the view it represents.
		 **/
		public override void OnRegister() {
			base.OnRegister();
			
			// The view component must be a GameObject that carries a SoundManager; otherwise this
			// line throws, since GetGameObject returns null for any other type.
			soundManager = GetGameObject().GetComponent<SoundManager>();
			
			// The ids registered here are the ones StartSound later looks up through SoundVO.id.
			// For example, ModelBuilderMediator starts "build_loop" as a loop with a 3-second fade
			// once the scene's models are loaded.
			soundManager.AddSound("build_loop", Resources.Load<AudioClip>("Sound/music_build_mode_loop"), "music");
			soundManager.AddSound("build_success", Resources.Load<AudioClip>("Sound/music_build_mode_success"), "fx");
			soundManager.AddSound(SoundNames.FX_BRICK_ASSEMBLE , Resources.Load<AudioClip>("Sound/fx_bricks_assemble_long"), "fx", 0.5f);
			soundManager.AddSound(SoundNames.FX_BRICK_ASSEMBLE_END , Resources.Load<AudioClip>("Sound/fx_bricks_assemble_end_long") , "fx", 0.5f);
			soundManager.AddSound(SoundNames.FX_BRICK_ASSEMBLE_JUMP , Resources.Load<AudioClip>("Sound/fx_assembled_part_jumps") , "fx", 0.5f);
			
			soundManager.AddSound(SoundNames.FX_BRICK_REWARD_APPEAR_1 , Resources.Load<AudioClip>("Sound/fx_bricks_appear_pop_1") , "fx", 0.5f, 50);
			soundManager.AddSound(SoundNames.FX_BRICK_REWARD_APPEAR_2 , Resources.Load<AudioClip>("Sound/fx_bricks_appear_pop_2") , "fx", 0.5f, 50);
			soundManager.AddSound(SoundNames.FX_BRICK_REWARD_APPEAR_3 , Resources.Load<AudioClip>("Sound/fx_bricks_appear_pop_3") , "fx", 0.5f, 50);
			soundManager.AddSound(SoundNames.FX_BRICK_REWARD_APPEAR_4 , Resources.Load<AudioClip>("Sound/fx_bricks_appear_pop_4") , "fx", 0.5f, 50);
			
			// Registers eight ids by appending the loop counter to the name constant. For i = 3,
			// the id FX_BRICK_REWARD_FLY + 3 is paired with the clip
			// "Sound/fx_bricks_fly_begin_pop_3".
			for(int i = 1; i <= 8; i++) {
				soundManager.AddSound(SoundNames.FX_BRICK_REWARD_FLY + i , Resources.Load<AudioClip>("Sound/fx_bricks_fly_begin_pop_" + i) , "fx", 0.5f, 50);
			}
			
			// Same numbering as the loop above, pairing ids FX_BRICK_REWARD_END + 1 to 8 with the
			// "fly_end_ding" clips 1 to 8.
			for(int i = 1; i <= 8; i++) {
				soundManager.AddSound(SoundNames.FX_BRICK_REWARD_END + i  , Resources.Load<AudioClip>("Sound/fx_bricks_fly_end_ding_" + i) , "fx", 0.5f, 50);
			}
			
			soundManager.AddSound(SoundNames.FX_ALERT , Resources.Load<AudioClip>("Sound/fx_alert_beep") , "fx", 0.3f);
			
			soundManager.AddSound(SoundNames.FX_ACHIVEMENT_PANEL_IN , Resources.Load<AudioClip>("Sound/fx_achievement_fly_in_anim") , "fx", 0.5f);
			soundManager.AddSound(SoundNames.FX_ACHIVEMENT_PANEL_OUT , Resources.Load<AudioClip>("Sound/fx_achievement_fly_out_anim") , "fx", 0.5f);
			soundManager.AddSound(SoundNames.FX_ACHIVEMENT_PANEL_ON_IN , Resources.Load<AudioClip>("Sound/fx_achievement_land_ding") , "fx", 0.5f);

			soundManager.AddSound(SoundNames.FX_REWARD_WINDOW , Resources.Load<AudioClip>("Sound/fx_blueprint_earned_popup") , "fx", 0.5f);
			
			soundManager.AddSound(SoundNames.FX_ZOOM_IN , Resources.Load<AudioClip>("Sound/fx_zoom_in") , "fx", 0.5f);
			soundManager.AddSound(SoundNames.FX_ZOOM_OUT , Resources.Load<AudioClip>("Sound/fx_zoom_out") , "fx", 0.5f);
			
			soundManager.AddSound(SoundNames.FX_SLOT_APPEAR , Resources.Load<AudioClip>("Sound/fx_slot_appears") , "fx", 0.5f);
			
			soundManager.AddSound(SoundNames.FX_CLICK , Resources.Load<AudioClip>("Sound/fx_ui_button_click") , "fx", 0.5f);
			
		}

		/**
		 * PureMVC provides notification names the mediator is interested in.
		 **/
		public override IList<string> ListNotificationInterests() {
			// PureMVC delivers to HandleNotification only the names listed here. A name missing
			// from this list never reaches the switch.
			IList<string> interests = new List<string>();
			interests.Add("StartSound");
			interests.Add("StopSound");
			interests.Add("ChangeSound");
			
			interests.Add("onLegoModelLoaded");
			interests.Add("onInitializeComplete");
			interests.Add("changeScene");
			interests.Add("teardownScene");
			
			return interests;
		}

		/**
		 * PureMVC: handle the interests of this mediator.
		 **/
		public override void HandleNotification( INotification note ) {
	
			switch ( note.Name )
			{
    			case "onInitializeComplete":
    				break;
	    		case "changeScene":
    				break;
					
				case "teardownScene":
					///unload island sounds
					string sceneId = (note.Body as SceneTearDownVO).sceneId;
					// sceneId is the scene left. An island's music and ambience are unloaded when
					// it is left, except for its builder, which plays over the island's ambience.
					if(sceneId != string.Empty && Facade.RetrieveProxy<NavigationProxy>().GetCurrentScene() != "ModelBuilder") {
						// The music and ambience ids are built from the scene id by SoundNames.
						// Both are unloaded, so they must be loaded again if the island is
						// revisited.
						string musicSoundName = SoundNames.GetIslandMusicName( sceneId );
						soundManager.UnloadSound(musicSoundName);//unload music for island
						string ambienceSoundName = SoundNames.GetIslandAmbienceName( sceneId );
						soundManager.UnloadSound(ambienceSoundName);//unload ambience for island
					}
					break;
    				
    			case "onLegoModelLoaded":
					// The body must be a LegoModelVO. The as-cast yields null for any other type,
					// and the next line would then throw.
					LegoModelVO legoModelvo = note.Body as LegoModelVO;
					Dictionary<string, AudioClip> clips = legoModelvo.GetAllSounds();
					
					foreach(KeyValuePair<string, AudioClip> pair in clips) {
						// Every clip is registered in the "model" group under its dictionary key.
						// Later StartSound notifications can play these clips by that key.
						soundManager.AddSound(pair.Key, pair.Value, "model");
					}
					break;
					
				case "StartSound":
					SoundVO soundVO = note.Body as SoundVO;
					// A looping request goes to PlayLoop with its fadeTime. Anything else is
					// played once by id through PlaySound.
					if(soundVO.loop) {
						soundManager.PlayLoop(soundVO.id, soundVO.fadeTime);
					}
					else {
						soundManager.PlaySound(soundVO.id);
					}
					break;
					
					
				case "StopSound":
					break;
					
				case "ChangeSound":
					SoundVO changeVO = note.Body as SoundVO;
					// Only requests that carry a group id change anything. ModelBuilderMediator,
					// for example, sends an empty sound id with groupId "ambience" and volume 0.1
					// to turn the ambience down in build mode.
					if(changeVO.groupId != null) {
						soundManager.SetGroupVolume(changeVO.groupId, changeVO.volume);
					}
					break;
					
			}
		}
		
		// Helpers

        private GameObject GetGameObject() {
			// The as-cast returns null when the view component is not a GameObject.
			return this.ViewComponent as GameObject;
		}
		
		/**
	 * Called by the API when the associated view is removed from it.
     * Should dispose all references, to prevent memory leaks.
	 **/
		public override void OnRemove() {
			// Drops the view reference when PureMVC removes the mediator.
			this.ViewComponent = null;
		}
	}
}
