/*
 * Lists the predefined activation sections. LogWriter.AddActivationSection and
 * RemoveActivationSection turn a member into its name with ToString, so that name is the string a
 * writer stores and compares.
 */
namespace Logger
    {
    /// <summary>
    /// Predefined log activation sections.
    /// </summary>
    public enum KnownLogActivations
        {
        /// <summary>
        /// Renaming a member changes the section string that writers store and match against.
        /// </summary>
        AutoRotator,
        Bcg,
        Cam,
        Comm,
        EE,
        EEHelp,
        ExpCreator,
        Experiment,
        ExperimentData,
        ExperimentTemplate,
        Fan,
        FanLog,
        FluorescenceProcessor,
        Galil,
        GalilSelectCommand,
        GalilSemaphore,
        GalilSendReceive,
        GalilTimeout,
        IcLog,
        InstrumentConfig,
        Light,
        MltLog,
        MltProcess,
        MotorState,
        PidThreeTempZone,
        Timer,
        ZSerialNumber
        }
    }
