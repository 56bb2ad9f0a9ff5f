namespace Logger
    {
    /// <summary>
    /// A log writer for a database destination;
    /// it adds nothing to the base class.
    /// </summary>
    public class DBLogWriter : LogWriter
        {
        }
    }
