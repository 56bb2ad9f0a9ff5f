/*
 * Represents a menu item with an integer ID, a name and its own list of child items, so items can
 * nest inside one another beneath an AppMenuGroup.
 */
using System.Collections.Generic;

namespace ModuleManagement
{
    public class AppMenuItem
    {
        private int m_nID = 0;
        private string m_szName;
        private List<AppMenuItem> m_arMenuItems = new List<AppMenuItem>();

        /// <summary>
        /// Leaves ID at zero and Name null, with an empty child list.
        /// </summary>
        public AppMenuItem()
        {
        }

        public AppMenuItem(int nID, string szName)
        {
            m_nID = nID;
            m_szName = szName;
        }


        public int ID
        {
            get { return m_nID; }
            set { m_nID = value; }
        }

        public List<AppMenuItem> MenuItems
        {
            get { return m_arMenuItems; }
        }

        public string Name
        {
            get { return m_szName; }
            set { m_szName = value; }
        }

    }
}
