/*
 * Reads one route from an XML element: id, navmesh layer, network and endpoints, with string.Empty
 * as their default, plus a parsed vehicle class.
 */
using System.Xml.Linq;

namespace model.vo.island
{

	public class RouteData
	{

		public RouteData(XElement data)
		{
			this.data = data;
			this.id = data.AttributeValueOrDefault("id", string.Empty);
			// No default is passed here, and any text that is not an exact class name parses to
			// NONE.
			this.vehicleClass = VehicleEnum.ParseVehicleClass(data.AttributeValueOrDefault("vehicle-class"));
			this.navMeshLayerName = data.AttributeValueOrDefault("navmesh-layer", string.Empty);
			this.network = data.AttributeValueOrDefault("network-id", string.Empty);
			this.start = data.AttributeValueOrDefault("start", string.Empty);
			this.end = data.AttributeValueOrDefault("end", string.Empty);
		}

		private XElement data
		{
			get;
			set;
		}

		public string id
		{
			get;
			set;
		}

		public VehicleEnum.VEHICLE_CLASS vehicleClass
		{
			get;
			set;
		}

		public string navMeshLayerName
		{
			get;
			set;
		}

		public string network
		{
			get;
			set;
		}

		public string start
		{
			get;
			set;
		}

		public string end
		{
			get;
			set;
		}


	}
}
