/*
 * Carries the numeric ID and caption of a clicked application menu item to event handlers as
 * read-only values fixed at construction.
 */
using System;

namespace ModuleManagement
{
    public class AppMenuItemClickedEventArgs : EventArgs 
    {
        private int    nID;
        private string szCaption;

        public AppMenuItemClickedEventArgs(int id, string caption)
        {
            nID = id;
            szCaption = caption;
        }

        public int ID
        {
            get { return nID; }
        }

        public string Caption
        {
            get { return szCaption; }
        }
    }
}
