// Stand-in for NGUI (controls and input): written for this game, not the library. Controls hold
// their values; UICamera sends mouse presses and one-finger touches to fallThrough, as nothing here
// has a widget to hit.
using System;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	private bool hasDefaultColor;
	private Color mDefaultColor;

	/// <summary>The tween target's widget colour when first asked, unless set.</summary>
	public Color defaultColor
	{
		get
		{
			if (!hasDefaultColor)
			{
				UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
				defaultColor = w != null ? w.color : Color.white;
			}
			return mDefaultColor;
		}
		set { mDefaultColor = value; hasDefaultColor = true; }
	}

	void Awake()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
	}
}

/// <summary>Its inspector callbacks are not modelled; tests call the handlers directly.</summary>
public class UIEventTrigger : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour { }

public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public float alpha = 1f;
	private float mValue = 1f;

	/// <summary>Kept between 0 and 1.</summary>
	public float value
	{
		get { return mValue; }
		set { mValue = Math.Clamp(value, 0f, 1f); }
	}
}

public class UIScrollBar : UIProgressBar { }

public class UIScrollView : MonoBehaviour
{
	/// <summary>No drag is simulated.</summary>
	public bool isDragging;
	/// <summary>The scroll amount last set (0,0 = start).</summary>
	public Vector2 dragAmount;

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		dragAmount = new Vector2(x, y);
	}

	public void ResetPosition()
	{
		dragAmount = Vector2.zero;
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

public class UICamera : MonoBehaviour
{
	/// <summary>Receives the presses that hit no widget.</summary>
	public static GameObject fallThrough;

	void Update()
	{
		if (fallThrough == null) return;
		// A one-finger touch is pressed and let go as the left button is.
		TouchPhase finger = Input.touchCount == 1 ? Input.GetTouch(0).phase : TouchPhase.Stationary;
		if (Input.GetMouseButtonDown(0) || finger == TouchPhase.Began) fallThrough.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (Input.GetMouseButtonUp(0) || finger == TouchPhase.Ended || finger == TouchPhase.Canceled) fallThrough.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}
}
