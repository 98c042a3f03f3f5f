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
					// Turns adjustForce degrees every frame, while the other branches scale by
					// Time.deltaTime to give degrees per second.
					transform.Rotate( Vector3.up, adjustForce );
				}
			}
			else
			{
				rotater = Quaternion.AngleAxis( Time.deltaTime * adjustForce, Vector3.up );
				transform.localRotation =  transform.localRotation * rotater; 
			}
		}
	}
}
