/*
 * Pairs one rows container with one columns container for serialization. Both start null and are
 * set only through the properties, and this class keeps no link between the two.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    internal class ImmunoAppData
    {
        private ImmunoRowsContainer m_immunoRowsContainer;
        private ImmunoColumnsContainer m_immunoColumnsContainer;

        public ImmunoRowsContainer ImmunoRowsContainer
        {
            get { return m_immunoRowsContainer; }
            set { m_immunoRowsContainer = value; }
        }

        public ImmunoColumnsContainer ImmunoColumnsContainer
        {
            get { return m_immunoColumnsContainer; }
            set { m_immunoColumnsContainer = value; }
        }
    }
}
