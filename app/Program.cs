using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.VelnoRia
{
    static class Program
    {
        /// <summary>
        /// Starts the GUI program; a file named on the command line is opened once the window shows.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            XML_FILE_PATH.InitAppDirectories();
            DATA_FILE_PATH.InitAppDirectories();

            using (MainForm form = new MainForm())
            {
                form.Start(args);
                Application.Run(form);
                form.Shutdown();
            }
        }
    }
}
