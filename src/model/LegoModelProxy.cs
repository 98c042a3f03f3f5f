/*
 * Registers built-in obstacle models, materials and decorations with the shared ModelResources
 * store, reads model game data and microbuild mission lists from XML, and loads model asset
 * bundles one at a time from streaming assets. LoadModels fills a queue, and LoadNextModel takes
 * one id from it and hands it to LoadModel. LoadModel either asks ExternalFileLoader for the
 * bundle, recording the request id, or completes at once if the model is already present.
 * HandleOnFileLoaded unpacks the bundle: brick packages complete right away, while other models
 * complete when ModelResources raises OnModelReady. Each completion fires OnAssetLoaded and moves
 * the queue on, and isLoading clears once the queue is empty.
 */
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Linq;
using model.vo.legomodel;
using PureMVC.Interfaces;
using System.IO;
using utils;

namespace model
{
	public class LegoModelProxy : Proxy, IProxy
	{
		public const string NAME = "LegoModelProxy";

		public delegate void CompleteHandler();
		public delegate void AssetLoadedHandler(string id, LegoModelVO model);

		public event AssetLoadedHandler OnAssetLoaded;

		/// <summary>
		/// Maps an ExternalFileLoader request id to the model id it was made for, so
		/// HandleOnFileLoaded can match finished files and skip other requesters' loads.
		/// </summary>
		private Dictionary<int, string> modelLoadId = new Dictionary<int, string>();
		private Dictionary<int, string> bricksLoadId = new Dictionary<int, string>();

		/// <summary>
		/// A lazy LINQ query over the package XML, so every Contains call in HandleOnFileLoaded
		/// walks the elements again.
		/// </summary>
		private IEnumerable<string> brickpackageIds;

		private bool isLoading;
		/// <summary>
		/// Held as a float so that the division in GetLoadProgress gives a fraction rather than an
		/// integer.
		/// </summary>
		private float filesToLoad;
		private List<string> filesToLoadIds = new List<string>();

		private ModelResources modelResources;

		private DynamicMissionData dynamicMissions;

		public LegoModelProxy() : base(LegoModelProxy.NAME)
		{
			modelResources = ModelResources.Instance;
			modelResources.OnModelReady += HandleOnModelReady;
			LegoModelVO grassVO = new LegoModelVO("Grass");
            // The low-detail and full prefab are the same asset for built-in obstacles.
            grassVO.prebuildModelLow = grassVO.prebuildModel = (GameObject)Resources.Load("Prefabs/Obstacles/Obstacle_Grass");
			modelResources.AddLegoModelVO(grassVO);
			LegoModelVO rubbleVO = new LegoModelVO("Rubble");
            rubbleVO.prebuildModelLow = rubbleVO.prebuildModel = (GameObject)Resources.Load("Prefabs/Obstacles/Obstacle_Rubble");
			modelResources.AddLegoModelVO(rubbleVO);
			LegoModelVO rockVO = new LegoModelVO("Rock");
            rockVO.prebuildModelLow = rockVO.prebuildModel = (GameObject)Resources.Load("Prefabs/Obstacles/Obstacle_Rock");
			modelResources.AddLegoModelVO(rockVO);
			this.AddMaterials();
			this.AddDefaultDecorations();
			ExternalFileLoader.Instance.OnFileLoaded += this.HandleOnFileLoaded;
		}

		public static bool LOAD_ASYNC = false;

