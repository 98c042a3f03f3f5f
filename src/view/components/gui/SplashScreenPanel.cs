/*
 * Labels the panel with a version string on wake. It loads the front-page atlas texture when the
 * panel is shown and unloads it when the panel is hidden.
 */
using UnityEngine;

namespace view.components.gui
{
	public class SplashScreenPanel : MonoBehaviour
	{
		public UILabel versionNumberLabel;
		private UIAtlas atlas;

		public SplashScreenPanel () { }

		void Awake()
		{
			atlas = GetComponentInChildren<UISprite> ().atlas;
			// Version 1.2, code 5 and build count 40 give "v1.2 vc5 b40 " followed by the date.
			string buildVersion = "v" + VersionNumber.version;
			buildVersion = buildVersion + " vc" + VersionNumber.android_versioncode;
			buildVersion = buildVersion + " b" + VersionNumber.buildCount + " " + VersionNumber.date;
			versionNumberLabel.text = buildVersion;
		}

		public void SetAsActive(bool value)
		{
			if(value)
			{
				// The object is activated first so that GetComponentInChildren can find the
				// sprite.
				gameObject.SetActive (value);
				atlas = GetComponentInChildren<UISprite> ().atlas;
				atlas.spriteMaterial.mainTexture = (Texture2D) Resources.Load("Images/FrontpageAtlas",typeof(Texture2D));
			}
			else if(gameObject.activeSelf)
			{
				// This runs only if the panel is active, so hiding it again does not touch an
				// atlas that was already cleared.
				Resources.UnloadAsset(atlas.spriteMaterial.mainTexture);
				atlas.spriteMaterial.mainTexture = null;
				atlas = null;
				gameObject.SetActive(value);
			}
		}
	}
}
