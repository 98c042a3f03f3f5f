/// <summary>
/// Activity types, with a case-insensitive parser that recognises only "move" and returns NONE for
/// anything else.
/// </summary>
public class ActivityEnum
{
	public enum TYPE
	{
		MOVE,
		CLEAR,
		NONE
	}

	public ActivityEnum()
	{
	}

	public static ActivityEnum.TYPE ParseType(string type)
	{
		switch(type.ToLower())
		{
		case "move": return ActivityEnum.TYPE.MOVE;
		default: return ActivityEnum.TYPE.NONE;
		}
	}
}
