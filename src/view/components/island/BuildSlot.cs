/*
 * Holds one building spot on the island, with an optional baseplate, model and minifig parented or
 * aligned to it. Awake records the slot's child transforms. AddModel hides them and RemoveModel
 * shows them again. Adding a baseplate or model points the renderers that use the checked shader
 * at one material instance owned by this slot. TouchDown and TouchRelease then tint that instance
 * without changing other slots. AddBoxCollider supplies the colliders used for clicks and for the
 * checks in ActivityArea.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

namespace view.components.island
{
	public class BuildSlot : MonoBehaviour
	{
		
		public string id;

		#region Properties

		[HideInInspector]
		public string areaId;

		[HideInInspector]
		public GameObject model;
		[HideInInspector]
		public GameObject baseplate;
		[HideInInspector]
		public GameObject minifig;

		private float modelHeight;

		/// <summary>
		/// Includes the slot's own transform, because GetComponentsInChildren returns the root too.
		/// Children parented after Awake, such as a baseplate, are not in this list.
		/// </summary>
		private Transform[] existingChildren;

		bool didAppear;
		public model.vo.legomodel.ModelGameData modelGameData{ get; set; }

		[HideInInspector]
		public bool isActive{ get; set; }

		[HideInInspector]
		public bool isBuildOn{ get; set; }

		[HideInInspector]
		public IslandArea islandArea{ get; set; }

		private bool uniquifiedMaterials;

		private Material myCombiColorMaterial;

		#endregion

		#region Unity Methods

		public void Awake ()
		{
			this.existingChildren = transform.GetComponentsInChildren<Transform> ();

		}

		private void OnEnable ()
		{
		}

		void OnDisable ()
		{
		}

		public void DebugClick ()
		{
			// Without a main camera there is no way to turn the slot's position into a screen
			// point, so nothing is sent.
			if (Camera.main == null) {
				return;
			}

			Island island = Component.FindObjectOfType<Island> ();
			// Builds a click-down input at the slot's on-screen position and passes it to the
			// Island, as if the user had tapped the slot.
			model.vo.InputVO input = new model.vo.InputVO ();
			input.onDown = true;
			input.type = global::model.vo.InputVO.INPUT_TYPE.CLICK;
			input.position = Camera.main.WorldToScreenPoint (transform.position);
				
			island.HandleInput (input);

		}

		public void StartUnlockSequence ()
		{
		}

		#endregion

		#region Public Methods

		public bool HasBaseplate ()
		{
			return baseplate != null;
		}

		public void AddBaseplate (GameObject baseplate)
		{
			this.baseplate = baseplate;
			baseplate.name = "baseplate_" + id;
			baseplate.transform.parent = transform;
			baseplate.transform.localPosition = Vector3.zero;
			baseplate.transform.localRotation = Quaternion.Euler (0, 0, 0);
			MiniFig[] minifigs = baseplate.GetComponentsInChildren<MiniFig> ();
			// The first MiniFig found under the baseplate is used. If there is none, any earlier
			// minifig reference is kept.
			if (minifigs.Length > 0) {
				minifig = minifigs.First ().gameObject;
			}

			UniqueifyMaterials ();
		}

		public bool HasModel ()
		{
			return this.model != null;
		}

		public void AddModel (GameObject model)
		{
			AddModel (model, true);
		}

		public void AddModel (GameObject model, bool parent)
		{
			this.model = model;

			// Hides every child recorded in Awake, but not the slot itself, so only the new model
			// stays visible under the slot.
			foreach (Transform t in existingChildren) {
				if (t != this.transform && t != null)
					t.gameObject.SetActive (false);
			}

			// Without parenting, the model is only moved to the slot's world pose and will not
			// follow later slot movement.
			if (parent) {
				model.transform.parent = transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localRotation = Quaternion.Euler (0, 0, 0);
			} else {
				model.transform.position = transform.position;
				model.transform.rotation = transform.rotation;
			}

			// Cached for GetModelHeight and the info bubble position; it is measured after
			// placement.
			modelHeight = ModelFactory.GetBounds (model).size.y;

			var lod = model.GetComponent<LODGroup> ();
			if (lod != null) {
				lod.RecalculateBounds ();
			}

			UniqueifyMaterials ();
		}

		public void ShowAsBroken ()
		{
			if (this.isBuildOn) {
				// Finds descendants named "Repair" and deactivates only the first one, and only
				// while the slot is built on.
				var me = this.model.GetComponentsInChildren<Transform>().Where(m => m.name == "Repair");
				if (me.Count() > 0) 
				{
					me.First().gameObject.SetActive(false);
				}
			}
		}

		public void RemoveModel ()
		{
			Destroy (this.model);
			this.model = null;
			foreach (Transform t in existingChildren) {
				t.gameObject.SetActive (true);
			}
			// Lets the next UniqueifyMaterials call reassign renderers. myCombiColorMaterial is
			// kept, so the same instance is reused.
			this.uniquifiedMaterials = false;
		}

		public void CenterModel ()
		{
			this.model.transform.position = transform.position;
			this.model.transform.rotation = transform.rotation;
		}

		public float GetModelHeight ()
		{
			// Reports zero height until the slot is built on, even if a model is attached.
			if (!isBuildOn)
				return 0f;
			return modelHeight;
		}

		public Vector3 GetInfoBubblePosition ()
		{
			return GetInfoBubblePosition (false);
		}

		public Vector3 GetInfoBubblePosition (bool ignoreModels)
		{
			// The minifig takes priority, 5 units up, then a built model at its measured height.
			// Otherwise, or when ignoreModels is set, the bubble sits 2 units above the slot.
			if (this.minifig != null && !ignoreModels) {
				return minifig.transform.position + new Vector3 (0f, 5f, 0f);
			} else if (isBuildOn && !ignoreModels && this.model) {
				return this.model.transform.position + new Vector3 (0f, modelHeight, 0f);
			} else {
				return transform.position + new Vector3 (0f, 2f, 0f);
			}
		}

		public void AddBoxCollider ()
		{
			bool added = false;

			var meshCombiner = this.GetComponentsInChildren<MeshFilter>();
			foreach (var mc in meshCombiner) {
				// Each mesh named combined_opaque gets a clickable marker linking back to this
				// slot and a mesh collider of its own shape. The null check stops a second call
				// from adding them again.
				if (mc.name == "combined_opaque" && mc.gameObject.GetComponent<BuildSlotClickeable> () == null) {
					var c = mc.gameObject.AddComponent<BuildSlotClickeable> ();
					c.parentSlot = this;
					var meshCollider = mc.gameObject.AddComponent<MeshCollider> ();
					meshCollider.sharedMesh = mc.sharedMesh;
					added = true;
				} 
			}

			if (gameObject.GetComponent<BoxCollider> () == null) {
				BoxCollider collider = gameObject.AddComponent<BoxCollider> ();
				// The default box is 20 by 20 in x and z and spans local heights 0.5 to 1.5.
				collider.size = new Vector3 (20f, 1f, 20f);
				collider.center = new Vector3 (0f, 1f, 0f);
			}

			if (HasModel ()) {
				if (this.model.GetComponent<BoxCollider> () == null)
				{
					ModelFactory.AddBoxCollider (this.model, true);
				}
			}
		}

		#endregion

		//Material Hacking higher :)

		#region Private Methods

		private void UniqueifyMaterials ()
		{
			this.uniquifiedMaterials = true;
			MeshRenderer[] mrs = this.GetComponentsInChildren<MeshRenderer> ();
			foreach (MeshRenderer mr in mrs) {
				if (mr.sharedMaterial != null && mr.sharedMaterial.shader.name == "LegoCombiColored") {
					if (this.myCombiColorMaterial == null) {
						// Reading .material gives this renderer its own copy of the material.
						// Every later matching renderer then shares that one copy.
						this.myCombiColorMaterial = mr.material;
					}
					mr.sharedMaterial = this.myCombiColorMaterial;
				}
			}
		}

		public void TouchDown ()
		{
			if (!this.uniquifiedMaterials) {
				UniqueifyMaterials ();
			}
			if (this.myCombiColorMaterial != null) {
				// Darkens the slot to dark grey on touch, and TouchColorDelay sets it back to
				// black 0.1 seconds later.
				this.myCombiColorMaterial.color = new Color (0.2f, 0.2f, 0.2f, 1f);
			}
			StartCoroutine (TouchColorDelay ());
		}

		private IEnumerator TouchColorDelay ()
		{
			yield return new WaitForSeconds (0.1f);
			if (this.myCombiColorMaterial != null) {
				this.myCombiColorMaterial.color = Color.black;
			}
		}

		public void TouchRelease ()
		{
			if (this.myCombiColorMaterial != null) {
				this.myCombiColorMaterial.color = Color.black;
			}
		}
		#endregion
	}
}
