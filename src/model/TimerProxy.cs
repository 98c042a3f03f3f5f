/*
 * Puts a repeating timer component on a new GameObject and turns each of its intervals into a
 * "timer_update" notification once StartTimer has run.
 */
using PureMVC.Patterns;
using helpers;
using UnityEngine;

namespace model
{
	public class TimerProxy : Proxy
	{
		public new const string NAME = "TimerProxy";
		public RepeatTimerGameObject repeatTimer;
		public TimerProxy() : base(NAME)
		{
			// Each construction creates another GameObject and timer.
			GameObject timerGameObject = new GameObject();
			timerGameObject.name = "_RepeatTimerGameObject";
			repeatTimer = timerGameObject.AddComponent<RepeatTimerGameObject>();
			repeatTimer.OnInterval += onTimer;
		}
		public void StartTimer()
		{
			repeatTimer.StartTimer(2.0f);
		}
		
		void onTimer()
		{
			SendNotification("timer_update");
		}
	}
}
