/// <summary>
/// Static switches and addresses read by CapeEndpointConfiguration. The DEBUG_ flags change where
/// configuration, online state and language come from.
/// </summary>
public class CapeEndpointSettings
{

	//The name of this webapplication (PMD)
	public static string EXPERIENCE = "creatorworld";

	//If contentLanguage is not available from config-file
	public static string DEFAULT_LOCALIZATION = "en-us";



	//Currently not used
	public static string WEBAPPLICATION_FORCELOCALCONFIG_DOMAIN = "studio.example";	
	
	public static string DEFAULT_SITEMAP_URL = "http://clients.studio.example/creatorworld/sitemap.xml";
	public static string DEFAULT_ASSET_BUNDLES_URL = "http://clients.studio.example/creatorworld/";
	
	/* Make sure USE_EXTERNAL_ASSETS is set to false on production code. */
	public static bool USE_EXTERNAL_ASSETS = false;
	/// <summary>
	/// Takes precedence over APP_CONFIG_ENDPOINT.
	/// </summary>
	public static bool DEBUG_OVERRIDE_URLS = false; //Use DEBUG_CONFIG_URL as endpoint
	
	public static bool DEBUG_USE_INAPP_CONFIG_FILE = false; //Use the backup config-file included with game instead
	
	public static bool DEBUG_OVERRIDE_IS_ONLINE = false; //If true, DEBUG_IS_ONLINE is used instead of checking the connection
	/// <summary>
	/// Read only when DEBUG_OVERRIDE_IS_ONLINE is true.
	/// </summary>
	public static bool DEBUG_IS_ONLINE = false;
	
	public static bool DEBUG_OVERRIDE_LOCALIZATION = false; //If true, overrides system language, and use DEBUG_LOCALIZATION instead
	public static bool DEBUG_LOG = false;

	/// <summary>
	/// These are Resources paths without file extension.
	/// </summary>
	public static string INAPP_CONFIG_FILE = "config"; //resources are case sensitive, so if you rename the file to Config.txt, remember to update this var aswell.
	public static string INAPP_LOCALIZATION_FILE = "locale";
	public static string INAPP_TERMS_FILE = "terms";


	//Note that LEGOID is only supported on tablet
	public static bool LEGOID_ENABLED_TABLET = true;

	//This is the URL API that are to be used for a few settings, such as  local config file and configuration service for legoaccount (right now)
	public static string APP_CONFIG_ENDPOINT = "http://brand.example/go/73/";
	public static string APP_CONFIGSERVICE_ENDPOINT = "https://cdnoriginproxy.dev.corp.brand.example/r/account2/services/account/apiconfigservice.ashx";


	public static string DEBUG_CONFIG_URL = "http://clients.studio.example/creatorworld/config.xml";
	public static string DEBUG_SITEMAP_URL = "http://clients.studio.example/idtest/sitemap.xml";
	public static string DEBUG_LOCALIZATION = "ko-kr";
}
