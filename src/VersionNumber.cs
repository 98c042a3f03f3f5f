/// <summary>
/// The build's version. version holds digits and dots only, since the minimum-version check
/// drops the dots and reads the rest as a number.
/// </summary>
public static class VersionNumber
{
	public static string version = "1.0.0";
	public static int android_versioncode = 1;
	public static int buildCount = 1;
	public static string date = "2015.06.01";
}
