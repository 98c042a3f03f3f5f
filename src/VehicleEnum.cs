/// <summary>
/// Names the vehicle classes and parses exact upper-case text into one, with anything else, null
/// included, giving NONE; RouteData parses its vehicle-class attribute through it.
/// </summary>
public class VehicleEnum
{
	public enum VEHICLE_CLASS
	{
		CAR,
		PLANE,
		HELICOPTER,
		BOAT,
		TRAIN,
		NONE
	}

	public static VEHICLE_CLASS ParseVehicleClass(string type)
	{
		switch (type)
		{
		case "CAR":
			return VEHICLE_CLASS.CAR;
		case "PLANE":
			return VEHICLE_CLASS.PLANE;
		case "BOAT":
			return VEHICLE_CLASS.BOAT;
		case "HELICOPTER":
			return VEHICLE_CLASS.HELICOPTER;
		case "TRAIN":
			return VEHICLE_CLASS.TRAIN;
		default:
			return VEHICLE_CLASS.NONE;
		}
	}
}
