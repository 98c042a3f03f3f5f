/*
 * Holds one placed microbuild: its id, model id, position, rotation and the ids of the build slots
 * it connects to.
 */
using System.Collections.Generic;
using UnityEngine;

namespace model.vo.state
{
    public class MicrobuildState
    {
        public MicrobuildState() { }

		public string id { get; set; }

		public List<string> connectedBuildSlotIds { get; set; }

		public string modelId { get; set; }

		public Vector3 position { get; set; }

		public Quaternion rotation { get; set; }
    }
}
