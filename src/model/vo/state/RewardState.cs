/*
 * Holds one reward: whether it was awarded, its type, brick amount, model ids, and the build slot
 * or obstacle it targets.
 */
namespace model.vo.state
{
    public class RewardState
    {
        public RewardState() { }

		public bool hasBeenAwarded { get; set; }

		public int brickAmount { get; set; }

		public string[] modelId { get; set; }

		public string rewardTargetBuildSlot { get; set; }

		public string rewardTargetObstacle { get; set; }

        public RewardEnum.REWARDTYPE type { get; set; }
    }
}
