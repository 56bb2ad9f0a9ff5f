/*
 * Turns application messages into LogEvents with source "Log" and passes them to Logger.Write:
 * plain lines under the name "Info" at the default level, and errors under the name "Error" at
 * LogEventLevel.Error.
 */
using Pelmemex.VelnoRia.ErrorHandle;

namespace Logger
    {
    /// <summary>
    /// The application log: plain lines and errors, handed to the writers of <see cref="Logger"/>.
    /// </summary>
    public static class Log
        {
        public static void Append(string message)
            {
            Logger.Write(new LogEvent("Log", "Info", message));
            }

        public static void AppendError(string message)
            {
            LogEvent ev = new LogEvent("Log", "Error", message);
            ev.Level = LogEventLevel.Error;
            Logger.Write(ev);
            }

        public static void AppendError(eAcqERROR error, string message)
            {
            // The error code's name becomes the content element's name, so writers show code and
            // message as a pair.
            LogEvent ev = new LogEvent("Log", "Error", new ContentElement(error.ToString(), message));
            ev.Level = LogEventLevel.Error;
            Logger.Write(ev);
            }
        }
    }
