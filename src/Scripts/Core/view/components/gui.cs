/*
 * Shows achievement notifications as a sliding panel, and handles back and exit navigation from
 * on-screen buttons or the Escape key. The achievement panel keeps a first-in, first-out queue. A
 * request either starts the slide-in at once, or waits until the current slide-out finishes or the
 * flush call is made. iTween callbacks, named by string, chain each entry through slide-in, hold
 * and slide-out, and every slide-out completion starts the next entry. The back panel raises its
 * navigation events only while the matching button is shown and the model info panel is not open,
 * with Escape presses debounced.
 */
using UnityEngine;
using model.vo;
using System.Collections.Generic;
using System;
using System.Linq;
using view.components.sound;

namespace Scripts.Core.view.components {
	public class gui {
	}

}

namespace view.components.gui {

	public class AchivementPanel : MonoBehaviour{
		
		private UILabel label;
		private UIWidget achivementHolder;
		private UIWidget icon_3in1;
		private UIWidget icon_bricks;
		private UIWidget icon_buildings;
		private UIWidget icon_vehicles;
		private UIWidget icon_creatures;
		private UIWidget icon_microbuilds;
		private List<UIWidget> icons = new List<UIWidget>();
		private List<AchivementVO> achivements = new List<AchivementVO>();
		/// <summary>
		/// Set from the start of a slide-in until the slide-out completes; while set, new
		/// achievements go to the queue instead.
		/// </summary>
		private bool isShown;

		public void Awake() {
			label = GetComponentInChildren<UILabel>();
			UIWidget[] allChildren = GetComponentsInChildren<UIWidget>();
			// First throws if no child has the given name, so each of these named widgets must
			// exist under this object.
			achivementHolder = allChildren.Where(g => g.name == "AchivementHolder").First();
			icon_3in1 = allChildren.Where(g => g.name == "3in1").First();
			icons.Add ( icon_3in1 );
			icon_bricks = allChildren.Where(g => g.name == "bricks").First();
			icons.Add ( icon_bricks );
			icon_buildings = allChildren.Where(g => g.name == "buildings").First();
			icons.Add ( icon_buildings );
			icon_vehicles = allChildren.Where(g => g.name == "vehicles").First();
			icons.Add ( icon_vehicles );
			icon_creatures = allChildren.Where(g => g.name == "creatures").First();
			icons.Add ( icon_creatures );
			icon_microbuilds = allChildren.Where(g => g.name == "microbuilds").First();
			icons.Add ( icon_microbuilds );
		}

		/// <summary>
		/// Lets a caller detect entries queued while the panel was inactive and flush them with the
		/// parameterless ShowAchivement.
		/// </summary>
		public bool HasAchivementQue() {
			return achivements.Count() > 0;
		}

		private void HideAllIcons() {
			foreach ( UIWidget icon in icons ) {
				icon.gameObject.SetActive (false);
			}
		}

		public void ShowAchivement() {
			// Reuses the slide-out completion path to clear the shown flag and start the oldest
			// queued entry, if there is one.
			OnAnimOut ();
		}

		public void ShowAchivement( AchivementVO achivement) {
			if (!isShown && gameObject.activeSelf) {
				AnimAchivementIn (achivement);
			} else {
				achivements.Add (achivement);
			}
		}

		private void AnimAchivementIn( AchivementVO achivement ) {
			// Every icon is hidden first so only the one matching this category stays visible;
			// NUM_MODEL_BUILD shows its count with no icon at all.
			HideAllIcons ();
			SoundManager.instance.PlaySound( SoundNames.FX_ACHIVEMENT_PANEL_IN );
			isShown = true;
			switch ( achivement.category ) {
			case AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED:
				icon_bricks.gameObject.SetActive(true);
				label.text = achivement.count.ToString();
				break;
			case AchivementEnum.ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD:
				icon_3in1.gameObject.SetActive(true);
				label.text = "3";
				break;
			case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD:
				label.text = achivement.count.ToString();
				break;
			case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD:
				switch (achivement.modelCategory) {
				case global::ModelEnum.CATEGORY.BUILDING:
					icon_buildings.gameObject.SetActive(true);
					break;
				case global::ModelEnum.CATEGORY.VEHICLE:
					icon_vehicles.gameObject.SetActive(true);
					break;
				case global::ModelEnum.CATEGORY.CREATURE:
					icon_creatures.gameObject.SetActive(true);
					break;
				case global::ModelEnum.CATEGORY.MICROBUILD:
					icon_microbuilds.gameObject.SetActive(true);
					break;
				}
				label.text = achivement.count.ToString();
				break;
			}
			// Slides to local x 0 after a 0.2 s delay over 1 s; iTween then calls OnAnimIn by
			// name, so renaming that method breaks the chain.
			iTween.MoveTo( achivementHolder.gameObject, iTween.Hash( "x", 0, "islocal", true, "delay", 0.2f, "time", 1, "oncompletetarget", gameObject, "oncomplete", "OnAnimIn") );
		}

