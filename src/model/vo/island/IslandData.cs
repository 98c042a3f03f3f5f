using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

using model.vo.legomodel;
using model.vo.state;

namespace model.vo.island {
	/// <summary>
	/// One island: its build slots, obstacles, decorations, exits, activities, spawn points and
	/// missions from the XML, the dynamic missions and micro builds added while playing, and the
	/// rules that tie them together. Rewards that unlock things on the island (obstacle, exit,
	/// decoration) are applied here; every other reward is raised through OnRewardPlayer.
	/// </summary>
	public class IslandData {

		public delegate void RewardEvent(string islandId, RewardData reward);
		public delegate void ModelBuildEvent(string islandId, ModelGameData data);

		/// <summary>
		/// Raised once per reward when its mission completes; an auto-award reward is flagged as
		/// awarded first.
		/// </summary>
		public event RewardEvent OnRewardPlayer;

		/// <summary>
		/// Raised for a build by the player, not for an autobuild reward or a repair.
		/// </summary>
		public event ModelBuildEvent OnModelBuild;

		private const int DYNAMIC_REWARD_BRICKS = 10;
		// as ModelBuildData.GetMaxModulesBroken
		private const int MAX_MODULES_BROKEN = 4;

		private List<BuildslotData> buildslots;
		private List<ObstacleData> obstacles;
		private List<DecorationData> decorations;
		private List<ExitData> exits;
		private Dictionary<string, ActivityData> activities;
		private List<Vector3> spawnPoints;
		private List<MissionData> missions;
		private List<MissionData> dynamicMissions = new List<MissionData>();
		private List<MicrobuildData> microbuilds = new List<MicrobuildData>();

		/// <summary>
		/// Islands start locked unless locked="false". Build slot positions (for micro builds)
		/// come from their "position" attribute; spawn points are where dynamic obstacles appear.
		/// </summary>
		public IslandData(XElement data) {
			id = data.AttributeValueOrDefault("id");
			isLocked = data.AttributeValueAsBoolean("locked", true);
			buildslots = data.Descendants("buildslot").Select(b => new BuildslotData(b) { position = b.AttributeValueOrDefault("position", "0,0,0").AsVector3() }).ToList();
			obstacles = data.Descendants("obstacle").Select(o => new ObstacleData(o)).ToList();
			decorations = data.Descendants("decoration").Select(d => new DecorationData(d)).ToList();
			exits = data.Descendants("exit").Select(e => new ExitData(e)).ToList();
			activities = data.Descendants("activity").Select(a => new ActivityData(a)).ToDictionary(a => a.id, a => a);
			spawnPoints = data.Descendants("spawnpoint").Select(s => s.AttributeValueOrDefault("position").AsVector3()).ToList();
			missions = data.Descendants("mission").Select(m => new MissionData(m)).ToList();
		}

		public string id { get; set; }
		public bool isLocked { get; set; }
		public DateTime lastVisit { get; set; }
		public int numVisits { get; set; }

		#region State
		public IslandState GetState() {
			IslandState state = new IslandState();
			state.id = id;
			state.isLocked = isLocked;
			state.lastVisit = lastVisit;
			state.numVisits = numVisits;
			state.missionStates = GetAllMissions().Select(m => m.GetState()).ToList();
			state.buildSlotStates = buildslots.Select(b => b.GetState()).ToList();
			state.obstacleStates = obstacles.Select(o => o.GetState()).ToList();
			state.decorationStates = decorations.Select(d => d.GetState()).ToList();
			state.exitStates = exits.Select(e => e.GetState()).ToList();
			state.microBuildStates = microbuilds.Select(m => m.GetState()).ToList();
			return state;
		}

