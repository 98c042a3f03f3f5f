using UnityEngine;

namespace model.vo
{
    /// <summary>
    /// Names a model type and the build slot it targets; a micro build also names the spot it goes to.
    /// </summary>
    public class BuildActionVO
    {
        #region Public
        public BuildActionVO ()
        {
        }

        public string modelType{
            get;
            set;
        }

        public string buildSlotId{
            get;
            set;
        }

        public Vector3 worldPosition{
            get;
            set;
        }
        #endregion
    }
}
