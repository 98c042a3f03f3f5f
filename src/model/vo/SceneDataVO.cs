/*
 * Carries a scene's XML data as an XDocument, which is null until assigned.
 */
using System.Xml.Linq;

namespace model.vo
{
    internal class SceneDataVO
    {
        #region Public
        public SceneDataVO ()
        {
        }

        public XDocument XMLData{
            get;
            set;
        }
        #endregion
    }
}
