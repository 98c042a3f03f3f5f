/*
 * Draws the clickable screen bubbles over island build slots, obstacles and exits, and runs the
 * blueprint and island reward popups. Other code pushes state in through the public update and set
 * methods: slots, obstacles, exits, missions, model data and the current microbuild. Each frame,
 * Update reads that state to create, swap, position and hide bubbles. All bubbles sit in one
 * dictionary, keyed by a string whose prefix or bare id tells what the bubble belongs to. Bubbles
 * are copies of hidden template widgets that Awake finds by name. A tap raises one of the
 * IslandGuiEvent events with a slot, obstacle, island or mission id, and usually removes that
 * bubble so the next Update can rebuild it if the state still calls for it.
 */
using System.Collections.Generic;
using System.Linq;
using model.vo.island;
using model.vo.legomodel;
using UnityEngine;
using view.components.island;
using view.components.sound;

namespace view.components.gui
{
    /// <summary>
    /// Expects its own GameObject to carry a UIWidget and its children to hold every named bubble
    /// template that Awake looks up.
    /// </summary>
    public class IslandPanel : MonoBehaviour
    {
        /// <summary>
        /// Slot views searched by id in GetBuildSlot and walked in order by the slot pass of
        /// Update.
        /// </summary>
        private view.components.island.BuildSlot[] buildslots = new view.components.island.BuildSlot[0];
        /// <summary>
        /// Slot data keyed by id, rebuilt on each UpdateBuildSlots.
        /// </summary>
        private Dictionary<string, BuildslotData> buildslotsData = new Dictionary<string, BuildslotData>();
        /// <summary>
        /// Walked round-robin by index in the obstacle pass of Update.
        /// </summary>
        private view.components.island.Obstacle[] obstacles = new view.components.island.Obstacle[0];
        private ObstacleData[] obstacleData = new ObstacleData[0];
        /// <summary>
        /// Set only by UpdateExits; Update iterates it every frame once the app has started.
        /// </summary>
        private List<view.components.island.IslandExit> exits;
        private List<ExitData> exitData;

        /// <summary>
        /// Slot id to the active, uncompleted missions whose first slot-bound goal names that slot;
        /// index 0 is the one the slot pass acts on.
        /// </summary>
        private Dictionary<string, List<MissionData>> slotMissions = new Dictionary<string, List<MissionData>>();
        private Dictionary<string, MissionData> obstacleMissions = new Dictionary<string, MissionData>();
        /// <summary>
        /// All live bubbles. Keys are "c_" plus obstacle id for clear bubbles, "ac_" plus slot or
        /// obstacle id for accept-clear bubbles, the bare slot id for slot bubbles, and the exit
        /// data id for exits.
        /// </summary>
        private Dictionary<string, Bubble> bubbles = new Dictionary<string, Bubble>();
        /// <summary>
        /// Short-lived bubbles for obstacles the player cannot clear yet, keyed by obstacle id;
        /// kept apart from bubbles so Clear leaves them to their own timer.
        /// </summary>
        private Dictionary<string, Bubble> clearInactiveBubbles = new Dictionary<string, Bubble>();

        private Dictionary<string, ModelGameData> modelgamedata;
        /// <summary>
        /// Read by CreateBuildHereBubble to pick the category icon for a required model id.
        /// </summary>
        private Dictionary<string, LegoModelVO> legomodelVO;
        /// <summary>
        /// Only the active missions from the last UpdateMissions; Update reads it every frame and
        /// checks completed ones for rewards.
        /// </summary>
        private List<MissionData> missions;

        /// <summary>
        /// Every event passes a single id. Which kind of id it is (slot, obstacle, island or
        /// mission) depends on the event.
        /// </summary>
        public delegate void IslandGuiEvent(string id);

        /// <summary>
        /// Raised with the blueprint's first model id when Update opens the reward window.
        /// </summary>
        public event IslandGuiEvent OnShowReward;

        /// <summary>
        /// Raised with the reward's mission id when OnBlueprintAnimComplete closes the reward
        /// window.
        /// </summary>
        public event IslandGuiEvent OnCollectReward;

        /// <summary>
        /// Raised with a slot id from repair, happy and attention bubbles.
        /// </summary>
        public event IslandGuiEvent OnAttention;

        /// <summary>
        /// Raised with an island id, not an exit id, because exit buttons carry the island id.
        /// </summary>
        public event IslandGuiEvent OnExit;

        /// <summary>
        /// Raised with the slot id of a build-here bubble.
        /// </summary>
        public event IslandGuiEvent OnBuildIcon;

        /// <summary>
        /// Raised with a bare obstacle id from mission and clearable small clear bubbles.
        /// </summary>
        public event IslandGuiEvent OnClearIcon;

        /// <summary>
        /// Raised with the slot id of a collect bubble.
        /// </summary>
        public event IslandGuiEvent OnCollectYield;

        /// <summary>
        /// Raised with the obstacle id of an accept-clear bubble.
        /// </summary>
        public event IslandGuiEvent OnAcceptClearDone;

        [SerializeField]
        private Transform islandRewardPanel;
        [SerializeField]
        private IslandRewardDisplay islandRewardPanel3D;
        [SerializeField]
        private UIWidget mainWidget;

        [SerializeField]
        private UIWidget rewardWindow;

        [SerializeField]
        private UIWidget rewardBlueprint;

        /// <summary>
        /// Made in Awake rather than assigned in the editor; its texture is replaced per blueprint
        /// reward.
        /// </summary>
        private UITexture rewardImage;

        [SerializeField]
        private UIWidget rewardWindowBg;
        [SerializeField]
        private BuildButton acceptRewardButton;
        [SerializeField]
        private BuildButton acceptRewardIslandButton;
        /// <summary>
        /// Mission whose reward is in the open window; passed to OnCollectReward when the window
        /// closes.
        /// </summary>
        private string currentRewardMissionId;
        private string currentRewardId;
        private RewardData currentRewardData;
        private MicrobuildData currentMicroBuildData;
        /// <summary>
        /// Local target the shrinking blueprint flies to for microbuild rewards is
        /// microbuildAnimOutPos; both are set by SetBluePrintAnimOutPos.
        /// </summary>
        private Vector3 blueprintAnimOutPos;
        private Vector3 microbuildAnimOutPos;

