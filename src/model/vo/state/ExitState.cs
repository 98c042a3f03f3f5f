/*
 * Saved lock state of one exit, found by its id.
 */
namespace model.vo.state
{
	public class ExitState
	{
		public ExitState() {}

		public string id { get; set; }
		public bool isLocked { get; set; }
	}
}
