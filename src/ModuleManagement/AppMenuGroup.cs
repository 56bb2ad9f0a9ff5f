/*
 * Holds a named group of menu items and an insert-after string; the strings are settable, but the
 * item list has no setter, so callers fill it in place.
 */
using System.Collections.Generic;

namespace ModuleManagement
{
    public class AppMenuGroup
    {
        private string m_szInsertAfter;
        private string m_szName;
        private List<AppMenuItem> m_arMenuItems = new List<AppMenuItem>();

        /// <summary>
        /// Leaves both strings null, while the item list is still created empty.
        /// </summary>
        public AppMenuGroup()
        {
        }

        public AppMenuGroup(string szInsertAfter, string szName)
        {
            m_szInsertAfter = szInsertAfter;
            m_szName = szName;
        }

        public string InsertAfter
        {
            get { return m_szInsertAfter; }
            set { m_szInsertAfter = value; }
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
