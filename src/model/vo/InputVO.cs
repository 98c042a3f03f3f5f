/*
 * Describes one input event: its INPUT_TYPE, its position, three movement deltas, a zoom delta,
 * and flags for press and release.
 */
#region Using directives

using UnityEngine;

#endregion

namespace model.vo
{
    public class InputVO
    {
        #region Public
        public InputVO ()
        {
        }
        public enum INPUT_TYPE
        {
            CLICK,
            DRAG,
            ZOOM,
            HOLD,
            DOWN
        }
        /// <summary>
        /// The constructor leaves this unset, so it reads as CLICK, the first member, until it is
        /// assigned.
        /// </summary>
        public InputVO.INPUT_TYPE type{
            get;
            set;
        }
        public Vector2 position{
            get;
            set;
        }
        public Vector2 totalDelta{
            get;
            set;
        }
        public Vector2 delta{
            get;
            set;
        }
        public Vector2 relativeDelta{
            get;
            set;
        }
        public float zoomDelta{
            get;
            set;
        }
        /// <summary>
        /// onDown and onUp are separate flags, so one event can report both, either or neither.
        /// </summary>
        public bool onDown {
            get;
            set;
        }
        public bool onUp {
            get;
            set;
        }
        #endregion
    }
}
