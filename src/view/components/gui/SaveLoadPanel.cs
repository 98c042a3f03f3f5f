/*
 * Finds its four named child buttons on wake and hides them all. The switch handler then shows or
 * hides the load, save and clear buttons together. Each action handler toggles the menu before
 * raising its event for listeners.
 */
using UnityEngine;

namespace view.components.gui
{
	public class SaveLoadPanel : MonoBehaviour
	{
		GameObject savebutton;
		GameObject loadbutton;
		GameObject clearbutton;
		GameObject switchbutton;

		public SaveLoadPanel () { }

		public event MainGuiMediator.GuiEvent OnSaveGame;
		public event MainGuiMediator.GuiEvent OnLoadGame;
		public event MainGuiMediator.GuiEvent OnClearGame;

		public void Awake () {
			UIEventTrigger[] buttons = GetComponentsInChildren<UIEventTrigger>();
			foreach (UIEventTrigger b in buttons) {
				if (b.name == "SaveButton") {
					savebutton = b.gameObject;
				}
				if (b.name == "LoadButton") {
					loadbutton = b.gameObject;
				}
				if (b.name == "ClearButton") {
					clearbutton = b.gameObject;
				}
				if (b.name == "SwitchButton") {
					switchbutton = b.gameObject;
				}
			}
			loadbutton.SetActive (false);
			savebutton.SetActive (false);
			clearbutton.SetActive (false);
			switchbutton.SetActive (false);
		}

		/// <summary>
		/// Each button flips from its own state. They all start hidden together in Awake, so they
		/// stay in step. The switch button itself is not changed here.
		/// </summary>
		public void OnSwitchButtonPress () {
			loadbutton.SetActive (!loadbutton.activeSelf);
			savebutton.SetActive (!savebutton.activeSelf);
			clearbutton.SetActive (!clearbutton.activeSelf);
		}

		/// <summary>
		/// The menu is toggled before the event is raised. The null check skips raising when
		/// nothing has subscribed.
		/// </summary>
		public void OnLoadButtonPress () {
			OnSwitchButtonPress();
			if(OnLoadGame != null)
				OnLoadGame();
		}

		public void OnSaveButtonPress () {
			OnSwitchButtonPress();
			if(OnSaveGame != null)
				OnSaveGame();
		}

		public void OnClearButtonPress () {
			OnSwitchButtonPress();
			if(OnClearGame != null)
				OnClearGame();
		}
	}
}
