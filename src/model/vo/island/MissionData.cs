using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using model.vo.state;

namespace model.vo.island {
	/// <summary>
	/// Mission read from one XML element with goal and reward children, or made at run time (the
	/// dynamic missions and the unawarded model missions). "active" defaults to true.
	/// </summary>
	public class MissionData {

		public MissionData() {
			id = string.Empty;
			goals = new GoalData[0];
			rewards = new RewardData[0];
		}

		public MissionData(XElement data) {
			id = data.AttributeValueOrDefault("id");
			isActive = data.AttributeValueAsBoolean("active", true);
			goals = data.Elements("goal").Select(g => new GoalData(g)).ToArray();
			rewards = data.Elements("reward").Select(r => new RewardData(r) { missionId = id }).ToArray();
		}

		public MissionState GetState() {
			MissionState state = new MissionState();
			state.id = id;
			state.isCompleted = isCompleted;
			state.isDynamic = isDynamic;
			state.rewardStates = rewards.Select(r => r.GetState()).ToList();
			state.goalStates = goals.Select(g => g.GetState()).ToList();
			return state;
		}

		/// <summary>
		/// A mission from the XML takes its saved goals and rewards by index. A dynamic mission is
		/// rebuilt from them: its goals always want one micro build (the amount is not saved), and
		/// its brick rewards are auto-awarded (the flag is not saved).
		/// </summary>
		public void SetState(MissionState state) {
			id = state.id;
			isCompleted = state.isCompleted;
			isDynamic = state.isDynamic;
			if (isDynamic) {
				isActive = true;
				goals = state.goalStates.Select(s => {
					GoalData g = new GoalData();
					g.SetState(s);
					g.microbuildsRequiredAmount = 1;
					g.repairRequired = g.type == GoalEnum.GOALTYPE.REPAIR;
					return g;
				}).ToArray();
				rewards = state.rewardStates.Select(s => {
					RewardData r = new RewardData() { missionId = id };
					r.SetState(s);
					r.autoAward = r.type == RewardEnum.REWARDTYPE.BRICKS;
					return r;
				}).ToArray();
				return;
			}
			for (int i = 0; i < rewards.Length && i < state.rewardStates.Count; i++) {
				rewards[i].SetState(state.rewardStates[i]);
			}
			for (int i = 0; i < goals.Length && i < state.goalStates.Count; i++) {
				goals[i].SetState(state.goalStates[i]);
			}
		}

		public string id { get; set; }
		public bool isActive { get; set; }
		public bool isCompleted { get; set; }
		public bool isDynamic { get; set; }

		public GoalData[] goals { get; set; }
		public RewardData[] rewards { get; set; }

	}
}
