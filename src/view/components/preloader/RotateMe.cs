/*
 * Spins the object about the up axis by adjustForce degrees per second, per frame.
 */
using UnityEngine;

namespace view.components.preloader
{
	public class RotateMe : MonoBehaviour {
		public bool local;
		public int adjustForce;  
		private Quaternion rotater;
	
		
		void Start () {
	
		}
		public void Update () {
			if( rigidbody )
			{
				if( local )
				{
					var dir = transform.localRotation.eulerAngles;
					dir.y += Time.deltaTime * adjustForce;
					transform.localRotation = Quaternion.Euler( dir );
				}
				else
				{
					// Turns adjustForce degrees per second, as the other branches do.
					transform.Rotate( Vector3.up, Time.deltaTime * adjustForce );
				}
			}
			else
			{
				// Multiplying on the right turns the object about its own up axis.
				rotater = Quaternion.AngleAxis( Time.deltaTime * adjustForce, Vector3.up );
				transform.localRotation =  transform.localRotation * rotater; 
			}
		}
	}
}
