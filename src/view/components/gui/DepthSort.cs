using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace view.components.gui
{
	/// <summary>
	/// Keeps the widgets of a window together in depth: UpdateDepth moves all of them so the
	/// lowest sits at the given depth, keeping their order. Widgets made at run time are
	/// registered with AddChild, also when they are not under the window.
	/// </summary>
	public class DepthSort : MonoBehaviour
	{
		private List<UIWidget> children = new List<UIWidget>();
		private bool hasBase;
		private int baseDepth;

		public void UpdateDepth(int depth)
		{
			int shift = depth - GetBase();
			foreach (UIWidget widget in GetWidgets())
			{
				widget.depth += shift;
			}
			baseDepth = depth;
		}

		/// <summary>
		/// The widget goes on top of the window.
		/// </summary>
		public void AddChild(UIWidget widget)
		{
			AddChild(widget, GetWidgets().Where(w => w != widget).Select(w => w.depth).DefaultIfEmpty(GetBase() - 1).Max() + 1 - GetBase());
		}

		public void AddChild(UIWidget widget, int relativeDepth)
		{
			int depthBase = GetBase();
			if (!children.Contains(widget))
			{
				children.Add(widget);
			}
			widget.depth = depthBase + relativeDepth;
		}

		/// <summary>
		/// The lowest depth of the window's widgets when first asked.
		/// </summary>
		private int GetBase()
		{
			if (!hasBase)
			{
				hasBase = true;
				baseDepth = GetWidgets().Select(w => w.depth).DefaultIfEmpty(0).Min();
			}
			return baseDepth;
		}

		private List<UIWidget> GetWidgets()
		{
			children.RemoveAll(w => w == null);
			return GetComponentsInChildren<UIWidget>(true).Union(children).ToList();
		}
	}
}
