using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;

namespace controller
{
	/// <summary>
	/// The game's tick ("timer_update", every 2 seconds): while an island scene is on, the world may
	/// hand out a new dynamic mission. Off an island it does nothing.
	/// </summary>
	public class TimerUpdateCommand : SimpleCommand
	{
		public override void Execute(INotification notification)
		{
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
			string sceneId = Facade.RetrieveProxy<NavigationProxy>().GetCurrentScene();
			if (sceneId != string.Empty && sceneId == worldProxy.currentIslandId)
			{
				worldProxy.CheckDynamicMissions();
			}
		}
	}
}