		/// <summary>
		/// Children are matched by id; dynamic missions, dynamic obstacles and micro builds are
		/// rebuilt. A slot gets its model back from allGameData and its next yield time from its
		/// last reset, since neither is saved. Missions are activated again by the rewards of the
		/// completed ones.
		/// </summary>
		public void SetState(IslandState state, Dictionary<string, ModelGameData> allGameData) {
			isLocked = state.isLocked;
			lastVisit = state.lastVisit;
			numVisits = state.numVisits;

			dynamicMissions = new List<MissionData>();
			foreach (MissionState missionState in state.missionStates) {
				MissionData mission = missionState.isDynamic ? new MissionData() : missions.Find(m => m.id == missionState.id);
				if (mission == null)
					continue;
				mission.SetState(missionState);
				if (mission.isDynamic)
					dynamicMissions.Add(mission);
			}

			foreach (BuildslotState slotState in state.buildSlotStates) {
				BuildslotData slot = GetBuildSlotData(slotState.id);
				if (slot == null)
					continue;
				slot.SetState(slotState);
				ModelGameData modelGameData;
				allGameData.TryGetValue(slotState.modelId, out modelGameData);
				slot.modelGameData = modelGameData;
				slot.nextYieldTime = slot.isBuildOn ? slot.lastYieldReset.AddSeconds(modelGameData.yieldTime) : slot.lastYieldReset;
			}

			obstacles.RemoveAll(o => o.isDynamic);
			foreach (ObstacleState obstacleState in state.obstacleStates) {
				if (obstacleState.isDynamic)
					obstacles.Add(new ObstacleData(obstacleState));
				else if (GetObstacleData(obstacleState.id) != null)
					GetObstacleData(obstacleState.id).SetState(obstacleState);
			}
			foreach (DecorationState decorationState in state.decorationStates) {
				decorations.Where(d => d.id == decorationState.id).ToList().ForEach(d => d.SetState(decorationState));
			}
			foreach (ExitState exitState in state.exitStates) {
				exits.Where(e => e.id == exitState.id).ToList().ForEach(e => e.SetState(exitState));
			}

			microbuilds = state.microBuildStates.Where(m => allGameData.ContainsKey(m.modelId)).Select(m => new MicrobuildData(m, allGameData[m.modelId])).ToList();

			foreach (MissionData mission in missions.Where(m => m.isCompleted)) {
				foreach (RewardData reward in mission.rewards) {
					ActivateMissions(reward);
				}
			}
		}
		#endregion

		#region Rules
		/// <summary>
		/// Completes every active mission whose goals are all met and hands out its rewards.
		/// Dynamic missions that are completed and fully awarded are dropped first, with their
		/// cleared obstacles.
		/// </summary>
		public void CheckMissionStatus() {
			dynamicMissions.RemoveAll(m => m.isCompleted && m.rewards.All(r => r.hasBeenAwarded));
			obstacles.RemoveAll(o => o.isDynamic && o.isCleared && !dynamicMissions.Any(m => m.goals.Any(g => g.obstacleId == o.id)));

			// A reward may build a model, which checks again; the copy keeps this loop valid.
			foreach (MissionData mission in GetAllMissions()) {
				if (!mission.isActive || mission.isCompleted || !mission.goals.All(IsGoalMet))
					continue;
				mission.isCompleted = true;
				foreach (RewardData reward in mission.rewards) {
					AwardReward(reward);
				}
				foreach (RewardData reward in mission.rewards) {
					ActivateMissions(reward);
				}
			}
		}

		private bool IsGoalMet(GoalData goal) {
			BuildslotData slot = GetBuildSlotData(goal.slotId);
			switch (goal.type) {
			case GoalEnum.GOALTYPE.BUILD:
				return slot != null && slot.isBuildOn && slot.modelGameData.id == goal.modelRequired;
			case GoalEnum.GOALTYPE.MICROBUILDS:
				return GetMicrobuildsForBuildSlot(goal.slotId).Count(m => m.modelGameData.id == goal.microbuildRequired) >= goal.microbuildsRequiredAmount;
			case GoalEnum.GOALTYPE.CLEAR:
				ObstacleData obstacle = GetObstacleData(goal.obstacleId);
				return obstacle != null && obstacle.isCleared;
			case GoalEnum.GOALTYPE.REPAIR:
				return slot != null && slot.isBuildOn && !slot.isBroken;
			default:
				return false;
			}
		}

		private void AwardReward(RewardData reward) {
			if (reward.autoAward)
				reward.hasBeenAwarded = true;

			switch (reward.type) {
			case RewardEnum.REWARDTYPE.OBSTACLE:
				obstacles.Where(o => reward.obstacleId.Contains(o.id)).ToList().ForEach(o => o.isLocked = false);
				break;
			case RewardEnum.REWARDTYPE.EXIT:
				exits.Where(e => reward.exitId.Contains(e.id)).ToList().ForEach(e => e.isLocked = false);
				break;
			case RewardEnum.REWARDTYPE.DECORATION:
				decorations.Where(d => reward.decorationId.Contains(d.id)).ToList().ForEach(d => d.isLocked = false);
				break;
			case RewardEnum.REWARDTYPE.AUTOBUILD:
				// The receiver builds the model; it stands broken when the reward says so.
				GetBuildSlotData(reward.slotId[0]).brokenModules = reward.autoBrokenModules;
				if (OnRewardPlayer != null)
					OnRewardPlayer(id, reward);
				break;
			default:
				if (OnRewardPlayer != null)
					OnRewardPlayer(id, reward);
				break;
			}
		}

