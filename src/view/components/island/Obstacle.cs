/*
 * Holds a model placed on an obstacle, plus the id of the current clearing model and the model's
 * height. AddModel moves the model to the obstacle's position and rotation and measures its height
 * through ModelFactory; RemoveModel clears the id, destroys the model only if flagged, and drops
 * the reference.
 */
using UnityEngine;

namespace view.components.island
{
    /// <summary>
    /// Attached to obstacles in the world. Contains reference to the area id.
    /// </summary>
    public class Obstacle : MonoBehaviour
    {

        //(obstacles.xml->id)
        public string id;
        public GameObject model;
        public bool isActive;
        //in case of obstacle wagons are destroyed on remove
        private bool destroyOnRemove;
        public string areaId { get; set; }

        private Transform oldParent;
        private float modelHeight;

        public string currentClearingModel { get; set;}

        public void Awake()
        {
        }

        public void AddModel(GameObject model, string id, bool destroyOnRemove)
        {
            this.destroyOnRemove = destroyOnRemove;
            this.model = model;
            currentClearingModel = id;
            model.transform.position = transform.position;
            model.transform.rotation = transform.rotation;
            modelHeight = ModelFactory.GetBounds(model).size.y;
        }

        public void RemoveModel()
        {
            currentClearingModel = string.Empty;

            if (destroyOnRemove)
            {
                Destroy(this.model);
            }
            // Nulling the reference makes HasModel false even when the model object is left in the
            // scene.
            this.model = null;
        }

        public bool HasModel()
        {
            return this.model != null;
        }

        public float GetModelHeight()
        {
            // The stored height is not reset by RemoveModel, so this check is what returns 0
            // without a model.
            if (!HasModel())
            {
                return 0;
            }
            return modelHeight;
        }
    }
}
