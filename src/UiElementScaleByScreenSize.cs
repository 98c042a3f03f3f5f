/*
 * Scales its GameObject by the physical screen height in centimetres and can also shift a target
 * transform by a matching amount. Awake reads Android DisplayMetrics through JNI into static
 * fields once per process, guarded by XDPI being 0. Update reapplies the scale whenever the pixel
 * height changes. The scale runs from minScale at 12 cm up to maxScale at 5 cm, so smaller screens
 * get larger elements.
 */
using UnityEngine;

public class UIElementScaleByScreenSize : MonoBehaviour {
	public float minScale = 1f, maxScale = 2f;
	public float minScaleScreenHeightCM = 12f, maxScaleScreenHeightCM = 5f;

	public bool offsetPosition = false;
	public Transform positionOffsetTarget;
	public Vector3 offsetMax = Vector2.zero;

	public static float screenHeightCM {
		// Pixels divided by dpi gives inches, and 2.54 converts to cm. For example, 1920 px at 400
		// ydpi is 4.8 in, or 12.19 cm.
		get { return HeightPixels / YDPI * 2.54f; }
	}

	public static float screenWidthCM {
		get { return WidthPixels / XDPI * 2.54f; }
	}

	public static float Density {
		get; protected set;
	}

	public static int DensityDPI {
		get; protected set;
	}

	static float XDPI, YDPI;
	Vector3 origTargetLclPos;

	public static float HeightPixels {
		get { return aHeightPixels; }
	}

	public static float WidthPixels {
		get { return aWidthPixels; }
	}

	void Awake() {
		// scale on screen height
		float scale = minScale + (maxScale-minScale) * Mathf.Clamp01 ( (screenHeightCM - minScaleScreenHeightCM)/ (maxScaleScreenHeightCM - minScaleScreenHeightCM));
		transform.localScale = Vector3.one * scale;
		if (positionOffsetTarget != null)
			origTargetLclPos = positionOffsetTarget.transform.localPosition;
		// XDPI is static, so only the first instance to wake queries Android, and later ones reuse
		// the stored values.
		if(XDPI == 0) {
			using(var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using(var DisplayMetrics = new AndroidJavaClass("android.util.DisplayMetrics")) {
					using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics")) {
						using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
							using (AndroidJavaObject windowManager = currentActivity.Call<AndroidJavaObject>("getWindowManager")) {
								using (AndroidJavaObject defaultDisplay = windowManager.Call<AndroidJavaObject> ("getDefaultDisplay")) {
									// getMetrics fills the DisplayMetrics object passed in, and
									// its fields are then read back one by one.
									defaultDisplay.Call ("getMetrics", metrics);
									Density = metrics.Get<float>("density");
									DensityDPI = metrics.Get<int>("densityDpi");
									aHeightPixels = metrics.Get<int>("heightPixels");
									aWidthPixels = metrics.Get<int>("widthPixels");
									XDPI = metrics.Get<float>("xdpi");
									YDPI = metrics.Get<float>("ydpi");
								}
							}
						}
					}
				}
			}
		}
	}

	void Start() {
	}

	float lastHeightPixels;
	/// <summary>
	/// lastHeightPixels starts at 0, so the first Update rescales and applies the offset whenever the
	/// height is non-zero; after that, only a change in pixel height triggers it.
	/// </summary>
	void Update() {
		if(lastHeightPixels != HeightPixels) {
			float normheight = Mathf.Clamp01 ( (screenHeightCM - minScaleScreenHeightCM)/ (maxScaleScreenHeightCM - minScaleScreenHeightCM));
			float scale = minScale + (maxScale-minScale) * normheight;
			transform.localScale = Vector3.one * scale;
			if (offsetPosition && positionOffsetTarget != null)
				positionOffsetTarget.transform.localPosition = origTargetLclPos + offsetMax * normheight;
			lastHeightPixels = HeightPixels;
		}
	}

	static float aHeightPixels = 0;
	static float aWidthPixels = 0;
}
