using System;

namespace model.vo.state
{
	/// <summary>
	/// Saved state of a build slot, including the broken module count and when its yield was last
	/// reset.
	/// </summary>
	public class BuildslotState
	{
		public BuildslotState() {}

		public string id { get; set; }
		public int brokenModules { get; set; }
		public string modelId { get; set; }
		public bool isLocked { get; set; }
		public bool wasLocked { get; set; }
		public DateTime lastYieldReset { get; set; }
	}
}
