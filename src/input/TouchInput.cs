using System.Collections.Generic;
using UnityEngine;
using model.vo;
using view.components.gui;

namespace input {
	/// <summary>
	/// Turns the mouse, the engine's touches and the Windows touch plugin's points into one
	/// TouchGesture per finger and sends each change of a gesture on "input". The wheel and a
	/// two-finger pinch send ZOOM. A press that lands on a widget does not fall through to MainGui
	/// and starts no gesture.
	/// </summary>
	public class TouchInput : MonoBehaviour {
		private const int MOUSE_ID = -1;
		/// <summary>
		/// Milliseconds a finger rests before its press becomes a HOLD.
		/// </summary>
		private const uint HOLD_TIME = 500;

		private Dictionary<int, TouchGesture> gestures = new Dictionary<int, TouchGesture>();
		private float lastPinchDistance;

		/// <summary>
		/// Runs after MainGui has seen this frame's press, so IsFallThroughActive answers for it.
		/// </summary>
		void LateUpdate () {
			uint time = (uint)(Time.time * 1000);
			List<TouchData> points = new List<TouchData>();
			if (WinTouch.IsInitialized()) {
				for (int i = 0; i < WinTouch.GetTouchCount(); i++) {
					TouchData data = new TouchData();
					WinTouch.GetTouchPoint(i, data);
					points.Add(data);
				}
			}
			foreach (Touch touch in Input.touches)
				points.Add(Point(touch.fingerId, touch.position, touch.phase == TouchPhase.Began ? TouchState.TOUCH_DOWN : touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ? TouchState.TOUCH_UP : TouchState.TOUCH_MOVE, time));
			if (points.Count == 0) {
				if (Input.GetMouseButtonDown(0))
					points.Add(Point(MOUSE_ID, Input.mousePosition, TouchState.TOUCH_DOWN, time));
				else if (Input.GetMouseButton(0))
					points.Add(Point(MOUSE_ID, Input.mousePosition, TouchState.TOUCH_MOVE, time));
				if (Input.GetMouseButtonUp(0))
					points.Add(Point(MOUSE_ID, Input.mousePosition, TouchState.TOUCH_UP, time));
			}

			foreach (TouchData data in points)
				Track(data);
			Pinch(points);

			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0)
				SendZoom(Input.mousePosition, wheel);
		}

		private TouchData Point (int id, Vector2 position, TouchState state, uint time) {
			TouchData data = new TouchData();
			data.id = id;
			data.x = (int)position.x;
			data.y = (int)position.y;
			data.touchState = state;
			data.time = time;
			return data;
		}

		private void Track (TouchData data) {
			TouchGesture gesture;
			if (!gestures.TryGetValue(data.id, out gesture)) {
				if (data.touchState == TouchState.TOUCH_UP || (MainGui.instance != null && !MainGui.instance.IsFallThroughActive()))
					return;
				gesture = new TouchGesture(data);
				gestures.Add(data.id, gesture);
			} else {
				gesture.UpdateData(data);
			}

			if (gesture.isActive && gesture.type == TouchGesture.GESTURE_TYPE.DOWN && gesture.totalTime >= HOLD_TIME) {
				gesture.type = TouchGesture.GESTURE_TYPE.HOLD;
				gesture.onGestureStart = true;
			}
			if (gesture.onStart || gesture.onGestureStart || gesture.onEnd || gesture.currentDelta != Vector2.zero)
				Send(gesture.ToInputVO());
			if (data.touchState == TouchState.TOUCH_UP)
				gestures.Remove(data.id);
		}

		/// <summary>
		/// Two fingers moving apart zoom in: zoomDelta is the change of their distance in inches.
		/// </summary>
		private void Pinch (List<TouchData> points) {
			if (points.Count != 2 || points.Exists(p => p.touchState == TouchState.TOUCH_UP)) {
				lastPinchDistance = 0;
				return;
			}
			Vector2 a = new Vector2(points[0].x, points[0].y);
			Vector2 b = new Vector2(points[1].x, points[1].y);
			float distance = Vector2.Distance(a, b);
			if (lastPinchDistance > 0 && distance != lastPinchDistance)
				SendZoom((a + b) / 2, (distance - lastPinchDistance) / TouchGesture.dpi);
			lastPinchDistance = distance;
		}

		private void SendZoom (Vector2 position, float zoomDelta) {
			InputVO vo = new InputVO();
			vo.type = InputVO.INPUT_TYPE.ZOOM;
			vo.position = position;
			vo.zoomDelta = zoomDelta;
			Send(vo);
		}

		private void Send (InputVO vo) {
			ApplicationFacade.Instance.SendNotification(ApplicationFacade.INPUT, vo);
		}
	}
}
