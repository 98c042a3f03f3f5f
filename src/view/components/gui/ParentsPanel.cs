/*
 * Runs a parents' menu overlay on the front page. It finds its buttons by name, fills their labels
 * from the endpoint configuration once CapeLegoID.Instance reports it is done, and blocks the app
 * with a warning when that configuration says killApp or versionOld. Off the web player, the
 * switch button shows a lock that must be pressed within two seconds and then held for two
 * seconds; Update times both and, on success, shows the link and New Game buttons. The terms view
 * and the New Game confirmation reuse the same background, warning box and OK/Cancel buttons, and
 * OnClose returns from either. Most show or hide steps also raise OnEnableFrontPagePanel, with
 * false while the overlay is up and true when it goes away.
 */
using UnityEngine;
using System.Collections;

namespace view.components.gui {
	public class ParentsPanel : MonoBehaviour {
		[SerializeField]
		private GameObject background;
		[SerializeField]
		private GameObject termswindow;
		/// <summary>
		/// Background sprite placement and size for the button menu; OnClose restores these after
		/// the terms view. Sizes are cast to int, so a width of 512.7 becomes 512.
		/// </summary>
		[SerializeField]
		private Vector3 posDefaultmode;
		[SerializeField]
		private Vector2 sizeDefaultMode;
		/// <summary>
		/// Larger background placement used while the terms window is open, applied by
		/// OnTermsButtonPress.
		/// </summary>
		[SerializeField]
		private Vector3 posTermsMode;
		[SerializeField]
		private Vector2 sizeTermsMode;
		[SerializeField]
		private GameObject backdrop;
		[SerializeField]
		private GameObject buttonCloseWindow;
				
		/// <summary>
		/// Found by name in Awake; its text is set to the current terms once configuration is done.
		/// </summary>
		private GameObject termslabel;
		
		/// <summary>
		/// Filled in Awake by matching child UIEventTrigger names; all except newGamebuttonWeb are
		/// used without a null check, so those children must exist.
		/// </summary>
		private GameObject cookiebutton;
		private GameObject privacybutton;
		private GameObject termsbutton;
		private GameObject supportbutton;
		private GameObject newGamebutton;
		private GameObject newGamebuttonWeb;
		private GameObject cancelbutton;
		private GameObject okbutton;
		private GameObject switchbutton;
		private GameObject parentslock;
		private GameObject warningbox;
		private GameObject tabletbuttonclose;
		
		/// <summary>
		/// Debug save and load buttons, hidden in Awake; nothing in this class turns them back on.
		/// </summary>
		private GameObject debugsaveweb;
		private GameObject debugloadweb;

		private bool endpointConfigurationDone;
		/// <summary>
		/// Set once by waitLocalizeButtons from the endpoint result; while either is true the
		/// switch button does nothing and OnClose quits the application.
		/// </summary>
		private bool killApp = false;
		private bool versionOld = false;

		/// <summary>
		/// newGameState marks that the warning box is asking for New Game confirmation; newGameOk
		/// carries a confirmed new game into OnClose so the switch button stays hidden.
		/// </summary>
		private bool newGameState = false;
		private bool newGameOk = false;
		
		/// <summary>
		/// Seconds the lock must be held before the menu opens.
		/// </summary>
		private const float PARENTALLOCK_TIME = 2f;
		private float parentalLockTime = 0f;
		
		/// <summary>
		/// Seconds the shown lock waits for a press before hiding itself again.
		/// </summary>
		private const float PARENTALLOCK_ON_TIME = 2f;
		private float lockOnTime = 0f;

		/// <summary>
		/// lockOn means the lock is shown and Update is timing it; parentsLockHolding means it is
		/// pressed; parentsUnlocked records a successful hold until OnClose clears it.
		/// </summary>
		private bool lockOn = false;
		private bool parentsLockHolding = false;
		private bool parentsUnlocked = false;

		#region Events

