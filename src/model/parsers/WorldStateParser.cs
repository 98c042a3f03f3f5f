/*
 * Turns a WorldState into a compact XML tree and back. GetXmlDocument writes one ws element
 * holding one is element per island, and each island holds containers for missions (with their
 * rewards and goals), build slots, obstacles, decorations, exits and microbuilds. GetWorldState
 * walks the same short names, all defined once as the constants below, and builds new lists of
 * state objects from them. The two methods share no state and agree only through those constants
 * and through the text formats of Separator and the As* helpers, so a change on one side has to be
 * made on the other side too.
 */
#region Using Directives

using System.Linq;
using System.Xml.Linq;

using UnityEngine;

using model.vo.state;

#endregion

namespace model.parsers
{
    /// <summary>
    /// Saves and loads the complete state of the world to XML doc.
    /// </summary>
    public class WorldStateParser
    {
        /// <summary>
        /// GetXmlDocument writes each name below and GetWorldState reads it back. Changing a value
        /// leaves that field unreadable in XML that was saved earlier.
        /// </summary>
        private const string worldState           = "ws";
        private const string currentIsland        = "ci";
        private const string island               = "is";
        
        /// <summary>
        /// The id attribute is "i" while isDynamic is "id". They are different attributes and must
        /// not be swapped when editing.
        /// </summary>
        private const string id                   = "i";
        private const string locked               = "l";
        private const string lastVisit            = "lv";
        private const string numVisits            = "nv";
        
        private const string missions             = "ms";
        private const string mission              = "m";
        private const string isCompleted          = "ic";
        private const string isDynamic            = "id";

        private const string rewards              = "rs";
        private const string reward               = "re";
        private const string hasBeenAwarded       = "h";
        /// <summary>
        /// "b" is used both as this reward attribute and as the buildslot element name below. They
        /// cannot collide, because one is an attribute and the other is an element name.
        /// </summary>
        private const string brickAmount          = "b";
        private const string modelId              = "mi";
        private const string type                 = "t";
        private const string rewardTargetBuildSlot = "rts";
        private const string rewardTargetObstacle = "rto";
        private const string goals                = "gs";
        private const string goal                 = "g";
        private const string microbuildRequired   = "mbr";
        private const string modelRequired        = "mr";
        private const string obstacleId           = "oi";
        private const string slotId               = "si";


        private const string buildslots           = "bs";
        /// <summary>
        /// Every element name must stay distinct from the other element names, because the reader
        /// finds elements with Descendants over the whole island subtree.
        /// </summary>
        private const string buildslot            = "b";
              
        private const string brokenModules        = "bm";
        private const string isLocked             = "il";
        private const string wasLocked            = "wl";
        private const string lastYieldReset       = "ly";
        private const string isMoving             = "mv";
        private const string moveMissionComplete  = "mc";
        private const string currentModelRoute    = "cr";
        private const string currentRouteSubRoute = "sr";
        private const string currentRouteWaypoint = "rw";
        private const string currentRouteTimeElapsed = "rt";
        private const string currentModelPosition = "cp";
        private const string currentRouteProgress = "rp";

        private const string obstacles            = "os";
        private const string obstacle             = "o";
        private const string isCleared            = "c";
        private const string position             = "p";
        
        private const string decorations          = "ds";
        private const string decoration           = "d";

        private const string exits                = "es";
        private const string exit                 = "e";

        private const string microbuilds          = "mcbs";
        private const string microbuild           = "mcb";
        private const string connectedBuildSlotIds= "co";

        /// <summary>
        /// Only microbuilds write this attribute, as a quaternion.
        /// </summary>
        private const string rotation             = "r";

        #region Public
        public WorldStateParser ()
        {
        }

