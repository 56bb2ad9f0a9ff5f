using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Constants;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The application module of the GUI program: UIApplication with Save As through the engine.
    /// </summary>
    [ModuleIdentity(VelnoRiaApplication.GUID, "VelnoRia Application", "Application module of the GUI program", "VelnoRia", ModuleType.Application)]
    public partial class VelnoRiaApplication : UIApplication
    {
        public const string GUID = "DD1CFC3C-03EC-4623-9EC5-21836E023761";
        public const int APP_MENU_STRESS_TEST = 1;

        public VelnoRiaApplication()
        {
            EventHub.AddHandler(FrameworkEvent.AppMenuItemClicked, new AppMenuItemClickedEvent(OnAppMenuItemClicked));
        }

        // App.xml's application menus: the debug menu's stress test
        private void OnAppMenuItemClicked(object sender, AppMenuItemClickedEventArgs ea)
        {
            if (ea.ID == APP_MENU_STRESS_TEST)
            {
                new StressTestForm((UIController)Controller, Console, Engine).Show();
            }
        }

        /// <summary>
        /// Asks for the new file name and saves the open chip run there under its barcode; null
        /// when the user cancels or the engine cannot save.
        /// </summary>
        public override string OnFileSaveAs()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = FileDialogFilter;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }

                object barcode;
                Engine.GetData(CommonCommand.CMD_GetChipRunBarcode, ModuleUtility.ModuleGUID(this), out barcode);
                if (Engine.SaveFileAs(dlg.FileName, barcode as string) != 0)
                {
                    return null;
                }
                return dlg.FileName;
            }
        }

        // the engine tells whether the run still waits for its analysis (as for the batch module)
        protected override bool NeedBackgroundWorker()
        {
            object oData;
            Engine.GetData(GlobalDataGroupNames.RUN_TASK__NEED_BACKGROUND_WORKER, ModuleUtility.ModuleGUID(this), out oData);
            return oData is bool && (bool)oData;
        }

        public override bool IsReportEnable(int nReportType)
        {
            object run;
            Engine.GetData(CommonCommand.CMD_GetChipRunObject, ModuleUtility.ModuleGUID(this), out run);
            return run != null && (nReportType == ChipRunEngine.REPORT_CHIP_PREPARATION || nReportType == ChipRunEngine.REPORT_INSTALL_PCR_TEST);
        }

        /// <summary>
        /// Asks where to write the HTML report, has the engine write it, copies the style sheet and
        /// logo beside it and opens it.
        /// </summary>
        public override bool OnCreateReport(int nReportType)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "HTML Report (*.htm)|*.htm";
                dlg.FileName = DefaultExportFileName();
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                string szTarget = dlg.FileName;
                if (!Engine.CreateReport(nReportType, ref szTarget))
                {
                    MessageBox.Show("The report could not be created.", AboutTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                CopyReportCssAndImage(szTarget);
                try
                {
                    System.Diagnostics.Process.Start(szTarget);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    MessageBox.Show("The report was written to " + szTarget + ".", AboutTitle);
                }
                return true;
            }
        }
    }
}
