/*
 * Lets a walking creature's NavMeshAgent move only during a frame window of its walk clip, holding
 * it at stopSpeed for the rest of each loop.
 */
using System;
using UnityEngine;

namespace view.components.island
{
	public class BunnyHack : MonoBehaviour
	{
		private void Awake()
		{
			agent = GetComponent<NavMeshAgent>();
			creature = GetComponent<Creature>();
			modelAnimation = GetComponentInChildren<Animation>();
			// The text before the last underscore names the clip, so "bunny_2" gives
			// "anim_bunny_P_Walk"; a name without an underscore makes Substring throw.
			string modelName = name.Substring(0, name.LastIndexOf("_"));
			this.animWalkName = string.Format("anim_{0}_P_Walk", modelName);
		}

		private void Update()
		{
			if(this.creature.state == Creature.CreatureState.WALKING)
			{
				float loopTime = this.modelAnimation[this.animWalkName].time % this.modelAnimation[this.animWalkName].length;
				this.dbgCurFrame = (int)(loopTime * 30f);
				// Taking 30 frames per second, the defaults give moveSpeed from 0.067 s to 0.467 s
				// of each loop and stopSpeed elsewhere.
				agent.speed = ((loopTime < this.moveFrameStart / 30f) ? this.stopSpeed : ((loopTime > this.moveFrameEnd / 30f) ? this.stopSpeed : this.moveSpeed));
			}
		}

		private NavMeshAgent agent;

		private Creature creature;

		private Animation modelAnimation;

		protected string animWalkName;

		public float stopSpeed;


		public float moveSpeed = 40f;


		public int moveFrameStart = 2;


		public int moveFrameEnd = 14;

		public int dbgCurFrame;
	}
}
