/*
 * Polls touch points from the WinTouchPlugin2 native library every frame into TouchData objects.
 * Start shuts the plugin down and then initializes it with windowName. Update retries
 * initialization while it fails, then copies each point into the list. The touch count is cached
 * in static fields, so GetTouchCount calls the plugin at most once per frame until LateUpdate
 * clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using input;

[ExecuteInEditMode]
public class WinTouch : MonoBehaviour {
	public string windowName;
	private List<TouchData> points = new List<TouchData>();
	private TouchData touchData;

	private static bool initialized = false;
	private static bool numPointsRetrivedThisFrame = false;
	private static int numTouch = 0;
	private System.IntPtr foregroundWindowHandle;

	//DLL IMPORTS
	[DllImport("WinTouchPlugin2", EntryPoint="Initialize", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
	static extern int Initialize(string Str);

	[DllImport ("WinTouchPlugin2")]
	static extern int InitializeHWNDChild(System.IntPtr handle);

	[DllImport("WinTouchPlugin2")]
	static extern int GetTouchPointCount();

	[DllImport("WinTouchPlugin2")]
	static extern void RemoveTouchPoint(int id);

	[DllImport("WinTouchPlugin2")]
	static extern void ShutDown();

	[DllImport("WinTouchPlugin2")]
	public static extern void GetTouchPoint(int i,TouchData n);

	public static int GetTouchCount() {
		if(!numPointsRetrivedThisFrame) {
			numTouch = GetTouchPointCount();
			numPointsRetrivedThisFrame = true;
		}
		return numTouch;
	}

	public static bool IsInitialized() {
		return initialized;
	}

	void Awake() {
	}

	void Start() {
		initialized = false;
		var rs = -10;
		// Shutting down first means Initialize always begins from a shut-down plugin state.
		ShutDown();
		rs = Initialize(windowName);
		if(rs >= 0)
			initialized = true;
	}

	void OnDestroy() {
		if(initialized)
			ShutDown();
	}

	void Update() {
		if(!initialized) {
			var rs = -1;
			rs = Initialize(windowName);
			if(rs >= 0)
				initialized = true;
		}
		points.Clear();

		numTouch = GetTouchCount();
		for (int i = 0; i < numTouch; i++)
		{
			touchData = new TouchData();
			// The plugin writes into the fields of the object passed in, which relies on
			// TouchData's sequential, packed layout.
			GetTouchPoint (i, touchData);
			points.Add (touchData);
		}
	}

	void LateUpdate() {
		// LateUpdate runs after every Update, so the next frame's first GetTouchCount queries the
		// plugin again.
		numPointsRetrivedThisFrame = false;
	}
}
