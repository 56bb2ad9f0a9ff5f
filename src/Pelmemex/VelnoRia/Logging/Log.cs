using Pelmemex.VelnoRia.Common ;

namespace Pelmemex.VelnoRia.Logging {
    #region Review
    //The Purpose of Log object is to consolidate the log messages from all the other handlers
    //LogBase is instantized by main window.
    //WriteLine() method is implemente as a delegate with Obj(generic object type.)
    //which can be deleged with string message, and route into log window
    //or write into log file.

    //Log class implicitly notifies the log message to UI
    //Implicit instance is thread-safe while explicit instance of Log object is not limited
    #endregion

    public class Log:LogBase {

        /// <summary>
        /// Constructing any Log runs the LogBase constructor, and only the first instance wires
        /// WriteLine to the log window.
        /// </summary>
        public Log():base() {
        }
    }
}
