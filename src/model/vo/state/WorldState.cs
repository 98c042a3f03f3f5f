/*
 * Holds the current island's id and the list of island states.
 */
using System.Collections.Generic;

namespace model.vo.state
{
    public class WorldState
    {
        public WorldState() { }

        public string currentIsland { get; set; }

        public List<IslandState> islandStates { get; set; }
    }
}
