/*
 * Snapshots a camera placement: its CameraHolder state, world position and two rotations, rail
 * position, zoom level, roaming offset, and the island area both by id and as a component
 * reference.
 */
#region Using Directives

using UnityEngine;

#endregion

namespace model.vo
{
    public class CameraPositionVO
    {
        #region Public
        public CameraPositionVO ()
        {
        }

        public CameraHolder.CAMERA_STATE state{
            get;
            set;
        }

        public Vector3 worldPosition{
            get;
            set;
        }

        public Quaternion worldRotation{
            get;
            set;
        }

        public Quaternion cameraWorldRotation{
            get;
            set;
        }

        public float railPosition{
            get;
            set;
        }

        public float zoomLevel{
            get;
            set;
        }
        
        public Vector3 roamingOffset{
            get;
            set;
        }

        /// <summary>
        /// areaId and area are separate properties, and nothing here keeps them in step, so whoever
        /// fills this object sets each one.
        /// </summary>
        public string areaId{
            get;
            set;
        }
        
        public view.components.island.IslandArea area{
            get;
            set;
        }
        #endregion
    }
}
