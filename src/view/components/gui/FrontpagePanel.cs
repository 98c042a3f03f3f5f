/*
 * Runs the front-page menu. Awake finds the continue, quit, login and quit-confirm widgets by name
 * among the child UIWidgets, then hides the quit dialog and the version label. When the tablet
 * login setting is on, OnEnable disables the buttons and starts a coroutine that waits for the
 * login service before turning them back on, showing the login button only if that service reports
 * ready. Button handlers and login callbacks all go through enableButtons, which also raises
 * OnEnableParentsButton so a listener can mirror the enabled state. Continue and quit-confirm
 * presses are passed on to listeners through OnLoadGame and OnQuitGame.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

//  Frontpage panel
namespace view.components.gui
{
public class FrontpagePanel : MonoBehaviour {
	private GameObject continueButton;
	private GameObject quitButton;
	private GameObject legoIDButton;
	private GameObject quitConfirmCancelButton;
	private GameObject quitConfirmButton;
	private GameObject quitConfirmBg;

	[SerializeField] private UIButton btnVersionLabel;
	[SerializeField] private GameObject versionLabel;

	public event MainGuiMediator.GuiEvent OnLoadGame;
	public event MainGuiMediator.GuiEvent OnQuitGame;
	public event MainGuiMediator.GuiEventBool OnEnableParentsButton;
	/// <summary>
	/// Time.fixedTime of the last Escape toggle; Update ignores Escape until 0.5 seconds have
	/// passed since then, so a held key does not flip the dialog on every frame.
	/// </summary>
	private float keyTime;
	/// <summary>
	/// Decides whether enableButtons(true) may turn the login button back on; only
	/// enableLegoIDButton sets it, and it is cleared when the wait times out or there is no
	/// network.
	/// </summary>
	private bool showLegoIDButton = false;

	public void Awake() {
		// Matching is by exact GameObject name; the panel needs a child for each name, because the
		// later SetActive and GetComponent calls use these fields directly.
		UIWidget[] buttons = this.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget w in buttons) {
			if (w.name == "Continue") {
				this.continueButton = w.gameObject;
			}
			if (w.name == "LegoLogIn") {
				this.legoIDButton = w.gameObject;
			}
			if (w.name == "Quit") {
				this.quitButton = w.gameObject;
			}
			if (w.name == "ButtonClose") {
				this.quitConfirmCancelButton = w.gameObject;
			}
			if (w.name == "ButtonConfirm") {
				this.quitConfirmButton = w.gameObject;
			}
		}

		keyTime = Time.fixedTime;

		Transform quitDialog = this.transform.FindChild("QuitConfirm");
		Transform bg = quitDialog.FindChild("BgMain");
		this.quitConfirmBg = bg.gameObject;
		// Hiding the dialog also calls enableButtons(true), so this step must run after the loop
		// has filled the button fields.
		this.showQuitConfirm(false);
		this.versionLabel.gameObject.SetActive(false);
	}
	
	public void OnVersionNumberShow() {
		this.versionLabel.gameObject.SetActive(!this.versionLabel.gameObject.activeSelf);
	}

	
	public void Start() {
		ELNERENAnalytics.StartSession("YOUR_ANALYTICS_APP_ID");
	}

	private void OnEnable() {
		
		
		if (CapeEndpointSettings.LEGOID_ENABLED_TABLET) {
			this.enableButtons(false);
			if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Disabling frontpanel buttons");
			StartCoroutine(WaitLegoID());
		}	
	}

	public void Update() {
		// Needs both the quit button active in the hierarchy and the 0.5 second gap since the last
		// toggle; each accepted press switches the dialog between shown and hidden.
		if (Input.GetKey(KeyCode.Escape) && this.quitButton.activeInHierarchy && (this.keyTime + 0.5f < Time.fixedTime)) {
			this.keyTime = Time.fixedTime;
			if (!this.quitConfirmBg.activeSelf) {
				this.showQuitConfirm(true);
			} else {
				this.showQuitConfirm(false);
			}
		}
	}

	private IEnumerator WaitLegoID() {
		// Counts polls; with at most 10 polls of 0.5 seconds, the wait ends after about 5 seconds
		// even if the check never finishes.
		int sanity = 0;
		
		if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Waiting for legoID and login-check. Application.internetReachability " + Application.internetReachability);			

		if (Application.internetReachability != NetworkReachability.NotReachable) {
			while (CapeLegoID.Instance && CapeLegoID.Instance.isCheckingForLegoIDReadyAndLoginCheck && (sanity < 10)) {
				yield return new WaitForSeconds(0.5f);
				if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("legoid sanity");			
				sanity++;
			}
			if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Done waiting for legoID and login-check, enabling frontpanel buttons");		
			
			// Reached either when the check finished or when sanity hit 10; only a ready service
			// shows the login button, otherwise just the other buttons come back.
			if (CapeLegoID.Instance && CapeLegoID.Instance.legoIDReady()) {
				this.enableLegoIDButton();						
			} else {
				if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Frontpagepanel: Didn't enable legoID - Timed out");		
				this.showLegoIDButton = false;
				this.enableButtons(true);	
			}
		} else {
			this.showLegoIDButton = false;
			this.enableButtons(true);
		}
	}	
	
	private void enableLegoIDButton() {
		// On the web player the login button stays hidden, but the buttons are still re-enabled
		// below.
		if (!Application.isWebPlayer) {
			if (CapeLegoID.Instance.legoIDReady() || Application.isEditor) {
				this.showLegoIDButton = true;
				if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("LogInName: " + CapeLegoID.Instance.LogInName);
				if (CapeLegoID.Instance.Authenticated) {
					this.setLoginText(CapeEndpointConfiguration.Instance.locLogOut);
					this.setLoginName(CapeLegoID.Instance.LogInName);
				} else {
					this.setLoginText(CapeEndpointConfiguration.Instance.locLogIn);
					this.setLoginName(string.Empty);
				}
			}
		}
		this.enableButtons(true);
	}

	public void enableButtons(bool _enable) {
		
		UIEventTrigger script = continueButton.GetComponent<UIEventTrigger>();
		script.enabled = _enable;
		
		this.quitButton.SetActive(_enable);
		// Disabling always hides the login button and its two labels; enabling restores them only
		// when showLegoIDButton is set.
		if (this.showLegoIDButton || !_enable) {
			this.legoIDButton.SetActive(_enable);
			this.legoIDButton.transform.FindChild("Label").gameObject.SetActive(_enable);
			this.legoIDButton.transform.FindChild("LabelName").gameObject.SetActive(_enable);
		}
		
		if (this.OnEnableParentsButton != null) this.OnEnableParentsButton(_enable);
	}
	
	private void showQuitConfirm(bool _show) {
		this.enableButtons(!_show);
		if (this.OnEnableParentsButton != null) this.OnEnableParentsButton(!_show);
		this.quitConfirmBg.SetActive(_show);
		this.quitConfirmButton.SetActive(_show);
		this.quitConfirmCancelButton.SetActive(_show);
	}

	public void OnLegoLogInButtonRelease() {
		if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("OnLegoLogInButtonRelease");
		// In the editor the readiness check is skipped and the authenticated branch is taken, so a
		// press there always logs out.
		if ((Application.internetReachability != NetworkReachability.NotReachable && 
			CapeLegoID.Instance.legoIDReady()) || Application.isEditor) {
			if (CapeLegoID.Instance.Authenticated || Application.isEditor) {
				CapeLegoID.Instance.logOut();
				// Both branches leave the buttons disabled until LoggedIn, LoggedOut or
				// CancelLogIn turns them back on.
				this.enableButtons(false);						
			} else {
				this.enableButtons(false);			
				CapeLegoID.Instance.logIn();
			}			
		} else {
			if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("LegoID NOT ready!");
		}
	}

	public void OnContinueButton() {
		// Disabling the continue trigger first stops a second press from raising OnLoadGame again.
		this.enableButtons(false);
		if (this.OnLoadGame != null) this.OnLoadGame();	
	}
	
	public void OnQuitButton() {
		if (Application.isWebPlayer) {
			return;
		}

		if (quitButton.activeInHierarchy) {
			this.showQuitConfirm(true);
		}
	}
	
	public void OnQuitConfirmButton() {
		print("QuitConfirm!");
		if (this.OnQuitGame != null) this.OnQuitGame();	
	}
	
	public void OnClose() {
		print("QuitConfirmClose!");
		this.showQuitConfirm(false);
	}

	private void setLoginText(string _text) {
		Transform transf = this.legoIDButton.transform.FindChild("Label");
		UILabel lab = transf.GetComponent("UILabel") as UILabel;
		lab.text = _text;		
	}

	private void setLoginName(string _text) {
		Transform transf = this.legoIDButton.transform.FindChild("LabelName");
		UILabel lab = transf.GetComponent("UILabel") as UILabel;
		lab.text = _text;		
	}

	/// <summary>
	/// LoggedIn shows the account name and the log-out text; LoggedOut clears the name and shows
	/// the log-in text. Both, like CancelLogIn, re-enable the buttons that the login handler
	/// disabled.
	/// </summary>
	public void LoggedIn() {
		this.setLoginName(CapeLegoID.Instance.LogInName);
		this.setLoginText(CapeEndpointConfiguration.Instance.locLogOut);
		this.enableButtons(true);
	}

	public void LoggedOut() {
		this.setLoginName(string.Empty);
		this.setLoginText(CapeEndpointConfiguration.Instance.locLogIn);
		this.enableButtons(true);
	}
	
	public void CancelLogIn() {
		this.enableButtons(true);
	}
};
}
