// Stand-in for the PureMVC framework: the interfaces the game's proxies, mediators and commands use,
// with the generic look-ups this project adds to IFacade.
using System.Collections.Generic;

namespace PureMVC.Interfaces
{
	public interface INotification
	{
		string Name { get; }
		object Body { get; set; }
		string Type { get; set; }
	}

	public interface INotifier
	{
		void SendNotification(string notificationName);
		void SendNotification(string notificationName, object body);
		void SendNotification(string notificationName, object body, string type);
	}

	public interface ICommand
	{
		void Execute(INotification notification);
	}

	public interface IProxy
	{
		string ProxyName { get; }
		object Data { get; set; }
		void OnRegister();
		void OnRemove();
	}

	public interface IMediator
	{
		string MediatorName { get; }
		object ViewComponent { get; set; }
		IList<string> ListNotificationInterests();
		void HandleNotification(INotification notification);
		void OnRegister();
		void OnRemove();
	}

	/// <summary>
	/// Unlike PureMVC's IFacade, this one has no RemoveProxy, RemoveCommand, HasCommand or
	/// NotifyObservers, so NotifyObservers can be reached only through the Facade class.
	/// </summary>
	public interface IFacade : INotifier
	{
		void RegisterProxy(IProxy proxy);
		IProxy RetrieveProxy(string proxyName);
		T RetrieveProxy<T>() where T : class, IProxy;
		T RetrieveProxy<T>(string proxyName) where T : class, IProxy;
		bool HasProxy(string proxyName);

		void RegisterCommand(string notificationName, System.Type commandType);

		void RegisterMediator(IMediator mediator);
		IMediator RetrieveMediator(string mediatorName);
		T RetrieveMediator<T>() where T : class, IMediator;
		IMediator RemoveMediator(string mediatorName);
		bool HasMediator(string mediatorName);
	}
}