		private void OnAnimIn() {
			SoundManager.instance.PlaySound( SoundNames.FX_ACHIVEMENT_PANEL_ON_IN );
			// Holds for 2 s, then slides back to local x 280 over 1 s, playing the out sound as it
			// starts; together with the slide-in this gives about 4.2 s per achievement.
			iTween.MoveTo( achivementHolder.gameObject, iTween.Hash( "x", 280, "islocal", true, "delay", 2, "time", 1, "onstarttarget", SoundManager.instance.gameObject, "onstart", "PlaySound", "onstartparams", SoundNames.FX_ACHIVEMENT_PANEL_OUT, "oncompletetarget", gameObject, "oncomplete", "OnAnimOut") );
		}

		private void OnAnimOut() {
			// Cleared before dequeuing because AnimAchivementIn sets it again when another entry
			// is pending.
			isShown = false;
			if (achivements.Count > 0) {
				// Index 0 is the oldest entry, so queued achievements are shown in arrival order.
				AnimAchivementIn ( achivements[0] );
				achivements.RemoveAt(0);
			}
		}

	}

	public class AchivementPanel3D : MonoBehaviour{

		public void Awake() {
		}

	}



	public class BackPanel : MonoBehaviour{
		
		private UIWidget backButton;
		private UIWidget exitButton;

		public GameObject modelInfoPanel;

		private bool backActive = false;
		private bool exitActive = false;

		/// <summary>
		/// Time.fixedTime of the last accepted Escape press, used for the 0.5 s debounce.
		/// </summary>
		private float keyTime;

		public event MainGuiMediator.GuiEvent OnNavigateBack;
		public event MainGuiMediator.GuiEvent OnNavigateExit;

		public void Awake() {
			UIWidget[] allChildren = GetComponentsInChildren<UIWidget>();
			backButton = allChildren.Where(g => g.name == "Back").First();
			exitButton = allChildren.Where(g => g.name == "Exit").First();
		}

		public void Update() {
			if (Input.GetKeyUp (KeyCode.Escape))
			{
				// Example: presses at 1.0 s and 1.3 s fire once, and a press at 1.6 s fires again.
				// Back takes precedence over exit when both are active.
				if (Time.fixedTime > keyTime + 0.5f)
				{
					keyTime = Time.fixedTime;
					if (backActive)
					{	OnBackButtonPress();	}
					else if (exitActive)
					{	OnExitButtonPress();	}
				}
			}
		}

		private bool backAllowed()
		{
			// With no model info panel assigned, navigation is never blocked.
			if (modelInfoPanel == null)
			{
				return true;
			}
			else 
			{
				return !modelInfoPanel.activeInHierarchy;
			}
		}

		public void ShowButtons(bool back, bool exit) {
			backButton.gameObject.SetActive( back );
			exitButton.gameObject.SetActive( exit );
			// These flags mirror button visibility so Escape only acts on a button the player can
			// see.
			backActive = back;
			exitActive = exit;
		}

		public void OnBackButtonPress() {
			if (OnNavigateBack != null && backAllowed())
            {
                OnNavigateBack();
            }
		}

		public void OnExitButtonPress() {
			// Exit uses the same check as back, so an open model info panel blocks both.
			if (OnNavigateExit != null && backAllowed())
            {
                OnNavigateExit();
            }
		}
	}



	public class Backdrop : MonoBehaviour {

		public void Awake() {
		}

		public void OnEnable() {
		}

		public void UIEventTriggerOnRelease() {
		}

		public void UIEventTriggerOnPress() {
		}
	}

}
