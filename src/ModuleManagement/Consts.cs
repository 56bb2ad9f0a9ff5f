/*
 * Defines shared constants and contracts for the module framework: result codes for the event hub
 * and engine, the configuration-module lifecycle interface, delegate shapes for string, query and
 * plain hub events, the framework event identifiers and the assay database choice. None of these
 * types holds state or behavior; they only fix the values and signatures that modules agree on.
 */
using System;

namespace ModuleManagement
{
    public enum EventHubResult
    {
        /// <summary>
        /// Success is zero and failure is negative one, so code comparing against zero and code
        /// comparing against the member name get the same answer.
        /// </summary>
        Success = 0,
        Fail = -1,
    }
    public enum EngineResult
    {
        Success = 0,
        Fail = -1,
    }

    /// <summary>
    /// Each file must derive this interface to have any control
    /// over the configuration file.
    /// </summary>
    public interface IConfigurationModule
    {
        void Initialize();
        void Uninitialize();
        void OnActivate();
        void OnDeactivate();
        void OnHelp();
        bool OnValidate();
        void Load();
        void Save();
    }

    public delegate void EventHubStringEvent(object sender, EventArg<string> arg);
    public delegate void EventHubQueryEvent(object sender, EventHubQueryArgs arg);
    public delegate void EventHubEvent(object sender, EventArgs ea);

    /// <summary>
    /// Members have no explicit values, so each takes its position starting at 0, and the trailing
    /// numbers only mirror that; inserting a member before FileOpen, for example, would make
    /// FileOpen 8 instead of 7.
    /// </summary>
    public enum FrameworkEvent
    {
        AppMenuItemClicked,                                 // 0
        AppMenuItemUpdate,                                  // 1
        ChangeUserCall,                                     // 2

        UserCallChanged,                                    // 3		

        ChangeSelection,                                    // 4
        SelectionChangedReflect,                            // 5

        ViewChanging,                                       // 6

        FileOpen,                                           // 7        
        FileOpened,                                         // 8

        FileNew,                                            // 9

        AuditAppViewStructure,                              // 10

        GenericMessage,                                     // 11
        UpdateViewTaskModule,                               // 12
        UpdateDataValueByKey,                               // 13

        SampleAnnotationChanged,                            // 14
        DetectorAnnotationChanged,                          // 15
        DispenseMappingChanged,                             // 16

        CloseOpenFile,                                      // 17

        BroadcastSelectionRequest,                          // 18
        BroadcastSelectionResponse,                         // 19

        ParameterChanged,                                   // 20
    }    
    public enum AssayDatabaseOptions //As ODB is not storing uniqueID for assay, the use of assay DB will be depreciated
    {
        /// <summary>
        /// Values are explicit, so reordering these members does not change their stored integers.
        /// </summary>
        Use_Assay_Database          = 0,
        Use_Stored_Assay_Database_in_ChipRun = 1,
        None                        = 2
    }
}
