using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using model.vo.camera;
using model.vo.legomodel;

namespace utils
{
	// Store of the model catalogue and the model assets: one LegoModelVO per model, the shared
	// materials and decorations, and the unpacking of model and brick package bundles.
	//
	// A model bundle holds "build", an XML TextAsset (see ReadBuildData), the prebuilt models "<id>"
	// and "<id>_low", and the sounds its build data lists. A brick package bundle holds "package",
	// an XML TextAsset listing <brick design-id/> and <decoration id/>, with one prefab per design
	// and one texture per decoration, each named by its id.
	public class ModelResources
	{
		public delegate void ModelReadyHandler(string id, LegoModelVO model);

		public event ModelReadyHandler OnModelReady;

		private static ModelResources instance;

		private Dictionary<string, LegoModelVO> models = new Dictionary<string, LegoModelVO>();
		private Dictionary<string, ModelGameData> gameData = new Dictionary<string, ModelGameData>();
		private Dictionary<string, Material> materials = new Dictionary<string, Material>();
		private Dictionary<string, Texture2D> decorations = new Dictionary<string, Texture2D>();
		// Ids of the unpacked bundles, models and brick packages alike.
		private List<string> unpacked = new List<string>();
		private List<string> brickPackages = new List<string>();

		public static ModelResources Instance
		{
			get
			{
				if (instance == null)
					instance = new ModelResources();
				return instance;
			}
		}

		#region Catalogue

		public void AddModelGameData(string id, ModelGameData data)
		{
			gameData[id] = data;
			if (!models.ContainsKey(id))
				models.Add(id, new LegoModelVO(id));
			models[id].modelGameData = data;
		}

		/// <summary>
		/// Null for an id the catalogue does not hold.
		/// </summary>
		public ModelGameData GetModelGameData(string id)
		{
			ModelGameData data;
			gameData.TryGetValue(id, out data);
			return data;
		}

		public Dictionary<string, ModelGameData> GetAllModelGameData()
		{
			return gameData;
		}

		/// <summary>
		/// The models named in the model's "auto-give" list, in that order; unknown ids are left out.
		/// </summary>
		public List<ModelGameData> GetAutoGive(string modelId)
		{
			return Separator.AsStringArray(GetModelGameData(modelId).autoGive).Select(id => GetModelGameData(id)).Where(d => d != null).ToList();
		}

		#endregion

		#region Assets

		/// <summary>
		/// For a model that comes with its assets, such as the obstacles' prebuilt prefabs.
		/// </summary>
		public void AddLegoModelVO(LegoModelVO vo)
		{
			models[vo.id] = vo;
		}

		/// <summary>
		/// Null for an unknown id.
		/// </summary>
		public LegoModelVO GetLegoModelVO(string id)
		{
			LegoModelVO vo;
			models.TryGetValue(id, out vo);
			return vo;
		}

		public Dictionary<string, LegoModelVO> GetAllLegoModelVOs()
		{
			return models;
		}

		/// <summary>
		/// A later material of the same name replaces the earlier one.
		/// </summary>
		public void AddMaterial(string name, Material material)
		{
			materials[name] = material;
		}

		public void AddDecoration(string id, Texture2D texture)
		{
			decorations[id] = texture;
		}

		/// <summary>
		/// True once the model's bundle is unpacked, or when its VO came with a prebuilt model.
		/// </summary>
		public bool HasModel(string id)
		{
			return unpacked.Contains(id) || (models.ContainsKey(id) && models[id].prebuildModel != null);
		}

		public bool HasModels(string[] ids)
		{
			return ids.All(HasModel);
		}

		/// <summary>
		/// Models unpacked before the package get their bricks from it now.
		/// </summary>
		public void UnpackageBrickAssetBundle(string id, AssetBundle bundle)
		{
			LegoModelVO package = NewLegoModelVO(id);
			XElement index = XElement.Parse(((TextAsset)bundle.LoadAsset("package", typeof(TextAsset))).text);
			foreach (XElement brick in index.Elements("brick")) {
				string designId = brick.Attribute("design-id").Value;
				package.AddBrick(designId, (GameObject)bundle.LoadAsset(designId, typeof(GameObject)));
			}
			foreach (XElement decoration in index.Elements("decoration")) {
				string decoId = decoration.Attribute("id").Value;
				AddDecoration(decoId, (Texture2D)bundle.LoadAsset(decoId, typeof(Texture2D)));
			}
			bundle.Unload(false);

			brickPackages.Add(id);
			AddSharedAssets(package);
			models[id] = package;
			unpacked.Add(id);
			foreach (string modelId in unpacked)
				AddBricks(models[modelId]);
		}

		/// <summary>
		/// Replaces the model's VO by one holding the bundle's assets and raises OnModelReady.
		/// </summary>
		public void UnpackageAssetbundle(string id, AssetBundle bundle)
		{
			LegoModelVO vo = NewLegoModelVO(id);
			XElement build = XElement.Parse(((TextAsset)bundle.LoadAsset("build", typeof(TextAsset))).text);
			vo.modelBuildData = ReadBuildData(id, build);
			vo.prebuildModel = (GameObject)bundle.LoadAsset(id, typeof(GameObject));
			vo.prebuildModelLow = (GameObject)bundle.LoadAsset(id + "_low", typeof(GameObject));
			foreach (XElement sound in build.Elements("sound")) {
				string name = sound.Attribute("id").Value;
				vo.AddSound(vo.GetSoundId(name), (AudioClip)bundle.LoadAsset(name, typeof(AudioClip)));
			}
			bundle.Unload(false);

			AddSharedAssets(vo);
			models[id] = vo;
			unpacked.Add(id);
			if (OnModelReady != null)
				OnModelReady(id, vo);
		}

