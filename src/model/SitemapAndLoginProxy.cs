/*
 * Loads the sitemap XML from up to three sources (prepackaged, local and external) through
 * ExternalFileLoader, depending on platform and connectivity, and picks one as the main sitemap
 * once the loader's queue empties. The ids returned by LoadFile route each result to its source.
 * An external sitemap with a higher version number is written over the local file and used. The
 * chosen document then configures the navigation, model, economy, world, unlock code and timer
 * proxies, followed by "onInitializeComplete" and a "changeScene" to the startup scene.
 */
using System.IO;
using System.Xml.Linq;
using model.vo;
using PureMVC.Patterns;
using Scripts.Core.helpers;
using UnityEngine;
using System.Linq;

namespace model
{
	public class SitemapAndLoginProxy : Proxy
	{
		new public const string NAME = "SitemapAndLoginProxy";

		/// <summary>
		/// Ids returned by LoadFile, compared in HandleOnFileLoaded to route each result.
		/// </summary>
		private int mainSitemapLoadId;
		private int prepackagedSitemapLoadId;
		private int externalSitemapLoadId;

		private XDocument mainSiteMap;
		/// <summary>
		/// The raw text is kept so SaveExternalAsLocal can write it to disk unchanged.
		/// </summary>
		private string externalSiteMapContent;
		private XDocument externalSiteMap;
		private XDocument prepackagedSitemap;

		public SitemapAndLoginProxy() : base(NAME)
		{
		}

		public XDocument GetSitemap() 
		{
			// Only logs; null is still returned before the load completes.
			if (mainSiteMap == null)
			{
				Debug.LogError ("Sitemap requested before load complete");
			}
			return mainSiteMap;
		}

		public void LoadSitemapData()
		{
			// Both handlers are attached before any file is queued.
			ExternalFileLoader.Instance.OnFileLoaded += HandleOnFileLoaded;
			ExternalFileLoader.Instance.OnQueueEmpty += HandleQueueEmpty;

			// Editor and web player load only the prepackaged file. Offline, the prepackaged file
			// is the main one and the local file fills the external slot. Online, local is main,
			// with external and prepackaged also loaded.
			if (Application.isEditor) 
			{
				mainSitemapLoadId = ExternalFileLoader.Instance.LoadFile(Config.prepackagedSitemapPath);
			}
			else if (Application.isWebPlayer)
			{
				mainSitemapLoadId = ExternalFileLoader.Instance.LoadFile(Config.prepackagedSitemapPath );
			}
			else if (Application.internetReachability == NetworkReachability.NotReachable) 
			{
				mainSitemapLoadId = ExternalFileLoader.Instance.LoadFile(Config.prepackagedSitemapPath );
				externalSitemapLoadId = ExternalFileLoader.Instance.LoadFile(Config.localSitemapPath );
			} 
			else 
			{
				mainSitemapLoadId = ExternalFileLoader.Instance.LoadFile (Config.localSitemapPath);
				externalSitemapLoadId = ExternalFileLoader.Instance.LoadFile (Config.externalSitemapPath);
				prepackagedSitemapLoadId = ExternalFileLoader.Instance.LoadFile (Config.prepackagedSitemapPath);
			}
		}
		
		private void HandleOnFileLoaded(int id, object content) 
		{
			// A failed load, or content that is not XML, leaves its document null, and
			// HandleQueueEmpty chooses a source based on that.
			if (content != null) 
			{ 	// Handle loaded .xml files
				try
				{
					// Separate checks rather than else-if, so a result is matched against every
					// id.
					if (id == mainSitemapLoadId) 
					{	
						mainSiteMap = XDocument.Parse((string)content);
					}
					if (id == externalSitemapLoadId) 
					{	
						externalSiteMapContent = (string)content;
						externalSiteMap = XDocument.Parse((string)content);
					}
					if (id ==  prepackagedSitemapLoadId) 
					{
						prepackagedSitemap = XDocument.Parse((string)content);
					}
				}
				catch (System.Xml.XmlException)
				{
				}
			}
		}
		