		/// <summary>
		/// OnNewGame fires only from OnOKButtonPress after a New Game confirmation;
		/// OnEnableFrontPagePanel receives true when the front page may take input again and false
		/// while this overlay covers it.
		/// </summary>
		public event MainGuiMediator.GuiEvent OnNewGame;
		public event MainGuiMediator.GuiEventBool OnEnableFrontPagePanel;
		#endregion

		
		/// <summary>
		/// Keeps the panel only in the Bootstrap, Frontpage and EmptyScene scenes; in any other
		/// scene it stops pending coroutines, such as the localization wait, and deactivates
		/// itself.
		/// </summary>
		public void OnLevelWasLoaded(int _level) {
			if (CapeEndpointSettings.DEBUG_LOG) Debug.Log ("ParentsPanel level loaded: " + Application.loadedLevelName);
			if(Application.loadedLevelName != "Bootstrap" && Application.loadedLevelName != "Frontpage" && Application.loadedLevelName != "EmptyScene") {
				StopAllCoroutines();
				gameObject.SetActive(false);
			}
			else {
				gameObject.SetActive(true);
			}
		}

		// Use this for initialization
		public void Awake() {
			
			// Passing true includes inactive children, so buttons hidden in the scene are still
			// found; if two triggers share a name, the last one found wins.
			UIEventTrigger[] gg = GetComponentsInChildren<UIEventTrigger>(true);

			foreach (UIEventTrigger g in gg) {
				if (g.name == "CookieButton") {
					cookiebutton = g.gameObject;
				}
				if (g.name == "PrivacyButton") {
					privacybutton = g.gameObject;
				}
				if (g.name == "TermsButton") {
					termsbutton = g.gameObject;
				}
				if (g.name == "SupportButton") {
					supportbutton = g.gameObject;
				}
				if (g.name == "NewGameButtonWeb") {
					newGamebuttonWeb = g.gameObject;
				}
				if (g.name == "NewGameButton") {
					newGamebutton = g.gameObject;
				}
				if (g.name == "CancelButton") {
					cancelbutton = g.gameObject;
				}
				if (g.name == "OKButton") {
					okbutton = g.gameObject;
				}
				if (g.name == "SwitchButton") {
					switchbutton = g.gameObject;
				}
				if (g.name == "ParentsLock") {
					parentslock = g.gameObject;
				}
				if (g.name == "WarningBox") {
					warningbox = g.gameObject;
				}
				if(g.name == "TabletButtonClose"){
					tabletbuttonclose = g.gameObject;
				}
				if(g.name == "SaveLego") {
					debugsaveweb = g.gameObject;
				}
				if(g.name == "LoadLego") {
					debugloadweb = g.gameObject;
				}
			}
			
			// Everything starts hidden; showButtons, the switch handler and the configuration
			// result decide what appears later.
			debugsaveweb.SetActive(false);
			debugloadweb.SetActive(false);
			
			cookiebutton.SetActive(false);
			privacybutton.SetActive(false);
			termsbutton.SetActive(false);
			supportbutton.SetActive(false);
			newGamebutton.SetActive(false);
			if(newGamebuttonWeb != null) {
				newGamebuttonWeb.SetActive(false);
			}
			cancelbutton.SetActive(false);
			parentslock.SetActive(false);
			warningbox.SetActive(false);
			backdrop.SetActive(false);
			tabletbuttonclose.SetActive(false);
			
			// Without the true argument only active labels are returned, so this scan runs before
			// termswindow and background are deactivated below.
			UILabel[] ll = GetComponentsInChildren<UILabel>();
			
			foreach (UILabel l in ll) {
				if (l.name == "TermsText") {
					termslabel = l.gameObject;
				}
			}

			termswindow.SetActive(false);
			background.SetActive(false);

			// Started by name, so the string must match the coroutine's method name.
			StartCoroutine("waitLocalizeButtons");
			
		}
			
