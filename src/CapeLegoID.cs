/*
 * Connects the game to the LEGO ID SDK facade. It waits for the endpoint configuration, registers
 * its own game object as the SDK's callback target, and then takes login, profile, logout and
 * cloud get/post results through the overridden Implementation methods. Login state is kept in
 * logInInformation and currentProfileRaw, which the Authenticated and LogInName properties read.
 * save and load first run a login check if needed and then hand off to the endpoint configuration;
 * a load's result comes back through loadCallback. Results reach the game's UI by SendMessage to
 * the configuration's externalLoadInterface object, using names such as onLoggedIn, onLoggedOut,
 * onLogInCanceled and onExternalLoadDone.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Overrides the callback handler's Implementation methods; the static Instance property exposes
/// the most recently awakened copy.
/// </summary>
public class CapeLegoID : LEGOIDCallbackHandler {

	/// <summary>
	/// When left empty in the inspector, Awake fills this with CapeEndpointSettings.EXPERIENCE; a
	/// value that is already set is kept.
	/// </summary>
	public string thisGameID = string.Empty;
	/// <summary>
	/// When left empty, Awake fills this with VersionNumber.version.
	/// </summary>
	public string thisGameVersion = string.Empty;

	private const string ENDPOINT_CONFIG_KEY = "configEndpoint";

	public GameObject parentsPanel;
	public UILabel debugLabel;

	/// <summary>
	/// Holds the last raw JSON from a login update or current-user answer. Authenticated and
	/// LogInName run a plain substring test for their key names on this text before they read the
	/// parsed object.
	/// </summary>
	private string currentProfileRaw = string.Empty;

	[NonSerialized]
	public CapeEndpointConfiguration capeEndpointConfig = null;

	/// <summary>
	/// Becomes true when the SDK reports endpoint setup complete. Until then logIn, logOut and
	/// getProfile do nothing.
	/// </summary>
	private bool legoIDisReady = false;

	/// <summary>
	/// The parsed profile. It is null before any profile arrives and again after a successful
	/// logout, and both properties then report not logged in.
	/// </summary>
	private JsonObject logInInformation = null;

	/// <summary>
	/// True while waitCheckLogin waits for a current-user answer, and the current-user callbacks
	/// clear it so the wait ends early. While it is true, a successful login update does not send
	/// onLoggedIn, so a silent profile check does not look like a fresh login.
	/// </summary>
	private bool startGettingProfile = false;
	[NonSerialized]
	public bool gettingProfile = false;
	
	private bool gettingAuthenticatedCallback = false;

	/// <summary>
	/// Set by logIn, and cleared when a login or registration is canceled or fails. While it is
	/// true, checkRunningLogin skips its profile poll.
	/// </summary>
	private bool externalInterfaceExpectingLoginCallback = false;

	/// <summary>
	/// True from logIn until a login update, a failure, closeModal or a return of app focus.
	/// loginTimeOut closes the modal only while this is still true.
	/// </summary>
	private bool showingLogin = false;

	[NonSerialized]
	public bool isLoadingData = false;
	[NonSerialized]
	public string latestLoadedData = string.Empty;

	[NonSerialized]
	public bool domainChecked = false;
	
	[NonSerialized]
	private bool legoIDSetupEndpointComplete = false;
	[NonSerialized]
	public bool isCheckingForLegoIDReadyAndLoginCheck = true;
	
	private static CapeLegoID instance = null;
	
	/// <summary>
	/// Null until this component's Awake runs.
	/// </summary>
	public static CapeLegoID Instance
	{
		get 
		{
			return instance;
		}
	}

	/// <summary>
	/// Matches the signature of Unity's log callback, and appends each message plus a newline to
	/// debugLabel when that label is set.
	/// </summary>
	private void Logger(string logString, string stackTrace, LogType type){
		if(debugLabel != null){
			debugLabel.text += logString + "\n";
		}
	}

	/// <summary>
	/// Publishing the instance in Awake lets other components read Instance in their Start, because
	/// Unity runs Awake first for objects loaded together.
	/// </summary>
	void Awake(){
		instance = this;

		if(thisGameID == string.Empty){
			thisGameID = CapeEndpointSettings.EXPERIENCE;
		}

		if(thisGameVersion == string.Empty){
			thisGameVersion = VersionNumber.version;
			Debug.Log("Setting gameversion to: "+thisGameVersion);
		}

	}

	// Use this for initialization
	void Start () {
		// Keeps the whole game object across scene loads, so SDK callbacks and running coroutines
		// still have their receiver.
		DontDestroyOnLoad(this);
		// The endpoint wait always runs; the readiness wait runs only on tablet builds, so on
		// other builds legoIDisReady stays false and logIn, logOut and getProfile do nothing.
		// The readiness wait starts first: it sets domainChecked, which the config load reads.
		if(CapeEndpointSettings.LEGOID_ENABLED_TABLET){
			StartCoroutine(waitForLegoIDReady());
		}
		StartCoroutine(waitForEndpointSetup());
	}

	public override void Init () {
	}

	/// <summary>
	/// Returning to the app while the login view is still flagged open counts as the user leaving
	/// it, so the UI is sent onLogInCanceled. The (bool) cast uses Unity's object test, which is
	/// false for a null or destroyed object.
	/// </summary>
	void OnApplicationFocus(bool focusStatus) {
		if(focusStatus && showingLogin && (bool)capeEndpointConfig.externalLoadInterface){
			showingLogin = false;
			externalInterfaceExpectingLoginCallback = false;
			capeEndpointConfig.externalLoadInterface.SendMessage("onLogInCanceled");
		}
    }

	/// <summary>
	/// Starts the configuration setup and polls each frame until it is done. Only then does it
	/// register callbacks and, on tablet builds, send the experience and URL. initCallbacks has to
	/// run first so that the setup answer has a receiver.
	/// </summary>
	private IEnumerator waitForEndpointSetup(){
		capeEndpointConfig = CapeEndpointConfiguration.Instance;
		capeEndpointConfig.setup();
		
		while(!CapeEndpointConfiguration.Instance.endpointConfigurationDone){
			yield return null;
		}
		Debug.Log("waitForEndpointSetup ok");
		
		initCallbacks();

		if(CapeEndpointSettings.LEGOID_ENABLED_TABLET){
			Debug.Log ("SettingExperienceAndEndpoint");
			SetExperienceAndEndpoint();
		}
	}
	
	/// <summary>
	/// Polls up to 10 times, every 0.5 s, for the setup flag. Example: the setup callback arrives
	/// at 1.2 s and sets legoIDisReady directly, so the loop exits after the wait ending at 1.5 s
	/// with finite at 3, and "Check done" is logged.
	/// </summary>
	IEnumerator waitForLegoIDReady(){
		isCheckingForLegoIDReadyAndLoginCheck = true;

		//hack added to avoid slowness
		domainChecked = true;

		if(domainChecked) {
			int finite = 0;
			while( ! legoIDisReady && finite < 10) {
				//hack added to avoid slowness
				legoIDisReady = legoIDSetupEndpointComplete;
				yield return new WaitForSeconds( 0.5f );
				finite++;
			}
			if(finite == 10) {
				Debug.Log("WaitLegoIDReady Time's up: legoIDisReady: "+legoIDisReady);
			}
			else{
				Debug.Log("WaitLegoIDReady Check done: legoIDisReady: "+legoIDisReady);
			}
		}

		// Runs the startup login check only when readiness arrived; otherwise it ends the checking
		// phase at once.
		if(domainChecked && legoIDisReady) {
			StartCoroutine(waitCheckLogin());
		}else{
			isCheckingForLegoIDReadyAndLoginCheck = false;
		}
	}
	
	/// <summary>
	/// Waits 1 s, then requests the current user only if a login update was ever received (the
	/// playedbefore key) or the game runs in the web player. It then waits up to 10 × 0.5 s for a
	/// current-user callback and finishes either way, so callers must check Authenticated again.
	/// </summary>
	IEnumerator waitCheckLogin(){
		Debug.Log("Get login info, in case allready logged in");
		startGettingProfile = true;
		
		yield return new WaitForSeconds(1f);
		Debug.Log ("Waited 1 sec. for legoidfacade... just in case...");
		if(PlayerPrefs.HasKey("playedbefore") || Application.isWebPlayer){
			Debug.Log ("Getting profile - The game has been played before");
			getProfile();
		}else{
			Debug.Log ("NOT getting profile - The game has NOT been played before");
			startGettingProfile = false;
		}
		//Wait for callback    
		int sanity = 0;
		while(startGettingProfile && sanity < 10){        
			yield return new WaitForSeconds(.5f);
			sanity++;
		}
		// Cleared after a timeout as well, so later login updates send onLoggedIn again.
		startGettingProfile = false;
		
		Debug.Log("Profile received, user authenticated?: "+Authenticated);
		Debug.Log("UserName: "+LogInName);
		
		isCheckingForLegoIDReadyAndLoginCheck = false;
	}
	
	/// <summary>
	/// Every 4 s until Authenticated becomes true, it requests the profile again and waits each
	/// frame while gettingProfile is true.
	/// </summary>
	IEnumerator checkRunningLogin(){
		while(!Authenticated){
			yield return new WaitForSeconds(4f);
			Debug.Log ("check if Authenticated in another tab...");
			//User might be logging in, make sure that doesn't happen
			if(!externalInterfaceExpectingLoginCallback) {
				getProfile();
					while(gettingProfile){
						yield return null;
						Debug.Log("Getting profile");
					}
			}
		}
		Debug.Log ("checkRunning Login got Authenticated!");
	}
	
	public void javaScriptReady(string _param){
		Debug.Log ("javaScriptReady: " + _param);
	}

	//Public access methods
	public bool legoIDReady(){
		return legoIDisReady && domainChecked;
	}
	
	/// <summary>
	/// Null until waitForEndpointSetup runs from Start.
	/// </summary>
	public bool capeEndpointConfigurationDone(){
		if(capeEndpointConfig == null){
			return false;
		}
		return capeEndpointConfig.endpointConfigurationDone;
	}
	
	public void logIn(){
		logIn(false);
	}

	/// <summary>
	/// The expectation flag is recorded even when the plugin is not ready. The timeout is started
	/// by its string name because only a coroutine started that way can be stopped with
	/// StopCoroutine("loginTimeOut"), as closeModal and the failure handlers do.
	/// </summary>
	public void logIn(bool _externalInterfaceExpectingLoginCallback){
		externalInterfaceExpectingLoginCallback = _externalInterfaceExpectingLoginCallback;
		Debug.Log ("logIn, isReady: " + legoIDisReady + ", showingLogin: " + showingLogin);
		Debug.Log ("externalInterfaceExpe....: " + externalInterfaceExpectingLoginCallback);
		if(legoIDisReady){
			StartCoroutine("loginTimeOut");
			showingLogin = true;
			if (parentsPanel != null) parentsPanel.SendMessage("enableLegoIDTabletButtonClose");
			LEGOSDKFacade.Instance.LogIn();
		}else{
			Debug.Log("CapeLegoID LogIn called, when plugin is not ready!");
		}
	}
	
	/// <summary>
	/// After 15 s, if the login view is still flagged open, it closes the view through closeModal,
	/// and that sends onLogInCanceled to the UI.
	/// </summary>
	public IEnumerator loginTimeOut() {
		yield return new WaitForSeconds(15);
		if(showingLogin) {
			closeModal();
		}
	}
	
	public void logOut(){
		if(legoIDisReady){
			LEGOSDKFacade.Instance.LogOutUser();
		}
	}
	
	public void getProfile() {
		if(legoIDisReady && LEGOSDKFacade.Instance != null){
			LEGOSDKFacade.Instance.GetCurrentUser();
		}
	}

	/// <summary>
	/// Calls the facade directly, without getProfile's readiness and null checks.
	/// </summary>
	public void getCurrentUser(){
		LEGOSDKFacade.Instance.GetCurrentUser();
	}

	public void isAuthenticated(){

	}
	
	/// <summary>
	/// Stops the pending timeout and tells the UI the login was canceled when an interface object
	/// exists; showingLogin is cleared in both cases.
	/// </summary>
	public void closeModal() {
		Debug.Log("closeModal");
		StopCoroutine("loginTimeOut");

		if((bool)capeEndpointConfig.externalLoadInterface){
			showingLogin = false;
			externalInterfaceExpectingLoginCallback = false;
			capeEndpointConfig.externalLoadInterface.SendMessage("onLogInCanceled");
		}

		showingLogin = false;
	}


	/// <summary>
	/// Runs as a coroutine so the caller returns at once, while any login check and the save happen
	/// over later frames.
	/// </summary>
	public void save(string _data){
		StartCoroutine(saveWaitLogin(_data));
	}
	
	/// <summary>
	/// Yielding the nested IEnumerator makes Unity run waitCheckLogin to its end before continuing.
	/// Data reaches capeEndpointConfig.save only if Authenticated is still true after the second
	/// check; post results come back through the post update callbacks to saveCallback.
	/// </summary>
	IEnumerator saveWaitLogin(string _data){
		if(!Authenticated){
			yield return waitCheckLogin();
		}
		Debug.Log ("Back from waitCheckLogin");
		if(Authenticated) {
			//when game is running, user could have logged out on apple, so we check for authentication one more time.

			isAuthenticated();
			//Wait for callback    
			while(gettingAuthenticatedCallback){
				yield return null;
			}
			
			if(Authenticated){
				capeEndpointConfig.save(_data);
			}else{
				Debug.Log("User logged out in another tab/browser");
			}
		}else{
			Debug.Log("No user logged ind");
		}
	}

	public void load(){	
		StartCoroutine(loadWaitLogin());
	}
	
	/// <summary>
	/// isLoadingData stays true until loadCallback runs, on the get request's update, failure or
	/// cancel; a failed or canceled load passes empty data.
	/// </summary>
	IEnumerator loadWaitLogin(){
		// Same pattern as saveWaitLogin: if not yet authenticated, the full login check runs
		// first.
		if(!Authenticated){
			yield return waitCheckLogin();
		}
		if(Authenticated){
			Debug.Log("Loading - User authenticated, userName: "+LogInName);
			isLoadingData = true;
			capeEndpointConfig.load();
		}else{
			Debug.Log("No user logged ind");
			isLoadingData = false;
		}
	}
	
	public void saveCallback(bool _success){
		//called when we save stuff - success or not.
		Debug.Log("LegoID saveCallback: Success: "+_success);
	}
	
	/// <summary>
	/// The data is stored before isLoadingData is cleared, so code polling that flag reads the new
	/// latestLoadedData. After that, onExternalLoadDone is sent to the UI if its interface object
	/// exists.
	/// </summary>
	public void loadCallback(string _data){
		//Called when we have loaded data, or it failed,
		Debug.Log("LegoID loadCallback: Data: "+_data);
		latestLoadedData = _data;
		isLoadingData = false;
		Debug.Log ("capeEndPointConfig: "+capeEndpointConfig);
		Debug.Log ("externalLoadInterface: "+capeEndpointConfig.externalLoadInterface);
		if((bool)capeEndpointConfig.externalLoadInterface){
			capeEndpointConfig.externalLoadInterface.SendMessage("onExternalLoadDone");
		}
	}

	/// <summary>
	/// Returns Data.UserName from the parsed profile. It is empty when no profile is held or when
	/// the raw text lacks "UserName".
	/// </summary>
	public string LogInName {
		get{
			if(logInInformation != null){
				if(currentProfileRaw.Contains("UserName")){
					return ((JsonValue)logInInformation["Data"]["UserName"]).GetRaw();
				}else{
					return string.Empty;
				}
			}else{
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Example: a profile whose Data.Authenticated is true returns true; with no profile, or raw
	/// text without "Authenticated", it returns false without reading the parsed object.
	/// </summary>
	public bool Authenticated {
		get{
			if(logInInformation != null){
				if(currentProfileRaw.Contains("Authenticated")){
							bool val;
							((JsonValue)logInInformation["Data"]["Authenticated"] ).GetAsBool(out val);
							return val;
				}else{
					return false;
				}
			}else{
				return false;
			}
		}
	}
	
	/// <summary>
	/// Tells the SDK to deliver its results to this game object's name, using the inherited
	/// methodName.
	/// </summary>
	private void initCallbacks(){
		LEGOSDKFacade.Instance.SetUpCallbackParameters( this.gameObject.name, methodName);
	}

	/// <summary>
	/// Sends the experience and the configured legoIDConfigServiceURL to the SDK; the answer
	/// arrives through the SetupEndpoint callbacks.
	/// </summary>
	public void SetExperienceAndEndpoint() {
		Debug.Log("CapeLegoID endpoint as defined in config.xml, local or remote: "+capeEndpointConfig.legoIDConfigServiceURL+ " And with experience: "+CapeEndpointSettings.EXPERIENCE);
		
		LEGOSDKFacade.Instance.SetUpConfigurationURLAndExperience(CapeEndpointSettings.EXPERIENCE, capeEndpointConfig.legoIDConfigServiceURL);
	}
	
	/// <summary>
	/// The raw and parsed JSON are stored before Success is read, so Authenticated reflects this
	/// answer. On success, onLoggedIn is sent only outside the startup profile check; on failure
	/// the update is routed through LEGOIDLoginFailed.
	/// </summary>
	public override void LEGOIDLogInUpdateImplementation ( string json ){
		showingLogin = false;
		// Written for every login update, successful or not, so later startups fetch the profile
		// in waitCheckLogin.
		PlayerPrefs.SetInt("playedbefore", 1);
		
		currentProfileRaw = json;
		
		logInInformation = JSonParser.Parse(json);
		Debug.Log("LogInUpdate: " + json + ", startGettingProfile: " + startGettingProfile);
		bool success;
		((JsonValue)logInInformation["Success"]).GetAsBool(out success);
		if(success){
			if((bool)capeEndpointConfig.externalLoadInterface && ! startGettingProfile){
				capeEndpointConfig.externalLoadInterface.SendMessage("onLoggedIn");
			}
		}else{
			LEGOIDLoginFailed("LogIndUpdate failed");
		}
	}

	/// <summary>
	/// Disables the panel's close button, stops the login timeout and tells the UI the login was
	/// canceled.
	/// </summary>
	public override void LEGOIDLoginFailedImplementation( string error ){
		/**
		 * No failure in our case, just means that the user closed the modal
		 * @param String, status returned by API
		 * 
		 * */
		Debug.Log("Log In Failed: " + error);
		if (parentsPanel != null) { 
			parentsPanel.SendMessage("disableLegoIDTabletButtonClose");
		}
		StopCoroutine("loginTimeOut");

		if((bool)capeEndpointConfig.externalLoadInterface){
			showingLogin = false;
			externalInterfaceExpectingLoginCallback = false;
			capeEndpointConfig.externalLoadInterface.SendMessage("onLogInCanceled");
			
		}
		
		showingLogin = false;
		
	}
	
	/// <summary>
	/// Only the parents panel is told; the login flags and timeout are left as they are.
	/// </summary>
	public override void LEGOIDLogInDismissedImplementation(){
		/**
		 * @return NULL
		 * */
		if(parentsPanel!=null){
			parentsPanel.SendMessage("disableLegoIDTabletButtonClose");
		}

	}

	public override void LEGOIDRegisterCompleteImplementation(){
		/**
		 * @return NULL
		 * */
		Debug.Log ("Signup complete");
	}

	/// <summary>
	/// Handled the same way as a login failure, with the message logged last.
	/// </summary>
	public override void LEGOIDRegisterFailedImplementation( string message ){
		/**
		 * No failure in our case, just means that the user closed the modal
		 * @param String, status returned by API
		 * 
		 * */
		if (parentsPanel != null) { 
			parentsPanel.SendMessage("disableLegoIDTabletButtonClose");
		}
		StopCoroutine("loginTimeOut");
		if((bool)capeEndpointConfig.externalLoadInterface){
			showingLogin = false;
			externalInterfaceExpectingLoginCallback = false;
			capeEndpointConfig.externalLoadInterface.SendMessage("onLogInCanceled");
			
		}
		
		showingLogin = false;
		Debug.Log ("RegisterFailed with message: "+message);
	}

	public override void LEGOIDRegisterDismissedImplementation(){
		/**
		 * @return NULL
		 * */
		Debug.Log("Register dismissed");
	}
	
	public override void LEGOIDSetupEndpointCompleteImplementation(){
		// Also sets readiness, so an answer after waitForLegoIDReady's polls still enables login.
		legoIDisReady = legoIDSetupEndpointComplete = true;
		Debug.Log("LEGOIDSetupEndpointCompleteImplementation");
	}
	
	/// <summary>
	/// Only the setup flag is cleared; readiness already stored in legoIDisReady stays.
	/// </summary>
	public override void LEGOIDSetupEndpointFailedImplementation(string error){
		legoIDSetupEndpointComplete = false;
		Debug.Log("LEGOIDSetupEndpointFailedImplementation");
	}
	
	public override void LEGOIDSetupEndpointCanceledImplementation(string status){
		legoIDSetupEndpointComplete = false;
		Debug.Log("LEGOIDSetupEndpointCanceledImplementation");
	}
	
	/// <summary>
	/// The profile is dropped only when the parsed Success is true, which makes Authenticated false
	/// and LogInName empty; after that, onLoggedOut goes to the UI.
	/// </summary>
	public override void LEGOIDLoggedOutImplementation(string json){
		/**
		 * @param json is a json string containing a success field( we use the SDK to check the success value, as it will always return true)
		 * */
		Debug.Log ("logged out: " + json);
		JsonObject logOutInformation = JSonParser.Parse(json);
		
		bool val;
		
		((JsonValue)logOutInformation["Success"]).GetAsBool(out val);
		if(val){
			
				logInInformation = null;
				currentProfileRaw = string.Empty;
			
				if((bool)capeEndpointConfig.externalLoadInterface){
				capeEndpointConfig.externalLoadInterface.SendMessage("onLoggedOut");
			}

		}
	}

	public override void LEGOIDLogOutFailedImplementation( string error ){
		/**
		 * @param String, status returned by API
		 * */
		Debug.Log ("Log out failed with error: " + error);
	}
	
	public override void LEGOIDLogOutCanceledImplementation( string status ){
		/**
		 * @param String, status returned by API
		 * */
		Debug.Log("Log out canceled with status: " + status);
	}

	/// <summary>
	/// Replaces the stored profile with this answer, then clears startGettingProfile so
	/// waitCheckLogin's wait ends early.
	/// </summary>
	public override void LEGOIDCurrentUserImplementation (string currentUser){
		Debug.Log ("Current user information: " + currentUser);
		currentProfileRaw = currentUser;
		logInInformation = JSonParser.Parse(currentUser);
		
		startGettingProfile = false;
	}

	/// <summary>
	/// A failed or canceled request also ends that wait, and the previous profile is kept.
	/// </summary>
	public override void LEGOIDCurrentUserFailedImplementation ( string error ){
		startGettingProfile = false;
		Debug.Log ("Current user information request failed with error: " + error);
	}
	
	public override void LEGOIDCurrentUserCanceledImplementation ( string status ){
		startGettingProfile = false;
		Debug.Log ("Current user information request canceled with status: " + status);
	}
	
	//Cloud
	public override void LEGOIDGetRequestUpdateImplementation(string _data){
		string data = _data;
		Debug.Log ("LEGOIDGetRequest received, with data: "+data);
		if(_data!=null && _data.Length > 0){
			data = capeEndpointConfig.extractAndValidateData(data);
		}
		loadCallback(data);
	}
	
	public override void LEGOIDGetRequestFailedImplementation( string error ){
		Debug.Log ("Get request failed with error: " + error);
		loadCallback(string.Empty);
	}
	
	public override void LEGOIDGetProgressUpdateImplementation( string progress ){
		Debug.Log ("Get Progress Update :" + progress);
	}
	
	public override void LEGOIDGetRequestCanceledImplementation( string status ){
		Debug.Log ("Get request canceled with status: " + status);
		loadCallback(string.Empty);
	}
	
	/// <summary>
	/// Reports success without looking at the returned bytes.
	/// </summary>
	public override void LEGOIDPostRequestUpdateImplementation( Byte[] data ){
		Debug.Log ("LEGOIDPostRequestUpdate received");
		saveCallback(true);
		
	}
	
	/// <summary>
	/// Post failure and cancel only log, so saveCallback is not called for them.
	/// </summary>
	public override void LEGOIDPostRequestFailedImplementation( string error ){
		Debug.Log ("Post request failed with error: " + error);
	}
	
	public override void LEGOIDPostProgressUpdateImplementation(string progress){
		Debug.Log ("Post Progress Update :" + progress);
	}
	
	public override void LEGOIDPostRequestCanceledImplementation( string status ){
		Debug.Log ("Post request canceled with status: " + status);
	}

	public override void LEGOIDPostFileRequestUpdateImplementation( Byte[] data ){
		Debug.Log ("LEGOIDPostFileRequestUpdate,received, with: "+data);
		
	}
	
	public override void LEGOIDPostFileRequestFailedImplementation( string error ){
		Debug.Log ("Post files request failed with error: " + error);
	}
	
	public override void LEGOIDPostFileProgressUpdateImplementation( string progress ){
		Debug.Log ("Post File Progress Update :" + progress);
	}
	
	public override void LEGOIDPostFileRequestCanceledImplementation( string status ){
		Debug.Log ("Post files request canceled with status: " + status);
	}
	
	public override void LEGOIDGenericPostRequestUpdateImplementation(Byte[] data) {
		Debug.Log ("LEGOIDGenericPostRequestUpdate received");
		// Here success depends on the response: an empty byte array reports false.
		saveCallback( data.Length > 0 ? true : false );
				
	}	
	
	public override void LEGOIDGenericPostProgressUpdateImplementation(string progress) {
		Debug.Log ("LEGOIDGenericPostProgressUpdate " + progress);
	}	
	
	public override void LEGOIDGenericPostRequestFailedImplementation(string data){
		Debug.Log ("LEGOIDGenericPostRequestFailed with: "+data);
	}
	
	public override void LEGOIDGenericPostRequestCanceledImplementation(string data){
		Debug.Log ("LEGOIDGenericPostRequestCancelled with: "+data);
	}
	
	/// <summary>
	/// From here to the end, each handler only logs its name or argument; none of them changes
	/// state or notifies the UI.
	/// </summary>
	public override void LEGOIDGenericViewLoadStartedImplementation() {
		Debug.Log ("LEGOIDGenericViewLoadStartedImplementation");
	}	
	
	public override void LEGOIDGenericViewLoadCompleteImplementation() {
		Debug.Log ("LEGOIDGenericViewLoadCompleteImplementation");
	}
	
	public override void LEGOIDGenericViewErrorImplementation(string message) {
		Debug.Log("LEGOIDGenericViewErrorImplementation: "+message);
	}
	
	public override void LEGOIDGenericViewClosedImplementation() {
		Debug.Log("LEGOIDGenericViewClosedImplementation");
	}
	
	public override void LEGOIDGetTextsUpdateImplementation(string keyValueJson){
		Debug.Log("LEGOIDGetTextsUpdateImplementation");
	}
	
	public override void LEGOIDGetTextsFailedImplementation(string errorMessage){
		Debug.Log("LEGOIDGetTextsFailedImplementation: "+errorMessage);
	}
	
	public override void LEGOIDSessionIDUpdateImplementation(string ssid){
		Debug.Log("LEGOIDSessionIDUpdateImplementation: "+ssid);
	}
	
	public override void LEGOIDNoSessionIDImplementation(){
		Debug.Log("LEGOIDNoSessionIDImplementation");
	}

	public override void LEGOIDCookiesUpdateImplementation(string cookies){
		Debug.Log("LEGOIDCookiesUpdateImplementation");
	}
	
	public override void LEGOIDNoCookiesImplementation(){
		Debug.Log("LEGOIDNoCookiesImplementation");
	}

	public override void LEGOIDCancelAllRequestsImplementation( string status ){
		Debug.Log("All calls canceled with status: " + status);
	}
	
	public override void LEGOSDKLegalPrivacyPolicyFailedImplementation() {
		Debug.Log("LEGOSDKLegalPrivacyPolicyFailedImplementation");
	}
	
	public override void LEGOSDKLegalPrivacyPolicyDismissedImplementation() {
		Debug.Log("LEGOSDKLegalPrivacyPolicyDismissedImplementation");
	}
	
	public override void LEGOSDKLegalCookiePolicyFailedImplementation() {
		Debug.Log("LEGOSDKLegalCookiePolicyFailedImplementation");
	}
	
	public override void LEGOSDKLegalCookiePolicyDismissedImplementation() {
		Debug.Log("LEGOSDKLegalCookiePolicyDismissedImplementation");
	}
	
	public override void LEGOSDKLegalTermsOfUseFailedImplementation() {
		Debug.Log("LEGOSDKLegalTermsOfUseFailedImplementation");
	}
	
	public override void LEGOSDKLegalTermsOfUseDismissedImplementation() {
		Debug.Log("LEGOSDKLegalTermsOfUseDismissedImplementation");
	}
	
	public override void LEGOSDKLegalParentalGateCompletedImplementation(string completed) {
		Debug.Log("LEGOSDKLegalParentalGateCompletedImplementation: "+completed);
	}
	
	public override void LEGOSDKLegalParentalGateFailedImplementation() {
		Debug.Log("LEGOSDKLegalParentalGateFailedImplementation");
	}
}
