// Stand-in for the PureMVC framework: the singleton facade holding proxies, mediators and the
// command map, delivering each notification to its command and every interested mediator.
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	/// <summary>
	/// Unlike PureMVC's Facade, which hands its work to separate Model, View and Controller
	/// singletons, this one keeps proxies, mediators and commands in its own dictionaries and has
	/// no RemoveProxy, RemoveCommand or HasCommand.
	/// </summary>
	public class Facade : IFacade
	{
		protected static IFacade m_instance;
		protected static readonly object m_staticSyncRoot = new object();

		// An observer is a command mapping (context = the command map) or a registered mediator.
		private class Observer
		{
			public object Context;
			public Action<INotification> Notify;
		}

		/// <summary>
		/// These maps are used without locks, whereas PureMVC guards its maps with a lock; here
		/// only the Instance getter takes one.
		/// </summary>
		private readonly Dictionary<string, IProxy> m_proxies = new Dictionary<string, IProxy>();
		private readonly Dictionary<string, IMediator> m_mediators = new Dictionary<string, IMediator>();
		private readonly Dictionary<string, Type> m_commands = new Dictionary<string, Type>();
		private readonly Dictionary<string, List<Observer>> m_observers = new Dictionary<string, List<Observer>>();

		protected Facade()
		{
			InitializeFacade();
		}

		public static IFacade Instance
		{
			get
			{
				if (m_instance == null)
				{
					lock (m_staticSyncRoot)
					{
						if (m_instance == null)
							m_instance = new Facade();
					}
				}
				return m_instance;
			}
		}

		// Stand-in test hook (not in the game's API): forget the singleton so a test starts over.
		public static void Reset()
		{
			m_instance = null;
		}

		protected virtual void InitializeFacade()
		{
			InitializeModel();
			InitializeController();
			InitializeView();
		}

		/// <summary>
		/// These are empty in this stub, whereas PureMVC's versions fetch the Model, View and
		/// Controller singletons. Since all state lives on the instance, a facade built after Reset
		/// starts with no proxies, mediators or commands.
		/// </summary>
		protected virtual void InitializeModel() { }
		protected virtual void InitializeController() { }
		protected virtual void InitializeView() { }

		#region Proxies

		public virtual void RegisterProxy(IProxy proxy)
		{
			m_proxies[proxy.ProxyName] = proxy;
			proxy.OnRegister();
		}

		public virtual IProxy RetrieveProxy(string proxyName)
		{
			IProxy proxy;
			return m_proxies.TryGetValue(proxyName, out proxy) ? proxy : null;
		}

		public T RetrieveProxy<T>() where T : class, IProxy
		{
			return RetrieveProxy(typeof(T).Name) as T;
		}

		public T RetrieveProxy<T>(string proxyName) where T : class, IProxy
		{
			return RetrieveProxy(proxyName) as T;
		}

		public virtual bool HasProxy(string proxyName)
		{
			return m_proxies.ContainsKey(proxyName);
		}

		#endregion

		#region Commands

		public virtual void RegisterCommand(string notificationName, Type commandType)
		{
			if (!m_commands.ContainsKey(notificationName))
				AddObserver(notificationName, m_commands, ExecuteCommand);
			m_commands[notificationName] = commandType;
		}

		// A new command instance per notification, as the command map holds types only.
		private void ExecuteCommand(INotification notification)
		{
			Type commandType;
			if (!m_commands.TryGetValue(notification.Name, out commandType))
				return;
			ICommand command = Activator.CreateInstance(commandType) as ICommand;
			if (command != null)
				command.Execute(notification);
		}

		#endregion

		#region Mediators

		public virtual void RegisterMediator(IMediator mediator)
		{
			if (m_mediators.ContainsKey(mediator.MediatorName))
				return;
			m_mediators[mediator.MediatorName] = mediator;
			IList<string> interests = mediator.ListNotificationInterests();
			if (interests != null)
			{
				foreach (string name in interests)
					AddObserver(name, mediator, mediator.HandleNotification);
			}
			mediator.OnRegister();
		}

		public virtual IMediator RetrieveMediator(string mediatorName)
		{
			IMediator mediator;
			return m_mediators.TryGetValue(mediatorName, out mediator) ? mediator : null;
		}

		public T RetrieveMediator<T>() where T : class, IMediator
		{
			return RetrieveMediator(typeof(T).Name) as T;
		}

		public virtual IMediator RemoveMediator(string mediatorName)
		{
			IMediator mediator = RetrieveMediator(mediatorName);
			if (mediator != null)
			{
				foreach (string name in new List<string>(m_observers.Keys))
					RemoveObserver(name, mediator);
				m_mediators.Remove(mediatorName);
				mediator.OnRemove();
			}
			return mediator;
		}

		public virtual bool HasMediator(string mediatorName)
		{
			return m_mediators.ContainsKey(mediatorName);
		}

		#endregion

		#region Notifications

		public virtual void SendNotification(string notificationName)
		{
			NotifyObservers(new Notification(notificationName));
		}

		public virtual void SendNotification(string notificationName, object body)
		{
			NotifyObservers(new Notification(notificationName, body));
		}

		public virtual void SendNotification(string notificationName, object body, string type)
		{
			NotifyObservers(new Notification(notificationName, body, type));
		}

		// Observers are called in registration order from a copy, so handlers may register or remove
		// mediators and commands while a notification is delivered.
		public virtual void NotifyObservers(INotification notification)
		{
			List<Observer> observers;
			if (!m_observers.TryGetValue(notification.Name, out observers))
				return;
			foreach (Observer observer in observers.ToArray())
				observer.Notify(notification);
		}

		private void AddObserver(string notificationName, object context, Action<INotification> notify)
		{
			List<Observer> observers;
			if (!m_observers.TryGetValue(notificationName, out observers))
				m_observers[notificationName] = observers = new List<Observer>();
			observers.Add(new Observer { Context = context, Notify = notify });
		}

		private void RemoveObserver(string notificationName, object context)
		{
			List<Observer> observers;
			if (!m_observers.TryGetValue(notificationName, out observers))
				return;
			observers.RemoveAll(o => o.Context == context);
			if (observers.Count == 0)
				m_observers.Remove(notificationName);
		}

		#endregion
	}
}
