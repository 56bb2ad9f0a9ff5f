/*
 * Lets the user pick one ramp rate from the system configuration's list and copies that choice
 * down the protocol template. The constructor fills a drop-down with the rate definitions and
 * preselects the entry whose display name matches the model's current type. BuildDialog supplies
 * the layout and the OK and Cancel buttons, and the OK handler walks the model, then its segments,
 * then each segment's slices.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Dialog choosing one of the instrument's ramp rates for the whole protocol. OK writes its
    /// display name and stored rate into the model, every segment and every slice, the way the
    /// slice editors write a single slice.
    /// </summary>
    public class RampRateEditor : Form
    {
        private ProtocolModelTemplate model;
        private ComboBox comboRampRates = new ComboBox();

        public RampRateEditor(ProtocolModelTemplate model)
        {
            this.model = model;
            comboRampRates.DropDownStyle = ComboBoxStyle.DropDownList;
            comboRampRates.Width = 200;
            // The combo holds the definition objects themselves, so OK can cast the selection
            // straight back. If no DisplayName matches, nothing is preselected; if several match,
            // the last one wins.
            foreach (ProtocolSystemConfiguration.RampRateDefinition rampRate in model.SystemConfiguration.RampRates)
            {
                comboRampRates.Items.Add(rampRate);
                if (model.ProtocolRampRateType == rampRate.DisplayName)
                {
                    comboRampRates.SelectedItem = rampRate;
                }
            }
            Text = "Ramp Rate";
            SlicePropEditorForm.BuildDialog(this, comboRampRates, new EventHandler(buttonOK_Click));
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ProtocolSystemConfiguration.RampRateDefinition rampRate = comboRampRates.SelectedItem as ProtocolSystemConfiguration.RampRateDefinition;
            // With nothing selected the model is left untouched, and the dialog still closes with
            // OK.
            if (rampRate != null)
            {
                model.ProtocolRampRateType = rampRate.DisplayName;
                foreach (ProtocolSegmentTemplate segment in model.Segments)
                {
                    // The model and segments take only the type name; slices take both the name
                    // and the numeric stored rate.
                    segment.ProtocolRampRateType = rampRate.DisplayName;
                    foreach (ProtocolSliceTemplate slice in segment.Slices)
                    {
                        slice.ProtocolRampRateType = rampRate.DisplayName;
                        slice.RampRate = rampRate.StoredRampRate;
                    }
                }
            }
            // Setting DialogResult on a form shown modally closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
