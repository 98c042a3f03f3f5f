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
			// Int Random.Range excludes the upper bound, so any index 0 to Length-1 can be picked.
			return connections[ Random.Range(0, connections.Length) ].GetComponent<WayPoint>();
		}
	}
}
