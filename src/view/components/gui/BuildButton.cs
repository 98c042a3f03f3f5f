using UnityEngine;

namespace view.components.gui
{
	/// <summary>
	/// Button of the panels and bubbles. The UIEventTrigger on the same object calls the
	/// UIEventTrigger* methods, and the button reports them with its id: a press, a click (release
	/// over the button) as OnRelease, and a release elsewhere as OnReleaseOutside.
	/// </summary>
	public class BuildButton : MonoBehaviour
	{
		public delegate void ButtonEvent(string id);

		public string id;

		public event ButtonEvent OnPress;
		public event ButtonEvent OnRelease;
		public event ButtonEvent OnReleaseOutside;

		private bool released;

		public void UIEventTriggerOnPress()
		{
			released = false;
			if (OnPress != null)
			{
				OnPress(id);
			}
		}

		/// <summary>
		/// NGUI sends the release before the click, in the same frame; a release that no click
		/// follows by LateUpdate ended outside the button.
		/// </summary>
		public void UIEventTriggerOnRelease()
		{
			released = true;
		}

		public void UIEventTriggerOnClick()
		{
			released = false;
			if (OnRelease != null)
			{
				OnRelease(id);
			}
		}

		private void LateUpdate()
		{
			if (released)
			{
				released = false;
				if (OnReleaseOutside != null)
				{
					OnReleaseOutside(id);
				}
			}
		}
	}
}