		private void HandleQueueEmpty()
		{
			ExternalFileLoader.Instance.OnFileLoaded -= HandleOnFileLoaded;
			ExternalFileLoader.Instance.OnQueueEmpty -= HandleQueueEmpty;

			// Priorities: Use External version if exists, else confirm local has been loaded
			
			if (Application.isWebPlayer || Application.isEditor) 
			{
				if (mainSiteMap == null) {
					Debug.LogError("SitemapAndLoginProxy :: Error loading local sitemap");
				}
			} 
			else if (mainSiteMap == null && externalSiteMap != null) 
			{ // No internal file, use new
				Debug.LogError ("SitemapAndLoginProxy :: Can't find local, use external");
				// With no local sitemap, the external one is written to the local path and used.
				SaveExternalAsLocal ();
				mainSiteMap = externalSiteMap;
			} 
			else if (mainSiteMap != null  && externalSiteMap == null) 
			{ // No updated file, use internal
				Debug.LogError ("SitemapAndLoginProxy :: Can't find external, use local");
			} 
			else if (mainSiteMap != null  && externalSiteMap != null) 
			{ // Both found - Check for update
				Debug.LogError ("SitemapAndLoginProxy :: Found both, check if update");
				// The first "version" element of each document is used, and their "version"
				// attributes are compared as integers. Example: external 5 against local 4 saves
				// and uses external, while equal versions keep local.
				XElement internalVersion = (from elements in mainSiteMap.Root.Descendants ("version") select elements).First ();
				XElement externalVersion = (from elements in externalSiteMap.Root.Descendants ("version") select elements).First ();

				
				// get version and release numbers from Sitemap
				if (int.Parse (externalVersion.Attribute ("version").Value) > int.Parse (internalVersion.Attribute ("version").Value)) 
				{
					SaveExternalAsLocal();
					mainSiteMap = externalSiteMap;
				}

			} 
			else if (prepackagedSitemap != null) 
			{
				Debug.LogError ("SitemapAndLoginProxy :: Error loading sitemap (both local and external) - using prepackagedSitemap");
				mainSiteMap = prepackagedSitemap;
			} 
			else 
			{
				Debug.LogError ("SitemapAndLoginProxy :: Error loading sitemap (both local and external)");
			}

			HandleInitialLoadComplete();
		}
			
		private void SaveExternalAsLocal() 
		{
			File.WriteAllText (Config.localSitemapPath, externalSiteMapContent);
		}
		
		private void HandleInitialLoadComplete() 
		{
			// The navigation proxy gets the chosen sitemap before any "changeScene" is sent.
			Facade.RetrieveProxy<NavigationProxy>(NavigationProxy.NAME).SetNavigationData(mainSiteMap);

			// Initial load on app start is NOT done by setting level data and sending perform load notifications
			// We only configure data here, not telling any mediators to carry out the loading...
			LegoModelProxy legoModels = Facade.RetrieveProxy<LegoModelProxy>("LegoModelProxy");
			// Each section is taken as the first matching element anywhere in the sitemap.
			legoModels.SetModelSettings(mainSiteMap.Descendants("models").First());
			legoModels.SetBrickPackages(mainSiteMap.Descendants("brickpackages").First());
			legoModels.SetMicrobuildMission(mainSiteMap.Descendants("microbuild-mission").First());

			// Bricks start at 0 here; SaveLoadProxy.LoadGame sets them from a save.
			Facade.RetrieveProxy<EconomyProxy> ().SetBricks (0);

			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>("WorldProxy");
			worldProxy.SetWorldData(mainSiteMap.Descendants("world").First()); 

			Facade.RetrieveProxy<UnlockCodeProxy>().SetCodeData(mainSiteMap.Descendants ("unlockcodes").First ());

			Facade.RetrieveProxy<TimerProxy>().StartTimer();
			
			// "onInitializeComplete" is sent before the startup scene change.
			SendNotification("onInitializeComplete");
			
			ChangeSceneVO cVO = new ChangeSceneVO();
			cVO.SceneId = Config.STARTUP_SCENE;
			SendNotification("changeScene", cVO);

		}
	}
}
