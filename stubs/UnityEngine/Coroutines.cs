// Stand-in for the engine (UnityEngine): coroutines and what they may wait on (null = one frame,
// WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, WWW, AsyncOperation, another coroutine or a
// nested IEnumerator), run from the frame loop in Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal bool m_scene;
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// This jumps from 0 to 1 when done. The one exception is a scene load held by
		/// allowSceneActivation = false, which reports 0.9 as Unity does. Unity also reports
		/// intermediate progress while loading.
		/// </summary>
		public float progress { get { return m_done ? 1f : (m_scene && !allowSceneActivation ? 0.9f : 0f); } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;
		internal int m_wait;			// one of the Coroutines.* kinds
		internal int m_frame;			// not resumed before this frame
		internal double m_until;		// WaitForSeconds: not resumed before this time
		internal object m_on;			// WWW or AsyncOperation polled
		internal bool m_done;
		internal List<Coroutine> m_waiters;
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal const int FRAME = 0, SECONDS = 1, POLL = 2, END_OF_FRAME = 3, FIXED = 4, CHILD = 5;
		internal static readonly List<Coroutine> s_all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			GameObject go = owner.gameObject;
			if (owner.m_destroyed || go == null || !go.m_inScene || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_method = method };
			s_all.Add(c);
			Advance(c);
			return c;
		}

		// Runs the coroutine to its next yield and records what it waits on.
		internal static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				if (!Object.Alive(c.m_owner)) { Finish(c); return; }
				bool more;
				try { more = c.m_routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (c.m_done) return;
				if (!more) { Finish(c); return; }
				object y = c.m_routine.Current;
				if (y is IEnumerator)
				{
					Coroutine child = Start(c.m_owner, (IEnumerator)y, null);
					if (child == null || child.m_done) continue;
					y = child;
				}
				c.m_frame = Time.s_frame + 1;
				c.m_on = null;
				if (y is Coroutine && !((Coroutine)y).m_done)
				{
					Coroutine child = (Coroutine)y;
					c.m_wait = CHILD;
					if (child.m_waiters == null) child.m_waiters = new List<Coroutine>();
					child.m_waiters.Add(c);
				}
				else if (y is WaitForSeconds)
				{
					c.m_wait = SECONDS;
					c.m_until = Time.s_time + ((WaitForSeconds)y).m_seconds;
				}
				else if (y is WWW || y is AsyncOperation)
				{
					c.m_wait = POLL;
					c.m_on = y;
				}
				else if (y is WaitForEndOfFrame)
				{
					c.m_wait = END_OF_FRAME;
					if (!Host.s_endOfFrame) c.m_frame = Time.s_frame;
				}
				else if (y is WaitForFixedUpdate) c.m_wait = FIXED;
				else c.m_wait = FRAME;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_done = true;
			s_all.Remove(c);
			if (c.m_waiters == null) return;
			foreach (Coroutine w in c.m_waiters)
				if (!w.m_done) Advance(w);
		}

		// Resumes every coroutine whose wait is over in this phase of the frame.
		internal static void Run(int phase)
		{
			int frame = Time.s_frame;
			foreach (Coroutine c in s_all.ToArray())
			{
				if (c.m_done || c.m_wait == CHILD || frame < c.m_frame) continue;
				bool ready;
				switch (c.m_wait)
				{
					case SECONDS: ready = phase == FRAME && Time.s_time + Time.EPSILON >= c.m_until; break;
					case POLL: ready = phase == FRAME && (c.m_on is WWW ? ((WWW)c.m_on).isDone : ((AsyncOperation)c.m_on).isDone); break;
					default: ready = phase == c.m_wait; break;
				}
				if (ready) Advance(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_all.ToArray())
				if (ReferenceEquals(c.m_owner, owner) && match(c))
				{
					c.m_done = true;
					s_all.Remove(c);
				}
		}

		internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }
	}
}
