using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PureMVC.Patterns;
using controller;
using helpers;
using model.vo.legomodel;
using model.vo.state;
using model.vo.island;

using UnityEngine;
	
namespace model
{
	public class WorldProxy : Proxy
	{		
		public new const string NAME = "WorldProxy";
		private Dictionary<string, IslandData> allIslands = new Dictionary<string, IslandData>();
		
		private string _currentIslandId = string.Empty;
		
		private Dictionary<string, MissionData> unawardedModelMission = new Dictionary<string, MissionData>();
		private int unawardedCount;

		public WorldProxy() : base(NAME) {}
		
		public void SetWorldData(XElement worldData)
		{
			// The whole map is replaced. ToDictionary throws if two islands share an id.
			allIslands = 
				(from i in worldData.Descendants("island")
				select new IslandData(i))
				.ToDictionary(d => d.id, d => d);
			
			foreach (IslandData data in allIslands.Values) {
				
				if (Config.DEBUG_UNLOCK_ALL_ISLANDS)
				{
					data.isLocked = false;
				}
				
				// Handlers are attached before CheckMissionStatus so that anything the initial
				// check raises reaches this proxy.
				data.OnRewardPlayer += HandleOnRewardPlayer;
				data.OnModelBuild += HandleOnModelBuild;
				
				data.CheckMissionStatus();
			}
		}
		
		public List<MissionData> GetAllOpenMissions()
		{
			List<MissionData> allMissions = new List<MissionData>();
			
			foreach (KeyValuePair<string, IslandData> kvp in allIslands)
			{
				allMissions.AddRange(kvp.Value.GetOpenMissions());
			}
			return allMissions;
		}
		
		public List<string> GetCurrentModelsRequired()
		{
			return currentIsland.GetModelsRequired();
		}
		
		#region State Getters/Setters
		/// <summary>
		/// Gets the world state.
		/// </summary>
		/// <returns>
		/// The world state.
		/// </returns>
		public WorldState GetWorldState()
		{
			WorldState state = new WorldState();
			
			state.currentIsland = currentIslandId;
			state.islandStates = new List<IslandState>();
			
			foreach (IslandData island in allIslands.Values){
				state.islandStates.Add(island.GetState());
			}
			return state;
		}
		
		/// <summary>
		/// Resets the state.
		/// </summary>
		public void ResetState()
		{
			_currentIslandId = string.Empty;
			allIslands = new Dictionary<string, IslandData>();
		}
		
