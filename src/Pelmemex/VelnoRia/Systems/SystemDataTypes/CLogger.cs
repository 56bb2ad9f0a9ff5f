/*
 * Gives system and error log controls the same two switches: log to file and show a view window.
 */
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Systems.SystemDataTypes
{
    public class CLogControlBase
    {
        public bool         bLogToFile;
        public bool         bViewWindow;
    }

    public class CSystemLogControl : CLogControlBase
    {
    }

    public class CErrorLogControl : CLogControlBase
    {
    }
}