		IEnumerator waitLocalizeButtons() {
			
			// Yields one frame at a time until the singleton exists and its endpoint configuration
			// is finished, since every text below comes from that configuration.
			while (CapeLegoID.Instance == null) {
				yield return null;
			}
			
			while (!CapeLegoID.Instance.capeEndpointConfigurationDone()) {
				yield return null;
			}
			
			if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Parents menu localized buttons ready");
			// endPointConfigResult holds a single value, so at most one of killApp and versionOld
			// becomes true.
			if (CapeLegoID.Instance.capeEndpointConfig.endPointConfigResult == CapeEndpointConfiguration.eEndPointConfigResult.killApp) {
				killApp = true;
				if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Endpointconfig says KillApp");
			}
			if (CapeLegoID.Instance.capeEndpointConfig.endPointConfigResult == CapeEndpointConfiguration.eEndPointConfigResult.versionOld) {
				versionOld = true;
				if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Endpointconfig says VersionOld");
			}
			
			Transform child;
			UILabel label;
			
			// Blocking mode: the warning box shows the kill or minimum-version text with no OK,
			// Cancel or close button, and the front page is disabled. The button labels below are
			// localized in every case.
			if (killApp == true){
				
				if (OnEnableFrontPagePanel != null) {
					OnEnableFrontPagePanel.Invoke(false);
				}
				
				child = warningbox.transform.FindChild("Label");
				label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.killText;
				
				child = okbutton.transform.FindChild("Label");
				label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.locOk;

				okbutton.SetActive(false);
				cancelbutton.SetActive(false);
				background.SetActive(true);
				warningbox.SetActive(true);
				backdrop.SetActive(true);
				buttonCloseWindow.SetActive(false);
				
			}else if (versionOld == true){

				if (OnEnableFrontPagePanel != null) {
					OnEnableFrontPagePanel.Invoke(false);
				}

				child = warningbox.transform.FindChild("Label");
				label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.minimumVersionText;

				child = okbutton.transform.FindChild("Label");
				label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.locOk;
									
				okbutton.SetActive(false);
				cancelbutton.SetActive(false);
				background.SetActive(true);
				warningbox.SetActive(true);
				backdrop.SetActive(true);
				buttonCloseWindow.SetActive(false);
				
			}
			
			// Each button's text lives on a child named Label.
			child = cookiebutton.transform.FindChild("Label");
			label = child.GetComponent("UILabel") as UILabel;
			label.text = CapeLegoID.Instance.capeEndpointConfig.locCookiePolicy;

			child = privacybutton.transform.FindChild("Label");
			label = child.GetComponent("UILabel") as UILabel;
			label.text = CapeLegoID.Instance.capeEndpointConfig.locPrivacyPolicy;

			child = supportbutton.transform.FindChild("Label");
			label = child.GetComponent("UILabel") as UILabel;
			label.text = CapeLegoID.Instance.capeEndpointConfig.locSupport;

			child = termsbutton.transform.FindChild("Label");
			label = child.GetComponent("UILabel") as UILabel;
			label.text = CapeLegoID.Instance.capeEndpointConfig.locTermsOfUse;

			child = newGamebutton.transform.FindChild("Label");
			label = child.GetComponent("UILabel") as UILabel;
			label.text = CapeLegoID.Instance.capeEndpointConfig.locParentsNewGame;
			
			// The web New Game button is optional, so it is checked before use here as in Awake.
			if(newGamebuttonWeb != null) {
				child = newGamebuttonWeb.transform.FindChild("Label");
				label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.locParentsNewGame;
			}

			child = parentslock.transform.FindChild("Label");
			label = child.GetComponent("UILabel") as UILabel;
			label.text = CapeLegoID.Instance.capeEndpointConfig.locParentsUnlock;

			label = termslabel.GetComponent("UILabel") as UILabel;
			label.text = CapeLegoID.Instance.capeEndpointConfig.currentTerms;
			
		} // end waitLocalizeButtons



