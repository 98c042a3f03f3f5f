/*
 * Names, by id, the scene to tear down.
 */
namespace model.vo
{
    public class SceneTearDownVO
    {
        #region Public
        public SceneTearDownVO ()
        {
        }

        public string sceneId{
            get;
            set;
        }
        #endregion
    }
}
