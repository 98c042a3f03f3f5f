using PureMVC.Patterns;
using UnityEngine;
using model.vo;

namespace model
{
    /// <summary>
    /// Holds the current build target, build slots and camera settings shared between build and
    /// island views.
    /// </summary>
    public class BuildStateProxy : Proxy
    {
        public new const string NAME = "BuildStateProxy";

        public int repairCount { get; set; }
        public string currentModelId { get; set; }
        public bool isMicroBuild { get; set; }
        public Vector3 buildWorldPosition { get; set; }
        public string currentBuildSlotId { get; set; }
        public string currentConnectedBuildSlotId { get; set; }
        /// <summary>
        /// This is stored so we can return to the placement of the island.
        /// </summary>
        public CameraPositionVO islandCameraPosition { get; set; }

        /// <summary>
        /// How far should the camera be positioned from the BuildSlot.
        /// </summary>
        public Vector3 buildCameraOffset { get; set; }
        /// <summary>
        /// How much around the X, Y, Z axis should the camera rotate
        /// </summary>
        public Vector3 buildCameraRotationOffset { get; set; }


        public BuildStateProxy() : base(NAME)
        {
            ResetCameraPositionVO();

            // Editor tests start with a preset model only when one is configured.
            if(Config.isEditorTest)
                if (Config.DEBUG_MODEL != null)
                    currentModelId = Config.DEBUG_MODEL;
        }

        /// <summary>
        /// Puts the island camera back at rail position 0 and zoom level 1, the view used when
        /// returning to the island.
        /// </summary>
        public void ResetCameraPositionVO()
        {
            islandCameraPosition = new CameraPositionVO();
            islandCameraPosition.railPosition = 0;
            islandCameraPosition.zoomLevel = 1;
        }
    }
}
