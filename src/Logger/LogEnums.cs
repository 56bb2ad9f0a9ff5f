/*
 * Logging severity levels as single-bit values from Critical (1) to VeryVerbose (128), plus the
 * trigger modes for writer configuration.
 */
namespace Logger
{
    public enum LogEventLevel
    {
        Critical = 1,
        Error = 4,
        Normal = 8, 
        Warning = 16,
        Information = 32,
        Verbose = 64,
        VeryVerbose = 128
    }

    public enum LogWriterConfigurationTrigger
    {
        Once, 
        Activation,
        None
    }
}
