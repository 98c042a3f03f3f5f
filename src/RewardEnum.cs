/// <summary>
/// Names the reward kinds and turns their exact upper-case text into an enum value; lower-case,
/// unknown or null text gives NONE, because a string switch sends null to default.
/// </summary>
public class RewardEnum
{

	public enum REWARDTYPE
	{
		SLOT,
		BLUEPRINT,
		OBSTACLE,
		ISLAND,
		DECORATION,
		BRICKS,
		AUTOBUILD,
		EXIT,
		NONE
	}

	public static REWARDTYPE ParseRewardType(string type)
	{
		switch (type)
		{
			case "SLOT":
				return REWARDTYPE.SLOT;
			case "BLUEPRINT":
				return REWARDTYPE.BLUEPRINT;
			case "OBSTACLE":
				return REWARDTYPE.OBSTACLE;
			case "ISLAND":
				return REWARDTYPE.ISLAND;
			case "DECORATION":
				return REWARDTYPE.DECORATION;
			case "BRICKS":
				return REWARDTYPE.BRICKS;
			case "AUTOBUILD":
				return REWARDTYPE.AUTOBUILD;
			case "EXIT":
				return REWARDTYPE.EXIT;
			default:
				return REWARDTYPE.NONE;
		}
	}
}
