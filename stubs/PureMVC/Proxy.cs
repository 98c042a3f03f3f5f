// Stand-in for the PureMVC framework: base class of the game's proxies (model side).
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	public class Proxy : Notifier, IProxy
	{
		public const string NAME = "Proxy";

		private readonly string m_proxyName;

		public Proxy(string proxyName) : this(proxyName, null) { }

		public Proxy(string proxyName, object data)
		{
			m_proxyName = proxyName ?? NAME;
			Data = data;
		}

		public string ProxyName { get { return m_proxyName; } }
		public object Data { get; set; }

		public virtual void OnRegister() { }
		public virtual void OnRemove() { }
	}
}
