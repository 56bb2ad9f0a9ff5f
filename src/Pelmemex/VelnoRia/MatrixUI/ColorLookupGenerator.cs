/*
 * A modal dialog for editing a colour scale. The caller sets the properties, shows the dialog and,
 * after OK, reads the edited values back from the same properties. OnLoad fills the direction list
 * from the two direction strings and loads every readable scheme file (*.xml) from the Path
 * folders, then WriteControls copies the fields into the controls. Choosing a scheme copies that
 * scheme into the fields and rewrites the controls. Each preview repaint builds a generator from
 * the controls, so the fields follow the controls while the dialog is open. The colour list and
 * ColorArray are edited side by side and always hold the same colours at the same indexes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// Colour scale editor. The caller fills the properties, shows the dialog and on OK reads
    /// them back. The dialog offers the colour schemes (*.xml) found in the Path folders, an
    /// automatic range from Values, a histogram of Values over the resulting bands, and saving
    /// the scheme to a file (the save dialog starts in the first Path folder).
    /// </summary>
    public class ColorLookupGenerator : Form
    {
        /// <summary>
        /// The valid range is handed to the range helper behind the Auto button.
        /// </summary>
        private float minValidValue = 0f;
        private float maxValidValue = 40f;
        /// <summary>
        /// The values drawn as a histogram in the preview; the property turns null into an empty
        /// list.
        /// </summary>
        private ArrayList values = new ArrayList();
        private string path = "";
        /// <summary>
        /// The two direction strings must be set before the dialog loads, because OnLoad builds the
        /// direction list from them.
        /// </summary>
        private string directionBi = "Bi-Directional";
        private string directionUni = "Uni-Directional";
        private string tableName = "";
        private float minValue = 0f;
        private float maxValue = 40f;
        private Color colorInvalid = Color.Black;
        private int numberOfColors = 16;
        private ColorLookupTableGenerator.ColorTransition interpolation = ColorLookupTableGenerator.ColorTransition.RGB;
        private ColorLookupTableGenerator.Direction direction = ColorLookupTableGenerator.Direction.Uni_Directional;
        /// <summary>
        /// Plain Color values, kept at the same indexes as the items in listColors.
        /// </summary>
        private ArrayList colorArray = new ArrayList();
        private string filePath = "";
        /// <summary>
        /// True while WriteControls fills the controls, so the scheme combo box handler ignores the
        /// changes it causes.
        /// </summary>
        private bool writing;

        private ComboBox comboScheme = new ComboBox();
        private NumericUpDown numMin = new NumericUpDown();
        private NumericUpDown numMax = new NumericUpDown();
        private NumericUpDown numColors = new NumericUpDown();
        private ComboBox comboInterpolation = new ComboBox();
        private ComboBox comboDirection = new ComboBox();
        private Button buttonInvalid = new Button();
        private ListBox listColors = new ListBox();
        private Panel panelPreview = new Panel();

        public ColorLookupGenerator()
        {
            Text = "Color Scale";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 330);

            // DropDown rather than DropDownList, so the user can type a new scheme name, which
            // ReadControls keeps as the table name.
            comboScheme.DropDownStyle = ComboBoxStyle.DropDown;
            comboScheme.SelectedIndexChanged += new EventHandler(comboScheme_SelectedIndexChanged);
            AddRow("Name", comboScheme, 10, 200);
            foreach (NumericUpDown num in new NumericUpDown[] { numMin, numMax })
            {
                num.DecimalPlaces = 2;
                // These bounds must match the clamping in WriteControls, because a NumericUpDown
                // throws when given a Value outside its Minimum and Maximum.
                num.Minimum = -1000000;
                num.Maximum = 1000000;
                num.ValueChanged += new EventHandler(control_Changed);
            }
            AddRow("Minimum", numMin, 40, 90);
            AddRow("Maximum", numMax, 70, 90);
            AddButton("Auto", 200, 70, 60, new EventHandler(buttonAuto_Click));
            numColors.Minimum = 1;
            numColors.Maximum = 256;
            numColors.ValueChanged += new EventHandler(control_Changed);
            AddRow("Colors", numColors, 100, 90);
            comboInterpolation.DropDownStyle = ComboBoxStyle.DropDownList;
            // The item order must match the ColorTransition values, because the selected index and
            // the enum are cast to each other in both directions.
            comboInterpolation.Items.AddRange(new object[] { "RGB", "HSL" });
            comboInterpolation.SelectedIndexChanged += new EventHandler(control_Changed);
            AddRow("Interpolation", comboInterpolation, 130, 150);
            comboDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            // The direction items are added in OnLoad, in the order uni, bi, and that order must
            // match the Direction values.
            comboDirection.SelectedIndexChanged += new EventHandler(control_Changed);
            AddRow("Direction", comboDirection, 160, 150);
            buttonInvalid.Click += new EventHandler(buttonInvalid_Click);
            AddRow("Invalid color", buttonInvalid, 190, 60);

            listColors.SetBounds(310, 10, 140, 160);
            listColors.DrawMode = DrawMode.OwnerDrawFixed;
            listColors.DrawItem += new DrawItemEventHandler(listColors_DrawItem);
            listColors.DoubleClick += new EventHandler(buttonEdit_Click);
            Controls.Add(listColors);
            AddButton("Add", 310, 175, 45, new EventHandler(buttonAdd_Click));
            AddButton("Edit", 357, 175, 45, new EventHandler(buttonEdit_Click));
            AddButton("Remove", 404, 175, 46, new EventHandler(buttonRemove_Click));

            panelPreview.SetBounds(10, 225, 440, 60);
            panelPreview.BorderStyle = BorderStyle.FixedSingle;
            panelPreview.Paint += new PaintEventHandler(panelPreview_Paint);
            Controls.Add(panelPreview);

            AddButton("Save...", 10, 295, 75, new EventHandler(buttonSave_Click));
            Button ok = AddButton("OK", 294, 295, 75, new EventHandler(buttonOK_Click));
            // A null handler adds no click handler; DialogResult.Cancel alone closes the dialog.
            Button cancel = AddButton("Cancel", 375, 295, 75, null);
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
        }

        #region Properties

        public float MinValidValue { get { return minValidValue; } set { minValidValue = value; } }
        public float MaxValidValue { get { return maxValidValue; } set { maxValidValue = value; } }
        public ArrayList Values { get { return values; } set { values = value ?? new ArrayList(); } }
        /// <summary>
        /// Folders searched for colour schemes, separated by semicolons.
        /// </summary>
        public string Path { get { return path; } set { path = value ?? ""; } }
        public string DirectionString_BiDirectional { get { return directionBi; } set { directionBi = value; } }
        public string DirectionString_UniDirectional { get { return directionUni; } set { directionUni = value; } }
        public string TableName { get { return tableName; } set { tableName = value; } }
        public float MinValue { get { return minValue; } set { minValue = value; } }
        public float MaxValue { get { return maxValue; } set { maxValue = value; } }
        public Color ColorInvalid { get { return colorInvalid; } set { colorInvalid = value; } }
        public int NumberOfColors { get { return numberOfColors; } set { numberOfColors = value; } }
        public ColorLookupTableGenerator.ColorTransition InterpolationMode { get { return interpolation; } set { interpolation = value; } }
        public ColorLookupTableGenerator.Direction Direction { get { return direction; } set { direction = value; } }
        /// <summary>
        /// The scale's colours as plain Color values.
        /// </summary>
        public ArrayList ColorArray { get { return colorArray; } set { colorArray = value ?? new ArrayList(); } }
        /// <summary>
        /// The file the scheme was loaded from or saved to.
        /// </summary>
        public string FilePath { get { return filePath; } set { filePath = value; } }

        #endregion

        private void AddRow(string label, Control control, int y, int width)
        {
            Label lbl = new Label();
            lbl.Text = label;
            lbl.SetBounds(10, y + 3, 90, 20);
            Controls.Add(lbl);
            control.SetBounds(100, y, width, 23);
            Controls.Add(control);
        }

        private Button AddButton(string text, int x, int y, int width, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(x, y, width, 23);
            if (click != null)
                button.Click += click;
            Controls.Add(button);
            return button;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            comboDirection.Items.Clear();
            // The direction items are built here rather than in the constructor, so the caller's
            // DirectionString properties are already set.
            comboDirection.Items.AddRange(new object[] { directionUni, directionBi });
            comboScheme.Items.Clear();
            // For example, "a; ;b" is searched as "a" and "b"; the blank entry is skipped.
            foreach (string dir in path.Split(';'))
            {
                string folder = dir.Trim();
                if (folder.Length == 0 || !Directory.Exists(folder))
                    continue;
                foreach (string file in Directory.GetFiles(folder, "*.xml"))
                {
                    ColorLookupTableGenerator scheme = ColorLookupTableGenerator.ReadFromFile(file);
                    // Files that ReadFromFile cannot read (it returns null) are left out of the
                    // list.
                    if (scheme == null)
                        continue;
                    // Each loaded scheme remembers its own file, and choosing it makes that file
                    // the FilePath.
                    scheme.FilePath = file;
                    comboScheme.Items.Add(scheme);
                }
            }
            WriteControls();
        }

        private void WriteControls()
        {
            writing = true;
            // Setting Text can change the combo box selection; the writing flag keeps that from
            // reloading a scheme.
            comboScheme.Text = tableName;
            // Values are clamped to the controls' limits. For example, a MaxValue of 2e6 is shown
            // as 1000000.
            numMin.Value = (decimal)Math.Max(-1000000f, Math.Min(1000000f, minValue));
            numMax.Value = (decimal)Math.Max(-1000000f, Math.Min(1000000f, maxValue));
            // The colour count is clamped to 1 through 256, the limits of numColors.
            numColors.Value = Math.Max(1, Math.Min(256, numberOfColors));
            comboInterpolation.SelectedIndex = (int)interpolation;
            comboDirection.SelectedIndex = (int)direction;
            buttonInvalid.BackColor = colorInvalid;
            listColors.Items.Clear();
            // The list is rebuilt from colorArray, so both hold the same colours at the same
            // indexes.
            foreach (Color c in colorArray)
                listColors.Items.Add(c);
            writing = false;
            // The preview is repainted once, after all controls are set.
            panelPreview.Invalidate();
        }

        private void ReadControls()
        {
            tableName = comboScheme.Text;
            minValue = (float)numMin.Value;
            maxValue = (float)numMax.Value;
            numberOfColors = (int)numColors.Value;
            // Math.Max turns the -1 index of an empty selection into the first enum value.
            interpolation = (ColorLookupTableGenerator.ColorTransition)Math.Max(0, comboInterpolation.SelectedIndex);
            direction = (ColorLookupTableGenerator.Direction)Math.Max(0, comboDirection.SelectedIndex);
            colorInvalid = buttonInvalid.BackColor;
        }

        private ColorLookupTableGenerator BuildGenerator()
        {
            // Building a generator first reads the controls back into the fields; the preview's
            // repaint does the same.
            ReadControls();
            ColorLookupTableGenerator gen = new ColorLookupTableGenerator();
            gen.TableName = tableName;
            gen.MinValue = minValue;
            gen.MaxValue = maxValue;
            gen.NumberOfColors = numberOfColors;
            gen.Interpolation = interpolation;
            gen.DataDirection = direction;
            gen.InvalidColor = colorInvalid;
            gen.FilePath = filePath;
            // Colours are wrapped as SerializableColor for the generator, which stores them in
            // that form.
            foreach (Color c in colorArray)
                gen.ColorArray.Add(new ColorLookupTableGenerator.SerializableColor(c));
            return gen;
        }

        private void comboScheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            ColorLookupTableGenerator scheme = comboScheme.SelectedItem as ColorLookupTableGenerator;
            // Changes made by WriteControls itself are ignored, as is typed text that is not a
            // listed scheme.
            if (scheme == null || writing)
                return;
            tableName = scheme.TableName;
            minValue = scheme.MinValue;
            maxValue = scheme.MaxValue;
            numberOfColors = scheme.NumberOfColors;
            interpolation = scheme.Interpolation;
            direction = scheme.DataDirection;
            colorInvalid = scheme.InvalidColor;
            filePath = scheme.FilePath;
            colorArray = new ArrayList();
            foreach (ColorLookupTableGenerator.SerializableColor c in scheme.ColorArray)
                colorArray.Add(c.color);
            // Runs after this handler returns, so the controls are rewritten outside the combo
            // box's own selection event.
            BeginInvoke(new MethodInvoker(WriteControls));
        }

        private void control_Changed(object sender, EventArgs e)
        {
            // Any change to a control only repaints the preview, and the repaint reads the new
            // values.
            panelPreview.Invalidate();
        }

        private void buttonAuto_Click(object sender, EventArgs e)
        {
            AutoSelectValueRangeDlg range = new AutoSelectValueRangeDlg();
            range.Values = values;
            range.MinValidValue = minValidValue;
            range.MaxValidValue = maxValidValue;
            // The helper is given the direction chosen now, with the same -1 guard as
            // ReadControls.
            range.Direction = (ColorLookupTableGenerator.Direction)Math.Max(0, comboDirection.SelectedIndex);
            numMin.Value = (decimal)range.MinValue;
            numMax.Value = (decimal)range.MaxValue;
        }

        private bool PickColor(ref Color color)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = color;
                dlg.FullOpen = true;
                // Returns false and leaves the colour unchanged when the colour dialog is
                // cancelled.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return false;
                color = dlg.Color;
                return true;
            }
        }

        private void buttonInvalid_Click(object sender, EventArgs e)
        {
            Color c = buttonInvalid.BackColor;
            // The invalid colour is held in the button's BackColor until ReadControls copies it to
            // the field.
            if (PickColor(ref c))
                buttonInvalid.BackColor = c;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            Color c = Color.White;
            if (!PickColor(ref c))
                return;
            // A new colour goes after the selected one, or at the end when none is selected. For
            // example, with item 1 selected it is inserted at index 2.
            int index = listColors.SelectedIndex >= 0 ? listColors.SelectedIndex + 1 : colorArray.Count;
            // Both lists are changed at the same index to keep them parallel.
            colorArray.Insert(index, c);
            listColors.Items.Insert(index, c);
            panelPreview.Invalidate();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            int index = listColors.SelectedIndex;
            // Edit and Remove do nothing when no colour is selected.
            if (index < 0)
                return;
            Color c = (Color)colorArray[index];
            if (!PickColor(ref c))
                return;
            colorArray[index] = c;
            listColors.Items[index] = c;
            panelPreview.Invalidate();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            int index = listColors.SelectedIndex;
            if (index < 0)
                return;
            colorArray.RemoveAt(index);
            listColors.Items.RemoveAt(index);
            panelPreview.Invalidate();
        }

        private void listColors_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Index -1 comes when the list is empty; only the background is drawn then.
            if (e.Index < 0)
                return;
            Color c = (Color)listColors.Items[e.Index];
            Rectangle rc = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 1, 30, e.Bounds.Height - 3);
            using (Brush brush = new SolidBrush(c))
                e.Graphics.FillRectangle(brush, rc);
            e.Graphics.DrawRectangle(Pens.Black, rc);
            // A named colour shows its name; any other colour shows its R,G,B numbers, for example
            // "12,200,7".
            TextRenderer.DrawText(e.Graphics, c.IsNamedColor ? c.Name : string.Format("{0},{1},{2}", c.R, c.G, c.B), e.Font, new Point(rc.Right + 4, e.Bounds.Top), e.ForeColor);
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Draws the bands of the scale along the bottom and, above them, a histogram of Values
        /// counted per band.
        /// </summary>
        private void panelPreview_Paint(object sender, PaintEventArgs e)
        {
            // An empty colour list leaves the preview blank.
            ColorLookupTableGenerator gen = BuildGenerator();
            if (gen.ColorArray.Count == 0)
                return;
            int steps = gen.NumberOfColors;
            if (gen.DataDirection == ColorLookupTableGenerator.Direction.Bi_Directional && steps % 2 == 0)
                steps++;
            Hashtable table = new Hashtable();
            ColorLookupTableGenerator.GenerateTable(table, new ArrayList(colorArray), steps, gen.Interpolation);
            // A bi-directional scale runs from -MaxValue to MaxValue. For example, with a MaxValue
            // of 40 and 11 bands, each band is 80 / 11, about 7.27 wide, and 0 falls in band 5,
            // the middle one.
            float min = gen.DataDirection == ColorLookupTableGenerator.Direction.Bi_Directional ? -gen.MaxValue : gen.MinValue;
            float stepsize = (gen.MaxValue - min) / steps;
            int[] counts = new int[steps];
            // maxCount starts at 1, so the height division below never divides by zero when no
            // value falls in range.
            int maxCount = 1;
            foreach (object o in values)
            {
                float v = Convert.ToSingle(o);
                // Values outside the scale are not counted, and neither is anything when the range
                // is empty or reversed.
                if (stepsize <= 0 || v < min || v > gen.MaxValue)
                    continue;
                // The top of the range would give the index one past the last band, so it is
                // clamped. For example, from 0 to 40 with 16 bands of 2.5, the value 40 gives 16,
                // which becomes 15.
                int k = Math.Min(steps - 1, (int)((v - min) / stepsize));
                counts[k]++;
                maxCount = Math.Max(maxCount, counts[k]);
            }
            Rectangle rc = panelPreview.ClientRectangle;
            float width = (float)rc.Width / steps;
            int bandHeight = 12;
            for (int k = 0; k < steps; k++)
            {
                // A band with no colour in the generated table is drawn white.
                using (Brush brush = new SolidBrush(table.Contains(k) ? (Color)table[k] : Color.White))
                {
                    e.Graphics.FillRectangle(brush, k * width, rc.Bottom - bandHeight, width + 1, bandHeight);
                    // The bars are scaled to the fullest band, which reaches the top of the space
                    // left above the 12-pixel band row.
                    float h = (rc.Height - bandHeight - 2) * counts[k] / (float)maxCount;
                    e.Graphics.FillRectangle(brush, k * width + 1, rc.Bottom - bandHeight - 1 - h, Math.Max(1, width - 2), h);
                }
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Color scheme (*.xml)|*.xml";
                dlg.FileName = comboScheme.Text;
                // The save dialog starts in the first Path entry, which is empty when Path is
                // empty.
                dlg.InitialDirectory = path.Split(';')[0].Trim();
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                ColorLookupTableGenerator gen = BuildGenerator();
                // FilePath changes only when the file is written.
                if (gen.SaveToFile(dlg.FileName))
                    filePath = dlg.FileName;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The controls are read once more, so the properties hold exactly what is shown when
            // the caller reads them after OK.
            ReadControls();
            DialogResult = DialogResult.OK;
        }
    }
}
