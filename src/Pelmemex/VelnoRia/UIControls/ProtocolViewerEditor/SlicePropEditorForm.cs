/*
 * Opens one slice of a segment in an editor and wraps it in a dialog with OK and Cancel. The
 * constructor picks the editor by whether the slice has an increment end slice and sets only the
 * matching field. BuildDialog lays out the editor and the buttons, and RampRateEditor reuses it.
 * The OK handler relies on exactly one editor field being set to choose which ApplyChangesToSlice
 * to call, and it closes the dialog only after validation passes and the apply succeeds.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Dialog around the slice editors: MeltingSliceProperties for a slice with an increment end
    /// slice, SlicePropertiesBase otherwise. OK validates the fields and writes them to the slice.
    /// </summary>
    public class SlicePropEditorForm : Form
    {
        /// <summary>
        /// Exactly one of these two is non-null, depending on the branch taken in the constructor.
        /// </summary>
        private SlicePropertiesBase sliceProperties;
        private MeltingSliceProperties meltingSliceProperties;

        public SlicePropEditorForm(ProtocolSegmentTemplate segment, ProtocolSliceTemplate slice, ProtocolModelTemplate model)
        {
            Control editor;
            if (slice.TempIncrementEndSlice != null)
            {
                meltingSliceProperties = new MeltingSliceProperties(model);
                meltingSliceProperties.CurrentSlice = slice;
                editor = meltingSliceProperties;
            }
            else
            {
                sliceProperties = new SlicePropertiesBase(model);
                sliceProperties.CurrentSlice = slice;
                editor = sliceProperties;
            }
            // The segment is used here only for the title.
            Text = "Slice Properties - " + segment.Name;
            BuildDialog(this, editor, new EventHandler(buttonOK_Click));
        }

        /// <summary>
        /// Lays out an editor above right-aligned OK and Cancel buttons. OK is handled by onOK;
        /// Cancel closes the dialog.
        /// </summary>
        internal static void BuildDialog(Form form, Control editor, EventHandler onOK)
        {
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            // OK gets no DialogResult of its own, so clicking it leaves the form open until onOK
            // sets form.DialogResult. Cancel's DialogResult closes a modal dialog without any
            // handler.
            buttonOK.Click += onOK;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            buttons.Dock = DockStyle.Fill;
            // In a right-to-left flow the first control added sits rightmost, so Cancel ends up at
            // the right edge with OK to its left.
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.AutoSize = true;
            layout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            layout.ColumnCount = 1;
            // Single column: the editor goes in row 0 and the buttons below it in row 1.
            layout.Controls.Add(editor, 0, 0);
            layout.Controls.Add(buttons, 0, 1);

            form.Controls.Add(layout);
            // Enter clicks OK, which runs onOK, and Escape clicks Cancel.
            form.AcceptButton = buttonOK;
            form.CancelButton = buttonCancel;
            // GrowAndShrink lets the form fit the auto-sized layout, and the fixed dialog border
            // stops the user from resizing it.
            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The editors' Validating handlers flag the fields; an error keeps the dialog open.
            if (!ValidateChildren())
            {
                return;
            }
            // If ApplyChangesToSlice returns false, DialogResult stays unset and the dialog
            // remains open for correction.
            bool applied = (sliceProperties != null) ? sliceProperties.ApplyChangesToSlice() : meltingSliceProperties.ApplyChangesToSlice();
            if (applied)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
