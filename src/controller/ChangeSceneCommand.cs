using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;
using model.vo;

namespace controller
{
	/// <summary>
	/// Loads the scene of the sitemap id in the body (ChangeSceneVO). An island id first becomes the
	/// current island, so its models and sounds are the ones loaded.
	/// </summary>
	public class ChangeSceneCommand : SimpleCommand
	{
		public override void Execute(INotification notification)
		{
			string sceneId = (notification.Body as ChangeSceneVO).SceneId;

			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
			if (worldProxy.GetAllIslandIds().Contains(sceneId) && worldProxy.currentIslandId != sceneId)
			{
				worldProxy.SetCurrentIsland(sceneId);
			}

			Facade.RetrieveProxy<NavigationProxy>().LoadScene(sceneId);
		}
	}
}
