/*
 * Tracks one touch across frames. The constructor seeds it with a first TouchData, and each later
 * UpdateData call resets the per-frame flags, records position, time and history, and then
 * classifies the gesture. ToInputVO turns the current state into an InputVO. Deltas are in pixels
 * and relative deltas in inches, found by dividing by dpi. Times come straight from
 * TouchData.time.
 */
using UnityEngine;
using System.Collections.Generic;
using input;
using model.vo;

public class TouchGesture {
	/// <summary>
	/// This counter is shared by every instance, so RenewId hands out 1000, 1001 and so on,
	/// whatever ids earlier touches had.
	/// </summary>
	private static int TOUCHDATA_ID = 1000;

	public int id {get;set;}
	public Vector2 position {get;set;}
	public Vector2 startPosition {get;set;}
	public Vector2 endPosition {get;set;}

	public Vector2 currentDelta {
		get{return position - lastPosition;}
	}

	public Vector2 currentRelativeDelta {
		get{return currentDelta / dpi;}
	}

	public Vector2 totalDelta {
		get{return position - startPosition;}
	}

	public Vector2 totalRelativeDelta {
		get{return totalDelta / dpi;}
	}

	public Vector2 lastPosition {
		get{
			if(positionHistory.Count == 0)
				return startPosition;
			// The newest history entry is the current position, so the one before it is the last
			// position. With a single entry, Max(0, -1) picks index 0.
			return positionHistory[Mathf.Max(0, positionHistory.Count-2)];
		}
	}

	public List<Vector2> positionHistory {get;set;}

	public uint startTime {get;set;}
	public float totalTime {
		get{ return (float)(currentTime - startTime); }
	}
	public uint currentTime {get;set;}
	public uint lastUpdateTime {get;set;}
	public uint deltaTime {
		get{ return currentTime - lastUpdateTime; }
	}
	public uint endTime {get;set;}

	public bool onGestureStart {get;set;}		//From any state, the tap / move type was detected
	public bool onStart {get;set;}		//first touch this frame
	public bool isActive {get;set;}	//is comming in data
	public bool onEnd {get;set;}		//release this frame

	public static float dpi {
		get {
			var dpi = Screen.dpi;
			// Screen.dpi can report 0 when unknown. Any value outside 25–1000 falls back to 150.
			if(dpi < 25 || dpi > 1000)
				dpi = 150.0f;
			return dpi;
		}
	}

	public float currentSpeed {
		get {
			if(deltaTime == 0)
				return 0;
			// The result is in pixels per unit of TouchData.time. A zero interval returns 0 rather
			// than dividing by zero.
			return currentDelta.magnitude / (float)deltaTime;
		}
	}

	public float totalSpeed {
		get {
			if(totalTime == 0)
				return 0;
			return totalDelta.magnitude / totalTime;
		}
	}

	public GESTURE_TYPE type;

	public TouchData lastTouchData {get;set;}
	private int updates {get;set;}

	public int RenewId() {
		id = TOUCHDATA_ID++;
		return id;
	}

	public TouchGesture(TouchData data) {
		id = data.id;
		positionHistory = new List<Vector2>();
		updates = 0;
		UpdateData(data);
	}

	public void UpdateData(TouchData data) {
		// A repeated sample with the same time is dropped, but a TOUCH_UP always passes so a
		// release is never lost. Because currentTime starts at 0, a non-up first sample with time
		// 0 is skipped in the constructor.
		if(data.time == currentTime && data.touchState != TouchState.TOUCH_UP)
			return;
		updates++;

		onStart = false;
		onEnd = false;
		onGestureStart = false;
		position = new Vector2(data.x, data.y);
		// deltaTime is measured from the update before this one.
		lastUpdateTime = currentTime;
		currentTime = data.time;
		if(data.touchState == TouchState.TOUCH_DOWN) {
			onStart = true;
			startPosition = position;
			positionHistory.Add(startPosition);
			// lastUpdateTime is reset as well, so deltaTime and currentSpeed are 0 on the down
			// frame.
			startTime = lastUpdateTime = data.time;
			isActive = true;
		}
		else if(data.touchState == TouchState.TOUCH_MOVE) {
			// A move arriving with no active touch starts the gesture here, without a down.
			if(!isActive) {
				onStart = true;
				startPosition = position;
				startTime = lastUpdateTime = data.time;
			}
			positionHistory.Add(position);
			isActive = true;
		}
		else if(data.touchState == TouchState.TOUCH_UP) {
			onEnd = true;
			isActive = false;
			endPosition = position;
			// If a release comes with no earlier down or move, totalDelta becomes zero, so the
			// touch reads as a tap.
			if(startPosition == Vector2.zero)
				startPosition = position;
		}

		// Once TAP or SWIPE is chosen, the type is never changed again.
		if(type == GESTURE_TYPE.NONE || type == GESTURE_TYPE.DOWN)
			DetectGestureType();
	}

	private void DetectGestureType() {
		if(onStart && type == GESTURE_TYPE.NONE) {
			type = GESTURE_TYPE.DOWN;
		}
		else {
			// The thresholds are squared inches: a tap is within 0.1 inch and a swipe is past
			// about 0.0707 inch. At 150 dpi that is about 15 px and 10.6 px.
			if(onEnd && totalRelativeDelta.sqrMagnitude <= 0.01f) {
				onGestureStart = true;
				type = GESTURE_TYPE.TAP;
			}
			else if(totalRelativeDelta.sqrMagnitude > 0.005f) {
				onGestureStart = true;
				type = GESTURE_TYPE.SWIPE;
			}
		}
	}

	public InputVO ToInputVO() {
		var vo = new InputVO();
		vo.position = position;
		vo.delta = currentDelta;
		vo.relativeDelta = vo.delta;
		// Unlike totalRelativeDelta, this divides by screen size rather than dpi, so 96 px on a
		// 1920 px width gives 0.05.
		vo.relativeDelta = new Vector2(vo.relativeDelta.x/Screen.width, vo.relativeDelta.y/Screen.height);
		vo.totalDelta = totalDelta;
		vo.onDown = onGestureStart;
		vo.onUp = onEnd;
		vo.zoomDelta = 0;

		// NONE has no case, so vo.type keeps its default value.
		switch(type) {
			case GESTURE_TYPE.SWIPE:
			vo.type = InputVO.INPUT_TYPE.DRAG;
			break;
			case GESTURE_TYPE.TAP:
			vo.type = InputVO.INPUT_TYPE.CLICK;
			break;
			case GESTURE_TYPE.HOLD:
			vo.type = InputVO.INPUT_TYPE.HOLD;
			break;
			case GESTURE_TYPE.DOWN:
			vo.type = InputVO.INPUT_TYPE.DOWN;
			break;
		}
		return vo;
	}

	public enum GESTURE_TYPE {
		NONE,
		TAP,
		SWIPE,
		DOWN,
		HOLD
	}
}
