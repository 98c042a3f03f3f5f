/*
 * Shows text in its child label and, when clicked through its UI trigger, raises OnRelease passing
 * missionId.
 */
using UnityEngine;

namespace view.components.gui 
{
	public class SpeechBubble : MonoBehaviour
	{
		public delegate void ButtonEvent(string id);

		[HideInInspector]
		public string missionId
		{
			get ;
			set ;
		}


		/// <summary>
		/// Writes to the first UILabel found.
		/// </summary>
		public void SetText( string text )
		{
			UILabel label = this.GetComponentInChildren<UILabel>();
		
			label.text = text;
		}
		
		
		public void UIEventTriggerOnClick()
		{
			if ( OnRelease != null )
				OnRelease(missionId);
		}
		
		
		public event ButtonEvent OnRelease;
		

	}
}
