using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace model.vo.legomodel
{
	/// <summary>
	/// Holds the loaded assets of one model, keyed by id: brick prefabs, decoration textures,
	/// materials and sounds.
	/// </summary>
	public class LegoModelVO
	{
		private Dictionary <string, GameObject> bricks = new Dictionary <string, GameObject> ();
		private Dictionary <string, Texture2D> decorations = new Dictionary <string, Texture2D> ();
		private Dictionary <string, Material> materials = new Dictionary <string, Material> ();
		private Dictionary <string, AudioClip> sounds = new Dictionary <string, AudioClip> ();

		public LegoModelVO (string id)
		{
			this.id = id;
		}

		public string id { get; set; }

		/// <summary>
		/// Used by lxf model sorting to know if the bricks, decorations, or model needs to be loaded
		/// </summary>
		/// <value><c>true</c> if data only; otherwise, <c>false</c>.</value>
		public bool dataOnly 
		{
			get
			{
				// True when any one of bricks, decorations or the prebuilt model is still missing,
				// not only when all are.
				return bricks.Count == 0 || decorations.Count == 0 || prebuildModel == null;
			}
		}

		public DataWrapper.ModelLxfData modelLxfData { get; set; }
		public ModelBuildData modelBuildData { get; set; }
		public ModelGameData modelGameData { get; set; }
		public GameObject prebuildModel { get; set; }
		public GameObject prebuildModelLow { get; set; }

		/// <summary>
		/// Adds a brick prefab
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="brick">Brick.</param>
		public void AddBrick (string id, GameObject brick)
		{
			// Throws on a duplicate id, unlike AddDecoration, which keeps the first.
			bricks.Add(id, brick);
		}

		/// <summary>
		/// Determines if the model has the specified brick
		/// </summary>
		/// <param name="id">Identifier</param>
		public bool HasBrick (string id)
		{
			return bricks.ContainsKey(id);
		}

		/// <summary>
		/// Gets the brick by id.
		/// </summary>
		/// <returns>The brick by identifier.</returns>
		/// <param name="id">Identifier.</param>
		public GameObject GetBrick (string id) 
		{
			if(!HasBrick(id))
			{
				// Only logs; the lookup below still throws KeyNotFoundException for a missing
				// brick.
				Debug.LogWarning("Brick '" + id + "' not present in LegoModelVO");
			}
				
			return bricks [id];
		}

		public void AddDecoration (string id, Texture2D decoration)
		{
			// A repeated id is ignored and the first texture kept.
			if (!decorations.ContainsKey (id)) {
				decorations.Add (id, decoration);
			}
		}

		public bool HasDecoration (string id)
		{
			return decorations.ContainsKey (id);
		}

		public Texture2D GetDecoration (string id)
		{
			if (!decorations.ContainsKey(id)) {
				// The warning lists the present keys, but the lookup below still throws.
				Debug.LogWarning ("No decoration '" + id + "' in " + string.Join(",",decorations.Keys.ToArray()));
			}
			return decorations [id];
		}

		/// <summary>
		/// Adds the material.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="material">Material.</param>
		public void AddMaterial (string id, Material material) 
		{
			// Throws on a duplicate id.
			materials.Add (id, material);
		}

		/// <summary>
		/// Numeric ids are looked up by their decimal text, so 26 finds the entry "26".
		/// </summary>
		public Material GetMaterial (int id)
		{
			return GetMaterial (id.ToString ());
		}

		/// <summary>
		/// Gets the material by ID.
		/// </summary>
		/// <returns>The material.</returns>
		/// <param name="id">Identifier.</param>
		public Material GetMaterial (string id) 
		{
			// Unknown ids fall back to the "HotPink" material, which must have been added or this
			// lookup throws.
			if (!materials.ContainsKey (id)) {
				return materials["HotPink"];
			}
			return materials [id];
		}

		public void AddSound (string id, AudioClip sound)
		{
			sounds.Add (id, sound);
		}

		public Dictionary <string, AudioClip> GetAllSounds ()
		{
			// Returns the live dictionary, so callers can change the stored sounds.
			return sounds;
		}

		public AudioClip GetSound (string id)
		{
			// Throws for an unknown sound id.
			return sounds [id];
		}

		public string GetSoundId (string soundId) {
			return global::view.components.sound.SoundNames.GetModelSoundId(this.id, soundId);
		}
		
		public void DeactivatePrebuiltModel() {
			if (this.prebuildModel != null) {
				this.prebuildModel.gameObject.SetActive(false);
			}
		}

	}
}
