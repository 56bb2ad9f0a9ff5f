/*
 * Hosts the application shell: it reads the application XML, loads engine, controller, view and
 * task modules through the module registry, and builds a DataTree of module instances that it
 * mirrors into the console's TreeView. The host first supplies console, progress worker and dialog
 * through the Add methods, then InitializeConsole loads modules in a fixed order (engine,
 * controller, view list, task list, root view) and creates the top TreeView node. Opening a file
 * runs the engine load on a BackgroundWorker; on success AddTreeNode expands the XML tree
 * definitions into coupled view and task instances and rebuilds the TreeView. Closing a file
 * decouples, deletes and untracks every instance below the root, and structure-change events
 * re-check removable views against the engine.
 */
#region NameSpaces

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

using Pelmemex.VelnoRia.Common;

using ModuleManagement;
using ModuleManagement.Interfaces;
using ModuleManagement.AppXmlReader;
using System.Xml.Serialization;
using System.Xml;

using Pelmemex.VelnoRia;

#endregion

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// Tree nodes refer to instances only by their ModuleInstanceID string, so every lookup goes
    /// through the tracked instance list. Engine and controller are single instances and must be
    /// loaded before any view or task is coupled, since coupling dereferences both.
    /// </summary>
    public class UIApplication : IApplicationModule, IApplicationModuleFile, IDisposable, IManageToolSingletons, IFrameworkInit
    {
        #region Private member

        /// <summary>
        /// Raised by m_BackgroundWorker_RunWorkerCompleted with the worker's completion arguments,
        /// so subscribers attached through FileOpenComplete can read the error text placed in
        /// Result.
        /// </summary>
        protected virtual event EventHandler fileOpenComplete;

        /// <summary>
        /// Counts progress-timer ticks during a file open; UpdateFileOpenProgressDialog increments
        /// it and the completion handler resets it to zero.
        /// </summary>
        protected int   m_nNumOfUpdateFileOpenProgressDialogCalled;
        /// <summary>
        /// True only while OnLoadChipRunFileBackground is inside the engine load; read and written
        /// under sync_obj because the worker thread sets it while UpdateProgressDialog reads it.
        /// </summary>
        private bool    m_bFileOpenInProgress;

        /// <summary>
        /// Lock guarding m_bFileOpenInProgress and the removal of the worker's DoWork and
        /// RunWorkerCompleted handlers.
        /// </summary>
        protected object sync_obj = new object();
        protected string m_szNewFilePath; 
        
        /// <summary>
        /// Root view item and instance from LoadRootViewModule; the instance's ID is the Data of
        /// treeModuleTreeRoot, and its view is asked to update the dashboard after a file loads.
        /// </summary>
        protected ModuleItem m_RootViewModuleItem;
        protected ModuleInstance m_RootModuleInstance;
        
        /// <summary>
        /// Engine item and instance; the engine interface is handed to the controller and to every
        /// view and task on coupling, so it has to be loaded first.
        /// </summary>
        protected ModuleItem m_EngineModuleItem;
        protected ModuleInstance m_EngineModuleInstance;

        /// <summary>
        /// Controller instance; coupling subscribes views and tasks to its events, so every Couple
        /// and Decouple method dereferences it.
        /// </summary>
        protected ModuleItem m_ControllerModuleItem;
        protected ModuleInstance m_ControllerModuleInstance;

        /// <summary>
        /// Registry items for the view and task modules named in the XML;
        /// FindModuleByGuidAndCreateInstance searches views first, then tasks, and creates a new
        /// instance from the matching item on every call.
        /// </summary>
        protected List<ModuleItem> m_ViewModuleItemList;
        protected List<ModuleItem> m_TaskModuleItemList;

        /// <summary>
        /// The manager creates instances; the registry is queried with filters that each Load
        /// method clears and sets again before use.
        /// </summary>
        protected ModuleManager        m_ModuleManager;
        protected ModuleRegistry       m_ModuleRegistry;
        /// <summary>
        /// Reader for the application XML, the source of titles, icons, module targets, tree
        /// definitions, menu items and config algorithm names.
        /// </summary>
        protected VelnoRiaAppXmlReader  m_bxr;
        protected IConsole             m_Console;
        /// <summary>
        /// Supplied by the host through AddProgressBarWorker, AddProgressDialog and
        /// AddShortTaskProgress; the main worker runs the file load, and the controller receives
        /// the worker and dialog when it loads.
        /// </summary>
        protected BackgroundWorker     m_BackgroundWorker;
        protected Form                 m_ProgressDialog;
        protected BackgroundWorker     m_BackgroundWorkerShortTask;
        /// <summary>
        /// Result of the last engine LoadFile; zero means success, and the start value of -1 counts
        /// as a failed load, so no tree is built before a successful open.
        /// </summary>
        protected int                  m_nError = -1;

        /// <summary>
        /// Windows Forms timer, ticking on the UI thread every 2000 ms during a file open; its Tick
        /// handler is attached in OnFileOpen and detached on completion.
        /// </summary>
        protected Timer                m_Timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Default title; InitializeConsole replaces it with the XML application name when one is
        /// given, and it captions the invalid-file message.
        /// </summary>
        protected string               m_szApplicationTitle = Application.ProductName;
        /// <summary>
        /// Filter in the file dialog format of description|pattern pairs, exposed through
        /// FileDialogFilter and passed to the console.
        /// </summary>
        protected string               m_szFileDialogFilter = "bml files (*.bml)|*.bml|All files (*.*)|*.*";
        protected string               m_szChipExplorer     = "Chip Explorer";

        // Tool singletons list
        protected List<IToolSingleton> m_listToolSingletons;

        /// <summary>
        /// Navigation history; replaced by a fresh memento on every file close.
        /// </summary>
        protected ViewNavigationMemento m_navigationMemento;

        /// <summary>
        /// Read once from the XML in the constructor and exposed as AttributeIncrementName.
        /// </summary>
        protected string m_attribteIncrementName = string.Empty;

        /// <summary>
        /// Alias of the engine interface set by LoadEngineModule; used for attribute node text
        /// lookups and exposed through Engine.
        /// </summary>
        protected IEngineModule m_Engine; // new pattern for engine:

        // this is to keep track of modules created for garbage collection hack
        private DataTree treeModuleTreeRoot;
        /// <summary>
        /// Every view and task instance created by CreateInstanceByModuleItem or
        /// FindModuleByGuidAndCreateInstance; CleanTreeBranch removes entries as it deletes them.
        /// treeModuleTreeRoot holds an instance ID as each node's Data and keys such as
        /// displayName, displayIcon, displayInTree, taskInstanceID, nodeDefinition and viewRemoved
        /// in each DataTable.
        /// </summary>
        private List<ModuleInstance> arModulesCreated = new List<ModuleInstance>();

        #endregion

        /// <summary>
        /// Prepares module management and reads the XML; the registry is refreshed here so the Load
        /// methods can filter it later, and RegistryAccess.ApplicationKey is assigned from the XML
        /// at construction time.
        /// </summary>
        public UIApplication()
        {
            // Initialize members
            m_ModuleManager  = new ModuleManager();

            m_ModuleRegistry = new ModuleRegistry();
            m_ModuleRegistry.RefreshData();

            #region Read App Xml

            // derives the location and name of the application xml based on the name of the application file
            string szPath     = Application.ExecutablePath;
            szPath            = ModuleUtility.GetNameWithoutExtension(szPath);
            szPath           += ".App.xml";

            m_bxr = new VelnoRiaAppXmlReader(szPath);

            #endregion

            // Empty lists filled later by InitializeConsole through LoadViewModuleToList and
            // LoadTaskModuleToList, and by AddToolSingleton.
            m_ViewModuleItemList = new List<ModuleItem>();
            m_TaskModuleItemList = new List<ModuleItem>();
            m_listToolSingletons = new List<IToolSingleton>();
            
            m_attribteIncrementName = m_bxr.GetAttributeIncrementName();

            RegistryAccess.ApplicationKey = m_bxr.GetRegistryKey();

            m_navigationMemento = new ViewNavigationMemento();
        }

        #region Interface Implementation for IApplicationModule

        /// <summary>
        /// A null argument leaves any console already set in place; the result tells whether a
        /// console is available afterwards, so a later call with null still returns true once one
        /// was set.
        /// </summary>
        public virtual bool AddConsoleInterface(IConsole console)
        {
            if (console != null)
            {
                m_Console = console;
            }

            if (m_Console == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Rejects null and keeps the previous worker; the worker should be set before
        /// InitializeConsole, because LoadControllerModule passes it on and OnFileOpen runs the
        /// load on it.
        /// </summary>
        public virtual bool AddProgressBarWorker(BackgroundWorker backgroundWorkerProgress)
        {
            if (backgroundWorkerProgress == null)
            {
                return false;
            }

            m_BackgroundWorker = backgroundWorkerProgress;

            return true;
        }

        /// <summary>
        /// Accepts null and always returns true; the dialog is forwarded to the controller when it
        /// loads.
        /// </summary>
        public virtual bool AddProgressDialog(Form form)
        {
            m_ProgressDialog = form;

            return true;
        }

        /// <summary>
        /// Stores the short-task worker, rejecting null and leaving any previous one in place.
        /// </summary>
        public virtual bool AddShortTaskProgress(BackgroundWorker backgroundWorkerShortTask)
        {
            if (backgroundWorkerShortTask == null)
            {
                return false;
            }

            m_BackgroundWorkerShortTask = backgroundWorkerShortTask;

            return true;
        }

        /// <summary>
        /// Updates the tree in response to changes that may have occurred in the app view structure.
        /// Only node whose removable key has changed is updated.
        /// Returns an indication as to whether or not anything was updated.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="thisNode"></param>
        /// <returns></returns>
        private bool UpdateDisplayTreeRemovableNodes(DataTree parentNode, DataTree thisNode)
        {
            // True if this node or any descendant was swapped, which tells the caller to rebuild
            // the TreeView.
            bool anyChanges = false;
            // safeguard.
            if (thisNode == null)
                return anyChanges;

            // Only nodes built with a removal key carry a nodeDefinition, both live view nodes and
            // placeholders, so other nodes are passed over and only their children are visited.
            ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlTreeNodeDefinition nodeDef = thisNode.DataTableItem("nodeDefinition") as ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlTreeNodeDefinition;
            if (nodeDef != null && !string.IsNullOrEmpty(nodeDef.RemovalKey))
                {
                // assume a bool and see if valueremoved...if we find otherwise... we do nothing.
                object retVal;
                // The engine answers the Can View Be Removed query for the node's removal key; a
                // null answer leaves the node as it is.
                m_EngineModuleInstance.EngineModuleInterface.GetDataAt("Can View Be Removed", nodeDef.RemovalKey, ModuleUtility.ModuleGUID(this), out retVal);
                if (retVal != null)
                {
                    // we can get a view removal.... if the attribute or anything else has changed, a view
                    // is either enabled or disabled.
                    // so there are two cases here, 
                    // 1) this instance used to be removed and now it isn't
                    // 2) this instance used to exist but is now removed.
                    bool retValBool = (bool)retVal;      // true is removed false is not removed
                    // A placeholder node carries viewRemoved, so its presence marks the node's
                    // current state; of the four combinations with the engine's answer only the
                    // two mismatches act.
                    bool removedVal = (thisNode.DataTableItem("viewRemoved")!=null);// true is removed, false is not removed.

                    // has there been a change ?
                    if (retValBool != removedVal)
                    {
                        anyChanges = true;
                        // kill this branch
                        if (retValBool)
                        {
                            // it was not removed... and now it is.. so kill this branch beneath parent node and recreate
                            // so it adds a placeholder node instead.
                            CleanTreeBranch(thisNode);
                            // The live branch is released first so its instances are deleted;
                            // CreateViewInstanceNode then asks the engine again and, since the key
                            // now reads as removed, adds a placeholder.
                            parentNode.ChildNodes.Remove(thisNode);
                            CreateViewInstanceNode(nodeDef, parentNode);
                        }
                        else if (removedVal)
                        {
                            // it was removed but should not be.... 
                            parentNode.ChildNodes.Remove(thisNode);
                            // A placeholder holds no instance, so it is dropped directly and
                            // CreateViewInstanceNode builds the live view, its task and its
                            // children from the stored definition.
                            CreateViewInstanceNode(nodeDef, parentNode);
                        }
                    }
                }
            }
            // do children
            List<DataTree> copyList= thisNode.ChildNodeListCopy();
            foreach (DataTree childNode in copyList)
            {
                if (UpdateDisplayTreeRemovableNodes(thisNode, childNode))
                    anyChanges = true;
            }
            return anyChanges;
        }

        /// <summary>
        /// Creates one new view instance per definition and adds it as a primary view. Null
        /// definitions, views whose removal key the engine reports as removed, and GUIDs not found
        /// in the view or task lists are skipped without error; false is returned only for a null
        /// split viewer or list.
        /// </summary>
        public bool CreatePrimarySplitViews(ISplitViewer splitView, DataTree parentNode, System.Collections.Generic.List<ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlViewDefinition> views)
        {
            if (splitView == null)
            {
                return false;
            }

            if (views == null)
            {
                return false;
            }

            for (int ii=0; ii < views.Count; ii++)
            {
                ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlViewDefinition v = views[ii];
                if (v != null)
                {
                    if (!string.IsNullOrEmpty(v.RemovalKey))
                    {
                        object retVal;
                        // A true engine answer skips the view; a null or false answer keeps it.
                        m_EngineModuleInstance.EngineModuleInterface.GetDataAt("Can View Be Removed", v.RemovalKey, ModuleUtility.ModuleGUID(this), out retVal);
                        if ((retVal != null) && ((bool)retVal))
                        {
                            continue;
                        }
                    }

                    // this will be our instance.
                    ModuleInstance vmi = FindModuleByGuidAndCreateInstance(v.viewGUID);
                    if (vmi != null)
                    {
                        if (vmi.ViewModuleInterface != null)
                        {
                            vmi.ViewModuleInterface.Tag1 = v.tag1;
                            vmi.ViewModuleInterface.Tag2 = v.tag2;
                        }

                        // add the tree view item
                        DataTree newModuleInstanceTree = parentNode.AddChild(vmi.ModuleInstanceID);
                        // The child node records the instance ID so CleanTreeBranch can delete the
                        // instance later, while displayInTree false keeps the contained view out
                        // of the TreeView; CreateTreeNode drops such a node together with its
                        // subtree.
                        newModuleInstanceTree.DataTable["displayInTree"] = false;

                        // If this view is acceping an xml string, give it.
                        IAcceptXmlConfig iMod = vmi.ModuleObject as IAcceptXmlConfig;
                        // Here the configuration string is passed even when it is empty, unlike in
                        // CreateSecondarySplitViews.
                        if (iMod != null)
                        {
                            iMod.ConfigureWithXml(v.xmlConfiguration);
                        }

                        // Gives a child view a back reference to its split viewer when it
                        // implements ISplitViewerChild.
                        AssignSplitViewer(splitView, vmi.ViewModuleInterface);

                        // The split viewer's attribute name is copied before coupling, so it is
                        // already set when CoupleViewModule calls Initialize on the view.
                        IViewModule viewMod = splitView as IViewModule;
                        if (viewMod != null)
                        {
                            vmi.ViewModuleInterface.AttributeName = viewMod.AttributeName;
                        }
                        
                        // Coupling wires engine, controller and console before the view is handed
                        // to the split viewer.
                        CoupleViewModule(vmi, v.selectionProvider);
                        // now that everything's been set up...
                        // create the splitviewer and have it do its thing
                        splitView.AddPrimaryView(vmi.ViewModuleInterface);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same sequence as CreatePrimarySplitViews, but each view is added through
        /// AddSecondaryView.
        /// </summary>
        public bool CreateSecondarySplitViews(ISplitViewer splitView, DataTree parentNode, System.Collections.Generic.List<ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlViewDefinition> views)
        {
            
            if(splitView == null)
            {
                return false;
            }

            if (views == null)
            {
                return false;
            }

            for(int ii=0; ii < views.Count; ii++)
            {
                ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlViewDefinition v = views[ii];
                if(v != null)
                {
                    if(!string.IsNullOrEmpty(v.RemovalKey))
                    {
                        object retVal;
                        m_EngineModuleInstance.EngineModuleInterface.GetDataAt("Can View Be Removed", v.RemovalKey, ModuleUtility.ModuleGUID(this), out retVal);
                        if((retVal != null) && ((bool)retVal))
                        {
                            continue;
                        }
                    }

                    // this will be our instance.
                    ModuleInstance vmi = FindModuleByGuidAndCreateInstance(v.viewGUID);

                    if(vmi != null)
                    {
                        
                        if (vmi.ViewModuleInterface != null)
                        {
                            vmi.ViewModuleInterface.Tag1 = v.tag1;
                            vmi.ViewModuleInterface.Tag2 = v.tag2;
                        }
    
                        // add the tree view item
                        DataTree newModuleInstanceTree = parentNode.AddChild(vmi.ModuleInstanceID);
                        newModuleInstanceTree.DataTable["displayInTree"] = false;
    

                        // If this view is acceping an xml string, give it.
                        IAcceptXmlConfig iMod = vmi.ModuleObject as IAcceptXmlConfig;
                        // Configuration is passed only when the view accepts XML and the string is
                        // non-empty.
                        if (iMod != null && (!string.IsNullOrEmpty(v.xmlConfiguration)))
                        {
                            iMod.ConfigureWithXml(v.xmlConfiguration);
                        }

                        AssignSplitViewer(splitView, vmi.ViewModuleInterface);

                        IViewModule viewMod = splitView as IViewModule;
                        if(viewMod != null)
                        {
                            vmi.ViewModuleInterface.AttributeName = viewMod.AttributeName;
                        }

                        CoupleViewModule(vmi, v.selectionProvider);
                        // now that everything's been set up...
                        // create the splitviewer and have it do its thing
                        splitView.AddSecondaryView(vmi.ViewModuleInterface);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds a top level view instance node given the task, tag1, tag2. Non-recursive.
        /// Creates the instance and links it to the view instance tree.
        /// </summary>
        /// <param name="rootNode"></param>
        /// <param name="parentTree"></param>
        private void CreateViewInstanceNode(ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlTreeNodeDefinition rootNode, DataTree parentTree)
        {
            // A definition without a view GUID adds nothing, and its child definitions are not
            // visited either.
            if (string.IsNullOrEmpty(rootNode.viewGUID))
            {
                return;
            }

            // garbage collection hack [this node is removable and there is a key for the attribute to use.]
            if (!string.IsNullOrEmpty(rootNode.RemovalKey))
            {
                object retVal;
                m_EngineModuleInstance.EngineModuleInterface.GetDataAt("Can View Be Removed", rootNode.RemovalKey, ModuleUtility.ModuleGUID(this), out retVal);
                // When the engine reports the view as removed, a hidden placeholder named from the
                // GUID takes the node's place and keeps the definition, so
                // UpdateDisplayTreeRemovableNodes can build the live view once the key reads
                // false; children are not built meanwhile.
                if ((retVal != null) && ((bool)retVal))
                {
                    // This module is disabled through the XML, add a placeholder to the tree
                    // to keep track when it gets turned on
                    DataTree disabledModInstanceTree = parentTree.AddChild("Placeholder:" + rootNode.viewGUID);
                    disabledModInstanceTree.DataTable["displayInTree"] = false;
                    disabledModInstanceTree.DataTable["viewRemoved"] = true;
                    disabledModInstanceTree.DataTable["nodeDefinition"] = rootNode;
                    return;
                }
            }

            // A fresh instance is created for each tree node, even when several nodes name the
            // same view GUID; an unknown GUID throws here, unlike in the split view helpers.
            ModuleInstance selfInstance = FindModuleByGuidAndCreateInstance(rootNode.viewGUID);

            if (selfInstance == null)
            {
                throw new Exception("View module not available.");
            }
            else
            {
                if (selfInstance.ViewModuleInterface != null)
                {
                    selfInstance.ViewModuleInterface.Tag1 = rootNode.tag1;
                    selfInstance.ViewModuleInterface.Tag2 = rootNode.tag2;
                }
            }

            DataTree newModuleInstanceTree = parentTree.AddChild(selfInstance.ModuleInstanceID);
            // The XML display name wins; when it is empty the view's own TreeNodeName is used.
            newModuleInstanceTree.DataTable["displayName"] = rootNode.displayName;

            if (string.IsNullOrEmpty(newModuleInstanceTree.DataTableItem("displayName") as string))
            {
                newModuleInstanceTree.DataTable["displayName"] = selfInstance.ViewModuleInterface.TreeNodeName;
            }

            // The default icon is the view's Image, replaced below by an icon file from the
            // executing assembly's folder when the definition names one that exists; a missing
            // file keeps the default.
            newModuleInstanceTree.DataTable["displayIcon"] = selfInstance.ViewModuleInterface.Image;

            if(!string.IsNullOrEmpty(rootNode.RemovalKey))
            {
                // Stored only for removable nodes, which marks them for re-evaluation by
                // UpdateDisplayTreeRemovableNodes.
                newModuleInstanceTree.DataTable["nodeDefinition"] = rootNode;
            }
            
            // if there is an icon assigned to this, then set the icon accordingly.
            if(!string.IsNullOrEmpty(rootNode.displayIcon))
            {
                string szFolder = ModuleUtility.GetFolderPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string szFile = Path.Combine(szFolder, rootNode.displayIcon.ToString());
                if(System.IO.File.Exists(szFile))
                {
                    Icon iconToDisplay = new Icon(szFile);
                    newModuleInstanceTree.DataTable["displayIcon"] = iconToDisplay;
                }
            }

            // The task paired with this view in the XML is created, coupled and recorded by
            // instance ID, which UpdateTaskPanel follows later to show its panel; it receives the
            // same XML configuration as the view.
            string taskGUID = m_bxr.GetTaskGUIDForViewGUID(selfInstance.ModuleItem.ID);

            if (!string.IsNullOrEmpty(taskGUID))
            {
                ModuleInstance taskInstance = FindModuleByGuidAndCreateInstance(taskGUID);

                if (taskInstance != null)
                {
                    CoupleTaskModule(taskInstance);
                    newModuleInstanceTree.DataTable["taskInstanceID"] = taskInstance.ModuleInstanceID;

                    IAcceptXmlConfig iMod = taskInstance.ModuleObject as IAcceptXmlConfig;
                    if (iMod != null)
                    {
                        iMod.ConfigureWithXml(rootNode.xmlConfiguration);
                    }
                }
            }

            // The view itself is configured after its task and then coupled, which also runs its
            // Initialize.
            IAcceptXmlConfig iSelfModOneOrMore = selfInstance.ModuleObject as IAcceptXmlConfig;
            if (iSelfModOneOrMore != null)
            {
                iSelfModOneOrMore.ConfigureWithXml(rootNode.xmlConfiguration);
            }

            CoupleViewModule(selfInstance, rootNode.selectionProvider);

            // A split view definition requires the instance to implement ISplitViewer; its primary
            // and secondary views become hidden children of this node.
            if (rootNode.splitViewDef != null)
            {
                ISplitViewer asSplitview = selfInstance.ModuleObject as ISplitViewer;
                if (asSplitview == null)
                {
                    throw new Exception("Split container view is not an ISplitViewer.");
                }
                // assign split tags so we can retrieve the information outside the class.
                asSplitview.SplitTag1 = rootNode.splitViewDef.splitTag1;
                asSplitview.SplitTag2 = rootNode.splitViewDef.splitTag2;
                asSplitview.SplitID = rootNode.splitViewDef.id;
                asSplitview.AttributeParent = rootNode.splitViewDef.attributeParent;
                if (rootNode.splitViewDef.attributeDef != null)
                {
                    asSplitview.IsInherit = rootNode.splitViewDef.attributeDef.isInherit;
                }

                CreatePrimarySplitViews(asSplitview, newModuleInstanceTree, rootNode.splitViewDef.primaryViews);
                CreateSecondarySplitViews(asSplitview, newModuleInstanceTree, rootNode.splitViewDef.secondaryViews);

                // Attribute parents add one visible node per attribute value, unless the engine
                // reports the attribute definition's removal key as removed.
                if (rootNode.splitViewDef.attributeParent && (rootNode.splitViewDef.attributeDef!=null))
                {
                    bool removed = false;
                    if (!string.IsNullOrEmpty(rootNode.splitViewDef.attributeDef.RemovalKey))
                    {
                        object retVal;
                        m_EngineModuleInstance.EngineModuleInterface.GetDataAt("Can View Be Removed", 
                            rootNode.splitViewDef.attributeDef.RemovalKey, ModuleUtility.ModuleGUID(this), out retVal);
                        if (retVal != null)
                        {
                            removed = (bool)retVal;
                        }
                    }

                    if(!removed)
                    {
                        // as soon as we have enabled/disabled through XML, then we need to update attribute tree on changed event
                        ArrayList alAttributes = new ArrayList();
                        // With the base GetAttributeNodes an increment name such as Sample yields
                        // the single entry "Sample 0"; a derived class may return more values, and
                        // an empty list adds nothing.
                        GetAttributeNodes(rootNode.splitViewDef.attributeDef.incrementName, alAttributes);
                        if(alAttributes.Count>0)
                        {
                            // A second instance of the same view GUID serves all attribute nodes;
                            // it is set up as a split viewer starting on the first attribute name.
                            ModuleInstance mi = FindModuleByGuidAndCreateInstance(rootNode.viewGUID);

                            if(mi == null)
                            {
                                throw new Exception("View module not available.");
                            }

                            ISplitViewer sv = mi.ModuleObject as ISplitViewer;
                            if(sv != null)
                            {
                                sv.SplitTag1 = rootNode.splitViewDef.splitTag1;
                                sv.SplitTag2 = rootNode.splitViewDef.splitTag2;
                                sv.AttributeParent = rootNode.splitViewDef.attributeParent;
                                if (rootNode.splitViewDef.attributeDef != null)
                                {
                                    sv.IsInherit = rootNode.splitViewDef.attributeDef.isInherit;
                                }

                                sv.AttributeName = alAttributes[0].ToString();
                            }
                            
                            // A hidden node owns this shared instance and holds the attribute
                            // definition's split views; it copies the parent's task ID.
                            DataTree attributeModule = newModuleInstanceTree.AddChild(mi.ModuleInstanceID);
                            attributeModule.DataTable["displayInTree"] = false;
                            attributeModule.DataTable["taskInstanceID"] = newModuleInstanceTree.DataTableItem("taskInstanceID");
                            
                            // Add icon for attribute view, in case the defined view does not provide the icon
                            Icon iconToDisplay = null;
                            if(!string.IsNullOrEmpty(rootNode.splitViewDef.attributeDef.displayIcon))
                            {
                                string szFolder = ModuleUtility.GetFolderPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
                                string szFile = Path.Combine(szFolder, rootNode.splitViewDef.attributeDef.displayIcon.ToString());
                                if(System.IO.File.Exists(szFile))
                                {
                                    iconToDisplay = new Icon(szFile);
                                }
                            }
                            
                            CoupleViewModule(mi, rootNode.selectionProvider);
                            CreatePrimarySplitViews(sv, attributeModule, rootNode.splitViewDef.attributeDef.primaryViews);
                            CreateSecondarySplitViews(sv, attributeModule, rootNode.splitViewDef.attributeDef.secondaryViews);

                            // go through all the values of attributes found
                            for(int ii=0; ii < alAttributes.Count; ii++)
                            {
                                // Each visible attribute node reuses the shared instance ID, so
                                // they all select the same view, are told apart by attributeName,
                                // and share the image the first of them registers in
                                // CreateTreeNode. The parent's taskInstanceID is copied so each
                                // leads to the same task panel.
                                DataTree attributeInstance = newModuleInstanceTree.AddChild(mi.ModuleInstanceID);
                                attributeInstance.DataTable["attributeName"] = alAttributes[ii];
                                attributeInstance.DataTable["displayName"] = alAttributes[ii];
                                
                                // An icon file from the attribute definition applies to every
                                // value node; otherwise the view's Image is used.
                                if(iconToDisplay != null)
                                {
                                    attributeInstance.DataTable["displayIcon"] = iconToDisplay;
                                }
                                else
                                {
                                    attributeInstance.DataTable["displayIcon"] = mi.ViewModuleInterface.Image;
                                }
                                
                                attributeInstance.DataTable["taskInstanceID"] = newModuleInstanceTree.DataTableItem("taskInstanceID");
                            }
                        }
                    }
                }
            }

            // Child definitions are built recursively beneath this node, after any split and
            // attribute children.
            foreach (ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlTreeNodeDefinition childView in rootNode.childViews)
            {
                CreateViewInstanceNode(childView, newModuleInstanceTree);
            }
        }

        /// <summary>
        /// Expands each root definition from the XML into instances beneath treeModuleTreeRoot,
        /// which LoadRootViewModule must have created. A null entry aborts with an exception,
        /// leaving definitions already built in the tree.
        /// </summary>
        public void CreateFileModuleInstances()
        {
            List<ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlTreeNodeDefinition> rootList = m_bxr.GetTreeViewRootNodes();

            for (int ii = 0; ii < rootList.Count; ii++)
            {
                ModuleManagement.AppXmlReader.VelnoRiaAppXmlReader.AppXmlTreeNodeDefinition root = rootList[ii];

                if (root == null)
                {
                    throw new Exception("Tree view is not defined correctly in the application xml.");
                }

                CreateViewInstanceNode(root, this.treeModuleTreeRoot);
            }
        }

        /// <summary>
        /// Matches by reference against the view interface of each tracked instance; null input or
        /// no match returns null.
        /// </summary>
        private ModuleInstance FindModuleInstanceByIViewModule(IViewModule iView)
        {
            if (iView == null)
            {
                return null;
            }

            for (int ii = 0; ii < arModulesCreated.Count; ii++)
            {
                ModuleInstance mi = arModulesCreated[ii];
                if (mi != null)
                {
                    if (mi.ViewModuleInterface == iView)
                    {
                        return mi;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search of the tracked instances by ID; a null or empty ID, or a placeholder's
        /// name, returns null.
        /// </summary>
        private ModuleInstance FindModuleInstanceByID(string instanceID)
        {
            if (string.IsNullOrEmpty(instanceID))
            {
                return null;
            }

            for (int ii = 0; ii < arModulesCreated.Count; ii++)
            {
                ModuleInstance mi = arModulesCreated[ii];
                if (mi != null)
                {
                    if (mi.ModuleInstanceID == instanceID)
                    {
                        return mi;
                    }
                }
            }

            return null;
        }

        // Create tree node and child nodes from data tree
        public virtual TreeNode CreateTreeNode(DataTree root)
        {
            if (root == null)
            {
                return null;
            }

            // Find out if this node should be visible
            if ((root.DataTableItem("displayInTree") != null) && ((bool)root.DataTableItem("displayInTree") == false))
            {
                return null;
            }

            TreeNode tn = new TreeNode();

            ModuleInstance mi = FindModuleInstanceByID(root.Data as string);

            if (mi == null)
            {
                return null;
            }

            tn.Text = root.DataTableItem("displayName") as string;
            tn.Tag = mi;

            // we want to be able to change the node names. As a result we are storing off the treenodes
            root.DataTable["treeNode"] = tn;

            // For attribute nodes the engine may supply replacement text for the attribute name;
            // an empty answer keeps the display name.
            string szAttribute = root.DataTable["attributeName"] as string;

            if (!string.IsNullOrEmpty(szAttribute))
            {
                object obj = null;

                m_Engine.GetDataAt("GetAttributeNodeText", szAttribute, ModuleUtility.ModuleGUID(this), out obj);

                string szOverwritingText = obj as string;

                if (!string.IsNullOrEmpty(szOverwritingText))
                {
                    tn.Text = szOverwritingText;
                }
            }

            #region Image

            // Images are keyed by instance ID: the first node of an instance appends its icon and
            // names that index, so with three images present it lands at index 3 and later nodes
            // with the same ID reuse 3. If displayIcon is neither Bitmap nor Icon, nothing is
            // appended and the last existing image gets the key.
            int nImageKey = m_Console.TreeView.ImageList.Images.IndexOfKey(root.Data.ToString());

            if (nImageKey < 0)
            {
                if (root.DataTableItem("displayIcon") == null)
                {
                    m_Console.TreeView.ImageList.Images.Add(mi.ViewModuleInterface.Image);
                }
                else
                {
                    if (root.DataTableItem("displayIcon") is Bitmap)
                    {
                        m_Console.TreeView.ImageList.Images.Add(root.DataTableItem("displayIcon") as Bitmap);
                    }
                    else if (root.DataTableItem("displayIcon") is Icon)
                    {
                        m_Console.TreeView.ImageList.Images.Add(root.DataTableItem("displayIcon") as Icon);
                    }
                }

                nImageKey = m_Console.TreeView.ImageList.Images.Count - 1;
                m_Console.TreeView.ImageList.Images.SetKeyName(nImageKey, root.Data.ToString());
            }

            tn.ImageIndex = nImageKey;
            tn.SelectedImageIndex = nImageKey;

            #endregion

            // Children are built recursively; hidden or unresolved children are left out.
            for (int ii = 0; ii < root.ChildNodes.Count; ii++)
            {
                DataTree dt = root.ChildNodes[ii];

                TreeNode tnChild = CreateTreeNode(dt);

                if (tnChild != null)
                {
                    tn.Nodes.Add(tnChild);
                }
            }

            return tn;
        }

        /// <summary>
        /// Refreshes, from the engine's attribute text, each TreeNode that CreateTreeNode stored on
        /// a DataTree node; a node never shown in the TreeView has no stored TreeNode and ends the
        /// walk for its branch.
        /// </summary>
        private void UpdateTreeNodeAttributeName(DataTree root)
        {
            TreeNode tn = root.DataTable["treeNode"] as TreeNode;
            if (tn == null)
            {
                return;
            }

            string szAttribute = root.DataTable["attributeName"] as string;

            if (!string.IsNullOrEmpty(szAttribute))
            {
                object obj = null;

                m_Engine.GetDataAt("GetAttributeNodeText", szAttribute, ModuleUtility.ModuleGUID(this), out obj);

                string szOverwritingText = obj as string;

                if (!string.IsNullOrEmpty(szOverwritingText))
                {
                    tn.Text = szOverwritingText;
                }
            }

            for (int ii = 0; ii < root.ChildNodes.Count; ii++)
            {
                UpdateTreeNodeAttributeName(root.ChildNodes[ii]);
            }
        }
        /// <summary>
        /// Updates attribute node texts below the root without rebuilding the TreeView; also
        /// triggered by the RefreshAttributeTreeNodes event.
        /// </summary>
        public void RefreshAttributeTreeNodes()
        {
            for (int ii = 0; ii < treeModuleTreeRoot.ChildNodes.Count; ii++)
            {
                UpdateTreeNodeAttributeName(treeModuleTreeRoot.ChildNodes[ii]);
            }
        }

        /// <summary>
        /// Pre-order flattening of a TreeNode and all its descendants.
        /// </summary>
        private void GetNodeList(TreeNode root, List<TreeNode> list)
        {
            list.Add(root);

            foreach (TreeNode tn in root.Nodes)
            {
                GetNodeList(tn, list);
            }
        }

        /// <summary>
        /// Rebuilds everything under the top TreeView node from treeModuleTreeRoot while keeping
        /// what the user saw. Expansion and selection are remembered by node text, so equal texts
        /// share one entry: the last recorded decides expansion, and the last matching node in the
        /// new tree becomes selected. CreateRootNode must have added the top node.
        /// </summary>
        public void RefreshTree()
        {
            Hashtable ht = new Hashtable();

            List<TreeNode> list = new List<TreeNode>();
            GetNodeList(m_Console.TreeView.Nodes[0], list);

            int ii;
            for (ii = 0; ii < list.Count; ii++)
            {
                ht[list[ii].Text] = list[ii].IsExpanded;
            }

            TreeNode tnSelected = m_Console.TreeView.SelectedNode;
            string szTreeNodeText = null;

            if (tnSelected != null)
            {
                szTreeNodeText = tnSelected.Text;
            }

            // BeginUpdate and EndUpdate suppress repainting while the nodes are cleared and
            // rebuilt.
            m_Console.TreeView.BeginUpdate();

            m_Console.TreeView.Nodes[0].Nodes.Clear();

            // Create the file module tree
            for (ii = 0; ii < treeModuleTreeRoot.ChildNodes.Count; ii++)
            {
                TreeNode tn = CreateTreeNode(treeModuleTreeRoot.ChildNodes[ii]);
                if (tn != null)
                {
                    m_Console.TreeView.Nodes[0].Nodes.Add(tn);
                }
            }

            m_Console.TreeView.Nodes[0].Expand();

            List<TreeNode> listNew = new List<TreeNode>();

            GetNodeList(m_Console.TreeView.Nodes[0], listNew);

            for (int jj = 0; jj < listNew.Count; jj++)
            {
                if (ht.ContainsKey(listNew[jj].Text) && ((bool)ht[listNew[jj].Text]))
                {
                    listNew[jj].Expand();
                }

                if (szTreeNodeText == listNew[jj].Text)
                {
                    m_Console.TreeView.SelectedNode = listNew[jj];
                }
            }

            m_Console.TreeView.EndUpdate();
        }

        /// <summary>
        /// Depth-first search for the TreeNode tagged with the given instance; a node whose Tag is
        /// missing or not a ModuleInstance ends the search in that branch.
        /// </summary>
        private TreeNode FindTreeNodeByModuleInstance(TreeNode node, ModuleInstance instance)
        {
            if (node == null)
            {
                return null;
            }

            if (node.Tag == null)
            {
                return null;
            }

            ModuleInstance mi = node.Tag as ModuleInstance;

            if (mi == null)
            {
                return null;
            }

            if (mi == instance)
            {
                return node;
            }

            foreach (TreeNode tnChild in node.Nodes)
            {
                TreeNode tn = FindTreeNodeByModuleInstance(tnChild, instance);
                if (tn != null)
                {
                    return tn;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs after a successful load: builds instances from the XML tree definitions, rebuilds
        /// the TreeView, then has the root view, which must be an IPublishingView, refresh its
        /// dashboard; returns 1.
        /// </summary>
        public virtual int AddTreeNode()
        {
            CreateFileModuleInstances();

            RefreshTree();

            IPublishingView root = m_RootModuleInstance.ViewModuleInterface as IPublishingView;
            root.UpdateDashboard();

            return 1;  // success
        }

        /// <summary>
        /// Yields one value, the name followed by a space and 0; derived applications can list the
        /// real values, and CreateViewInstanceNode builds one node per entry.
        /// </summary>
        public virtual void GetAttributeNodes(string szAttribute, ArrayList arAttributes)
        {
            arAttributes.Add(szAttribute + " " + "0");
        }

        /// <summary>
        /// Needs the top node added by CreateRootNode.
        /// </summary>
        public virtual void ChangeRootNameToOriginal()
        {
            m_Console.TreeView.Nodes[0].Text = "Chip Run Summary";
        }

        public virtual IConsole Console
        {
            get { return m_Console; }
        }

        /// <summary>
        /// Delegates to the engine when it implements IEngineExporter, then runs the optional
        /// post-export command on the target. Empty source or target throws. When
        /// NeedBackgroundWorker returns true, as it does in this class, a reminder to analyze first
        /// is shown and the export continues after it is dismissed. Export exceptions propagate
        /// without the post-export command, and the cursor is restored in finally.
        /// </summary>
        public virtual void ExportCSV(string szSource, string szTarget, int optionIndex)
        {
            if (string.IsNullOrEmpty(szSource))
            {
                throw new ArgumentNullException(szSource, "Export source");
            }

            if (string.IsNullOrEmpty(szTarget))
            {
                throw new ArgumentNullException(szTarget, "Export target");
            }

            if (this.NeedBackgroundWorker())
            {
                MessageBox.Show("Please analyze the chip run first then export the file.", "Pelmemex",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }

            IEngineExporter exporter = m_EngineModuleInstance.EngineModuleInterface as IEngineExporter;

            if (exporter != null)
            {
                try
                {
                    m_Console.ApplicationCursor = Cursors.WaitCursor;

                    exporter.ExportAll(szSource, szTarget, optionIndex);

                    ExecutePostExportCommand(szTarget);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    m_Console.ApplicationCursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Reads the export preferences; when the post-export command is enabled it optionally asks
        /// for confirmation, then starts the configured command with the quoted export file name
        /// followed by the configured arguments.
        /// </summary>
        private void ExecutePostExportCommand(string exportFilename)
        {
            ExportDataPrefs exportDataPrefs = new ExportDataPrefs();

            if (!exportDataPrefs.UsePostExportCommand)
            {
                return;
            }

            if (exportDataPrefs.PromptForConfirmation)
            {
                DialogResult promptResult;

                promptResult = MessageBox.Show("Do you want to execute post export command?",
                    "Post Export Command", MessageBoxButtons.OKCancel);

                if (promptResult == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Example: file C:\out\run.csv and arguments -v give the command line "C:\out\run.csv"
            // -v; the quotes keep a path with spaces as one argument.
            string cmdLineArgs = "\"" + exportFilename + "\" " + exportDataPrefs.Arguments;

            // A failure to start the process is shown in a message box and not passed on.
            try
            {
                string cmdFile = exportDataPrefs.CommandFilePath;

                System.Diagnostics.Process.Start(cmdFile, cmdLineArgs);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Post export command failed.");
            }
        }

        /// <summary>
        /// Forwards to the engine exporter; without one it returns null with defaultIndex -1.
        /// </summary>
        public virtual string ExportOptions(out int defaultIndex)
        {
            defaultIndex = -1;

            IEngineExporter exporter = m_EngineModuleInstance.EngineModuleInterface as IEngineExporter;

            if (exporter != null)
            {
                return exporter.ExportOptions(out defaultIndex);
            }

            return null;
        }

        /// <summary>
        /// Suggests the engine's CHIP_RUN_BARCODE value as export name; empty when the engine
        /// returns null, and null when it returns something other than a string.
        /// </summary>
        public virtual string DefaultExportFileName()
        {
            string szDefaultName = "";

            object obj = null;
            
            m_EngineModuleInstance.EngineModuleInterface.GetData("CHIP_RUN_BARCODE", ModuleUtility.ModuleGUID(this), out obj);

            if (obj != null)
            {
                szDefaultName = obj as string;
            }

            return szDefaultName;
        }

        /// <summary>
        /// Configures the console from the XML and loads all modules in an order later steps rely
        /// on. The console must already be set through AddConsoleInterface, and the progress worker
        /// and dialog should be too, because LoadControllerModule passes them on. Returns true
        /// whether or not individual loads succeeded.
        /// </summary>
        public virtual  bool InitializeConsole(string[] szArguments)
        {
            // Initialize the GUI
            if (!string.IsNullOrEmpty(m_bxr.GetApplication()))
            {
                m_Console.ApplicationTitle = m_bxr.GetApplication();
                m_szApplicationTitle       = m_bxr.GetApplication();
            }
            else
            {
                m_Console.ApplicationTitle = m_szApplicationTitle;
            }

            m_Console.ExplorerTitle = m_szChipExplorer;
            m_Console.FileFilter    = FileDialogFilter;

            // Icon and splash files are looked up first in the entry assembly's folder, then as
            // the XML gives them.
            string szPath = System.Reflection.Assembly.GetEntryAssembly().Location;

            szPath = ModuleUtility.GetFolderPath(szPath);

            // Optional file menu items appear only when a derived class implements the matching
            // interface; the save-to-end-point item is hidden otherwise.
            IOpenMultipleFiles omf = this as IOpenMultipleFiles;
            if (omf != null)
            {
                m_Console.ShowOpenMultipleFileMenuItem = true;
            }

            IConvertToMoreSample cms = this as IConvertToMoreSample;
            if (cms != null)
            {
                m_Console.ShowConvertToMoreSampleFileMenuItem = true;
            }

            IConvertToEndPoint cep = this as IConvertToEndPoint;
            if (cep != null)
            {
                m_Console.ShowSaveToEndPointFileMenuItem = true;
            }
            else
            {
                m_Console.ShowSaveToEndPointFileMenuItem = false;
            }

            if (!string.IsNullOrEmpty(m_bxr.GetIcon()))
            {
                if (System.IO.File.Exists(Path.Combine(szPath, m_bxr.GetIcon())))
                {
                    m_Console.ApplicationIcon = new Icon(Path.Combine(szPath, m_bxr.GetIcon()));
                }
                else if(System.IO.File.Exists(m_bxr.GetIcon()))
                {
                    m_Console.ApplicationIcon = new Icon(m_bxr.GetIcon());
                }
            }

            if (!string.IsNullOrEmpty(m_bxr.GetSplash()))
            {
                if (System.IO.File.Exists(Path.Combine(szPath, m_bxr.GetSplash())))
                {
                    m_Console.SplashBitmapPath = Path.Combine(szPath, m_bxr.GetSplash());
                }
                else if (System.IO.File.Exists(m_bxr.GetSplash()))
                {
                    m_Console.SplashBitmapPath = m_bxr.GetSplash();
                }
            }

            // Load the engine
            // Need to load the engine before the tasks and views because
            // the engine interface datatable is passed at load.
            Collection<ModuleDiscoveryTarget> collection = m_bxr.Targets;

            // One enumerator is rewound for each pass, so the targets are scanned once per module
            // kind; each entry's ModuleType string must name a ModuleType member or Enum.Parse
            // throws.
            IEnumerator enumerator = collection.GetEnumerator();
            enumerator.MoveNext();

            ModuleDiscoveryTarget item;
            ModuleType moduleType;

            bool loopingFlag = true;

            #region Engine

            // load the engine first in order to prevent problems loading it
            while (loopingFlag)
            {
                item = (ModuleDiscoveryTarget)enumerator.Current;
                moduleType = (ModuleType)Enum.Parse(typeof(ModuleType), item.ModuleType);
                if (moduleType == ModuleType.Engine)
                {
                    // Only the first engine target loads; the engine then gets this application
                    // through the Engine property, which LoadEngineModule pointed at it.
                    this.LoadEngineModule(item.Guid);
                    Engine.ApplicationModule = this;
                    break;
                }
                else
                {
                    loopingFlag = enumerator.MoveNext();
                }
            }

            #endregion

            #region Controller

            // Load controller next to eliminate maybe failure troubles
            enumerator.Reset();
            // The controller loads second because LoadControllerModule hands it the engine
            // interface and subscribes it to engine updates.
            enumerator.MoveNext();
            loopingFlag = true;
            while (loopingFlag)
            {
                item = (ModuleDiscoveryTarget)enumerator.Current;
                moduleType = (ModuleType)Enum.Parse(typeof(ModuleType), item.ModuleType);
                if (moduleType == ModuleType.Controller)
                {
                    this.LoadControllerModule(item.Guid);
                    break;
                }
                else
                {
                    enumerator.MoveNext();
                }
            }

            #endregion


            #region Load View Modules

            // Load view modules to the list
            // Move to the first view module to load
            enumerator.Reset();
            // Non-root view targets are only registered as items here; instances are created later
            // per tree node.
            enumerator.MoveNext();
            loopingFlag = true;
            while (loopingFlag)
            {
                item = (ModuleDiscoveryTarget)enumerator.Current;
                moduleType = (ModuleType)Enum.Parse(typeof(ModuleType), item.ModuleType);
                if (moduleType == ModuleType.View && !item.IsRootView)
                {
                    this.LoadViewModuleToList(item.Guid);
                }

                loopingFlag = enumerator.MoveNext();
            }

            #endregion

            #region Load Task Modules

            // Load task modules to the list
            // Move to the first task module to load
            enumerator.Reset();
            // Task targets are likewise only registered, and must be listed before the root view
            // loads, because LoadRootViewModule looks up the root's task among them.
            enumerator.MoveNext();

            loopingFlag = true;

            while (loopingFlag)
            {
                item = (ModuleDiscoveryTarget)enumerator.Current;
                moduleType = (ModuleType)Enum.Parse(typeof(ModuleType), item.ModuleType);
                if (moduleType == ModuleType.Task)
                {
                    this.LoadTaskModuleToList(item.Guid);
                }

                loopingFlag = enumerator.MoveNext();
            }

            #endregion

            #region Load Root View Module

            // Load the root view
            enumerator.Reset();
            // The root view loads after the other modules, since coupling it needs engine and
            // controller; it also creates treeModuleTreeRoot, which CreateRootNode needs.
            enumerator.MoveNext();

            loopingFlag = true;

            while (loopingFlag)
            {
                item = (ModuleDiscoveryTarget)enumerator.Current;
                moduleType = (ModuleType)Enum.Parse(typeof(ModuleType), item.ModuleType);
                if (moduleType == ModuleType.View && item.IsRootView)
                {
                    this.LoadRootViewModule(item.Guid);
                    break;
                }

                enumerator.MoveNext();
            }

            #endregion

            #region Built-in Tools Menu

            enumerator.Reset();
            enumerator.MoveNext();

            loopingFlag = true;

            // Tools entries with a path and not external become ordinary items, external
            // singletons use their own method whether or not a path is given, and entries with
            // neither are skipped.
            Collection<ToolsMenuItem> collectionToolsMenu = m_bxr.GetToolsMenuItems();

            enumerator = collectionToolsMenu.GetEnumerator();
            loopingFlag = enumerator.MoveNext();

            ToolsMenuItem item2;
            
            while (loopingFlag)
            {
                item2 = enumerator.Current as ToolsMenuItem;

                if (item2 != null)
                {
                    if (!string.IsNullOrEmpty(item2.Path) && !item2.IsExternalSingleton)
                    {
                        this.Console.CreateAndAttachToolsMenuItem(item2.ID, item2.Name, item2.Path);
                    }
                    else if (item2.IsExternalSingleton)
                    {
                        this.Console.CreateAndAttachToolsMenuItemForExternalSingleton(item2.ID, item2.Name, item2.Path);
                    }
                }

                loopingFlag = enumerator.MoveNext();
            }

            #endregion

            #region Built-in Reports Menu

            loopingFlag = true;

            Collection<ReportsMenuItem> collectionReportMenu = m_bxr.GetReportsMenuItems();

            // The count check matters because the loop reads Current right after the first
            // MoveNext without checking its result.
            if (collectionReportMenu.Count > 0)
            {
                enumerator = collectionReportMenu.GetEnumerator();
                enumerator.MoveNext();

                ReportsMenuItem item3;

                while (loopingFlag)
                {
                    item3 = (ReportsMenuItem)enumerator.Current;
                    this.Console.CreateAndAttachReportMenuItem(item3.ID, item3.Name);

                    loopingFlag = enumerator.MoveNext();
                }
            }

            #endregion

            #region Built-in ApplicationMenu

            // Check out the xml and create your own menu items.
            Collection<AppMenuGroup> collectionAppMenuGroup = m_bxr.GetAppMenuGroupItems();

            if (collectionAppMenuGroup.Count > 0)
            {
                this.Console.CreateAndAttachApplicationMenuItems(collectionAppMenuGroup);
            }

            #endregion

            // Create root node
            CreateRootNode();

            return true;
        }

        /// <summary>
        /// Capability answers with fixed defaults in this class: not exportable, ready for export,
        /// not read-only, save-as allowed, reports disabled but visible.
        /// </summary>
        public virtual bool IsExportable()
        {
            return false;
        }

        public virtual bool ReadyForExport()
        {
            return true;
        }

        public virtual bool IsFileReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Hook with an empty body in this class.
        /// </summary>
        public virtual void FileOpenCompletedMessage()
        {

        }

        public virtual bool CanFileSaveAs()
        {
            return true;
        }

        public virtual bool IsReportEnable(int nReportType)
        {
            return false;
        }

        public virtual bool IsReportVisible(int nReportType)
        {
            return true;
        }

        #region Load target

        // Load the modules that are used in the application
        public bool LoadControllerModule(string szGUID)
        {
            // Finds the controller by GUID and type, creates it and gives it the application,
            // engine, progress worker, progress dialog and console, then subscribes it to the
            // engine's UpdateModules event. The engine must be loaded already; false when no
            // matching item is registered.
            m_ModuleRegistry.ClearFilters();
            m_ModuleRegistry.AddFilter(ModuleFilterType.ID, szGUID);
            m_ModuleRegistry.AddFilter(ModuleFilterType.ModuleType, ModuleType.Controller);
            m_ControllerModuleItem = m_ModuleRegistry.GetTargetModuleItem();

            if (m_ControllerModuleItem == null)
            {
                return false;
            }

            m_ControllerModuleInstance = m_ModuleManager.CreateControllerModule(m_ControllerModuleItem);

            m_ControllerModuleInstance.ControllerModuleInterface.AddApplicationInterface(this);
            
            m_ControllerModuleInstance.ControllerModuleInterface.AddEngineInterface(m_EngineModuleInstance.EngineModuleInterface);
            m_ControllerModuleInstance.ControllerModuleInterface.AddProgressBarWorker(m_BackgroundWorker);
            m_ControllerModuleInstance.ControllerModuleInterface.AddProgressDialog(m_ProgressDialog);
            m_ControllerModuleInstance.ControllerModuleInterface.AddConsole(m_Console);

            m_EngineModuleInstance.EngineModuleInterface.UpdateModules += new UpdateViewTaskModuleEvent(m_ControllerModuleInstance.ControllerModuleInterface.OnUpdateViewTaskModuleEvent);

            return true;
        }

        /// <summary>
        /// Finds and creates the engine, then passes it the primary and secondary analysis config
        /// paths and the application version before any file opens; m_Engine aliases the same
        /// interface. False, with nothing created, when the GUID is not a registered engine.
        /// </summary>
        public virtual bool LoadEngineModule(string szGUID)
        {
            m_ModuleRegistry.ClearFilters();
            m_ModuleRegistry.AddFilter(ModuleFilterType.ID, szGUID);
            m_ModuleRegistry.AddFilter(ModuleFilterType.ModuleType, ModuleType.Engine);
            m_EngineModuleItem = m_ModuleRegistry.GetTargetModuleItem();

            if (m_EngineModuleItem == null)
            {
                return false;
            }

            m_EngineModuleInstance = m_ModuleManager.CreateEngineModule(m_EngineModuleItem);
            
            m_EngineModuleInstance.EngineModuleInterface.SetData("ANALYSIS_CONFIG_FILE", ModuleUtility.ModuleGUID(this), GetConfigFilePath());
            m_EngineModuleInstance.EngineModuleInterface.SetData("SECONDARY_ANALYSIS_CONFIG_FILE", ModuleUtility.ModuleGUID(this), GetSecondaryConfigFilePath());
	        
            m_EngineModuleInstance.EngineModuleInterface.SetData("Application Version", ModuleUtility.ModuleGUID(this), this.ApplicationVersion);
            m_Engine = m_EngineModuleInstance.EngineModuleInterface; // new pattern for engine:
            return true;
        }

        /// <summary>
        /// Filters by ID only, so any module type with this GUID qualifies; the instance is tracked
        /// like other views, gets its tags from the XML, is coupled with an empty selection
        /// provider, and becomes the Data of the new root DataTree.
        /// </summary>
        public virtual bool LoadRootViewModule(string szGUID)
        {
            m_ModuleRegistry.ClearFilters();
            m_ModuleRegistry.AddFilter(ModuleFilterType.ID, szGUID);
            m_RootViewModuleItem = m_ModuleRegistry.GetTargetModuleItem();

            if (m_RootViewModuleItem == null)
            {
                return false;
            }

            m_RootModuleInstance = CreateInstanceByModuleItem(m_RootViewModuleItem);

            if (m_RootModuleInstance == null)
            {
                return false;
            }

            string t1;
            string t2;

            m_bxr.GetViewModuleTags(szGUID, out t1, out t2);

            m_RootModuleInstance.ViewModuleInterface.Tag1 = t1;
            m_RootModuleInstance.ViewModuleInterface.Tag2 = t2;

            CoupleViewModule(m_RootModuleInstance, string.Empty);

            // Add it to the tree
            treeModuleTreeRoot = new DataTree(m_RootModuleInstance.ModuleInstanceID);
            treeModuleTreeRoot.DataTable["displayName"] = m_RootModuleInstance.ViewModuleInterface.TreeNodeName;
            treeModuleTreeRoot.DataTable["displayIcon"] = m_RootModuleInstance.ViewModuleInterface.Image;
            // saveOnFileClose makes CleanTreeBranch keep the root instance and its task across
            // file closes while still releasing all children; displayInTree true marks it visible.
            treeModuleTreeRoot.DataTable["saveOnFileClose"] = true;
            treeModuleTreeRoot.DataTable["displayInTree"] = true;

            // The root's task, if any, is created and coupled now and survives file closes
            // together with the root.
            string szTaskGUID = m_bxr.GetTaskGUIDForViewGUID(m_RootModuleInstance.ModuleItem.ID);

            if (!string.IsNullOrEmpty(szTaskGUID))
            {
                ModuleInstance mi = FindModuleByGuidAndCreateInstance(szTaskGUID);

                if (mi != null)
                {
                    CoupleTaskModule(mi);
                    treeModuleTreeRoot.DataTable["taskInstanceID"] = mi.ModuleInstanceID;
                }
            }

            return true;
        }

        /// <summary>
        /// Registers a task item for later instance creation; false when the GUID is not a
        /// registered task.
        /// </summary>
        public virtual bool LoadTaskModuleToList(string szGUID)
        {
            m_ModuleRegistry.ClearFilters();
            m_ModuleRegistry.AddFilter(ModuleFilterType.ID, szGUID);
            m_ModuleRegistry.AddFilter(ModuleFilterType.ModuleType, ModuleType.Task);
            
            ModuleItem item = m_ModuleRegistry.GetTargetModuleItem();

            if (item == null)
            {
                return false;
            }

            m_TaskModuleItemList.Add(item);

            return true;
        }

        /// <summary>
        /// Registers a view item by ID only, without a type filter; false when no item matches.
        /// </summary>
        public virtual bool LoadViewModuleToList(string szGUID)
        {
            m_ModuleRegistry.ClearFilters();
            m_ModuleRegistry.AddFilter(ModuleFilterType.ID, szGUID);
            ModuleItem item = m_ModuleRegistry.GetTargetModuleItem();

            if (item == null)
            {
                return false;
            }

            m_ViewModuleItemList.Add(item);

            return true;
        }

        #endregion

        public virtual bool OnCreateReport(int nReportType)
        {
            return false;
        }

        /// <summary>
        /// Refreshes the root view's dashboard only when the top TreeView node has children, that
        /// is, after a file's tree was built; a root view that is not an IPublishingView is passed
        /// over.
        /// </summary>
        public virtual void UpdateRootNode()
        {
            if (m_Console.TreeView.Nodes[0].Nodes.Count > 0)
            {
                IPublishingView pv = m_RootModuleInstance.ViewModuleInterface as IPublishingView;
                if(pv != null)
                {
                    pv.UpdateDashboard();
                }
            }
        }

        /// <summary>
        /// Resolves the task panel for a TreeView selection: the node's Tag instance leads to its
        /// DataTree node, whose taskInstanceID leads to the task instance, and any missing link
        /// returns null. Before returning, the task receives the view's attribute and tags, is
        /// registered with the engine for direct updates, is announced through the ActivateTask
        /// event and refreshed.
        /// </summary>
        public virtual UserControl UpdateTaskPanel(TreeViewEventArgs e)
        {
            if (e == null)
            {
                return null;
            }

            if (e.Node == null)
            {
                return null;
            }

            if (e.Node.Tag == null)
            {
                return null;
            }

            ModuleInstance taskModule;

            ModuleInstance mi = e.Node.Tag as ModuleInstance;

            if (mi == null)
            {
                return null;
            }

            // Nodes sharing an instance ID, such as attribute value nodes, carry the same
            // taskInstanceID, so whichever of them is found leads to the same task.
            DataTree instance = treeModuleTreeRoot.FindSingleNode(mi.ModuleInstanceID);

            if (instance == null)
            {
                return null;
            }

            if (instance.DataTableItem("taskInstanceID") == null)
            {
                return null;
            }

            string szTaskInstanceID = instance.DataTableItem("taskInstanceID") as string;

            if (string.IsNullOrEmpty(szTaskInstanceID))
            {
                return null;
            }

            taskModule = FindModuleInstanceByID(szTaskInstanceID);
            if (taskModule == null)
            {
                return null;
            }

            ITaskModuleAttribute taskAttr = taskModule.TaskInterface as ITaskModuleAttribute;

            if (taskAttr != null && mi.ViewModuleInterface != null)
            {
                // Copied from the selected view so a shared task panel reflects the attribute and
                // tags of the node chosen.
                taskAttr.AttributeID = mi.ViewModuleInterface.AttributeID;
                taskAttr.AttributeName = mi.ViewModuleInterface.AttributeName;
                taskAttr.Tag1 = mi.ViewModuleInterface.Tag1;
                taskAttr.Tag2 = mi.ViewModuleInterface.Tag2;
            }

            IDirectUpdateTask idut = m_EngineModuleInstance.EngineModuleInterface as IDirectUpdateTask;

            // Register the task panel with engine component for DIRECT update
            if (idut != null)
                idut.TaskModule = taskModule.TaskInterface;

            EventHub.Fire(this, "ActivateTask", new EventArg<object>(taskModule.ModuleObject));

            if(taskModule!=null)
                taskModule.TaskInterface.RefreshTask();

            // Null when the task's module object is not a UserControl.
            return (taskModule==null)?null:taskModule.ModuleObject as UserControl;
        }

        public string AboutTitle
        {
            get { return m_bxr.GetAboutDialogTitle(); }

        }

        public string AboutProductName
        {
            get { return m_bxr.GetAboutProductName(); }

        }

        /// <summary>
        /// Read from the XML; LoadEngineModule passes it to the engine as Application Version.
        /// </summary>
        public string ApplicationVersion
        {
            get { return m_bxr.GetApplicationVersion(); }
        }

        public virtual string GetUserGuideFileName()
        {
            return "UserGuide.pdf";
        }

        public string AttributeIncrementName
        {
            get { return m_attribteIncrementName; }
        }

        /// <summary>
        /// All three overloads delegate to the console and return 0.
        /// </summary>
        public virtual int ChangeTreeNode(string szTreeNodeName)
        {
            m_Console.ChangeTreeNode(szTreeNodeName);
            return 0; // zero means success.
        }


        public virtual int ChangeTreeNode(string szTreeNodeName, string szModuleID)
        {
            m_Console.ChangeTreeNode(szTreeNodeName, szModuleID, null);
            return 0; // zero means success. 
        }

        public virtual int ChangeTreeNode(string szTreeNodeName, string szModuleID, object objData)
        {
            m_Console.ChangeTreeNode(szTreeNodeName, szModuleID, objData);
            return 0; // zero means success
        }

		/// <summary>
		/// With countOnly the count 1 is returned and arPages stays null; otherwise one new data
		/// export page is created and returned in the list.
		/// </summary>
		public virtual int GetOptionsDialogPages(bool countOnly, out System.Collections.ArrayList  arPages)
        {
            arPages = null;

            if (countOnly)
            {
			    return 1;   // base implementation supports one page ... the data export page.
            }
            
            arPages = new ArrayList();

            DataExportOptionsDlg page = new DataExportOptionsDlg();
            arPages.Add(page);
            return arPages.Count;
        }

        /// <summary>
        /// Forwards to the console's edit context menu handling for the given GUID.
        /// </summary>
        public void CallEditMenuMethod(string szGuid)
        {
            m_Console.EditContextMenuItemClick(szGuid);        
        }

        /// <summary>
        /// Answered by the XML reader for the given ID.
        /// </summary>
        public virtual bool IsAttributeParent(int nID)
        {
            return m_bxr.IsAttributeParent(nID);
        }

        #region History

        public ViewNavigationMemento NavigationMemento
        {
            get { return m_navigationMemento; }
        }

        /// <summary>
        /// Reports the selected TreeNode's text and, for a split viewer, the active primary view's
        /// tree node name and module GUID; both are empty when the selection is not a split viewer.
        /// A TreeNode has to be selected.
        /// </summary>
        public void GetTreeNodeAndPrimary(out string szTreeNode, out string szPrimary, out string szGuid)
        {
            szTreeNode = m_Console.TreeView.SelectedNode.Text;

            ModuleInstance mi = m_Console.TreeView.SelectedNode.Tag as ModuleInstance;

            if (mi == null)
            {
                szPrimary = string.Empty;
                szGuid = string.Empty;
                return;
            }

            // The cast to UserControl throws InvalidCastException when the module object is
            // another type.
            ISplitViewer sv = (UserControl)mi.ModuleObject as ISplitViewer;

            if (sv == null)
            {
                szPrimary = string.Empty;
                szGuid = string.Empty;
                return;
            }

            szPrimary = sv.GetActivePrimaryView().TreeNodeName;
            szGuid = ModuleUtility.ModuleGUID(sv.GetActivePrimaryView());
        }

        #endregion

        /// <summary>
        /// The setter replaces only the alias; calls through m_EngineModuleInstance still reach the
        /// loaded engine.
        /// </summary>
        public IEngineModule Engine
        {
            get { return m_Engine; }
            set { m_Engine = value; }
        }

        /// <summary>
        /// Needs a loaded controller.
        /// </summary>
        public IControllerModule Controller
        {
            get { return m_ControllerModuleInstance.ControllerModuleInterface; }
        }

        public virtual string FileDialogFilter
        {
            get { return m_szFileDialogFilter; }
            set { m_szFileDialogFilter = value; }
        }

        #endregion

        #region Interface Implementation for IApplicationModuleFile

        /// <summary>
        /// Forwards subscriptions to the protected fileOpenComplete event.
        /// </summary>
        public virtual event EventHandler FileOpenComplete
        {
            add
            {
                this.fileOpenComplete += value;
            }
            remove
            {
                this.fileOpenComplete -= value;
            }
        }

        /// <summary>
        /// Base answers: files are never modified or new, and OnFileNew does nothing and returns
        /// false.
        /// </summary>
        public virtual bool IsFileModified(string szFileName)
        {
            return false;
        }

        public virtual bool IsNewFile()
        {
            return false;
        }

        public virtual string NewFilePath
        {
            get { return m_szNewFilePath; }
            set { m_szNewFilePath = value; }
        }

        /// <summary>
        /// Closing a file is the same as FileCloseCleanup.
        /// </summary>
        public virtual void OnFileClose()
        {
            FileCloseCleanup();
        }

        public virtual bool OnFileNew()
        {
            return false;
        }

        // Release the module instances held by this branch of the tree and dispose its views
        public void CleanTreeBranch(DataTree root)
        {
            if (root == null)
            {
                return;
            }

            // Nodes marked saveOnFileClose, the root in this class, keep their instance, task and
            // icon; every other node has its view decoupled, deleted, untracked and disposed. The
            // view reference is taken before DeleteModule so it can still be disposed afterwards.
            if (root.DataTableItem("saveOnFileClose") == null)
            {
                ModuleInstance mi = FindModuleInstanceByID(root.Data as string);

                if (mi != null)
                {
                    DecoupleViewModule(mi);
                    IDisposable view = mi.ModuleObject as IDisposable;
                    mi.DeleteModule();
                    arModulesCreated.Remove(mi);
                    if (view != null)
                    {
                        view.Dispose();
                    }
                }

                // Data is cleared so the node no longer resolves to an instance; placeholder names
                // never resolved, so placeholders release nothing here.
                root.Data = null;

                // The node's task is decoupled, deleted and untracked, and the ID is blanked;
                // nodes sharing a task or instance ID each try this, and after the first they find
                // the instance already gone.
                string szTaskInstanceID = root.DataTableItem("taskInstanceID") as string;

                if (!string.IsNullOrEmpty(szTaskInstanceID))
                {
                    ModuleInstance taskInstance = FindModuleInstanceByID(szTaskInstanceID);

                    if (taskInstance != null)
                    {
                        DecoupleTaskModule(taskInstance);
                        taskInstance.DeleteModule();
                        arModulesCreated.Remove(taskInstance);
                    }
                }

                root.DataTable["taskInstanceID"] = string.Empty;

                // Disposes the icon object held in the node, whether loaded from a file or taken
                // from the view, and clears the entry.
                if (root.DataTableItem("displayIcon") != null)
                {
                    IDisposable icon = root.DataTableItem("displayIcon") as IDisposable;

                    if (icon != null)
                    {
                        icon.Dispose();
                    }

                    root.DataTable["displayIcon"] = null;
                }
            }

            // All children are cleaned recursively and then removed, so even the kept root ends up
            // with no children.
            foreach (DataTree child in root.ChildNodes)
            {
                CleanTreeBranch(child);
            }

            root.ClearChildren();
        }

        /// <summary>
        /// Ends the engine's and controller's hold on the file, detaches the task used for direct
        /// engine updates, resets navigation history and releases every instance below the root;
        /// engine and controller steps are skipped when not loaded.
        /// </summary>
        public virtual void FileCloseCleanup()
        {
            if (m_EngineModuleInstance != null)
            {
                m_EngineModuleInstance.EngineModuleInterface.CloseFile();

                IDirectUpdateTask idut = m_EngineModuleInstance.EngineModuleInterface as IDirectUpdateTask;

                if (idut != null)
                {
                    idut.TaskModule = null;
                }
            }

            if (m_ControllerModuleInstance != null)
            {
                m_ControllerModuleInstance.ControllerModuleInterface.CloseFile();
            }

            m_navigationMemento = new ViewNavigationMemento();

            CleanTreeBranch(treeModuleTreeRoot);
        }

        /// <summary>
        /// Validates through the engine, then starts the load on the progress worker with the file
        /// name as argument and ticks the progress timer every 2000 ms. Handlers are attached per
        /// open and the completion handler detaches them again. An invalid file shows a message and
        /// returns false; true means the load started, not that it finished.
        /// </summary>
        public virtual bool OnFileOpen(string szFileName)
        {
            bool bValid = false;

            bValid = m_EngineModuleInstance.EngineModuleInterface.IsFileValid(szFileName);

            if (bValid)
            {
                m_BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_BackgroundWorker_RunWorkerCompleted);
                m_BackgroundWorker.DoWork += new DoWorkEventHandler(OnLoadChipRunFileBackground);

                m_Timer.Interval = 2000;
                m_Timer.Tick += new EventHandler(UpdateFileOpenProgressDialog);
                m_Timer.Enabled = true;
                m_Timer.Start();

                m_BackgroundWorker.RunWorkerAsync(szFileName);

                return true;
            }

            MessageBox.Show("Invalid file.  Please choose another file.", m_szApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);

            return bValid;
        }

        /// <summary>
        /// Saves through the engine under a wait cursor restored in finally; engine exceptions
        /// propagate.
        /// </summary>
        public virtual void OnFileSave(string szFileName)
        {
            try
            {
                m_Console.ApplicationCursor = Cursors.WaitCursor;

                m_EngineModuleInstance.EngineModuleInterface.SaveFile(szFileName);
            }
            catch
            {
                throw;
            }
            finally
            {
                m_Console.ApplicationCursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Not implemented in this class and always throws.
        /// </summary>
        public virtual string OnFileSaveAs()
        {
            throw new ModuleManagement.Exceptions.PelmemexMethodNotImplementedException("The method or operation is not implemented.");
        }

        #endregion

        #region Private

        /// <summary>
        /// Sets the split viewer back reference on child views that implement ISplitViewerChild;
        /// others are left untouched.
        /// </summary>
        protected static void AssignSplitViewer(ISplitViewer splitViewer, IViewModule viewModule)
        {
            ISplitViewerChild child = viewModule as ISplitViewerChild;

            if (child != null)
            {
                child.SplitViewer = splitViewer;
            }
        }

        /// <summary>
        /// Copies the default report stylesheet and logo into the folder containing szPath,
        /// overwriting existing copies. Only FileNotFoundException is caught and shown; a missing
        /// target folder raises DirectoryNotFoundException, which propagates.
        /// </summary>
        protected static void CopyReportCssAndImage(string szPath)
        {
            string szFolderName = ModuleUtility.GetFolderPath(szPath);

            // copy css file to new directory
            try
            {
                System.IO.File.Copy(DATA_FILE_PATH.DefaultReportTemplateCss, Path.Combine(szFolderName, "ChipPrepReportTemplate.css"), true);
                // copy logo image file to exported file directory
                System.IO.File.Copy(Path.Combine(DATA_FILE_PATH.DefaultReportTemplateDirectory, "velnoria-logo.jpg"), Path.Combine(szFolderName, "velnoria-logo.jpg"), true);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("File not found error.", "Pelmemex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same copies into szSubDir under that folder; the subdirectory is not created here, so it
        /// must already exist.
        /// </summary>
        protected static void CopyReportCssAndImageToSubDir(string szPath, string szSubDir)
        {
            string szFolderName = ModuleUtility.GetFolderPath(szPath);
            szFolderName = Path.Combine(szFolderName, szSubDir);
            // copy css file to new directory
            try
            {
                System.IO.File.Copy(DATA_FILE_PATH.DefaultReportTemplateCss, Path.Combine(szFolderName, "ChipPrepReportTemplate.css"), true);
                // copy logo image file to exported file directory
                System.IO.File.Copy(Path.Combine(DATA_FILE_PATH.DefaultReportTemplateDirectory, "velnoria-logo.jpg"), Path.Combine(szFolderName, "velnoria-logo.jpg"), true);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("File not found error.", "Pelmemex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Pre-order collection of a TreeNode and all descendants into alViews.
        /// </summary>
        protected virtual void GetAllTreeNodesInArray(TreeNode rootNode, ArrayList alViews)
        {
            alViews.Add(rootNode);

            if (rootNode.Nodes.Count > 0)
            {
                for (int ii = 0; ii < rootNode.Nodes.Count; ii++)
                {
                    GetAllTreeNodesInArray(rootNode.Nodes[ii], alViews);
                }
            }
        }

        /// <summary>
        /// Collects every UserControl contained in split viewers below rootNode, not counting
        /// rootNode's own module; node Tags must be ModuleInstance or null because of the direct
        /// cast.
        /// </summary>
        protected virtual void GetAllViewModulesInSplitContainer(TreeNode rootNode, ArrayList alViews)
        {
            if (rootNode.Nodes.Count > 0)
            {
                for (int ii = 0; ii < rootNode.Nodes.Count; ii++)
                {
                    ModuleInstance mi = (ModuleInstance)rootNode.Nodes[ii].Tag;
                    if (mi != null)
                    {
                        if (mi.ModuleObject != null)
                        {
                            ISplitViewer sv = mi.ModuleObject as ISplitViewer;
                            if (sv != null)
                            {
                                List<UserControl> listView = sv.GetAllContainedViewModules();
                                foreach (UserControl ctrl in listView)
                                {
                                    alViews.Add(ctrl);
                                }
                            }
                        }
                    }
                    GetAllViewModulesInSplitContainer(rootNode.Nodes[ii], alViews);
                }
            }
        }

        /// <summary>
        /// Creates a view instance and records it so it can later be found by ID and deleted; a
        /// null item yields null.
        /// </summary>
        protected virtual ModuleInstance CreateInstanceByModuleItem(ModuleItem moduleItem)
        {
            if (moduleItem == null)
            {
                return null;
            }

            ModuleInstance mi = m_ModuleManager.CreateViewModule(moduleItem);

            // we want a dynamic allocation of view module object for each node
            // then later, when we remove nodes, we can delete this instance.
            // hence we keep track of every instance created here. That way we can walk through
            // the tree we create from the xml to find, for each node, which instance to send for deletion.
            arModulesCreated.Add(mi);

            return mi;
        }

        /// <summary>
        /// Creates a new instance for the first view item whose ID matches, else the first matching
        /// task item, and records it for tracking; null when the GUID is in neither list.
        /// </summary>
        protected virtual ModuleInstance FindModuleByGuidAndCreateInstance(string szGuid)
        {
            foreach (ModuleItem item in m_ViewModuleItemList)
            {
                if (item.ID == szGuid)
                {
                    ModuleInstance mi = m_ModuleManager.CreateViewModule(item);

                    // we want a dynamic allocation of view module object for each node
                    // then later, when we remove nodes, we can delete this instance.
                    // hence we keep track of every instance created here. That way we can walk through
                    // the tree we create from the xml to find, for each node, which instance to send for deletion.
                    arModulesCreated.Add(mi);

                    return mi;
                }
            }

            foreach (ModuleItem item in m_TaskModuleItemList)
            {
                if (item.ID == szGuid)
                {
                    ModuleInstance mi = m_ModuleManager.CreateTaskModule(item);

                    // we want a dynamic allocation of view module object for each node
                    // then later, when we remove nodes, we can delete this instance.
                    // hence we keep track of every instance created here. That way we can walk through
                    // the tree we create from the xml to find, for each node, which instance to send for deletion.
                    arModulesCreated.Add(mi);

                    return mi;
                }
            }

            return null;
        }

        /// <summary>
        /// Releases the progress timer when called with true.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                if (m_Timer != null)
                {
                    m_Timer.Dispose();
                }
            }
        }

        #region Protected

        /// <summary>
        /// Stops and unhooks the timer, builds the tree only when m_nError is 0, raises
        /// FileOpenComplete with the completion arguments, then detaches the worker handlers so the
        /// next OnFileOpen can attach them again.
        /// </summary>
        protected virtual void m_BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_nNumOfUpdateFileOpenProgressDialogCalled = 0;

            m_Timer.Stop();

            m_Timer.Tick -= new EventHandler(UpdateFileOpenProgressDialog);

            if (m_nError == 0)
            {
                AddTreeNode();
            }

            // fire my event
            fileOpenComplete(this, e);

            lock (sync_obj)
            {
                m_BackgroundWorker.DoWork -= new DoWorkEventHandler(OnLoadChipRunFileBackground);
                m_BackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(m_BackgroundWorker_RunWorkerCompleted);
            }
        }

        /// <summary>
        /// Empty hooks for derived classes.
        /// </summary>
        protected virtual void m_BackgroundWorker_RunWorkerMultipleFilesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Do nothing
        }

        protected virtual void m_BackgroundWorkerShortTask_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Do nothing
        }

        /// <summary>
        /// Worker-thread body: runs the engine load, stores its error code for the completion
        /// handler, and sets Result to the engine's error text, a generic message when the engine
        /// gave none, or null on success. m_bFileOpenInProgress brackets the load under sync_obj so
        /// progress reports pass only during it.
        /// </summary>
        protected virtual void OnLoadChipRunFileBackground(object sender, DoWorkEventArgs e)
        {
            string szError;

            lock (sync_obj)
            {
                m_bFileOpenInProgress = true;
            }

            m_nError = m_EngineModuleInstance.EngineModuleInterface.LoadFile((string)e.Argument, out szError);

            // put the error or some text into the result for message display...
            if (m_nError != 0)
            {
                if (string.IsNullOrEmpty(szError))
                {
                    e.Result = "Could not open the selected file.";
                }
                else
                {
                    e.Result = szError;
                }
            }
            else
            {
                e.Result = null; // no errors
            }

            lock (sync_obj)
            {
                m_bFileOpenInProgress = false;
            }
        }

        /// <summary>
        /// Forwards engine progress to the worker's ReportProgress only while a load runs, dropping
        /// reports that arrive outside one; ReportProgress needs WorkerReportsProgress enabled on
        /// the worker.
        /// </summary>
        protected virtual void UpdateProgressDialog(object sender, VelnoRiaProgressEventArgs e)
        {
            lock (sync_obj)
            {
                if (m_bFileOpenInProgress)
                {
                    m_BackgroundWorker.ReportProgress(e.ProgressPercentage, e.ProgressText);
                }
            }
        }

        /// <summary>
        /// Each tick raises the count; the derived value is the count times 3 capped at 100, so
        /// from the 34th tick (102) it stays at 100.
        /// </summary>
        protected virtual void UpdateFileOpenProgressDialog(object sender, EventArgs ea)
        {
            m_nNumOfUpdateFileOpenProgressDialogCalled++;

            int percentage = m_nNumOfUpdateFileOpenProgressDialogCalled * 3;

            if (percentage > 100)
            {
                percentage = 100;
            }
        }

        /// <summary>
        /// Adds the top TreeView node for the root view built by LoadRootViewModule, registering
        /// its icon in the image list under the root's instance ID; false when the root tree or its
        /// instance is missing. Other tree methods work on this node as Nodes[0].
        /// </summary>
        protected virtual bool CreateRootNode()
        {
            if (treeModuleTreeRoot == null)
            {
                return false;
            }

            ModuleInstance mi = FindModuleInstanceByID(treeModuleTreeRoot.Data as string);
            
            if (mi == null)
            {
                return false;
            }

            TreeNode tn = new TreeNode();

            tn.Text = treeModuleTreeRoot.DataTableItem("displayName") as string;
            tn.Tag = mi;

            int nImageKey = m_Console.TreeView.ImageList.Images.IndexOfKey(treeModuleTreeRoot.Data as string);

            if (nImageKey < 0) // does not exist yet
            {
                if (treeModuleTreeRoot.DataTableItem("displayIcon") == null)
                {
                    m_Console.TreeView.ImageList.Images.Add( mi.ViewModuleInterface.Image);
                }
                else
                {
                    if (treeModuleTreeRoot.DataTableItem("displayIcon") is Bitmap)
                    {
                        m_Console.TreeView.ImageList.Images.Add(treeModuleTreeRoot.DataTableItem("displayIcon") as Bitmap);
                    }
                    else if (treeModuleTreeRoot.DataTableItem("displayIcon") is Icon)
                    {
                        m_Console.TreeView.ImageList.Images.Add(treeModuleTreeRoot.DataTableItem("displayIcon") as Icon);
                    }
                }

                nImageKey = m_Console.TreeView.ImageList.Images.Count - 1;
                m_Console.TreeView.ImageList.Images.SetKeyName(nImageKey, treeModuleTreeRoot.Data.ToString());

            }

            tn.ImageIndex = nImageKey;
            tn.SelectedImageIndex = nImageKey;

            int nTreeNode = m_Console.TreeView.Nodes.Add(tn);

            if (nTreeNode < 0)
            {
                return false;
            }

            return true;
        }

        // Break the hands of task module with other modules
        protected virtual void DecoupleTaskModule(ModuleInstance moduleInstance)
        {
            if (moduleInstance == null)
            {
                return;
            }

            if (moduleInstance.TaskInterface == null)
            {
                return;
            }

            // Mirrors CoupleTaskModule: detaches the engine, unsubscribes the controller's data
            // handler with an equal delegate, and clears the application reference.
            moduleInstance.TaskInterface.RemoveEngineInterface();
            moduleInstance.TaskInterface.UpdateDataViaController -= new UpdateDataViaControllerEvent(m_ControllerModuleInstance.ControllerModuleInterface.OnUpdateDataEvent);

            IChangeTreeViewSelection ictvs = moduleInstance.TaskInterface as IChangeTreeViewSelection;
            if (ictvs != null)
            {
                ictvs.ApplicationModule = null;
            }
        }

        // Establish the hands of task module with other modules
        protected virtual void CoupleTaskModule(ModuleInstance moduleInstance)
        {
            if (moduleInstance == null)
            {
                return;
            }

            if (moduleInstance.TaskInterface == null)
            {
                return;
            }

            // The task gets the engine and routes its UpdateDataViaController events to the
            // controller; Initialize runs last so the task sees all wiring. Engine and controller
            // must be loaded.
            moduleInstance.TaskInterface.AddEngineInterface(m_EngineModuleInstance.EngineModuleInterface);
            
            moduleInstance.TaskInterface.UpdateDataViaController += 
                new UpdateDataViaControllerEvent(m_ControllerModuleInstance.ControllerModuleInterface.OnUpdateDataEvent);

            IChangeTreeViewSelection ictvs = moduleInstance.TaskInterface as IChangeTreeViewSelection;
            if (ictvs != null)
            {
                ictvs.ApplicationModule = this;
            }

            moduleInstance.TaskInterface.Initialize();
        }

        // Establish the hands of view module with other modules
        protected virtual void CoupleViewModule(ModuleInstance moduleInstance, string szSelectionProvider)
        {
            // Modules without a view interface are skipped entirely, Initialize included.
            if (moduleInstance.ViewModuleInterface == null)
            {
                return;
            }

            // Wiring order is engine, selection provider, controller key store, back references,
            // controller updates, console, external data, view change routing and context menu;
            // Initialize comes last so the view can rely on all of it.
            moduleInstance.ViewModuleInterface.AddEngineInterface(m_EngineModuleInstance.EngineModuleInterface);

            moduleInstance.ViewModuleInterface.SelectionProvider = szSelectionProvider;

            // Process keyContainerHashtable
            // ControllerModuleInstance should have StoreKeyHashtableInterface Interface
            // ViewModuleInstance should have ProcessKeyHashtableInterface Interface
            IStoreKeyHashtable storeInterface = m_ControllerModuleInstance.ControllerModuleInterface as IStoreKeyHashtable;
            // The key hashtable link is made only when the controller stores and the view
            // processes key hashtables.
            IProcessKeyHashtable processInterface = moduleInstance.ViewModuleInterface as IProcessKeyHashtable;
            if (storeInterface != null && processInterface != null)
            {
                processInterface.AddStoreKeyHashtableInterface(storeInterface);
            }

            IPublishingView pub = moduleInstance.ViewModuleInterface as IPublishingView;

            if (pub != null)
            {
                pub.ApplicationModule = this;
            }

            // Each coupling adds a subscription, so a coupled view is called on controller updates
            // until DecoupleViewModule removes it.
            m_ControllerModuleInstance.ControllerModuleInterface.UpdateModules += 
                new UpdateViewTaskModuleEvent(moduleInstance.ViewModuleInterface.OnUpdateViewTaskModuleEvent);

            IUpdateConsoleEditMenu idcm = moduleInstance.ViewModuleInterface as IUpdateConsoleEditMenu;

            if (idcm != null)
            {
                idcm.Console = m_Console;
            }

            IAccessExternalData iaed = moduleInstance.ViewModuleInterface as IAccessExternalData;

            if (iaed != null)
            {
                iaed.ExternalDataProvider = this;
            }

            IViewChange ctv = moduleInstance.ViewModuleInterface as IViewChange;
            IViewChangeHandler svh = m_ControllerModuleInstance.ControllerModuleInterface as IViewChangeHandler;

            if (ctv != null && svh != null)
            {
                ctv.ChangingViewViaController += new ChangingViewViaControllerEvent(svh.OnViewChanging);
            }

            IChangeTreeViewSelection ictvs = moduleInstance.ViewModuleInterface as IChangeTreeViewSelection;

            if (ictvs != null)
            {
                ictvs.ApplicationModule = this;
            }

            IUpdateContextMenu iucm = moduleInstance.ViewModuleInterface as IUpdateContextMenu;

            if (iucm != null)
            {
                // The console's context menu event now calls into the view, which keeps it
                // referenced until DecoupleViewModule unsubscribes.
                m_Console.UpdateContextMenuForViewModules += new OnUpdateContextMenuForViewModules(iucm.UpdateContextMenuForViewModules);
                iucm.ApplicationModule = this;
            }

            moduleInstance.ViewModuleInterface.Initialize();
        }

        protected virtual void DecoupleViewModule(ModuleInstance moduleInstance)
        {
            if (moduleInstance.ViewModuleInterface == null)
            {
                return;
            }

            // Removing with a new delegate works because delegates compare equal by target and
            // method; this stops controller and console from calling into a view about to be
            // deleted, and the split viewer reference from AssignSplitViewer is cleared too.
            m_ControllerModuleInstance.ControllerModuleInterface.UpdateModules -= new UpdateViewTaskModuleEvent(moduleInstance.ViewModuleInterface.OnUpdateViewTaskModuleEvent);

            ISplitViewerChild svc = moduleInstance.ViewModuleInterface as ISplitViewerChild;

            if (svc != null)
            {
                svc.SplitViewer = null;
            }

            IUpdateConsoleEditMenu idcm = moduleInstance.ViewModuleInterface as IUpdateConsoleEditMenu;

            if (idcm != null)
            {
                idcm.Console = null;
            }

            IAccessExternalData iaed = moduleInstance.ViewModuleInterface as IAccessExternalData;

            if (iaed != null)
            {
                iaed.ExternalDataProvider = null;
            }

            IViewChange ctv = moduleInstance.ViewModuleInterface as IViewChange;
            IViewChangeHandler svh = m_ControllerModuleInstance.ControllerModuleInterface as IViewChangeHandler;

            if (ctv != null && svh != null)
            {
                ctv.ChangingViewViaController -= new ChangingViewViaControllerEvent(svh.OnViewChanging);
            }

            IChangeTreeViewSelection ictvs = moduleInstance.ViewModuleInterface as IChangeTreeViewSelection;

            if (ictvs != null)
            {
                ictvs.ApplicationModule = null;
            }

            IUpdateContextMenu iucm = moduleInstance.ViewModuleInterface as IUpdateContextMenu;

            if (iucm != null)
            {
                m_Console.UpdateContextMenuForViewModules -= new OnUpdateContextMenuForViewModules(iucm.UpdateContextMenuForViewModules);
                iucm.ApplicationModule = null;
            }
        }

        /// <summary>
        /// Base answer is true, which makes ExportCSV show its analyze-first reminder.
        /// </summary>
        protected virtual bool NeedBackgroundWorker()
        {
            return true;
        }

        /// <summary>
        /// Strips the executable's file name and then its folder by scanning twice for the last
        /// separator, then appends AnalysisConfig and the XML's algorithm name. Example:
        /// C:\Apps\Tool\bin\app.exe becomes C:\Apps\Tool, then C:\Apps\Tool\AnalysisConfig\ plus
        /// the algorithm. With one separator, as in C:\app.exe, the result is C: without the config
        /// part; with none, the path is returned unchanged.
        /// </summary>
        protected virtual string GetConfigFilePath()
        {
            string szSlash = Path.DirectorySeparatorChar.ToString();
            string szPath = Application.ExecutablePath;
            int nIndex_Slash_LastPosition = -1;

            for (int ii = 0; ii < szPath.Length; ++ii)
            {
                char temp = szPath[ii];
                string szTemp1 = temp.ToString();

                if (szSlash == szTemp1)
                {
                    nIndex_Slash_LastPosition = ii;
                }
            }

            if (nIndex_Slash_LastPosition >= 0)
            {
                // Removing from the separator to the end drops the separator and everything after
                // it.
                int count = szPath.Length - nIndex_Slash_LastPosition;

                szPath = szPath.Remove(nIndex_Slash_LastPosition, count);

                nIndex_Slash_LastPosition = -1;

                for (int ii = 0; ii < szPath.Length; ++ii)
                {
                    string szTemp1 = szPath[ii].ToString();

                    if (szSlash == szTemp1)
                    {
                        nIndex_Slash_LastPosition = ii;
                    }
                }

                if (nIndex_Slash_LastPosition >= 0)
                {
                    int count1 = szPath.Length - nIndex_Slash_LastPosition;

                    szPath = szPath.Remove(nIndex_Slash_LastPosition, count1);
                    szPath = Path.Combine(szPath, "AnalysisConfig", m_bxr.GetAlgorithm());

                }
            }

            return szPath;
        }

        /// <summary>
        /// Same derivation, ending in the XML's secondary algorithm name.
        /// </summary>
        protected virtual string GetSecondaryConfigFilePath()
        {
            string szSlash = Path.DirectorySeparatorChar.ToString();
            string szPath = Application.ExecutablePath;
            int nIndex_Slash_LastPosition = -1;

            for (int ii = 0; ii < szPath.Length; ++ii)
            {
                char temp = szPath[ii];
                string szTemp1 = temp.ToString();

                if (szSlash == szTemp1)
                {
                    nIndex_Slash_LastPosition = ii;
                }
            }

            if (nIndex_Slash_LastPosition >= 0)
            {
                int count = szPath.Length - nIndex_Slash_LastPosition;

                szPath = szPath.Remove(nIndex_Slash_LastPosition, count);

                nIndex_Slash_LastPosition = -1;

                for (int ii = 0; ii < szPath.Length; ++ii)
                {
                    string szTemp1 = szPath[ii].ToString();

                    if (szSlash == szTemp1)
                    {
                        nIndex_Slash_LastPosition = ii;
                    }
                }

                if (nIndex_Slash_LastPosition >= 0)
                {
                    int count1 = szPath.Length - nIndex_Slash_LastPosition;

                    szPath = szPath.Remove(nIndex_Slash_LastPosition, count1);
                    szPath = Path.Combine(szPath, "AnalysisConfig", m_bxr.GetSecondaryAlgorithm());

                }
            }

            return szPath;
        }
        #endregion

        #endregion

        #region Dispose

        /// <summary>
        /// Exposes the XML reader to other components.
        /// </summary>
        public VelnoRiaAppXmlReader VelnoRiaAppXmlReader
        {
            get { return m_bxr; }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Tool singleton manage

        /// <summary>
        /// Returns the first registered singleton whose ToolName equals szName exactly, or null.
        /// </summary>
        public IToolSingleton GetToolSingleton(string szName)
        {
            foreach (IToolSingleton iTool in m_listToolSingletons)
            {
                if (iTool.ToolName == szName)
                {
                    return iTool;
                }
            }

            return null;
        }

        /// <summary>
        /// The setter may replace the list or set it to null, in which case AddToolSingleton
        /// ignores additions.
        /// </summary>
        public List<IToolSingleton>  ToolSingletonList
        {
            get { return m_listToolSingletons; }
            set { m_listToolSingletons = value; }
        }

        public void AddToolSingleton(IToolSingleton toolSingleton)
        {
            if (m_listToolSingletons != null)
            {
                m_listToolSingletons.Add(toolSingleton);
            }
        }

        #endregion

        #region IFrameworkInit Members

        /// <summary>
        /// Subscribes to structure-change and attribute-refresh events on EventHub; UninitModule
        /// removes the same handlers.
        /// </summary>
        public virtual void InitModule()
        {
            EventHub.AddHandler(FrameworkEvent.AuditAppViewStructure, new AuditAppViewStructureEvent(onAppViewStructureChangedEvent));
            EventHub.AddHandler("RefreshAttributeTreeNodes", new EventHubEvent(onRefreshAttributeTreenodes));
        }

        public virtual void UninitModule()
        {
            EventHub.RemoveHandler(FrameworkEvent.AuditAppViewStructure, new AuditAppViewStructureEvent(onAppViewStructureChangedEvent));
            EventHub.RemoveHandler("RefreshAttributeTreeNodes", new EventHubEvent(onRefreshAttributeTreenodes));
        }

        /// <summary>
        /// Re-checks every removable node below the root against the engine and rebuilds the
        /// TreeView only when a view was added or removed; before the root view loads nothing
        /// happens.
        /// </summary>
        public void onAppViewStructureChangedEvent(object sender, EventArgs args)
        {
            if (treeModuleTreeRoot == null)
                return;

            // assume nothing has changed
            bool anyDisplayTreeChanges = false;
            for (int ii=0; ii < treeModuleTreeRoot.ChildNodes.Count; ii++)
            {
                // check the instance
                DataTree thisNode = treeModuleTreeRoot.ChildNodes[ii];
                if (UpdateDisplayTreeRemovableNodes(treeModuleTreeRoot, thisNode))
                    anyDisplayTreeChanges = true;
            }
            if (anyDisplayTreeChanges)
                this.RefreshTree();
        }

        /// <summary>
        /// Refreshes attribute node texts without rebuilding the tree.
        /// </summary>
        public void onRefreshAttributeTreenodes(object sender, EventArgs args)
        {
            RefreshAttributeTreeNodes();
        }

        #endregion

        /// <summary>
        /// This class reports undo and redo as supported.
        /// </summary>
        public virtual bool SupportsUndoRedo()
        {
            return true;
        }
    }
}
