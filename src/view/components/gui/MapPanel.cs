/*
 * Drives the world map: it finds its widgets by name, shows island buttons, clouds and paths by
 * unlock state, and opens or closes the map with a scale tween. The switch and close buttons both
 * ask listeners to toggle the map through OnShowMapClicked; the map only changes when ShowMap is
 * called back. Picking an island closes the map first and only then raises OnIslandClicked. The
 * map texture is loaded on each open and unloaded on each close.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace view.components.gui
{
	public class MapPanel : MonoBehaviour
	{
		public event MainGuiMediator.GuiEventBool OnShowMapClicked;
		public event MainGuiMediator.GuiEventId OnIslandClicked;

		private UIWidget map;
		private UIWidget switchButton;
		private UIWidget closeButton;

		private Dictionary<string, UIWidget> clouds = new Dictionary<string, UIWidget>();
		private Dictionary<string, UIWidget> buttons = new Dictionary<string, UIWidget>();
		private Dictionary<string, UIWidget> paths = new Dictionary<string, UIWidget>();

		private UIAtlas mapAtlas;

        private bool origScaleSet;
        private Vector3 origScale;
        public Transform mapScaleRoot;

        public void Awake()
		{
			// Only widgets active at this point are found, and First throws if a looked-up name is
			// missing. So every island needs a button and, except HomeIsland, a cloud and a path.
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();

			map = widgets.Where(w => w.name == "Map").First();

			foreach(string islandId in Scripts.Core.SceneNames.ALL_ISLANDS)
			{
				if (islandId != "HomeIsland") //Home do not have clouds/paths
				{
					clouds.Add(islandId, widgets.Where(w => w.name == islandId + "_cloud").First());
					paths.Add(islandId, widgets.Where(w => w.name == islandId + "_path").First());
				}
				buttons.Add(islandId, widgets.Where(w => w.name == islandId + "_button").First());
				buttons[islandId].GetComponent<BuildButton>().OnRelease += HandleOnRelease;
			}

			mapAtlas = map.GetComponentInChildren<UISprite>().atlas;

			map.gameObject.SetActive(false);

			switchButton = widgets.Where(w => w.name == "SwitchButton").First();
			switchButton.GetComponent<BuildButton>().OnRelease += HandleOnSwitch;

			closeButton = widgets.Where(w => w.name == "Close").First();
			closeButton.GetComponent<BuildButton>().OnRelease += HandleOnSwitch;
		}

		public void SetIslandsUnlocked(Dictionary<string, bool> islandState)
		{
			// An unlocked island shows its button and path and hides its cloud; ids not on the map
			// are ignored.
			foreach(KeyValuePair<string, bool> state in islandState)
			{
				if (buttons.ContainsKey(state.Key)) 
				{
					buttons[state.Key].gameObject.SetActive(state.Value);
				}

				if (clouds.ContainsKey(state.Key)) 
				{
					clouds[state.Key].gameObject.SetActive(!state.Value);
				}

				if (paths.ContainsKey(state.Key)) 
				{
					paths[state.Key].gameObject.SetActive(state.Value);
				}
			}
		}

		private void HandleOnRelease(string id)
		{
            // Shrinks to 1% of the stored scale, then hides the map and raises OnIslandClicked
            // with the island id.
            StartCoroutine(ScaleSequence(false, 0.01f, id));
        }

		public void ShowMap(bool value)
		{
			if (value)
			{
                map.gameObject.SetActive(value);
                
                // Fetched again because each close sets mapAtlas to null.
                mapAtlas = map.GetComponentInChildren<UISprite>().atlas;
                StartCoroutine(ScaleSequence(true, 1f, string.Empty));
            }
            else
            {
                // Do this so negative button wont trigger twice.
                if (map.gameObject.activeSelf == true)
                {
                    StartCoroutine(ScaleSequence(false, 0.1f, string.Empty));
                }
            }
        }

        //Scale the Scroll view according to if it should be activated or deactivated
        private IEnumerator ScaleSequence(bool enableDisable, float destScale, string goToIslandId)
        {
            // The first call stores the untouched scale, so later calls never use a half-tweened
            // scale as the base. With a stored scale of 1, opening goes from 0.1 to 1, closing
            // from 1 to 0.1, and an island pick from 1 to 0.01.
            if (!origScaleSet)
            {
                origScale = mapScaleRoot.localScale;
                origScaleSet = true;
            }

            

            if (enableDisable)
            {
                map.gameObject.SetActive(true);
                mapScaleRoot.localScale = origScale * 0.1f;
                mapAtlas.spriteMaterial.mainTexture = (Texture2D)Resources.Load("Images/MapAtlas", typeof(Texture2D));
            }

            iTween.ScaleTo(mapScaleRoot.gameObject, iTween.Hash(
                            "scale", origScale * destScale,
                            "time", 0.36f,
                            "easetype", enableDisable ? iTween.EaseType.easeInSine : iTween.EaseType.easeOutSine));

            // Waits as long as the tween lasts, so the hide and unload below happen after the
            // shrink has been seen.
            yield return new WaitForSeconds(0.36f);

            // A second close within the tween finds the map already hidden and unloaded.
            if (!enableDisable && mapAtlas != null)
            {
				map.gameObject.SetActive(enableDisable);
                Resources.UnloadAsset(mapAtlas.spriteMaterial.mainTexture);
                mapAtlas.spriteMaterial.mainTexture = null;
                mapAtlas = null;
            }

            if (goToIslandId != string.Empty && OnIslandClicked != null)
            {
                OnIslandClicked(goToIslandId);
            }
        }

        public void ShowButtons(bool value)
        {
            switchButton.gameObject.SetActive(value);
            closeButton.gameObject.SetActive(value);
        }

		private void HandleOnSwitch(string id)
		{
			if (OnShowMapClicked != null)
			{
				// Asks for the opposite of what is shown now; the same request serves both the
				// switch and the close button.
				OnShowMapClicked(!mapVisible);
			}
		}

		public bool mapVisible
		{
			get
			{
				// Uses activeInHierarchy, so a disabled parent also reads as not visible.
				return map.gameObject.activeInHierarchy;
			}
		}
	}
}