        public static XElement GetXmlDocument (WorldState worldstate)
        {
            // Returns the ws element itself. GetWorldState looks for ws as a child of the element
            // it is given, so a caller has to place this root inside another element before it can
            // read it back.
            XElement root = new XElement (WorldStateParser.worldState);
            // Only an exactly empty id is replaced by "HomeIsland". A null id is passed through,
            // and SetAttributeValue removes an attribute whose value is null, so no ci attribute
            // is written in that case.
            root.SetAttributeValue (currentIsland, (worldstate.currentIsland != string.Empty ? worldstate.currentIsland : "HomeIsland"));
            // Each island becomes one is child, in the order of islandStates. The reader appends
            // islands in document order, so that order survives a round trip.
            foreach (IslandState islandState in worldstate.islandStates) {
                XElement elemIsland = new XElement (island);
                root.Add (elemIsland);

                elemIsland.SetAttributeValue (id,   islandState.id);
                elemIsland.SetAttributeValue (locked,   islandState.isLocked);
                // Only the tick count is stored, so the DateTime Kind is lost. On load, new
                // DateTime(ticks) comes back with an Unspecified kind.
                elemIsland.SetAttributeValue (lastVisit, islandState.lastVisit.Ticks);
                elemIsland.SetAttributeValue (numVisits, islandState.numVisits);

                // Add mission states
                XElement elemMissions = new XElement (missions);
                // The container is added even when the island has no missions. The reader then
                // produces an empty list rather than leaving a null.
                elemIsland.Add (elemMissions);
                foreach (MissionState missionState in islandState.missionStates) {
                    XElement elemMission = new XElement (mission);
                    elemMission.SetAttributeValue (id, missionState.id);
                    elemMission.SetAttributeValue (isCompleted, missionState.isCompleted);
                    elemMission.SetAttributeValue (isDynamic, missionState.isDynamic);

                    XElement elemRewards = new XElement (rewards);
                    elemMission.Add (elemRewards);

                    foreach (RewardState rewardState in missionState.rewardStates) {
                        // These attributes go through the XAttribute constructor, which rejects
                        // null values. rewardState.modelId must therefore be non-null, since
                        // ToList on it runs first.
                        XElement elemReward = new XElement (reward,
                                                            new XAttribute (hasBeenAwarded, rewardState.hasBeenAwarded),
                                                            new XAttribute (brickAmount, rewardState.brickAmount),
                                                            new XAttribute (modelId, Separator.Separate(rewardState.modelId.ToList())),
                                                            new XAttribute (type, rewardState.type.ToString()));
                        // The two target attributes are optional, so they are attached only when
                        // they are non-null. On load, a null fallback is passed for them.
                        if(rewardState.rewardTargetBuildSlot != null){
                            elemReward.Add(new XAttribute(rewardTargetBuildSlot, rewardState.rewardTargetBuildSlot));
                        }
                        if(rewardState.rewardTargetObstacle != null){
                            elemReward.Add(new XAttribute(rewardTargetObstacle, rewardState.rewardTargetObstacle));
                        }
                        elemRewards.Add (elemReward);
                    }
                    
                    XElement elemGoals = new XElement(goals);
                    elemMission.Add(elemGoals);
                    
                    foreach(GoalState goalState in missionState.goalStates){
                        // Every goal attribute is built with the XAttribute constructor. All four
                        // string fields must be non-null, or the constructor throws while saving.
                        elemGoals.Add(new XElement(goal,
                                                   new XAttribute(microbuildRequired, goalState.microbuildRequired),
                                                   new XAttribute(modelRequired, goalState.modelRequired),
                                                   new XAttribute(obstacleId, goalState.obstacleId),
                                                   new XAttribute(slotId, goalState.slotId),
                                                   new XAttribute(type, goalState.type.ToString())));
                    }

                    elemMissions.Add (elemMission);   
                }

                // Add buildslotstates
                XElement elemBuildslots = new XElement(buildslots);
                elemIsland.Add(elemBuildslots);
                // Unlike the reward and goal attributes, SetAttributeValue silently skips a null
                // value. A build slot with no model therefore has no mi attribute, rather than an
                // empty one.
                foreach (BuildslotState buildslotState in islandState.buildSlotStates ) {
                    XElement elemBuildslot = new XElement(buildslot);
                    elemBuildslot.SetAttributeValue(id, buildslotState.id);
                    elemBuildslot.SetAttributeValue(brokenModules, buildslotState.brokenModules);
                    elemBuildslot.SetAttributeValue(isLocked, buildslotState.isLocked);
                    elemBuildslot.SetAttributeValue(wasLocked, buildslotState.wasLocked);
                    // ToBinary keeps the DateTime Kind along with the ticks, and it is paired with
                    // FromBinary on load. lastVisit, by contrast, stores bare ticks.
                    elemBuildslot.SetAttributeValue(lastYieldReset, buildslotState.lastYieldReset.ToBinary());
                    elemBuildslot.SetAttributeValue(modelId, buildslotState.modelId);
                    elemBuildslot.SetAttributeValue(isMoving, buildslotState.isMoving);
                    elemBuildslot.SetAttributeValue(moveMissionComplete, buildslotState.moveMissionComplete);
                    elemBuildslot.SetAttributeValue(currentModelRoute, buildslotState.currentModelRoute);
                    elemBuildslot.SetAttributeValue(currentRouteSubRoute, buildslotState.currentRouteSubRoute);
                    elemBuildslot.SetAttributeValue(currentRouteWaypoint, buildslotState.currentRouteWaypoint);
                    elemBuildslot.SetAttributeValue(currentRouteTimeElapsed, buildslotState.currentRouteTimeElapsed);
                    // The Vector3 is flattened to text by Separator.Separate. The reader rebuilds
                    // it with AsVector3 and falls back to "0,0,0" when the attribute is absent.
                    elemBuildslot.SetAttributeValue(currentModelPosition, Separator.Separate(buildslotState.currentModelPosition));
                    elemBuildslot.SetAttributeValue(currentRouteProgress, buildslotState.currentRouteProgress);
                    elemBuildslots.Add(elemBuildslot);
                }

                // Add obstaclestates
                XElement elemObstacles = new XElement(obstacles);
                elemIsland.Add(elemObstacles);
                foreach (ObstacleState obstacleState in islandState.obstacleStates) {
                    XElement elemObstacle = new XElement(obstacle);
                    elemObstacle.SetAttributeValue(id, obstacleState.id);
                    elemObstacle.SetAttributeValue(isCleared, obstacleState.isCleared);
                    elemObstacle.SetAttributeValue(isLocked, obstacleState.isLocked);
                    elemObstacle.SetAttributeValue(isDynamic, obstacleState.isDynamic);
                    elemObstacle.SetAttributeValue(modelId, obstacleState.modelId);
                    elemObstacle.SetAttributeValue(modelRequired, obstacleState.modelRequired);
                    // The obstacle position is written the same way as the other vectors. Unlike
                    // them, it is read back without a fallback string.
                    elemObstacle.SetAttributeValue(position, Separator.Separate(obstacleState.position));
                    elemObstacles.Add(elemObstacle);
                }

                // Add decorationstates
                XElement elemDecorations = new XElement(decorations);
                elemIsland.Add(elemDecorations);
                foreach (DecorationState decorationState in islandState.decorationStates) {
                    XElement elemDecoration = new XElement(decoration);
                    elemDecoration.SetAttributeValue(id, decorationState.id);
                    elemDecoration.SetAttributeValue(isLocked, decorationState.isLocked);
                    elemDecorations.Add(elemDecoration);
                }

                // Add exitstates
                XElement elemExits = new XElement(exits);
                elemIsland.Add(elemExits);
                foreach (ExitState exitState in islandState.exitStates) {
                    XElement elemExit = new XElement(exit);
                    elemExit.SetAttributeValue(id, exitState.id);
                    elemExit.SetAttributeValue(isLocked, exitState.isLocked);
                    elemExits.Add(elemExit);
                }

                // Add microbuildstates
                XElement elemMicrobuilds = new XElement (microbuilds);
                elemIsland.Add(elemMicrobuilds);
                foreach (MicrobuildState microbuildState in islandState.microBuildStates) {
                    XElement elemMicrobuild = new XElement(microbuild);
                    elemMicrobuild.SetAttributeValue(id, microbuildState.id);
                    // A null list of connected slots is written as an empty string, so the
                    // attribute is always present.
                    elemMicrobuild.SetAttributeValue(connectedBuildSlotIds, (microbuildState.connectedBuildSlotIds != null ? Separator.Separate(microbuildState.connectedBuildSlotIds) : string.Empty));
                    elemMicrobuild.SetAttributeValue(WorldStateParser.modelId, microbuildState.modelId);
                    elemMicrobuild.SetAttributeValue(position, Separator.Separate(microbuildState.position));
                    elemMicrobuild.SetAttributeValue(rotation, Separator.Separate(microbuildState.rotation));
                    elemMicrobuilds.Add(elemMicrobuild);
                }
                
            }
            // The caller receives the element tree. This method does not produce any file or
            // string output.
            return root;
        } 

