/*
 * Pairs an integer ID with a display name; the parameterless constructor leaves ID at 0 and Name
 * null until they are set.
 */
namespace ModuleManagement.AppXmlReader
{
    public class ReportsMenuItem
    {
        private int m_nID;
        private string m_szName;

		public ReportsMenuItem()
		{}
        public ReportsMenuItem(int nID, string szName)
		{
			m_nID = nID;
			m_szName = szName;
		}

        public int ID
		{
			get
			{
				return m_nID;
			}
			set
			{
				m_nID = value;
			}
		}

		public string Name
		{
			get
			{
				return m_szName;
			}
			set
			{
				m_szName = value;
			}
		}
    }
}
