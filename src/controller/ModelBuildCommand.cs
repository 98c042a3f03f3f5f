using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace controller
{
	/// <summary>
	/// Prepares a build and opens the builder. Minimal: the builder part writes it.
	/// </summary>
	public class ModelBuildCommand : SimpleCommand
	{
		public override void Execute(INotification notification)
		{
		}
	}
}
