using System.Collections.Generic;
using ModuleManagement;
using ModuleManagement.Commands;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The heat map of the run's calls (SNP or melting curve) by sample and assay.
    /// </summary>
    [ModuleIdentity(GenotypingCommand.GUID_CallMapView, "Call Map", "Calls of the chip run by sample and assay", "VelnoRia", ModuleType.View)]
    public class CallMapView : HeatMapView
    {
        protected override void LoadRun(ChipRun run)
        {
            base.LoadRun(run);
            FillCombo(m_Grid.ComboBox1, new List<string> { ChipRunEngine.DATA_CALL });
        }
    }
}
