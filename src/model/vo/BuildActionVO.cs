namespace model.vo
{
    /// <summary>
    /// Names a model type and the build slot it targets.
    /// </summary>
    internal class BuildActionVO
    {
        #region Public
        public BuildActionVO ()
        {
        }

        public string modelType{
            get;
            set;
        }

        public string buildSlotId{
            get;
            set;
        }
        #endregion
    }
}
