/*
 * Debug harness drawn with Unity's immediate-mode GUI. Its buttons call logIn, getProfile,
 * closeModal and logOut on the CapeLegoID instance, and its labels show Authenticated and
 * LogInName. The public methods receive messages and store or print what they get.
 * endpointConfigurationDone, set by capeOnEndpointConfigurationDone, controls whether the terms
 * and legal-link buttons are drawn, because those read the configuration's texts and URLs.
 */
using UnityEngine;

//minimal
public class TestLegoID : MonoBehaviour{

	private CapeLegoID capeLegoID;

	private bool authenticated = false;

	private string currentProfile = string.Empty;

	private bool showTerms = false;
	
	private bool endpointConfigurationDone = false;

	/// <summary>
	/// Selects which legal link the right-hand button shows and opens: 0 for support, 1 for
	/// cookies, 2 for privacy.
	/// </summary>
	private int currentButton = 0;

	void Start(){
		// Depends on CapeLegoID.Awake having already set Instance.
		capeLegoID = CapeLegoID.Instance;
	}
	
	public void LEGOIDLogInUpdate(string _json){

		print (" test script - LEGOIDLogInUpdate recieved");
		print (" json-string: " + _json);
		currentProfile = _json;
	}
	
	public void LEGOIDLogInStared(){
		print ("test script - LEGOIDLogInStared received");
	}
	
	public void capeLoggedOut(){
		print ("test script - capeLoggedOut: ");
		currentProfile = string.Empty;
	}
	
	public void capeLogoutFailed( string _error ){
		print ("test script - capeLogoutFailed: " + _error);
	}
	
	public void capeLogoutCanceled( string _status ){
		print ("test script - capeLogoutCanceled: " + _status);
	}
	
	public void LEGOIDSaveUpdate( bool _success ){
		print ("test script - LEGOIDSaveUpdate success: " + _success);
	}
	
	public void capeOnEndpointConfigurationDone(){		
		print ("Subscriber CapeOnEndPointConfigurationDone" );
		endpointConfigurationDone = true;
	}
	
	public void capeIsAuthenticatedCallback( bool _authenticated ){
		authenticated = _authenticated;
	}
	
	void Update(){

	}

	/// <summary>
	/// Unity can call this several times per frame, and GUI.Button returns true only on the call
	/// that handles the click.
	/// </summary>
	void OnGUI(){

		if (GUI.Button(new Rect(10, 35, 200, 50), "Cape logIn")) {
			capeLegoID.logIn();
		}

		if (GUI.Button(new Rect(220, 35, 200, 50), "Cape getProfile")) {
			capeLegoID.getProfile();
		}


		if (GUI.Button(new Rect(10, 95, 200, 50), "Cape closeModal")) {
			capeLegoID.closeModal();
		}

		if (GUI.Button(new Rect(220, 95, 200, 50), "Cape logOut")) {
			capeLegoID.logOut();
		}

		if (endpointConfigurationDone) {
			if (GUI.Button(new Rect(430, 95, 200, 50), capeLegoID.capeEndpointConfig.locTermsOfUse)) {
				showTerms = !showTerms;
			}
		
		
			string label = string.Empty;
			switch (currentButton) {
			case 0:
				label = capeLegoID.capeEndpointConfig.locSupport;
				break;
			case 1:
				label = capeLegoID.capeEndpointConfig.locCookiePolicy;
				break;
			case 2:
				label = capeLegoID.capeEndpointConfig.locPrivacyPolicy;
				break;
			}
		
			if (GUI.Button(new Rect(430, 35, 200, 50), label)) {
				string url = string.Empty;
				switch (currentButton) {
				case 0:
					url = capeLegoID.capeEndpointConfig.supportURL;
					break;
				case 1:
					url = capeLegoID.capeEndpointConfig.cookieURL;
					break;
				case 2:
					url = capeLegoID.capeEndpointConfig.privacyURL;
					break;
				}
				Application.OpenURL (url);
				// Moves to the next link after opening one; going from 2 to 3 wraps back to 0, so
				// one button cycles through all three links.
				currentButton++;
			
				if (currentButton == 3)
					currentButton = 0;
			
			}
		}

		if (showTerms) {
			GUI.Label (new Rect (10, 180, 600, 400), capeLegoID.capeEndpointConfig.currentTerms);
		}

		GUI.Label (new Rect (10, 150, 200, 50), "Authenticated: "+capeLegoID.Authenticated);
		GUI.Label (new Rect (10, 165, 200, 50), "LogInName: "+capeLegoID.LogInName);

		// Shown only after a LEGOIDLogInUpdate message has stored raw profile JSON, and hidden
		// again by capeLoggedOut.
		if (currentProfile != string.Empty) {
			GUI.Label (new Rect (10, 190, 300, 250), "Profile: "+currentProfile);
		}

	}
	
}
