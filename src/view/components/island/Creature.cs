/*
 * Moves a creature around a NavMesh by alternating between walking to a destination and idling for
 * a random time; it can also be sent to smash an obstacle or to face the camera. Update checks the
 * current state each frame and switches state through DoAction. A WALK action picks a point with
 * GetNextDestination and hands it to SetCurrentDestination, which computes the path and sets
 * WALKING. A SMASH action runs a coroutine that grows the creature in, steps the obstacle's
 * animation until it is destroyed, then returns to idle and raises OnSmashComplete with the
 * remembered target id. Awake must run before Update, because it resolves the clip names and the
 * agent.
 */
using UnityEngine;
using System.Collections;

namespace view.components.island
{
	public class Creature : MonoBehaviour {
	
		public enum CreatureState
		{
			WALKING = 0,
			IDLE,
			SMASHING,
			ATTENTION,
			WAITING,
			PATROL
		}
		
		public enum ESmashBehaviourType
		{
			POP = 0,
			GROWSHRINK,
			WALKTO,
			IDLE
		}
		
		public enum CreatureAction
		{
			WALK = 0,
			IDLE,
			SMASH,
			ATTEND,
			WAIT
		}

		public delegate void CreatureEvent( Creature creature, string id );
		public event CreatureEvent OnSmashComplete;
		
		/// <summary>
		/// False when there is no Animation component, when it has no clips, or when it lacks the
		/// idle clip; every animation call below is guarded by it.
		/// </summary>
		protected bool canAnimate = true;
		
		public ESmashBehaviourType smashAppearBehaviour = ESmashBehaviourType.POP;
		public ESmashBehaviourType smashDisappearBehaviour = ESmashBehaviourType.IDLE;
		
		public CreatureState state = CreatureState.IDLE;
		
		private NavMeshAgent _navMeshAgent;
		protected NavMeshAgent navMeshAgent
		{
			get { return _navMeshAgent; }
			set { _navMeshAgent = value; }
		}
		
		public BuildSlot parentBuildSlot { get;set; }
		
		/// <summary>
		/// Time at which the creature last entered idle; in the IDLE state, Update compares the
		/// time since then against idleTime.
		/// </summary>
		protected float lastChangeDir;
		/// <summary>
		/// Redrawn between idleTimeMin and idleTimeMax on each IDLE action, and reset to 5 by a
		/// smash.
		/// </summary>
		protected float idleTime = 5f;
		protected float idleTimeMin = 3;
		protected float idleTimeMax = 6;
		
		/// <summary>
		/// Stuck detection: set on the first slow frame while walking, with lastStuckTime holding
		/// when that happened.
		/// </summary>
		private bool mightBeStuck;
		private float lastStuckTime;

		public float velocity;
		private Vector3 destination;
		private Vector3 lastPos = Vector3.zero;
		/// <summary>
		/// Distance moved since lastPos, which is taken at the end of the previous Update, so it is
		/// per frame rather than per second.
		/// </summary>
		private float actualVelocity
		{
			get{ return Vector3.Distance(transform.position, lastPos); }
		}
		
		
		/// <summary>
		/// Base names only; Awake prefixes them, e.g. an object named "Crab_3" gets
		/// "anim_Crab_P_Idle".
		/// </summary>
		protected string animMoveName = "Move";
		protected string animWalkName = "Walk";
		protected string animIdleName = "Idle";
		protected string animSmashName = "Smash";
		
		protected Animation modelAnimation;
		
		/// <summary>
		/// Kept across actions; only a non-empty target passed to DoAction replaces it.
		/// </summary>
		private string currentTargetId = string.Empty;
		
		public void DisableNavMeshAgent()
		{
			_navMeshAgent.enabled = false;
		}

		public float GetNavMeshAgentRadius()
		{
			if (_navMeshAgent != null)
			{
				return _navMeshAgent.radius;
			}

			return 0;
		}

		public virtual void Awake(){
			// Takes everything before the last underscore, e.g. "Crab_Big_2" gives "Crab_Big"; a
			// name with no underscore makes LastIndexOf return -1 and Substring throw.
			string modelName = name.Substring(0, name.LastIndexOf("_"));
			animMoveName = "anim_"+modelName+"_P_"+animMoveName;
			animIdleName = "anim_"+modelName+"_P_"+animIdleName;
			animSmashName = "anim_"+modelName+"_P_"+animSmashName;
			animWalkName = "anim_"+modelName+"_P_"+animWalkName;
			
			modelAnimation = gameObject.GetComponentInChildren<Animation>();
			navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
			// Backdated by idleTime, so the first IDLE check in Update already finds the timeout
			// reached and starts walking.
			lastChangeDir = Time.timeSinceLevelLoad - idleTime;
			canAnimate = modelAnimation != null && modelAnimation.GetClipCount() > 0 && modelAnimation.GetClip(animIdleName) != null;
		}
		
