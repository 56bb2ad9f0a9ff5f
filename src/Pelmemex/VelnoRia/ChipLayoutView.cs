/*
 * Shows the open run's chip inlets on a plate and turns a click on an inlet well into a chamber
 * selection. LoadRun builds the plate from the engine's chip layout and colours the "Samples" and
 * "Reagents" containers. A click looks the hit well up in those two containers, clears their
 * selection and marks the hit well. It then asks the engine for the chambers of "S" or "A" plus
 * the well's index, and passes them on through FireSelection.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ModuleManagement;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.UIControls;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The run's chip layout in a MicroplateWidget: sample and assay inlets of the chip definition on their plate
    /// wells. Clicking an inlet selects the chambers it feeds.
    /// </summary>
    [ModuleIdentity(ChipLayoutView.GUID, "Chip Layout", "Sample and assay inlets of the chip", "VelnoRia", ModuleType.View)]
    public class ChipLayoutView : ChipRunView
    {
        public const string GUID = "969B5EC4-3BAF-4C32-991B-A31EC7D8540C";

        private MicroplateWidget m_Plate = new MicroplateWidget();

        public ChipLayoutView() : base("Chip Layout")
        {
            m_Plate.Dock = DockStyle.Fill;
            m_Plate.ZoomToFit = true;
            m_Plate.WellClicked += OnWellClicked;
            Controls.Add(m_Plate);
        }

        protected override void LoadRun(ChipRun run)
        {
            m_Plate.LoadPlateFromChipDefinition(Get(ChipRunEngine.CMD_GetChipLayout) as ChipUIRenderingDefinition);
            m_Plate.SetWellsColor(Container("Samples"), Color.SkyBlue);
            m_Plate.SetWellsColor(Container("Reagents"), Color.Khaki);
            m_Plate.Invalidate();
        }

        private WellContainer Container(string szName)
        {
            // Null until a plate is loaded, so both the colouring and the click handler treat a
            // missing container as holding no inlet.
            return (m_Plate.Plate == null) ? null : m_Plate.Plate.GetWellContainer(szName);
        }

        private void OnWellClicked(object sender, WellClickedEventArgs e)
        {
            WellContainer samples = Container("Samples"), reagents = Container("Reagents");
            // A well in neither container gives null. The old selection is still cleared below,
            // but nothing is selected or fired.
            string szInlet = (samples != null && samples.Wells.Contains(e.HitWell)) ? "S"
                : ((reagents != null && reagents.Wells.Contains(e.HitWell)) ? "A" : null);
            m_Plate.SetSelectedWells(samples, false);
            m_Plate.SetSelectedWells(reagents, false);
            if (szInlet == null)
            {
                return;
            }
            e.HitWell.Selected = true;
            m_Plate.Invalidate();
            // Sample well 3 asks for "S3". The engine reads the letter as the inlet kind and the
            // rest as the inlet number.
            FireSelection(GetAt(ChipRunEngine.CMD_GetInletChamberKeys, szInlet + e.HitWell.Index) as List<KeyData>);
        }
    }
}
