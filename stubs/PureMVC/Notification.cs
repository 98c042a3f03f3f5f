// Stand-in for the PureMVC framework: the message a facade delivers to commands and mediators.
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	public class Notification : INotification
	{
		private readonly string m_name;

		public Notification(string name) : this(name, null, null) { }

		public Notification(string name, object body) : this(name, body, null) { }

		public Notification(string name, object body, string type)
		{
			m_name = name;
			Body = body;
			Type = type;
		}

		public string Name { get { return m_name; } }
		public object Body { get; set; }
		public string Type { get; set; }

		public override string ToString()
		{
			return "Notification " + m_name + " (type " + Type + ")";
		}
	}
}
