using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace view.components.sound{
	
	/// <summary>
	/// Single audio service kept across scene loads; it holds a growing pool of AudioSource
	/// children and a table of registered sounds keyed by id.
	/// </summary>
	public class SoundManager : MonoBehaviour {
		
		//-----------------
		// Private
		//-----------------
		private int audioSourcesCount; // number of audio sources holded by SoundManager
		private int lastUsedAudioSource;
		
		private static SoundManager _instance;
		
		//-----------------
		// Public
		//-----------------
		public SoundManager(){}
		
		/// <summary>
		/// Created lazily on first access, so callers never need to place the manager in a scene.
		/// </summary>
		public static SoundManager instance {
			get {
				if (_instance==null) { // the gameobject hadn't been created			
					_instance = CreateSoundManager();
				}
				return _instance;
			}
		}
		
		public static SoundManager CreateSoundManager(){
			GameObject go = new GameObject();
			// Keeps the manager and its pooled sources alive when scenes change.
			DontDestroyOnLoad(go);          
			go.name = "_SoundManager";
			SoundManager sm = go.AddComponent<SoundManager>();
			// The manager carries its own AudioListener.
			go.AddComponent<AudioListener>();
			return sm;
		}
		
		public void Awake () {
			// A manager placed in a scene (on the GUI root) is the one instance returns.
			if (_instance == null) {
				_instance = this;
			}
			// Pre-warms the pool; more sources are added on demand when all are busy.
			for (int i=0; i<20; i++) { // create 20 audiosources
				CreateAudioSource();
			}
		}
		
		private AudioSource CreateAudioSource(){
			// Ids are assigned 0, 1, 2... in order, so the pool keys always run from 0 to
			// audioSourcesCount-1, which the modulo lookup relies on.
			int sourceId = audioSourcesCount;
			GameObject sourceGameObject = new GameObject();
			sourceGameObject.transform.parent = transform;
			sourceGameObject.name = "AudioSource_"+sourceId;
			audioGameObjects.Add(sourceId, sourceGameObject);
			
			AudioSource source = sourceGameObject.AddComponent<AudioSource>();
			audioSources.Add(sourceId, source);
			audioSourcesCount++;
			return source;
		}
		
		//-------------------------------------
		// add sounds to the manager
		//------------------------------------
		public void AddSound(string id, AudioClip clip, string group){
			AddSound(id, clip, group, 1.0f);
		}
		public void AddSound(string id, AudioClip clip, string group, float volume){
			AddSound(id, clip, group, volume, 128);
		}
		/// <summary>
		/// A duplicate id is only warned about; the first registration and its volume and priority
		/// stay unchanged.
		/// </summary>
		public void AddSound(string id, AudioClip clip, string group, float volume, int priority){
			Sound sound = new Sound(id, clip, group, priority);		
			sound.volume = volume;
			if (sounds.ContainsKey(id)){
				Debug.LogWarning ("Sound '"+id+"' already added");
			}else{
				sounds.Add(id, sound);	
			}
		}	
		
		public bool HasSound(string id){
			return sounds.ContainsKey(id);
		}

		public void UnloadSound(string id){
			// StopSound indexes the dictionary, so it must run before the entry is removed.
			if (sounds.ContainsKey(id)){				
				// make sure the sound is stopped
				StopSound(id);
				
				// remove it from the dictionary
				Sound sound = sounds[id];
				sounds.Remove(id);
				
				// unload the clip
				Resources.UnloadAsset(sound.audioClip);
				
			}
		}
		
		//-------------------------------------
		// play sounds and loops
		//------------------------------------
		public AudioSource PlaySound(string id){
			// make sure the sound exists
			if (!sounds.ContainsKey(id)){
				Debug.LogWarning ("Sound '" + id + "' is not present in SoundManager");
				return null;
			}
			
			// get a reference to the sound
			Sound sound = sounds[id];
			
			// stop sounds of the same group except if it's an fx sound (fx sounds are allowed to overlap)
			if (sound.group != "fx"){
				// Any sound of the same group is stopped, including an earlier play of this same
				// id.
				StopSounds (sound.group);
			}
			
			// play the sound
			sound.audioSource = GetNextAvailableAudioSource();
			sound.audioSource.clip = sound.audioClip;
			sound.audioSource.loop = false;
			// Effective volume is per-sound volume times master, e.g. 0.5 * 0.8 = 0.4.
			sound.audioSource.volume = sound.volume * masterVolume;
			sound.audioSource.priority = sound.priority;
			
			// play
			sound.audioSource.Play();
			return sound.audioSource;
		}
		
		public AudioSource PlaySoundDelayed(string id, float delay){
			// make sure the sound exists
			if (!sounds.ContainsKey(id)){
				Debug.LogWarning ("Sound '" + id + "' is not present in SoundManager");
				return null;
			}
			
			// get a reference to the sound
			Sound sound = sounds[id];
			
			// stop sounds of the same group except if it's an fx sound (fx sounds are allowed to overlap)
			if (sound.group != "fx"){
				StopSounds (sound.group);
			}
			
			// play the sound
			sound.audioSource = GetNextAvailableAudioSource();
			sound.audioSource.clip = sound.audioClip;
			sound.audioSource.loop = false;
			sound.audioSource.volume = sound.volume * masterVolume;
			sound.audioSource.priority = sound.priority;
			
			// play
			sound.audioSource.PlayDelayed(delay);
			return sound.audioSource;
		}
		
		public AudioSource PlayLoop(string id){
			return PlayLoop(id, 0);
		}
		
		public AudioSource PlayLoopDelayed(string id, float delay){
			// Looping is switched on after the delayed play is scheduled, on the source it
			// returned.
			AudioSource source = PlaySoundDelayed(id, delay);
			if (source == null){
				return null;
			}
			source.loop = true;
			return source;
		}
		
		public AudioSource PlayLoop(string id, float fadeTime){
			var audio = PlaySound(id);
			// nothing to play
			if (audio == null){
				return null;
			}
			audio.loop = true;
			// Animates the source volume from 0 up to the volume set by PlaySound over fadeTime
			// seconds; PlayLoop(id) passes 0.
			iTween.AudioFrom(audio.gameObject, iTween.Hash("time", fadeTime, "volume", 0, "easetype", iTween.EaseType.linear));
			return audio;
		}
		
		public void StopSound(string id){
			// Throws KeyNotFoundException if id was never registered.
			Sound sound = sounds[id];
			if (sound.audioSource != null){					
				sound.audioSource.Stop();
			}
			RemoveSound(id);
		}

		public void StopSounds(string group){
			// stop sounds in the group
			IEnumerable<Sound> soundsInGroup = from s in sounds select s.Value into groupSound where groupSound.@group == @group select groupSound;
			foreach (Sound sound in soundsInGroup){
				StopSound (sound.id);
			}
		}
		
		private void RemoveSound(string id){
			// IMPORTANT set to NULL all Audiosources that were playing the AudioClip to be removed!!
			if (sounds[id].audioSource != null){
				sounds[id].audioSource.Stop();		
			}
			sounds[id].audioSource = null;
		}
		
		
		private AudioSource GetNextAvailableAudioSource(){
			// look for a new AudioSource from last used to max (circular search)							
			for (int i=lastUsedAudioSource+1; i<lastUsedAudioSource+audioSourcesCount; i++){
				int idx = i % audioSourcesCount;
				if (audioSources[idx].isPlaying == false){
					lastUsedAudioSource = idx;
					// the sound that played here last no longer owns the source
					foreach (Sound sound in sounds.Values.Where(s => s.audioSource == audioSources[idx])){
						sound.audioSource = null;
					}
					return audioSources[idx];	
				}
			}		
			// couldn't find one available create the new source to be used
			lastUsedAudioSource = audioSourcesCount;
			return CreateAudioSource();
		}
		
		//-------------------------------------
		// volume
		//------------------------------------
		private float masterVolume = 1f;
		
		public void SetMasterVolume(float value){
			masterVolume=value;
			
			// change volume of all sources that are playing
			foreach(KeyValuePair<string, Sound> kv in sounds){
				if (kv.Value.audioSource != null){
					kv.Value.audioSource.volume = kv.Value.volume*masterVolume;
				}
			}
			
		}
		
		public float GetMasterVolume(){
			return masterVolume;
		}
		
		public void SetVolume(string id, float volume){		
			// The stored volume changes at once, while a playing source fades to volume *
			// masterVolume over one second.
			sounds[id].volume = volume;
			if (sounds[id].audioSource != null){				
				// fade to new volume
				iTween.AudioTo (sounds[id].audioSource.gameObject, iTween.Hash("time", 1, "volume", volume * masterVolume, "easetype", iTween.EaseType.linear));				
			}
		}

		/// <summary>
		/// The group Volume is utilized to scale sounds which belong to a group. i.e: fx, voice
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="volume">Volume.</param>
		public void SetGroupVolume(string group, float volume){
			IEnumerable<Sound> soundsInGroup = from s in sounds select s.Value into groupSound where groupSound.@group == @group select groupSound;
			// Overwrites each sound's own volume, and only for sounds that currently hold a
			// source; idle sounds in the group keep their old volume.
			foreach (Sound sound in soundsInGroup){
				if (sound.audioSource != null){
					SetVolume(sound.id, volume);
				}
			}
		}
		
		
		//-----------------
		// Private
		//-----------------
		private Dictionary<int, AudioSource> audioSources = new Dictionary<int, AudioSource>();
		private Dictionary<int, GameObject> audioGameObjects = new Dictionary<int, GameObject>();
		private Dictionary<string, Sound> sounds = new Dictionary<string, Sound>(); 		
	}
}
