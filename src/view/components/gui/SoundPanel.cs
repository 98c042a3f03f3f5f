/*
 * Ties the child sound button's release to a mute toggle. The toggle sets the SoundManager master
 * volume to 0 or 1 and swaps which of the On and Off widgets is shown. Sound starts unmuted, with
 * On visible.
 */
using System.Linq;
using UnityEngine;
using view.components.sound;

namespace view.components.gui
{
	public class SoundPanel : MonoBehaviour
	{
		private BuildButton soundButton;
		private bool muted;
		private UIWidget soundOn, soundOff;

		public SoundPanel () { }

		public void Awake()
		{
			BuildButton[] buttons = GetComponentsInChildren<BuildButton>();
			// First() throws if no child is named SoundButton, so that child must exist, as must
			// the On and Off widgets.
			soundButton = buttons.Where(g => g.name == "SoundButton").First();
			soundButton.OnRelease += HandleOnSound;

			UIWidget[] widgets = GetComponentsInChildren<UIWidget> ();
			soundOn = widgets.Where (g => g.name == "On").First ();
			soundOff = widgets.Where (g => g.name == "Off").First ();
			soundOff.gameObject.SetActive (false);
		}

		/// <summary>
		/// The id argument is not used, and each press just inverts the mute state.
		/// </summary>
		private void HandleOnSound(string id)
		{
			muted = !muted;
			SoundManager.instance.SetMasterVolume (muted ? 0 : 1);

			soundOn.gameObject.SetActive (!muted);
			soundOff.gameObject.SetActive (muted);
		}
	}
}
