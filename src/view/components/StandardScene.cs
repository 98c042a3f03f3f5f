using UnityEngine;

/**
 * Description: 
 * 
 * StandardScene is a mothership scene, which extends the ISceneRoot.
 * 
 * - uses the MVC framework
 **/

using view.components.sound;

namespace view.components {
	public class StandardScene : SceneRoot, ISceneRoot {
		
		public delegate void SoundEventHandler ( SoundEvent soundEvent );
		public event SoundEventHandler OnSoundEvent;
		
		public void PlaySound ( string id ) {
			// Defaults to full volume, not looping.
			PlaySound(id, 1.0f);
		}
		
		public void PlaySound ( string id, float volume ) {
			PlaySound (id, volume , false);
		}
		
		/// <summary>
		/// With no subscriber the sound is dropped silently. StandardMediator's constructor adds
		/// the subscription.
		/// </summary>
		public void PlaySound (string id, float volume, bool loop) {
			//HandleSound using events within the mediator pattern
			
			if(OnSoundEvent != null) {
				OnSoundEvent( new SoundEvent(id, volume, loop ) );
			}
		}
		
	}//end of class
}