		/// <summary>
		/// A reward with "activate" (the default) activates the missions whose goals are on the
		/// slots ("slotId" or "islandId:slotId") or obstacles it names.
		/// </summary>
		private void ActivateMissions(RewardData reward) {
			if (!reward.activate)
				return;
			foreach (MissionData mission in missions) {
				if (mission.goals.Any(g => reward.obstacleId.Contains(g.obstacleId) || (g.slotId != string.Empty && (reward.slotId.Contains(g.slotId) || reward.slotId.Contains(id + ":" + g.slotId)))))
					mission.isActive = true;
			}
		}

		public void CheckObstacleStatus(List<string> unlockedModelIds) {
			foreach (ObstacleData obstacle in obstacles) {
				obstacle.playerCanClear = unlockedModelIds.Contains(obstacle.modelRequired);
			}
		}

		/// <summary>
		/// notAPlayerBuild is true for an autobuild reward and a repair: those raise no
		/// OnModelBuild, so they count for no achievement and give no model.
		/// </summary>
		public void SetModelBuild(string slotId, ModelGameData data, bool notAPlayerBuild) {
			BuildslotData slot = GetBuildSlotData(slotId);
			slot.modelGameData = data;
			slot.ResetYield();
			if (!notAPlayerBuild && OnModelBuild != null)
				OnModelBuild(id, data);
			CheckMissionStatus();
		}

		public void SetModelRepaired(string slotId) {
			GetBuildSlotData(slotId).brokenModules = 0;
			CheckMissionStatus();
		}

		public void StartYielding(string slotId) {
			GetBuildSlotData(slotId).ResetYield();
		}

		public void AddVisit(DateTime when) {
			numVisits++;
			lastVisit = when;
		}

		/// <summary>
		/// The new micro build stands for every slot within Config.MICROBUILDSLOT_CONNECTION_DISTANCE
		/// of it. It is a build by the player, so it raises OnModelBuild (the model-build
		/// achievements count micro builds).
		/// </summary>
		public void AddMicroBuild(ModelGameData data, Vector3 worldPosition) {
			MicrobuildState state = new MicrobuildState();
			state.id = NewId(Config.MICROBUILDSLOT_NAME + "_", microbuilds.Select(m => m.id));
			state.position = worldPosition;
			state.rotation = Quaternion.identity;
			state.connectedBuildSlotIds = buildslots.Where(b => Vector3.Distance(b.position, worldPosition) <= Config.MICROBUILDSLOT_CONNECTION_DISTANCE).Select(b => b.id).ToList();
			microbuilds.Add(new MicrobuildData(state, data));
			if (OnModelBuild != null)
				OnModelBuild(id, data);
			CheckMissionStatus();
		}
		#endregion

		#region Dynamic missions
		public List<BuildslotData> GetActiveBuildslotsWithoutMicrobuildMission() {
			return buildslots.Where(b => b.isBuildOn && !b.isLocked && !b.isBroken && !GetOpenMissions().Any(m => m.goals.Any(g => g.type == GoalEnum.GOALTYPE.MICROBUILDS && g.slotId == b.id))).ToList();
		}

		public bool AddNewMicroBuildMission(string slotId, string microbuildId, string rewardMicrobuildId) {
			if (GetBuildSlotData(slotId) == null || string.IsNullOrEmpty(microbuildId))
				return false;
			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.MICROBUILDS;
			goal.slotId = slotId;
			goal.microbuildRequired = microbuildId;
			goal.microbuildsRequiredAmount = 1;
			AddDynamicMission(goal, rewardMicrobuildId);
			return true;
		}

