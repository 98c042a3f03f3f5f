// Stand-in for NGUI (NGUITools): written for this game, not the library.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Instantiates prefab under parent with a reset local transform, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Attach(go, parent);
		return go;
	}

	/// <summary>
	/// A new child of go holding a T, drawn above the widgets already under go.
	/// </summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
		{
			if (w.depth >= depth) depth = w.depth + 1;
		}
		GameObject child = new GameObject(typeof(T).Name);
		Attach(child, go);
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	private static void Attach(GameObject child, GameObject parent)
	{
		child.layer = parent.layer;
		Transform t = child.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}
}
