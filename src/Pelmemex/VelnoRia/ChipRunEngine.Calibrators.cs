using System.Collections.Generic;
using System.Windows.Forms.VisualStyles;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia
{
    // the run's calibrators (Standard sample wells) for the heat map's calibrator selector
    public partial class ChipRunEngine
    {
        // the user's call on a calibrator well ("S" + well index): false leaves it out of the calibration
        public const string CALL_CALIBRATOR = "Calibrator";

        // CommonCommand.CMD_GetCalibratorListStates: well key -> checked (included) or unchecked, in well order
        private Dictionary<string, CheckBoxState> CalibratorStates(ChipRun run)
        {
            Dictionary<string, CheckBoxState> states = new Dictionary<string, CheckBoxState>();
            foreach (string key in CalibratorLabels(run).Keys)
            {
                states[key] = false.Equals(GetUserValue(CALL_CALIBRATOR, key)) ? CheckBoxState.UncheckedNormal : CheckBoxState.CheckedNormal;
            }
            return states;
        }

        // well key -> "name (concentration)" of each Standard sample well
        internal static Dictionary<string, string> CalibratorLabels(ChipRun run)
        {
            Dictionary<string, string> labels = new Dictionary<string, string>();
            int wells = (run.chipDefinition == null || run.chipDefinition.sampleContainer == null) ? 0 : run.chipDefinition.sampleContainer.iNumberOfWells;
            bool bColumn = run.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            for (int i = 0; i < wells; i++)
            {
                int x = bColumn ? i : 0, y = bColumn ? 0 : i;
                if (run.GetSampleTypeName(x, y) == eDNASampleType.Standard.ToString())
                {
                    labels["S" + i] = run.GetSampleName(x, y) + " (" + run.GetSampleRelativeConc(x, y) + ")";
                }
            }
            return labels;
        }
    }
}
