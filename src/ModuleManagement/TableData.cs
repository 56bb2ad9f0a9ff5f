/*
 * Pairs an arbitrary data object with a key object, both settable after construction.
 */
namespace ModuleManagement
{
    public class TableData
    {
        private object m_oData;
        private object m_oKey;

        /// <summary>
        /// Leaves both Data and Key null until they are assigned.
        /// </summary>
        public TableData()
        {
        }
        /// <summary>
        /// Stores both references as given; null is accepted for either.
        /// </summary>
        public TableData(object oData, object oKey)
        {
            m_oData = oData;    
            m_oKey = oKey;
        }
        //First column which is the object data.
        public object Data
        {
            get
            {
                return m_oData;
            }
            set 
            {
                m_oData = value;
            }
        }

        //Second column which is the unique key data.
        public object Key
        {
            get 
            {                
                return m_oKey; 
            }
            set 
            {
                m_oKey = value;
            }
        }
    }
    
}
