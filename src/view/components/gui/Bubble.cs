using UnityEngine;

namespace view.components.gui
{
	/// <summary>
	/// A bubble over an island object: placed where the main camera sees a world point, in the
	/// coordinates of the island panel's full-screen widget (origin at its centre).
	/// </summary>
	public class Bubble : MonoBehaviour
	{
		public static UIWidget mainWidget;

		public GameObject targetGameObject;
		public Vector3 bubbleOffset;
		public bool forceUpdatePosition;

		private bool placed;
		private Vector3 lastWorldPos;
		private Vector3 lastCameraPos;
		private Quaternion lastCameraRot;

		public void PositionBubble()
		{
			PositionBubble(targetGameObject.transform.position + bubbleOffset);
		}

		/// <summary>
		/// Does nothing while neither the point nor the camera moved, unless forceUpdatePosition
		/// is set.
		/// </summary>
		public void PositionBubble(Vector3 worldPos)
		{
			Camera cam = Camera.main;
			if (cam == null)
			{
				return;
			}
			Transform camTransform = cam.transform;
			if (placed && !forceUpdatePosition && worldPos == lastWorldPos && camTransform.position == lastCameraPos && camTransform.rotation == lastCameraRot)
			{
				return;
			}
			placed = true;
			forceUpdatePosition = false;
			lastWorldPos = worldPos;
			lastCameraPos = camTransform.position;
			lastCameraRot = camTransform.rotation;

			Vector3 point = cam.WorldToViewportPoint(worldPos);
			transform.localPosition = new Vector3(mainWidget.width * point.x - (mainWidget.width / 2), mainWidget.height * point.y - (mainWidget.height / 2), 0f);
		}
	}
}
