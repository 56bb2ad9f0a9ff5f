using System;

namespace ModuleManagement
{
    //-----------------------------------------------------------------------------
    // CLASS:	KeyData
    //-----------------------------------------------------------------------------
    public class KeyData
    {
        private String m_szKey;
        private int m_nOrder;
        //-------------------------------------------------------------------------
        // KeyData::KeyData
        //-------------------------------------------------------------------------
        /// <summary>
        /// Constructor.  Initializes a newly created instance of the KeyData class.
        /// </summary>
        // Defined in file: KeyData.cs

        public KeyData()
        {
            m_szKey = String.Empty;
            m_nOrder = -1;
        }
        //-------------------------------------------------------------------------
        // KeyData::KeyData
        //-------------------------------------------------------------------------
        /// <summary>
        /// Constructor.  Initializes a newly created instance of the KeyData class.
        /// </summary>
        // Defined in file: KeyData.cs
        /// <param name="szKey">
        /// The key string to initalize with.
        /// </param>

        public KeyData(String szKey)
        {
            m_szKey = szKey;
            m_nOrder = -1;
        }
        //-------------------------------------------------------------------------
        // KeyData::KeyData
        //-------------------------------------------------------------------------
        /// <summary>
        /// Constructor.  Initializes a newly created instance of the KeyData class.
        /// </summary>
        // Defined in file: KeyData.cs
        /// <param name="szKey">
        /// The key string for this component.
        /// </param>
        /// <param name="nOrder">
        /// The order of this component in the structure.
        /// </param>

        public KeyData(String szKey, int nOrder)
        {
            m_szKey = szKey;
            m_nOrder = nOrder;
        }
        //-------------------------------------------------------------------------
        // KeyData::Key
        //-------------------------------------------------------------------------
        /// <summary>
        /// The encapsulated string backing field for the Key property.
        /// </summary>
        // Defined in file: KeyData.cs
        /// <value>
        /// The key string value to return or set.
        /// </value>

        public String Key { get { return m_szKey; } set { m_szKey = value; } }
        //-------------------------------------------------------------------------
        // KeyData::Order
        //-------------------------------------------------------------------------
        /// <summary>
        /// The encapsulated int backing field for the Order property.
        /// </summary>
        // Defined in file: KeyData.cs
        /// <value>
        /// The key order value to return or set.
        /// </value>

        public int Order { get { return m_nOrder; } set { m_nOrder = value; } }

    }
}