		/// <summary>
		/// Sets the state.
		/// </summary>
		/// <param name='state'>
		/// State.
		/// </param>
		public void SetState(WorldState state)
		{
			// Islands must already be loaded by SetWorldData. A state holding an island id that is
			// not in allIslands throws. The island is entered once its state is restored.
			foreach (IslandState island in state.islandStates) {
				allIslands[island.id].SetState(island, Facade.RetrieveProxy<LegoModelProxy>().GetAllLegoModelGameData());
				allIslands[island.id].CheckObstacleStatus(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
			}
			SetCurrentIsland(state.currentIsland);
			CheckDynamicMissions();
		}
		#endregion
		
		#region EventHandling
		private void HandleOnRewardPlayer(string sendFromIslandId, RewardData reward)
		{
			switch(reward.type) {
			case RewardEnum.REWARDTYPE.BLUEPRINT:
				foreach (string modelId in reward.modelId){
					Facade.RetrieveProxy<PlayerProxy>().AwardModel(modelId);
				}
				// Obstacles are rechecked on the current island, not on the island that sent the
				// reward; before any island is entered, entering one checks them.
				if (currentIslandId != string.Empty)
					currentIsland.CheckObstacleStatus(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
				break;
			case RewardEnum.REWARDTYPE.BRICKS:
				// Bricks are credited only when the reward is flagged as awarded. The unawarded
				// rewards built below carry false and add nothing here.
				if (reward.hasBeenAwarded)
				{
					Facade.RetrieveProxy<EconomyProxy>().AddBricks(reward.brickAmount);
				}
				break;
			case RewardEnum.REWARDTYPE.ISLAND:
				foreach (string islandId in reward.islandId)
				{
					// Unlike the SLOT case, an unknown island id here throws.
					allIslands[islandId].isLocked = false;
				}
				break;
			case RewardEnum.REWARDTYPE.AUTOBUILD:
				// Only the first slot id and the first model id are used, and the model is built
				// on the sending island.
				allIslands[sendFromIslandId].SetModelBuild(reward.slotId.First(), Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData(reward.modelId.First()), true);
				break;
			case RewardEnum.REWARDTYPE.SLOT:
				// Each entry is "islandId:slotId", e.g. "a:3" unlocks slot "3" on island "a".
				// Entries without a colon and unknown islands are ignored.
				foreach (string colonPair in reward.slotId){
					if (colonPair.Contains(":")){
						string[] split = colonPair.Split(':');
						string islandId = split[0];
						string slotId = split[1];
						
						if (allIslands.ContainsKey(islandId))
							allIslands[islandId].GetBuildSlotData(slotId).isLocked = false;					
					}
				}
				break;
			case RewardEnum.REWARDTYPE.DECORATION:
				break;
			}
			
		}
		
		private void HandleOnModelBuild(string islandid, ModelGameData data)
		{
			// Achievements count every build. The model rewards below apply only to the current
			// island.
			Facade.RetrieveProxy<AchivementProxy>().SetModelBuild(data);
			if(islandid != currentIslandId) {
				return;
			}
			
			List<ModelGameData> autoGive = Facade.RetrieveProxy<LegoModelProxy>().GetAutoGive(data.id);
			PlayerProxy playerProxy = Facade.RetrieveProxy<PlayerProxy>();
			
			// If the player lacks the built model itself, that model alone is granted and the
			// auto-give list is dropped.
			if (!playerProxy.HasModel(data.id))
				autoGive = new List<ModelGameData> {data};
			foreach(ModelGameData autoData in autoGive) {
				if(playerProxy.HasModel(autoData.id)) {
					continue;
				}
				
				// give player model
				playerProxy.AwardModel(autoData.id);
				RewardData reward = new RewardData();
				reward.modelId = new string[]{autoData.id};
				reward.hasBeenAwarded = false;
				
				// Each granted model gets a completed mission so it can be shown as a reward, with
				// ids "Unawarded_0", "Unawarded_1" and so on. The counter never resets, so ids
				// stay unique for this proxy.
				MissionData mission = new MissionData(){ id = "Unawarded_" + (unawardedCount++),  isActive = true, isCompleted = true, rewards = new List<RewardData> {reward}.ToArray() };
				unawardedModelMission.Add(mission.id, mission);
			}
		}

		public void CheckDynamicMissions()
		{
			// Before any island is entered there is none to add missions to.
			if (allIslands == null || currentIslandId == string.Empty || currentIsland == null)
				return;
			
			// how many missions does the player have?
			List<MissionData> missions = currentIsland.GetDynamicMissions().Where((m) => !m.isCompleted).ToList();
			// how many buildslots / models are there? 
			var buildSlots = currentIsland.GetAllBuildSlotData().Where((b) => b.isBuildOn);
			
			// is there room for more missions?
			var freeMissionRatio = (missions.Count / Math.Max(buildSlots.Count(), 1f));
			// Example: 1 open dynamic mission over 4 built slots gives 0.25, under 0.3, so a new
			// mission is tried half the time. With no built slots the divisor is 1.
			var chance = UnityEngine.Random.value;
			if (freeMissionRatio < 0.3f && chance < 0.5f)
			{
				var missionType = GoalEnum.GOALTYPE.NONE;

				// count up the number of open goals of each goal type
				var missionGoalCount = new Dictionary<GoalEnum.GOALTYPE, int> 
				{ 
					{ GoalEnum.GOALTYPE.MICROBUILDS, 0 }, 
					{ GoalEnum.GOALTYPE.CLEAR, 0 },
					{ GoalEnum.GOALTYPE.REPAIR, 0 } 
				};

				int maxValue = 0;
				int numberOfValues = 0;
				for (int i = 0; i < missions.Count; i++)
				{
					for (int j = 0; j < missions[i].goals.Length; j++)
					{
						var goalType = missions[i].goals[j].type;
						
						// A goal type other than the three keys throws KeyNotFoundException.
						missionGoalCount[goalType]++;
						maxValue = Mathf.Max(maxValue, missionGoalCount[goalType]);
						numberOfValues++;
					}
				}

				// we need some extra space, since even the most represented type shouldn't get 0 chance
				maxValue = maxValue + 1;
				// the sum of the weights below
				numberOfValues = missionGoalCount.Values.Count * maxValue - numberOfValues;
				
				// determine the type, is there a specific need for certain type of missions? 
				var rand = UnityEngine.Random.Range(0, numberOfValues);
				
				// Each type's weight is maxValue minus its open count, so rarer types are
				// favoured. Example: counts MICROBUILDS 2, CLEAR 0, REPAIR 1 give maxValue 3,
				// weights 1, 3, 2, rand in 0..5. Then 0 picks MICROBUILDS, 1–3 CLEAR, 4–5 REPAIR.
				int count = 0;
				foreach (KeyValuePair<GoalEnum.GOALTYPE, int> kvp in missionGoalCount)
				{
					count = count + (maxValue - kvp.Value);
					if (count > rand)
					{
						missionType = kvp.Key;
						break;
					}
				}
				
				var added = false;
				
				switch (missionType)
				{
				case GoalEnum.GOALTYPE.MICROBUILDS:
					added = AddNewMicrobuildMission();
					break;
				case GoalEnum.GOALTYPE.CLEAR:
					added = AddNewClearMission();
					break;
				case GoalEnum.GOALTYPE.REPAIR:
					added = AddNewRepairMission();
					break;
				// NONE adds nothing, so no refresh follows.
				default:
					break;
				}
				
				if (added)
				{
					currentIsland.CheckObstacleStatus(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
					Facade.RetrieveMediator<view.MainGuiMediator>().UpdateDynamicMission();
				}
			}
		}
		
		public bool AddNewMicrobuildMission()
		{
			// which available microbuilds can be added?
			LegoModelProxy legomodelProxy = Facade.RetrieveProxy<LegoModelProxy>();
			List<string> availableMicroBuildIds = Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds().Where((id) => legomodelProxy.GetLegoModelGameData(id).category == ModelEnum.CATEGORY.MICROBUILD).ToList();
			// where can they be added
			List<BuildslotData> availableBuildSlots = currentIsland.GetActiveBuildslotsWithoutMicrobuildMission();
			
			// are there any available slots?
			if (availableBuildSlots.Count == 0)
				return false;
			
			availableBuildSlots.Shuffle();

			var randomSlotId = string.Empty;
			var randomMicrobuildId = string.Empty;
						
			foreach (BuildslotData buildSlot in availableBuildSlots)
			{
				// get the microbuilds on this buildslot
				var alreadyOnBuildSlot = currentIsland.GetMicrobuildsForBuildSlot(buildSlot.id).Select((m) => m.modelGameData.id);
				// microbuild available for this buildslot is not already on buildslot and is available based on unlocked microbuilds
				var availableMicroBuildIdsForBuildSlot = legomodelProxy.GetMicrobuildMission(buildSlot.modelGameData.id).Where((d) => !alreadyOnBuildSlot.Contains(d) && availableMicroBuildIds.Contains(d)).ToList();
				
				if (availableMicroBuildIdsForBuildSlot.Count > 0)
				{
					// we found our target slot! now we just need to randomly select the microbuild to place on it
					
					randomSlotId = buildSlot.id;
					randomMicrobuildId = availableMicroBuildIdsForBuildSlot.RandomElement();
					break;
				}
			}
			
			// Still empty means no shuffled slot had a candidate that was both unlocked and not
			// already on it.
			if (randomMicrobuildId == string.Empty)
			{
				// there's no point in going on if we don't have a microbuild. reporting failure already
				return false;
			}
			
			// attempt to add mission
			if (currentIsland.AddNewMicroBuildMission(randomSlotId, randomMicrobuildId, GetRandomMicrobuildId()))
				return true;
			else
				return false;
		}
		
		private bool AddNewClearMission()
		{
			// find available microbuilds we can use
			var unlockedModelIds = Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds();
			// Only obstacle models the player has unlocked can seed a clear mission.
			var unlockedObstacleModelIds = unlockedModelIds.Intersect(ObstacleEnum.MODEL_REQUIRED);
			// check if we can pick any of them
			if (unlockedObstacleModelIds.Count() == 0)
				return false;
			
			// lets use some of them then
			string randomMicrobuildId = unlockedObstacleModelIds.ElementAt(UnityEngine.Random.Range(0, unlockedObstacleModelIds.Count()));
			
			// lets attempt to add mission
			return currentIsland.AddNewClearActivity(ObstacleEnum.GetObstacleCanClear(randomMicrobuildId), randomMicrobuildId, GetRandomMicrobuildId());
		}
		
		private bool AddNewRepairMission()
		{
			// the island handles which buildslots we can use
			return currentIsland.AddNewRepairMission(GetRandomMicrobuildId());
		}

		private string GetRandomMicrobuildId()
		{
			var microBuildIds = Facade.RetrieveProxy<LegoModelProxy>().GetAllLegoModelGameData().Values.Where((m) => m.category == ModelEnum.CATEGORY.MICROBUILD).Select((m) => m.id);
			var notAvailableMicroBuildIds = microBuildIds.Except(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
			// sometimes give a locked microbuild
			int unlockedCount = microBuildIds.Count() - notAvailableMicroBuildIds.Count();
			// Example: 10 unlocked microbuilds give 0.7 / 7 = 0.1. Four or fewer give 0.7. An
			// empty string is returned when the roll fails or nothing is locked.
			float chanceToGetLocked = 0.7f / Math.Max(1, unlockedCount - 3);
			if (UnityEngine.Random.value < chanceToGetLocked && notAvailableMicroBuildIds.Count() > 0)
			{
				return notAvailableMicroBuildIds.RandomElement();
			}
			return string.Empty;
		}
		
		#endregion
		
		#region 					IslandData Getters/Setters
		
		public string currentIslandId
		{
			get {return _currentIslandId;}
		}
		
		
		public void SetCurrentIsland(string id)
		{
			_currentIslandId = id;
			// The empty check runs first, so an empty id skips the getter and logs no error. An
			// unknown id makes the getter return null, and all checks are skipped.
			if (currentIslandId != string.Empty && currentIsland != null)
			{
				// A visit is recorded on every call, including the call from SetState.
				currentIsland.AddVisit(System.DateTime.Now);
				
				currentIsland.CheckMissionStatus();
				currentIsland.CheckObstacleStatus(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
				CheckDynamicMissions();
			}
		}
		
		public IslandData currentIsland
		{
			get
			{
				// Returns null after logging for an empty or unknown id.
				if( allIslands.ContainsKey(currentIslandId) == false)
				{
					Debug.LogError("CurrentIsland with id '" + currentIslandId + "' does not exist");
					return null;
				}
				
				return (allIslands[ currentIslandId ]);
			}
		}
		
		public IslandData getIsland( string islandId )
		{
			if( allIslands.ContainsKey( islandId ) == false)
			{
				Debug.LogError("CurrentIsland with id '" + islandId + "' does not exist");
				return null;
			}
			
			return (allIslands[ islandId ]);
		}
		
		public List<string> GetAllIslandIds()
		{
			return (from d in allIslands
				select d.Value.id).ToList();
		}
		
		public List<IslandData> GetAllIslandData()
		{
			return allIslands.Values.ToList();
		}
		
		public Dictionary<string, bool> GetIslandUnlockState()
		{
			return allIslands.ToDictionary(i => i.Key, i => !i.Value.isLocked);
		}
		
		public List<MissionData> GetCurrentIslandMissions()
		{
			// Unawarded model missions are not tied to an island, so they are listed with
			// whichever island is current.
			return currentIsland.GetAllMissions().Union(unawardedModelMission.Values).ToList();
		}
		
		public MissionData GetUnawardedMission(string id)
		{
			if (unawardedModelMission == null || unawardedModelMission.Values.Count == 0 || id == null || !unawardedModelMission.ContainsKey(id))
			{
				Debug.LogWarning("GetUnawardedMission returns null! " + id);
				return null;
			}
			return unawardedModelMission[id];
		}
		
		#endregion
	}
}
