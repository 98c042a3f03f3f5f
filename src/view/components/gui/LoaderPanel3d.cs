/*
 * Shows the 3D model of what is being loaded under one of three anchor objects; for islands it
 * also shows a vehicle inside a water-and-sky backdrop. AddModel replaces any earlier model and
 * vehicle, and ends by starting a scale-in tween. RemoveModel plays that tween in reverse, so
 * AddModel must run first. The model itself stays until the next AddModel destroys it.
 */
using UnityEngine;

namespace view.components.gui
{
    public class LoaderPanel3D : MonoBehaviour
    {

        private Renderer[] renders;

		[SerializeField]
		private AnimationCurve modelAnimIn;

		[SerializeField]
		private GameObject waterAndSky;

		[SerializeField]
		private GameObject planeDummy;

		[SerializeField]
		private GameObject boatDummy;
        
        [SerializeField]
        private GameObject defaultDummy;

        [SerializeField]
        private string boatPrefab;

        [SerializeField]
        private string planePrefab;

		public GameObject rotatingBrick;
		private GameObject[] all;
		private GameObject current;
		private TweenScale currentTween;
        private GameObject currentVehicle;
        private Vector3 waterAndSkyScale;

		void Awake()
		{
			// The backdrop's set scale is its final size.
			waterAndSkyScale = waterAndSky.transform.localScale;
			all = new GameObject[]
			{
				planeDummy,
				rotatingBrick
			};
		}

		public void AddModel(GameObject prefab, bool isIsland, bool isFlying)
		{
			if (current != null)
			{
				GameObject.Destroy(current);
			}

			// Islands go to the plane or boat anchor depending on isFlying; anything else goes to
			// the default anchor.
			GameObject dummy = isIsland ? (isFlying ? planeDummy : boatDummy) : defaultDummy;

            if (prefab != null)
            {
                current = (GameObject)GameObject.Instantiate(prefab);
            }
            else
            {
                // A null prefab still yields an empty placeholder, so the parenting and tween
                // below always have an object.
                current = new GameObject();
                current.name = "MissingLoaderObject";
            }

			current.transform.parent = dummy.transform;
			current.transform.localPosition = Vector3.zero;
			current.transform.localScale = Vector3.one;
			current.transform.localRotation = Quaternion.identity;

			//Set Particel BG
			if (isIsland)
			{
                // planePrefab and boatPrefab are Resources paths. The loaded vehicle sits inside
                // the backdrop at half scale and replaces the previous one.
                string allAlongPlanePrefab = isFlying ? planePrefab : boatPrefab;
				if (currentVehicle != null)
				{
					GameObject.Destroy(currentVehicle);
				}
				GameObject alongPlane = (GameObject)GameObject.Instantiate(Resources.Load(allAlongPlanePrefab));
				alongPlane.transform.parent = waterAndSky.transform;
				alongPlane.transform.localPosition = Vector3.zero;
				alongPlane.transform.localScale = Vector3.one*0.5f;
				alongPlane.transform.localRotation = Quaternion.identity;
                currentVehicle = alongPlane;

                // The backdrop grows from a tenth of its set scale back to that scale over one
                // second, even when an earlier grow has not finished.
                Vector3 destinationScale = waterAndSkyScale;
                waterAndSky.transform.localScale = destinationScale * .1f;
                iTween.ScaleTo(waterAndSky, iTween.Hash("scale", destinationScale, "time", 1f));

			}
			else
			{
                // Non-island models take the anchor's layer on every descendant, inactive ones
                // included.
                Transform[] children = current.GetComponentsInChildren<Transform>(true);
                foreach(Transform child in children)
                {
                    child.gameObject.layer = dummy.layer;
                }
			}

            // The backdrop is shown only for islands.
            waterAndSky.SetActive(isIsland);

			// The model starts at zero scale and grows to one over 0.4 s, after a 0.4 s delay,
			// shaped by modelAnimIn.
			current.transform.localScale = Vector3.zero;
			currentTween = UITweener.Begin<TweenScale>(current, 400 / 1000.0f);
			currentTween.delay = 400 / 1000.0f;
			currentTween.from = Vector3.zero;
			currentTween.to = Vector3.one;
            currentTween.animationCurve = modelAnimIn;
		}


		public void RemoveModel()
		{
            if( currentVehicle != null)
            {
                Destroy(currentVehicle);
            }

			// Reversing with no delay shrinks the model back to zero straight away.
			currentTween.delay = 0.0f;
			currentTween.PlayReverse();
		}
    }
}
