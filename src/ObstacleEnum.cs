/*
 * Pairs each of the three obstacle kinds with the one model that clears it, in both directions,
 * and lists every obstacle and every clearing model.
 */
using System.Collections.Generic;

public class ObstacleEnum 
{
	public const string GRASS = "Grass";
	public const string RUBBLE = "Rubble";
	public const string ROCK = "Rock";

	public static List <string> ALL_OBSTACLES = new List<string>()
	{
		GRASS,
		RUBBLE,
		ROCK,
	};

	public static List <string> MODEL_REQUIRED = new List<string>()
	{
		"31021_Bunny",
		"31014_PowerDigger",
		"31008_Mech",
	};

	/// <summary>
	/// Matching is exact and case-sensitive; any model outside the three gives an empty string, and
	/// so does any unknown obstacle id in GetModelRequired.
	/// </summary>
	public static string GetObstacleCanClear( string modelId )
	{
		switch (modelId) 
		{
			case "31021_Bunny":
				return GRASS;
			case "31014_PowerDigger":
				return RUBBLE;
			case "31008_Mech":
				return ROCK;
			default:
				return string.Empty;
		}
	}

	public static string GetModelRequired( string obstacleId )
	{
		switch (obstacleId) 
		{
			case GRASS:
				return "31021_Bunny";
			case RUBBLE:
				return "31014_PowerDigger";
			case ROCK:
				return "31008_Mech";
			default:
				return string.Empty;
		}
	}
}
