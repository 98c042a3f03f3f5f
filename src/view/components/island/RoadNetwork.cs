/*
 * Moves game objects along a graph of WayPoint children and raises OnDestinationReached with the
 * object's slot id once it reaches its last destination. Awake collects the waypoints and can add
 * a copy 30 units above each one, linked to its ground point and to every other raised copy.
 * StartMoveActivity starts a route at the waypoint nearest the object. iTween then calls
 * MoveToNextWayPoint after each tween, so the per-object dictionaries carry the walk from one call
 * to the next. FindRoute searches connectedWaypoints for the shortest route, and OnDrawGizmos
 * checks and draws the editor-side connections arrays.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using model.vo.island;

namespace view.components.island
{
	public class RoadNetwork : MonoBehaviour
	{
		public delegate void RoadNetworkEvent(string id);
		public event RoadNetworkEvent OnDestinationReached;
		
		public bool generateHelicopterNetwork = false;
		public bool drawDebugRoutes;
		/// <summary>
		/// When set, every gizmo pass overwrites each waypoint's connections with all other
		/// waypoints of this network.
		/// </summary>
		public bool connectAll = false;
		public Color debugColor;
		public string id;

		/// <summary>
		/// Keyed by the moving GameObject: its activity data, the waypoints left on the current
		/// leg, the waypoint it is heading to or last reached, and the slot id passed to
		/// OnDestinationReached.
		/// </summary>
		Dictionary<GameObject,ActivityData> moving = new Dictionary<GameObject, ActivityData>();
		Dictionary<GameObject,List<WayPoint>> currentRoute = new Dictionary<GameObject, List<WayPoint>>();
		Dictionary<GameObject,WayPoint> currentWaypoint = new Dictionary<GameObject, WayPoint>();
		Dictionary<GameObject,string> slotIds = new Dictionary<GameObject, string>();
		/// <summary>
		/// Filled in Awake; the lookups and route search below all read this array.
		/// </summary>
		WayPoint[] waypoints;
		void OnDrawGizmos()
		{
			WayPoint[] waypoints = transform.GetComponentsInChildren<WayPoint>();
			foreach( var waypoint in waypoints )
			{
				// A duplicate id is only logged here, but ToDictionary below throws on it.
				if( waypoints.Count(t=>t.id == waypoint.id) > 1 )
				{
					Debug.LogWarning("Roadnetwork "+id+" contains multiple "+waypoint.id);
				}
			}
			
			var wpMap = waypoints.ToDictionary(w=>w.id,w=>w);
			if( connectAll ) 
			{
				foreach( var wp in wpMap.Values )
				{
					var tmpWaypoint = wp;
					wp.connections = wpMap.Values
							.Where(w=>w.id!=tmpWaypoint.id).Select(w=>w.gameObject)
							.ToArray();
				}
			}

			if( drawDebugRoutes )
			{
				foreach( var wp in wpMap.Values )
				{
					// Each waypoint is drawn as a sphere of radius 1.
					Gizmos.DrawSphere( wp.transform.position, 1 );
					if( wp.connections != null )
					{
						foreach( var con in wp.connections )
						{
							if( con == null )
								continue;

							if( wp == null || wp.gameObject == null ) 
								continue;

							var conWaypoint = con.GetComponent<WayPoint>();
							if( conWaypoint == null ) 
								continue;

							if( conWaypoint.connections == null ) 
								continue;

							if( conWaypoint == null ) 
							{
								Debug.LogWarning("Waypoint does not exist on "+wp.id);
							}

							// A link is drawn in debugColor when the target lists this waypoint
							// back, and red when it is one-way.
							Gizmos.color = conWaypoint.connections.Contains( wp.gameObject ) ? debugColor : Color.red;
							Gizmos.DrawLine( wp.transform.position, con.transform.position );
						}
					}
				}
			}
		}
		
		// Use this for initialization
		public void Awake () 
		{
			waypoints = transform.GetComponentsInChildren<WayPoint>();
			
			// Each ground waypoint gets a sibling named a_ plus its name, 30 units higher. Its
			// connections and connectedWaypoints are replaced by that single link, which drops the
			// links between ground points.
			if( generateHelicopterNetwork )
			{
				var newDest = new List<WayPoint>();
				foreach( var wp in waypoints )
				{
					var newWaypoint = new GameObject();
					newWaypoint.name = "a_"+wp.name;
					newWaypoint.transform.parent = wp.transform.parent;
					var wayPoint = newWaypoint.AddComponent<WayPoint>();
					wayPoint.id = newWaypoint.name;
					
					newWaypoint.transform.position = wp.transform.position + new Vector3(0,30,0);
					wp.connections = new GameObject[1];
					wp.connections[0] = newWaypoint;
					wp.connectedWaypoints = new List<WayPoint> { wayPoint };
					wayPoint.connectedWaypoints = new List<WayPoint> { wp }; 
					newDest.Add( wayPoint );
				}
				
				//Connect them
				foreach( var airWp in newDest )
				{
					// Each raised waypoint also links to all the others, so a route from ground A
					// to ground B runs A, a_A, a_B, B.
					airWp.connectedWaypoints.AddRange( newDest.Where(a=>a.id != airWp.id) );
				}
				
				// Appended after the originals so GetWayPoint and GetClosestWayPoint search both
				// sets.
				waypoints = waypoints.Concat( newDest).ToArray();
			}
		}
		
		/// <summary>
		/// Add throws if go is still registered, which lasts until it reaches its last destination.
		/// </summary>
		public void StartMoveActivity( GameObject go, ActivityData data,string slotId )
		{
			slotIds.Add( go, slotId );
			moving.Add( go,data );
			// The first leg holds only the nearest waypoint, so the first tween walks there
			// without delay.
			currentRoute[ go ] = new List<WayPoint>{  GetClosestWayPoint( go.transform.position ) };
			// -1 so that, once the nearest waypoint is reached, the increment in
			// MoveToNextWayPoint selects destination 0.
			data.currentDestinationIndex = -1;
			MoveToNextWayPoint( go );
		}
		
		/// <summary>
		/// Pops the next waypoint of the current leg and tweens to it, naming itself as oncomplete
		/// with go as the parameter. When the leg is empty it either finishes after the last
		/// destination or plans the next leg from the waypoint just reached.
		/// </summary>
		public void MoveToNextWayPoint( GameObject go )
		{
			float delay = 0;
			if( currentRoute[go].Count == 0 )
			{
				//We have reached our destination
				if( moving[go].currentDestinationIndex == moving[go].destinations.Count-1 )
				{
					OnDestinationReached( slotIds[go] );
					go.transform.localRotation = Quaternion.identity;
					moving.Remove(go);
					slotIds.Remove(go);
					return;
				}
				
				moving[go].currentDestinationIndex++;
			
				//findRoute
				currentRoute[go] = FindRoute( currentWaypoint[go].id, moving[go].currentDestination.targetWaypoint );
				// FindRoute starts with the waypoint already reached, so it is dropped. For a
				// same-waypoint target, [w, w] becomes [w], and the object waits out the delay in
				// place.
				currentRoute[go].RemoveAt(0);
				// Only the first tween of a new leg carries the destination's delay; later tweens
				// start at once.
				delay = moving[go].currentDestination.delay;
			}
			currentWaypoint[go] = currentRoute[go][0];
			currentRoute[go].RemoveAt(0);
			go.transform.LookAt( currentWaypoint[go].transform.position);
			// Constant speed 10 with linear easing.
			iTween.MoveTo( go, iTween.Hash(
				"position", currentWaypoint[go].transform.position,
			    "delay",delay,
				"speed",10,
				"easetype","linear",
				"oncompletetarget",this.gameObject,
				"oncomplete","MoveToNextWayPoint", "oncompleteparams",go));
		}
		
		/// <summary>
		/// Picks the follow-up connection before moving, then tweens at speed 8.
		/// OnArrivedAtWayPoint then repeats with that pick, so the object keeps hopping between
		/// random connections.
		/// </summary>
		void GoToWaypoint( GameObject go, WayPoint nextWaypoint )
		{
			var todo = nextWaypoint.GetRandomConnection();
			go.transform.LookAt( nextWaypoint.transform.position);
			iTween.MoveTo( go, iTween.Hash(
				"position", nextWaypoint.transform.position,
				"speed",8,
				"easetype","linear",
				"oncompletetarget",this.gameObject,
				"oncomplete","OnArrivedAtWayPoint",
				"oncompleteparams",new Object[]{go, todo}));
		}
		
		void OnArrivedAtWayPoint( Object[] args )
		{
			GoToWaypoint( args[0] as GameObject, args[1] as WayPoint );
		}
		
		/// <summary>
		/// First throws when no waypoint has the id; with duplicate ids, the earliest in the array
		/// wins.
		/// </summary>
		WayPoint GetWayPoint( string id )
		{
			return waypoints.Where( w=> w.id == id).First();
		}
		
		/// <summary>
		/// Linear scan by straight-line distance. Only a strictly shorter distance replaces the
		/// current best, so ties keep the earlier waypoint. It needs at least one waypoint.
		/// </summary>
		public WayPoint GetClosestWayPoint(Vector3 point)
		{
			var closestWaypoint = waypoints[0];
			for( var i=1; i<waypoints.Length;i++)
			{
				if( Vector3.Distance( point, waypoints[i].transform.position ) < Vector3.Distance( point, closestWaypoint.transform.position ) )
				{
					closestWaypoint = waypoints[i];
				}
			}
			return closestWaypoint;
		}

		public List<WayPoint> FindRoute( string from, string to  )
		{
			return FindRoute( from, to, false );
		}

		/// <summary>
		/// Extends routes along connectedWaypoints, keeping the shortest length found so far for
		/// each waypoint id and re-queuing a route only when it improves on that. Routes that reach
		/// the target are collected rather than extended. The shortest one by GetRouteLength is
		/// returned, starting with from and ending with to.
		/// </summary>
		public List<WayPoint> FindRoute( string from, string to, bool checkPhysics  )
		{
			// Returns the waypoint twice, so callers that drop the first entry still keep one.
			if( from == to )
			{
				return new List<WayPoint>(){
					GetWayPoint(from),
					GetWayPoint(to)
				};
			}
			var possibleRoutes    = new List<List<WayPoint>>();
			// Seeding from at 0 means a route that loops back to the start is never extended.
			var distanceToNode    = new Dictionary<string, float>{ {from,0} };
			var routesTodo        = new List<List<WayPoint>>{ new List<WayPoint>(){ GetWayPoint(from) }  };
			
			while( routesTodo.Count>0 )
			{
				var currentRoute    = routesTodo[0];
				routesTodo.Remove(currentRoute);
				var lastWaypoint    = currentRoute[currentRoute.Count-1];
				if( lastWaypoint.connectedWaypoints == null )
				{
					Debug.LogWarning("No conntected waypoints from: "+ lastWaypoint.id+" - "+lastWaypoint.name+" ("+from+" -> "+to+")");
					continue;
				}
				foreach( var nextWaypoint in lastWaypoint.connectedWaypoints )
				{
					var newRoute = new List<WayPoint>( currentRoute );
					newRoute.Add( nextWaypoint );
					var  length = GetRouteLength( newRoute , checkPhysics);                    
					if( nextWaypoint.id == to )
					{
						possibleRoutes.Add( newRoute );
						continue; //Reached the target -- We have a passable route
					}                    
					if( !distanceToNode.ContainsKey( nextWaypoint.id ) )
					{
						distanceToNode.Add( nextWaypoint.id, length );
						routesTodo.Add( newRoute ); //This node have not bean reached before -- we know this is the best one
						continue;
					}                    
					if( length < distanceToNode[ nextWaypoint.id] )
					{
						distanceToNode[ nextWaypoint.id ] = length;//This node was reached faster -- we add the route back in as a route to consider further
						routesTodo.Add( newRoute ); //We have a passable route 
						continue;
					}
				}
			}
			if( possibleRoutes.Count == 0 )
			{
				Debug.LogWarning("No route between: "+from + " --> "+ to);
				// The object stays where it stands, as for a route to itself.
				return FindRoute( from, from, checkPhysics );
			}
			// Each candidate ends at its first arrival at to; the lowest GetRouteLength wins, and
			// ties keep the earlier candidate.
			var bestRoute     = possibleRoutes[0];
			var bestDistance  = float.MaxValue;
			for( var i=0; i<possibleRoutes.Count;i++)
			{
				var routeLength = GetRouteLength( possibleRoutes[i], checkPhysics );
				if( routeLength < bestDistance )
				{
					bestDistance  = routeLength;
					bestRoute     = possibleRoutes[i];
				}
			}			
			return bestRoute;
		}
		
		/// <summary>
		/// Sums the straight-line distances between consecutive waypoints. With checkPhysics, a
		/// segment whose linecast hits a collider carrying IslandMesh adds 1000. For segments of 10
		/// and 20 with the second blocked, the length is 10 + 20 + 1000 = 1030. Routes with fewer
		/// than two points have length 0.
		/// </summary>
		float GetRouteLength(List<WayPoint> route, bool checkPhysics)
		{
			float length = 0;
			for( var i=0; i<route.Count-1; i++) 
			{
				RaycastHit hit;
				if (
					checkPhysics &&
					Physics.Linecast(
						route[i].transform.position,
						route[i+1].transform.position,
						out hit) &&
					(hit.collider.gameObject.GetComponent<IslandMesh>() != null))
				{
					length+=1000;
				}
				length+=Vector3.Distance( route[i].transform.position, route[i+1].transform.position );
			}
			return length;
		}
	}
}
