/*
 * Carries the id of the scene to change to.
 */
namespace model.vo
{
    public class ChangeSceneVO
    {
        #region Public
        public ChangeSceneVO ()
        {
        }

        public string SceneId{
            get;
            set;
        }
        #endregion
    }
}
