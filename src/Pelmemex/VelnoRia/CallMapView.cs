using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Toolbar;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The heat map of the run's calls (SNP or melting curve) by sample and assay.
    /// </summary>
    [ModuleIdentity(GenotypingCommand.GUID_CallMapView, "Call Map", "Calls of the chip run by sample and assay", "VelnoRia", ModuleType.View)]
    public class CallMapView : HeatMapView
    {
        public const string GUID_AlleleSettings = "5E0B7C1A-2F43-4D8E-9A61-0C3B8F2D7E21";

        [ViewModuleToolbar2EditMenu(true, GUID_AlleleSettings, "OnAlleleSettings")]
        protected VelnoRiaToolbar m_AlleleItem = EditItem("&Allele Settings...");

        public CallMapView()
        {
            m_AlleleItem.click = OnAlleleSettings;
        }

        protected override void LoadRun(ChipRun run)
        {
            base.LoadRun(run);
            FillCombo(m_Grid.ComboBox1, new List<string> { ChipRunEngine.DATA_CALL });
        }

        // the SNP run's allele labels (also from/to .glb files); on OK the run keeps them and the calls show the new symbols
        private void OnAlleleSettings(object sender, System.EventArgs e)
        {
            ChipRun run = Run;
            GenoTypeAppData data = (run == null) ? null : run.ApplicationData as GenoTypeAppData;
            if (data == null)
            {
                return;
            }
            using (AlleleSettingsDialog dlg = new AlleleSettingsDialog(data.LabelSetup, new ArrayList(run.GetProbeTypeNames()), false))
            {
                // Mono scales the dialog's controls to its font but not its height, which would hide OK and Cancel
                dlg.AutoSize = true;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
            }
            Set(ChipRunEngine.CMD_SetLabelSetup, data.LabelSetup);
            RenderView();
        }
    }
}
