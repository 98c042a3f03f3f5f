/*
 * Receives messages that arrive by name through SendMessage, such as onLoggedIn and
 * onLogInCanceled from CapeLegoID, and raises each one again as a C# event for subscribers such as
 * the main GUI mediator. The object is kept across scene loads. Endpoint-settings readiness is the
 * one notification that waits for a subscriber instead of being raised at once.
 */
namespace view.components.gui
{
	using UnityEngine;
	using System.Collections;

	public class ExternalLoadInterface : MonoBehaviour {

		public event MainGuiMediator.GuiEvent OnExternalLoadDone;
		public event MainGuiMediator.GuiEvent OnLoggedIn;
		public event MainGuiMediator.GuiEvent OnLoggedOut;
		public event MainGuiMediator.GuiEvent OnLogInCanceled;
		public event MainGuiMediator.GuiEvent OnEndpointSettingsReady;
		public event MainGuiMediator.GuiEvent OnEnableFrontpageButtons;

		// Use this for initialization
		public void Start () {
			DontDestroyOnLoad(this);
		}

		/// <summary>
		/// SendMessage finds these methods by their exact names, so renaming one silently breaks
		/// its sender.
		/// </summary>
		public void onExternalLoadDone(){
			if(CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log	 ("onExternalLoadDone in ExternalLoadInterface");
			}
			OnExternalLoadDone();
		}

		public void onLoggedIn(){
			if(CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log	 ("onLoggedIn in ExternalLoadInterface");
			}
			OnLoggedIn();
		}

		public void onLogInCanceled(){
			if(CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log	 ("onLogInCanceled in ExternalLoadInterface");
			}
			OnLogInCanceled();
		}

		public void onLoggedOut(){
			if(CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log ("onLoggedOut in ExternalLoadInterface");
			}
			OnLoggedOut();
		}

		public void onEndpointSettingsReady(){
			if(CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log ("onEndpointSettingsReady in ExternalLoadInterface);");
			}
			StartCoroutine("waitForMainGuiMediatorReady");
		}

		/// <summary>
		/// Polls every 0.1 s until a handler subscribes, so readiness that arrives before the
		/// mediator attaches is still delivered.
		/// </summary>
		private IEnumerator waitForMainGuiMediatorReady() {
			
			while( OnEndpointSettingsReady == null ) {
				yield return new WaitForSeconds ( 0.1f );
			}
			
			OnEndpointSettingsReady();
			if(CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log ("OnEndPointsettingsReady called in MainGuiMediator");
			}
		}

		public void onEnableFrontpageButtons(){
			if(CapeEndpointSettings.DEBUG_LOG) {
			Debug.Log ("onEnableFrontPageButtons in ExternalLoadInterface);");
			}
			OnEnableFrontpageButtons();
			

		}
	}
}
