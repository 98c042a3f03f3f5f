/*
 * Saved lock state of one decoration, found by its id.
 */
namespace model.vo.state
{
	public class DecorationState
	{	
		public DecorationState() {}

		public string id { get; set; }
		public bool isLocked { get; set; }
	}
}
