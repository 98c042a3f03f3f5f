/*
 * Empty proxy registered under the name "PageDataProxy", holding no state.
 */
using PureMVC.Patterns;
using Scripts.Core.helpers;
using UnityEngine;

namespace model
{
	public class PageDataProxy : Proxy
	{
		new public const string NAME = "PageDataProxy";

		public PageDataProxy() : base(NAME)
		{
		}
	}
}
