/*
 * Drives a scene change as a chain of callbacks. LoadScene tears down the current mediator, loads
 * an empty scene and unloads unused assets, then loads the scene named by the sitemap node for the
 * new id. Once that scene is in, the node's view component and mediator are attached and
 * registered, its data file is read, and models and sounds for the view class are requested. Each
 * stage subscribes to the helper's or loader's events and unsubscribes when it completes.
 * "onSceneLoadComplete" goes out only after both the models flag and the sounds flag are set, and
 * SetNavigationData must come before LoadScene because every node lookup reads that sitemap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Scripts.Core.helpers;
using model.vo;
using model.vo.legomodel;
using PureMVC.Patterns;
using UnityEngine;
using view.components.sound;
using view.components.gui;
using helpers;

namespace model
{

	public class NavigationProxy : Proxy
	{
		new public const string NAME = "NavigationProxy";
		
		/// <summary>
		/// Set from currentSceneId at the start of each LoadScene, and sent with "teardownScene" as
		/// the id of the scene being left.
		/// </summary>
		private string previousSceneId = string.Empty;
		private string currentSceneId = string.Empty;
		/// <summary>
		/// Name of the registered scene mediator; while empty, TearDownScene has nothing to remove.
		/// </summary>
		private string currentMediator = string.Empty;
		/// <summary>
		/// Model ids the current scene still needs; HandleModelAssetLoaded checks this list after
		/// each loaded asset.
		/// </summary>
		private List<string> currentRequiredModels = new List<string>();
		/// <summary>
		/// Built in OnSceneLoadComplete and sent as the body of "onSceneLoadComplete".
		/// </summary>
		private SceneDataVO sceneData;

        /// <summary>
        /// Sitemap from SetNavigationData; GetNodeById searches its "scene" elements.
        /// </summary>
        private XDocument nav;
		private GameObject coroutineGameObject;
		private CoroutineGameObject checkLevelHelper;
		
		/// <summary>
		/// Both flags are cleared in LoadScene, and both must be true before the scene counts as
		/// complete.
		/// </summary>
		private bool sceneSoundsLoaded = false;
		private bool sceneModelsLoaded = false;

		private LegoModelProxy legoModelProxy;
		
		/// <summary>
		/// Each stage progress runs from 0 to 1 and is reset at the start of each LoadScene.
		/// </summary>
		private float progressLoadEmptyScene = 0f;
		private float progressLoadNextScene = 0f;
		private float progressLoadSounds = 0f;
		
		/**
		 * Constructor
		 */
		public NavigationProxy() : base(NAME)
		{
			// Every scene load and asset unload goes through the CoroutineGameObject component on
			// this GameObject.
			coroutineGameObject = new GameObject();
			coroutineGameObject.name = "_coroutineGameObject";
			checkLevelHelper = coroutineGameObject.AddComponent<CoroutineGameObject>();
		}
		
		public float GetLoadProgress()
		{
			// The weights 0.05, 0.2, 0.6 and 0.15 sum to 1. Until its flag is set, the model share
			// uses the model proxy's own progress, or 0 before that proxy is retrieved. Example:
			// empty scene 1, next scene 0.5, model proxy 0.25, sounds 0 gives 0.05 + 0.1 + 0.15 +
			// 0 = 0.3.
			return progressLoadEmptyScene * 0.05f + progressLoadNextScene * 0.2f + 
				(sceneModelsLoaded ? 1.0f : (legoModelProxy == null ? 0.0f : legoModelProxy.GetLoadProgress())) * 0.6f + 
				progressLoadSounds * 0.15f;
		}
		
		public void SetNavigationData(XDocument sitemap)
		{
			this.nav = sitemap;
		}

		/**
		 * Change to scene with given id / index.
		 */
		public void LoadScene(string sceneId)
		{
			progressLoadEmptyScene = 0; progressLoadNextScene = 0; progressLoadSounds = 0;
			
			sceneModelsLoaded = false;
			sceneSoundsLoaded = false;	

			// Shifted before TearDownScene so the teardown notification carries the id of the
			// scene being left.
			previousSceneId = currentSceneId;
			currentSceneId = sceneId;
			
			SendNotification("onSceneLoadStart");

			// Retrieved on the first LoadScene and kept for every later one.
			if (legoModelProxy == null)
			{
				legoModelProxy = (LegoModelProxy) Facade.RetrieveProxy("LegoModelProxy");
			}
			
			TearDownScene();
			checkLevelHelper.LoadScene("EmptyScene"); // unload all
			// The next step, OnEmptySceneLoadComplete, continues the chain.
			checkLevelHelper.OnSceneLoaded += OnEmptySceneLoadComplete;
			checkLevelHelper.OnSceneLoadProgress += OnEmptySceneLoadProgress;
		}

		private void OnEmptySceneLoadProgress(float progress)
		{
			progressLoadEmptyScene = progress;
		}

		private void OnEmptySceneLoadComplete()
		{
			progressLoadEmptyScene = 1;
			// The helper is shared by both scene loads, so these handlers must come off before the
			// real scene is requested or they would fire again.
			checkLevelHelper.OnSceneLoaded -= OnEmptySceneLoadComplete;
			checkLevelHelper.OnSceneLoadProgress -= OnEmptySceneLoadProgress;
			// Subscribed before UnloadUnusedAssets is called, so the completion is caught.
			checkLevelHelper.OnAssetsUnloaded += OnUnusedAssetsUnloaded;
			checkLevelHelper.UnloadUnusedAssets();
		}

		/**
		 * Scene loaded callback
		 */
		private void OnUnusedAssetsUnloaded()
		{
			checkLevelHelper.OnAssetsUnloaded -= OnUnusedAssetsUnloaded;
			
			// The target node is looked up only now, after the old scene and its assets are gone.
			XElement node = GetNodeById(currentSceneId);
			// For an unknown id the chain stops here, in the empty scene.
			if (node == null)
			{
				return;
			}
    		// "scene-name" names the engine scene to load, which may differ from the sitemap id.
    		string sceneName = node.Attribute("scene-name").Value;
			checkLevelHelper.LoadScene(sceneName);
			checkLevelHelper.OnSceneLoaded += OnSceneLoadComplete;
			checkLevelHelper.OnSceneLoadProgress += OnSceneLoadProgress;
		}
		
		private void OnSceneLoadProgress(float progress)
		{
			progressLoadNextScene = progress;
		}

		/**
		 * Scene loaded callback
		 */
		private void OnSceneLoadComplete()
		{
			progressLoadNextScene = 1;
			// Removed so a later LoadScene's empty-scene load does not reach this handler.
			checkLevelHelper.OnSceneLoaded -= OnSceneLoadComplete;
			checkLevelHelper.OnSceneLoadProgress -= OnSceneLoadProgress;

			XElement node = GetNodeById(currentSceneId);
			// An unknown id has stopped the chain before the scene load, so no models or sounds
			// are requested.
			if (node == null)
			{
				return;
			}
    
			// Get object references
    		string viewClass = node.Attribute("view-class").Value;
    		string mediatorClass = node.Attribute("mediator-class").Value;
			// "root-name" is the GameObject in the loaded scene that gets the view component and
			// is passed to the mediator.
			string rootName = node.Attribute("root-name").Value;

			// Create the component
			GameObject root = GameObject.Find(rootName);
			// The view class is looked up by type name; if such a component is already there it is
			// kept and only a warning is logged.
			Component viewComponent = root.GetComponent(viewClass);
			if (viewComponent == null)
			{
				root.AddComponent(viewClass);
			}
			else
			{
				Debug.LogWarning("NavigationProxy >> GameObject already has a script component attached: " + viewComponent + ". Framework assuming correctness and did not add the component");
			}
			
			// Create the mediator
			System.Type type = System.Type.GetType(mediatorClass);
    		// The mediator is built by reflection with the root as its single argument, so the
    		// mediator class needs a constructor accepting that GameObject.
    		Mediator m = System.Activator.CreateInstance(type, new object[]{root}) as Mediator;
			
			// Recorded so the next TearDownScene removes this mediator.
			currentMediator = m.MediatorName;
			Facade.RegisterMediator(m);

			// Setting the island here comes before "onSceneChanged" and before the model and sound
			// loads read currentIslandId.
			if (Config.START_ISLAND != null)
			{
				Facade.RetrieveProxy<WorldProxy>().SetCurrentIsland(Config.START_ISLAND);
			}

			SendNotification("onSceneChanged");

			// The scene's own data (data-url, under the streaming assets) goes out with
			// "onSceneLoadComplete".
			string url = node.Attribute("data-url").Value;
			sceneData = new SceneDataVO();
			// An empty data-url gives null XMLData; otherwise the file is read from the streaming
			// assets path.
			sceneData.XMLData = url == string.Empty ? null : XDocument.Load(System.IO.Path.Combine(Config.streamingAssetsPath, url));

			// Models and sounds are chosen by view class ("Island", "ModelBuilder"), not by scene
			// id. Both loads report to OnSceneDataLoaded.
			// Load LoadRequiredModels
			LoadRequiredModels(viewClass);
			// Load new musics
			LoadRequiredSounds(viewClass);
		}

		private void OnSceneDataLoaded()
		{
			// Called by both the model and the sound completions; whichever finishes second sends
			// the notification.
			if (sceneSoundsLoaded && sceneModelsLoaded)
			{
				SendNotification("onSceneLoadComplete", sceneData);
			}
		}

		private void LoadRequiredSounds(string viewname)
		{
			// Only island views load music. Every other view, and an island view with no current
			// island, marks its sounds as loaded at once.
			if (viewname == "Island")
			{
				// An empty island id skips music loading and completes the sound stage at once.
				string islandId = (Facade.RetrieveProxy("WorldProxy") as WorldProxy).currentIslandId;
				if (islandId != string.Empty)
				{
					// Both handlers are attached before LoadResources so no event is missed.
					ResourceLoader.Instance.OnQueueEmpty += OnSoundResourcesLoaded;
					ResourceLoader.Instance.OnFileLoaded += OnSoundLoaded;
					// Ids and urls are parallel arrays; each url is "Sound/" followed by the same
					// name as its id.
					string[] ids = new string[] { SoundNames.GetIslandMusicName(islandId), SoundNames.GetIslandAmbienceName(islandId) };
					string[] urls = new string[] { "Sound/"+SoundNames.GetIslandMusicName(islandId), "Sound/"+SoundNames.GetIslandAmbienceName(islandId)};
					ResourceLoader.Instance.LoadResources(ids, urls);
				}
				else
				{
					OnSoundResourcesLoaded();
				}
			}
			else
			{
				OnSoundResourcesLoaded();
			}
		}

		private void OnSoundLoaded(string id, Object sound)
		{
			// Each of the two files adds 0.5; OnSoundResourcesLoaded then sets the full 1.
			progressLoadSounds += 0.5f;
			string islandId = (Facade.RetrieveProxy("WorldProxy") as WorldProxy).currentIslandId;
			// Any id other than the island's music name is registered as ambience.
			string soundType = id == SoundNames.GetIslandMusicName(islandId) ? "music" : "ambience";
			// A sound already held by the sound manager is not added again.
			if (!SoundManager.instance.HasSound(id))
			{
				SoundManager.instance.AddSound(id, sound as AudioClip, soundType);
			}
		}

		private void OnSoundResourcesLoaded()
		{
			progressLoadSounds = 1;
			ResourceLoader.Instance.OnQueueEmpty -= OnSoundResourcesLoaded;
			ResourceLoader.Instance.OnFileLoaded -= OnSoundLoaded;
			sceneSoundsLoaded = true;
			OnSceneDataLoaded();
		}

		private void LoadRequiredModels(string viewname) {
			// A fresh list each call, so models from the previous scene are not carried over.
			currentRequiredModels = new List<string>();

			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>("WorldProxy");

			// Island views need the world's required models plus each entry of
			// ObstacleEnum.MODEL_REQUIRED that the player has unlocked.
			if ( viewname == "Island") {
				IList<string> worldRequirements =  worldProxy.GetCurrentModelsRequired();
				currentRequiredModels.AddRange(worldRequirements);
				PlayerProxy playerProxy = Facade.RetrieveProxy<PlayerProxy>();
				for ( int i = 0; i < ObstacleEnum.MODEL_REQUIRED.Count; i++ ) {
					if ( playerProxy.HasModel(ObstacleEnum.MODEL_REQUIRED[i]) ) {
						currentRequiredModels.Add(ObstacleEnum.MODEL_REQUIRED[i]);
					}
				}
			} else if (viewname == "ModelBuilder") {
				// Model builder views need "BasicBricks" and the model being built; in an editor
				// test with a debug model set, that model replaces the saved one.
				BuildStateProxy buildState = Facade.RetrieveProxy<BuildStateProxy>("BuildStateProxy");
				currentRequiredModels.AddRange(new List<string>{"BasicBricks", buildState.currentModelId});
				if (Config.isEditorTest && Config.DEBUG_MODEL != null) {
					currentRequiredModels = new List<string>{"BasicBricks", Config.DEBUG_MODEL}; // override saved building state when editor test is active
				}
			}

			legoModelProxy.RemoveLegoModelVOs(currentRequiredModels);
			// Ids the model proxy already holds are dropped. Example: required {"BasicBricks",
			// "X"} with "BasicBricks" held leaves {"X"}.
			currentRequiredModels = currentRequiredModels.Where(id => legoModelProxy.HasModel(id) == false).ToList();

			// With nothing left to load, the model stage completes at once; duplicates are removed
			// only from the array passed to LoadModels.
			if (currentRequiredModels.Count() > 0 && !legoModelProxy.HasModels(currentRequiredModels.ToArray())) {
				legoModelProxy.OnAssetLoaded += HandleModelAssetLoaded;
				legoModelProxy.LoadModels(currentRequiredModels.Distinct().ToArray());
			} else {
				OnModelsRequiredLoaded();
			 }
		}

		void HandleModelAssetLoaded (string id, LegoModelVO model)
		{
			// Each loaded asset rechecks the whole list, and the handler is removed only once
			// every required id is present.
			if (legoModelProxy.HasModels(currentRequiredModels.ToArray())) {
				legoModelProxy.OnAssetLoaded -= HandleModelAssetLoaded;
				OnModelsRequiredLoaded();
			}
		}

		private void OnModelsRequiredLoaded()
		{
			sceneModelsLoaded = true;
			// "onSceneModelsLoaded" goes out before the combined completion check.
			SendNotification("onSceneModelsLoaded");
			OnSceneDataLoaded();
		}
		
		/**
		 * Remove current mediator from view
		 */
		private void TearDownScene()
		{
			// Remove the mediator
			if (!currentMediator.Equals(string.Empty))
			{
				SceneTearDownVO data = new SceneTearDownVO();
				data.sceneId = previousSceneId;
				// Sent while the old mediator is still registered, so it can react before it is
				// removed.
				SendNotification("teardownScene", data);

				Facade.RemoveMediator(currentMediator);
			}
		}
		
		/**
		 * @return the current scene id or null if none has been set yet
		 */
		public string GetCurrentScene()
		{
			// Returns string.Empty until the first LoadScene.
			return currentSceneId;
		}
		
		public string GetPreviousScene()
		{
			return previousSceneId;
		}
		
		public XElement GetNodeById(string id)
		{
			// Matches "scene" elements at any depth; an element without an id attribute casts to
			// null and matches only a null id.
			IEnumerable<XElement> nodes = from elements in nav.Root.Descendants("scene")
											where (string)elements.Attribute("id") == id
											select elements;
			// No match logs an error, sends an "alert" and returns null; several matches log a
			// warning and return the first in document order.
			if (nodes.Count() == 0)
			{
				Debug.LogError("NavigationProxy >> No element found in tree with id: " + id);
				SendNotification("alert", new AlertVO("NavigationProxy >> No element found in tree with id: " + id));
				return null;
			}
			else if (nodes.Count() > 1)
			{
				Debug.LogWarning("NavigationProxy >> Multiple elements found in tree with id: " + id + ", returning the first occurance");
			}
			
			return nodes.First();
		}
	}
}
