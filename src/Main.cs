using UnityEngine;
using view.components.gui;

/**
 * Description:
 * The main hub, started by the first scene that wakes (MainGui in Bootstrap, or SceneRoot.Init)
 * - creates the ApplicationFacade before any proxy or mediator, since Notifier takes the facade when it is built
 * - keeps the GUI root through every scene load
 **/
public static class Main {

	public static bool INITIALIZED { get; private set; }

	public static void startup () {
		if (INITIALIZED) {
			return;
		}
		INITIALIZED = true;

		ApplicationFacade facade = (ApplicationFacade) ApplicationFacade.Instance;

		GameObject gui = null;
		if (MainGui.instance != null) {
			gui = MainGui.instance.gameObject;
			Object.DontDestroyOnLoad(gui);
		}

		facade.Startup(gui);
	}

}//end of class
