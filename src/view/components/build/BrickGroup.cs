using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace view.components.build {
	/// <summary>
	/// One module of the model being built, with its Brick children. The group is assembled while
	/// every brick sits on the pose it had when SaveStartPosition was called.
	/// </summary>
	public class BrickGroup : MonoBehaviour {

		public delegate void BrickGroupEvent(BrickGroup group);
		public event BrickGroupEvent OnBricksPlacedCorrect;

		public string id;

		public bool isPlacedCorrect { get; set; }
		public bool singleBrick { get; set; }
		public bool dragable { get; set; }
		public bool locked { get; private set; }
		public bool debugSnappedIntoPlace { get; private set; }
		/// <summary>
		/// World position the group returns to after a rejected drop.
		/// </summary>
		public Vector3 lastPlacedPos { get; set; }
		/// <summary>
		/// World position of the group's place in the finished model.
		/// </summary>
		public Vector3 startPosition { get; private set; }
		/// <summary>
		/// Ids of the groups with the same bricks, this one included; one list shared by all of them.
		/// </summary>
		public List<string> similarGroupIds { get; set; }
		public Quaternion origRot { get; set; }
		public bool origRotSet { get; set; }

		public bool isAssembled {
			get { return brickChildren.All(b => b.isAtStartpos); }
		}

		public IEnumerable<Brick> brickChildren {
			get { return GetComponentsInChildren<Brick>(); }
		}

		public Bounds bounds {
			get { return GetCalculatedBounds(); }
		}

		public Bounds GetCalculatedBounds () {
			return ModelFactory.GetBounds(gameObject);
		}

		/// <summary>
		/// Twins have equal hashes: the hash is made from the sorted designs and materials of the
		/// bricks, so groups built from the same bricks match wherever they sit.
		/// </summary>
		public override int GetHashCode () {
			return string.Join(";", brickChildren.Select(b => b.brickdata.designId + ":" + b.brickdata.materialId).OrderBy(s => s, System.StringComparer.Ordinal)).GetHashCode();
		}

		/// <summary>
		/// Must be called while the group stands assembled on its place in the model.
		/// </summary>
		public void SaveStartPosition () {
			startPosition = transform.position;
		}

		/// <summary>
		/// The loose bricks fly into formation in arcs, one after another; OnBricksPlacedCorrect
		/// follows when the last one lands.
		/// </summary>
		public void PlaceBricksCorrect () {
			PlaceBricks(0.6f, 0.05f, 0.2f, 0f, false);
		}

		/// <summary>
		/// Each brick moves straight to its pose over time plus up to timeRandom seconds, starting
		/// delay plus timeStep per brick later. With no time and no delay every brick snaps at once.
		/// </summary>
		public void PlaceBricksCorrect (float time, float timeStep, float timeRandom, float delay) {
			PlaceBricks(time, timeStep, timeRandom, delay, true);
		}

		/// <summary>
		/// A single brick slides straight to its pose.
		/// </summary>
		public void PlaceBricksCorrectLinear () {
			PlaceBricks(0.2f, 0f, 0f, 0f, true);
		}

		private void PlaceBricks (float time, float timeStep, float timeRandom, float delay, bool linear) {
			RemoveCombinedCopy();
			int i = 0;
			foreach (Brick brick in brickChildren) {
				float brickDelay = delay + timeStep * i++;
				float brickTime = time + Random.Range(0f, timeRandom);
				if (brickTime == 0 && brickDelay == 0) {
					brick.AnimateToCorrectPos(0, 0, linear);
					brick.isAtStartpos = true;
				} else {
					brick.AnimateToCorrectPos(brickTime, brickDelay, linear);
				}
			}
			StartCoroutine(RaisePlacedWhenAssembled());
		}

		private IEnumerator RaisePlacedWhenAssembled () {
			while (!isAssembled)
				yield return null;
			if (OnBricksPlacedCorrect != null)
				OnBricksPlacedCorrect(this);
		}

		/// <summary>
		/// After delay seconds the bricks' meshes are merged into one child, "combined_opaque", and
		/// the single bricks are hidden. Bricks without a mesh stay as they are.
		/// </summary>
		public void CreateCombinedCopy (int delay) {
			if (delay == 0)
				Combine();
			else
				StartCoroutine(CombineAfter(delay));
		}

		private IEnumerator CombineAfter (int delay) {
			yield return new WaitForSeconds(delay);
			Combine();
		}

		private void Combine () {
			RemoveCombinedCopy();
			List<CombineInstance> parts = new List<CombineInstance>();
			List<Material> materials = new List<Material>();
			foreach (Brick brick in brickChildren) {
				MeshFilter filter = brick.GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
					continue;
				CombineInstance part = new CombineInstance();
				part.mesh = filter.sharedMesh;
				part.transform = transform.worldToLocalMatrix * brick.transform.localToWorldMatrix;
				parts.Add(part);
				materials.Add(brick.GetComponent<Renderer>().sharedMaterial);
				brick.GetComponent<Renderer>().enabled = false;
			}
			if (parts.Count == 0)
				return;
			GameObject combined = new GameObject("combined_opaque");
			combined.layer = gameObject.layer;
			combined.transform.parent = transform;
			combined.transform.localPosition = Vector3.zero;
			combined.transform.localRotation = Quaternion.identity;
			Mesh mesh = new Mesh();
			mesh.CombineMeshes(parts.ToArray(), false);
			combined.AddComponent<MeshFilter>().sharedMesh = mesh;
			combined.AddComponent<MeshRenderer>().sharedMaterials = materials.ToArray();
		}

		/// <summary>
		/// Bricks that are about to move are shown again on their own.
		/// </summary>
		private void RemoveCombinedCopy () {
			Transform combined = transform.Find("combined_opaque");
			if (combined == null)
				return;
			combined.parent = null;
			Destroy(combined.gameObject);
			foreach (Brick brick in brickChildren) {
				Renderer r = brick.GetComponent<Renderer>();
				if (r != null)
					r.enabled = true;
			}
		}
	}
}