		// Update is called once per frame
		public void Update () {
			// Sent every frame while blocked, so the front page is switched off again on each
			// frame.
			if (killApp || versionOld) {
				if (OnEnableFrontPagePanel != null) {
					OnEnableFrontPagePanel.Invoke(false);
				}
			}

			// check if its parents time!
			if (lockOn) {

				// Example: lock shown at 10.0 and pressed at 11.0 opens the menu on the first
				// frame at or after 13.0. With no press, the other branch hides the lock at 12.0.
				// A press at 11.9 still counts, because once holding, the timeout is no longer
				// checked.
				if (parentsLockHolding) {

					if (Time.time - parentalLockTime >= PARENTALLOCK_TIME) {
						
						lockOn = false;		// stop the time checking
						parentsLockHolding = false; // stop holding
						parentsUnlocked = true;
						parentslock.SetActive(false);
						STFAnalytics.LogEvent("ParentalMenu", "Open");
						showButtons(true);
					}

				} else {

					if (Time.time - lockOnTime >= PARENTALLOCK_ON_TIME) {

						lockOn = false;	// stop the time checking

						// turns out they didn't want to continue
						background.SetActive(false);	// don't need it's lights on
						backdrop.SetActive(false);
						parentslock.SetActive(false);	// take off the lock
						switchbutton.SetActive(true);	// turn on the switch button again
						
						if (OnEnableFrontPagePanel != null) {
							OnEnableFrontPagePanel.Invoke(true);
						}

					}
					
				}
			}
		}
		
		private void showButtons(bool _show) {
			// On the web player only the web New Game button toggles; other platforms toggle the
			// four link buttons and New Game. The front page is set to the opposite of _show.
			if (Application.isWebPlayer) {
				if(newGamebuttonWeb != null) {
					newGamebuttonWeb.SetActive(_show);
				}
			}
			else {
				cookiebutton.SetActive(_show);
				privacybutton.SetActive (_show);
				termsbutton.SetActive(_show);
				supportbutton.SetActive(_show);
				newGamebutton.SetActive(_show);
			}

			if (OnEnableFrontPagePanel != null) {
				OnEnableFrontPagePanel.Invoke(!_show);
			}
		}

		#region Public Methods
		// Switch button pressed
		public void OnSwitchButtonRelease() {

			// Ignored while blocked by killApp or versionOld.
			if (killApp || versionOld) {
				
			} else {
				// The web path opens the menu at once and leaves the lock timers and
				// parentsUnlocked untouched.
				if (Application.isWebPlayer) {
					// If on the web, open without the lock
					if(newGamebuttonWeb != null) {
						newGamebuttonWeb.SetActive(true);
					}

					background.SetActive(true);	// need it's lights on to show the choices
					backdrop.SetActive(true);

					if (OnEnableFrontPagePanel != null) {
						OnEnableFrontPagePanel.Invoke(false);
					}
				}
				else {
					// If on hardware, enforce the parental lock
					lockOnTime = Time.time;		// record this for the unlocking
					lockOn = true;
					
					switchbutton.SetActive(false);	// turn off the non-parents
					parentslock.SetActive(true);	// turn on the parents lock
					background.SetActive(true);	// need it's lights on
					backdrop.SetActive(true);
					
					if (OnEnableFrontPagePanel != null) {
						OnEnableFrontPagePanel.Invoke(false);
					}
				}
			}
		}
	

		/// <summary>
		/// Takes effect only while lockOn is true, since Update checks the hold only then; the
		/// press must last until Update opens the menu, because OnParentsLockRelease cancels the
		/// hold.
		/// </summary>
		public void OnParentsLockPress() {

			parentalLockTime = Time.time;
			parentsLockHolding = true;
		}

