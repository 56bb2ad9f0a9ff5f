using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Dialog for a segment's name, repeat count (within its MinRepeats..MaxRepeats), PCR-cycle
    /// flag and segment type. OK writes them to the segment; an empty name is refused.
    /// </summary>
    public class SegmentPropEditorForm : Form
    {
        private ProtocolSegmentTemplate segment;
        private TextBox textName = new TextBox();
        private NumericUpDown numericRepeat = new NumericUpDown();
        private CheckBox checkPCRCycle = new CheckBox();
        private ComboBox comboType = new ComboBox();
        private ErrorProvider errorProvider = new ErrorProvider();

        public SegmentPropEditorForm(ProtocolSegmentTemplate segment, ProtocolModelTemplate model)
        {
            this.segment = segment;
            textName.Text = segment.Name;
            numericRepeat.Minimum = Math.Min(segment.MinRepeats, segment.Repeat);
            numericRepeat.Maximum = Math.Max(segment.MaxRepeats, segment.Repeat);
            numericRepeat.Value = segment.Repeat;
            checkPCRCycle.Text = "PCR cycle";
            checkPCRCycle.Checked = segment.PCRCycle;
            comboType.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (ProtocolSegmentTemplate.SegmentTypeEnum type in Enum.GetValues(typeof(ProtocolSegmentTemplate.SegmentTypeEnum)))
            {
                comboType.Items.Add(type);
            }
            comboType.SelectedItem = segment.SegmentType;

            TableLayoutPanel fields = new TableLayoutPanel();
            fields.AutoSize = true;
            fields.ColumnCount = 2;
            AddRow(fields, "Name", textName);
            AddRow(fields, string.Format("Repeat ({0} - {1})", segment.MinRepeats, segment.MaxRepeats), numericRepeat);
            AddRow(fields, "Segment type", comboType);
            AddRow(fields, "", checkPCRCycle);
            errorProvider.ContainerControl = this;

            Text = "Segment Properties - " + segment.Name;
            SlicePropEditorForm.BuildDialog(this, fields, new EventHandler(buttonOK_Click));
        }

        private static void AddRow(TableLayoutPanel panel, string label, Control control)
        {
            Label text = new Label();
            text.Text = label;
            text.AutoSize = true;
            text.Anchor = AnchorStyles.Left;
            control.Width = 160;
            panel.Controls.Add(text);
            panel.Controls.Add(control);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            errorProvider.SetError(textName, string.Empty);
            if (string.IsNullOrEmpty(textName.Text))
            {
                errorProvider.SetError(textName, "Name cannot be empty.");
                return;
            }
            segment.Name = textName.Text;
            segment.Repeat = (int)numericRepeat.Value;
            segment.PCRCycle = checkPCRCycle.Checked;
            segment.SegmentType = (ProtocolSegmentTemplate.SegmentTypeEnum)comboType.SelectedItem;
            DialogResult = DialogResult.OK;
        }
    }
}
