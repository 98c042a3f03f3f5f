/*
 * Holds one mission's id, completed and dynamic flags, and its reward and goal states, which stay
 * null until assigned.
 */
using System.Collections.Generic;

namespace model.vo.state
{
    public class MissionState
    {
        public MissionState() { }

		public string id { get; set; }

		public bool isCompleted { get; set; }

		public bool isDynamic { get; set; }

		public List<RewardState> rewardStates { get; set; }

		public List<GoalState> goalStates { get; set; }
    }
}
