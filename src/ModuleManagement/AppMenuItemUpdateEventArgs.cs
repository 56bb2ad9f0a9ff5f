/*
 * Carries a menu item's ID and caption to an update handler, which writes back through Enable
 * whether the item should be enabled.
 */
using System;

namespace ModuleManagement
{
    public class AppMenuItemUpdateEventArgs : EventArgs 
    {
        private int nID;
        /// <summary>
        /// The constructor does not set this, so Enable reads false until a handler sets it.
        /// </summary>
        private bool enable;
        private string szCaption;

        public AppMenuItemUpdateEventArgs(int id, string caption)
        {
            nID = id;
            szCaption = caption;
        }

        public int ID
        {
            get { return nID; }
        }

        public bool Enable
        {
            get 
            { 
                return enable; 
            }
            set 
            { 
                enable = value;
            }
        }

        public string Caption
        {
            get { return szCaption; }
        }
    }
}
