// Stand-in for the PureMVC framework: base class of the game's mediators (view side).
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	public class Mediator : Notifier, IMediator
	{
		public const string NAME = "Mediator";

		private readonly string m_mediatorName;

		public Mediator(string mediatorName, object viewComponent)
		{
			m_mediatorName = mediatorName ?? NAME;
			ViewComponent = viewComponent;
		}

		public string MediatorName { get { return m_mediatorName; } }
		public object ViewComponent { get; set; }

		public virtual IList<string> ListNotificationInterests()
		{
			return new List<string>();
		}

		public virtual void HandleNotification(INotification notification) { }
		public virtual void OnRegister() { }
		public virtual void OnRemove() { }
	}
}
