using UnityEngine;
using System.Linq;  

using System.Collections.Generic;

/**
 * View > BlobShadow
 * 
 * Supported messages:
 * 
 * 
 * Description:
 *  - Add blobshadow to a gameobject
 **/
namespace view.components {
	public class BlobShadow : MonoBehaviour
	{
		void Awake ()
		{
		
		}
		
		void Update ()
		{
			// Keeps the shadow object facing straight down whatever the parent's rotation is.
			transform.rotation = Quaternion.LookRotation(Vector3.down);
		}
		
		public static void AddBlobShadow ( GameObject go ) {
			Dictionary<GameObject, int> cachedLayers = new Dictionary<GameObject, int>();
			
			// GetComponentsInChildren includes go itself, so the root is relayered too.
			GameObject[] goList = go.GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToArray();
			
			// Every object is moved into CastBlobShadows so that the camera's culling mask sees
			// only this model. cachedLayers keeps the previous layers, which come back once the
			// shadow is rendered.
			for (int i = 0; i < goList.Length; i ++) {
				cachedLayers[goList[i]] = goList[i].layer;
				goList[i].layer = LayerMask.NameToLayer("CastBlobShadows");
			}
			
			Bounds bounds = ModelFactory.GetBounds(go);
			// The radius is the horizontal half-diagonal of the bounds. For example, extents x=3
			// and z=4 give 5.
			float radius = new Vector2(bounds.extents.x, bounds.extents.z).magnitude;		
			
			GameObject shadow = new GameObject();
			shadow.name = "shadow";
			shadow.transform.parent = go.transform;
			shadow.transform.position = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			shadow.transform.rotation = Quaternion.LookRotation(Vector3.down);

			RenderTexture renderTexture = (RenderTexture) Resources.Load("tmp/RenderTexture");
		
			Camera cam = shadow.AddComponent<Camera>();
			cam.orthographic = true;
			// Clip planes from -5 to 5 take in 5 units on either side of the model's base.
			cam.nearClipPlane = -5;
			cam.farClipPlane = 5;
			cam.orthographicSize = radius;
			cam.transform.parent = go.transform;
			cam.cullingMask = 1 << LayerMask.NameToLayer("CastBlobShadows");
			cam.targetTexture = renderTexture;
			// Renders once; the camera is then switched off, so not every frame. The texture comes
			// from Resources.Load, so each shadow created here renders into the same asset.
			cam.RenderWithShader(Shader.Find("Hidden/Grayscale Effect"), "");
			cam.enabled = false;
			foreach (KeyValuePair<GameObject, int> cached in cachedLayers) {
				cached.Key.layer = cached.Value;
			}
			
			Material shaderMaterial = new Material(Shader.Find("Projector/Multiply"));
			shaderMaterial.SetTexture("_ShadowTex", renderTexture);
			shaderMaterial.SetTexture("_FalloffTex", (Texture2D) Resources.Load("Textures/Falloff"));
		
			Projector projector = shadow.AddComponent<Projector>();
			projector.isOrthoGraphic = true;
			projector.material = shaderMaterial;
			projector.aspectRatio = 1f;
			projector.nearClipPlane = -5;
			projector.farClipPlane = 5;
			// Inverting the mask makes the projector ignore every layer except ReceiveBlobShadows.
			projector.ignoreLayers = ~(1 << LayerMask.NameToLayer("ReceiveBlobShadows"));
			projector.orthoGraphicSize = radius;
			
		}
	
	}
	
}
