/*
 * Pairs the data of the microbuild being moved with its last position. lastPosition is a public
 * field rather than a property.
 */
#region Using Directives
using model.vo.island;

using UnityEngine;
#endregion

namespace model.vo
{
    public class MoveMicrobuildVO
    {
        #region Public
        public MoveMicrobuildVO ()
        {
        }

        public MicrobuildData microBuildData{
            get;
            set;
        }

        public Vector3 lastPosition;
        #endregion
    }
}
