using UnityEngine;

public class Alert : MonoBehaviour {
	
	public Rect windowSize = new Rect (15,15,250,200);
	
	private string message ;

	public void DisplayMessage ( string msg ) {
		message = msg;
	}
	
	void OnGUI () {
		// The returned rect is stored back so that dragging the window persists between frames.
		this.windowSize = GUI.Window(0, this.windowSize, this.MyWindow, "Error");
	}
	
	private void MyWindow (int id) {
    	GUILayout.TextArea(message);
    	GUILayout.Space(15);
		GUILayout.Button("Ok");
        GUI.DragWindow();
	}
}
