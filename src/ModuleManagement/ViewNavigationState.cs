/*
 * Holds one snapshot of a view's navigation: the selected and primary tree node names, a GUID, an
 * opaque view-state object, the selection list and its provider name, a change list, display texts
 * and the time it was created. The memento classes push and pop these objects as history entries.
 */
using System;
using System.Collections.Generic;

namespace ModuleManagement
{
    public class ViewNavigationState
    {
        //Store the current view state.
        private object m_oViewState;
        //Stores the changed list information.
        private List<object> m_arChangeList;
        //Store the node name that is currently selected.
        private string m_szViewNodeName = String.Empty;
        //Store the current primary node name.
        private string m_szPrimaryNodeName = String.Empty;
        //Store the current selection.
        private List<KeyData> m_arSelection;
        //Store the currently selection provider.
        private string m_szSelectionProvider;
        //to identify the script file.
        private string m_szGuid = String.Empty;

        //Store last time stamp.
        private DateTime m_dateTime = DateTime.Now;
        //display name.
        private string m_szDisplayName = string.Empty;
        private string m_szDisplayAction = string.Empty;

        public ViewNavigationState()
        {
        }

        /// <summary>
        /// Only sets the node names and GUID; selection, change list, view state and selection
        /// provider stay null, and passing null here replaces the empty-string defaults.
        /// </summary>
        public ViewNavigationState(string szViewNodeName, string szPrimaryNodeName, string szGuid)
        {
            this.m_szViewNodeName = szViewNodeName;
            this.m_szPrimaryNodeName = szPrimaryNodeName;
            this.m_szGuid = szGuid;
        }
        public string ViewNodeName
        {
            set { this.m_szViewNodeName = value; }
            get { return this.m_szViewNodeName; }
        }
        public object ViewState
        {
            set { this.m_oViewState = value; }
            get { return this.m_oViewState; }
        }
        public string PrimaryNodeName
        {
            set { this.m_szPrimaryNodeName = value; }
            get { return this.m_szPrimaryNodeName; }
        }
        /// <summary>
        /// Fixed at construction from the local clock and has no setter, so it records when the
        /// snapshot was made, not when it was last edited.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return m_dateTime; }
        }
        public string Guid
        {
            set { this.m_szGuid = value; }
            get { return this.m_szGuid;}
        }
        /// <summary>
        /// The setter stores the list reference itself, so later changes to that list also show in
        /// this snapshot.
        /// </summary>
        public List<KeyData> Selection
        {
            set { this.m_arSelection = value; }
            get { return this.m_arSelection;}
        }
        public string SelectionProvider
        {
            set { this.m_szSelectionProvider = value; }
            get { return this.m_szSelectionProvider;}
        }
        public List<object> ChangeList
        {
            set { this.m_arChangeList = value; }
            get { return this.m_arChangeList;}
        }
        public string DisplayName
        {
            get { return m_szDisplayName; }
            set { m_szDisplayName = value; }
        }
        public string DisplayAction
        {
            get { return m_szDisplayAction; }
            set { m_szDisplayAction = value; }
        }
    }
}
