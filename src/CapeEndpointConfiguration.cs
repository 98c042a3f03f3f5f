/*
 * Loads the app's runtime configuration and exposes it as public fields. setup() starts a
 * coroutine chain: checkOnline probes the config endpoint and follows a LOCATION redirect header,
 * then loadConfigFile reads the configuration XML from the network, from a copy saved under
 * persistentDataPath, or from a bundled resource, and fills in URLs, dialogue text and the
 * kill-switch and minimum-version results. It then loads the bundled locale and terms XML, picks
 * locale strings by language, notifies externalLoadInterface and sets endpointConfigurationDone.
 * save() and load() send or fetch game state at the configured state URL; uploads carry a salted
 * SHA-512 hash that extractAndValidateData checks on the way back.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;
using System;
using System.Text;

public class CapeEndpointConfiguration : MonoBehaviour
{
	/// <summary>
	/// Outcome of loading the configuration; only loadConfigFile changes it, and only to killApp or
	/// versionOld, so it otherwise keeps its initial offline value.
	/// </summary>
	public enum eEndPointConfigResult { online, offline, versionOld, killApp };

	/// <summary>
	/// Assigned in setup(); loadConfigFile reads its domainChecked flag and thisGameVersion, so
	/// setup() must run before any configuration load.
	/// </summary>
	CapeLegoID capeLegoID;
    
	//Passing the information configured in the config-file forward to the application/other scripts
	[System.NonSerialized]
	public string configurationEndpointURL = string.Empty; //the url to be used for retrieving specific information
	/// <summary>
	/// The loc strings hold defaults until loadConfigFile finds a locale entry whose type matches
	/// languageString; if none matches, these initial values stay in use.
	/// </summary>
	[System.NonSerialized]
	public string locCookiePolicy = "Cookie Policy";
	[System.NonSerialized]
	public string locPrivacyPolicy = "Privacy Policy";
	[System.NonSerialized]
	public string locTermsOfUse = "Terms Of Use";
	[System.NonSerialized]
	public string locSupport = "Support";
	[System.NonSerialized]
	public string locParentsUnlock = "Press And Hold For 2 Seconds";
	//newGame, confirm, yes, no
	[System.NonSerialized]
	public string locParentsNewGame = "locParentsNewGame";
	[System.NonSerialized]
	public string locParentsConfirmation = "locParentsConfirmation";
	[System.NonSerialized]
	public string locParentsYes = "locParentsYes";
	[System.NonSerialized]
	public string locParentsNo = "locParentsNo";

	[System.NonSerialized]
	public string locLogIn = "locLogIn";
	[System.NonSerialized]
	public string locLogOut = "locLogOut";

	/// <summary>
	/// locOk, locWarning, killText and minimumVersionText come from appdialogue/customvalues in the
	/// configuration and become null if their element is absent.
	/// </summary>
	[System.NonSerialized]
	public string locOk = string.Empty;
	[System.NonSerialized]
	public string locWarning = string.Empty;

	[System.NonSerialized]
	public string cookieURL = string.Empty;
	[System.NonSerialized]
	public string privacyURL = string.Empty;
	[System.NonSerialized]
	public string supportURL = string.Empty;
	[System.NonSerialized]
	public string legoIDConfigServiceURL = string.Empty;
	[System.NonSerialized]
	public string stateURL = string.Empty;
	[System.NonSerialized]
	public string siteMapURL = string.Empty;  
	[System.NonSerialized]
	public string assetBundlesURL = string.Empty;
	[System.NonSerialized]
	public string contentLanguage = string.Empty;
	[System.NonSerialized]
	public string killText = string.Empty;
	[System.NonSerialized]
	public string minimumVersionText = string.Empty;
	
	/// <summary>
	/// Set only as the last step of a full loadConfigFile pass, after externalLoadInterface has
	/// been messaged.
	/// </summary>
	[System.NonSerialized]
	public bool endpointConfigurationDone = false;
  
	//Variables used internally by this script
	string device = string.Empty;
	string termsText = string.Empty;

	[System.NonSerialized]
	public string languageString = string.Empty;
	[System.NonSerialized]
	public string currentTerms = "TermsAndConditions - Not loaded properly";
	
	
	/// <summary>
	/// Optional receiver of the "onEndpointSettingsReady" message sent at the end of loading.
	/// </summary>
	public GameObject externalLoadInterface;
	
	public eEndPointConfigResult endPointConfigResult = eEndPointConfigResult.offline;
	
	/// <summary>
	/// Decides which source loadConfigFile reads; loadConfigFile clears it when the downloaded
	/// answer fails to parse as a configuration.
	/// </summary>
	bool isOnline = false;
  
	public static CapeEndpointConfiguration instance;

	//Singleton structure
	public static CapeEndpointConfiguration Instance
	{
		// Lazily creates a host GameObject when no instance exists; AddComponent runs Awake at
		// once, and Awake assigns instance, so the getter returns the new component.
		get
		{
			if (instance == null)
				instance = new GameObject("CapeEndpointConfiguration").AddComponent<CapeEndpointConfiguration>();
			return instance;
		}
	}
  
	void Awake()
	{
		// A later component's Awake replaces the stored instance with itself.
		instance = this;
		device = "android";
    
		if(CapeEndpointSettings.DEBUG_OVERRIDE_URLS) {
			/*
				to set the predefined endpoint address path
				just update the DEBUG_CONFIG_URL variable 
				in the CapeEndPointSettings-class.
			*/
			configurationEndpointURL = CapeEndpointSettings.DEBUG_CONFIG_URL;
		}
		else {
			// The endpoint is the configured constant with the device name appended; device is
			// fixed to "android" just above.
			configurationEndpointURL = CapeEndpointSettings.APP_CONFIG_ENDPOINT+device;
		}
		
		if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("configurationEndPointURL used: " + configurationEndpointURL);
	}
  
	void Start()
	{
		// Keeps the object alive across scene loads, so the loaded fields survive into later
		// scenes.
		DontDestroyOnLoad(this);
	}
  
  /// <summary>
  /// Entry point of the whole load; it stores the ID instance first because the coroutines read it.
  /// </summary>
  public void setup()
  {
	  if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("EndpointConfig.Setup() called");
	  capeLegoID = CapeLegoID.Instance;
	  StartCoroutine(checkOnline());	
  }
	
	IEnumerator checkOnline()
  {  
	// Sets isOnline and then runs loadConfigFile to completion; when online, the config URL is
	// requested here as a probe and requested again by loadConfigFile.
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("CheckOnline start... + using configurationEndPointURL: " + configurationEndpointURL);
    if (!CapeEndpointSettings.DEBUG_OVERRIDE_IS_ONLINE) {
		// With no reachability the probe request is skipped and the app goes straight to the
		// offline sources.
		if (Application.internetReachability == NetworkReachability.NotReachable)
			isOnline = false;
		else
		{
			WWW wwwDummy = new WWW(configurationEndpointURL);
			yield return wwwDummy;
			
			// Online means only that the request finished without an error string; the body is not
			// checked here.
			isOnline = wwwDummy.error == null;
			
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("checkOnline isDone, isOnline: " + isOnline);
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Configfile load, File: " + configurationEndpointURL + ", error: " + wwwDummy.error);
			
			//For some reason, on some devices, if the config.xml are not loaded directly, the website responses with a 302 redirect, resulting in a null result for config.
			foreach(KeyValuePair<string, string> entry in wwwDummy.responseHeaders)
			{
				if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("ResponseHeader: " + entry.Key + ": " + entry.Value);
				// The header key is compared case-sensitively to "LOCATION"; the first non-empty
				// match replaces configurationEndpointURL, so loadConfigFile downloads from the
				// redirect target, and the loop stops after that one retry.
				if (entry.Key == "LOCATION" && entry.Value != string.Empty)
				{
					configurationEndpointURL = entry.Value; //Change the configurationEndpointURL to the address it redirects to
					if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Changing configurationEndpointURL to: " + configurationEndpointURL);
					WWW wwwDummyRedirect = new WWW(configurationEndpointURL);
					yield return wwwDummyRedirect;
					
					isOnline = wwwDummyRedirect.error == null;
					
					if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Redirected configfile: " + configurationEndpointURL + ", error: " + wwwDummyRedirect.error);
					
					break;
					//If it still fails, default to offline mode anyway
				}
			}
		}
	}else{
		isOnline = CapeEndpointSettings.DEBUG_IS_ONLINE;
	}
	
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("isOnline: " + isOnline);
	
	//Default is offline
	yield return StartCoroutine(loadConfigFile());
	
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log(" endPointConfigFile result: " + endPointConfigResult);
	switch (endPointConfigResult)
	{
		case eEndPointConfigResult.versionOld: {
			break;
		}
		case eEndPointConfigResult.killApp: {
			break;
		}
	}}
  
	/// <summary>
	/// Picks one configuration source in priority order: the bundled resource when
	/// DEBUG_USE_INAPP_CONFIG_FILE is set; a download when online and domainChecked is true;
	/// otherwise the saved config.xml if one was stored before, then the bundled resource as the
	/// last fallback.
	/// </summary>
	IEnumerator loadConfigFile()
	{	
		
	string inAppConfigUrl = CapeEndpointSettings.INAPP_CONFIG_FILE;
	string inAppTermsFile = CapeEndpointSettings.INAPP_TERMS_FILE;
			
	string xmlUnparsedConfig = string.Empty;
	string xmlUnparsedTerms = string.Empty;
	string xmlUnparsedLocale = string.Empty;
	
	// The key is set only after a downloaded configuration has been saved, so its presence marks
	// that persistentDataPath/config.xml was written at least once.
	bool offlineConfigfilePresent = PlayerPrefs.HasKey("offlineConfigfilePresent");
	bool updateConfigFile = false;
	
	if (CapeEndpointSettings.DEBUG_USE_INAPP_CONFIG_FILE)
	{
		//Always use this if DEBUG_USE_INAPP_CONFIG_FILE is true
		if(CapeEndpointSettings.DEBUG_LOG) Debug.Log(" - Note that DEBUG_USE_INAPP_CONFIG_FILE is set! -");
		
		TextAsset xmlFile = (TextAsset)Resources.Load(inAppConfigUrl);
		
		if (xmlFile == null)
		{
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Couldn't find xml-recource named: " + inAppConfigUrl);
		}
		else
		{
			xmlUnparsedConfig = xmlFile.text;
		}
	}
	else if (isOnline && capeLegoID.domainChecked)
	{
		WWW wwwConfig = new WWW(configurationEndpointURL);
		yield return wwwConfig;
		
		xmlUnparsedConfig = wwwConfig.error == null ? wwwConfig.text : string.Empty;

		updateConfigFile = true;
	}else {
		// The saved file is used only when domainChecked is true; otherwise the bundled resource
		// is loaded below.
		if (offlineConfigfilePresent && (capeLegoID.domainChecked)) {
			string filepath = Application.persistentDataPath + "/" + "config.xml";
			
			if (File.Exists(filepath))
			{
				if(CapeEndpointSettings.DEBUG_LOG) Debug.Log(" using saved config file " + filepath);
				XmlDocument localeConfig = new XmlDocument();
				// With no resolver the saved file's external DTDs or entities are not fetched
				// during Load.
				localeConfig.XmlResolver = null;
				
				localeConfig.Load(filepath);
				xmlUnparsedConfig = localeConfig.InnerXml;
			}
			else
			{
				if(CapeEndpointSettings.DEBUG_LOG) Debug.Log(" Couldn't find local config file (" + Application.persistentDataPath + "/" + "config.xml), loading config.xml included in build");
			}
		}
		
		// Also reached when the saved file is missing, so the bundled resource backs up both
		// offline cases.
		if (xmlUnparsedConfig == string.Empty)
		{
			TextAsset xmlFile = (TextAsset)Resources.Load(inAppConfigUrl);
			
			if (xmlFile == null)
			{
				if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Couldn't find xml-recource named: " + inAppConfigUrl);
			}
			else
			{
				xmlUnparsedConfig = xmlFile.text;
			}
		}
	}
	
	XDocument xmlDoc = null;
	// Empty or malformed text leaves xmlDoc null instead of throwing here.
	try { xmlDoc = XDocument.Parse(xmlUnparsedConfig); } catch (XmlException) { }
	// A failed download or an answer that is no configuration is read as offline: the saved or in-app file.
	if (isOnline && (xmlDoc == null || xmlDoc.Element("configuration") == null)) {
		isOnline = false;
		// The second pass runs with isOnline false, so it takes the offline branch and cannot come
		// back into this block; yield break stops the first pass from parsing its failed input
		// again.
		yield return StartCoroutine(loadConfigFile());
		yield break;
	}
		
	// Only a download that parsed into a configuration reaches this, so the saved copy that later
	// offline runs read is always a parsed configuration.
	if (updateConfigFile && isOnline) //need to be online in order to save the file also...
	{
		PlayerPrefs.SetInt("offlineConfigfilePresent", 1);
		
		if(CapeEndpointSettings.DEBUG_LOG) Debug.Log(" Saving config file to locale storage: " + Application.persistentDataPath + "/" + "config.xml");
		xmlDoc.Save(Application.persistentDataPath + "/" + "config.xml");
	}
	
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log(" Raw configfile used: " + xmlUnparsedConfig);
	
	var _configuration = xmlDoc.Element("configuration");
	
	string name = _configuration.Attribute("name").Value;
	// The configuration root must carry name and contentlanguage attributes; .Value is read
	// directly. The language is lowercased for the comparisons in
	// detectLanguageFromSystemLanguage.
	contentLanguage = _configuration.Attribute("contentlanguage").Value;
	contentLanguage = contentLanguage.ToLower();
		
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Using configurationfile with configuration name " + name);
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Contentlanguage from config-file: " + contentLanguage);
	
	var el = _configuration.Element("killswitch");
	bool killSwitch = false;
	
	if (el != null)
	{
		 // The explicit XElement-to-bool cast parses the element text as an XML boolean, such as
		 // "true" or "1".
		 killSwitch = (bool)el;
	}
	
	if (killSwitch) endPointConfigResult = eEndPointConfigResult.killApp;
	
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("killSwitch: " + killSwitch);
	
	el = _configuration.Element("minimumversion");
	
	if (el != null)
	{
		string strMinimumVersion = (string)el;
		strMinimumVersion = strMinimumVersion.Replace(".", string.Empty);
		
		// Versions are compared as integers after removing the dots, e.g. a minimum "1.2.3"
		// becomes 123 and a current "1.2.0" becomes 120, giving versionOld; both strings must be
		// purely numeric once the dots are gone, or int.Parse throws.
		int minimumVersion = int.Parse(strMinimumVersion);
		
		if (CapeEndpointSettings.DEBUG_LOG) Debug.Log(" MinimumVersion: " + minimumVersion);
		
		string strCurrentVersion = capeLegoID.thisGameVersion;
		strCurrentVersion = strCurrentVersion.Replace(".", string.Empty);
		
		if (int.Parse(strCurrentVersion) < minimumVersion)
		{
			if (CapeEndpointSettings.DEBUG_LOG) Debug.Log("Version outdated!");
			// killApp takes precedence, so an outdated version never overwrites a kill-switch
			// result.
			if (endPointConfigResult != eEndPointConfigResult.killApp)
			{
				endPointConfigResult = eEndPointConfigResult.versionOld;
			}
		}
	}
	
	// Each nested loop assigns its fields again, so with repeated sections the last matching
	// element wins.
	foreach(XElement _commonconfigurations in xmlDoc.Root.Descendants("commonconfigurations"))
	{
	
	foreach(XElement _appdialogue in _commonconfigurations.Descendants("appdialogue"))
	{
			foreach(XElement _customvalues in _appdialogue.Descendants("customvalues"))
			{
				el = _customvalues.Element("killswitchtext");
				killText = (string)el;
				el = _customvalues.Element("minimumversiontext");
				minimumVersionText = (string)el;
				el = _customvalues.Element("ok");
				locOk = (string)el;
				el = _customvalues.Element("warning");
				locWarning = (string)el;
				//Normally, this is where some more values declared in the config-file can be extracted, but in this particular case we don't have more custom values.
			}

	}
	
	foreach(XElement _privacypolicy in _commonconfigurations.Descendants("privacypolicy"))
	{		
			foreach(XElement _endpoints in _privacypolicy.Descendants("endpoints"))
			{
				el = _endpoints.Element("cookiepolicy");
				cookieURL = (string)el;
				el = _endpoints.Element("privacypolicy");
				privacyURL = (string)el;
			}
	}
	
	foreach(XElement _support in _commonconfigurations.Descendants("support"))
	{	
			foreach(XElement _endpoints in _support.Descendants("endpoints"))
			{
				el = _endpoints.Element("support");
				supportURL = (string)el;
			}
	}
	
	foreach(XElement _pmdgame in _commonconfigurations.Descendants("pmdgame"))
	{	
			foreach(XElement _endpoints in _pmdgame.Descendants("endpoints"))
			{
				el = _endpoints.Element("state");
				// The null check keeps any earlier stateURL when an endpoints block has no state
				// element, unlike the plain casts above that write null.
				if (el != null)
				{
					stateURL = (string)el;
				}
			}
	}
	
	foreach(XElement _legoID in _commonconfigurations.Descendants("legoid"))
	{
		foreach(XElement _endpoints in _legoID.Descendants("endpoints"))
		{				
			// The fallback constant applies only when a legoid/endpoints element exists without
			// legoidconfiguration; with no such section, legoIDConfigServiceURL keeps its previous
			// value.
			el = _endpoints.Element("legoidconfiguration");
			if(el != null) {
				legoIDConfigServiceURL = (string)el;
			}
			else {
				legoIDConfigServiceURL = CapeEndpointSettings.APP_CONFIGSERVICE_ENDPOINT;
			}
		}
	}
	
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("LEGOID CONFIG SERVICE URL USED: " + legoIDConfigServiceURL);
	
	// Descendants from the root matches every customvalues element, including the one under
	// appdialogue, and the last one decides the URLs.
	foreach(XElement _assets in xmlDoc.Root.Descendants("customvalues"))
	{
		el = _assets.Element("assetsbasepath");
		if (el == null)
		{
			siteMapURL = CapeEndpointSettings.DEFAULT_SITEMAP_URL;
		}
		else
		{
			siteMapURL = (string)el;
		}
		
		el = _assets.Element("assetsbasepath");
		if (el == null)
		{
			assetBundlesURL = CapeEndpointSettings.DEFAULT_ASSET_BUNDLES_URL;
		}
		else
		{
			assetBundlesURL = (string)el;
			
			if (!assetBundlesURL.EndsWith("/"))
			{
				assetBundlesURL = assetBundlesURL + "/" + device + "/";	
			}
			else
			{
				assetBundlesURL = assetBundlesURL + device + "/";
			}
			
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("assetBundlesURL: " + assetBundlesURL);
		}
	}	
	
	}
	
	// Locale and terms always come from bundled resources, whichever configuration source was
	// used.
	TextAsset xmlLocale = (TextAsset)Resources.Load(CapeEndpointSettings.INAPP_LOCALIZATION_FILE);
		if (xmlLocale == null)
		{
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Couldn't find xml-resource named: " + CapeEndpointSettings.INAPP_LOCALIZATION_FILE);
		}
		else
		{
			xmlUnparsedLocale = xmlLocale.text;
		
			// detectLanguageFromSystemLanguage runs only after the configuration set
			// contentLanguage, because it keeps that value unless it is empty or a debug setting
			// applies.
			xmlDoc = XDocument.Parse(xmlUnparsedLocale);
			
			bool found = false;
			
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Detecting Language");
			detectLanguageFromSystemLanguage();
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Language: " + contentLanguage + ", " + languageString);
			
			foreach(XElement _locale in xmlDoc.Root.Descendants("locale"))
			{
				string _type = _locale.Attribute("type").Value;
				// If several locale entries have the same type, the last one overwrites the
				// fields.
				if (_type.ToLower() == languageString)
				{
					found = true;
		
					// A matching locale must contain every element read here with .Value; newGame
					// alone decides whether the four parent-dialogue strings are read.
					locCookiePolicy = _locale.Element("cookiePolicy").Value;
					locPrivacyPolicy = _locale.Element("privacyPolicy").Value;
					locTermsOfUse = _locale.Element("termsOfUse").Value;
					locSupport = _locale.Element("support").Value;
					locParentsUnlock = _locale.Element("parentsUnlock").Value;
					
					if (_locale.Element("newGame") != null)
					{
						locParentsNewGame = _locale.Element("newGame").Value;
						locParentsConfirmation = _locale.Element("confirmation").Value;
						locParentsYes = _locale.Element("yes").Value;
						locParentsNo = _locale.Element("no").Value;
					}
					
					locLogIn = _locale.Element("logIn").Value;
					locLogOut = _locale.Element("logOut").Value;
				}
				
			}
			
			if (!found)
			{
				if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Couldn't find localized t&c buttons etc. text for: " + contentLanguage + ", language: " + languageString + " - Using english");
			}else if(CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log("Localized t&c buttons: CookiePolicy: " + locCookiePolicy + ", Privacy: " + locPrivacyPolicy + ", Terms: " + locTermsOfUse);
			}
		}
		
		//Terms & Conditions
		
		TextAsset xmlTerms = (TextAsset)Resources.Load(inAppTermsFile);
		
		if (xmlTerms == null)
		{
			if(CapeEndpointSettings.DEBUG_LOG) Debug.LogError("Couldn't find xml-resource named: " + inAppTermsFile);
		}
		else
		{
			xmlUnparsedTerms = xmlTerms.text;
		
			xmlDoc = XDocument.Parse(xmlUnparsedTerms);
			
			// currentTerms ends up holding the text of the last term element; with none, it keeps
			// its initial marker text.
			foreach(XElement _term in xmlDoc.Root.Descendants("term"))
			{
				currentTerms = _term.Value;
			}
		}

    // The message goes out before endpointConfigurationDone is set, so a receiver that checks the
    // flag while handling it still sees false.
    if (externalLoadInterface != null)
    {
        externalLoadInterface.SendMessage("onEndpointSettingsReady");
    }

    endpointConfigurationDone = true;
	
	}
  
  public void save(string _data)
  {
	  executeUploadTablet(_data);  
  }
	
