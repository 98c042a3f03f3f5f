/*
 * Plain data holder pairing an audio clip with its id, group and priority.
 */
using UnityEngine;

namespace view.components.sound
{
	public class Sound
	{
		public Sound(string id, AudioClip audioClip, string group, int priority)
		{
			this.id = id;
			this.audioClip = audioClip;
			this.group = group;
			this. priority = priority;
			this.volume = 1;
		}

		public string id { get; set; }
		public AudioClip audioClip { get; set; }
		/// <summary>
		/// Not set by the constructor, so it stays null until assigned.
		/// </summary>
		public AudioSource audioSource { get; set; }
		public string group { get; set; }
		public int priority { get; set; }
		public float volume { get; set; }
	}
}
