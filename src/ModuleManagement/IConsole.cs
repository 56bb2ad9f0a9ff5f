/*
 * Describes the host window that holds the modules: its tree view, titles, icon, cursor, file
 * filter, splash bitmap, two background workers for short and long progress, and menu visibility
 * switches. Its methods bridge the file open and new commands, build Tools, Report and application
 * menus, show or hide a menu by name, move the tree selection, raise a context-menu update event
 * and reload the chip run.
 */
#region using directives
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using ModuleManagement;
using System.Collections.ObjectModel;

#endregion

namespace ModuleManagement
{
    /// <summary>
    /// To define how to deal with the console where the Modules are sitting in.
    /// </summary>
    public interface IConsole
    {
        #region Properties

        TreeView TreeView { get;}

        string ApplicationTitle { set; get;}

        string ExplorerTitle { set; get;}

        string FileFilter { set; get;}

        /// <summary>
        /// Write-only, so callers can set the icon but cannot read it back through this interface.
        /// </summary>
        Icon ApplicationIcon { set;}

        BackgroundWorker ProgresBarShortTask { get;}

        BackgroundWorker ProgresBarLongTask { get;}

        Cursor ApplicationCursor { set; get;}

        bool ShowOpenMultipleFileMenuItem { set; get;}
        bool ShowConvertToMoreSampleFileMenuItem { set; get; }
        bool ShowSaveToEndPointFileMenuItem { set; get; }

        #endregion

        #region Methods

        void OnOpenFileBridge(object sender, EventArgs e);

        void OnCreateNewFileBridge(object sender, EventArgs e);


        void UpdateEditMenu();

        string SplashBitmapPath { set; get; }

        void CreateAndAttachToolsMenuItem(int nID, string szName, string szPath);
        void CreateAndAttachToolsMenuItemForExternalSingleton(int nID, string szName, string szPath);

        void CreateAndAttachReportMenuItem(int nID, string szName);
        void CreateAndAttachApplicationMenuItems(Collection<AppMenuGroup> arMenuGroups);

        void ShowApplicationMenu(string menuName, bool show);

        /// <summary>
        /// This method will change tree selection
        /// </summary>
        int ChangeTreeNode(string szTreeNodeName);

        /// <summary>
        /// Overload that also takes a module GUID and an arbitrary data object alongside the node
        /// name; like the other overload it returns an int.
        /// </summary>
        int ChangeTreeNode(string szTreeNodeName, string szModuleGUID, object objData);

        event OnUpdateContextMenuForViewModules UpdateContextMenuForViewModules;

        void EditContextMenuItemClick(string szGuid);

        void ReloadChipRun();

        #endregion
    }
}