		/// <summary>
		/// Each removed model gets a fresh VO that keeps only its catalogue entry. The VOs added with
		/// their assets (the obstacles) stay. Returns the removed ids.
		/// </summary>
		public List<string> RemoveLegoModelAssetsExcept(List<string> keep)
		{
			List<string> removed = unpacked.Where(id => !keep.Contains(id)).ToList();
			foreach (string id in removed) {
				models[id] = NewLegoModelVO(id);
				unpacked.Remove(id);
				brickPackages.Remove(id);
			}
			return removed;
		}

		#endregion

		private LegoModelVO NewLegoModelVO(string id)
		{
			LegoModelVO vo = new LegoModelVO(id);
			vo.modelGameData = GetModelGameData(id);
			return vo;
		}

		private void AddSharedAssets(LegoModelVO vo)
		{
			foreach (KeyValuePair<string, Material> material in materials)
				vo.AddMaterial(material.Key, material.Value);
			AddBricks(vo);
		}

		/// <summary>
		/// Every decoration, and the prefab of each brick design the build data uses, from the
		/// unpacked brick packages. A package VO holds its own bricks already.
		/// </summary>
		private void AddBricks(LegoModelVO vo)
		{
			foreach (KeyValuePair<string, Texture2D> decoration in decorations)
				vo.AddDecoration(decoration.Key, decoration.Value);
			if (vo.modelBuildData == null)
				return;
			foreach (string designId in vo.modelBuildData.bricks.Select(b => b.designId).Distinct()) {
				LegoModelVO package = brickPackages.Select(p => models[p]).FirstOrDefault(p => p.HasBrick(designId));
				if (package != null && !vo.HasBrick(designId))
					vo.AddBrick(designId, package.GetBrick(designId));
			}
		}

		#region Build data

		// A bundle's "build" XML:
		// <model>
		//   <module id position rotation start-position start-rotation dependencies locked microbuild>
		//     <brick id design-id material-id deco-id position rotation start-position start-rotation/>
		//   </module>
		//   <camera><point position look/></camera>   (the rail: a camera position and its look-at)
		//   <sound id/>
		// </model>
		// Vectors are "x,y,z", rotations "x,y,z,w". A missing pose is the origin without rotation, a
		// missing start pose the assembled one. Brick ids are unique in the model; dependencies are
		// the ids of the modules that must be placed first.
		private static ModelBuildData ReadBuildData(string id, XElement build)
		{
			ModelBuildData data = new ModelBuildData();
			data.id = id;
			data.modules = build.Elements("module").Select(m => ReadModule(m)).ToArray();
			XElement[] points = build.Element("camera").Elements("point").ToArray();
			data.camera = new CameraData();
			data.camera.path = points.Select(p => Separator.AsVector3(p.Attribute("position").Value)).ToArray();
			data.camera.lookPath = points.Select(p => Separator.AsVector3(p.Attribute("look").Value)).ToArray();
			return data;
		}

		private static ModuleData ReadModule(XElement module)
		{
			ModuleData data = new ModuleData();
			data.id = module.Attribute("id").Value;
			string position = module.AttributeValueOrDefault("position", "0,0,0");
			string rotation = module.AttributeValueOrDefault("rotation", "0,0,0,1");
			data.localPosition = Separator.AsVector3(position);
			data.localRotation = Separator.AsQuaternion(rotation);
			data.buildStartLocalPosition = Separator.AsVector3(module.AttributeValueOrDefault("start-position", position));
			data.buildStartLocalRotation = Separator.AsQuaternion(module.AttributeValueOrDefault("start-rotation", rotation));
			data.buildGroupDependencies = Separator.AsStringArray(module.AttributeValueOrDefault("dependencies"));
			data.buildLocked = module.AttributeValueAsBoolean("locked");
			data.buildMicrobuild = module.AttributeValueAsBoolean("microbuild");
			data.bricks = module.Elements("brick").Select(b => ReadBrick(b, data.id)).ToArray();
			return data;
		}

		private static BrickData ReadBrick(XElement brick, string moduleId)
		{
			BrickData data = new BrickData();
			data.id = brick.Attribute("id").Value;
			data.moduleId = moduleId;
			data.designId = brick.Attribute("design-id").Value;
			data.materialId = brick.AttributeValueOrDefault("material-id");
			data.decoId = brick.AttributeValueOrDefault("deco-id");
			string position = brick.AttributeValueOrDefault("position", "0,0,0");
			string rotation = brick.AttributeValueOrDefault("rotation", "0,0,0,1");
			data.localPosition = Separator.AsVector3(position);
			data.localRotation = Separator.AsQuaternion(rotation);
			data.buildStartLocalPosition = Separator.AsVector3(brick.AttributeValueOrDefault("start-position", position));
			data.buildStartLocalRotation = Separator.AsQuaternion(brick.AttributeValueOrDefault("start-rotation", rotation));
			return data;
		}

		#endregion
	}
}
