namespace DataWrapper
{
	/// <summary>
	/// Place for a model's LXF data on LegoModelVO. The bundles carry their build data as
	/// ModelBuildData instead, so nothing fills it.
	/// </summary>
	public class ModelLxfData
	{
	}
}
