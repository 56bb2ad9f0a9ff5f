using System.Data;
using System.Windows.Forms;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.Logging {
    /// <summary>
    /// There is no delegate here. The static WriteLine writes directly and works without any
    /// instance having been created.
    /// </summary>
    public class Log_Old {
        //It could be determined by the Destination flag, e.g LogToFile
        private bool m_bLogToFile = false;


        private static string m_strLogFileName = "";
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

        //Accumulates the log message until it's written in the file
        private static string m_strLogMessage = "";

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
        public Log_Old() {
            // The name is static and shared, and it is set only when nothing has assigned it yet.
            if (m_strLogFileName.Length == 0) {

                LogFileName = XML_FILE_PATH.LogFilePathName + Utilities.ComposeFileName("Matrix", "Log", "txt", Utilities.eTimeStamp.eTimeStampAtFront);
            }
        }

        //This will eventually replace the FormLogManager AppendMessage
        public static void WriteLine(string strMsg) {
            // The format matches LogBase. The text accumulates in this class's own LogMessage, not
            // in LogBase.LogMessage. The form's Save writes LogBase.LogMessage, so these entries
            // appear in the window but are not in the saved file.
            string StrLoggingString = "[" + Utilities.GetDateTime() + "]" + strMsg + "\r\n";

            //Appended the message for the case that it's logged into file
            LogMessage += StrLoggingString;

            //Log To UI
            FormLogManager.AppendMessage(StrLoggingString);
        }
    }
}
