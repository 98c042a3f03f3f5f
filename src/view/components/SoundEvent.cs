/*
 * Carries one sound request from StandardScene.PlaySound to a mediator's handler. The
 * three-argument constructor leaves fadeTime at zero.
 */
namespace view.components {
	
	public class SoundEvent {
		
		public SoundEvent () {
		}
		
		public SoundEvent ( string id, float volume, bool loop ) {
			this.id = id;
			this.volume = volume;
			this.loop = loop;
		}
		
		public string id { get; set; }
		
		public bool loop { get; set; }
		
		public float fadeTime { get; set; }
		
		public float volume { get; set; }
		
	}//end of class
}
