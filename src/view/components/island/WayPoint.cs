using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace view.components.island
{
	public class WayPoint : MonoBehaviour
	{
		public GameObject[] connections ;
		public string id;
		
		public List< WayPoint > connectedWaypoints { get; set; }

		public void Awake()
		{
			// Null entries are dropped; when connections is null, connectedWaypoints stays unset.
			if(connections!=null)
				 connectedWaypoints = connections.Where(c=>c!=null).Select( c=>c.GetComponent<WayPoint>() ).ToList();
		}

		public WayPoint GetRandomConnection()
		{
			// Picks among the waypoints Awake kept, so an empty slot is never picked; null when
			// there are none. Int Random.Range excludes the upper bound, so any index 0 to Count-1
			// can be picked.
			if( connectedWaypoints == null || connectedWaypoints.Count == 0 )
				return null;
			return connectedWaypoints[ Random.Range(0, connectedWaypoints.Count) ];
		}
	}
}
