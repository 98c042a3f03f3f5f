using System.Collections.Generic;
using UnityEngine;

using model.vo.legomodel;
using model.vo.state;

namespace model.vo.island {
	/// <summary>
	/// A micro build placed on an island, with the build slots it stands near enough to count for.
	/// </summary>
	public class MicrobuildData {

		public MicrobuildData(MicrobuildState state, ModelGameData modelGameData) {
			id = state.id;
			this.modelGameData = modelGameData;
			position = state.position;
			rotation = state.rotation;
			connectedBuildSlotIds = state.connectedBuildSlotIds ?? new List<string>();
		}

		public MicrobuildState GetState() {
			MicrobuildState state = new MicrobuildState();
			state.id = id;
			state.modelId = modelGameData.id;
			state.position = position;
			state.rotation = rotation;
			state.connectedBuildSlotIds = connectedBuildSlotIds;
			return state;
		}

		public string id { get; set; }
		public ModelGameData modelGameData { get; set; }
		public List<string> connectedBuildSlotIds { get; set; }
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; }

	}
}
