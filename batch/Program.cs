using System;
using System.IO;
using System.Reflection;
using ModuleManagement;
using ModuleManagement.AppXmlReader;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.Batch
{
    static class Program
    {
        /// <summary>
        /// Runs one command-line operation on a chip run with the engine named in the GUI program's App.xml
        /// (beside this exe). Prints the help and returns non-zero on bad arguments or a failed operation.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            XML_FILE_PATH.InitAppDirectories();
            DATA_FILE_PATH.InitAppDirectories();

            VelnoRiaCommandLineModule module = new VelnoRiaCommandLineModule();
            string szAppXml = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Pelmemex.VelnoRia.VelnoRia.App.xml");
            string szEngineGUID = null;
            foreach (ModuleDiscoveryTarget target in new VelnoRiaAppXmlReader(szAppXml).Targets)
            {
                if (target.ModuleType == ModuleType.Engine.ToString())
                {
                    szEngineGUID = target.Guid;
                    break;
                }
            }
            if (szEngineGUID == null || !module.LoadEngineModule(szEngineGUID))
            {
                Console.WriteLine("Can't load the engine named in " + szAppXml + ".");
                return 1;
            }

            string szMessage;
            if (args.Length == 0 || !module.InitializeCommandLine(args, out szMessage))
            {
                module.ShowHelp();
                return 1;
            }
            if (!module.ProcessCommand(args, out szMessage))
            {
                Console.WriteLine(szMessage);
                return 2;
            }
            return ModuleConst.RETURN_OK;
        }
    }
}
