/*
 * Describes one island goal: the slot, model, obstacle or micro-builds it needs, and a type
 * derived from which of these are set. It is either built from XML or left empty, and its main
 * fields round-trip through GoalState.
 */
using System.Xml.Linq;
using model.vo.state;

namespace model.vo.island {
	public class GoalData {

		/// <summary>
		/// An empty goal with no requirements; type stays at the enum's first member, BUILD.
		/// </summary>
		public GoalData() {
			slotId = string.Empty;
			modelRequired = string.Empty;
			obstacleId = string.Empty;
			microbuildRequired = string.Empty;
			microbuildsRequiredAmount = 0;
		}
		
		public GoalData(XElement data) {
			slotId = data.AttributeValueOrDefault("slot-id", string.Empty);
			modelRequired = data.AttributeValueOrDefault("model-required", string.Empty);
			obstacleId = data.AttributeValueOrDefault("obstacle-id", string.Empty);
			microbuildRequired = data.AttributeValueOrDefault("micros-required", string.Empty);
			// Defaults to 1 when absent; a non-numeric value makes int.Parse throw.
			microbuildsRequiredAmount = int.Parse(data.AttributeValueOrDefault("micros-amount", "1"));
			repairRequired = data.AttributeValueAsBoolean("repair-required");
			// These checks run in order and later ones win, so a goal with both model-required and
			// obstacle-id becomes BUILD. With none set, type stays at its default, BUILD.
			if (repairRequired) {
				type = GoalEnum.GOALTYPE.REPAIR;
			}
			if (obstacleId != string.Empty) {
				type = GoalEnum.GOALTYPE.CLEAR;
			}
			if (microbuildRequired.Length > 0) {
				type = GoalEnum.GOALTYPE.MICROBUILDS;
			}
			if (modelRequired != string.Empty) {
				type = GoalEnum.GOALTYPE.BUILD;
			}
		}

		/// <summary>
		/// microbuildsRequiredAmount and repairRequired are not saved, so after SetState they
		/// keep the values from the XML.
		/// </summary>
		public GoalState GetState() {
			GoalState state = new GoalState();
			state.type = type;
			state.slotId = slotId;
			state.modelRequired = modelRequired;
			state.microbuildRequired = microbuildRequired;
			state.obstacleId = obstacleId;
			return state;
		}
		
		public void SetState(GoalState state) {
			type = state.type;
			slotId = state.slotId;
			modelRequired = state.modelRequired;
			microbuildRequired = state.microbuildRequired;
			obstacleId = state.obstacleId;
		}

		public string slotId { get; set; }
		public string modelRequired { get; set; }
		public string microbuildRequired { get; set; }
		public int microbuildsRequiredAmount { get; set; }
		public string obstacleId { get; set; }
		public bool repairRequired { get; set; }

		public GoalEnum.GOALTYPE type { get; set; }

	}
}
