/*
 * Reports a selection: the name of the provider that made it and the list of selected KeyData
 * items, both fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace ModuleManagement
{
    public class SelectionEventArgs : EventArgs
    {
        private String selectionProvider;
        private List<KeyData> selection;

        /// The selection provider
        public String SelectionProvider
        {
            get { return selectionProvider; }
        }

        /// The selection
        public List<KeyData> Selection
        {
            get { return selection; }
        }

        /// Constructor
        public SelectionEventArgs(String provider, List<KeyData> sel) 
        {
            // The list reference is stored as given, so later changes the sender makes to that
            // list are visible to handlers.
            selection = sel;
            selectionProvider = provider;
        }
    }
}
