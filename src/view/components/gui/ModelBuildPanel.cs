/*
 * Finds the child BuildButton named "SwitchButton" on wake and, on each press, raises
 * OnShowCurrentSlotModels with whatever slot data was last assigned to currentBuildslotData.
 */
using System.Linq;
using UnityEngine;
using view.components.gui;
using model.vo.island;

namespace view.components.gui
{
	public class ModelBuildPanel : MonoBehaviour
	{
		public event MainGuiMediator.BuildSlotEvent OnShowCurrentSlotModels;
		
		public BuildslotData currentBuildslotData {get;set;}
		
		// Use this for initialization
		public virtual void Awake ()
		{
			// First throws if no such child is found, and GetComponentsInChildren skips inactive
			// children by default.
			var switchButton = GetComponentsInChildren<BuildButton>().Where(b => b.name == "SwitchButton").First();
			switchButton.OnPress += OnSwitchButton;
		}
		
		private void OnSwitchButton(string id)
		{
			if(OnShowCurrentSlotModels != null) OnShowCurrentSlotModels(currentBuildslotData);
		}
	}
}
