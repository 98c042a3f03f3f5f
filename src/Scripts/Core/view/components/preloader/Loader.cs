/*
 * Runs the inherited SceneRoot initialisation from Unity's Awake, when the object loads.
 */
namespace Scripts.Core.view.components.preloader
{
	public class Loader : SceneRoot, ISceneRoot
	{
		public void Awake()
		{
			base.Init();
		}
	}
}
