using System.Collections.Generic;

namespace model.vo.legomodel
{
	/// <summary>
	/// Microbuild ids per island, keyed by island id.
	/// </summary>
	public class DynamicMissionData 
	{
		private Dictionary<string, List<string>> microbuildMissions = new Dictionary<string, List<string>>();

		public DynamicMissionData () {}

		/// <summary>
		/// Adds the microbuild mission data.
		/// </summary>
		/// <param name="id">Islan ID</param>
		/// <param name="microbuildIds">The microbuild IDs.</param>
		public void AddMicrobuildMissions(string id, List<string> microbuildIds) 
		{
			// Dictionary.Add throws if the same island id is added twice.
			microbuildMissions.Add(id, microbuildIds);
		}

		/// <summary>
		/// Gets the microbuild mission data.
		/// </summary>
		/// <returns>The microbuild mission data.</returns>
		/// <param name="id">Islan ID</param>
		public List<string> GetMicrobuildMissions(string id) 
		{
			// Throws KeyNotFoundException for an island with no entry.
			return microbuildMissions[id];
		}
	}
}
