using System;

/// <summary>
/// Classes that hold information about models.
/// </summary>
public class ModelEnum
{
    /// <summary>
    /// Parses the category string.
    /// </summary>
    /// <param name="category">Category.</param>
    public static CATEGORY ParseCategory(string category)
    {
        // ToUpper makes matching case-insensitive; a null category throws here rather than falling
        // to NONE.
        switch (category.ToUpper())
        {
            case "VEHICLE":
                return CATEGORY.VEHICLE;

            case "BUILDING":
                return CATEGORY.BUILDING;

            case "CREATURE":
                return CATEGORY.CREATURE;

            case "MICROBUILD":
                return CATEGORY.MICROBUILD;

            // Any unrecognized text, including empty, maps to NONE instead of failing.
            default:
                return CATEGORY.NONE;
        }
    }

    /// <summary>
    /// NONE is last, so it is not the default value of a CATEGORY field; an unset field reads as
    /// VEHICLE.
    /// </summary>
    public enum CATEGORY
    {
        VEHICLE,
        BUILDING,
        CREATURE,
        MICROBUILD,
        NONE
    }
}
