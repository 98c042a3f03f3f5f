using UnityEngine;

/**
 * Description: 
 * Start of any scene
 * - initialiaze Main if it has not yet been initialized
 **/
public class SceneRoot : MonoBehaviour, ISceneRoot {
	
	
	
	public virtual void Init () {
		
		// The first scene to call Init records its name and starts Main. Later calls do nothing
		// while INITIALIZED is set.
		if (!Main.INITIALIZED) {
			//remember from where we started
			Config.STARTUP_SCENE = Application.loadedLevelName;
			
			//start the main hub
			Main.startup();
		}
	}

	public virtual void InitializeScene () {
		
	}		
	
	public virtual void SetData ( object data ) {
		
	}
	
}//end of class
