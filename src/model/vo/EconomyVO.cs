/*
 * Pairs a brick balance from before a change with the balance after it, so the change is their
 * difference.
 */
namespace model.vo
{
    public class EconomyVO
    {
        #region Public
        public EconomyVO ()
        {
        }

        public int brickAmountBefore{
            get;
            set;
        }

        public int brickAmountNow{
            get;
            set;
        }
        #endregion
    }
}