        private GameObject clearBubble;
        private GameObject clearBubbleBunny;
        private GameObject clearBubbleDigger;
        private GameObject clearBubbleMech;
        private GameObject clearBubbleSmall;
        private GameObject buildBubble;
        private GameObject attentionBubble;
        private GameObject rewardBubble;
        private GameObject happyBubble;
        private GameObject buildHereBubble;
        private GameObject exitBubble;
        private GameObject repairBubble;
        /// <summary>
        /// Templates for inactive clear bubbles, keyed by required model id or "locked".
        /// </summary>
        private Dictionary<string, GameObject> clearBubbleModels = new Dictionary<string, GameObject>();
        /// <summary>
        /// Templates for mission clear bubbles, keyed by required model id.
        /// </summary>
        private Dictionary<string, GameObject> clearMissionModels = new Dictionary<string, GameObject>();
        private Dictionary<GameObject, Vector2> bubbleSizes = new Dictionary<GameObject, Vector2>();

        private MissionData[] slotMissionList = new MissionData[256];

        private Vector3 lastBubblePosUpdateCameraPos = Vector3.zero;

        private int curSlotId = 0;
        private int curObsId = 0;
        private int numSlotUpdatesPrFrame = 30000;
        /// <summary>
        /// Cap on obstacles visited per frame. At this size it exceeds any usual obstacle count, so
        /// every obstacle is visited each frame.
        /// </summary>
        private int numObsUpdatesPrFrame = 30000;
        private int numSortBubbles = 0;

