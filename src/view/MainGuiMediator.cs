using UnityEngine;

using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace view {
	public class MainGuiMediator : Mediator, IMediator {
		new public const string NAME = "MainGuiMediator";

		public delegate void GuiEvent();
		public delegate void GuiEventBool(bool value);
		public delegate void GuiEventId(string id);

		public MainGuiMediator(object viewComponent)
			: base(NAME, viewComponent) {
		}
	}
}
