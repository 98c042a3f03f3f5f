using UnityEngine;
using System.Xml.Linq;

using model.vo.state;

namespace model.vo.island {
	/// <summary>
	/// Obstacle on an island: its id matches the Obstacle in the scene, its model id is the kind
	/// (Grass, Rubble or Rock) and model-required the creature that clears it (by default the one
	/// ObstacleEnum names). Obstacles from the XML start locked; dynamic ones are made from a state.
	/// </summary>
	public class ObstacleData {

		public ObstacleData(XElement data) {
			id = data.AttributeValueOrDefault("id");
			modelId = data.AttributeValueOrDefault("model-id");
			modelRequired = data.AttributeValueOrDefault("model-required", ObstacleEnum.GetModelRequired(modelId));
			isLocked = true;
			position = Vector3.zero;
		}

		public ObstacleData(ObstacleState state) {
			id = state.id;
			SetState(state);
		}

		public ObstacleState GetState() {
			ObstacleState state = new ObstacleState();
			state.id = id;
			state.isLocked = isLocked;
			state.isCleared = isCleared;
			state.modelRequired = modelRequired;
			state.isDynamic = isDynamic;
			state.modelId = modelId;
			state.position = position;
			return state;
		}

		public void SetState(ObstacleState state) {
			isLocked = state.isLocked;
			isCleared = state.isCleared;
			modelRequired = state.modelRequired;
			isDynamic = state.isDynamic;
			modelId = state.modelId;
			position = state.position;
		}

		public string id { get; set; }
		public bool isLocked { get; set; }
		public bool isCleared { get; set; }
		public string modelRequired { get; set; }

		/// <summary>
		/// Set by IslandData.CheckObstacleStatus: the player owns the model that clears it.
		/// </summary>
		public bool playerCanClear { get; set; }

		/// <summary>
		/// Set by the island when the clearing creature has finished; the player then accepts it.
		/// </summary>
		public bool isReadyToBeCleared { get; set; }

		public bool isDynamic { get; set; }
		public string modelId { get; set; }
		public Vector3 position { get; set; }

	}
}