		/// <summary>
		/// Places a new obstacle of the given kind on a spawn point that holds no uncleared one;
		/// false when every spawn point is taken.
		/// </summary>
		public bool AddNewClearActivity(string obstacleKind, string clearerModelId, string rewardMicrobuildId) {
			List<Vector3> free = spawnPoints.Where(p => !obstacles.Any(o => o.isDynamic && !o.isCleared && o.position == p)).ToList();
			if (free.Count == 0)
				return false;
			ObstacleState state = new ObstacleState();
			state.id = NewId("obstacle_", obstacles.Select(o => o.id));
			state.isDynamic = true;
			state.modelId = obstacleKind;
			state.modelRequired = clearerModelId;
			state.position = free.RandomElement();
			obstacles.Add(new ObstacleData(state));

			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.CLEAR;
			goal.obstacleId = state.id;
			AddDynamicMission(goal, rewardMicrobuildId);
			return true;
		}

		/// <summary>
		/// Breaks 1 to 4 modules of a building that no open mission is about; false when there is
		/// none.
		/// </summary>
		public bool AddNewRepairMission(string rewardMicrobuildId) {
			List<BuildslotData> candidates = buildslots.Where(b => b.isBuildOn && !b.isLocked && !b.isBroken && b.modelGameData.category == ModelEnum.CATEGORY.BUILDING && !GetOpenMissions().Any(m => m.goals.Any(g => g.slotId == b.id))).ToList();
			if (candidates.Count == 0)
				return false;
			BuildslotData slot = candidates.RandomElement();
			slot.brokenModules = UnityEngine.Random.Range(1, MAX_MODULES_BROKEN + 1);

			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.REPAIR;
			goal.slotId = slot.id;
			goal.repairRequired = true;
			AddDynamicMission(goal, rewardMicrobuildId);
			return true;
		}

		/// <summary>
		/// The reward is the blueprint of rewardMicrobuildId, or else auto-awarded bricks.
		/// </summary>
		private void AddDynamicMission(GoalData goal, string rewardMicrobuildId) {
			MissionData mission = new MissionData();
			mission.id = NewId("dynamic_", GetAllMissions().Select(m => m.id));
			mission.isActive = true;
			mission.isDynamic = true;
			mission.goals = new GoalData[] { goal };
			RewardData reward = new RewardData() { missionId = mission.id };
			if (!string.IsNullOrEmpty(rewardMicrobuildId)) {
				reward.modelId = new string[] { rewardMicrobuildId };
			} else {
				reward.brickAmount = DYNAMIC_REWARD_BRICKS;
				reward.autoAward = true;
			}
			mission.rewards = new RewardData[] { reward };
			dynamicMissions.Add(mission);
		}

		private static string NewId(string prefix, IEnumerable<string> taken) {
			int n = 0;
			while (taken.Contains(prefix + n))
				n++;
			return prefix + n;
		}
		#endregion

		#region Queries
		public List<MissionData> GetAllMissions() {
			return missions.Concat(dynamicMissions).ToList();
		}

		public List<MissionData> GetOpenMissions() {
			return GetAllMissions().Where(m => m.isActive && !m.isCompleted).ToList();
		}

		public List<MissionData> GetDynamicMissions() {
			return dynamicMissions.ToList();
		}

		public List<BuildslotData> GetAllBuildSlotData() {
			return buildslots;
		}

		public BuildslotData GetBuildSlotData(string slotId) {
			return buildslots.Find(b => b.id == slotId);
		}

		public List<ObstacleData> GetAllObstacleData() {
			return obstacles;
		}

		public ObstacleData GetObstacleData(string obstacleId) {
			return obstacles.Find(o => o.id == obstacleId);
		}

		public List<DecorationData> GetAllDecorationData() {
			return decorations;
		}

		public List<ExitData> GetAllExitData() {
			return exits;
		}

		public List<MicrobuildData> GetAllMicrobuildData() {
			return microbuilds;
		}

		public List<MicrobuildData> GetMicrobuildsForBuildSlot(string slotId) {
			return microbuilds.Where(m => m.connectedBuildSlotIds.Contains(slotId)).ToList();
		}

		public ActivityData GetActivityData(string activityId) {
			return activities.ContainsKey(activityId) ? activities[activityId] : null;
		}

		/// <summary>
		/// The models the island scene shows: those on its slots and its micro builds. The
		/// obstacle kinds are not bundles and are left out.
		/// </summary>
		public List<string> GetModelsRequired() {
			return buildslots.Where(b => b.isBuildOn).Select(b => b.modelGameData.id).Union(microbuilds.Select(m => m.modelGameData.id)).ToList();
		}
		#endregion
	}
}
