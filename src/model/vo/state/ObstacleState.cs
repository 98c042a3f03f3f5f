/*
 * Holds one obstacle's id, lock and cleared flags and required model, plus a dynamic flag with the
 * model id and position it uses.
 */
using UnityEngine;

namespace model.vo.state
{
    public class ObstacleState
    {
        public ObstacleState() { }

		public string id { get; set; }

		public bool isLocked { get; set; }

		public bool isCleared { get; set; }

        public string modelRequired { get; set; }

        // dynamic
		public bool isDynamic { get; set; }

		public string modelId { get; set; }

		public Vector3 position { get; set; }
    }
}
