/*
 * Mediator for the front page scene: on "onSceneChanged" it has the Frontpage component on its
 * scene root set the scene up, and on removal it drops that root.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using view.components.frontpage;

namespace view
{
	/// <summary>
	/// Mediator of the front page scene; the front page's panels belong to the MainGuiMediator.
	/// </summary>
	public class FrontpageMediator : Mediator
	{
		public new const string NAME = "FrontpageMediator";

		/// <summary>
		/// viewComponent must be a GameObject carrying a Frontpage, or the scene change hits a null
		/// reference.
		/// </summary>
		public FrontpageMediator(object viewComponent):base(NAME, viewComponent)
		{

		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> notificationInterest = new List<string>();
			notificationInterest.Add("onSceneChanged");

			return notificationInterest;
		}

		public override void HandleNotification(INotification note)
		{
			switch (note.Name)
			{
				case "onSceneChanged":
					(ViewComponent as GameObject).GetComponent<Frontpage>().InitializeScene();
					break;
			}
		}

		public override void OnRemove()
		{
			ViewComponent = null;
		}
	}
}
