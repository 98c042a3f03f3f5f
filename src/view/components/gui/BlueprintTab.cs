using UnityEngine;

namespace view.components.gui
{
	/// <summary>
	/// Category tab of the blueprint window; its UIEventTrigger calls UIEventTriggerOnClick.
	/// </summary>
	public class BlueprintTab : MonoBehaviour
	{
		public delegate void TabEvent(ModelEnum.CATEGORY category);

		public ModelEnum.CATEGORY category;

		public event TabEvent OnRelease;

		/// <summary>
		/// The selected tab is drawn in full colour, the others dimmed.
		/// </summary>
		public void setSelected(bool selected)
		{
			GetComponent<UIWidget>().color = selected ? Color.white : Color.grey;
		}

		public void UIEventTriggerOnClick()
		{
			if (OnRelease != null)
			{
				OnRelease(category);
			}
		}
	}
}
