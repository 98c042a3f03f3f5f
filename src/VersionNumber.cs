/// <summary>
/// Version of this build; digits and dots only, since the minimum-version check strips the dots
/// and parses the rest as a number.
/// </summary>
public static class VersionNumber
{
	public static string version = "1.0.0";
}
