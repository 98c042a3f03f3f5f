/*
 * Shows a draggable "Error" window holding the text passed to DisplayMessage. Enabling the
 * component lets Unity call OnGUI, and the Ok button disables it again.
 */
using UnityEngine;

public class Alert : MonoBehaviour {
	
	public Rect windowSize = new Rect (15,15,250,200);
	
	private string message ;

	public void DisplayMessage ( string msg ) {
		message = msg;
		enabled = true;
	}
	
	void OnGUI () {
		this.windowSize = GUI.Window(0, this.windowSize, this.MyWindow, "Error");
	}
	
	private void MyWindow (int id) {
    	GUILayout.TextArea(message);
    	GUILayout.Space(15);
		// Ok closes the window until the next message.
		if (GUILayout.Button("Ok")) enabled = false;
        GUI.DragWindow();
	}
}
