/*
 * Describes an immunoassay by a name, a comment, and its capture and detection reagents. Nothing
 * here sets a reagent, so each starts null until a caller assigns it.
 */
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ImmunoAssay : Chemitry
    {
        ArrayList m_arrayList = new ArrayList();
        private ImmunoReagent m_captureReagent;
        private ImmunoReagent m_detectionReagent;
        private string m_szComment;

        #region public properties

        public string Comment
        {
            get { return m_szComment; }
            set { m_szComment = value; }
        }

        /// <summary>
        /// This is an alias for the inherited Name, so writing either AssayName or Name changes the
        /// same value.
        /// </summary>
        public string AssayName
        {
            get { return Name; }
            set { Name = value; }
        }

        public ImmunoReagent Capture
        {
            get { return m_captureReagent; }
            set { m_captureReagent = value; }
        }

        public ImmunoReagent Detection
        {
            get { return m_detectionReagent; }
            set { m_detectionReagent = value; }
        }
       #endregion

    }
}