		/// <summary>
		/// Releasing always hides the lock and background. The front page comes back unless the
		/// hold has already unlocked the menu. For example, lock shown at 5.0 and pressed at 6.5:
		/// release at 7.5 re-enables it and the menu stays locked.
		/// </summary>
		public void OnParentsLockRelease() {
			lockOn = false;
			parentsLockHolding = false;
			
			parentslock.SetActive(false);
			background.SetActive(false);
			switchbutton.SetActive(true);	// turn on the switch butten again
			backdrop.SetActive(false);
			
			if (!parentsUnlocked) {
				
				if (OnEnableFrontPagePanel != null) {
					OnEnableFrontPagePanel.Invoke(true);
				}
			}
			
		}


		// Menu button presses here ===================================
		public void OnCookieButtonPress() {
			// Link buttons do nothing until the configuration is done, since the URLs come from
			// it.
			if (CapeLegoID.Instance.capeEndpointConfig.endpointConfigurationDone) {
				if(CapeEndpointSettings.DEBUG_LOG) 
					Debug.Log("Opening URL: " + CapeLegoID.Instance.capeEndpointConfig.cookieURL);
				STFAnalytics.LogEvent("ParentalMenu", "Cookie");
				Application.OpenURL(CapeLegoID.Instance.capeEndpointConfig.cookieURL);
			}
		}

		public void OnPrivacyButtonPress() {
			if (CapeLegoID.Instance.capeEndpointConfig.endpointConfigurationDone) {
				if(CapeEndpointSettings.DEBUG_LOG) 
					Debug.Log("Opening URL: " + CapeLegoID.Instance.capeEndpointConfig.privacyURL);
				STFAnalytics.LogEvent("ParentalMenu", "Privacy");
				Application.OpenURL(CapeLegoID.Instance.capeEndpointConfig.privacyURL);
			}
		}

		public void OnSupportButtonPress() {
			if (CapeLegoID.Instance.capeEndpointConfig.endpointConfigurationDone) {
				STFAnalytics.LogEvent("ParentalMenu", "Support");
				Application.OpenURL(CapeLegoID.Instance.capeEndpointConfig.supportURL);
			}
		}

		public void OnTermsButtonPress() {
			if (CapeLegoID.Instance.capeEndpointConfig.endpointConfigurationDone) {
				STFAnalytics.LogEvent("ParentalMenu", "Terms");
				// The terms view replaces the button menu and the OK button; OnClose, seeing
				// termswindow active, switches back.
				showButtons(false);

				if (OnEnableFrontPagePanel != null) {
					OnEnableFrontPagePanel.Invoke(false);
				}

				okbutton.SetActive(false);

				termswindow.SetActive(true);
				
				Transform child = termswindow.transform.FindChild("ScrollView");
				UIScrollView scrollView = child.GetComponent("UIScrollView") as UIScrollView;
				// Resets the scroll view's drag amount to zero on both axes each time the terms
				// open.
				scrollView.SetDragAmount(0f,0f, true);


				// Background grows to the terms layout; OnClose restores posDefaultmode and
				// sizeDefaultMode.
				UISprite bg = background.GetComponent<UISprite>();
				bg.transform.localPosition = posTermsMode;
				bg.width = (int)sizeTermsMode.x;
				bg.height = (int)sizeTermsMode.y;
				
			}

		}
		
		public void OnNewGameButtonPress() {

			if ( CapeEndpointSettings.DEBUG_LOG ) Debug.Log("New Game pressed!");
			if (CapeLegoID.Instance.capeEndpointConfig.endpointConfigurationDone) {
				STFAnalytics.LogEvent("ParentalMenu", "NewGame");
				// Tells OnOKButtonPress that OK now means confirming a new game.
				newGameState = true;
				showButtons(false);

				if (OnEnableFrontPagePanel != null) {
					OnEnableFrontPagePanel.Invoke(false);
				}

				// The warning box and OK/Cancel buttons are reused with confirmation wording.
				Transform child = warningbox.transform.FindChild("Label");
				UILabel label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.locParentsConfirmation;

				child = okbutton.transform.FindChild("Label");
				label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.locParentsYes;

				child = cancelbutton.transform.FindChild("Label");
				label = child.GetComponent("UILabel") as UILabel;
				label.text = CapeLegoID.Instance.capeEndpointConfig.locParentsNo;

				cancelbutton.SetActive(true);
				okbutton.SetActive(true);
				background.SetActive(true);
				warningbox.SetActive(true);

			}
		}
		
