using UnityEngine;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using model;
using view.components.gui;

namespace view {
	public class MainGuiMediator : Mediator, IMediator {
		new public const string NAME = "MainGuiMediator";

		public delegate void GuiEvent();
		public delegate void GuiEventBool(bool value);
		public delegate void GuiEventId(string id);
		public delegate void BuildSlotEvent(model.vo.island.BuildslotData data);

		public MainGuiMediator(object viewComponent)
			: base(NAME, viewComponent) {
			RegisterAccount();
		}

		/// <summary>
		/// Called by WorldProxy after it added a dynamic mission: the mission panels show
		/// WorldProxy.GetCurrentIslandMissions() again. The panels are not in the build yet.
		/// </summary>
		public void UpdateDynamicMission()
		{
		}

		#region Account
		private FrontpagePanel accountFrontpage;
		private ParentsPanel parentsPanel;

		/// <summary>
		/// Joins the account objects to the GUI. ExternalLoadInterface raises five of its events
		/// without a null check, so all six are subscribed here, before CapeLegoID sends anything.
		/// </summary>
		private void RegisterAccount() {
			GameObject root = ViewComponent as GameObject;
			accountFrontpage = root.GetComponentInChildren<FrontpagePanel>(true);
			parentsPanel = root.GetComponentInChildren<ParentsPanel>(true);

			ExternalLoadInterface external = Object.FindObjectOfType<ExternalLoadInterface>();
			if (external != null) {
				external.OnExternalLoadDone += HandleOnExternalLoadDone;
				external.OnLoggedIn += HandleOnLoggedIn;
				external.OnLoggedOut += HandleOnLoggedOut;
				external.OnLogInCanceled += HandleOnLogInCanceled;
				external.OnEndpointSettingsReady += HandleOnEndpointSettingsReady;
				external.OnEnableFrontpageButtons += HandleOnEnableFrontpageButtons;
			}
			if (parentsPanel != null) {
				parentsPanel.OnEnableFrontPagePanel += HandleOnEnableFrontPagePanel;
			}
			if (accountFrontpage != null) {
				accountFrontpage.OnEnableParentsButton += HandleOnEnableParentsButton;
			}
		}

		/// <summary>
		/// True when the front page is showing; its fields are filled in its Awake, so a hidden
		/// panel that never woke is left alone.
		/// </summary>
		private bool FrontpageShown {
			get { return accountFrontpage != null && accountFrontpage.gameObject.activeInHierarchy; }
		}

		private void HandleOnExternalLoadDone() {
		}

		private void HandleOnLoggedIn() {
			if (FrontpageShown) accountFrontpage.LoggedIn();
		}

		private void HandleOnLoggedOut() {
			if (FrontpageShown) accountFrontpage.LoggedOut();
		}

		private void HandleOnLogInCanceled() {
			if (FrontpageShown) accountFrontpage.CancelLogIn();
		}

		private void HandleOnEnableFrontpageButtons() {
			if (FrontpageShown) accountFrontpage.enableButtons(true);
		}

		private void HandleOnEndpointSettingsReady() {
		}

		private void HandleOnEnableFrontPagePanel(bool enable) {
			if (FrontpageShown) accountFrontpage.enableButtons(enable);
		}

		private void HandleOnEnableParentsButton(bool enable) {
			if (parentsPanel != null && parentsPanel.gameObject.activeInHierarchy) parentsPanel.enableParentsButton(enable);
		}
		#endregion
	}
}
