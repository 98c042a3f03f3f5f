/*
 * Carries the id of the island to change to.
 */
namespace model.vo
{
    public class ChangeIslandVO
    {
        #region Public
        public ChangeIslandVO ()
        {
        }

        public string IslandId{
            get;
            set;
        }
        #endregion
    }
}
