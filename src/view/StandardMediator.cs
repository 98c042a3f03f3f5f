using UnityEngine;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using model;
using model.vo;

using view.components;

/**
 * View > Mediator > StandardMediator
 * 
 * Suported notifications:
 * 
 * Registered proxy vars:
 * 
 * Description:
 * 
 **/
namespace view {
    public class StandardMediator : Mediator, IMediator {
		/**
		 * Constructor which checks for ISceneRoot
		 **/
		public StandardMediator(string name, object viewComponent)
			: base( name, viewComponent ) {
				// Sound events are forwarded only when the root component is a StandardScene. With
				// any other SceneRoot, or none, nothing is subscribed.
				SceneRoot script = (viewComponent as GameObject).GetComponent<SceneRoot>();
				
				if(script != null ) {
					if(script is StandardScene) {
						(script as StandardScene).OnSoundEvent += HandleOnSoundEvent;
					}
				}
		}

		/// <summary>
		/// Converts a scene-level sound event into a StartSound notification for SoundMediator.
		/// </summary>
		private void HandleOnSoundEvent(SoundEvent soundEvent) {
			SoundVO soundVO = new SoundVO(soundEvent.id);
			soundVO.loop = soundEvent.loop;
			soundVO.fadeTime = soundEvent.fadeTime;
			soundVO.volume = soundEvent.volume;
			
			SendNotification("StartSound", soundVO);
		}
		
		/**
		 * PureMVC: tell the SoundMediator to change the volume of a specific group
		 **/
		protected void SetSoundGroupVolume(string groupId, float volume) {
			// The id stays empty because ChangeSound reads only groupId and volume.
			SoundVO vo = new SoundVO(string.Empty);
			vo.groupId = groupId;
			vo.volume = volume;
					
			SendNotification ("ChangeSound", vo);
		}
		
    }
}
