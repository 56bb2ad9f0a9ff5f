/*
 * Builds the main Windows Forms window and acts as the IConsole through which the
 * VelnoRiaApplication module fills and drives it: a navigation tree with a title on the left, a
 * view panel and a right-hand task panel, and a menu strip. Start must run after construction and
 * before the form is shown, because it wires the module to this console, the two workers and the
 * progress dialog, initialises module, console and engine, and subscribes to file events. Opening
 * a file takes two steps: OpenFile records the pending name and shows the ProgressDialog, and
 * OnFileOpenComplete either commits the name, title and recent list or reports the error. The tree
 * selection decides which module view fills the panels. Each menu rebuilds or re-enables its items
 * from module state whenever it drops down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Interfaces;
using ModuleManagement.Toolbar;
using Pelmemex.VelnoRia.RecentFiles;

namespace Pelmemex.VelnoRia.VelnoRia
{
    /// <summary>
    /// The main window: navigation tree, view area, task pane and menus. It is the console the
    /// application module works through.
    /// </summary>
    public class MainForm : Form, IConsole
    {
        /// <summary>
        /// Each node's Tag may hold a ModuleInstance, and the selected node's module is ActiveView.
        /// Start selects Nodes[0], so by then the module must have added at least one root node.
        /// </summary>
        private TreeView m_Tree = new TreeView();
        private Label m_ExplorerTitle = new Label();
        private Panel m_ViewPanel = new Panel();
        private Panel m_TaskPanel = new Panel();
        private MenuStrip m_Menu = new MenuStrip();
        private ToolStripMenuItem m_FileMenu, m_EditMenu, m_ToolsMenu, m_ReportsMenu, m_RecentMenu;
        private ToolStripMenuItem m_OpenMultipleItem, m_ConvertToMoreSampleItem, m_SaveToEndPointItem, m_SaveItem, m_SaveAsItem, m_CloseItem;
        /// <summary>
        /// Progress from the long worker is routed to m_ProgressDialog in the constructor. The
        /// short worker is only handed to the module and exposed as ProgresBarShortTask.
        /// </summary>
        private BackgroundWorker m_LongWorker = new BackgroundWorker();
        private BackgroundWorker m_ShortWorker = new BackgroundWorker();
        private ProgressDialog m_ProgressDialog = new ProgressDialog();
        private Container m_Components = new Container();
        private RecentFilesProvider m_RecentFiles;
        private Form m_Splash;
        private VelnoRiaApplication m_App;
        /// <summary>
        /// The committed open file. Null means no file is open, and the File menu uses this to
        /// disable its file-dependent items.
        /// </summary>
        private string m_szFileName;
        /// <summary>
        /// The name passed to OpenFile. It is copied into m_szFileName only when the background
        /// open completes without error, so a failed open leaves m_szFileName null.
        /// </summary>
        private string m_szOpeningFile;
        private string m_szTitle;
        /// <summary>
        /// Kept so OnShown can open the first argument once the window is visible.
        /// </summary>
        private string[] m_Arguments;

        /// <summary>
        /// Raised after every tree selection with the active view's toolbars. The list is empty,
        /// not null, when the view publishes none.
        /// </summary>
        public event OnUpdateContextMenuForViewModules UpdateContextMenuForViewModules;

        public MainForm()
        {
            Size = new Size(1024, 720);
            m_RecentFiles = new RecentFilesProvider(m_Components);
            m_LongWorker.WorkerReportsProgress = true;
            // UserState is read as a string. Any other state gives null, which SetProgress
            // ignores, so the label keeps its previous text.
            m_LongWorker.ProgressChanged += delegate(object s, ProgressChangedEventArgs e) { m_ProgressDialog.SetProgress(e.ProgressPercentage, e.UserState as string); };

            m_Tree.ImageList = new ImageList();
            m_Tree.Dock = DockStyle.Fill;
            m_Tree.HideSelection = false;
            // BeforeSelect lets the current view veto a change before AfterSelect swaps the panel
            // contents.
            m_Tree.BeforeSelect += OnTreeBeforeSelect;
            m_Tree.AfterSelect += OnTreeAfterSelect;
            m_ExplorerTitle.Dock = DockStyle.Top;
            m_ViewPanel.Dock = DockStyle.Fill;
            m_TaskPanel.Dock = DockStyle.Right;
            m_TaskPanel.Width = 260;

            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            // Docking runs in reverse order of adding. The Fill control is added first, so the Top
            // title and Right task panel take their space and the Fill control gets the rest.
            split.Panel1.Controls.Add(m_Tree);
            split.Panel1.Controls.Add(m_ExplorerTitle);
            split.Panel2.Controls.Add(m_ViewPanel);
            split.Panel2.Controls.Add(m_TaskPanel);
            Controls.Add(split);

            m_FileMenu = AddMenu("&File");
            AddItem(m_FileMenu, "&Open...", delegate { OnOpenFileBridge(this, EventArgs.Empty); });
            m_OpenMultipleItem = AddItem(m_FileMenu, "Open &Multiple...", OnOpenMultiple);
            // Save hands the module the committed file name. The item is disabled while
            // m_szFileName is null.
            m_SaveItem = AddItem(m_FileMenu, "&Save", delegate { m_App.OnFileSave(m_szFileName); });
            m_SaveAsItem = AddItem(m_FileMenu, "Save &As...", OnSaveAs);
            ToolStripMenuItem exportItem = AddItem(m_FileMenu, "&Export...", OnExport);
            m_ConvertToMoreSampleItem = AddItem(m_FileMenu, "Convert to More Samples...", OnConvertToMoreSample);
            m_SaveToEndPointItem = AddItem(m_FileMenu, "Save to End Point...", OnSaveToEndPoint);
            m_CloseItem = AddItem(m_FileMenu, "&Close", delegate { CloseFile(); });
            // A placeholder item until OnRecentFilesOpening replaces the list with the stored file
            // names.
            m_RecentMenu = AddItem(m_FileMenu, "&Recent Files", null);
            m_RecentMenu.DropDownItems.Add("(none)");
            m_RecentMenu.DropDownOpening += OnRecentFilesOpening;
            AddItem(m_FileMenu, "E&xit", delegate { Close(); });
            // These conditions are re-evaluated every time File drops down, so they follow the
            // current file and module state without explicit refresh calls.
            m_FileMenu.DropDownOpening += delegate
            {
                m_SaveItem.Enabled = m_SaveAsItem.Enabled = m_CloseItem.Enabled = (m_szFileName != null);
                exportItem.Enabled = (m_szFileName != null);
                m_ConvertToMoreSampleItem.Enabled = (m_szFileName != null);
                // The && short-circuits, so the cast to IConvertToEndPoint and its query only
                // happen while a file is open.
                m_SaveToEndPointItem.Enabled = (m_szFileName != null) && ((IConvertToEndPoint)m_App).CanConvertToEndPoint();
                // The &= narrows the earlier result. Save As needs an open file, CanFileSaveAs
                // true and a file that is not read-only; for example, a read-only open file gives
                // true & false = disabled.
                m_SaveAsItem.Enabled &= m_App.CanFileSaveAs() && !m_App.IsFileReadOnly();
            };

            m_EditMenu = AddMenu("&Edit");
            m_EditMenu.DropDownOpening += delegate { UpdateEditMenu(); };

            ToolStripMenuItem viewMenu = AddMenu("&View");
            AddItem(viewMenu, "&Back", delegate { ((INavigationMomentoNavigate)m_App.Controller).NavigateBack(); });
            AddItem(viewMenu, "&Forward", delegate { ((INavigationMomentoNavigate)m_App.Controller).NavigateForward(); });
            AddItem(viewMenu, "&Log Window", delegate { Pelmemex.VelnoRia.Logging.FormLogManager.GetSingleton().Show(); });
            viewMenu.DropDownOpening += delegate
            {
                // Items 0 and 1 are Back and Forward as added above. Reordering the View items
                // would enable the wrong entries.
                ViewNavigationMemento memento = ((INavigationMomentoNavigate)m_App.Controller).NavigationMemento;
                viewMenu.DropDownItems[0].Enabled = memento.CountBack > 0;
                viewMenu.DropDownItems[1].Enabled = memento.CountForward > 0;
            };

            m_ToolsMenu = AddMenu("&Tools");
            AddItem(m_ToolsMenu, "&Options...", OnOptions);
            // Left empty here. CreateAndAttachReportMenuItem fills it while the module
            // initialises.
            m_ReportsMenu = AddMenu("&Reports");

            ToolStripMenuItem helpMenu = AddMenu("&Help");
            AddItem(helpMenu, "&User Guide", OnUserGuide);
            AddItem(helpMenu, "&About...", delegate
            {
                MessageBox.Show(this, m_App.AboutProductName + "\nVersion " + m_App.ApplicationVersion, m_App.AboutTitle);
            });

            // The menu is added after the split container, so it docks first at the top and the
            // split fills the area below it.
            MainMenuStrip = m_Menu;
            Controls.Add(m_Menu);
        }

        /// <summary>
        /// The start sequence: the application module, its console, workers and progress dialog,
        /// then the modules named in the application XML and the engine.
        /// </summary>
        public void Start(string[] args)
        {
            m_Arguments = args;
            new Pelmemex.VelnoRia.Logging.Log();
            m_App = new VelnoRiaApplication();
            // Console, workers and progress dialog are handed over before InitModule and
            // InitializeConsole run, so module initialisation can already build the tree and menus
            // through this console.
            m_App.AddConsoleInterface(this);
            m_App.AddProgressBarWorker(m_LongWorker);
            m_App.AddProgressDialog(m_ProgressDialog);
            m_App.AddShortTaskProgress(m_ShortWorker);
            m_App.InitModule();
            m_App.InitializeConsole(args);
            m_App.Engine.InitializeEngine();
            m_App.FileOpenComplete += OnFileOpenComplete;

            // Lets other modules ask the window to open or close a file through the EventHub
            // rather than calling it directly.
            EventHub.AddHandler(FrameworkEvent.FileOpen, new OpenFileEvent(OnEventHubFileOpen));
            EventHub.AddHandler(FrameworkEvent.CloseOpenFile, new EventHubEvent(OnEventHubCloseFile));

            // SaveSettings is switched on before the stored list is loaded.
            m_RecentFiles.SaveSettings = true;
            m_RecentFiles.LoadComponentSettings();

            // Selecting the root runs the BeforeSelect/AfterSelect handlers and fills the view and
            // task panels for the first time.
            m_Tree.SelectedNode = m_Tree.Nodes[0];

            // SplashBitmapPath is read here, after module initialisation, so it must be set during
            // that initialisation to take effect.
            if (File.Exists(SplashBitmapPath))
            {
                m_Splash = new Form();
                m_Splash.FormBorderStyle = FormBorderStyle.None;
                m_Splash.StartPosition = FormStartPosition.CenterScreen;
                m_Splash.BackgroundImage = Image.FromFile(SplashBitmapPath);
                m_Splash.ClientSize = m_Splash.BackgroundImage.Size;
                m_Splash.Show();
                // Update paints the splash immediately, because Start runs before Application.Run
                // starts the message loop. OnShown closes it.
                m_Splash.Update();
            }
            Shown += OnShown;
        }

        /// <summary>
        /// Called after Application.Run returns. It closes any file before unloading the module,
        /// then shuts down the engine and disposes the module and the recent-files provider.
        /// </summary>
        public void Shutdown()
        {
            m_App.OnFileClose();
            m_App.UninitModule();
            m_App.Engine.DeinitializeEngine();
            m_App.Dispose();
            m_RecentFiles.Dispose();
        }

        public VelnoRiaApplication ApplicationModule
        {
            get { return m_App; }
        }

        public string FileName
        {
            get { return m_szFileName; }
        }

        /// <summary>
        /// Opens a chip run in the background; FileOpenComplete ends it. An open file is closed first.
        /// </summary>
        public void OpenFile(string szFileName)
        {
            // Only one file is open at a time, so the current file is closed before a new open
            // starts.
            if (m_szFileName != null)
            {
                CloseFile();
            }
            m_szOpeningFile = szFileName;
            // A false return means the module did not start an open, so no progress dialog is
            // shown and no completion is expected. Show(this) is modeless, which keeps the UI
            // thread free to receive the completion.
            if (m_App.OnFileOpen(szFileName))
            {
                m_ProgressDialog.SetProgress(0, "Opening " + Path.GetFileName(szFileName));
                m_ProgressDialog.Show(this);
            }
        }

        public void CloseFile()
        {
            // Selecting the root first lets the current view veto or deactivate through
            // BeforeSelect. Only then does the module close the file and the child nodes get
            // removed.
            m_Tree.SelectedNode = m_Tree.Nodes[0];
            m_App.OnFileClose();
            m_Tree.Nodes[0].Nodes.Clear();
            m_App.ChangeRootNameToOriginal();
            m_szFileName = null;
            Text = ApplicationTitle;
            // After the reselection above, ActiveView is the root node's module, which is asked to
            // refresh its dashboard.
            IPublishingView root = ActiveView as IPublishingView;
            if (root != null)
            {
                root.UpdateDashboard();
            }
        }

        /// <summary>
        /// Only the first command-line argument is opened. Any further arguments are ignored.
        /// </summary>
        private void OnShown(object sender, EventArgs e)
        {
            if (m_Splash != null)
            {
                m_Splash.Close();
            }
            if (m_Arguments != null && m_Arguments.Length > 0)
            {
                OpenFile(m_Arguments[0]);
            }
        }

        private void OnFileOpenComplete(object sender, EventArgs ea)
        {
            m_ProgressDialog.Hide();
            // The completion event is expected to carry RunWorkerCompletedEventArgs. Any other
            // type throws InvalidCastException here.
            RunWorkerCompletedEventArgs e = (RunWorkerCompletedEventArgs)ea;
            // An exception's message comes first, otherwise a string Result. A null or non-string
            // Result counts as success.
            string szError = (e.Error != null) ? e.Error.Message : e.Result as string;
            if (szError != null)
            {
                // On failure the module closes whatever was partly opened, and m_szFileName stays
                // null.
                m_App.OnFileClose();
                MessageBox.Show(this, szError, ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Success commits the pending name, records it in the recent list, shows it in the
            // title and expands the root so the run's nodes are visible.
            m_szFileName = m_szOpeningFile;
            m_RecentFiles.Add(m_szFileName);
            Text = ApplicationTitle + " - " + m_szFileName;
            m_App.FileOpenCompletedMessage();
            m_Tree.Nodes[0].Expand();
        }

        private void OnEventHubFileOpen(object sender, EventArg<string> e)
        {
            OpenFile(e.Data);
        }

        private void OnEventHubCloseFile(object sender, EventArgs e)
        {
            CloseFile();
        }

        #region Tree and view area

        /// <summary>
        /// Null when nothing is selected or the selected node's Tag is not a ModuleInstance.
        /// </summary>
        private object ActiveView
        {
            get
            {
                ModuleInstance mi = (m_Tree.SelectedNode == null) ? null : m_Tree.SelectedNode.Tag as ModuleInstance;
                return (mi == null) ? null : mi.ModuleObject;
            }
        }

        /// <summary>
        /// The veto applies only when the current view implements IViewChange and the target node
        /// carries a module. The view receives the target module's GUID and cancels by returning
        /// false.
        /// </summary>
        private void OnTreeBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            ModuleInstance next = e.Node.Tag as ModuleInstance;
            IViewChange change = ActiveView as IViewChange;
            if (change != null && next != null && !change.BeforeChange(ModuleUtility.ModuleGUID(next.ModuleObject)))
            {
                e.Cancel = true;
                return;
            }
            // ViewChanging fires before the current view is made inactive. It also fires for
            // targets without a module, since those skip the veto.
            EventHub.Fire(this, FrameworkEvent.ViewChanging, EventArgs.Empty);
            IViewModule view = ActiveView as IViewModule;
            if (view != null)
            {
                view.MakeViewInactive();
            }
        }

        /// <summary>
        /// The view panel gets the node module's control, or is emptied for a node without a
        /// module. The task panel always takes whatever control UpdateTaskPanel returns for this
        /// selection.
        /// </summary>
        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            ModuleInstance mi = e.Node.Tag as ModuleInstance;
            ShowIn(m_ViewPanel, (mi == null) ? null : mi.ViewUserControl);
            ShowIn(m_TaskPanel, m_App.UpdateTaskPanel(e));
            if (mi != null && mi.ViewModuleInterface != null)
            {
                mi.ViewModuleInterface.MakeViewActive();
            }

            List<VelnoRiaToolbar> toolbars = new List<VelnoRiaToolbar>();
            IPublishTopLevelButtons buttons = ActiveView as IPublishTopLevelButtons;
            if (buttons != null && buttons.VelnoRiaToolbars != null)
            {
                toolbars.AddRange(buttons.VelnoRiaToolbars);
            }
            if (UpdateContextMenuForViewModules != null)
            {
                UpdateContextMenuForViewModules(this, toolbars);
            }
        }

        /// <summary>
        /// Controls.Clear removes the previous control without disposing it, so module views can be
        /// shown again later.
        /// </summary>
        private static void ShowIn(Panel panel, Control control)
        {
            panel.Controls.Clear();
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                panel.Controls.Add(control);
            }
        }

        /// <summary>
        /// Depth-first, parent before children, with exact Text comparison. With duplicate texts,
        /// the first node met in this order wins.
        /// </summary>
        private TreeNode FindNode(TreeNodeCollection nodes, string szText)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Text == szText)
                {
                    return node;
                }
                TreeNode found = FindNode(node.Nodes, szText);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion

        #region File menu

        /// <summary>
        /// Public so it can be reached from outside the form as well as from File &gt; Open.
        /// </summary>
        public void OnOpenFileBridge(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = FileFilter;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    OpenFile(dlg.FileName);
                }
            }
        }

        public void OnCreateNewFileBridge(object sender, EventArgs e)
        {
            m_App.OnFileNew();
        }

        /// <summary>
        /// The chosen names go to the module as a list. m_szFileName and the title are not changed
        /// here.
        /// </summary>
        private void OnOpenMultiple(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = FileFilter;
                dlg.Multiselect = true;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    ((IOpenMultipleFiles)m_App).OnMultipleFilesOpen(new List<string>(dlg.FileNames));
                }
            }
        }

        /// <summary>
        /// A null or empty name from the module means nothing was saved, so the current name, title
        /// and recent list stay as they were.
        /// </summary>
        private void OnSaveAs(object sender, EventArgs e)
        {
            string szFileName = m_App.OnFileSaveAs();
            if (!string.IsNullOrEmpty(szFileName))
            {
                m_szFileName = szFileName;
                m_RecentFiles.Add(szFileName);
                Text = ApplicationTitle + " - " + m_szFileName;
            }
        }

        /// <summary>
        /// The module may change the name through ref. On true, the converted file is reopened with
        /// OpenFile, which closes the current one first.
        /// </summary>
        private void OnConvertToMoreSample(object sender, EventArgs e)
        {
            string szFileName = m_szFileName;
            if (((IConvertToMoreSample)m_App).OnConvertToMoreSample(ref szFileName))
            {
                OpenFile(szFileName);
            }
        }

        private void OnSaveToEndPoint(object sender, EventArgs e)
        {
            string szFileName = m_szFileName;
            if (((IConvertToEndPoint)m_App).OnConvertToEndPoint(ref szFileName))
            {
                OpenFile(szFileName);
            }
        }

        /// <summary>
        /// The submenu is rebuilt from the provider each time it opens. szFile is a per-iteration
        /// copy so each click delegate captures its own name.
        /// </summary>
        private void OnRecentFilesOpening(object sender, EventArgs e)
        {
            m_RecentMenu.DropDownItems.Clear();
            foreach (string szFileName in m_RecentFiles.Filenames)
            {
                string szFile = szFileName;
                // The provider is told of the click before the file opens. The name is added again
                // only when OnFileOpenComplete succeeds.
                AddItem(m_RecentMenu, szFile, delegate
                {
                    m_RecentFiles.OnRecentFilesItemClick(this, new RecentFilesItemClickEventArgs(szFile));
                    OpenFile(szFile);
                });
            }
        }

        /// <summary>
        /// The current name is passed by value. OpenFile's own CloseFile sets the field to null,
        /// but the parameter still holds the name to reopen.
        /// </summary>
        public void ReloadChipRun()
        {
            if (m_szFileName != null)
            {
                OpenFile(m_szFileName);
            }
        }

        #endregion

        #region Edit menu

        /// <summary>
        /// Undo and Redo, then the toolbar items of the active view marked for the Edit menu.
        /// </summary>
        public void UpdateEditMenu()
        {
            // Rebuilt on every opening of Edit. Undo and Redo always come first, followed by
            // attributed toolbar items.
            m_EditMenu.DropDownItems.Clear();
            // The m_App null check lets this run before Start has created the module.
            IUndoRedoCall undo = (m_App == null) ? null : m_App.Controller as IUndoRedoCall;
            bool bUndo = undo != null && m_App.SupportsUndoRedo();
            // Enabled only when the controller supports undo, the module allows it and the memento
            // has entries. For example, CountUndo 0 leaves Undo disabled, so its delegate is never
            // clicked while undo is null.
            AddItem(m_EditMenu, "&Undo", delegate { undo.UndoCall(); }).Enabled = bUndo && undo.UndoMemento.CountUndo > 0;
            AddItem(m_EditMenu, "&Redo", delegate { undo.RedoCall(); }).Enabled = bUndo && undo.UndoMemento.CountRedo > 0;

            foreach (object view in EditMenuViews())
            {
                // Public and non-public instance fields of the view's runtime type are scanned.
                // GetFields does not return private fields declared in base classes.
                foreach (FieldInfo field in view.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ViewModuleToolbar2EditMenuAttribute attr = Attribute.GetCustomAttribute(field, typeof(ViewModuleToolbar2EditMenuAttribute)) as ViewModuleToolbar2EditMenuAttribute;
                    VelnoRiaToolbar toolbar = field.GetValue(view) as VelnoRiaToolbar;
                    // A field needs the attribute, must currently hold a VelnoRiaToolbar, and must
                    // have IsShowInEdit set.
                    if (attr == null || toolbar == null || !attr.IsShowInEdit)
                    {
                        continue;
                    }
                    // The Guid is copied so each menu item's delegate keeps its own value for
                    // EditContextMenuItemClick.
                    string szGuid = attr.Guid;
                    ToolStripMenuItem item = AddItem(m_EditMenu, toolbar.Caption, delegate { EditContextMenuItemClick(szGuid); });
                    // Enabled state and image are copied when the menu is built, not tracked
                    // afterwards.
                    item.Enabled = toolbar.Enabled;
                    item.Image = toolbar.Image;
                }
            }
        }

        /// <summary>
        /// Calls, by name, the handler of the active view's toolbar item whose attribute has this Guid.
        /// </summary>
        public void EditContextMenuItemClick(string szGuid)
        {
            // Views are searched in EditMenuViews order and the first field whose attribute Guid
            // matches wins. IsShowInEdit is not checked here.
            foreach (object view in EditMenuViews())
            {
                foreach (FieldInfo field in view.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ViewModuleToolbar2EditMenuAttribute attr = Attribute.GetCustomAttribute(field, typeof(ViewModuleToolbar2EditMenuAttribute)) as ViewModuleToolbar2EditMenuAttribute;
                    if (attr != null && attr.Guid == szGuid)
                    {
                        // The handler is found by the name in attr.EventHandler on the view's
                        // type. It receives the field's current value as sender and
                        // EventArgs.Empty.
                        MethodInfo handler = view.GetType().GetMethod(attr.EventHandler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        handler.Invoke(view, new object[] { field.GetValue(view), EventArgs.Empty });
                        return;
                    }
                }
            }
        }

        // the active view and, for a split viewer, its active primary view
        private List<object> EditMenuViews()
        {
            // The outer view comes first, so its fields take precedence over the split viewer's
            // primary view when Guids collide.
            List<object> views = new List<object>();
            object view = ActiveView;
            if (view != null)
            {
                views.Add(view);
                ISplitViewer split = view as ISplitViewer;
                if (split != null && split.GetActivePrimaryView() != null)
                {
                    views.Add(split.GetActivePrimaryView());
                }
            }
            return views;
        }

        #endregion

        #region Tools, Reports and application menus

        /// <summary>
        /// Path.Combine returns szPath unchanged when it is rooted, so an absolute path is started
        /// as given.
        /// </summary>
        public void CreateAndAttachToolsMenuItem(int nID, string szName, string szPath)
        {
            // a relative path is taken from the program's folder
            AddItem(m_ToolsMenu, szName, delegate { System.Diagnostics.Process.Start(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), szPath)); });
        }

        /// <summary>
        /// Each call adds another DropDownOpening handler to Tools. The item is enabled only while
        /// GetToolSingleton returns an object for its name.
        /// </summary>
        public void CreateAndAttachToolsMenuItemForExternalSingleton(int nID, string szName, string szPath)
        {
            ToolStripMenuItem item = AddItem(m_ToolsMenu, szName, delegate { m_App.GetToolSingleton(szName).ShowToolDialog(); });
            m_ToolsMenu.DropDownOpening += delegate { item.Enabled = m_App.GetToolSingleton(szName) != null; };
        }

        /// <summary>
        /// Available hides the item completely when the module reports the report as not visible.
        /// Enabled greys it out.
        /// </summary>
        public void CreateAndAttachReportMenuItem(int nID, string szName)
        {
            ToolStripMenuItem item = AddItem(m_ReportsMenu, szName, delegate { m_App.OnCreateReport(nID); });
            m_ReportsMenu.DropDownOpening += delegate
            {
                item.Available = m_App.IsReportVisible(nID);
                item.Enabled = m_App.IsReportEnable(nID);
            };
        }

        /// <summary>
        /// Each group is inserted after the top-level menu named by InsertAfter, or appended when
        /// none matches. With File, Edit, View, Tools, Reports, Help, an anchor of Tools (index 3)
        /// inserts at 4, before Reports; a later group naming the same anchor lands before the
        /// earlier one.
        /// </summary>
        public void CreateAndAttachApplicationMenuItems(Collection<AppMenuGroup> arMenuGroups)
        {
            foreach (AppMenuGroup group in arMenuGroups)
            {
                ToolStripMenuItem menu = new ToolStripMenuItem(group.Name);
                AddAppMenuItems(menu, group.MenuItems);
                ToolStripItem after = FindMenu(group.InsertAfter);
                m_Menu.Items.Insert((after == null) ? m_Menu.Items.Count : m_Menu.Items.IndexOf(after) + 1, menu);
            }
        }

        /// <summary>
        /// Items with children become submenus without click handlers. Only leaves fire
        /// AppMenuItemClicked and take part in update queries.
        /// </summary>
        private void AddAppMenuItems(ToolStripMenuItem parent, List<AppMenuItem> items)
        {
            foreach (AppMenuItem appItem in items)
            {
                int nID = appItem.ID;
                string szCaption = appItem.Name;
                ToolStripMenuItem item = AddItem(parent, szCaption, null);
                if (appItem.MenuItems.Count > 0)
                {
                    AddAppMenuItems(item, appItem.MenuItems);
                    continue;
                }
                // ID and caption come from locals copied per item, so each delegate reports its
                // own item.
                item.Click += delegate { EventHub.Fire(this, FrameworkEvent.AppMenuItemClicked, new AppMenuItemClickedEventArgs(nID, szCaption)); };
                parent.DropDownOpening += delegate
                {
                    // Enable starts true, and subscribers to AppMenuItemUpdate may set it false
                    // before it is applied.
                    AppMenuItemUpdateEventArgs update = new AppMenuItemUpdateEventArgs(nID, szCaption);
                    update.Enable = true;
                    EventHub.Fire(this, FrameworkEvent.AppMenuItemUpdate, update);
                    item.Enabled = update.Enable;
                };
            }
        }

        /// <summary>
        /// Only top-level menus are searched, by text without ampersands.
        /// </summary>
        public void ShowApplicationMenu(string menuName, bool show)
        {
            ToolStripItem menu = FindMenu(menuName);
            if (menu != null)
            {
                menu.Available = show;
            }
        }

        /// <summary>
        /// Ampersands are stripped, so "&amp;File" matches "File". The first matching item is
        /// returned.
        /// </summary>
        private ToolStripItem FindMenu(string szName)
        {
            foreach (ToolStripItem item in m_Menu.Items)
            {
                if (item.Text.Replace("&", "") == szName)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// File > Export: the engine's export types, the barcode as name, the folder chosen in the
        /// options (the run's folder by default); ExportCSV runs the post-export command.
        /// </summary>
        private void OnExport(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                int nDefault;
                dlg.Filter = m_App.ExportOptions(out nDefault);
                dlg.FilterIndex = nDefault;
                dlg.FileName = m_App.DefaultExportFileName();
                Pelmemex.VelnoRia.Common.ExportDataPrefs prefs = new Pelmemex.VelnoRia.Common.ExportDataPrefs();
                // Export is enabled only with a file open, so m_szFileName is set here. A relative
                // name resolves against the current directory.
                dlg.InitialDirectory = prefs.UserDefined ? prefs.ExportUserPath : Path.GetDirectoryName(Path.GetFullPath(m_szFileName));
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // The chosen filter index tells the module which export type was selected. Any
                    // exception is shown as an error box and the dialog simply closes.
                    m_App.ExportCSV(m_szFileName, dlg.FileName, dlg.FilterIndex);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The options dialog: one tab per page of GetOptionsDialogPages. OK and Apply hand over to
        /// the pages, which keep their values (the registry); a page that refuses OK keeps the
        /// dialog open on its tab.
        /// </summary>
        private void OnOptions(object sender, EventArgs e)
        {
            ArrayList pages;
            m_App.GetOptionsDialogPages(false, out pages);
            using (Form dlg = new Form())
            {
                TabControl tabs = new TabControl();
                tabs.Dock = DockStyle.Fill;
                FlowLayoutPanel buttons = new FlowLayoutPanel();
                buttons.Dock = DockStyle.Bottom;
                buttons.FlowDirection = FlowDirection.RightToLeft;
                buttons.Height = 34;
                Button ok = new Button();
                ok.Text = "OK";
                Button cancel = new Button();
                cancel.Text = "Cancel";
                // Cancel closes the dialog through its DialogResult. OK has none set, so the
                // dialog closes only when its click handler assigns dlg.DialogResult.
                cancel.DialogResult = DialogResult.Cancel;
                Button apply = new Button();
                apply.Text = "&Apply";
                apply.Enabled = false;
                // With RightToLeft flow the first-added button sits rightmost, so the row reads
                // OK, Cancel, Apply from left to right.
                buttons.Controls.AddRange(new Control[] { apply, cancel, ok });
                dlg.Text = "Options";
                dlg.Size = new Size(640, 520);
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.Controls.Add(tabs);
                dlg.Controls.Add(buttons);
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                foreach (IOptionsDialogPage page in pages)
                {
                    TabPage tab = new TabPage(page.Label());
                    ((Control)page).Dock = DockStyle.Fill;
                    tab.Controls.Add((Control)page);
                    tabs.TabPages.Add(tab);
                    // Any change on any page enables Apply.
                    page.PageChangedEvent += delegate { apply.Enabled = true; };
                    IAccessOptionsDialog access = page as IAccessOptionsDialog;
                    if (access != null)
                    {
                        access.MainDialog = dlg;
                    }
                }
                ok.Click += delegate
                {
                    // Pages are asked in order. Tab i holds page i because tabs were added in the
                    // same order, so the first refusal selects that page's tab and leaves the
                    // dialog open.
                    for (int i = 0; i < pages.Count; i++)
                    {
                        if (((IOptionsDialogPage)pages[i]).OnButtonOK() != DialogResult.OK)
                        {
                            tabs.SelectedIndex = i;
                            return;
                        }
                    }
                    dlg.DialogResult = DialogResult.OK;
                };
                apply.Click += delegate
                {
                    // Apply stays enabled if any page reports it could not apply its values.
                    bool bApplied = true;
                    foreach (IOptionsDialogPage page in pages)
                    {
                        bApplied &= page.OnButtonApply();
                    }
                    apply.Enabled = !bApplied;
                };
                // Cancel, Escape or closing the window all give a result other than OK, and then
                // every page gets OnButtonCancel.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    foreach (IOptionsDialogPage page in pages)
                    {
                        page.OnButtonCancel();
                    }
                }
            }
        }

        private void OnUserGuide(object sender, EventArgs e)
        {
            // The guide file name from the module is resolved against the program's folder, and an
            // existing file is started so the shell opens it.
            string szPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), m_App.GetUserGuideFileName());
            if (File.Exists(szPath))
            {
                System.Diagnostics.Process.Start(szPath);
            }
            else
            {
                MessageBox.Show(this, szPath + " was not found.", ApplicationTitle);
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Returns 0 when a node with this text exists and -1 otherwise. A veto in BeforeSelect
        /// leaves the old selection but still returns 0.
        /// </summary>
        public int ChangeTreeNode(string szTreeNodeName)
        {
            TreeNode node = FindNode(m_Tree.Nodes, szTreeNodeName);
            if (node == null)
            {
                return -1;
            }
            m_Tree.SelectedNode = node;
            return 0;
        }

        /// <summary>
        /// After selection, a view implementing IViewNavigation gets the module GUID when one is
        /// given. Otherwise a view implementing IAcceptViewNavigationData gets non-null data, and
        /// in any other case nothing is passed on.
        /// </summary>
        public int ChangeTreeNode(string szTreeNodeName, string szModuleGUID, object objData)
        {
            if (ChangeTreeNode(szTreeNodeName) != 0)
            {
                return -1;
            }
            IViewNavigation navigation = ActiveView as IViewNavigation;
            IAcceptViewNavigationData accept = ActiveView as IAcceptViewNavigationData;
            if (navigation != null && !string.IsNullOrEmpty(szModuleGUID))
            {
                navigation.SetViewActiveByModuleID(szModuleGUID, objData);
            }
            else if (accept != null && objData != null)
            {
                accept.AcceptViewNavigationData(objData);
            }
            return 0;
        }

        #endregion

        #region IConsole properties

        public TreeView TreeView { get { return m_Tree; } }
        /// <summary>
        /// Setting the title also resets the window caption, dropping any file name shown after it.
        /// </summary>
        public string ApplicationTitle { get { return m_szTitle; } set { m_szTitle = Text = value; } }
        public string ExplorerTitle { get { return m_ExplorerTitle.Text; } set { m_ExplorerTitle.Text = value; } }
        public string FileFilter { get; set; }
        public Icon ApplicationIcon { set { Icon = value; } }
        public BackgroundWorker ProgresBarShortTask { get { return m_ShortWorker; } }
        public BackgroundWorker ProgresBarLongTask { get { return m_LongWorker; } }
        public Cursor ApplicationCursor { get { return Cursor; } set { Cursor = value; } }
        /// <summary>
        /// Available hides the item rather than disabling it. The same holds for the two properties
        /// below.
        /// </summary>
        public bool ShowOpenMultipleFileMenuItem { get { return m_OpenMultipleItem.Available; } set { m_OpenMultipleItem.Available = value; } }
        public bool ShowConvertToMoreSampleFileMenuItem { get { return m_ConvertToMoreSampleItem.Available; } set { m_ConvertToMoreSampleItem.Available = value; } }
        public bool ShowSaveToEndPointFileMenuItem { get { return m_SaveToEndPointItem.Available; } set { m_SaveToEndPointItem.Available = value; } }
        public string SplashBitmapPath { get; set; }

        #endregion

        private ToolStripMenuItem AddMenu(string szText)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(szText);
            m_Menu.Items.Add(menu);
            return menu;
        }

        /// <summary>
        /// A null onClick adds no handler, which is how submenu parents such as Recent Files are
        /// created.
        /// </summary>
        private static ToolStripMenuItem AddItem(ToolStripMenuItem parent, string szText, EventHandler onClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(szText);
            if (onClick != null)
            {
                item.Click += onClick;
            }
            parent.DropDownItems.Add(item);
            return item;
        }
    }

    /// <summary>
    /// Shown while a chip run opens in the background.
    /// </summary>
    public class ProgressDialog : Form
    {
        /// <summary>
        /// The bar starts as a marquee until a positive percentage arrives.
        /// </summary>
        private ProgressBar m_Bar = new ProgressBar();
        private Label m_Text = new Label();

        public ProgressDialog()
        {
            Text = "Please wait";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 70);
            m_Bar.Dock = DockStyle.Bottom;
            m_Bar.Style = ProgressBarStyle.Marquee;
            m_Text.Dock = DockStyle.Fill;
            Controls.Add(m_Text);
            Controls.Add(m_Bar);
        }

        /// <summary>
        /// A zero or negative percent leaves the bar's style and value unchanged. A positive one
        /// switches to a continuous bar and is capped, so 150 shows as 100. A null text keeps the
        /// current label.
        /// </summary>
        public void SetProgress(int nPercent, string szText)
        {
            if (nPercent > 0)
            {
                m_Bar.Style = ProgressBarStyle.Continuous;
                m_Bar.Value = Math.Min(nPercent, 100);
            }
            if (szText != null)
            {
                m_Text.Text = szText;
            }
        }
    }
}
