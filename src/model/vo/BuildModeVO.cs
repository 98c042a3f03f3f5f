/*
 * Holds build progress as the total number of modules and how many of them were placed correctly.
 */
namespace model.vo
{
    public class BuildModeVO
    {
        #region Public
        public BuildModeVO ()
        {
        }

        public int modulesTotal{
            get;
            set;
        }

        public int modulesPlacedCorrect{
            get;
            set;
        }
        #endregion
    }
}