		/// <summary>
		/// Each model element becomes a ModelGameData keyed by its id. Missing price and speed
		/// default to 0, missing yield values to -1, and baseplate-id falls back to the model's own
		/// id. A missing id attribute or non-numeric text makes this throw.
		/// </summary>
		public void SetModelSettings(XElement settings)
		{
			XElement[] modelElements = settings.Descendants("model").ToArray();

			foreach (XElement model in modelElements)
			{
				var itemId = model.Attribute("id").Value;

				ModelGameData modelVO = new ModelGameData();
				modelVO.id = model.Attribute("id").Value;
				modelVO.price = int.Parse(model.AttributeValueOrDefault("price", "0"));
				modelVO.speed = int.Parse(model.AttributeValueOrDefault("speed", "0"));
				modelVO.yieldTime = int.Parse(model.AttributeValueOrDefault("yield-time", "-1"));
				modelVO.yieldMax = int.Parse(model.AttributeValueOrDefault("yield-max", "-1"));
				modelVO.category = ModelEnum.ParseCategory(model.AttributeValueOrDefault("category", "none"));
				modelVO.buildslotCategory = BuildslotEnum.ParseCategory(model.AttributeValueOrDefault("buildslot-category", "ANY"));
				modelVO.autoGive = model.AttributeValueOrDefault("auto-give", string.Empty);
				modelVO.sku = model.AttributeValueOrDefault("sku-id", string.Empty);
				modelVO.baseplateId = model.AttributeValueOrDefault("baseplate-id", modelVO.id);
				modelVO.vehicleClass = VehicleEnum.ParseVehicleClass(model.AttributeValueOrDefault("vehicle-class"));
				modelVO.unlockable = model.AttributeValueAsBoolean("unlockable", false);
				modelResources.AddModelGameData(itemId, modelVO);

				if (Config.ALLOW_DEBUGGING && Config.DEBUG_UNLOCK_ALL_MODELS) {					
					Facade.RetrieveProxy<PlayerProxy>().AwardModel(modelVO.id);
				}
			}
		}

		public void SetMicrobuildMission(XElement settings)
		{
			// Each call replaces the missions from any earlier call.
			dynamicMissions = new DynamicMissionData();

			XElement[] missions = settings.Descendants("mission").ToArray();
			foreach (XElement missionSettings in missions)
			{
				string id = missionSettings.Attribute("id").Value;
				List<string> microbuilds = CommaSeparator.AsStringArray(missionSettings.AttributeValueOrDefault("microbuilds")).ToList();

				dynamicMissions.AddMicrobuildMissions(id, microbuilds);
			}
		}

		/// <summary>
		/// SetMicrobuildMission must run first, or dynamicMissions is still null here.
		/// </summary>
		public List<string> GetMicrobuildMission(string modelId)
		{
			return dynamicMissions.GetMicrobuildMissions(modelId);
		}

		public void SetBrickPackages(XElement brickpackages)
		{
			brickpackageIds = brickpackages.Descendants("package").Select(p=>p.AttributeValueOrDefault("id"));
		}

		public float GetLoadProgress()
		{
			if(!isLoading)
				return 0f;

			// The file in flight has already left the queue, so it counts as loaded minus its
			// unfinished part. With 4 files, 1 still queued and the loader at 0.5: 4 - 1 - 0.5 =
			// 2.5, giving 0.625. When the loader is idle the last term is 0.
			float loadedFiles = filesToLoad-filesToLoadIds.Count-(1-(ExternalFileLoader.Instance.isLoading ? ExternalFileLoader.Instance.currentFileProgress : 1));
			return (loadedFiles)/filesToLoad;
		}

		public void LoadModels(string[] ids)
		{
			// With an empty array, LoadNextModel clears isLoading at once and progress reads 0.
			filesToLoad = ids.Length;
			filesToLoadIds = ids.ToList();
			isLoading = true;
			LoadNextModel();
		}

		private void LoadNextModel()
		{
			if(filesToLoadIds.Count>0)
			{
				string id = filesToLoadIds[0];
				filesToLoadIds.RemoveAt(0);
				LoadModel(id);
			}else{
				isLoading = false;
			}
		}

		public void LoadModel(string id)
		{
			if(!modelResources.HasModel(id))
			{
				Debug.Log ("LegoModelProxy load "+id  +" at "+ Path.Combine(Config.streamingAssetsPath,id+".unity3d"));
				int loadId = ExternalFileLoader.Instance.LoadFile(Path.Combine(Config.streamingAssetsPath,id+".unity3d"));
				// Dictionary.Add throws if the loader hands back a request id that is already
				// recorded.
				modelLoadId.Add(loadId,id);
			}else{
				// A cached model completes synchronously, and that recurses into LoadNextModel, so
				// a queue of cached ids finishes within the LoadModels call.
				onLoadComplete(id);
			}
		}
			
		public bool HasModel(string id)
		{
			return modelResources.HasModel(id);
		}

		public bool HasModels(string[] ids)
		{
			return modelResources.HasModels(ids);
		}