		public ActivityArea area;
		
		public virtual void Update(){

			// While the agent is off (e.g. during a smash), velocity keeps its last value.
			if( navMeshAgent.isActiveAndEnabled )
			{
				velocity = actualVelocity;
			}

			switch( state )
			{
				case CreatureState.IDLE:
					
					if( Time.timeSinceLevelLoad - lastChangeDir > idleTime )
					{
						DoAction( CreatureAction.WALK );
					}
					break;

				case CreatureState.WALKING:

					if (navMeshAgent.hasPath)
					{
						if (navMeshAgent.remainingDistance < 1f)
						{
							DoAction( CreatureAction.IDLE );
						}
						else if( navMeshAgent.remainingDistance == float.PositiveInfinity )
						{
							DoAction( CreatureAction.WALK );
						}
						else if( actualVelocity < .2f )
						{
							if( !mightBeStuck )
							{
								lastStuckTime = Time.timeSinceLevelLoad;
								mightBeStuck = true;
							}

							if( Time.timeSinceLevelLoad - lastStuckTime > 2f )
							{
								mightBeStuck = false;
								DoAction( CreatureAction.WALK );
							}
						}
						else
						{
							mightBeStuck = false;
						}
					}
					else
					{
						DoAction( CreatureAction.WALK );
					}
					break;

				// The smash coroutine drives this state, so Update does nothing here.
				case CreatureState.SMASHING:
					break;

				case CreatureState.ATTENTION:

					if( Camera.main != null )
					{
						LookAtPosition( Camera.main.transform.position );
					}
					break;
			}

			// Stored last, so the next frame's actualVelocity measures the movement made over this
			// frame.
			lastPos = transform.position;
		}
		
		public virtual void DoAction( CreatureAction action )
		{
			// An empty target leaves currentTargetId unchanged.
			DoAction( action, string.Empty );
		}
		
		public virtual void DoAction( CreatureAction action, string target, Obstacle obstacle = null )
		{
			if( target != string.Empty )
			{
				currentTargetId = target;
			}

			switch( action )
			{
				case CreatureAction.WALK:

					// The agent is re-enabled here because a smash and GoHome turn it off.
					if( !navMeshAgent.enabled )
					{
						navMeshAgent.enabled = true;
					}
					
					if( collider != null )
					{
						collider.enabled = true;
					}
					
					mightBeStuck = false;

					Vector3 targetPosition = GetNextDestination();
					SetCurrentDestination( targetPosition );
					break;

				case CreatureAction.IDLE:
					
					if( collider != null )
					{
						collider.enabled = true;
					}
					
					// Restarts the idle countdown that Update checks.
					lastChangeDir = Time.timeSinceLevelLoad;
					
					if( navMeshAgent != null && navMeshAgent.hasPath )
					{
						navMeshAgent.Stop();
					}

					state = CreatureState.IDLE;
					
					idleTime = Random.Range( idleTimeMin, idleTimeMax );
					
					if( canAnimate )
					{
						modelAnimation.CrossFade( animIdleName );
					}
					break;

				case CreatureAction.SMASH:
					
					// obstacle must not be null. The state only changes to SMASHING inside the
					// coroutine, after the grow-in.
					StartCoroutine( SmashSequence( obstacle ) );
					break;
				
				case CreatureAction.ATTEND :

					if( collider != null )
					{
						collider.enabled = true;
					}

					// The velocity is zeroed as well as stopping the agent, so the creature does
					// not coast; Update then turns it toward the main camera each frame.
					navMeshAgent.velocity = Vector3.zero;
					navMeshAgent.Stop();

					if (canAnimate)
					{
						modelAnimation.CrossFade(animIdleName);
					}

					state = CreatureState.ATTENTION;
					break;
			}
		}
		
