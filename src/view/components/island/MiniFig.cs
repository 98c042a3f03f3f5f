/*
 * Creature subclass that makes a minifigure wander inside the BoxCollider of its assigned build
 * slot. Awake sets the clip names and allows animation only when an Idle clip exists. Start slows
 * Idle, sets idle timing, adds a NavMeshAgent tuned for fast turns and reads the slot's box.
 * GetNextDestination picks random points in that box, WALK proceeds only once both agent and box
 * exist, and Update turns any smashing state straight back to idle.
 */
using UnityEngine;

namespace view.components.island
{
    /// <summary>
    /// Is attached to a Minifigure. Creates a LEGO animation  to the model.
    /// </summary>
    public class MiniFig : Creature
    {
        public GameObject buildslot;

        private BoxCollider parentArea;

        public override void Awake()
        {
            base.Awake();
            animMoveName = "Move";
            animWalkName = "Walk";
            animIdleName = "Idle";
            animSmashName = "Smash";
            canAnimate = (modelAnimation != null && modelAnimation.GetClipCount() > 0 && modelAnimation.GetClip(animIdleName) != null);
        }

        public void Start()
        {
            animation[animIdleName].speed = 0.3f;
            idleTimeMin = 3.0f;
            idleTimeMax = 6.0f;
            // Random.Range with int arguments excludes the maximum, so the first idle time is 0 or
            // 1.
            idleTime = Random.Range(0, 2);
            lastChangeDir = Time.timeSinceLevelLoad;

            navMeshAgent = gameObject.AddComponent<NavMeshAgent>();
            navMeshAgent.radius = 1;
            navMeshAgent.speed = 9;
            navMeshAgent.height = 4;
            navMeshAgent.acceleration = 200;
            navMeshAgent.angularSpeed = 1250;
            navMeshAgent.stoppingDistance = 0;
            navMeshAgent.autoBraking = true;
            navMeshAgent.baseOffset = 0;
            parentArea = buildslot.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Returns a new destionation.
        /// </summary>
        protected override Vector3 GetNextDestination()
        {
            if (parentArea == null)
            {
                // Before Start has run, or when the slot has no BoxCollider, the figure keeps its
                // current position.
                return transform.position;
            }
            // x and z spread randomly across the world bounds, while y adds the collider's local
            // center height to bounds.min.y; e.g. min (0,2,0), size (10,4,6), center.y 1 and
            // random values 0.5 and 0.5 give (5,3,3).
            Vector3 destination = parentArea.bounds.min + new Vector3(parentArea.bounds.size.x * Random.value, parentArea.center.y, parentArea.bounds.size.z * Random.value);
            return destination;
        }

        public override void DoAction(CreatureAction action, string target, Obstacle obstacle = null)
        {
            switch (action)
            {
                case CreatureAction.WALK:
                    if (navMeshAgent != null && parentArea != null)
                    {
                        base.DoAction(action, target, null);
                    }
                    break;
                case CreatureAction.WAIT:
                    if (navMeshAgent != null)
                    {
                        navMeshAgent.Stop();
                    }
                    animation.Stop();
                    state = CreatureState.WAITING;
                    break;
                default:
                    base.DoAction(action, target, null);
                    break;
            }
        }

        public override void Update()
        {
            base.Update();
            if (state == CreatureState.SMASHING)
            {
                DoAction(CreatureAction.IDLE);
            }
        }
    }
}
