/*
 * Holds the models the player may use, as strings. The list stays null until it is assigned.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace model.vo
{
    public class PlayerVO
    {
        #region Public
        public PlayerVO ()
        {
        }

        public List<string> allowedModels{
            get;
            set;
        }
        #endregion
    }
}