void executeUploadTablet(string _data) {

	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("execute upload, tablet");

	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("stateURL: " + stateURL);
	// A null payload sends nothing.
	if(_data == null) { return; }
	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("_data: " + _data);

	// The hash covers the raw text before URL escaping, which is the same text
	// extractAndValidateData hashes again when the data comes back.
	string generatedHash = GenerateHash(_data);
	
	// Builds a form body "data=...&hash=..." with both values URL-escaped, sent as UTF-8 bytes
	// with the matching form content type.
	string postData = "data=" + WWW.EscapeURL(_data) + "&hash=" + WWW.EscapeURL(generatedHash);

	if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Resulting Data: " + postData);

	byte[] formData = System.Text.Encoding.UTF8.GetBytes(postData);
	
	LEGOSDKFacade.Instance.GenericPostRequest(StripSlash(stateURL), formData, "application/x-www-form-urlencoded");

}
	
	public void load() {
		executeDownloadTablet();
	}
	
	/// <summary>
	/// Fires a GET at the stripped state URL; nothing is returned here.
	/// </summary>
	void executeDownloadTablet() {
	LEGOSDKFacade.Instance.GetRequest (StripSlash (stateURL),"application/json");
}
	
	static string StripSlash(string url) {

		url = url.Trim ();

		if(url.EndsWith("\\") || url.EndsWith("/"))
			url = url.Substring(0,url.Length-1);

		var lastIndexOf = url.LastIndexOf('?');

		if (lastIndexOf >= 0)
			url = url.Remove(lastIndexOf);

		if(CapeEndpointSettings.DEBUG_LOG) Debug.Log(" Stripped url: " + url);

		return url;
	}

	/// <summary>
	/// Expects a &lt;response&gt; root with &lt;data&gt; and &lt;hash&gt; children; it returns the
	/// data's inner XML only when its recomputed hash matches, and an empty string when the hash
	/// differs, the hash element is missing, or the structure is absent. Malformed input makes
	/// XDocument.Parse throw to the caller.
	/// </summary>
	public string extractAndValidateData(string _data) {

		var xml = XDocument.Parse(_data);
		var data = xml.Document.Element("response");

		string dataResult = string.Empty;
		
		if (data!=null && data.Element("data") != null) {

			// Inner XML rather than .Value, so markup inside <data> is kept as text and hashed
			// exactly as it was uploaded.
			dataResult = GetXElementValue(data.Element("data"));
			var hash = GetXElementValue(data.Element("hash"));

			string generatedHash = GenerateHash (dataResult);
			bool validateHash = hash == generatedHash;
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("The data: " + dataResult);
			if(CapeEndpointSettings.DEBUG_LOG) Debug.Log("Data validated?: " + validateHash);

			if (!validateHash)
			{
				dataResult = string.Empty;
			}
		}

		return dataResult;
	}
	
	/// <summary>
	/// Salt shared by every hash made for upload and for validation, so both sides must use the
	/// same value.
	/// </summary>
	static readonly string validationSalt = "VALIDATION_SALT_PLACEHOLDER";

	string GenerateHash(string plainText) {
		return GenerateHash(plainText, validationSalt);
	}
	
	/// <summary>
	/// Hashes the UTF-16 bytes of the text combined with the salt using SHA-512; the 64-byte digest
	/// is returned as an 88-character Base64 string.
	/// </summary>
	string GenerateHash(string plainText, string validationSalt) {
		//Encoding: Use Unicode.		
		byte[] saltBytes = Encoding.Unicode.GetBytes(validationSalt);
		byte[] plainTextBytes = Encoding.Unicode.GetBytes(plainText);
		
		byte[] plainTextWithSaltBytes =
          new byte [plainTextBytes.Length + saltBytes.Length];
		
		plainTextBytes.CopyTo(plainTextWithSaltBytes, 0);
        saltBytes.CopyTo(plainTextWithSaltBytes, plainTextBytes.Length - 1);
		byte[] hashBytes = new SHA512Managed().ComputeHash(plainTextWithSaltBytes);
        return Convert.ToBase64String(hashBytes);
	}
	
	/// <summary>
	/// Returns null for a missing element, which makes the hash comparison in
	/// extractAndValidateData fail.
	/// </summary>
	private static string GetXElementValue(XElement elm)
	{
	    if (elm == null)
	    {
	        return null;
	    }
	    var r = elm.CreateReader();
	    r.MoveToContent();
	    return r.ReadInnerXml();
	}
	
	private void detectLanguageFromSystemLanguage()
	{
		if (!CapeEndpointSettings.DEBUG_OVERRIDE_LOCALIZATION)
		{
		// The device language is consulted only when the configuration gave an empty language or
		// the bundled debug configuration is in use; otherwise the configuration's language stays.
		if (contentLanguage == string.Empty || CapeEndpointSettings.DEBUG_USE_INAPP_CONFIG_FILE)
		{
			SystemLanguage language = Application.systemLanguage;
		
			switch(language) {
			// Languages with no own code map to a neighbouring one, e.g. Belarusian, Estonian and
			// Ukrainian to ru-ru, and Slovak and Slovenian to cs-cz; unlisted languages use
			// DEFAULT_LOCALIZATION.
			case SystemLanguage.Belarusian:
				contentLanguage = "ru-ru";
				break;
			case SystemLanguage.Catalan:
				contentLanguage = "es-es";
				break;
			case SystemLanguage.Chinese:
				contentLanguage = "zh-cn";
				break;
			case SystemLanguage.Czech:
				contentLanguage = "cs-cz";
				break;
			case SystemLanguage.Danish:
				contentLanguage = "da-dk";
				break;
			case SystemLanguage.Dutch:
				contentLanguage = "nl-nl";
				break;
			case SystemLanguage.English:
				contentLanguage = "en-uk";
				break;
			case SystemLanguage.Estonian:
				contentLanguage = "ru-ru";
				break;
			case SystemLanguage.Faroese:
				contentLanguage = "da-dk";
				break;
			case SystemLanguage.Finnish:
				contentLanguage = "fi-fi";
				break;
			case SystemLanguage.French:
				contentLanguage = "fr-fr";
				break;
			case SystemLanguage.German:
				contentLanguage = "de-de";
				break;
			case SystemLanguage.Italian:
				contentLanguage = "it-it";
				break;
			case SystemLanguage.Japanese:
				contentLanguage = "ja-jp";
				break;
			case SystemLanguage.Korean:
				contentLanguage = "ko-kr";
				break;
			case SystemLanguage.Norwegian:
				contentLanguage = "nb-no";
				break;
			case SystemLanguage.Polish:
				contentLanguage = "pl-pl";
				break;
			case SystemLanguage.Russian:
				contentLanguage = "ru-ru";
				break;
			case SystemLanguage.Slovak:
				contentLanguage = "cs-cz";
				break;
			case SystemLanguage.Slovenian:
				contentLanguage = "cs-cz";
				break;
			case SystemLanguage.Spanish:
				contentLanguage = "es-es";
				break;
			case SystemLanguage.Swedish:
				contentLanguage = "sv-se";
				break;
			case SystemLanguage.Ukrainian:
				contentLanguage = "ru-ru";
				break;
			case SystemLanguage.Hungarian:
				contentLanguage = "hu-hu";
				break;
			default:
				contentLanguage = CapeEndpointSettings.DEFAULT_LOCALIZATION;
				break;
			}
		}
		}else{
			contentLanguage = CapeEndpointSettings.DEBUG_LOCALIZATION;
		}
		
		// Only the part before the first '-' is kept, e.g. "en-uk" gives "en"; a value without '-'
		// is used whole.
		if (contentLanguage.Contains("-"))
		{
			string[] langs = contentLanguage.Split('-');
			languageString = langs[0];
		}
		else
		{
			languageString = contentLanguage;
		}
	}
}
