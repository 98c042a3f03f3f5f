/*
 * Describes one GUI action: a GUI_TYPE plus whichever ids and amount that action needs, such as a
 * model, one or several build slots, a microbuild or an obstacle. The constructor sets nothing, so
 * unset strings and the list stay null, amount stays 0, and an unset type reads as
 * PLACE_MICRO_BUILD, the first member. A receiver should read only the fields that its type uses.
 */
#region Using Directives

using System.Collections.Generic;

using UnityEngine;

#endregion

namespace model.vo
{
    public class GuiVO
    {
        #region Public

        public enum GUI_TYPE
        {
            PLACE_MICRO_BUILD,
            BUILD_MICRO_BUILD,
            REMOVE_MICRO_BUILD,
            BUILD,
            SELECT_BUILDSLOT,
            CLEAR,
            CLEAR_OBSTACLE,
            CLEAR_OBSTACLE_ACCEPT,
            BACK,
            START_MOVE,
            REPAIR,
            ROTATE,
            CONTINUE,
            ALL_KNOBS_FIXED
        }

        public GuiVO ()
        {
        }

        public GuiVO.GUI_TYPE type{
            get;
            set;
        }

        public string legoModelId{
            get;
            set;
        }
        
        public string buildSlotId{
            get;
            set;
        }

        /// <summary>
        /// This list sits beside the single buildSlotId. A receiver reads whichever of the two the
        /// action's type fills.
        /// </summary>
        public List<string> buildSlotIds{
            get;
            set;
        }

        public string microbuildId{
            get;
            set;
        }
        
        public string obstacleId{
            get;
            set;
        }
        public float amount {
            get;
            set;
        }
        #endregion
    }
}
