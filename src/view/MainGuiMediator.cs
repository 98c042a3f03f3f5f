using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace view
{
	/// <summary>
	/// Mediator of the GUI root. Only what the model part calls and the delegates the panels use;
	/// the GUI part joins the panels.
	/// </summary>
	public class MainGuiMediator : Mediator, IMediator
	{
		public new const string NAME = "MainGuiMediator";

		public delegate void GuiEvent();
		public delegate void GuiEventBool(bool value);
		public delegate void GuiEventId(string id);
		public delegate void BuildSlotEvent(model.vo.island.BuildslotData data);

		public MainGuiMediator(object viewComponent) : base(NAME, viewComponent)
		{
		}

		/// <summary>
		/// Called by WorldProxy after it added a dynamic mission: the mission panels show
		/// WorldProxy.GetCurrentIslandMissions() again. The panels are not in the build yet.
		/// </summary>
		public void UpdateDynamicMission()
		{
		}
	}
}
