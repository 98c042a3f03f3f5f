using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using model.vo;
using view.components.sound;

namespace controller
{
	/// <summary>
	/// Shows the message of the body (AlertVO) in the scene's Alert window, made if the scene has
	/// none, with the alert sound.
	/// </summary>
	public class AlertCommand : SimpleCommand
	{
		public override void Execute(INotification notification)
		{
			string message = (notification.Body as AlertVO).message;
			Debug.LogWarning("Alert: " + message);

			Alert alert = Object.FindObjectOfType<Alert>();
			if (alert == null)
			{
				alert = new GameObject("_Alert").AddComponent<Alert>();
			}
			alert.DisplayMessage(message);
			SoundManager.instance.PlaySound(SoundNames.FX_ALERT);
		}
	}
}
