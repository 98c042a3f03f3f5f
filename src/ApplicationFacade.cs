using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;

using controller;

/// <summary>
/// A base Facade subclass for bootstrapping the PureMVC singleton. 
/// </summary>
public class ApplicationFacade : Facade
{
    protected ApplicationFacade() { }
    /// <summary>
    /// This hides Facade.Instance so the singleton is created as ApplicationFacade. If the base
    /// instance already exists, that instance is returned instead, since m_instance is shared.
    /// </summary>
    public static new IFacade Instance
    {
        get
        {
            if (m_instance == null)
            {
                lock (m_staticSyncRoot)
                {
                    if (m_instance == null)
                        m_instance = new ApplicationFacade();
                }
            }
            return m_instance; 
        }        
    } 
    /// <summary>
    /// Only names mapped here run a command, and sending any other notification runs nothing from
    /// this map.
    /// </summary>
    protected override void InitializeController()
    {
        base.InitializeController();
        RegisterCommand(STARTUP, typeof(StartupCommand));
        RegisterCommand(CHANGE_SCENE, typeof(ChangeSceneCommand));        
        RegisterCommand(ALERT, typeof(AlertCommand));
        RegisterCommand(MODELBUILD, typeof(ModelBuildCommand));
        RegisterCommand( TIMER_UPDATE, typeof(TimerUpdateCommand));        
    }   

    private static bool _isstarted = false;
    public static bool isStarted
    {
        get { return _isstarted; }
    }

     public void Startup(object app)
     {
         // This is set before STARTUP is sent, so STARTUP handlers already see isStarted true. It
         // is never reset.
         _isstarted = true;
         SendNotification(STARTUP, app);
     }

    /// <summary>   Notifications available for external observation (call by module with app.controller.ObserveNotifcation)  </summary>    
    public const string STARTUP = "startup";
    public const string START_NEW_GAME = "start_new_game";

    //General control notifications
    //observed only by commands in controller package
    public const string CHANGE_SCENE = "changeScene";        // BODY param required (must contain the full static path to controller class)
    public const string TEARDOWN_SCENE = "teardownScene";
    
    //Control up front
    //these are call UP from commands, not to.
    public const string SCENE_CHANGED = "onSceneChanged";
    public const string SCENE_LOAD_START = "onSceneLoadStart";
    public const string SCENE_LOAD_COMPLETE = "onSceneLoadComplete";
    public const string SCENE_MODELS_LOADED = "onSceneModelsLoaded";
    public const string INITIALIZE_COMPLETE = "onInitializeComplete";
    public const string LEGO_MODEL_LOADED = "onLegoModelLoaded";
    public const string LEGO_MODEL_UNLOADED = "onLegoModelUnLoaded";

    public const string START_SOUND = "StartSound";
    public const string STOP_SOUND = "StopSound";
    public const string CHANGE_SOUND = "ChangeSound";
    public const string ALERT = "alert";
    public const string INPUT = "input";    
    public const string GUI_EVENT = "guiEvent";
    public const string CHANGE_ISLAND_MODE = "changeIslandMode";
    public const string MOVE_MICRO_BUILD = "moveMicroBuild";
	public const string MODELBUILD = "modelbuild";
	
	//game state changes that effect buildpanel
	public const string BUILD_MODE_EVENT = "buildModeEvent";
	
	//Score
	public const string ECONOMY_CHANGED    = "economy_changed";
    public const string PLAYER_UPDATE      = "player_update";
    public const string TIMER_UPDATE       = "timer_update";

    //Minor brick reward
    public const string BRICK_SPAWN_REWARD = "brick_reward";

    //Major Analytic Events
    public const string ACHIVEMENT = "achivement";

}
