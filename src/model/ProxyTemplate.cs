/*
 * Minimal proxy registered as "ProxyTemplate", with no state or methods of its own.
 */
using PureMVC.Patterns;

namespace model
{
	public class ProxyTemplate : Proxy 
	{
		new public const string NAME = "ProxyTemplate";

		public ProxyTemplate() : base(NAME)
		{
			
		}
	}
}
