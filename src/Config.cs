using UnityEngine;


/*
 * Helper class about Paths and various commoon settings
 * 
 * */
public class Config {
    private enum WEBSTATE {
        LIVE,
        STAGE
    }
    /// <summary>
    /// Fixed to STAGE and never changed in this class, so externalAssetsPath returns the endpoint
    /// configuration's asset bundle URL. The LIVE branch only logs an error.
    /// </summary>
    private static WEBSTATE state = WEBSTATE.STAGE;

    public const float REWARD_BLUEPRINT_CHANCE_MIN = 0.1f;
    public const float REWARD_BLUEPRINT_CHANCE_MAX = 0.8f;

    public const float NEW_DYNAMIC_MISSION_CHANGE = 0.5f;
    public const float MAX_DYNAMIC_MISSIONS_PR_BUILDSLOT = 0.3f;

    public const string MICROBUILDSLOT_NAME = "microbuild";
    public const float MICROBUILDSLOT_CONNECTION_DISTANCE = 40f;

    /// <summary>
    /// 3000 is the render queue Unity uses for its Transparent queue.
    /// </summary>
    public const int TRANSPARENTMATERIAL_RENDERQUEUE = 3000;



    /******************************************************************************
     *
     * URLS constants
     */
    private const string LOCAL_PATH = "Assets/Local/";

    private const string SITEMAP = "sitemap.xml";

    public static string externalAssetsPath {
        get {
            if (state == WEBSTATE.STAGE)
                return CapeEndpointConfiguration.Instance.assetBundlesURL;
            else {
                Debug.LogError("No live path");
                return "LIVE PATH";
            }
        }
    }
    /// <summary>
    /// Path for data kept between sessions
    /// </summary>
    public static string persistentDataPath {
        get {
            switch (Application.platform) {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "file://" + Application.dataPath;

                default:
                    return Application.persistentDataPath;
            }
        }
    }

    public static bool isWebPlayer {
        get {
            return Application.isWebPlayer;
        }
    }

    public static bool isAndroid {
        get {
            return Application.platform == RuntimePlatform.Android;
        }
    }

    public static bool isiPhone {
        get {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }
    }

    /// <summary>
    /// True only for desktop players; the editor reports false here.
    /// </summary>
    public static bool isStandaloneTest {
        get {
            return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer;
        }
    }

    public static bool isEditorTest {
        get {
            return Application.isEditor;
        }
    }



    public static string streamingAssetsPath {
        get {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.IPhonePlayer
            ) {
                return "file://" + Application.streamingAssetsPath;
            }

            if (Application.isWebPlayer) {
                if (CapeEndpointSettings.USE_EXTERNAL_ASSETS) return CapeEndpointConfiguration.Instance.assetBundlesURL;
                else return Application.dataPath + "/StreamingAssets/";

            }

            return Application.streamingAssetsPath;
        }
    }

    public static string externalSitemapPath {
        get {
            // Path.Combine adds the platform separator only when the base does not already end
            // with one.
            return System.IO.Path.Combine(externalAssetsPath, SITEMAP);
        }
    }

    public static string localSitemapPath {
        get {
            return System.IO.Path.Combine(persistentDataPath, SITEMAP);
        }
    }

    public static string prepackagedSitemapPath {
        get {
            return System.IO.Path.Combine(streamingAssetsPath, SITEMAP);
        }
    }

    public static string DEBUG_MODEL { get; set; }


    public static bool ALLOW_DEBUGGING = false;

    private static bool load_debuggame = false;

    public static bool DEBUG_LOAD_GAME {
        get {
            // False whenever ALLOW_DEBUGGING is off; load_debuggame is private and starts false.
            return !ALLOW_DEBUGGING ? false : load_debuggame;
        }
    }




    public static string STARTUP_SCENE = "Frontpage";
    private static string _startIsland = null; 
    /// <summary>
    /// Null until other code sets it.
    /// </summary>
    public static string START_ISLAND {
        get { return _startIsland; }
        set { _startIsland = value; }
    }

    private static bool unlock_all_islands = true;
    /// <summary>
    /// The setter stores the value even while debugging is disallowed, so it takes effect once
    /// ALLOW_DEBUGGING becomes true.
    /// </summary>
    public static bool DEBUG_UNLOCK_ALL_ISLANDS { 
        get {
            return !ALLOW_DEBUGGING ? false : unlock_all_islands; 
        }
        set { unlock_all_islands = value; } 
    }

    /// <summary>
    /// Not gated by ALLOW_DEBUGGING, unlike the two properties above.
    /// </summary>
    public static bool DEBUG_UNLOCK_ALL_MODELS = true;
}