		public void OnOKButtonPress() {
			// Without a pending confirmation, OK only closes.
			if (newGameState) {
				if ( CapeEndpointSettings.DEBUG_LOG ) Debug.Log("New Game OK!");
				if (OnNewGame != null) {
					OnNewGame.Invoke();
				}
				newGameState = false;
				// Read by OnClose to keep the switch button hidden.
				newGameOk = true;
			}
			
			this.OnClose();		
		}
		
		public void OnCancelButtonPress() {
			this.OnClose();
		}

		public void OnClose() {
			// With the terms window open, closing returns to the button menu instead of leaving
			// the overlay; when blocked it quits instead.
			if (termswindow.activeSelf) {
				if(killApp || versionOld){
					Application.Quit();
				}else{
					termswindow.SetActive(false);
					
					UISprite bg = background.GetComponent<UISprite>();
					bg.transform.localPosition = posDefaultmode;
					bg.width = (int)sizeDefaultMode.x;
					bg.height = (int)sizeDefaultMode.y;
					
					showButtons(true);
				}
				
			} else {
				// Application.Quit returns normally, so the cleanup below still runs in this
				// frame.
				if(killApp || versionOld){
					Application.Quit();
				}else if (newGameState) {
					okbutton.SetActive(false);
					cancelbutton.SetActive(false);
				}
				
				if (OnEnableFrontPagePanel != null) {
					OnEnableFrontPagePanel.Invoke(true);
				}
				
				showButtons(false);				
				background.SetActive(false);
				warningbox.SetActive(false);
				// Clearing parentsUnlocked means the next opening off the web player needs the
				// lock again.
				parentsUnlocked = false;
				parentsLockHolding = false;
				backdrop.SetActive(false);
				// After a confirmed new game the switch button stays off; otherwise it returns.
				if (newGameOk) {
					newGameOk = false;
					switchbutton.SetActive(false);
				} else {
					switchbutton.SetActive(true);
				}
				
				// Covers a close that happens while the lock timer is still running.
				if (lockOn) {		// if holding, take the lock off
					parentslock.SetActive(false);
					lockOn = false;
				}
				STFAnalytics.LogEvent("ParentalMenu", "Close");
				
			}
		}

		/// <summary>
		/// These three handle a separate close button for a modal owned by CapeLegoID; pressing it
		/// hides the button and asks the singleton to close the modal.
		/// </summary>
		public void enableLegoIDTabletButtonClose() {
			tabletbuttonclose.SetActive(true);
		}
		public void disableLegoIDTabletButtonClose() {
			tabletbuttonclose.SetActive(false);
		}
		public void OnLegoIDTabletButtonClosePress() {
			if ( CapeEndpointSettings.DEBUG_LOG ) Debug.Log("TabletButtonClose Press!");
			tabletbuttonclose.SetActive(false);
			CapeLegoID.Instance.closeModal();
		}

		public void enableParentsButton(bool enable)
		{
			// for App only
			switchbutton.SetActive(enable);
		}

		/// <summary>
		/// Debug handlers forward to the singleton's save and load and log an analytics event;
		/// their buttons are hidden in Awake.
		/// </summary>
		public void OnDebugSavePress() {
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log ("Debug save");
			STFAnalytics.LogEvent("DebugSave", "Press");
			CapeLegoID.Instance.save("<data>TestSave</data>");
		}

		public void OnDebugLoadPress() {
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log ("Debug load");
			STFAnalytics.LogEvent("DebugLoad", "Press");
			CapeLegoID.Instance.load();
		}

		#endregion
		
	}
}
