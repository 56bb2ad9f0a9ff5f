/*
 * A fixed-size modal dialog for editing a grid line colour, a selection colour and a show-grid
 * flag. The caller assigns the public colour fields and ShowGrid before showing it. OnLoad then
 * paints the two swatch buttons from those fields. Each swatch opens a ColorDialog that writes
 * straight back into its field, so the caller should read the values only when the dialog returns
 * OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// Grid preferences: grid line colour, selection colour and whether grid lines are shown.
    /// The caller sets the fields, shows the dialog and reads them back on OK.
    /// </summary>
    public class Preferences : Form
    {
        /// <summary>
        /// These are public fields rather than properties so PickColor can take them by ref; the
        /// defaults apply when the caller sets nothing.
        /// </summary>
        public Color colorGrid = Color.Black;
        public Color colorSelection = Color.Blue;

        /// <summary>
        /// These buttons have no text, and their BackColor acts as the colour swatch.
        /// </summary>
        private Button buttonGrid = new Button();
        private Button buttonSelection = new Button();
        private CheckBox checkShowGrid = new CheckBox();

        public Preferences()
        {
            Text = "Preferences";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Every control below is placed at absolute pixel bounds inside this 260x135 client
            // area, so resizing it means moving those coordinates too.
            ClientSize = new Size(260, 135);

            AddLabel("Grid line color", 15);
            buttonGrid.SetBounds(150, 12, 60, 23);
            buttonGrid.Click += new EventHandler(buttonGrid_Click);
            Controls.Add(buttonGrid);
            AddLabel("Selection color", 45);
            buttonSelection.SetBounds(150, 42, 60, 23);
            buttonSelection.Click += new EventHandler(buttonSelection_Click);
            Controls.Add(buttonSelection);
            checkShowGrid.Text = "Show grid lines";
            checkShowGrid.SetBounds(12, 72, 200, 22);
            // Starts checked, so ShowGrid reads true unless the caller sets it false.
            checkShowGrid.Checked = true;
            Controls.Add(checkShowGrid);

            Button ok = new Button();
            ok.Text = "OK";
            // A button's DialogResult closes the modal form with that result without any click
            // handler, and AcceptButton and CancelButton bind Enter and Escape to these two
            // buttons.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(92, 102, 75, 23);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(173, 102, 75, 23);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Reads and writes the checkbox directly rather than a field, so a value set before
        /// showing appears in the dialog.
        /// </summary>
        public bool ShowGrid
        {
            get { return checkShowGrid.Checked; }
            set { checkShowGrid.Checked = value; }
        }

        private void AddLabel(string text, int y)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(12, y, 130, 20);
            Controls.Add(label);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Done here rather than in the constructor because the caller assigns the colour
            // fields after constructing the form but before showing it.
            buttonGrid.BackColor = colorGrid;
            buttonSelection.BackColor = colorSelection;
        }

        private void buttonGrid_Click(object sender, EventArgs e)
        {
            PickColor(ref colorGrid, buttonGrid);
        }

        private void buttonSelection_Click(object sender, EventArgs e)
        {
            PickColor(ref colorSelection, buttonSelection);
        }

        /// <summary>
        /// Taking the colour by ref lets one helper serve both fields. If the colour dialog is
        /// cancelled, neither the field nor the swatch changes. Passing this to ShowDialog makes
        /// the preferences form its owner.
        /// </summary>
        private void PickColor(ref Color color, Button button)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = color;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    color = dlg.Color;
                    button.BackColor = color;
                }
            }
        }
    }
}
