/*
 * Describes a reward amount and the id of the place it spawns at. SPAWN_TYPE marks that place as a
 * build slot or an obstacle, and an unset type reads as BUILDSLOT.
 */
namespace model.vo
{
    public class RewardVO
    {
        #region Public
        public RewardVO ()
        {
        }
        public enum SPAWN_TYPE
        {
            BUILDSLOT,
            OBSTACLE
        }
        public RewardVO.SPAWN_TYPE type{
            get;
            set;
        }
        public string id{
            get;
            set;
        }
        public int amount{
            get;
            set;
        }
        #endregion
    }
}
