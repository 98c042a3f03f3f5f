using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;

namespace controller
{
    /// <summary>
    /// Starts a build named by a BuildActionVO: a new model on a build slot, the repair of the
    /// model on a broken slot, or a micro build at a spot near the slot. The price is paid now (Back
    /// in the builder refunds it), the island camera's position is kept for the way back, and the
    /// builder scene opens.
    /// </summary>
    public class ModelBuildCommand : SimpleCommand
    {
        public const string BUILDER_SCENE = "ModelBuilder";

        public override void Execute(INotification notification)
        {
            BuildActionVO action = notification.Body as BuildActionVO;
            BuildStateProxy buildState = Facade.RetrieveProxy<BuildStateProxy>();
            BuildslotData slot = Facade.RetrieveProxy<WorldProxy>().currentIsland.GetBuildSlotData(action.buildSlotId);
            // A broken slot is repaired with the model it holds; only its broken modules are built.
            bool repair = slot != null && slot.isBroken;
            ModelGameData model = repair ? slot.modelGameData : Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData(action.modelType);

            buildState.currentModelId = model.id;
            buildState.repairCount = repair ? slot.brokenModules : 0;
            buildState.isMicroBuild = model.category == ModelEnum.CATEGORY.MICROBUILD;
            buildState.currentBuildSlotId = buildState.isMicroBuild ? null : action.buildSlotId;
            buildState.currentConnectedBuildSlotId = buildState.isMicroBuild ? action.buildSlotId : null;
            buildState.buildWorldPosition = action.worldPosition;

            CameraHolder islandCamera = Object.FindObjectOfType<CameraHolder>();
            if (islandCamera != null)
                buildState.islandCameraPosition = islandCamera.GetCameraPosition();

            Facade.RetrieveProxy<EconomyProxy>().UseBricks(model.price);

            ChangeSceneVO change = new ChangeSceneVO();
            change.SceneId = BUILDER_SCENE;
            SendNotification("changeScene", change);
        }
    }
}
