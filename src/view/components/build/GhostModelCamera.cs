using UnityEngine;

namespace view.components.build {
	/// <summary>
	/// Draws the ghost model's layer into the target texture of the Camera beside it, seen from the
	/// main camera, so the ghost lies exactly over the view.
	/// </summary>
	public class GhostModelCamera : MonoBehaviour {

		void LateUpdate () {
			Camera main = Camera.main;
			if (main == null)
				return;
			transform.position = main.transform.position;
			transform.rotation = main.transform.rotation;
			GetComponent<Camera>().fieldOfView = main.fieldOfView;
		}

		/// <summary>
		/// Starts or stops the rendering into the texture.
		/// </summary>
		public void SetActive (bool value) {
			GetComponent<Camera>().enabled = value;
		}
	}
}
