/*
 * Holds one island's state: its id, lock flag, visit count, last visit time, and lists of states
 * for its missions, build slots, obstacles, decorations, exits and microbuilds.
 */
using System;
using System.Collections.Generic;

namespace model.vo.state
{
    public class IslandState
    {
        public IslandState() { }

	    public string id { get; set; }

	    public bool isLocked { get; set; }

        public DateTime lastVisit { get; set; }

	    public int numVisits { get; set; }

        /// <summary>
        /// The empty constructor sets nothing, so every list here starts null until assigned.
        /// </summary>
        public List<MissionState> missionStates { get; set; }

	    public List<BuildslotState> buildSlotStates { get; set; }

	    public List<ObstacleState> obstacleStates { get; set; }

        public List<DecorationState> decorationStates { get; set; }

	    public List<ExitState> exitStates { get; set; }

        public List<MicrobuildState> microBuildStates { get; set; }
    }
}
