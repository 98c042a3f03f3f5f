/*
 * Serializes game state from the world, player, economy and achievement proxies into one "game"
 * XML element, stores it in PlayerPrefs and, when a signed-in remote account is reachable, sends
 * it remotely too. Loading either reads the local copy directly or asks the remote account to
 * load, after which LoadGameExternalDone compares both saves and picks one. LoadGame pushes the
 * chosen XML back into those proxies and sends "changeScene" to the saved current island; an empty
 * save instead writes a fresh game and sends "start_new_game".
 */
using System.Xml.Linq;
using PureMVC.Patterns;
using UnityEngine;
using view.components.gui;
using System;
using model.vo;
using System.Collections.Generic;
using model.vo.legomodel;
using model.parsers;

namespace model
{
	public class SaveLoadProxy : Proxy 
	{
		new public const string NAME = "SaveLoadProxy";
		public SaveLoadProxy() : base(NAME)
		{
			
		}
		public void Save() {
			Save(false);
		}
		public void Save(bool newGame) {
			XElement gameSettings = new XElement("game");
			
			// ToFileTime gives local time as a tick count, which LoadGameExternalDone compares to
			// decide which save is newer.
			gameSettings.SetAttributeValue("savedAt", DateTime.Now.ToFileTime());
			// The login name is stored only when authenticated and the network is reachable;
			// otherwise the save is marked "guest", which loading treats specially.
			if (CapeLegoID.Instance && CapeLegoID.Instance.Authenticated && Application.internetReachability != NetworkReachability.NotReachable ) {
				gameSettings.SetAttributeValue("legoID",CapeLegoID.Instance.LogInName);
			} else {
				gameSettings.SetAttributeValue("legoID","guest");
			}
			
			XElement worldState = new XElement("world");	
			worldState.Add(WorldStateParser.GetXmlDocument(((WorldProxy)Facade.RetrieveProxy("WorldProxy")).GetWorldState()));		
			gameSettings.Add(worldState);
			
			XElement playerState = new XElement("player");
			// Unlocked model ids are joined into one attribute and split again by Separator.AsList
			// in LoadGame.
			playerState.SetAttributeValue("unlocked-models", Separator.Separate(((PlayerProxy)Facade.RetrieveProxy("PlayerProxy")).GetUnlockedModelIds()));
			gameSettings.Add(playerState);
			

			XElement economyState = new XElement("economy");
			economyState.SetAttributeValue("bricks", ( (EconomyProxy)Facade.RetrieveProxy("EconomyProxy") ).currentBricks);
			gameSettings.Add(economyState);
			
			// The achievement proxy supplies its own element as a direct child; loading reads an
			// "achivements" child and its bricks attribute.
			XElement achivementState = ((AchivementProxy)Facade.RetrieveProxy("AchivementProxy")).GetState();
			Debug.Log ("Saving: " + achivementState.ToString());
			gameSettings.Add(achivementState);
			
			// The remote copy uses the same condition as the legoID attribute, while the local
			// copy is always written.
			if (CapeLegoID.Instance && CapeLegoID.Instance.Authenticated && Application.internetReachability != NetworkReachability.NotReachable ) {
				CapeLegoID.Instance.save(gameSettings.ToString(SaveOptions.DisableFormatting));
			}
			SaveLocalGame(gameSettings.ToString(SaveOptions.DisableFormatting));
			
			if (newGame) {
				SendNotification("start_new_game");
			}
			
		}
		private void SaveLocalGame(String gamestring) {
			PlayerPrefs.SetString("savegame", gamestring);
		}
		
