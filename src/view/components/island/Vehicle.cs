/*
 * Drives a Creature along a road route in three legs kept in subRoutes: from the waypoint nearest
 * its build slot to the route start, from start to end, and from end back to the slot.
 * StartDriveMission builds these legs as world positions from RoadNetwork.FindRoute and totals
 * their length. While in PATROL, Update calls SetNextWayPoint once the remaining distance drops
 * below 2. The vehicle waits 3 seconds between legs; after the last leg it snaps back to its slot
 * and raises OnRouteComplete.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using model.vo.island;

namespace view.components.island
{
	public class Vehicle : Creature
	{		
		public delegate void VehicleEvent(Vehicle vehicle);
		public event VehicleEvent OnRouteComplete;
		
		public VehicleEnum.VEHICLE_CLASS vehicleClass { get; set; }
				
		public string currentRoute { get; set;}
		public float currentRouteLength { get; set; }
		/// <summary>
		/// Reads subRoutes, so it only works between StartDriveMission and GoHome.
		/// </summary>
		public List<Vector3> currentSubRoute { get { return subRoutes[currentSubRouteIndex]; } }
		public int currentSubRouteIndex { get; set; }

		public int currentTargetIndex{ get; set; }

		
		/// <summary>
		/// Keyed 0, 1, 2 by START, END and HOME; SetNextWayPoint compares Count with the index, so
		/// the keys must stay consecutive from 0.
		/// </summary>
		protected Dictionary<int,List<Vector3>> subRoutes;
		protected Vector3 currentTarget;
		protected bool checkRoutesForPhysics;
		protected float distanceToComplete = 2f;

		const int START = 0;
		const int END   = 1;
		const int HOME  = 2;

		public override void Awake()
		{
			base.Awake();
			if( !modelAnimation) return;

			var vehicleModelName = name.Substring(0,name.LastIndexOf("_"));
			
			if( modelAnimation.GetClip( animMoveName ) == null )
			{
				Debug.LogError( "Vehicle ("+gameObject.name+") missing animation Move:"+animMoveName );
			}
			if(  modelAnimation.GetClip( animIdleName ) == null)
			{
				Debug.LogError( "Vehicle ("+gameObject.name+") missing animation Idle" );
			}
			if( modelAnimation.GetClip( animSmashName ) == null)
			{
			}
			// Only a missing Move clip turns animation off; missing Idle or Smash clips are just
			// logged or ignored.
			canAnimate &= modelAnimation.GetClip( animMoveName ) !=null;
		}


		public override void DoAction( CreatureAction action, string target, Obstacle obstacle = null  )
		{
			switch( action )
			{
				// ATTEND is ignored for vehicles.
				case CreatureAction.ATTEND:
				break;
				default:
				base.DoAction( action, target, obstacle );
				break;
			}
		}

		override public void GoHome()
		{
			// Clears the mission, so currentSubRoute and the progress methods are unusable until
			// the next StartDriveMission.
			currentRoute = string.Empty;

			subRoutes = null;

			currentSubRouteIndex = -1;
			currentRouteLength = 0;

			base.GoHome();
		}


		public virtual void StartDriveMission( RoadNetwork roadNetwork, RouteData routeData)
		{
			currentRoute = routeData.id;
			// The agent may walk only on the named navmesh layer.
			navMeshAgent.walkableMask = 1 << NavMesh.GetNavMeshLayerFromName( routeData.navMeshLayerName );
			subRoutes = new Dictionary<int, List<Vector3>>();
			var home   = roadNetwork.GetClosestWayPoint( parentBuildSlot.transform.position );
			subRoutes.Add( START, roadNetwork.FindRoute( home.id, routeData.start, checkRoutesForPhysics ).Select(w=>w.transform.position).ToList() );
			subRoutes[START].Insert( 0, home.transform.position);
			subRoutes.Add( END  , roadNetwork.FindRoute( routeData.start, routeData.end, checkRoutesForPhysics ).Select(w=>w.transform.position).ToList() );
			subRoutes.Add( HOME , roadNetwork.FindRoute( routeData.end  , home.id , checkRoutesForPhysics ).Select(w=>w.transform.position).ToList() );
			// The last leg ends on the slot itself.
			subRoutes[HOME].Add(parentBuildSlot.transform.position);
			currentSubRouteIndex = START;
			// -1 so the first SetNextWayPoint increments to point 0.
			currentTargetIndex   = -1;
			
			// Adds the slot-to-first-point distance and every segment inside each leg. The joins
			// between legs add nothing, because each FindRoute leg begins at the previous leg's
			// last waypoint.
			currentRouteLength = Vector3.Distance(parentBuildSlot.transform.position,subRoutes[START][0]);
			foreach( var cr in subRoutes )
			{
				for(int i = 0, t = cr.Value.Count; i < t-1; i++ )
				{
					currentRouteLength += Vector3.Distance( cr.Value[i],cr.Value[i+1] );
				}
			}

			SetNextWayPoint();

		}
		
		/// <summary>
		/// Advances to the next point of the current leg and returns true. At the end of a leg it
		/// stops, moves to the next leg and calls itself again after 3 seconds; after the HOME leg
		/// it ends the mission. It returns false in both of these cases.
		/// </summary>
		protected bool SetNextWayPoint()
		{		
			currentTargetIndex++;
			if( subRoutes[currentSubRouteIndex].Count > currentTargetIndex )
			{
				state = CreatureState.PATROL;
				currentTarget = subRoutes[currentSubRouteIndex][currentTargetIndex];
				SetDestination( currentTarget );
				return true;
			}
			currentSubRouteIndex++;
			
			if( subRoutes.Count > currentSubRouteIndex )
			{
				state = CreatureState.WAITING;
				Stop();
				currentTargetIndex = -1;
				Invoke( "SetNextWayPoint", 3 );
			}
			else 
			{
				state = CreatureState.IDLE;
				StopMission();
				if( OnRouteComplete != null )
					OnRouteComplete( this );
			}
			return false;
		}


		/// <summary>
		/// Sums the segments from the slot through each finished leg up to the current target, then
		/// subtracts the straight-line distance still left to that target. For example, with 40
		/// covered up to the target, 5 left and a currentRouteLength of 100, the result is 35/100 =
		/// 0.35.
		/// </summary>
		public float GetCurrentRouteProgress()
		{
			var totalDistance = 0f;
			var lastPosition = parentBuildSlot.transform.position;
			for( var i = 0; i<= currentSubRouteIndex; i++)
			{
				var maxJ = (i<currentSubRouteIndex) ? subRoutes[i].Count-1 : currentTargetIndex;
				for( var j = 0; j<= maxJ; j++) 
				{
					totalDistance +=  Vector3.Distance(lastPosition, subRoutes[i][j]);
					lastPosition = subRoutes[i][j];
				}
			}
			
			totalDistance -= Vector3.Distance(transform.position, currentTarget);
			
			return totalDistance / currentRouteLength;
		}
		
		/// <summary>
		/// Puts the vehicle on leg subRoute at point subWaypoint, with a negative point taken as 0.
		/// For a positive time it fast-forwards at navMeshAgent.speed for at most 100 steps. A
		/// reached target advances the point or the leg, and a leg change also costs the 3-second
		/// wait.
		/// </summary>
		public void SetCurrentRouteProgress( int subRoute, int subWaypoint, float time = 0)
		{
			currentSubRouteIndex = subRoute;
			currentTargetIndex   = Mathf.Max(subWaypoint,0); 
			if( currentTargetIndex >= 0 )
			{
				var progressPosition = transform.position;
				currentTarget = subRoutes[currentSubRouteIndex][currentTargetIndex];

				//Estimate time taken this lap (for some reason an vehicles thinks they have been moving and they have not )
				int loop = 0;
				while( time > 0 && loop < 100 )
				{
					loop++;
					currentTarget = subRoutes[currentSubRouteIndex][currentTargetIndex];
					var itemDist    = Vector3.Distance(progressPosition, currentTarget);
					var itemTime    = itemDist / navMeshAgent.speed;
					// With speed 5, a target 20 away and time 2: itemTime is 4 and t is 0.5, so
					// the vehicle lands 10 units along and time drops to 0.
					var t           = Math.Min(1f, time / itemTime);
					progressPosition  = Vector3.Lerp(progressPosition, currentTarget, t );
					time -= itemTime * t;
					
					if( t>=1 )
					{
						if( subRoutes[currentSubRouteIndex].Count-1 > currentTargetIndex )
						{
							currentTargetIndex++;
						}
						else if( subRoutes.Count-1 > currentSubRouteIndex )
						{
							currentTargetIndex=0;
							currentSubRouteIndex++;
							time-=3;
						}else
						{
							time = 0;
						}
					}
				}
				// The agent is disabled while the transform is moved and re-enabled before it
				// receives the new destination.
				var wasOn       = navMeshAgent.enabled;
				if( navMeshAgent != null && wasOn )
				{
					navMeshAgent.enabled = false;
				}
				transform.position = progressPosition;
				if( navMeshAgent != null && wasOn )
				{
					navMeshAgent.enabled = true;
				}
				SetDestination(currentTarget);
				transform.LookAt(currentTarget);
			}
		}
		
		public Vector3 GetPosition()
		{
			if( navMeshAgent.isOnOffMeshLink )
			{
				// While the agent crosses an off-mesh link, the link's start point is reported.
				return navMeshAgent.currentOffMeshLinkData.startPos;
			}
			return transform.position;
		}
		
		/// <summary>
		/// Ignored while the agent is inactive or disabled.
		/// </summary>
		virtual protected void SetDestination( Vector3 pos )
		{
			if( navMeshAgent.isActiveAndEnabled)
				navMeshAgent.SetDestination(pos);
		}
		virtual protected void Stop()
		{
			if( canAnimate )
				modelAnimation.CrossFade( animIdleName );
			if( navMeshAgent.isActiveAndEnabled)
				navMeshAgent.Stop();
		}
		
		virtual protected void StopMission()
		{
			Stop();
			// Ending a mission snaps the vehicle back to its slot's position and rotation.
			transform.position = parentBuildSlot.transform.position;
			transform.rotation = parentBuildSlot.transform.rotation;
		}
		
		virtual protected float GetRemainingDistance()
		{
			if( vehicleClass == VehicleEnum.VEHICLE_CLASS.TRAIN ) //For the train we need to ignore y - this should fix the sleeping y - axix train
			{                                                    // Dont use it for cars as it will make the move untill they actually hit the waypoints 
				return Vector3.Distance( 
				    new Vector3( currentTarget.x, 0, currentTarget.z ), 
				    new Vector3( transform.position.x, 0, transform.position.z ) );
			}
			// With the agent off, 0 is returned, so PATROL moves to the next target on the next
			// Update.
			return navMeshAgent.isActiveAndEnabled ? navMeshAgent.remainingDistance : 0; 
		}
		

		public override void Update()
		{
			// Only SMASHING hands the frame on to base.Update.
			switch( state )
			{
				case CreatureState.IDLE:
				case CreatureState.WAITING:
					if( canAnimate )
					{
						if( modelAnimation.animation.name != animIdleName )
						{
							modelAnimation.CrossFade( animIdleName );
						}			
					}
				break;
				case CreatureState.PATROL:
					if( canAnimate) 
					{
						if( modelAnimation.animation.name != animMoveName )
						{
							modelAnimation.CrossFade( animMoveName );
						}
					}
					if( GetRemainingDistance() < 2f)
					{
						SetNextWayPoint();
					}
				break;
				case CreatureState.SMASHING:
					if( canAnimate)
					{
						if( modelAnimation.animation.name != animSmashName )
						{
							modelAnimation.CrossFade( animSmashName );
						}
					}
					base.Update();
				break;
			}
		}

		/// <summary>
		/// Left empty, so calls made through Creature do not turn a vehicle.
		/// </summary>
		override public void LookAtPosition( Vector3 position){
		}
	}
}
