/*
 * Gives modules an IConsole without the main window. Subclasses fill and select the protected
 * tree. Both ChangeTreeNode overloads end in the virtual one-argument version, which returns -1
 * unless overridden. Titles, filter, cursor and menu flags are auto-properties that keep whatever
 * a module sets. The progress workers are null, and the icon setter, event and menu methods do
 * nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ModuleManagement;

namespace Pelmemex.VelnoRia.Tests
{
    // The shell's console as the modules see it, for tests that run modules without the program's main window:
    // a tree and inert menus. A test's own console overrides ChangeTreeNode where it navigates.
    internal class TestConsole : IConsole
    {
        /// <summary>
        /// The tree is created once and never replaced; subclasses add their nodes and set
        /// SelectedNode in their constructors.
        /// </summary>
        protected readonly TreeView m_Tree = new TreeView();

        public virtual int ChangeTreeNode(string szTreeNodeName) { return -1; }
        /// <summary>
        /// The module GUID and data are ignored, so overriding the one-argument version covers both
        /// overloads.
        /// </summary>
        public int ChangeTreeNode(string szTreeNodeName, string szModuleGUID, object objData) { return ChangeTreeNode(szTreeNodeName); }
        public TreeView TreeView { get { return m_Tree; } }
        public string ApplicationTitle { get; set; }
        public string ExplorerTitle { get; set; }
        public string FileFilter { get; set; }
        public Icon ApplicationIcon { set { } }
        /// <summary>
        /// Both progress workers are null, so a module that uses them gets no worker from this
        /// console.
        /// </summary>
        public BackgroundWorker ProgresBarShortTask { get { return null; } }
        public BackgroundWorker ProgresBarLongTask { get { return null; } }
        public Cursor ApplicationCursor { get; set; }
        public bool ShowOpenMultipleFileMenuItem { get; set; }
        public bool ShowConvertToMoreSampleFileMenuItem { get; set; }
        public bool ShowSaveToEndPointFileMenuItem { get; set; }
        public string SplashBitmapPath { get; set; }
        /// <summary>
        /// Handlers added here are discarded, and the event is never raised.
        /// </summary>
        public event OnUpdateContextMenuForViewModules UpdateContextMenuForViewModules { add { } remove { } }
        public void OnOpenFileBridge(object sender, EventArgs e) { }
        public void OnCreateNewFileBridge(object sender, EventArgs e) { }
        public void UpdateEditMenu() { }
        public void CreateAndAttachToolsMenuItem(int nID, string szName, string szPath) { }
        public void CreateAndAttachToolsMenuItemForExternalSingleton(int nID, string szName, string szPath) { }
        public void CreateAndAttachReportMenuItem(int nID, string szName) { }
        public void CreateAndAttachApplicationMenuItems(Collection<AppMenuGroup> arMenuGroups) { }
        public void ShowApplicationMenu(string menuName, bool show) { }
        public void EditContextMenuItemClick(string szGuid) { }
        public void ReloadChipRun() { }
    }
}
