/*
 * Animates a fish with iTween: Start turns it to a random heading within 2 s and then calls
 * Appear. Appear bobs it endlessly to y 3 and back and spins it a full turn every 6 s. Hide stops
 * all its tweens, drops it to y 0 and reappears after a turn of 5 to 9 seconds, because
 * Random.Range with integers excludes 10.
 */
using UnityEngine;
using view.components.island;


namespace view.components.island
{
	public class Fish : MonoBehaviour 
	{
		public Fish ()
		{
		}

		public void Start()
		{
			iTween.RotateTo (this.gameObject, 
			                 iTween.Hash(
				"y", Random.Range(0, 360), 
				"time", Random.Range(0f, 2f),
				"oncompletetarget", this.gameObject,
				"oncomplete", "Appear"));
		}
			
		public void Hide()
		{
			iTween.Stop(this.gameObject);
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
			iTween.RotateTo (this.gameObject, 
			                 iTween.Hash(
				"y", Random.Range(0, 360), 
				"time", Random.Range(5, 10),
				"oncompletetarget", this.gameObject,
				"oncomplete", "Appear"));
		}

		public void Appear()
		{

				iTween.MoveTo (this.gameObject, iTween.Hash(
						"y", 3,
						"time", 1,
						"looptype", "pingPong",
						"easetype", iTween.EaseType.easeInOutSine));

			
			iTween.RotateBy(this.gameObject, iTween.Hash(
							"y", 1,
							"time", 6,
							"easetype", iTween.EaseType.linear,
							"looptype", "loop"));
		}	
	}
}
