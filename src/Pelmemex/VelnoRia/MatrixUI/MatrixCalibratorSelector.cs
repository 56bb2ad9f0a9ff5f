/*
 * Hosts a MatrixGridLayout under a toolbar and acts as a front for its matrix control: most public
 * methods forward to matrixGridLayout1.MatrixCtrl and return false or do nothing when it is null.
 * The toolbar's image button opens a ColorLookupGenerator dialog seeded from the current table
 * generator. On OK it builds a new generator, applies it to the matrix and raises
 * ColorLookupTableChanged. The two drop-down lists remember their last selected text, widen their
 * drop-downs to fit the longest item, and re-raise selection changes as ComboBox1SelectionChanged
 * and ComboBox2SelectionChanged. A BindingList of CheckBoxState values holds per-row check states,
 * and assigning CalibratorRegistryKey loads the border and grid-line colours from the registry at
 * once.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Pelmemex.VelnoRia.UIControls;
using Microsoft.Win32;

#endregion

namespace Pelmemex.VelnoRia.MatrixUI {
    public partial class MatrixCalibratorSelector : UserControl {
        public delegate void ColorLookupTableChangedEventHandler(object sender, MatrixMultiGridUI.ColorLookupTableChangedEvents e);

        /// <summary>
        /// One delegate type serves both ComboBox1SelectionChanged and ComboBox2SelectionChanged;
        /// its argument carries the index, text and item of the selection.
        /// </summary>
        public delegate void ComboBox1SelectionChangedEventHandler(object sender,
                                                                   MatrixGridUI.ComboBoxSelectionChangedEventHandler e);

        private ColorLookupTableChangedEventHandler
            ColorLookupTableChangedEvent;

        private ComboBox1SelectionChangedEventHandler ComboBox1ChangedEvent;

        private ComboBox1SelectionChangedEventHandler ComboBox2ChangedEvent;

        /// <summary>
        /// Passed to the colour lookup dialog as its Path when the toolbar button is clicked.
        /// </summary>
        private string pathSchemes = string.Empty;

        private int m_nRows;
        private int m_nCols;

        private string columnHeader = "I'm the Column Header";
        private string rowHeader = "I'm the Row Header";
        /// <summary>
        /// Per-row check states; stays null until ListStates is assigned, and CheckBoxListChanged
        /// and the check-state methods depend on it.
        /// </summary>
        private BindingList<CheckBoxState> listStates;
        private TooltipForm tooltip = new TooltipForm();
        private RegistryKey regKey;
        /// <summary>
        /// These two labels are handed to the colour lookup dialog each time it opens, so changes
        /// made through the properties take effect on the next open.
        /// </summary>
        private string directionStringBi = "Bi-Directional";
        private string directionStringUni = "Uni-Directional";

        /// <summary>
        /// Updated only when a non-null item is selected, so they keep the previous text when the
        /// selection is cleared.
        /// </summary>
        private string m_szLastSelectedComboText1 = string.Empty;
        private string m_szLastSelectedComboText2 = string.Empty;

        public MatrixCalibratorSelector()
            : base() {
            InitializeComponent();

            // The designer sets CaliSelector to null, so this back-reference must be assigned
            // after InitializeComponent to let the grid layout reach this selector.
            this.matrixGridLayout1.CaliSelector = this;
        }

        /// <summary>
        /// Subscriptions pass straight through to the current listStates. A handler added while
        /// ListStates is null is dropped, and one added before ListStates is replaced stays on the
        /// old list, so set ListStates first.
        /// </summary>
        public event ListChangedEventHandler CheckBoxListChanged {
            add {
                if (listStates != null) {
                    listStates.ListChanged += value;
                }
            }
            remove {
                if (listStates != null) {
                    listStates.ListChanged -= value;
                }
            }
        }

        public BindingList<CheckBoxState> ListStates {
            get { return this.listStates; }
            set { this.listStates = value; }
        }

        public ToolStripComboBox ComboBox1 {
            get { return this.toolStripComboBox1; }
        }

        public ToolStripComboBox ComboBox2 {
            get { return this.toolStripComboBox2; }
        }

        public string DirectionString_BiDirectional {
            get { return directionStringBi; }
            set { directionStringBi = value; }
        }

        public string DirectionString_UniDirectional {
            get { return directionStringUni; }
            set { directionStringUni = value; }
        }

        /// <summary>
        /// Kept only in this control's field; setting it does not change the header text shown by
        /// matrixGridLayout1.
        /// </summary>
        public string ColumnHeader {
            get { return columnHeader; }
            set { columnHeader = value; }
        }

        public string RowHeader {
            get { return rowHeader; }
            set { rowHeader = value; }
        }

        public string ColorSchemePaths {
            get { return pathSchemes; }
            set { pathSchemes = value; }
        }

        /// <summary>
        /// Assigning a key reads the colours from it immediately; assigning null leaves the current
        /// colours unchanged.
        /// </summary>
        public RegistryKey CalibratorRegistryKey {
            get { return regKey; }
            set {
                regKey = value;
                LoadRegistryData();
            }
        }

        public bool ShowHeaderLabels {
            get { return this.matrixGridLayout1.ShowHeaderLabels; }
            set { this.matrixGridLayout1.ShowHeaderLabels = value; }
        }

        /// <summary>
        /// Get the number of rows in  the matrix control
        /// </summary>
        public int RowCount {
            // Only stores the value; InitMatrixArray does not update it, so callers must keep it
            // in step with the matrix themselves.
            get { return m_nRows; }
            set { m_nRows = value; }
        }

        /// <summary>
        /// Get the number of columns in the matrix control
        /// </summary>
        public int ColumnCount {
            get { return m_nCols; }
            set { m_nCols = value; }
        }

        public Point ToolTipOffset {
            get { return tooltip.Offset; }
            set { tooltip.Offset = value; }
        }

        public int ToolTipDelayMS {
            get { return tooltip.TipDelayMS; }
            set { tooltip.TipDelayMS = value; }
        }

        /// <summary>
        /// Forwards without a null check, unlike the methods below, so the matrix control must
        /// already exist.
        /// </summary>
        public float ValidDataRangeMin {
            get { return matrixGridLayout1.MatrixCtrl.ValidDataRangeMin; }
            set { matrixGridLayout1.MatrixCtrl.ValidDataRangeMin = value; }
        }

        public float ValidDataRangeMax {
            get { return matrixGridLayout1.MatrixCtrl.ValidDataRangeMax; }
            set { matrixGridLayout1.MatrixCtrl.ValidDataRangeMax = value; }
        }

        /// <summary>
        /// The last item selection in toolStripComboBox1 control
        /// </summary>
        public string LastSelectedComboBox1Text {
            get { return m_szLastSelectedComboText1; }
        }

        /// <summary>
        /// The last item selection in toolStripComboBox2 control
        /// </summary>
        public string LastSelectedComboBox2Text {
            get { return m_szLastSelectedComboText2; }
        }

        /// <summary>
        /// Returns null when there is no matrix control; callers such as the dialog handler then
        /// open the dialog without seeding table settings.
        /// </summary>
        public ColorLookupTableGenerator GetColorLookupTableGenerator() {
            if (matrixGridLayout1.MatrixCtrl != null) {
                return matrixGridLayout1.MatrixCtrl.TableGenerator;
            }
            return null;
        }


        /// <summary>
        /// Returns false either when no matrix control exists or when the control's SetCell throws;
        /// the exception itself is swallowed.
        /// </summary>
        public bool SetCell(int col, int row, MatrixCell cell) {
            if (matrixGridLayout1.MatrixCtrl == null) {
                return false;
            }
            try {
                matrixGridLayout1.MatrixCtrl.SetCell(col, row, cell);
            }
            catch {
                return false;
            }

            return true;
        }

        public void SetColorLookup(int key, ColorLookup value) {
            if (matrixGridLayout1.MatrixCtrl != null) {
                matrixGridLayout1.MatrixCtrl.SetColorLookup(key, value);
            }
        }

        /// <summary>
        /// Empties the control's colour code collection directly; entries can then be added one at
        /// a time with SetColorLookup.
        /// </summary>
        public void ClearColorLookup() {
            if (matrixGridLayout1.MatrixCtrl != null) {
                matrixGridLayout1.MatrixCtrl.ColorCodes.Clear();
            }
        }

        public void SetHeaderMinSize(string str) {
            matrixGridLayout1.SetHeaderMinSize(str);
        }


        public void SetCellTextFitString(string str) {
            if (matrixGridLayout1.MatrixCtrl == null) {
                return;
            }
            matrixGridLayout1.MatrixCtrl.SetCellTextFitString(str);
        }

        public void SetRowLabel(int row, string label) {
            if (matrixGridLayout1.MatrixCtrl != null) {
                matrixGridLayout1.MatrixCtrl.RowNames[row] = label;
            }
        }

        public void SetColumnLabel(int col, string label) {
            if (matrixGridLayout1.MatrixCtrl != null) {
                matrixGridLayout1.MatrixCtrl.ColumnNames[col] = label;
            }
        }

        /// <summary>
        /// Returns false only when no matrix control exists. Any exception from the control is
        /// shown in a message box and then rethrown, so callers still have to handle it.
        /// </summary>
        public bool InitMatrixArray(int columns, int rows) {
            if (matrixGridLayout1.MatrixCtrl == null) {
                return false;
            }

            try {
                if (matrixGridLayout1.MatrixCtrl != null) {
                    matrixGridLayout1.MatrixCtrl.InitMatrixArray(columns, rows);
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);

                throw;
            }

            return true;
        }


        /// <summary>
        /// Each value must be stored as an integer ARGB colour. A missing or non-integer value
        /// makes the cast throw and the method returns false. If the second read fails, the border
        /// colour set from the first read stays applied. A null key returns true with nothing
        /// changed.
        /// </summary>
        public bool LoadRegistryData() {
            try {
                if (this.CalibratorRegistryKey != null) {
                    int colordata = (int) this.CalibratorRegistryKey.GetValue("SelectBorderColor");
                    this.matrixGridLayout1.MatrixCtrl.SelectBorderColor = Color.FromArgb(colordata);

                    colordata = (int) this.CalibratorRegistryKey.GetValue("GridLineColor");
                    this.matrixGridLayout1.MatrixCtrl.GridLineColor = Color.FromArgb(colordata);
                }
            }
            catch {
                return false;
            }
            return true;
        }

        private void toolStripButtonShowHistogram_Click(object sender, EventArgs e) {
            if (matrixGridLayout1.MatrixCtrl == null) {
                return;
            }


            // The dialog gets the matrix's valid range, its current values, the scheme path and
            // the direction labels whether or not a table generator exists.
            ColorLookupGenerator frm = new ColorLookupGenerator();
            frm.MinValidValue = matrixGridLayout1.MatrixCtrl.ValidDataRangeMin;
            frm.MaxValidValue = matrixGridLayout1.MatrixCtrl.ValidDataRangeMax;

            ColorLookupTableGenerator generator = GetColorLookupTableGenerator();
            frm.Values = matrixGridLayout1.MatrixCtrl.GetValueArray();
            frm.Path = this.ColorSchemePaths;
            frm.DirectionString_BiDirectional = directionStringBi;
            frm.DirectionString_UniDirectional = directionStringUni;

            if (generator != null) {
                frm.TableName = generator.TableName;
                frm.MaxValue = generator.MaxValue;
                frm.MinValue = generator.MinValue;
                frm.ColorInvalid = generator.InvalidColor;
                frm.NumberOfColors = generator.NumberOfColors;
                frm.InterpolationMode = generator.Interpolation;
                frm.Direction = generator.DataDirection;

                // The generator stores colours wrapped in SerializableColor while the dialog works
                // with plain Color values, so each entry is unwrapped here and wrapped again after
                // OK.
                frm.ColorArray = new ArrayList();
                for (int i = 0; i < generator.ColorArray.Count; i++) {
                    ColorLookupTableGenerator.SerializableColor temp =
                        (ColorLookupTableGenerator.SerializableColor) generator.ColorArray[i];
                    frm.ColorArray.Add(temp.color);
                }
            }

            // Cancelling leaves the matrix and its generator untouched and raises no event.
            if (frm.ShowDialog(this) == DialogResult.OK) {
                // A new generator is built rather than editing the old one, so the previous
                // instance held by other code keeps its settings.
                ColorLookupTableGenerator newgen = new ColorLookupTableGenerator();
                newgen.TableName = frm.TableName;
                newgen.MaxValue = frm.MaxValue;
                newgen.MinValue = frm.MinValue;
                newgen.Interpolation = frm.InterpolationMode;
                newgen.InvalidColor = frm.ColorInvalid;
                newgen.NumberOfColors = frm.NumberOfColors;
                newgen.ColorArray = new ArrayList();
                newgen.DataDirection = frm.Direction;
                newgen.FilePath = frm.FilePath;

                for (int i = 0; i < frm.ColorArray.Count; i++) {
                    var temp =
                        new ColorLookupTableGenerator.SerializableColor();
                    temp.color = (Color) frm.ColorArray[i];
                    newgen.ColorArray.Add(temp);
                }

                matrixGridLayout1.MatrixCtrl.SetColorTableFromGenerator(newgen);
                // Raised after the table is applied, so subscribers see the matrix already using
                // the new colours.
                OnColorLookupTableChanged(newgen);
            }
        }


        private void toolStripButtonAdjustTable_Click(object sender, EventArgs e) {
        }

        // Find box state associated with a given calibrator Index/Row
        public CheckBoxState GetCheckStateForCalibrator(int nRow) {
            // Requires ListStates to be set and nRow to be within its count; otherwise the indexer
            // throws.
            return listStates[nRow];
        }

        /// <summary>
        /// Toggles only between CheckedNormal and UncheckedNormal; any other state, such as a hot,
        /// pressed or disabled one, is left unchanged. Writing through the BindingList indexer
        /// raises ListChanged, which reaches CheckBoxListChanged subscribers.
        /// </summary>
        public void ChangeCheckBoxState(int nRow) {
            CheckBoxState stateCheck = listStates[nRow];

            switch (stateCheck) {
                case CheckBoxState.CheckedNormal:
                    listStates[nRow] = CheckBoxState.UncheckedNormal;
                    break;

                case CheckBoxState.UncheckedNormal:
                    listStates[nRow] = CheckBoxState.CheckedNormal;
                    break;

                default:
                    break;
            }
        }


        public event ColorLookupTableChangedEventHandler ColorLookupTableChanged {
            // Synchronized accessors lock on this instance while the handler list is changed.
            [MethodImpl(MethodImplOptions.Synchronized)] add { ColorLookupTableChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { ColorLookupTableChangedEvent -= value; }
        }

        /// <summary>
        /// Wraps the generator in the event arguments used by the multi-grid UI so the same
        /// handlers can serve both controls.
        /// </summary>
        private void OnColorLookupTableChanged(ColorLookupTableGenerator generator) {
            var args = new MatrixMultiGridUI.ColorLookupTableChangedEvents();
            args.generator = generator;

            if (ColorLookupTableChangedEvent != null) {
                ColorLookupTableChangedEvent(this, args);
            }
        }

        public event ComboBox1SelectionChangedEventHandler ComboBox1SelectionChanged {
            [MethodImpl(MethodImplOptions.Synchronized)] add { ComboBox1ChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { ComboBox1ChangedEvent -= value; }
        }

        public event ComboBox1SelectionChangedEventHandler ComboBox2SelectionChanged {
            [MethodImpl(MethodImplOptions.Synchronized)] add { ComboBox2ChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { ComboBox2ChangedEvent -= value; }
        }

        /// <summary>
        /// When nothing is selected, Index is -1 and Text is left unset, while Object is null.
        /// </summary>
        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e) {
            var args = new MatrixGridUI.ComboBoxSelectionChangedEventHandler();
            args.Index = ComboBox1.SelectedIndex;
            if (ComboBox1.SelectedItem != null) {
                args.Text = ComboBox1.SelectedItem.ToString();
            }
            args.Object = ComboBox1.SelectedItem;


            if (ComboBox1ChangedEvent != null) {
                ComboBox1ChangedEvent(this, args);
            }
        }

        /// <summary>
        /// Starts from the current DropDownWidth, so the drop-down only ever grows. For example,
        /// with a width of 121 and a widest item measuring 150, the new width is 160. Each item is
        /// cast to string, so the list must hold only strings.
        /// </summary>
        private void toolStripComboBox1_DropDown(object sender, EventArgs e) {
            int padding = 10;

            int maxWidth = this.toolStripComboBox1.DropDownWidth;

            int v2;

            foreach (string s in toolStripComboBox1.Items) {
                // Measured in this control's Font, which may differ from the combo box's own font.
                v2 = TextRenderer.MeasureText(s, Font).Width;

                if (v2 > maxWidth) {
                    maxWidth = v2;
                }
            }

            toolStripComboBox1.DropDownWidth = maxWidth + padding;
        }

        /// <summary>
        /// The text is recorded before the event is raised, so handlers can already read
        /// LastSelectedComboBox1Text.
        /// </summary>
        private void toolStripComboBox1_SelectedIndexChanged(object sender, EventArgs e) {
            if (toolStripComboBox1.SelectedItem != null) {
                m_szLastSelectedComboText1 = toolStripComboBox1.SelectedItem.ToString();
            }
            this.ComboBox1_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Same widening rule as the first drop-down: the current width or the widest item, plus 10
        /// pixels.
        /// </summary>
        private void toolStripComboBox2_DropDown(object sender, EventArgs e) {
            int padding = 10;

            int maxWidth = toolStripComboBox2.DropDownWidth;

            int v2;

            foreach (string s in toolStripComboBox2.Items) {
                v2 = TextRenderer.MeasureText(s, Font).Width;

                if (v2 > maxWidth) {
                    maxWidth = v2;
                }
            }

            toolStripComboBox2.DropDownWidth = maxWidth + padding;
        }

        private void ComboBox2_SelectedIndexChanged(object sender, EventArgs e) {
            var args = new MatrixGridUI.ComboBoxSelectionChangedEventHandler();
            args.Index = ComboBox2.SelectedIndex;
            if (ComboBox2.SelectedItem != null) {
                args.Text = ComboBox2.SelectedItem.ToString();
            }
            args.Object = ComboBox2.SelectedItem;


            if (ComboBox2ChangedEvent != null) {
                ComboBox2ChangedEvent(this, args);
            }
        }

        /// <summary>
        /// The text is recorded first, then ComboBox2SelectionChanged is raised with the new
        /// selection.
        /// </summary>
        private void toolStripComboBox2_SelectedIndexChanged(object sender, EventArgs e) {
            if (toolStripComboBox2.SelectedItem != null) {
                m_szLastSelectedComboText2 = toolStripComboBox2.SelectedItem.ToString();
            }
            this.ComboBox2_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Applies the table without raising ColorLookupTableChanged, unlike a change made through
        /// the dialog; returns false when either the matrix control or the generator is missing.
        /// </summary>
        public bool LoadColorTableFromGenerator(ColorLookupTableGenerator generator) {
            if (this.matrixGridLayout1.MatrixCtrl == null) {
                return false;
            }

            if (generator == null) {
                return false;
            }
            this.matrixGridLayout1.MatrixCtrl.SetColorTableFromGenerator(generator);

            return true;
        }
    }
}
