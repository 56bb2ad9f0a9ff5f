using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Pelmemex.VelnoRia.Common ;

namespace Pelmemex.VelnoRia.Logging {
    /// <summary>
    /// All state is static and shared by every instance. Only the first instance subscribes to the
    /// static delegate, so each call to the public WriteLine is written once, however many LogBase
    /// or Log objects exist.
    /// </summary>
    public class LogBase {
        //It could be determined by the Destination flag, e.g LogToFile
        private bool m_bLogToFile = false;
        private static string m_strLogFileName = "";
        //Accumulates the log message until it's written in the file
        private static string m_strLogMessage = "";
        //Flag on if LogBase instance has been created
        private static bool m_bInited = false;

        


        private delegate void _LoggingAction(object Obj1);

        //Saved onto the temporary file which will be amlgamated into the log file
        public static string LogFileName {
            get {
                return m_strLogFileName;
            }
            set {
                m_strLogFileName = value;
            }
        }

        public bool LogToFie {
            get {
                return m_bLogToFile;
            }
            set {
                m_bLogToFile = value;
            }
        }
        //This is from ExperimentBase object which conatains the mesage from all the handlers
        //Note : LogBase and ExperimentBase can be separated in the future when it's multi-threading
        public static string LogMessage {
            get {
                return m_strLogMessage;
            }
            set {
                m_strLogMessage = value;
            }
        }

        public LogBase() {
            // A later instance adds no handler. A second subscription would make every message
            // appear twice.
            if (!m_bInited) {
                //One instance of LogBase per application
                m_LoggingAction += new _LoggingAction(LogBase_LoggingActionEvent);

                // A LogFileName assigned before the first construction is kept. Only an empty name
                // gets the default.
                if (m_strLogFileName.Length == 0) {

                    LogFileName = XML_FILE_PATH.LogFilePathName + Utilities.ComposeFileName("Matrix", "Log", "txt", Utilities.eTimeStamp.eTimeStampAtFront);
                }

                m_bInited = true;
            }
        }

        //This will eventually replace the FormLogManager AppendMessage
        private static void WriteLine(string strMsg) {
            // The result looks like "[<GetDateTime text>]msg\r\n", with no space after the
            // bracket. Every entry ends its own line.
            string StrLoggingString = "[" + Utilities.GetDateTime() + "]" + strMsg + "\r\n";

            //Appended the message for the case that it's logged into file
            LogMessage += StrLoggingString;

            //Log To UI
            FormLogManager.AppendMessage(StrLoggingString);
        }


        #region StaticLoggingActionEvent
        private static _LoggingAction m_LoggingAction;
        private static event _LoggingAction LoggingActionEvent {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {               m_LoggingAction += value;                }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_LoggingAction -= value;
            }
        }
        #endregion


        //Implemented as a handler, which can be attached with any event without 
        //constraint, but TypeCode
        private void LogBase_LoggingActionEvent(object Obj1) {

            //When LogBase is instantized by BaseLineCorretion instance,
            //LoggingActoinEvent is being implemented as several events
            //,but actually, string type message is being notified only once
            TypeCode typecode = Type.GetTypeCode(Obj1.GetType());

            // Obj1 must not be null, because GetType() on null throws. Non-string objects are
            // dropped without output.
            switch (typecode) {

                case TypeCode.String:
                    // The cast selects the private string overload. Without it, the object
                    // overload would re-invoke the delegate and recurse.
                    WriteLine((string)Obj1);
                    break;

                default:
                    return;
            }
        }

        //Define a static delegate so that some other third party object instatiates
        //Log instance and sends the message away
        public static void WriteLine(object Obj1) {
            // Until some LogBase has been constructed, the delegate is null and the message is
            // discarded.
            if (m_LoggingAction != null) {
                m_LoggingAction(Obj1);
            }

        }
       
       

    }
}
