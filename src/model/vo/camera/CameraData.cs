#region Using Directives
using UnityEngine;
using view.components.island;

#endregion

namespace model.vo.camera
{
    /// <summary>
    /// Holds a path of world positions for the camera, with a look-at path.
    /// </summary>
    public class CameraData
    {
        #region Public
        /// <summary>
        /// path and lookPath are expected to line up index by index, one look-at vector per camera
        /// position.
        /// </summary>
        public CameraData ()
        {
        }

        /// <summary>
        /// Gets or sets the worldspace position for the camera.
        /// </summary>
        /// <value>The position.</value>
        public Vector3[] path {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the rotation for the camera, as a look-at-vector for each camera position.
        /// </summary>
        /// <value>The transform.</value>
        public Vector3[] lookPath {
            get;
            set;
        }
        #endregion

    }
}
