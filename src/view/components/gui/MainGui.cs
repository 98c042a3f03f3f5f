/*
 * Registers itself as the static instance and as NGUI's fall-through target, so presses that no
 * widget takes arrive in OnPress and show up in IsFallThroughActive. It also starts the game from
 * the Bootstrap level and logs each loaded level.
 */
using UnityEngine;

namespace view.components.gui
{
    public class MainGui : MonoBehaviour
    {
		public static MainGui instance;

        public TextAsset debugLoadGame;
		private bool fallThroughActive = false;
        private bool lateUpdateValue = false;

		public GameObject[] nessecaryEnabledObjects;

		public event MainGuiMediator.GuiEvent OnAllKnobsFixed;

		public bool checkKnobFix = false;

		public void Awake()
		{
			MainGui.instance = this;

			foreach(GameObject go in nessecaryEnabledObjects)
			{
				go.gameObject.SetActive(true);
			}

			UICamera.fallThrough = this.gameObject;

			// if we are in the Bootstrap level, call the Main.startup()
			if (Application.loadedLevelName == "Bootstrap")
			{
				Main.startup();
			}
		}

		public void OnLevelWasLoaded(int _level)
		{
			if (Application.loadedLevelName != "EmptyScene")
			{
				ELNERENAnalytics.LogEvent("Level Loaded", Application.loadedLevelName);
			}
		}
		
		public void LateUpdate()
		{
			// A release only takes effect here, so IsFallThroughActive stays true for the rest of
			// the frame in which the press ended, while a new press counts at once.
			fallThroughActive = lateUpdateValue;

			if (checkKnobFix && FixKnobs.IsKnobsFixed())
			{
				if (OnAllKnobsFixed != null)
				{
					OnAllKnobsFixed();
				}
			}
		}

		public void OnPress(bool value)
		{
			if (value)
			{
				fallThroughActive = value;
			}

			lateUpdateValue = value;
		}

		public bool IsFallThroughActive()
		{
			return fallThroughActive;
		}

		public void OnGUI()
		{
        }
    }
}