		private void HandleOnFileLoaded(int loadId, object content)
		{
			if(modelLoadId.ContainsKey(loadId))
			{			
				AssetBundle bundle = content as AssetBundle;
				// A failed load leaves the model unloaded and goes on with the queue.
				if(bundle == null)
				{
					LoadNextModel();
					return;
				}

				//check if it was a brick bundle
				string id = modelLoadId[loadId];
				// Brick packages complete right after unpacking; any other bundle waits for
				// HandleOnModelReady.
				if(brickpackageIds != null && brickpackageIds.Contains( id ))
				{
					modelResources.UnpackageBrickAssetBundle(id, bundle);
					onLoadComplete(id);
				}else{
					modelResources.UnpackageAssetbundle(id,bundle);
				}
			}
		}

		private void HandleOnModelReady(string id, LegoModelVO model)
		{
			// The notification goes out before completion moves the queue on to the next model.
			SendNotification("onLegoModelLoaded", modelResources.GetLegoModelVO(id));
			onLoadComplete(id);
		}

		private void onLoadComplete(string id)
		{
			if(OnAssetLoaded != null)
				OnAssetLoaded(id,modelResources.GetLegoModelVO(id));
			LoadNextModel();
		}

		public void RemoveLegoModelVOs(List<string> except)
		{
			// Sends one onLegoModelUnLoaded notification for each id that ModelResources reports
			// as removed.
			List<string> removedIds = modelResources.RemoveLegoModelAssetsExcept(except);

			foreach (string id in removedIds)
				SendNotification("onLegoModelUnLoaded", modelResources.GetLegoModelVO(id));			
		}

		public Dictionary<string, LegoModelVO> GetAllLegoModelVOs()
		{
			return modelResources.GetAllLegoModelVOs();
		}

		public List<LegoModelVO> GetLegoModelVOs(string[] ids)
		{
			List<LegoModelVO> modelVOs = new List<LegoModelVO> ();
			for (int i = 0; i < ids.Length; i++) 
			{
				// Results keep the order of ids, one entry per id.
				modelVOs.Add(GetLegoModelVO(ids[i]));
			}
			return modelVOs;
		}

		public LegoModelVO GetLegoModelVO(string id)
		{
			return modelResources.GetLegoModelVO(id);
		}

		public List<ModelGameData> GetLegoModelGameDatas(List<string> ids)
		{
			return ids.Select(id=>modelResources.GetModelGameData(id)).ToList();
		}

		public Dictionary<string, ModelGameData> GetAllLegoModelGameData() {
			return modelResources.GetAllModelGameData();
		}

		public List<ModelGameData> GetLegoModelGameDataCategory(ModelEnum.CATEGORY category) {
			// Scans all game data on every call and returns a new list.
			return modelResources.GetAllModelGameData().Where(v=>v.Value.category == category).Select(v=>v.Value).ToList();
		}

		public List<ModelGameData> GetLegoModelGameDataBuildslotCategory(BuildslotEnum.CATEGORY category) {
			return modelResources.GetAllModelGameData().Where(v=>v.Value.buildslotCategory == category).Select(v=>v.Value).ToList();
		}

		public ModelGameData GetLegoModelGameData(string id)
		{
			return modelResources.GetModelGameData(id);
		}
			
		public List<ModelGameData> GetAutoGive(string modelId)
		{
			return modelResources.GetAutoGive(modelId);
		}

		private void AddDefaultDecorations() {
			modelResources.AddDecoration("603159", (Texture2D)Resources.Load("Decorations/decoration_603159"));
			modelResources.AddDecoration("groundshadow", (Texture2D)Resources.Load("Decorations/groundshadow"));
		}

		private void AddMaterials()
		{
			// Materials from both folders are registered under their asset names.
			List<UnityEngine.Object> objs = Resources.LoadAll("Materials", typeof(Material)).ToList();
			objs.AddRange(Resources.LoadAll("Shaders/Devshaders", typeof(Material)).ToList());

			Material[] materials = new Material[objs.Count];
			for (int i = 0; i < materials.Length; i++) {
				Material material = (Material)objs[i];
				modelResources.AddMaterial(material.name, material);
			}
		}
	}
}