        public static WorldState GetWorldState (XElement worldNode)
        {
            // The world state gets a fresh island list, and every nested list below is also newly
            // created. The result never shares lists with any earlier state.
            WorldState worldState = new WorldState(); 
            worldState.islandStates = new System.Collections.Generic.List<IslandState>();
            
            // worldNode must have a ws child element. Otherwise rootElem is null and the attribute
            // read on the next line throws.
            XElement rootElem = worldNode.Element (WorldStateParser.worldState);
            worldState.currentIsland = rootElem.AttributeValueOrDefault (currentIsland);
            
            // Every child of ws is treated as an island, whatever its name. This works because the
            // writer only puts is elements there.
            foreach (XElement elemIsland in rootElem.Elements()) {
                IslandState islandState = new IslandState ();
                worldState.islandStates.Add (islandState);
                
                islandState.id         = elemIsland.AttributeValueOrDefault (id);
                // The locked flag is read with true as the second argument, the same value is used
                // for rewards below, and false is not passed explicitly anywhere in this method.
                islandState.isLocked   = elemIsland.AttributeValueAsBoolean (locked, true);
                // lastVisit is given no fallback string, so the attribute has to hold a parsable
                // long tick count. Its kind comes back Unspecified.
                islandState.lastVisit  = new System.DateTime(long.Parse(elemIsland.AttributeValueOrDefault (lastVisit)));
                // numVisits falls back to "0". A present but non-numeric value makes int.Parse
                // throw FormatException.
                islandState.numVisits  = int.Parse(elemIsland.AttributeValueOrDefault (numVisits, "0"));

                // missions
                islandState.missionStates = new System.Collections.Generic.List<MissionState> ();
                // Descendants searches the whole island and not just the ms container. This is
                // correct only because no other element in the island is named "m".
                foreach (XElement elemMission in elemIsland.Descendants(mission)) {
                    MissionState missionState = new MissionState();
                    
                    missionState.id =           elemMission.AttributeValueOrDefault(id);
                    missionState.isCompleted =  elemMission.AttributeValueAsBoolean(isCompleted);
                    missionState.isDynamic =    elemMission.AttributeValueAsBoolean (isDynamic);

                    missionState.rewardStates = new System.Collections.Generic.List<RewardState>();
                    // Descendants from the mission element reaches only that mission's own
                    // rewards, inside its rs container.
                    foreach(XElement elemReward in elemMission.Descendants(reward)){
                        RewardState rewardState = new RewardState();
                        rewardState.hasBeenAwarded = elemReward.AttributeValueAsBoolean (hasBeenAwarded, true);
                        // brickAmount falls back to "0", and a value that is not an integer throws
                        // FormatException.
                        rewardState.brickAmount = int.Parse (elemReward.AttributeValueOrDefault(brickAmount, "0"));
                        // This reverses Separator.Separate from the writer, turning the stored
                        // string back into the array of model ids.
                        rewardState.modelId = elemReward.AttributeValueOrDefault(WorldStateParser.modelId).AsStringArray();
                        rewardState.type = RewardEnum.ParseRewardType(elemReward.AttributeValueOrDefault(type));
                        // Passing null as the fallback keeps a missing target as null. That
                        // matches the writer, which omits the attribute for null targets.
                        rewardState.rewardTargetObstacle = elemReward.AttributeValueOrDefault(rewardTargetObstacle, null);
                        rewardState.rewardTargetBuildSlot = elemReward.AttributeValueOrDefault(rewardTargetBuildSlot, null);
                        missionState.rewardStates.Add(rewardState);
                    }
                    
                    missionState.goalStates = new System.Collections.Generic.List<GoalState>();
                    foreach(XElement elemGoal in elemMission.Descendants(goal)){
                        GoalState goalState = new GoalState();
                        goalState.microbuildRequired = elemGoal.AttributeValueOrDefault(microbuildRequired);
                        goalState.modelRequired = elemGoal.AttributeValueOrDefault(modelRequired);
                        goalState.obstacleId = elemGoal.AttributeValueOrDefault(obstacleId);
                        goalState.slotId = elemGoal.AttributeValueOrDefault(slotId);
                        // The goal type is parsed by name through GoalEnum.ParseGoalType,
                        // mirroring the ToString used when writing.
                        goalState.type = GoalEnum.ParseGoalType(elemGoal.AttributeValueOrDefault(type));
                        missionState.goalStates.Add(goalState);
                    }

                    islandState.missionStates.Add (missionState);
                }

                // buildslotStates
                islandState.buildSlotStates = new System.Collections.Generic.List<BuildslotState>();
                // The element name "b" matches only build slots. The reward attribute also named
                // "b" is an attribute, so Descendants does not pick it up.
                foreach (XElement elemBuildslot in elemIsland.Descendants(buildslot)) {
                    BuildslotState buildslotState = new BuildslotState();
                    buildslotState.id = elemBuildslot.AttributeValueOrDefault(id);
                    buildslotState.brokenModules = int.Parse (elemBuildslot.AttributeValueOrDefault(brokenModules, "0"));
                    buildslotState.isLocked = elemBuildslot.AttributeValueAsBoolean(isLocked);
                    // wasLocked receives the just-read isLocked as its second argument. isLocked
                    // must therefore be assigned first, or this line would see the default false.
                    buildslotState.wasLocked = elemBuildslot.AttributeValueAsBoolean(wasLocked, buildslotState.isLocked);
                    // A missing attribute falls back to "0". FromBinary(0) gives DateTime.MinValue
                    // with an Unspecified kind.
                    buildslotState.lastYieldReset = System.DateTime.FromBinary(long.Parse (elemBuildslot.AttributeValueOrDefault(lastYieldReset, "0")));
                    buildslotState.modelId = elemBuildslot.AttributeValueOrDefault(WorldStateParser.modelId);
                    // Saves from before trips were kept read as a slot with no trip.
                    buildslotState.isMoving = elemBuildslot.AttributeValueAsBoolean(isMoving);
                    buildslotState.moveMissionComplete = elemBuildslot.AttributeValueAsBoolean(moveMissionComplete);
                    buildslotState.currentModelRoute = elemBuildslot.AttributeValueOrDefault(currentModelRoute);
                    // The subroute and waypoint fall back to "-1", which parses to -1. The elapsed
                    // time and progress fall back to "0", which parses to 0.
                    buildslotState.currentRouteSubRoute = int.Parse (elemBuildslot.AttributeValueOrDefault(currentRouteSubRoute, "-1"));
                    buildslotState.currentRouteWaypoint = int.Parse (elemBuildslot.AttributeValueOrDefault(currentRouteWaypoint, "-1"));
                    buildslotState.currentRouteTimeElapsed = float.Parse (elemBuildslot.AttributeValueOrDefault(currentRouteTimeElapsed, "0"));
                    // The position falls back to the "0,0,0" string before AsVector3 converts it.
                    buildslotState.currentModelPosition = elemBuildslot.AttributeValueOrDefault(currentModelPosition, "0,0,0").AsVector3();
                    buildslotState.currentRouteProgress = float.Parse (elemBuildslot.AttributeValueOrDefault(currentRouteProgress, "0"));
                    islandState.buildSlotStates.Add(buildslotState);
                }

                // obstacleStates
                islandState.obstacleStates = new System.Collections.Generic.List<ObstacleState>();
                foreach (XElement elemObstacle in elemIsland.Descendants(obstacle)) {
                    ObstacleState obstacleState = new ObstacleState();
                    obstacleState.id = elemObstacle.AttributeValueOrDefault(id);
                    obstacleState.isCleared = elemObstacle.AttributeValueAsBoolean(isCleared);
                    obstacleState.isLocked = elemObstacle.AttributeValueAsBoolean(isLocked);
                    obstacleState.isDynamic = elemObstacle.AttributeValueAsBoolean(isDynamic);
                    obstacleState.modelId = elemObstacle.AttributeValueOrDefault(WorldStateParser.modelId);
                    obstacleState.modelRequired = elemObstacle.AttributeValueOrDefault(modelRequired);
                    // There is no fallback here, so AsVector3 receives whatever the default lookup
                    // returns when p is missing.
                    obstacleState.position = elemObstacle.AttributeValueOrDefault(position).AsVector3();
                    islandState.obstacleStates.Add(obstacleState);
                }

                // decorationStates
                islandState.decorationStates = new System.Collections.Generic.List<DecorationState>();
                foreach (XElement elemDecoration in elemIsland.Descendants(decoration)) {
                    DecorationState decorationState = new DecorationState();
                    decorationState.id = elemDecoration.AttributeValueOrDefault(id);
                    decorationState.isLocked = elemDecoration.AttributeValueAsBoolean(isLocked);
                    islandState.decorationStates.Add(decorationState);
                }

                // exitStates
                islandState.exitStates = new System.Collections.Generic.List<ExitState>();
                foreach (XElement elemExit in elemIsland.Descendants(exit)) {
                    ExitState exitState = new ExitState();
                    exitState.id = elemExit.AttributeValueOrDefault(id);
                    exitState.isLocked = elemExit.AttributeValueAsBoolean(isLocked);
                    islandState.exitStates.Add(exitState);
                }


                // microbuildStates
                islandState.microBuildStates = new System.Collections.Generic.List<MicrobuildState>();
                foreach (XElement elemMicrobuild in elemIsland.Descendants(microbuild)) {
                    MicrobuildState microbuildState = new MicrobuildState();

                    microbuildState.id = elemMicrobuild.AttributeValueOrDefault(id);
                    // The writer stores an empty string for a null list, and AsList turns that
                    // string back into a list.
                    microbuildState.connectedBuildSlotIds = elemMicrobuild.AttributeValueOrDefault(connectedBuildSlotIds).AsList();
                    microbuildState.modelId = elemMicrobuild.AttributeValueOrDefault(WorldStateParser.modelId);
                    microbuildState.position = elemMicrobuild.AttributeValueOrDefault(position, "0,0,0").AsVector3();
                    // The rotation falls back to a four-part "0,0,0,0" string, because
                    // AsQuaternion expects four components where AsVector3 expects three.
                    microbuildState.rotation = elemMicrobuild.AttributeValueOrDefault(rotation, "0,0,0,0").AsQuaternion();
                    islandState.microBuildStates.Add(microbuildState);
                }


            }
            // The returned state holds one IslandState per child of ws, each with all six of its
            // lists filled (possibly empty).
            return worldState;
        }

        #endregion
    }
}
