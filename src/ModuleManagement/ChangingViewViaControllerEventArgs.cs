/*
 * Event data that carries a requested module GUID and a public Cancelled flag for handlers to set;
 * both constructors start with Cancelled false.
 */
using System;

namespace ModuleManagement
{
    public class ChangingViewViaControllerEventArgs : EventArgs
    {
        protected String m_szNewModuleGUID;
        public bool Cancelled;

        public ChangingViewViaControllerEventArgs()
        {
            this.m_szNewModuleGUID = null;
            this.Cancelled = false;
        }

        public ChangingViewViaControllerEventArgs(object szNewModuleGUID)
        {
            // The "as" cast leaves NewModuleGUID null when the argument is not a String, instead
            // of throwing.
            this.m_szNewModuleGUID = szNewModuleGUID as String;
            this.Cancelled = false;
        }

        public String NewModuleGUID
        {
            get
            {
                return m_szNewModuleGUID;
            }
        }
    }
}
