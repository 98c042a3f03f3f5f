/*
 * Reads one route destination from XML: index and target-waypoint are required, so a missing one
 * throws, and delay defaults to 0.
 */
using System;
using UnityEngine;
using System.Xml.Linq;

namespace model.vo.island {
	public class DestinatinData {

		public DestinatinData(XElement data) {
			index = int.Parse( data.Attribute("index").Value );
			targetWaypoint = data.Attribute("target-waypoint").Value;
			delay = float.Parse( data.AttributeValueOrDefault("delay", "0") );
		}
		
		public int index { get; set; }
		public string targetWaypoint { get; set; }
		public float delay { get; set; }

	}

}
