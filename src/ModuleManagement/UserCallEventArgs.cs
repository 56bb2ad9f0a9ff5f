/*
 * Carries a user's call object and a parameter string, fixed at construction. It also carries a
 * selection provider name and a list of KeyData keys, which the sender sets afterwards through
 * their setters.
 */
using System;
using System.Collections.Generic;

namespace ModuleManagement
{
    public class UserCallEventArgs : EventArgs
    {
        private String szSelectionProvider;
        private List<KeyData> lsKeys;
        private Object oCall;
        private String szParameters;

        /// <summary>
        /// SelectionProvider and Keys are not set here, so handlers see null unless the sender
        /// assigns them.
        /// </summary>
        public UserCallEventArgs(Object call, String parameters)
        {
            oCall = call;
            szParameters = parameters;
        }

        public String SelectionProvider
        {
            get { return szSelectionProvider; }
            set { szSelectionProvider = value; }
        }

        public List<KeyData> Keys
        {
            get { return lsKeys; }
            set { lsKeys = value; }
        }

        public Object Call 
        {
            get { return oCall; }
        }

        public String Parameters 
        {
            get { return szParameters; }
        }

    }
}
