using System.Collections.Generic;

namespace Scripts.Core
{
	/// <summary>
	/// Sitemap scene ids the GUI needs by name. The island ids are also the names of the map's
	/// widgets ("id_button", "id_cloud", "id_path").
	/// </summary>
	public static class SceneNames
	{
		public const string FRONTPAGE = "Frontpage";
		public const string HOME_ISLAND = "HomeIsland";
		public const string DESERT_ISLAND = "DesertIsland";

		public static readonly IEnumerable<string> ALL_ISLANDS = new string[] { HOME_ISLAND, DESERT_ISLAND };
	}
}
