/*
 * Saved goal: its type and the slot, model, microbuild and obstacle it names.
 */
namespace model.vo.state
{
	public class GoalState
	{
		public GoalState() {}

		public GoalEnum.GOALTYPE type { get; set; }
		public string slotId { get; set; }
		public string modelRequired { get; set; }
		public string microbuildRequired { get; set; }
		public string obstacleId { get; set; }
	}
}