        private GameObject[] bubblesToSort = new GameObject[200];

 
        /// <summary>
        /// Runs before Update. It hides both island reward panels, builds the blueprint image,
        /// wires the two accept buttons, and looks up every bubble template by child widget name.
        /// First throws if a named child is missing, so the hierarchy must contain each one.
        /// </summary>
        public void Awake()
        {
            islandRewardPanel.gameObject.SetActive(false);
            islandRewardPanel3D.gameObject.SetActive(false);

            mainWidget = GetComponent<UIWidget>();
            // Bubble.mainWidget is static, so all bubbles share this panel's widget.
            Bubble.mainWidget = mainWidget;
            UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
            BuildButton[] buttons = GetComponentsInChildren<BuildButton>();

            // The blueprint image is a child of rewardBlueprint with a fixed 313 by 181 size,
            // sitting 5 right and 30 up. It gets its own material so Update can swap its texture
            // for each reward.
            rewardImage = NGUITools.AddWidget<UITexture>(rewardBlueprint.gameObject);
            rewardImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            rewardImage.width = 313;
            rewardImage.height = 181;
            rewardImage.transform.localPosition = new Vector3(5f, 30f, 0f);
            rewardImage.MakePixelPerfect();

            acceptRewardButton.OnRelease += HandleOnAcceptRewardPress;
            acceptRewardIslandButton.OnRelease += HandleOnAcceptRewardIslandPress;

            // The image is made in code, so it is added to the window's DepthSort here; Update
            // later calls UpdateDepth(1100) on the same component.
            DepthSort rewardWindowDepthCtrl = rewardWindow.GetComponent<DepthSort>();
            rewardWindowDepthCtrl.AddChild(rewardImage);

            // The window starts hidden; Update opens it when a blueprint reward is ready.
            rewardWindow.gameObject.SetActive(false);

            rewardBubble = widgets.Where(g => g.name == "RewardBubble").First().gameObject;

            buildHereBubble = widgets.Where(g => g.name == "BuildHereBubble").First().gameObject;

            clearBubble = widgets.Where(g => g.name == "ClearBubble").First().gameObject;
            repairBubble = widgets.Where(g => g.name == "RepairBubble").First().gameObject;


            // The "locked" template is chosen by ShowObstacleInactive for locked obstacles. Any
            // other required model id must be one of the keys added here, or
            // CreateClearBubbleInactive throws.
            clearBubbleModels.Add("locked", widgets.Where(g=>g.name == "ClearBubbleLocked").First().gameObject);
            
            clearBubbleBunny    = widgets.Where(g => g.name == "ClearBubbleBunny").First().gameObject;
            clearBubbleModels.Add("31021_Bunny", clearBubbleBunny);

            clearBubbleDigger   = widgets.Where(g => g.name == "ClearBubbleDigger").First().gameObject;
            clearBubbleModels.Add("31014_PowerDigger", clearBubbleDigger);

            clearBubbleMech     = widgets.Where(g => g.name == "ClearBubbleMech").First().gameObject;
            clearBubbleModels.Add("31008_Mech", clearBubbleMech);

            clearBubbleSmall    = widgets.Where(g => g.name == "ClearBubbleSmall").First().gameObject;

            buildBubble         = widgets.Where(g => g.name == "BuildBubble").First().gameObject;

            attentionBubble     = widgets.Where(g => g.name == "AttentionBubble").First().gameObject;
            happyBubble         = widgets.Where(g => g.name == "HappyBubble").First().gameObject;

            exitBubble          = widgets.Where(g => g.name == "ExitBubble").First().gameObject;

            // Same three model ids for the mission clear bubbles. There is no "locked" entry
            // because Update only makes these bubbles for unlocked obstacles.
            clearMissionModels.Add("31021_Bunny", widgets.Where(g => g.name == "ClearBubbleMissionBunny").First().gameObject);
            clearMissionModels.Add("31014_PowerDigger", widgets.Where(g => g.name == "ClearBubbleMissionDigger").First().gameObject);
            clearMissionModels.Add("31008_Mech", widgets.Where(g => g.name == "ClearBubbleMissionMech").First().gameObject);

            // The templates are only copied, never shown themselves.
            foreach (GameObject template in clearBubbleModels.Values.Concat(clearMissionModels.Values).Concat(new[] { rewardBubble, buildHereBubble, clearBubble, repairBubble, clearBubbleSmall, buildBubble, attentionBubble, happyBubble, exitBubble }))
            {
                template.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys every tracked bubble and starts an empty map. Inactive clear bubbles are left
        /// to their own timers.
        /// </summary>
        public void Clear()
        {
            foreach(KeyValuePair<string,Bubble> b in bubbles)
            {
                // Unity's overloaded null test is true for objects that were already destroyed, so
                // those are skipped.
                if(b.Value.gameObject != null)
                    Destroy(b.Value.gameObject);
            }

            bubbles = new Dictionary<string, Bubble>();
        }

        /// <summary>
        /// Takes the full key, prefix included. An unknown key does nothing, since Remove just
        /// returns false.
        /// </summary>
        private void ClearBubble(string id)
        {
            if (bubbles.ContainsKey(id) && bubbles[id].gameObject != null)
            {
                Destroy(bubbles[id].gameObject);
            }
            bubbles.Remove(id);
        }
    
        /// <summary>
        /// Replaces the slot views and rebuilds the data map. ToDictionary throws on a duplicate
        /// id, so slot data ids must be unique.
        /// </summary>
        public void UpdateBuildSlots(view.components.island.BuildSlot[] buildslots, BuildslotData[] buildslotsData)
        {
            this.buildslots = buildslots;
            
            this.buildslotsData = buildslotsData.ToDictionary(b => b.id, b => b);
        }

        /// <summary>
        /// Sets a flag on each bubble and moves nothing itself.
        /// </summary>
        public void ForceBubbleUpdate()
        {

            foreach (KeyValuePair<string, Bubble> k in bubbles)
            {
                k.Value.forceUpdatePosition = true;
            }
        }

        /// <summary>
        /// Linear search by id; null when no slot matches.
        /// </summary>
        public view.components.island.BuildSlot GetBuildSlot(string id)
        {
            for (int i = 0; i < buildslots.Length; i++)
            {
                if(buildslots[i].id == id)
                    return buildslots[i];
            }
            return null;
        }
        
        /// <summary>
        /// Null when the id is unknown; the slot pass of Update skips such slots.
        /// </summary>
        public BuildslotData GetBuildSlotData(string id)
        {
            if(buildslotsData.ContainsKey(id))
                return buildslotsData[id];

            return null;
        }

        /// <summary>
        /// Copies the list into the array that the round-robin obstacle pass walks by index.
        /// </summary>
        public void UpdateObstacles(List<view.components.island.Obstacle> obstacles, List<ObstacleData> obstacleData)
        {
            this.obstacles = obstacles.ToArray();

            UpdateObstacleData(obstacleData);
        }

        /// <summary>
        /// Can be called alone to refresh obstacle flags without swapping the obstacle views.
        /// </summary>
        public void UpdateObstacleData(List<ObstacleData> obstacleData)
        {
            this.obstacleData = obstacleData.ToArray();
        }

        /// <summary>
        /// Skips null entries; null when nothing matches.
        /// </summary>
        private view.components.island.Obstacle GetObstacle(string id)
        {
            for (int i = 0; i < obstacles.Length; i++)
            {
                if(obstacles[i] != null && obstacles[i].id == id)
                    return obstacles[i];
            }
            return null;
        }
        
        /// <summary>
        /// Logs a warning and returns null for an unknown id; the obstacle pass then skips that
        /// obstacle.
        /// </summary>
        private ObstacleData GetObstacleData(string id)
        {
            for (int i = 0; i < obstacleData.Length; i++)
            {
                if(obstacleData[i].id == id)
                    return obstacleData[i];
            }

            Debug.LogWarning("No obstacle with id: " + id);

            return null;
        }

        /// <summary>
        /// Keeps the given list references as they are.
        /// </summary>
        public void UpdateExits(List<view.components.island.IslandExit> exits, List<ExitData> exitData)
        {
            this.exits = exits;
            this.exitData = exitData;
        }
    
        /// <summary>
        /// Logs the known ids when nothing matches, and First then throws on the empty match.
        /// </summary>
        private view.components.island.IslandExit GetExit(string id)
        {
            var match = exits.Where(b => b.id == id);
            if (match.Count() == 0)
            {
                Debug.LogWarning("No exit with id: '" + id + " in " + string.Join(",", exits.Select(b => b.id).ToArray()));
            }
            return match.First();
        }
        
        /// <summary>
        /// First match, or null; Update skips exits with no data.
        /// </summary>
        private ExitData GetExitData(string id)
        {
            var match = exitData.Where(b => b.id == id).ToList();
            if (match == null || match.Count == 0)
            {
                return null;
            }
            
            return match.First();
        }

        /// <summary>
        /// The slot pass compares this with MICROBUILDS goals to choose between happy and attention
        /// bubbles. Null means none is held.
        /// </summary>
        public void UpdateCurrentMicroBuildData(MicrobuildData microBuildData)
        {
            currentMicroBuildData = microBuildData;
        }

        /// <summary>
        /// this.missions keeps only active missions and drives Update. slotMissions is built from
        /// the full list, skipping inactive and completed ones.
        /// </summary>
        public void UpdateMissions(List<MissionData> missions)
        {
            this.missions = missions.Where(m => m.isActive).ToList();
            // Rebuilt from scratch on every call, so a slot whose missions all finished drops out,
            // and the slot pass may then show its reward bubble.
            slotMissions = new Dictionary<string, List<MissionData>>();

            // for each mission in progress
            var missionCount = missions.Count;
            for (int i = 0; i < missionCount; i++)
            {
                MissionData m = missions[i];
                if(m.isCompleted || !m.isActive)
                    continue;

                // for each of it's goals
                bool missionIsForSlot = false;
                string slotId = string.Empty;
            
                // The first goal with a non-empty slotId decides the slot; later goals are
                // ignored.
                foreach(GoalData goal in m.goals)
                {
                    if(goal.slotId != string.Empty)
                    {
                        missionIsForSlot = true;
                        slotId = goal.slotId;
                        break;
                    }
                }

                if(missionIsForSlot)
                {
                    if(!slotMissions.ContainsKey(slotId))
                    {
                        slotMissions.Add(slotId, new List<MissionData>());
                    }
                    // Dynamic missions go to the back and static ones to the front, so index 0 is
                    // the last static mission in list order. For example, A (static), B (dynamic),
                    // C (static) on one slot give [C, A, B].
                    if(m.isDynamic)
                    {
                        slotMissions[slotId].Add(m);                    
                    }
                    else
                    {
                        slotMissions[slotId].Insert(0, m);                    
                    }
                }
            }
        }

        /// <summary>
        /// Shows a short-lived bubble over an obstacle the player cannot clear yet: the locked
        /// template, or the one for the required model. It returns early when the obstacle is
        /// unknown or already has a model. Any "c_" bubble for the obstacle is removed. While this
        /// bubble lives, the obstacle pass makes no small clear bubble, so the small one comes back
        /// after the timer ends.
        /// </summary>
        public void ShowObstacleInactive(string obstacleId, ObstacleData data)
        {
            view.components.island.Obstacle obs = GetObstacle(obstacleId);
            if(obs == null || obs.HasModel())
                return;

            ClearBubble("c_"+obstacleId);

            // A second tap before the timer ends replaces the old bubble, because Add would throw
            // on the repeated key.
            if(clearInactiveBubbles.ContainsKey(obstacleId))
            {
                OnClearInactiveBubbleComplete(obstacleId);
            }

            GameObject cb = CreateClearBubbleInactive(data.isLocked ? "locked" : data.modelRequired);
            cb.name+=obstacleId;

            // GetScreenPoint's Vector2 becomes a Vector3 with z of 0; Update keeps moving the
            // bubble while it lives.
            cb.transform.localPosition = GetScreenPoint(obs.transform.position);

            Bubble b_inactive = cb.AddComponent<Bubble>();
            clearInactiveBubbles.Add(obstacleId, b_inactive);
            
            iTween.PunchScale(cb, iTween.Hash("amount", new Vector3(2,2,0), "time", 0.5f));
            // A zero-distance MoveBy serves as a two-second timer. When it ends, iTween calls
            // OnClearInactiveBubbleComplete on this GameObject by name, passing the obstacle id.
            iTween.MoveBy(cb, iTween.Hash("amount", new Vector3(0, 0, 0), "time", 2f, "oncompletetarget", gameObject, "oncomplete", "OnClearInactiveBubbleComplete", "oncompleteparams", obstacleId));
        }

        /// <summary>
        /// Public because iTween reaches it by name. It indexes the map directly, so the id must
        /// still be present; ShowObstacleInactive checks ContainsKey before calling it.
        /// </summary>
        public void OnClearInactiveBubbleComplete(string id)
        {
            if(clearInactiveBubbles[id].gameObject != null)
                Destroy(clearInactiveBubbles[id].gameObject);
            clearInactiveBubbles.Remove(id);
        }

        /// <summary>
        /// Rebuilds the bubble set each frame in four passes: mission goals, obstacles, build
        /// slots, then exits. Each pass creates a bubble only when its key is absent and then
        /// positions it, so bubbles persist across frames. missions and exits are dereferenced
        /// without checks, so UpdateMissions and UpdateExits must have run once
        /// ApplicationFacade.isStarted is true.
        /// </summary>
        void Update()
        {
            if (ApplicationFacade.isStarted)
            {
                if (!this.gameObject.activeSelf)//if not visible, dont update
                {
                    return;
                }

                // Inactive clear bubbles follow their obstacle on screen; if the obstacle is gone,
                // the bubble stays put until its timer ends.
                foreach(KeyValuePair<string, Bubble> b in clearInactiveBubbles)
                {
                    view.components.island.Obstacle obs = GetObstacle(b.Key);
                    if(obs == null)
                    {
                        continue;
                    }

                    b.Value.transform.localPosition = GetScreenPoint(obs.transform.position);
                    PositionBubble(b.Value, GetObstacle(b.Key).transform.position);
                }

                // True when a completed active mission still holds an unawarded decoration reward.
                // While it is true, no blueprint or island popup opens and no exit bubble is made.
                bool hasUncollectedRewards = missions.Count(m => m.isCompleted && m.rewards.Count(r => r.type == RewardEnum.REWARDTYPE.DECORATION && !r.hasBeenAwarded) > 0) > 0;
                var n = 0;
                var missionCount = missions.Count;

                if (Config.ALLOW_DEBUGGING && Input.GetKeyDown(KeyCode.I))
                {
                    islandRewardPanel.gameObject.SetActive(true);
                    islandRewardPanel3D.DisplayIslandReward(null, "DesertIsland");
                }
                for (int i = 0; i < missionCount; i++)
                {
                    MissionData m = missions[i];
                    if (m.isCompleted)
                    {
                        // check for rewards to pickup
                        var rewardCount = m.rewards.Length;
                        for (int k = 0; k < rewardCount; k++)
                        {
                            RewardData rew = m.rewards[k];
                            n++;
                            // A popup opens only while neither the reward window nor the 3D island
                            // panel is showing, so rewards appear one at a time across frames.
                            if (!rew.hasBeenAwarded && !hasUncollectedRewards && !rewardWindow.gameObject.activeSelf && !islandRewardPanel3D.gameObject.activeSelf)
                            {
                                // Get ready to show this blueprint and microbrick modal. 
                                if (rew.type == RewardEnum.REWARDTYPE.BLUEPRINT)
                                {
                                    currentRewardMissionId = m.id;
                                    currentRewardData = rew;
                                    rewardWindow.GetComponent<DepthSort>().UpdateDepth(1100);
                                    rewardWindow.gameObject.SetActive(true);
                                    SoundManager.instance.PlaySound(SoundNames.FX_REWARD_WINDOW);
                                    rewardImage.gameObject.SetActive(true);
                                    rewardImage.material.mainTexture = Resources.Load<Texture>("Images/ModelIconsLarge/" + rew.modelId[0]) as Texture2D;

                                    if(OnShowReward != null)
                                        OnShowReward(rew.modelId[0]);

                                    // break only leaves this mission's reward loop; later missions
                                    // see the window active and wait.
                                    break;

                                }
                                else if(!rewardWindow.gameObject.activeSelf && !rew.hasBeenAwarded)
                                {
                                    if(rew.type == RewardEnum.REWARDTYPE.ISLAND)
                                    {
                                        // Marked awarded at once so the panel shows only once. The
                                        // 3D panel's active state holds back further popups until
                                        // HandleOnAcceptRewardIslandPress hides it.
                                        rew.hasBeenAwarded = true;
                                        islandRewardPanel.gameObject.SetActive(true);
                                        islandRewardPanel3D.DisplayIslandReward(rew, rew.islandId[0]);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // Dynamic missions get no goal bubbles in this pass.
                        if(!m.isDynamic)
                        {
                        // check for missions to start
                        var goalCount = m.goals.Length;
                        for (int k = 0; k < goalCount; k++)
                        {
                            GoalData goal = m.goals[k];
                            n++;

                            if (goal.type == GoalEnum.GOALTYPE.CLEAR)
                            {
                                view.components.island.Obstacle obs = GetObstacle(goal.obstacleId);
                                ObstacleData obsdata = GetObstacleData(goal.obstacleId);
                                if(obs != null && !obsdata.isLocked && obsdata.playerCanClear && !obs.HasModel()) // Obstacle on screen, can the player clear it yet?
                                {
                                    // create bubble if it doesn't exist
                                    if (!bubbles.ContainsKey("c_" + goal.obstacleId))
                                    {
                                        // The art comes from clearMissionModels by the obstacle's
                                        // required model. The key "c_" plus obstacle id is shared
                                        // with the small clear bubble, and this pass runs first,
                                        // so a mission bubble made here is the one that stays.
                                        GameObject cb = CreateClearBubble(obsdata.modelRequired);
                                        cb.name+="_c_" + goal.obstacleId;

                                        Bubble b = cb.AddComponent<Bubble>();
                                        b.targetGameObject = obs.gameObject;
                                        b.bubbleOffset = Vector3.zero;
                                        bubbles.Add("c_" + goal.obstacleId, b);
                                        BuildButton bbu = cb.GetComponent<BuildButton>();

                                        bbu.id = goal.obstacleId;
                                        bbu.OnRelease += HandleOnClearBubble;
                                    }
                                    // position it
                                    bubbles["c_" + goal.obstacleId].PositionBubble();
                                }
                            }
                            if (goal.type == GoalEnum.GOALTYPE.BUILD)
                            {
                                // Shows a build-here bubble under the bare slot id while the slot
                                // is unlocked and empty; its category icon comes from the model
                                // the goal requires.
                                BuildslotData buildslotData = GetBuildSlotData(goal.slotId);

                                if (m.isActive && !buildslotData.isLocked && !buildslotData.isBuildOn)
                                {
                                    if (!bubbles.ContainsKey(goal.slotId))
                                    {
                                        GameObject cb = CreateBuildHereBubble(goal.modelRequired);
                                        cb.name+=goal.slotId;

                                        Bubble b = cb.AddComponent<Bubble>();
                                        bubbles.Add(goal.slotId, b);
                                        BuildButton bbu = cb.GetComponent<BuildButton>();

                                        bbu.id = goal.slotId;
                                        bbu.OnRelease += HandleOnBuildBubble;
                                    }
                                    // Placed at the slot's info point instead of following a
                                    // target object as the obstacle bubbles do.
                                    bubbles[goal.slotId].PositionBubble(GetBuildSlot(goal.slotId).GetInfoBubblePosition());
                                }
                            }
                        }
                        }
                    }
                }

                n = 0;

                // update obstacles first
                var obstacleCount = obstacles.Length;
                // Walks the obstacles round-robin from curObsId. With 5 obstacles and curObsId 7,
                // it visits indexes 2, 3, 4, 0, 1 and leaves curObsId at 12. With no obstacles,
                // Min gives 0 and the modulo never runs.
                for (int k = 0; k < Mathf.Min(obstacleCount, numObsUpdatesPrFrame); k++)
                {
                    view.components.island.Obstacle obs = obstacles[curObsId % obstacleCount];

                    ObstacleData data = GetObstacleData(obs.id);
                    n++;

                    if(data == null)
                    {
                        Debug.LogWarning("obsdata not found!");
                        curObsId++;
                        continue;
                    }

                    // An obstacle waiting to be accepted gets a reward-style bubble raised by its
                    // model height. The key is "ac_" plus the clearing creature's parent slot id,
                    // or the obstacle id if there is no parent slot. The slot pass hides that
                    // slot's mission bubble while this key exists.
                    if(data.isReadyToBeCleared && !data.isCleared)
                    {
                        Creature creature = obs.model.GetComponent<Creature>();
                        string parentBuildSlotId = creature.parentBuildSlot != null ? creature.parentBuildSlot.id : obs.id;
                        // We are ready to clear the obstacle, do so!
                        if (!bubbles.ContainsKey("ac_" + parentBuildSlotId))
                        {
                            GameObject cb = CreateRewardBubble();
                            cb.name+="_" + obs.id;
                            BuildButton bbu = cb.GetComponent<BuildButton>();
                            bbu.id = obs.id;
                            bbu.OnRelease += HandleAcceptClearDoneBubble;
                            Bubble b = cb.AddComponent<Bubble>();
                            b.targetGameObject = obs.gameObject;
                            b.bubbleOffset = new Vector3(0f, obs.GetModelHeight(), 0f);
                            bubbles.Add("ac_" + parentBuildSlotId, b);
                        }
                        // position it
                        bubbles["ac_" + parentBuildSlotId].PositionBubble();
                    }

                    // What if the mission is not active and obscle is not cleared? show "clear here" bubble?
                    else if (obs && !data.isCleared && !obs.HasModel() && !clearInactiveBubbles.ContainsKey(obs.id))
                    {
                        // Otherwise an uncleared obstacle with no model gets a small clear bubble
                        // two units up; its tap handler checks lock state before acting.
                        if (!bubbles.ContainsKey("c_" + obs.id))
                        {
                            GameObject cb = CreateClearBubbleSmall();
                            cb.name+="_c_" + obs.id;

                            Bubble b = cb.AddComponent<Bubble>();
                            b.targetGameObject = obs.gameObject;
                            b.bubbleOffset = new Vector3(0,2,0);
                            bubbles.Add("c_" + obs.id, b);
                            BuildButton bbu = cb.GetComponent<BuildButton>();

                            bbu.id = obs.id;
                            bbu.OnRelease += HandleOnSmallClearBubble;
                        }          
                        bubbles["c_" + obs.id].PositionBubble();
                    }                         

                    curObsId++;
                }

                // decide which slots need bubbles

                var slotCount = buildslots.Length;
                // A broken slot gets a repair bubble. An occupied slot with a pending MICROBUILDS
                // mission gets a happy or attention bubble. Otherwise an occupied slot with a
                // reward gets a collect bubble. Slots with no data, or with a destroyed or
                // inactive object, are skipped.
                for (int k = 0; k < slotCount; k++)
                {
                    view.components.island.BuildSlot curSlot = buildslots[k];
                    BuildslotData curSlotData = GetBuildSlotData(curSlot.id);

                    if(curSlotData == null)
                        continue;

                    if(curSlot.gameObject == null)
                        continue;

                    if(!curSlot.gameObject.activeSelf)
                        continue;

                    if(curSlotData.isBroken)
                    {
                        if (!bubbles.ContainsKey(curSlot.id))
                        {
                 
                            GameObject cb = CreateRepairBubble();
                            cb.name+="_" + curSlot.id;

                            Bubble b = cb.AddComponent<Bubble>();
                            bubbles.Add(curSlot.id, b);
                    
                            BuildButton bbu = cb.GetComponent<BuildButton>();
                            bbu.id = curSlotData.id;
                            bbu.OnRelease += HandleAttentionBubble;
                        }

                        bubbles[curSlot.id].PositionBubble(curSlot.GetInfoBubblePosition());
                    }

                    else if (curSlotData.isBuildOn)
                    {

                        // Check for what mission is active, and if the player needs to do something
                        if (slotMissions.ContainsKey(curSlot.id))
                        {
                            // Index 0 is the mission UpdateMissions placed first for this slot.
                            MissionData m = slotMissions[curSlot.id][0];
                            Creature creature = curSlot.model.GetComponentInChildren<Creature>();
                            bool currentlyBuilding = (creature != null && creature.state == Creature.CreatureState.SMASHING);

                            if (m.isActive && !m.isCompleted) // check if the goal of mission is a microbuild part
                            {
                                GoalData firstGoal = m.goals[0];
                                // Only a MICROBUILDS first goal gets a bubble in this branch.
                                if(firstGoal.type == GoalEnum.GOALTYPE.MICROBUILDS)
                                {
                                    // does playermodel have it?
                                    if(currentMicroBuildData != null &&
                                       currentMicroBuildData.modelGameData.id == firstGoal.microbuildRequired &&
                                       currentMicroBuildData.connectedBuildSlotIds.Contains(curSlot.id))
                                    {
                                        // show a bubble that tells player to put microbrick on model!
                                        if (!bubbles.ContainsKey(curSlot.id) || bubbles[curSlot.id].name.Contains("AttentionBubble"))
                                        {
                                            // Happy and attention bubbles swap by name. A copy's
                                            // name starts with its template name, so a bubble is
                                            // replaced only when missing or of the opposite kind;
                                            // any other kind already under this key is kept.
                                            ClearBubble(curSlot.id);

                                            GameObject cb = CreateHappyBubble();
                                            cb.name+="_" + curSlot.id;
                                            BuildButton bbu = cb.GetComponent<BuildButton>();

                                            bbu.id = curSlotData.id;
                                            bbu.OnRelease += HandleAttentionBubble;
                                            Bubble b = cb.AddComponent<Bubble>();
                                            bubbles.Add(curSlot.id, b);
                                        }
                                    }
                                    else // if not, show a clearBubble that has suitable img
                                    {
                                        // The reverse swap: a happy bubble gives way to an
                                        // attention bubble once the held microbuild no longer
                                        // matches this slot's goal.
                                        if (!bubbles.ContainsKey(curSlot.id) || bubbles[curSlot.id].name.Contains("HappyBubble"))
                                        {
                                            ClearBubble(curSlot.id);

                                            GameObject cb = CreateAttentionBubble();
                                            cb.name+="_" + curSlot.id;
                                            BuildButton bbu = cb.GetComponent<BuildButton>();

                                            bbu.id = curSlotData.id;
                                            bbu.OnRelease += HandleAttentionBubble;
                                            Bubble b = cb.AddComponent<Bubble>();
                                            bubbles.Add(curSlot.id, b);
                                        }
                                    }
                                    bubbles[curSlot.id].PositionBubble(curSlot.GetInfoBubblePosition());
                            
                                    // Update bubble visibility depending on state of the creature building on the brickslot
                                    bool visible = !currentlyBuilding; 
                                    if(bubbles.ContainsKey("ac_" + curSlot.id)) // Always hide the bubble when there is an "accept reward" bubble overtop
                                    {
                                        visible = false; 
                                    }
							
                                    // SetActive is called only on a change, so a steady bubble is
                                    // not toggled every frame.
                                    if(visible != bubbles[curSlot.id].gameObject.activeSelf)
                                    {
                                        bubbles[curSlot.id].gameObject.SetActive(visible);
                                    }
                                }
                                // Reached for every slot listed in slotMissions, so those slots
                                // skip the reward check below.
                                continue; // now that we now this mission is active, goto next buildslot
                            }
                        }

                        // my mission is done or doesnt exist? what bubbles should it show?
                    
                        if (curSlotData.hasReward) // give em collect rewards
                        {
                            // The collect bubble uses the bare slot id, so any other bubble
                            // already under that key blocks it until removed.
                            if (!bubbles.ContainsKey(curSlot.id))
                            {
                                GameObject cb = CreateRewardBubble();
                                cb.name+="_" + curSlot.id;


                                BuildButton bbu = cb.GetComponent<BuildButton>();
                                bbu.id = curSlotData.id;
                                bbu.OnRelease += HandleOnBrickYieldClick;
                                Bubble b = cb.AddComponent<Bubble>();
                                bubbles.Add(curSlot.id, b);
                            }
                            // keep bubble bubble above building and always in front
                            bubbles[curSlot.id].PositionBubble(curSlot.GetInfoBubblePosition());

                        }
                    }
                }

                // exits
                foreach (view.components.island.IslandExit curExit in exits)
                {
                
                    // The bubble is keyed by the exit data id, but its button carries the island
                    // id, which OnExit receives.
                    ExitData curExitData = GetExitData(curExit.id);
                    if(curExitData == null)
                    {
                        continue;
                    }

                    n++;

                    // Nothing in this pass removes an exit bubble; if these conditions turn false,
                    // the bubble stays but is no longer repositioned.
                    if (!curExitData.isLocked && !hasUncollectedRewards && !rewardWindow.gameObject.activeSelf && !islandRewardPanel3D.gameObject.activeSelf)
                    {
                        if (!bubbles.ContainsKey(curExitData.id))
                        {
                            GameObject cb = CreateExitBubble();
                            cb.name+="_" + curExitData.id;

                            BuildButton bbu = cb.GetComponent<BuildButton>();
                            bbu.id = curExitData.islandId;
                            bbu.OnRelease += HandleExitBubble;

                            Bubble b = cb.AddComponent<Bubble>();
                            b.targetGameObject = curExit.gameObject;
                            b.bubbleOffset = new Vector3(0, 2, 0);
                            bubbles.Add(curExitData.id, b);
                        }
                        bubbles[curExitData.id].PositionBubble();
                    }
                }
            }
        }

        /// <summary>
        /// Used for inactive clear bubbles, whose local position Update also sets directly just
        /// before.
        /// </summary>
        private void PositionBubble(Bubble bubble, Vector3 targetPos)
        {
            bubble.PositionBubble(targetPos);
        }

        /// <summary>
        /// Raises OnCollectYield with the slot id, then removes the bubble; the slot pass rebuilds
        /// it if the slot still has a reward.
        /// </summary>
        private void HandleOnBrickYieldClick(string id)
        {
            if (OnCollectYield != null)
            {
                OnCollectYield(id);
            }
            ClearBubble(id);
        }
        /// <summary>
        /// Same pattern as HandleOnBrickYieldClick, but raises OnCollectReward.
        /// </summary>
        private void HandleOnClearMissionBrickYieldClick(string id)
        {
            if (OnCollectReward != null)
            {
                OnCollectReward(id);
            }
            ClearBubble(id);

        }

        /// <summary>
        /// The button holds the bare obstacle id; the bubble key adds the "c_" prefix.
        /// </summary>
        private void HandleOnClearBubble(string id)
        {
            if (OnClearIcon != null)
            {
                OnClearIcon(id);
            }
            ClearBubble("c_" + id);
        }

        /// <summary>
        /// The button id is the obstacle id, but the key may be a slot's. For example, obstacle o7
        /// cleared by a creature in slot s2 has key "ac_s2", and the search matches it by the
        /// button id o7.
        /// </summary>
        private void HandleAcceptClearDoneBubble(string id)
        {
            if (OnAcceptClearDone != null)
            {
                OnAcceptClearDone(id);
            }
            // The bubble is keyed by the clearing creature's slot when it has one.
            ClearBubble(bubbles.Where(b => b.Key.StartsWith("ac_") && b.Value.GetComponent<BuildButton>().id == id).Select(b => b.Key).DefaultIfEmpty("ac_" + id).First());
        }

        /// <summary>
        /// Routes by current obstacle data: a clearable obstacle behaves like a mission clear
        /// bubble, and any other shows the inactive bubble.
        /// </summary>
        private void HandleOnSmallClearBubble(string id)
        {
            ObstacleData data = GetObstacleData(id);

            if(!data.isLocked && data.playerCanClear)
            {    
                HandleOnClearBubble(id);
            }
            else
            {
                ShowObstacleInactive(id, data);
            }

        }
        
        /// <summary>
        /// Raises OnBuildIcon with the slot id, then removes the build-here bubble.
        /// </summary>
        private void HandleOnBuildBubble(string id)
        {
            if (OnBuildIcon != null)
            {
                OnBuildIcon(id);
            }
            ClearBubble(id);
        }

        /// <summary>
        /// Leaves the exit bubble in place after raising OnExit.
        /// </summary>
        private void HandleExitBubble(string id)
        {
            if (OnExit != null)
            {
                OnExit(id);
            }
        }

        /// <summary>
        /// Shared by repair, happy and attention bubbles; the slot pass recreates the bubble if it
        /// is still needed.
        /// </summary>
        private void HandleAttentionBubble(string id)
        {
            if (OnAttention != null)
            {
                OnAttention(id);
            }
            ClearBubble(id);
        }

        /// <summary>
        /// An id with no entry in clearMissionModels throws. The copy is named after the plain
        /// clear template.
        /// </summary>
        private GameObject CreateClearBubble(string id)
        {
            GameObject cb = MakeCopy(clearMissionModels[id]);
            cb.name = clearBubble.name;
            return cb;
        }
        
        /// <summary>
        /// Every inactive copy gets this fixed name, and ShowObstacleInactive appends the obstacle
        /// id.
        /// </summary>
        private GameObject CreateClearBubbleInactive(string id)
        {
            GameObject cb = MakeCopy(clearBubbleModels[id]);
            cb.name = "ClearBubbleInactive";
            return cb;
        }
        
        private GameObject CreateClearBubbleSmall()
        {
            GameObject cb = MakeCopy(clearBubbleSmall);
            cb.name = clearBubbleSmall.name;
            return cb;
        }
        
        /// <summary>
        /// Needs SetModelVOs to have run. An unknown model id, or a category other than building,
        /// vehicle or creature, blanks the icon.
        /// </summary>
        private GameObject CreateBuildHereBubble(string id)
        {
            GameObject cb = MakeCopy(buildHereBubble);

            UISprite buildCategorySprite = cb.GetComponentsInChildren<UISprite>().Where(s => s.name == "BuildCategory").First();

            if(legomodelVO.ContainsKey(id))
            {
                switch (legomodelVO[id].modelGameData.category)
                {
                    case ModelEnum.CATEGORY.BUILDING:
                        buildCategorySprite.spriteName = "GUI_icon_need_building";
                        break;
                    case ModelEnum.CATEGORY.VEHICLE:
                        buildCategorySprite.spriteName = "GUI_icon_need_vehicle";
                        break;
                    case ModelEnum.CATEGORY.CREATURE:
                        buildCategorySprite.spriteName = "GUI_icon_need_creature";
                        break;
                    default:
                        buildCategorySprite.spriteName = string.Empty;
                        break;
                }
            }
            else
            {
                buildCategorySprite.spriteName = string.Empty;
            }

            cb.name = buildHereBubble.name;
            return cb;
        }

        private GameObject CreateBuildBubble()
        {
            GameObject cb = MakeCopy(buildBubble);
            cb.name = buildBubble.name;
            return cb;
        }
        
        private GameObject CreateRepairBubble()
        {
            GameObject cb = MakeCopy(repairBubble);
            cb.name = repairBubble.name;
            return cb;
        }

        private GameObject CreateRewardBubble()
        {
            GameObject cb = MakeCopy(rewardBubble);
            cb.name = rewardBubble.name;
            return cb;
        }
        
        private GameObject CreateExitBubble()
        {
            GameObject cb = MakeCopy(exitBubble);
            cb.name = exitBubble.name;
            return cb;
        }
        
        private GameObject CreateAttentionBubble()
        {
            GameObject cb = MakeCopy(attentionBubble);
            cb.name = attentionBubble.name;
            return cb;
        }        
        private GameObject CreateHappyBubble()
        {
            GameObject cb = MakeCopy(happyBubble);
            cb.name = happyBubble.name;
            return cb;
        }
    
        private GameObject BuildHereBubble()
        {
            GameObject cb = MakeCopy(buildHereBubble);
            cb.name = buildHereBubble.name;
            return cb;
        }

        /// <summary>
        /// Clones a template under this panel with NGUITools.AddChild. The template is switched on
        /// for the clone so the copy starts active, then switched off again so only copies are ever
        /// seen.
        /// </summary>
        private GameObject MakeCopy(GameObject original)
        {
            original.SetActive(true);
            var go = NGUITools.AddChild(gameObject, original);
            go.SetActive(true);
            original.SetActive(false);
            return go;
        }

        /// <summary>
        /// Maps a world point to coordinates centred on mainWidget. With a 1024 by 768 widget and
        /// viewport point (0.75, 0.5), the result is (768 - 512, 384 - 384) = (256, 0).
        /// </summary>
        private Vector2 GetScreenPoint(Vector3 worldPos)
        {
            // With no main camera, the bubble goes to the panel centre.
            if(Camera.main == null)
                return Vector2.zero;

            Vector2 point = Camera.main.WorldToViewportPoint(worldPos);

            return new Vector2(mainWidget.width * point.x - (mainWidget.width / 2),
                        mainWidget.height * point.y - (mainWidget.height / 2));
        }

        /// <summary>
        /// Local positions the blueprint flies to when a reward is accepted.
        /// </summary>
        public void SetBluePrintAnimOutPos(Vector3 blueprintAnimOutPos, Vector3 microbuildAnimOutPos)
        {
            this.blueprintAnimOutPos = blueprintAnimOutPos;
            this.microbuildAnimOutPos = microbuildAnimOutPos;
        }

        /// <summary>
        /// Looked up by the reward's first model id in HandleOnAcceptRewardPress, so it must hold
        /// every blueprint reward's model.
        /// </summary>
        public void SetBlueprints(Dictionary<string, ModelGameData> modelgamedata)
        {
            this.modelgamedata = modelgamedata;
        }

        public void SetModelVOs(Dictionary<string, LegoModelVO> modelVo)
        {
            legomodelVO = modelVo;
        }

        /// <summary>
        /// Hiding the 3D panel lets Update open popups and exit bubbles again.
        /// </summary>
        private void HandleOnAcceptRewardIslandPress(string id)
        {
            islandRewardPanel.gameObject.SetActive(false);
            islandRewardPanel3D.HideIslandReward();
        }
        /// <summary>
        /// Closes the reward window. A microbuild blueprint first shrinks to a quarter size while
        /// flying to microbuildAnimOutPos over 0.8 seconds, and iTween then calls
        /// OnBlueprintAnimComplete. Every other case closes at once.
        /// </summary>
        private void HandleOnAcceptRewardPress(string id)
        {
            if(currentRewardData == null)
            {
                rewardWindowBg.gameObject.SetActive(false);
                acceptRewardButton.gameObject.SetActive(false);
                OnBlueprintAnimComplete();
                return;
            }
            // Emptying missions stops Update from reopening the window for this reward until
            // UpdateMissions brings a fresh list.
            missions = new List<MissionData>();

            if(currentRewardData.type == RewardEnum.REWARDTYPE.BLUEPRINT)
            {
                Vector3 blueprintOutPos = (modelgamedata[currentRewardData.modelId[0]].category == ModelEnum.CATEGORY.MICROBUILD ? microbuildAnimOutPos : blueprintAnimOutPos);

                if(modelgamedata[currentRewardData.modelId[0]].category == ModelEnum.CATEGORY.MICROBUILD)
                {
                    // The background and button are hidden during the flight and shown again by
                    // OnBlueprintAnimComplete.
                    rewardWindowBg.gameObject.SetActive(false);
                    acceptRewardButton.gameObject.SetActive(false);

                    iTween.MoveTo(rewardBlueprint.gameObject, iTween.Hash("position", microbuildAnimOutPos, "time", 0.8f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "OnBlueprintAnimComplete"));
                    iTween.ScaleTo(rewardBlueprint.gameObject, iTween.Hash("scale", new Vector3(0.25f, 0.25f, 0), "time", 0.8f, "easetype", iTween.EaseType.easeInBack));
                }
                else
                {
                    OnBlueprintAnimComplete();
                }
            }
            else
            {
                OnBlueprintAnimComplete();
            }
        }
        /// <summary>
        /// Resets the blueprint's position and scale and restores the background and button for the
        /// next reward. It then hides the window and raises OnCollectReward with the reward's
        /// mission id.
        /// </summary>
        private void OnBlueprintAnimComplete()
        {
            rewardBlueprint.gameObject.transform.localPosition = Vector3.zero;
            rewardWindowBg.gameObject.SetActive(true);
            acceptRewardButton.gameObject.SetActive(true);
            iTween.ScaleTo(rewardBlueprint.gameObject, Vector3.one, 0);

            rewardWindow.gameObject.SetActive(false);
        
            if (OnCollectReward != null)
            {
                OnCollectReward(currentRewardMissionId);
            }

        }
        private void HandleOnAcceptClear(string id)
        {
        }
    }
}