		public void Load() {
			Load(false);
		}
		public void Load(bool forceLocal) {
			Debug.Log ("Load Game");
			// A remote load needs the account ready, not forced local, a reachable network and
			// authentication; any other case passes the local string straight to LoadGame.
			if (CapeLegoID.Instance && CapeLegoID.Instance.legoIDReady() && 
			    !forceLocal && 
			    Application.internetReachability != NetworkReachability.NotReachable && 
			    CapeLegoID.Instance.Authenticated  ) {
				if (CapeEndpointSettings.DEBUG_LOG) {
					Debug.Log("Loading game externally - Allready logged in");
					
				}
				LoadGameExternal();
			} else {
				LoadGame(LoadLocalGame());
			}
		}
		private void LoadGameExternal() {
			if (CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log("LoadGameExternal");
			}
			// The result is read afterwards by LoadGameExternalDone from latestLoadedData.
			CapeLegoID.Instance.load();
		}
		public void LoadGameExternalDone() {
			if (CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log("External Data loaded");
			}
			string remoteSavedGame = CapeLegoID.Instance.latestLoadedData;
			if (CapeEndpointSettings.DEBUG_LOG) {
				Debug.Log("Loaded data: " + remoteSavedGame);
			}
			string localSavedGame = LoadLocalGame();
			
			if (localSavedGame != string.Empty) { //there is a saved local game
				if (CapeEndpointSettings.DEBUG_LOG) {
					Debug.Log("Local save present, looks like this: " + localSavedGame);
				}

				XElement localGame = XElement.Parse(localSavedGame);
				// A missing savedAt counts as 0.
				long localSaveTime = long.Parse(localGame.AttributeValueOrDefault("savedAt","0"));

				string localLegoID = localGame.AttributeValueOrDefault("legoID","guest");
				
				// The brick count compared here comes from the achievements element, not the
				// economy element.
				XElement localAchivement = localGame.Element("achivements");
				int localBricksAmount = int.Parse(localAchivement.AttributeValueOrDefault("bricks","0"));
				if (CapeEndpointSettings.DEBUG_LOG) {
					Debug.Log("Local Savegame has: " + localBricksAmount + " bricks");
				}
				long remoteSaveTime = 0;
				int remoteBricksAmount = 0;
				// An empty remote save leaves its time and bricks at 0, so any local save with a
				// time of 0 or more takes the local branch below.
				if (remoteSavedGame != string.Empty) {
					XElement remoteGame = XElement.Parse(remoteSavedGame);
					remoteSaveTime =  long.Parse(remoteGame.AttributeValueOrDefault("savedAt","0"));
					XElement remoteAchivement = remoteGame.Element("achivements");
					remoteBricksAmount = int.Parse(remoteAchivement.AttributeValueOrDefault("bricks","0"));
					if (CapeEndpointSettings.DEBUG_LOG) {
						Debug.Log("Remote Savegame has: " + remoteBricksAmount + " bricks");
					}
				}

				// Only a strictly newer remote save wins outright; equal times fall through to the
				// identity check.
				if (remoteSaveTime > localSaveTime) {
					if (CapeEndpointSettings.DEBUG_LOG) {
						Debug.Log("Remote game, saved at: " + remoteSaveTime + ", newer than local game, saved at: " + localSaveTime + " - Loading game from Lego server");
					}
					LoadGame(remoteSavedGame);
				} else {
					if (CapeEndpointSettings.DEBUG_LOG) {
						Debug.Log("Local game, saved at: " + localSaveTime + ", newer than remote game, saved at: " + remoteSaveTime );
						Debug.Log("The logged in name is: " + CapeLegoID.Instance.LogInName);
					}
					// The local save wins if its legoID matches the logged-in name, or if it is a
					// guest save with more bricks. Example: a guest local save with 120 bricks
					// beats a remote save with 80, but loses to one with 200.
					if (CapeLegoID.Instance.LogInName == localLegoID || 
					    (localLegoID == "guest" && remoteBricksAmount < localBricksAmount)) {
						if (CapeEndpointSettings.DEBUG_LOG) {
							Debug.Log("legoID match, or localgame is 'guest' - Loading local game");
						}
					LoadGame(localSavedGame);
					} else {
						if (CapeEndpointSettings.DEBUG_LOG) {
							Debug.Log("legoID mismatch: " + localLegoID + ", loading remote game");
						}
						LoadGame(remoteSavedGame);
					}
				}
			} else {
				if (CapeEndpointSettings.DEBUG_LOG) {
					Debug.Log("No localgame present - Loading remote");
				}
				LoadGame(remoteSavedGame);
			}
			
		}
		public void LoadGame(string savegame) {
			// Every "BiPlane" in the save text becomes "Biplane" before parsing.
			savegame = savegame.Replace("BiPlane","Biplane");
			Debug.Log ("The savegame is: " + savegame);
			// With this debug flag, the bundled "savegame" resource replaces whatever was passed
			// in.
			if (Config.DEBUG_LOAD_GAME) {
				TextAsset debugSavegame = (TextAsset)Resources.Load("savegame");
				savegame = debugSavegame.text;
				Debug.Log ("Loaded savegame = " + savegame);
			}
			
			
			if (savegame != string.Empty) {
				XElement gamesettings = XElement.Parse(savegame);
				 
				String models = gamesettings.Element("player").AttributeValueOrDefault("unlocked-models");
				// An empty attribute leaves the current unlocked list unchanged.
				if (models != string.Empty) {
					((PlayerProxy)Facade.RetrieveProxy("PlayerProxy")).SetAllowedModelIds(Separator.AsList(models));
				}
				// Each model is awarded separately, so each new id sends its own "player_update".
				if (Config.ALLOW_DEBUGGING && Config.DEBUG_UNLOCK_ALL_MODELS ) {
					Dictionary<string, ModelGameData> modelGameData = ((LegoModelProxy)Facade.RetrieveProxy("LegoModelProxy")).GetAllLegoModelGameData();
					foreach (KeyValuePair<string, ModelGameData> gameData in modelGameData) {
						((PlayerProxy)Facade.RetrieveProxy("PlayerProxy")).AwardModel(gameData.Key);
					}
				}
				

				((EconomyProxy)Facade.RetrieveProxy("EconomyProxy")).SetBricks(int.Parse(gamesettings.Element("economy").AttributeValueOrDefault("bricks")));
				((WorldProxy)Facade.RetrieveProxy("WorldProxy")).SetState (WorldStateParser.GetWorldState(gamesettings.Element("world")));
				((AchivementProxy)Facade.RetrieveProxy("AchivementProxy")).ResetState ();
				((AchivementProxy)Facade.RetrieveProxy("AchivementProxy")).SetState (gamesettings.Element("achivements"));

				// Runs after the world state is restored, so the scene id is the saved island.
				ChangeSceneVO cVO = new ChangeSceneVO();
				cVO.SceneId = ((WorldProxy)Facade.RetrieveProxy("WorldProxy")).currentIslandId;
				SendNotification("changeScene",cVO);

			} else {
				// SAVE A NEW GAME 
				Debug.Log("- no saved game");
				// An empty save writes the current proxy state as a new game and sends
				// "start_new_game".
				Save(true);
			}
		}
		public String LoadLocalGame() {
			// A debug text asset on the main GUI takes precedence over PlayerPrefs.
			if (MainGui.instance.debugLoadGame != null) {
				return MainGui.instance.debugLoadGame.text;
			}
			// String.Empty as the default is what callers test for "no local save".
			return PlayerPrefs.GetString("savegame", string.Empty);
		}
		public void ClearSavedGames() {
			PlayerPrefs.DeleteKey("savegame");
		}
	}
}
