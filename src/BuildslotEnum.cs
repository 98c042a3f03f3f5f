/// <summary>
/// Maps slot category text to an enum value, ignoring case, so "water" and "Water" both give WATER;
/// any other text gives NONE, and a null category throws at ToUpper.
/// </summary>
public class BuildslotEnum
{
    public enum CATEGORY
    {
        TRACKS,
        WATER,
        ANY,
        NONE
    }

    public static CATEGORY ParseCategory(string category)
    {
        switch (category.ToUpper())
        {
            case "TRACKS":
                return CATEGORY.TRACKS;
            case "WATER":
                return CATEGORY.WATER;
            case "ANY":
                return CATEGORY.ANY;
            default:
                return CATEGORY.NONE;
        }
    }
}
