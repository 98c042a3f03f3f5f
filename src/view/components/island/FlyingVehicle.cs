/*
 * A Vehicle that flies instead of using the NavMesh: Awake disables the agent, and in PATROL
 * Update moves the transform directly toward currentTarget, using the agent's speed value.
 * Helicopters head straight for the target and turn quickly. Other classes turn slowly, slow down
 * with heading error, and slow further near the end of the last sub-route. SetDestination and Stop
 * only toggle isFlying (a plane leaving a station also snaps to face its target), and
 * StartDriveMission picks the first waypoint at once.
 */
using UnityEngine;
using model.vo.island;

namespace view.components.island
{
	public class FlyingVehicle : Vehicle
	{

		private Vector3 direction;
		private Vector3 targetDir;
		
		private float force;
		
		public bool isFlying;
		
		public FlyingVehicle(){}
		
		
		public override void Awake(){
			base.Awake();
			checkRoutesForPhysics = true;
			distanceToComplete = 6f;
			navMeshAgent.enabled = false;
			
		}

		public override void Update(){

			base.Update();

			if( state == CreatureState.PATROL )
			{
				if( vehicleClass == VehicleEnum.VEHICLE_CLASS.HELICOPTER )
				{
					targetDir = currentTarget - transform.position;
					// Moves along the unflattened direction, so height changes directly; only the
					// rotation below uses the flattened targetDir.
					transform.position = transform.position + (targetDir.normalized * (navMeshAgent.speed) * Time.deltaTime);
					
					float speed = 8 * Time.deltaTime;
					targetDir.y = 0;
					
					Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, speed, 0.0f);
					transform.rotation = Quaternion.LookRotation(newDir);
				}
				else
				{

					// calc speed by distance to target.
					float speed = 0.6f; // rotationspeed
					// Turning is tripled to 1.8 rad/s within 5 units of the waypoint, to help
					// reach it.
					if( GetRemainingDistance() < 5 )
					{
						speed *= 3;
					}
					float step = speed * Time.deltaTime;
					// This uses targetDir from the previous frame; it is refreshed after the
					// rotation.
					Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0f);
					
					Debug.DrawRay(transform.position, newDir, Color.red);
					float dirAngle = Vector3.Angle( transform.forward, targetDir );
					
					transform.rotation = Quaternion.LookRotation(newDir);
					direction = transform.TransformDirection(Vector3.forward);
					targetDir = currentTarget - transform.position;
					float v = navMeshAgent.speed;
					// first->reduce speed dependend on rotation
					v = v * (1 - Mathf.Min(1, dirAngle/180f));
					// On the final sub-route's last two targets, speed scales with distance, e.g.
					// 40 units gives 0.5, and 120 units stays at 1.
					if( currentSubRouteIndex == subRoutes.Count-1 && currentTargetIndex >= currentSubRoute.Count - 2 )
					{
						v = v * Mathf.Clamp( GetRemainingDistance() / 80f, 0.5f, 1);
					}
					transform.position = transform.position + (direction.normalized * (v) * Time.deltaTime);

				}
			}
		}//eo update

		public override void StartDriveMission(RoadNetwork roadNetwork, RouteData routeData)
		{
			base.StartDriveMission(roadNetwork, routeData);
			SetNextWayPoint();
		}
		
		
		protected override void SetDestination(Vector3 pos)
		{
			if( currentSubRouteIndex > 0 && currentTargetIndex == 1 && vehicleClass == VehicleEnum.VEHICLE_CLASS.PLANE )
			{
				transform.LookAt(currentTarget);	// start at out of the stations goes down instead of in a half circle.
			}
			isFlying = true;
		}
		
		protected override void Stop(){
			isFlying = false;
		}
		
		protected override float GetRemainingDistance()
		{
			// Straight-line distance including height, not a path length.
			return Vector3.Distance( transform.position, currentTarget );
			
		}
	
	}
}
