/// <summary>
/// The game's version. Digits and dots only: the minimum-version check compares it as a number.
/// </summary>
public class VersionNumber
{
	public static string version = "1.0.0";
}