		/// <summary>
		/// Disables the collider and stops the agent, faces the first ObstacleAnimation (inactive
		/// children included), and scales up from 10% over 0.4 s. It then disables the agent,
		/// enters SMASHING and loops over obstacle animation steps, waiting each time until the
		/// obstacle is no longer busy.
		/// </summary>
		private IEnumerator SmashSequence( Obstacle obstacle )
		{
			if( collider != null )
			{
				collider.enabled = false;
			}
			navMeshAgent.velocity = Vector3.zero;
			if( navMeshAgent.isActiveAndEnabled )
			{
				navMeshAgent.Stop();
			}
			
			ObstacleAnimation[] oanimlist = obstacle.GetComponentsInChildren<ObstacleAnimation>( true );
			// With no ObstacleAnimation the coroutine ends here, with no state change and no
			// OnSmashComplete.
			if( oanimlist.Length == 0 )
			{
				Debug.LogError("No obstacleanim found on item: "+obstacle.name);
				yield break;
			}
			ObstacleAnimation oanim = oanimlist[0];
			
			if( oanim.gameObject.activeInHierarchy == false )
			{
				Debug.LogWarning("Obstacle is disabled-ish..."+obstacle.name);
			}
			
			Vector3 lookdir = oanim.GetCurTransform().position - transform.position;
			// Flattened so the creature only turns around the vertical axis.
			lookdir.y = 0;
			Quaternion dir = Quaternion.LookRotation( lookdir, Vector3.up );
			transform.rotation = dir;
			
			Vector3 origscale = transform.localScale;
			// origscale is captured first so the tween grows back to the real size.
			transform.localScale = origscale * 0.1f;
			iTween.ScaleTo( gameObject, iTween.Hash(
				"scale", origscale,
				"time", 0.4f 
			) );
			
			// Matches the 0.4 s scale tween before the smash starts.
			yield return new WaitForSeconds(0.4f);
			
			lastChangeDir = Time.timeSinceLevelLoad;
			// The agent stays off for the whole smash so it does not move the creature.
			navMeshAgent.enabled = false;
			idleTime = 5f;
			
			state = CreatureState.SMASHING;
			
			if( canAnimate )
			{
				modelAnimation.Play( animSmashName );
			}
			
			Transform curTrans = null;
			while( oanim.IsTotallyDestroyed() == false )
			{
				oanim.DoAnimationStep();
				if( oanim.GetCurTransform() != curTrans )
				{
					lookdir = oanim.GetCurTransform().position - transform.position;
					lookdir.y = 0;
					dir = Quaternion.LookRotation( lookdir, Vector3.up );
					iTween.RotateTo( gameObject, iTween.Hash(
						"rotation", dir.eulerAngles,
						"time", 0.3f 
					) );
				}
				while( oanim.isBusy == true )
				{
					yield return null;
				}
				yield return null;
				
			}
			
			yield return null;
			
			// Re-enabled before going idle; IDLE calls Stop only when the agent has a path.
			navMeshAgent.enabled = true;
			DoAction( CreatureAction.IDLE, currentTargetId );
			
			// Raised after the switch to IDLE, so handlers already see the creature idle.
			if( OnSmashComplete != null )
			{
				OnSmashComplete( this, currentTargetId ); 
			}
		}
		
		public virtual void GoHome()
		{
			if (this.parentBuildSlot == null)
			{
				return;
			}
			
			// A false result covers both a failed path and one ending more than 1 unit from the
			// slot; in either case the creature is placed on the slot directly, with the agent
			// disabled around the move.
			bool success = SetCurrentDestination( this.parentBuildSlot.transform.position );
			if (!success)
			{
				navMeshAgent.enabled = false;
				this.transform.position = this.parentBuildSlot.transform.position;
				navMeshAgent.enabled = true;
			}
		}
		
		public virtual void LookAtPosition( Vector3 position )
		{
			transform.LookAt( new Vector3(position.x, transform.position.y, position.z) );	
		}
		
		protected virtual Vector3 GetNextDestination()
		{
			// A 20% chance of heading to the parent slot; otherwise area must be set.
			if( Random.value < 0.2f && parentBuildSlot != null )
			{
				return parentBuildSlot.transform.position;
				
			}
			else
			{
				return area.GetRandomPosition();
			}
		}
		
		public virtual Vector3 GetCurrentTargetDestination ()
		{
			return navMeshAgent.destination;	
		}
		
		public bool SetCurrentDestination( Vector3 dest )
		{
			bool success = false;
			NavMeshPath path = new NavMeshPath();
			// When no path is found, nothing changes and success stays false, so the corner lookup
			// below is skipped by the && short-circuit.
			if( NavMesh.CalculatePath( transform.position, dest, NavMesh.AllAreas, path) )
			{
				success = navMeshAgent.SetPath( path );
				// Set whenever a path was calculated, even if SetPath returns false.
				state = CreatureState.WALKING;
				if( canAnimate )
				{
					if( modelAnimation.GetClip( animWalkName ) != null )
					{
						modelAnimation.Play( animWalkName );
						// The Walk clip plays at 1.2x speed; the Move clip is the fallback.
						modelAnimation[animWalkName].speed = 1.2f;
					}
					else if( modelAnimation.GetClip( animMoveName ) != null )
					{
						modelAnimation.Play( animMoveName );
					}
				}
			}

			// True only if the path ends within 1 unit of dest, e.g. a partial path stopping 3
			// units short returns false while the creature still walks it.
			return (success && Vector3.Distance(path.corners[path.corners.Length-1],dest) < 1f );
		}
	
	}
}
