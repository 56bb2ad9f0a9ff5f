/*
 * Holds one tools menu entry (an ID, a name, a path and an external singleton flag), set either
 * through the four-argument constructor or one at a time through the properties.
 */
namespace ModuleManagement.AppXmlReader
{
    public class ToolsMenuItem
    {
        private int m_nID;
		private string m_szName;
		private string m_szPath;
        private bool m_bExternalSingleton;

		/// <summary>
		/// Leaves ID at 0, Name and Path null and IsExternalSingleton false.
		/// </summary>
		public ToolsMenuItem()
		{}

		public ToolsMenuItem(int nID, string szName, string szPath, bool bExternalSingleton)
		{
			m_nID = nID;
			m_szName = szName;
			m_szPath = szPath;
            m_bExternalSingleton = bExternalSingleton;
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

		public string Path
		{
			get
			{
				return m_szPath;
			}
			set
			{
				m_szPath = value;
			}
		}

        public bool IsExternalSingleton
        {
            get { return m_bExternalSingleton; }
            set { m_bExternalSingleton = value; }
        }
    }
}
