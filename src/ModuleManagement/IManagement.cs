/*
 * Declares the contracts through which application, engine, view, task and widget modules
 * cooperate, plus the enums and delegates they share. An application module loads engine,
 * controller, view and task modules by GUID string and handles file, export and report commands.
 * The engine it holds stores data addressed by a data name, an optional key and a module GUID, and
 * it raises progress and update events. View and task modules receive that engine through
 * AddEngineInterface. Widgets carry an engine together with provider, field and key strings that
 * name what they display. Many small single-method interfaces let a module declare one extra
 * capability beside these main contracts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using System.Drawing;
using System.ComponentModel;
using System.Security.Permissions;
using ModuleManagement.Interfaces;
using ModuleManagement.Toolbar;

namespace ModuleManagement
{
    /// <summary>
    /// The values carry no explicit numbers, so they run from 0 for ID to 6 for Association in
    /// declaration order; reordering them changes any stored or compared numeric value.
    /// </summary>
    public enum ModuleFilterType
    {
        ID,
        Name,
        ModuleType,
        Product,
        Children,
        Container,
        Association
    }

    /// <summary>
    /// None is declared first and so equals 0, which is also the value an unassigned field of this
    /// type holds.
    /// </summary>
    public enum ModuleType
    {
        None,
        View,
        Configuration,
        Menu,
        Application,
        Security,
        Engine,
        Task,
        UI,
        Controller,
        Command,
        Tool
    }

    /// <summary>
    /// StopRecordingUndoableEvents returns a List of Object, the same type the undo and redo
    /// methods take, so a recording made between Begin and Stop can be passed back to either. The
    /// elements are untyped, so the recorder and the replayer must agree on what they hold.
    /// </summary>
    public interface IRecordUndoableEvents
    {
        void BeginRecordingUndoableEvents();
        List<Object> StopRecordingUndoableEvents();
        Boolean UndoRecordedUndoableEvents(List<Object> arList);
        Boolean RedoRecordedUndoableEvents(List<Object> arList);
    }
}

namespace ModuleManagement.Interfaces
{
    public interface IAutoStep
    {
        void PlayAutoStep();
        void StopAutoStep();

        /// <summary>
        /// The interface fixes only that the interval is an int; it states no unit.
        /// </summary>
        int AutoStepTimeInterval
        {
            get; set;
        }
    }
}

namespace ModuleManagement
{
    public delegate void SubAnalysisTypeEventHandler(Object sender, SubAnalysisTypeEventArgs ea);
}

namespace ModuleManagement.Interfaces
{
    public interface IBroadcastProbeType
{
    /// <summary>
    /// Pairs with IUpdateProbeType below, which pushes a probe type in as a plain string, whereas
    /// this event announces a change with ProbeTypeChangedEventArgs.
    /// </summary>
    event ProbeTypeChangedEvent ProbeTypeChanged;
}

    public interface IConvertToMoreSample
    {
        /// <summary>
        /// newFileName is passed by ref, so an implementation can read the name it receives and
        /// replace it with another before returning, alongside the Boolean result.
        /// </summary>
        bool OnConvertToMoreSample(ref string newFileName);
    }

    public interface IConvertToEndPoint
    {
        bool OnConvertToEndPoint(ref string newFileName);
        /// <summary>
        /// A check kept separate from OnConvertToEndPoint, which also takes its file name by ref.
        /// </summary>
        bool CanConvertToEndPoint();
    }

    public interface INavigateToOverlay
    {
        void NavigateToOverlay(String key);
    }

    public interface IGetViewModuleUpdate
    {
        void OnViewModuleUpdate(Object sender, EventArgs e);
    }

    public interface IUpdateProbeType
    {
        void UpdateProbeType(string szProbeType);
    }

    public interface IUpdateConsoleEditMenu
    {
        void UpdateConsoleEditMenu();

        /// <summary>
        /// The property is settable, so the console can be supplied from outside the
        /// implementation.
        /// </summary>
        IConsole Console
        {
            get;
            set;
        }
    }

    // /////////////////////////////////////////////
    // ModuleManagement.Interfaces.IUpdateNavigationTree
    //
    // Navigation interface class
    // /////////////////////////////////////////////
    public interface IUpdateNavigationTree
    {
        void UpdateNavigationTree();
    }

    public interface IChangeTreeViewSelection
{
    IApplicationModule ApplicationModule
    {
        get; set;
    }
}

    /// <summary>
    /// UpdateContextMenuForViewModules matches the OnUpdateContextMenuForViewModules delegate
    /// signature, so an implementation can be subscribed directly to an event of that type.
    /// </summary>
    public interface IUpdateContextMenu
    {
        IApplicationModule ApplicationModule
        {
            get; set;
        }

        void UpdateContextMenuForViewModules(object sender, List<VelnoRiaToolbar> e);

    }

    public interface IProcessKeyHashtable
    {
        /// <summary>
        /// The property is read-only here, so through this interface the store can only be supplied
        /// via AddStoreKeyHashtableInterface.
        /// </summary>
        IStoreKeyHashtable StoreKeyHashtable
        {
            get;
        }

        Boolean AddStoreKeyHashtableInterface(IStoreKeyHashtable storeKeyHashtable);

    }

    /// <summary>
    /// Lookups come in two forms: by view module, or by a selection-provider string like the
    /// SelectionProvider that IViewModule and IWidget expose. Results are non-generic Hashtables,
    /// so keys and values come back as object and must be cast.
    /// </summary>
    public interface IStoreKeyHashtable
    {
        Hashtable GetKeyHashtable(IViewModule viewModule);
        Hashtable GetKeyHashtable(string selectionProvider);
        void ClearAllKeyHashtable();
    }

    public interface IDirectUpdateTask
    {
        /// <summary>
        /// Declaring set before get makes no difference in C#; the property is read-write.
        /// </summary>
        ITaskModule TaskModule { set; get; }
    }

    public interface IDirectUpdateFromEngine
    {
        void UpdateTaskControl();
    }

    public interface ICallTaskModuleUpdate
    {
        event EventHandler UpdateTaskModule;
    }
}

namespace ModuleManagement
{
    public interface IEngineAccessAnalysis
    {
        /// <summary>
        /// Returns an EngineResult, the same result type IEngineQuery uses, rather than a Boolean
        /// like the checks below.
        /// </summary>
        EngineResult SetForceManualCornerFinding(bool force);
        void ResetAnalysisFlag();
        void SetAnalysisFlag();

        bool InitializeManualThresholdAlgorithm
        {
            get; set;
        }
        Boolean IsDataProcessed();
        Boolean NeedToPerformAnalysis();
        /// <summary>
        /// Takes the algorithm as a name string, so callers and implementations must agree on exact
        /// spellings.
        /// </summary>
        Boolean SupportsAlgorithm(string name);

        // Returns 0 no error
        // 1 user cancelled operation
        // 2 error
        int PerformAnalysis();
    }


    public interface IEngineAccessSNPAnalysis
    {
        AssayDatabaseOptions AssayDatabaseOption
        {
            get; set;
        }
    }
}

namespace ModuleManagement.Interfaces
{
    public interface IViewNavigation
{
    /// <summary>
    /// objData is typed as Object, as are GenerateViewNavigationData's result and
    /// AcceptViewNavigationData's argument below, so whatever one module generates must be a
    /// runtime type the receiving module expects.
    /// </summary>
    Boolean SetViewActiveByModuleID(string szModuleID, Object objData);
}

public interface IGenerateViewNavigationData
{
    Object GenerateViewNavigationData();      
}

public interface IAcceptViewNavigationData
{
    Boolean AcceptViewNavigationData(Object objData);
}

    // /////////////////////////////////////////////
    // ModuleManagement.Interfaces.IApplicationModule
    //
    // Management interface for application modules
    // /////////////////////////////////////////////
    public interface IApplicationModule : IApplicationModuleFile
    {
        /// <summary>
        /// Takes the raw argument array; ICommandLineModule.InitializeCommandLine takes the same
        /// kind of array but also returns a message through out.
        /// </summary>
        Boolean InitializeConsole(string[] szArguments);
        Int32 AddTreeNode();
        Boolean AddConsoleInterface(IConsole console);
        UserControl UpdateTaskPanel(TreeViewEventArgs e);
        /// <summary>
        /// Each loader identifies a module by a GUID passed as a string. bool and Boolean are the
        /// same type, so the mixed spellings here carry no difference.
        /// </summary>
        Boolean LoadEngineModule(String szGUID);
        Boolean LoadControllerModule(String szGUID);
        bool LoadRootViewModule(string szGUID);
        Boolean LoadViewModuleToList(String szGUID);
        Boolean LoadTaskModuleToList(String szGUID);

        /// <summary>
        /// defaultIndex is an out parameter that every implementation must assign. It and
        /// ExportCSV's optionIndex are both Int32, mirroring the ExportOptions and ExportAll pair
        /// in IEngineExporter.
        /// </summary>
        String ExportOptions(out Int32 defaultIndex);
        String DefaultExportFileName();
        void ExportCSV(String szSource, String szTarget, Int32 optionIndex);
        Boolean IsExportable();
        Boolean ReadyForExport();
        bool IsFileReadOnly();
        void FileOpenCompletedMessage();
        bool CanFileSaveAs();
        string GetUserGuideFileName();
        IConsole Console { get; }
        /// <summary>
        /// Progress reporting is wired by handing in a BackgroundWorker or a Form;
        /// AddShortTaskProgress takes a worker separate from the one given to AddProgressBarWorker.
        /// </summary>
        Boolean AddProgressBarWorker(BackgroundWorker backgroundWorkerProgress);
        bool AddProgressDialog(Form form);
        Boolean AddShortTaskProgress(BackgroundWorker backgroundWorkerShortTask);
        
        void ChangeRootNameToOriginal();
        void UpdateRootNode();
        /// <summary>
        /// The LinkDemand requires the immediate caller to hold unrestricted EnvironmentPermission
        /// under code access security. nReportType is the same Int32 that IsReportEnable,
        /// IsReportVisible and IEngineModule.CreateReport take.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)] Boolean OnCreateReport(Int32 nReportType);
       Boolean IsReportEnable(Int32 nReportType);
       Boolean IsReportVisible(Int32 nReportType);
       Boolean SupportsUndoRedo();

       /// <summary>
       /// Engine is read-write while Controller is read-only, so a controller cannot be replaced
       /// through this interface.
       /// </summary>
       IEngineModule Engine { get; set; }
       IControllerModule Controller { get; }

        string AboutTitle { get; }
        string AboutProductName { get; }
        string ApplicationVersion { get; }

        // Tree Node Management
        Int32 ChangeTreeNode(String szTreeNodeName);
        /// <summary>
        /// The three overloads add a module ID and then an Object payload; that payload is untyped
        /// like the navigation data above, so its runtime type must suit the receiver.
        /// </summary>
        Int32 ChangeTreeNode(String szTreeNodeName, String szModuleID);
        Int32 ChangeTreeNode(String szTreeNodeName, String szModuleID, Object objData);

        /// <summary>
        /// arPages is an out parameter, so an implementation must assign it, possibly to null, even
        /// when countOnly is true.
        /// </summary>
        int GetOptionsDialogPages(bool countOnly, out ArrayList arPages);

        void CallEditMenuMethod(string szGuid);

        /// <summary>
        /// All three strings are out parameters and must each be assigned before the method
        /// returns.
        /// </summary>
        void GetTreeNodeAndPrimary(out string szTreeNode, out string szPrimary, out string szGuid);
    }

    /// <summary>
    /// Open and new return Boolean, save returns nothing, and save-as returns a String; an open is
    /// also signalled through the FileOpenComplete event.
    /// </summary>
    public interface IApplicationModuleFile
    {
        string FileDialogFilter
        {
            get; set;
        }
        void OnFileClose();

        Boolean OnFileNew();
        Boolean OnFileOpen(String szFileName);
        void OnFileSave(String szFileName);
        String OnFileSaveAs();

        Boolean IsFileModified(String szFileName);

        event EventHandler FileOpenComplete;

        bool IsNewFile();

        string NewFilePath { get; set; }
    }

    public interface ISupportUpdateCall
    {
        /// <summary>
        /// Both methods take an Int32 nCall; CallUpdateRenderer adds a KeyData list of the kind
        /// ISplitViewer.UpdateCalls passes.
        /// </summary>
        void UpdateCall(Int32 nCall);
        void CallUpdateRenderer(Int32 nCall, List<KeyData> lKeys);
    }

    public interface ISupportUndoRedoCall
    {
        void UndoRedoCall(Int32 nCall);
    }

    /// <summary>
    /// Undo and redo each come in three overloads: to a ViewNavigationState, to a DateTime, or with
    /// no argument. INavigationMomentoNavigate offers the same DateTime form for NavigateBack and
    /// NavigateForward.
    /// </summary>
    public interface IUndoRedoCall
    {
        UndoMemento UndoMemento { get; }
        void UndoCall(ViewNavigationState vns);
        void UndoCall(DateTime dt);
        void UndoCall();
        void RedoCall(ViewNavigationState vns);
        void RedoCall(DateTime dt);
        void RedoCall();

    }
}

namespace ModuleManagement
{
    /// <summary>
    /// InitModule and UninitModule form a pair; the interface itself enforces no order between
    /// them.
    /// </summary>
    public interface IFrameworkInit
    {
        void InitModule();
        void UninitModule();
    }
}

namespace ModuleManagement.Interfaces
{
    public interface IAttributeNodeFactory
    {
        ModuleInstance CreateAttributeNode(Int32 nID, String szAttributeID);
    }
}

namespace ModuleManagement
{
    // /////////////////////////////////////////////
    // ModuleManagement.IEngineModule
    //
    // Management interface for computational modules
    // /////////////////////////////////////////////
    public interface IEngineModule
    {
        IApplicationModule ApplicationModule { get; set; }
        Boolean IsFileModified(String szFileName);
        Boolean IsFileValid(String szFileName);
        Int32 InitializeEngine();

        /// <summary>
        /// Reads return their value through an out Object, and every method returns an Int32 code.
        /// The At variants add a data key beside the data name and module GUID. Every value passes
        /// as Object and must be cast by the reader.
        /// </summary>
        Int32 GetDataAt(String szData, String szDataKey, String szModuleGUID, out Object o);
        Int32 SetDataAt(String szData, String szDataKey, String szModuleGUID, Object o);
        Int32 GetData(String szData, String szModuleGUID, out Object o);
        Int32 UpdateDataAt(String szData, String szDataKey, String szModuleGUID, Object o);
        Int32 SetData(String szData, String szModuleGUID, Object o);

        Int32 DeinitializeEngine();

        /// <summary>
        /// Failure can be reported both through the Int32 result and as text in szError, which
        /// every implementation must assign.
        /// </summary>
        Int32 LoadFile(String szFileName, out String szError);
        Int32 CloseFile();
        Int32 SaveFile(String szFileName);
        Int32 SaveFileAs(String szFileName, String szBarcode);
        /// <summary>
        /// szLine is passed by ref, so an implementation can read the incoming line and write back
        /// a new one.
        /// </summary>
        Boolean CreateReport(Int32 nReportType, ref string szLine);

        /// <summary>
        /// UpdateModules uses the UpdateViewTaskModuleEvent delegate, whose signature
        /// IViewModule.OnUpdateViewTaskModuleEvent matches, so view modules can subscribe that
        /// method directly.
        /// </summary>
        event UpdateViewTaskModuleEvent UpdateModules;
        event OnVelnoRiaReportProgress BackendReportProgress;
        event OnVelnoRiaReportProgressCancelled BackendReportProgressCancelled;
        event OnVelnoRiaReportProgress FileReportProgress;
        event ReportProgressDelegate ReportProgressEvent;
        event CancellationPendingDelegate CancellationPendingEvent;
    }

    // /////////////////////////////////////////////
    // ModuleManagement.IViewModule
    //
    // Management interface for view modules
    // /////////////////////////////////////////////
    public interface IViewModule
    {
        /// <summary>
        /// Image is read-only, while the naming, attribute, tag and selection properties below are
        /// all read-write.
        /// </summary>
        System.Drawing.Image Image
        {
            get;
        }
        String TreeNodeName { get; set; }
        String AttributeName { get; set; }
        Int32 AttributeID { get; set; }
        String Tag1 { get; set; }
        String Tag2 { get; set; }
        String SelectionProvider { get; set; }
        Boolean RenderView();
        Boolean UpdateView();
        void ClearView();
        /// <summary>
        /// AddEngineInterface hands the view an engine; ITaskModule declares the same method plus
        /// RemoveEngineInterface.
        /// </summary>
        Boolean AddEngineInterface(IEngineModule engineModule);
        Boolean Initialize();
        void OnUpdateViewTaskModuleEvent(Object sender, UpdateViewTaskModuleEventArgs ea);
        void MakeViewActive();
        void MakeViewInactive();
    }
}

namespace ModuleManagement.Interfaces
{
    public interface IViewModuleToolStrip
    {
        ToolStrip ToolStrip { get; }
    }

    /// <summary>
    /// Lets a hosted view reach the ISplitViewer that contains it; the property is settable, so the
    /// host can be assigned to the view.
    /// </summary>
    public interface ISplitViewerChild
{
    ISplitViewer SplitViewer
    {
        get; set;
    }
}
}

namespace ModuleManagement
{
    // /////////////////////////////////////////////
    // ModuleManagement.ISplitViewer
    //
    // A container viewer that can host 2 ViewModules
    // that are rendered in side-by-side viewing
    // /////////////////////////////////////////////
    public interface ISplitViewer
{
    /// <summary>
    /// A split view holds a primary and a secondary view; LoadViewModules accepts either an Int32
    /// or a string identifier.
    /// </summary>
    void AddPrimaryView(IViewModule viewInterface);
    void AddSecondaryView(IViewModule viewInterface);
    Boolean LoadViewModules(Int32 nUniqueID);
    Boolean LoadViewModules(string szUniqueIdentifier);
    Boolean UnloadViewModules();
    IViewModule GetActivePrimaryView();
    IViewModule GetActiveSecondaryView();
    /// <summary>
    /// nPassFail is an Int32 and lKeys is a KeyData list, the same key type that
    /// ISupportUpdateCall.CallUpdateRenderer takes.
    /// </summary>
    void UpdateCalls(Object sender, Int32 nPassFail, List<KeyData> lKeys);
    void UpdateSecondaryToolbar();
    /// <summary>
    /// Contained views are returned as WinForms UserControls rather than IViewModule, so callers
    /// that need the module interface must cast.
    /// </summary>
    List<System.Windows.Forms.UserControl> GetAllContainedViewModules();
    List<System.Windows.Forms.UserControl> GetAllPrimaryViews();
    ToolStrip GetPrimaryToolStrip();
    ToolStrip GetSecondaryToolStrip();

    Int32 SplitID { get; set; }
    String SplitTag1 { get; set; }
    String SplitTag2 { get; set; }
    Boolean AttributeParent { get; set; }
    String AttributeName { get; set; }
    Boolean IsInherit { get; set; }

    void CollapseSecondaryPane();
    void ResetPane();

    void HidePrimaryExpandCollapseButton();
    void ShowPrimaryExpandCollapseButton();
}

    public interface INavigationMomentoNavigate
    {
        /// <summary>
        /// GetCurrentViewState returns the same ViewNavigationState type that IUndoRedoCall's undo
        /// and redo overloads accept.
        /// </summary>
        ViewNavigationMemento NavigationMemento { get; }
        ViewNavigationState GetCurrentViewState();
        void NavigateBack();
        void NavigateBack(DateTime tm);
        void NavigateForward();
        void NavigateForward(DateTime tm);
        void ViewChanging();
    }
}

namespace ModuleManagement.Interfaces
{
    public interface IAcceptXmlConfig
    {
        Boolean ConfigureWithXml(String xml);
    }
}

namespace ModuleManagement
{
    // /////////////////////////////////////////////
    // ModuleManagement.ControllerModule
    //
    // Management interface for a ControllerModule
    // /////////////////////////////////////////////
    public interface IViewChangeHandler
{
    void OnViewChanging(Object sender, ChangingViewViaControllerEventArgs arg);
}

    public interface IViewChange
    {
        /// <summary>
        /// Takes the new module's GUID as a string and answers with a Boolean.
        /// </summary>
        Boolean BeforeChange(String newModuleGUID);
        
        event ChangingViewViaControllerEvent ChangingViewViaController;
    }
}

namespace ModuleManagement.Interfaces
{
    public interface IImageWidget : IWidget
    {
        Boolean ShowOverlays { get; set; }
        void AutoContrast();
    }

    public interface IMultiWidget
    {
        /// <summary>
        /// WidgetProvider is a string here, not an IWidgetProvider instance.
        /// </summary>
        string WidgetProvider { get; set; }
    }

    public interface ITableWidget : IWidget
{
    void ShowSelectedRows();
}

    public interface ILegendControl
{
    ToolStripButton GetToggleVisibilityButton();
}

    public interface IChartWidgetBase : IWidget
{
    
    string DisplayName
    {
        get; set;
    }

    ChartWidgetRangeType YRangeType
    {
        get; set;
    }

    /// <summary>
    /// ManualRange is a System.Drawing.Size, so both of its values are integers.
    /// </summary>
    Size ManualRange
    {
        get; set;
    }

    Boolean LogGraph
    {
        get; set;
    }

    void IncrementLogDecimal();
    void DecrementLogDecimal();

    Boolean EditBounds
    {
        get; set;
    }
    Boolean ShowThreshold
    {
        get; set;
    }

    Boolean AllowThresholdEdit
    {
        get; set;
    }

    Boolean ShowTooltips
    {
        get; set;
    }

    Boolean ShowInvalid
    {
        get; set;
    }

    Boolean ShowToolbar
    {
        get; set;
    }

    Boolean EnableClickSelection
    {
        get; set;
    }
}

/// <summary>
/// The values are lowercase and implicitly numbered, so auto is 0 and is the default for an
/// unassigned field of this type.
/// </summary>
public enum ChartWidgetRangeType
{
    auto,
    full,
    manual
}

    public interface INavigateToImageView
{
    void SetImageViewActive(string key);
}

    public interface IChartWidget : IChartWidgetBase
    {
        Boolean RenderBackground { get; set; }
        bool DimBackgroundRendering { get; set; }
        Boolean ShowSelectionTitle { get; set; }
        /// <summary>
        /// BackgroundDataProvider and BackgroundDataKeys parallel IWidget's DataProvider and
        /// DataKeys with the same types.
        /// </summary>
        String BackgroundDataProvider { get; set; }
        List<KeyData> BackgroundDataKeys { get; set; }
        Boolean EnableBufferedRenderingMode { get; set; }
    }

    public interface IGraphToolBar
    {
        void EnablePlayButton(Boolean flag);
    }

    // returns screen title of a graph view
    // if MainGraphView has more graph than two, having
    // full volumetric, centric chart, better if we have screen title along with the
    // graph type
    public interface IGraphView
    {
        string GraphTab { get; set; }
    }
}

namespace ModuleManagement
{
    public interface IEngineQuery
    {
        /// <summary>
        /// Query and Execute share the EngineQuery argument and the EngineResult result; only the
        /// parameter name distinguishes a query from a command.
        /// </summary>
        EngineResult Query(EngineQuery query);

        EngineResult Execute(EngineQuery command);
    }
}

namespace ModuleManagement.Interfaces
{
    public interface IPublishTopLevelButtons
    {
        VelnoRiaToolbar[] VelnoRiaToolbars { get; }
    }

    public interface IManageToolSingletons
    {
        /// <summary>
        /// Looks up a tool by a name string; IToolSingleton carries a read-write ToolName of the
        /// same type.
        /// </summary>
        IToolSingleton GetToolSingleton(string szName);

        List<IToolSingleton> ToolSingletonList { get; set; }

        void AddToolSingleton(IToolSingleton toolSingleton);
    }

    public interface IToolSingleton
    {
        String ToolName { get; set; }
        void ShowToolDialog();

        /// <summary>
        /// T appears in no parameter and the result is object, so callers must name T explicitly
        /// and cast the returned value. SetExternalDataObject, by contrast, can infer T from its
        /// argument.
        /// </summary>
        object GetExternalDataObject<T>();

        void SetExternalDataObject<T>(T root);
    }

    public interface IOpenMultipleFiles
    {
        Boolean OnMultipleFilesOpen(List<String> fileNames);
    }

    public interface IAccessOptionsDialog
    {
        Form MainDialog { get; set; }
    }

    public interface IAccessExternalData
    {
        IApplicationModule ExternalDataProvider
        {
            get; set;
        }
    }

    public interface IModifyNewChipRun
    {
        /// <summary>
        /// ChipRun is written fully qualified because the Pelmemex.VelnoRia.DataModel namespace is
        /// not imported in this file.
        /// </summary>
        void ModifyNewChipRun(Pelmemex.VelnoRia.DataModel.ChipRun chipRun);
    }

    /// <summary>
    /// The options-page events below use these two delegates, both with the standard sender and
    /// EventArgs shape.
    /// </summary>
    public delegate void OptionsPageChangedEventHandler(object sender, EventArgs e);
    public delegate void OptionsPageChangesAppliedEventHandler(object sender, EventArgs e);

    public interface IOptionsDialogPage
{
    bool IsDirty();
    string Group();
    string Label();
    Image SmallImage();
    Image LargeImage();
    string Description();
    bool ShowDescription();
    /// <summary>
    /// Apply returns a Boolean, OK returns a DialogResult, and Cancel returns nothing.
    /// </summary>
    bool OnButtonApply();
    DialogResult OnButtonOK();
    void OnButtonCancel();
    event OptionsPageChangedEventHandler PageChangedEvent;
    event OptionsPageChangesAppliedEventHandler PageChangesAppliedEvent;
}

    public interface IPublishWriter
{
    object PublishData1 { get; }
    object PublishData2 { get; }
}

    public interface IPublishingView
    {
        IApplicationModule ApplicationModule
        {
            get; set;
        }
        void UpdateDashboard();
    }

    public interface IViewMap
    {
        bool IsMapVisible();
        void CloseMap();
    }

    /// <summary>
    /// A widget holds its engine, strings naming its data provider, field, command and selection
    /// provider, and KeyData lists for data keys and selection keys.
    /// </summary>
    public interface IWidget
    {
        IEngineModule Engine { get; set; }
        string ProbeTypeID { get; set; }
        string DataProvider { get; set; }
        string DataField { get; set; }
        string DataCommand { get; set; }
        string SelectionProvider { get; set; }
        List<KeyData> DataKeys { get; set; }
        List<KeyData> SelectionKeys { get; set; }
        void UpdateWidget();
        /// <summary>
        /// GetBitmap and Export both take a target Size; Export also takes a file name and returns
        /// a bool.
        /// </summary>
        System.Drawing.Bitmap GetBitmap(System.Drawing.Size sz);
        /// <summary>
        /// Activate is a Boolean property, not a method.
        /// </summary>
        Boolean Activate { get; set; }
        bool Export(string strFilename, System.Drawing.Size sz);

        void SetContextMenu(DataTree dtree);
        void ReloadData();
    }

    public interface IWidgetProvider
    {
        /// <summary>
        /// CreateWidget and DestroyWidget form a pair over IWidget instances.
        /// </summary>
        IWidget CreateWidget();
        void DestroyWidget(IWidget widget);
    }

    public interface IFileOperation
    {
        /// <summary>
        /// Handlers are registered as plain EventHandler delegates.
        /// </summary>
        void RegisterSummaryTaskOpenFileEventHandler(EventHandler openFileEventHandler);
        void RegisterSummaryTaskCreateFileEventHandler(EventHandler createFileEventHandler);
    }

    public interface IPopulateViewNavigationState
    {
        /// <summary>
        /// Returns nothing, so its output can only reach the caller through changes to the
        /// ViewNavigationState passed in.
        /// </summary>
        void PopulateViewNavigationData(ViewNavigationState vns);
    }
}

namespace ModuleManagement
{
    /// <summary>
    /// Declares the same four attribute and tag properties, with the same types, as IViewModule.
    /// </summary>
    public interface ITaskModuleAttribute
    {
        String AttributeName { get; set; }
        Int32 AttributeID { get; set; }
        String Tag1 { get; set; }
        String Tag2 { get; set; }
    }
}

namespace ModuleManagement.Interfaces
{
    public interface ICommandLineModule
    {
        /// <summary>
        /// Returns Boolean and takes no option index, unlike IEngineExporter.ExportAll, which
        /// returns Int32 and takes optionIndex.
        /// </summary>
        Boolean ExportAll(String szInputFile, String szOutputFile);
        Boolean LoadEngineModule(String szGUID);
        Boolean InitializeCommandLine(String[] szArguments, out String szMessage);
        /// <summary>
        /// Both initialization and command processing return text through out szMessage, which
        /// every implementation must assign.
        /// </summary>
        Boolean ProcessCommand(String[] szArguments, out String szMessage);
        void ShowHelp();
    }

    public interface IEngineExporter
    {
        Int32 ExportAll(String szInputFile, String szOutputFile, Int32 optionIndex);
        String ExportOptions(out Int32 defaultIndex);
        int GetAlgorithmInfo(out string szInfo);
    }

    public interface IPrintHtmlReport
    {
        /// <summary>
        /// szTarget is passed by ref, so the implementation can both read and replace it; szPath is
        /// passed by value.
        /// </summary>
        Boolean PrintHtmlChipPreparationReport(ref string szTarget, string szPath);
        Boolean PrintHtmlInstallPCRReport(ref string szTarget, string szPath);
    }
}

namespace ModuleManagement
{
    public interface ITaskModule
    {
        Boolean AddEngineInterface(IEngineModule engineModule);
        Boolean RemoveEngineInterface();
        Boolean Initialize();
        void RefreshTask();
        /// <summary>
        /// UpdateDataViaController uses the UpdateDataViaControllerEvent delegate, whose second
        /// argument is UpdateDataViaControllerEventArgs.
        /// </summary>
        event UpdateDataViaControllerEvent UpdateDataViaController;
    }
}
