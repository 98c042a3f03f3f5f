/*
 * Carries a single alert message, set at construction and changeable afterwards.
 */
namespace model.vo
{
    internal class AlertVO
    {
        #region Public
        public AlertVO (string msg)
        {
            this.message = msg;
        }

        public string message{
            get;
            set;
        }
        #endregion
    }
}
