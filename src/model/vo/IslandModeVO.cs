/*
 * Bundles an island mode with the island id and the view components that the mode acts on, plus
 * whether a microbuild is currently selected.
 */
using System.Collections.Generic;
using view.components.island;

namespace model.vo
{
    public class IslandModeVO
    {
        #region Public
        public IslandModeVO ()
        {
        }
        
        public IslandEnum.MODE mode {
            get;
            set;
        }
        
        public string id {
            get;
            set;
        }
        
        /// <summary>
        /// Build slots are held as an array while obstacles, microbuild slots and exits are held as
        /// lists. All of them stay null until assigned.
        /// </summary>
        public BuildSlot[] buildslots {
            get;
            set;
        }
        
        public List<Obstacle> obstacles {
            get;
            set;
        }
        
        public List<MicroBuildSlot> microbuildslots {
            get;
            set;
        }
        
        public List<IslandExit> exits {
            get;
            set;
        }
        
        public bool microBuildSelected {
            get;
            set;
        }
        #endregion
    }
}
