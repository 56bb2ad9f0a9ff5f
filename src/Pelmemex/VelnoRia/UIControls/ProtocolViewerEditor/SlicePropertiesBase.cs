/*
 * Edits one protocol slice template in a WinForms user control: its name, temperature, duration,
 * ramp rate, wait-to-reach-temperature flag and image capture settings. Setting CurrentSlice fills
 * the controls from the slice. The ramp rate list comes from the protocol model's system
 * configuration. The Validating and Enter-key handlers run the Validate routines, which put hard
 * errors on errorProvider and soft range warnings on warningProvider1. ApplyChangesToSlice reads
 * those warnings, asks the user to confirm if any are set, and writes the control values back into
 * the slice. LoadSliceProperties and ApplyChangesToSlice must agree on the item order of
 * cbCaptureImageAt, because that order encodes a capture mode and interval pair.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;


namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// The base user control used to edit slice properties.
    /// </summary>
    public class SlicePropertiesBase : UserControl
    {
        // Flag indicating if the TouchdownSliceRamp group is show (defaults to false).
        private bool showSliceRampSelect = false;

        /// <summary>
        /// Flag indicating if the TouchdownSliceRamp combo box should be shown.
        /// </summary>
        public bool ShowSliceRampSelect
        {
            get
            {
                return showSliceRampSelect;
            }
            set
            {
                showSliceRampSelect = value;

                // Only the label and combo are hidden. LoadRampRates still fills and selects the
                // combo, so ApplyChangesToSlice writes a matched ramp rate even while the combo is
                // invisible.
                this.label4.Visible = showSliceRampSelect;
                this.comboBoxRampRates.Visible = showSliceRampSelect;
            }
        }

        // The currently selected protocol slice.
        private ProtocolSliceTemplate currentSlice;

        // The associated protocol template
        private ProtocolModelTemplate protocolModel;

        /// <summary>
        /// The currently selected protocol slice.
        /// </summary>
        public ProtocolSliceTemplate CurrentSlice
        {
            get
            {
                return currentSlice;
            }

            // Because currentSlice is null while the controls are being filled, any handler that
            // runs during loading finds no slice. ApplyChangesToSlice then does nothing and the
            // validators return false, so half-loaded values never reach the previous slice.
            // Assigning null clears the editor.
            set
            {
                // reset the current slice before loading.
                currentSlice = null;

                // load the new slice.
                LoadSliceProperties(value);

                // set the new slice
                currentSlice = value;
            }
        }

        // Message strings
        static string strEndofSlice = "At the end of slice";
        static string strEndofSegment = "At the end of last slice";
        static string strAfterEndofSlice = "After the end of slice";
        static string strAfterEndofSegment = "After the end of last slice";

        /// <summary>
        /// protocol must be non-null before a slice is loaded or validated, because LoadRampRates
        /// and ValidateTemp read protocol.SystemConfiguration.
        /// </summary>
        public SlicePropertiesBase( ProtocolModelTemplate protocol)
        {
                // save the protocol
            protocolModel = protocol;

            // This must run before the items below are added, because it creates cbCaptureImageAt
            // and the other controls.
            InitializeComponent();

            // get component strings that needed to be localized.
            cbCaptureImageAt.Items.Add(strAfterEndofSlice);
            // The item order is the index mapping shared by LoadSliceProperties and
            // ApplyChangesToSlice: 0 = EXPERT_TIME/EndOfSlice, 1 = EXPERT_TIME/EndOfSegment, 2 =
            // SMART_TIME/EndOfSlice, 3 = SMART_TIME/EndOfSegment. An EXPERT_TIME image is taken
            // after the slice's time, a SMART_TIME one within it (ProtocolModelTemplate.GetExpertTimeModel).
            cbCaptureImageAt.Items.Add(strAfterEndofSegment);
            cbCaptureImageAt.Items.Add(strEndofSlice);
            cbCaptureImageAt.Items.Add(strEndofSegment);

            // Default selection, so applying without touching the combo saves index 0 (EXPERT_TIME/EndOfSlice).
            cbCaptureImageAt.SelectedIndex = 0;
        }

        /// <summary>
        /// Appends every configured rate and selects the one whose DisplayName equals the slice's
        /// ProtocolRampRateType. If several share that name, the last one wins. If none match,
        /// nothing is selected, since the caller cleared the items first, and ApplyChangesToSlice
        /// then leaves the slice's ramp fields alone. A null slice leaves the combo empty.
        /// </summary>
        private void LoadRampRates( ProtocolSliceTemplate slice )
        {
            if (slice == null)
                return;

            foreach (var rampRate in protocolModel.SystemConfiguration.RampRates)
            {
                comboBoxRampRates.Items.Add(rampRate);

                // check if the slice is using this rate
                if (slice.ProtocolRampRateType == rampRate.DisplayName)
                {
                    // set it as the selected item
                    comboBoxRampRates.SelectedItem = rampRate;
                }
            }           
        }

        // Load a protocol slice into the properties editor.
        private void LoadSliceProperties(ProtocolSliceTemplate slice)
        {
            // default the values if the slice is null
            // NOTE: Do this first to clear any change events that might occur
            //       when control values are changed.
            comboBoxRampRates.Items.Clear();
            textSliceName.Text = "";
            sliceTemp.Text = "";
            sliceDuration.Text = "";

            labelTempConst.Text = "";
            labelDurationConst.Text = "";
            checkBoxSliceWaitTemp.Checked = false;

            // The capture combo's SelectedIndex is deliberately not reset here. That is why a
            // slice with an unrecognised CaptureImageType keeps the index of the previous slice.
            checkCaptureImage.Enabled = true;
            cbCaptureImageAt.Enabled = false;
            checkCaptureImage.Checked = false;
            
            // Don't apply any empty slices!
            if (slice == null)
                return;

            textSliceName.Text = slice.Name;

            // load the ramp rates
            LoadRampRates(slice);

            sliceTemp.Text = slice.Temperature.ToString();
            sliceDuration.Text = slice.Duration.ToString();

            // CheckedChanged fires only when the value changes, so the enable state of
            // cbCaptureImageAt is set again explicitly at the end of this method.
            checkCaptureImage.Checked = slice.CaptureImage;

            // set capture image at
            if (slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
            {
                // If CaptureImageType is neither EndOfSlice nor EndOfSegment, the combo keeps its
                // previous index, which is the one from the previously loaded slice or the
                // constructor's 0. Any mode other than EXPERT_TIME, including the -1 "not set" value,
                // falls to the SMART_TIME branch below.
                if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice)
                {
                    cbCaptureImageAt.SelectedIndex = 0;
                }
                else if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
                {
                    cbCaptureImageAt.SelectedIndex = 1;
                }
            }
            else
            {
                if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice)
                {
                    cbCaptureImageAt.SelectedIndex = 2;
                }
                else if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
                {
                    cbCaptureImageAt.SelectedIndex = 3;
                }
            }

            checkBoxSliceWaitTemp.Checked = slice.WaitToReachTemp;

            // For example, LowerTemp 60 and UpperTemp 95 give "(60 - 95)". These are the same
            // bounds ValidateTemp uses to raise a warning rather than an error.
            labelTempConst.Text = "(" + slice.LowerTemp.ToString() + " - " + slice.UpperTemp.ToString() + ")";
            labelDurationConst.Text = "(" + slice.LowerDuration.ToString() + " - " + slice.UpperDuration.ToString() + ")";

            if (checkCaptureImage.Checked)
            {
                cbCaptureImageAt.Enabled = true;
            }
            else
            {
                cbCaptureImageAt.Enabled = false;
            }

        }

        /// <summary>
        /// Disabling the combo keeps its index. ApplyChangesToSlice still writes CaptureImageType
        /// from that index and clears only ImageCaptureMode when capture is off.
        /// </summary>
        private void checkCaptureImage_CheckedChanged(object sender, EventArgs e)
        {
            if( checkCaptureImage.Checked )
            {
                cbCaptureImageAt.Enabled = true;
            }
            else
            {
                cbCaptureImageAt.Enabled = false;
            }
        }

        /// <summary>
        /// The boolean result is discarded here.
        /// </summary>
        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            ApplyChangesToSlice();
        }

        private void SliceProperties_Load(object sender, System.EventArgs e)
        {
        }

        // Apply the values to the current slice.
        public bool ApplyChangesToSlice()
        {
            // empty slice, nothing to apply.
            if (currentSlice == null)
                return true;

            // check warning and error providers here!
            string tempError = this.warningProvider1.GetError(sliceTemp);
            string durError = this.warningProvider1.GetError(sliceDuration);

            // Only warnings are read. A warning means the text passed ValidateTemp or
            // ValidateDuration but lies outside the slice's recommended range, so the user
            // decides. Choosing Cancel returns false before any slice field is written.
            if ((string.IsNullOrEmpty(tempError)==false ) || (string.IsNullOrEmpty(durError)==false ))
            {
                // show the options to allow or disallow the modifications
                DialogResult result = MessageBox.Show("Some of the values are outside of the recommended ranges.\nDo you to apply these values to the protocol slice?", "Apply", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                
                // make sure to cancel if cancel is selected
                if (result == DialogResult.Cancel)
                    return false;
            }

            // apply ramp rate
            var rampRate = this.comboBoxRampRates.SelectedItem as Pelmemex.VelnoRia.Common.ProtocolSystemConfiguration.RampRateDefinition;
            // rampRate is null when the combo has no selection, for example when no configured
            // rate matched. In that case the slice keeps both its ramp type name and its stored
            // rate.
            if (rampRate != null)
            {
                currentSlice.ProtocolRampRateType   = rampRate.DisplayName;
                currentSlice.RampRate               = rampRate.StoredRampRate;
            }

            // The name is written as typed. ValidateName runs only from the text box's Validating
            // event, not here.
            currentSlice.Name = textSliceName.Text;
            currentSlice.WaitToReachTemp = checkBoxSliceWaitTemp.Checked;

            // Find the index of the select item
            currentSlice.ImageCaptureMode = (eCaptureMode)(-1);    // default non existent state.

            // Every branch overwrites the -1 set just above. Index -1 (no selection) and any index
            // above 2 fall to the last branch, giving EndOfSegment with SMART_TIME. For example,
            // index 2 stores EndOfSlice with SMART_TIME.
            if (cbCaptureImageAt.SelectedIndex == 0)
            {
                currentSlice.CaptureImageType   = ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice;
                currentSlice.ImageCaptureMode   = eCaptureMode.EXPERT_TIME;
            }
            else if (cbCaptureImageAt.SelectedIndex == 1)
            {
                currentSlice.CaptureImageType   = ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment;
                currentSlice.ImageCaptureMode   = eCaptureMode.EXPERT_TIME;
            }
            else if (cbCaptureImageAt.SelectedIndex == 2)
            {
                currentSlice.CaptureImageType   = ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice;
                currentSlice.ImageCaptureMode   = eCaptureMode.SMART_TIME;
            }
            else
            {
                currentSlice.CaptureImageType   = ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment;
                currentSlice.ImageCaptureMode   = eCaptureMode.SMART_TIME;
            }

            // With capture off, the interval from the combo is kept but the mode is reset to -1.
            // For example, index 1 saved unchecked stores EndOfSegment with -1, and reloading that
            // slice selects index 3.
            currentSlice.CaptureImage = checkCaptureImage.Checked;

            // clear out capture mode if the image is not captured
            if ( currentSlice.CaptureImage == false )
            {
                currentSlice.ImageCaptureMode   = (eCaptureMode)(-1);   // default non existent state.
            }
            

            // apply the temp
            try
            {
                // Both values share one try. A bad temperature also skips the duration, while a
                // bad duration leaves the already written temperature in place. Both conversions
                // use the current culture's number format; a decimal duration, which validation
                // accepts, is rounded to whole seconds.
                currentSlice.Temperature = Convert.ToDouble(sliceTemp.Text);
                // Convert.ToInt32 rounds halves to the even number: "12.6" becomes 13, "12.5"
                // becomes 12 and "13.5" becomes 14. A value beyond the Int32 range throws
                // OverflowException and is caught below.
                currentSlice.Duration = Convert.ToInt32(Convert.ToDouble(sliceDuration.Text));
            }
            catch ( Exception )
            {
                // Empty text, text that cannot be parsed and overflow all end here with no
                // message. The user-visible messages come from the Validate routines instead.
                return false; // not applied: an improper format
            }

            return true;
        }


        // validate the text in the temperature textbox.
        private bool ValidateTemp()
        {
            // clear the existing temp error
            this.warningProvider1.SetError(sliceTemp, string.Empty);

            // clear any existing errors
            this.errorProvider.SetError(sliceTemp, string.Empty);

            // Both providers are cleared before the null check, so stale marks disappear even with
            // no slice loaded. With no slice the result is false, which cancels the Validating
            // event.
            if (currentSlice == null)
                return false;

            try
            {
                // catch null strings from being converted
                if (string.IsNullOrEmpty(sliceTemp.Text))
                    throw new Exception("The temperature cannot be empty");

                // System limits are checked before the recommended range, so they produce errors
                // and false, while the range produces only a warning and true. With TemperatureMax
                // 100 and a range of 60 to 95: "98" returns true with a warning, "101" returns
                // false with an error, and "abc" shows the FormatException message as the error.
                double textTemp = Convert.ToDouble(sliceTemp.Text);
                if (textTemp > protocolModel.SystemConfiguration.TemperatureMax)
                {
                    // The "0.00" format shows a limit of 100 as "100.00".
                    throw new Exception(string.Format("The temperature is greater than the system limit of {0}",protocolModel.SystemConfiguration.TemperatureMax.ToString("0.00")));
                }
                else if (textTemp < protocolModel.SystemConfiguration.TemperatureMin)
                {
                    throw new Exception(string.Format("The temperature is less than the system limit of {0}", protocolModel.SystemConfiguration.TemperatureMin.ToString("0.00")));
                }
                else if ( textTemp < currentSlice.LowerTemp || textTemp > currentSlice.UpperTemp )
                {
                    string message = string.Format("The temperature is outside of the recommended range.");
                    this.warningProvider1.SetError(sliceTemp, message);
                }
            }
            catch (Exception exp)
            {
                this.errorProvider.SetError(sliceTemp, exp.Message);
                return false;
            }

            return true;
        }

        // validate the text in the Name textbox.
        private bool ValidateName()
        {
            // clear the existing name warning
            this.warningProvider1.SetError(textSliceName, string.Empty);

            // clear any existing errors
            this.errorProvider.SetError(textSliceName, string.Empty);

            // Only an empty name is rejected. A name made only of spaces passes. No warning is
            // ever set for the name; it is only cleared.
            if (currentSlice == null)
                return false;

            try
            {
                // catch null strings from being converted
                if (String.IsNullOrEmpty(textSliceName.Text))
                    throw new Exception("The name cannot be empty");
                
            }
            catch (Exception exp)
            {
                this.errorProvider.SetError(textSliceName, exp.Message);
                return false;
            }

            return true;
        }

        // validate the text in the duration textbox.
        private bool ValidateDuration()
        {
            // clear the existing duration warning
            this.warningProvider1.SetError(sliceDuration, string.Empty);

            // clear any existing errors
            this.errorProvider.SetError(sliceDuration, string.Empty);

            if (currentSlice == null)
                return false;

            try
            {
                // catch null strings from being converted
                if (String.IsNullOrEmpty(sliceDuration.Text))
                    throw new Exception("The duration cannot be empty");

                // Duration has no system limit, only a lower bound of zero and the slice's
                // recommended range. With a range of 10 to 60: "5" returns true with a warning,
                // while "0" and "-3" return false with an error.
                double textDur = Convert.ToDouble(sliceDuration.Text);
                if (textDur <= 0)
                {
                    throw new Exception("The duration cannot be <= 0");
                }
                else if (textDur < currentSlice.LowerDuration || textDur > currentSlice.UpperDuration)
                {
                    string message = string.Format("The duration is outside of the recommended range.");
                    this.warningProvider1.SetError(sliceDuration, message);
                }
            }
            catch (Exception exp)
            {
                this.errorProvider.SetError(sliceDuration, exp.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enter validates only the temperature before applying. The other fields are written as
        /// they stand, and the result of the apply is discarded.
        /// </summary>
        private void sliceTemp_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // apply if enter is pressed.
            if (e.KeyCode == Keys.Return )
            {
                if ( ValidateTemp() )
                    ApplyChangesToSlice();
            }
        }

        private void sliceDuration_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // apply if enter is pressed.
            if (e.KeyCode == Keys.Return)
            {
                if ( ValidateDuration() )
                    ApplyChangesToSlice();
            }
        }

        /// <summary>
        /// This handler is wired to the name box and both check boxes, and it applies without
        /// validating. cbCaptureImageAt is instead wired to sliceDuration_KeyUp, so Enter there
        /// validates the duration first.
        /// </summary>
        private void ControlKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // apply if enter is pressed.
            if (e.KeyCode == Keys.Return)
            {
                ApplyChangesToSlice();
            }
        }

        // slice validating routines.
        private void sliceTemp_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A failed validation sets Cancel. The error text stays on errorProvider until the
            // next run of the same routine clears it.
            e.Cancel = !ValidateTemp();
        }

        private void sliceDuration_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !ValidateDuration();
        }

        private void textSliceName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !ValidateName();
        }


        // need for the Windows form designer.
        private System.ComponentModel.IContainer components;

		#region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds both ErrorProviders, which InitializeComponent creates with it, so
            // disposing the container releases them.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlicePropertiesBase));
            this.checkBoxSliceWaitTemp = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbCaptureImageAt = new System.Windows.Forms.ComboBox();
            this.checkCaptureImage = new System.Windows.Forms.CheckBox();
            this.labelDurationConst = new System.Windows.Forms.Label();
            this.labelTempConst = new System.Windows.Forms.Label();
            this.sliceDuration = new System.Windows.Forms.TextBox();
            this.sliceTemp = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textSliceName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.comboBoxRampRates = new System.Windows.Forms.ComboBox();
            this.warningProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxSliceWaitTemp
            // 
            this.checkBoxSliceWaitTemp.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.checkBoxSliceWaitTemp.AutoSize = true;
            this.checkBoxSliceWaitTemp.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tableLayoutPanel1.SetColumnSpan(this.checkBoxSliceWaitTemp, 2);
            this.checkBoxSliceWaitTemp.Location = new System.Drawing.Point(3, 108);
            this.checkBoxSliceWaitTemp.Name = "checkBoxSliceWaitTemp";
            this.checkBoxSliceWaitTemp.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkBoxSliceWaitTemp.Size = new System.Drawing.Size(146, 17);
            this.checkBoxSliceWaitTemp.TabIndex = 4;
            this.checkBoxSliceWaitTemp.Text = "Wait to reach target temp";
            this.checkBoxSliceWaitTemp.UseVisualStyleBackColor = true;
            this.checkBoxSliceWaitTemp.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ControlKeyUp);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 84);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 27;
            this.label4.Text = "Ramp Rate";
            // 
            // cbCaptureImageAt
            // 
            this.cbCaptureImageAt.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.tableLayoutPanel1.SetColumnSpan(this.cbCaptureImageAt, 2);
            this.cbCaptureImageAt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCaptureImageAt.FormattingEnabled = true;
            this.cbCaptureImageAt.Location = new System.Drawing.Point(153, 133);
            this.cbCaptureImageAt.Name = "cbCaptureImageAt";
            this.cbCaptureImageAt.Size = new System.Drawing.Size(194, 21);
            this.cbCaptureImageAt.TabIndex = 6;
            this.cbCaptureImageAt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.sliceDuration_KeyUp);
            // 
            // checkCaptureImage
            // 
            this.checkCaptureImage.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.checkCaptureImage.AutoSize = true;
            this.checkCaptureImage.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkCaptureImage.Location = new System.Drawing.Point(3, 134);
            this.checkCaptureImage.Name = "checkCaptureImage";
            this.checkCaptureImage.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkCaptureImage.Size = new System.Drawing.Size(106, 17);
            this.checkCaptureImage.TabIndex = 5;
            this.checkCaptureImage.Text = "Capture image at";
            this.checkCaptureImage.UseVisualStyleBackColor = true;
            this.checkCaptureImage.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ControlKeyUp);
            this.checkCaptureImage.CheckedChanged += new System.EventHandler(this.checkCaptureImage_CheckedChanged);
            // 
            // labelDurationConst
            // 
            this.labelDurationConst.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.labelDurationConst.AutoSize = true;
            this.labelDurationConst.ForeColor = System.Drawing.Color.DimGray;
            this.labelDurationConst.Location = new System.Drawing.Point(253, 58);
            this.labelDurationConst.Name = "labelDurationConst";
            this.labelDurationConst.Size = new System.Drawing.Size(54, 13);
            this.labelDurationConst.TabIndex = 20;
            this.labelDurationConst.Text = "Constraint";
            // 
            // labelTempConst
            // 
            this.labelTempConst.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.labelTempConst.AutoSize = true;
            this.labelTempConst.ForeColor = System.Drawing.Color.DimGray;
            this.labelTempConst.Location = new System.Drawing.Point(253, 32);
            this.labelTempConst.Name = "labelTempConst";
            this.labelTempConst.Size = new System.Drawing.Size(54, 13);
            this.labelTempConst.TabIndex = 19;
            this.labelTempConst.Text = "Constraint";
            // 
            // sliceDuration
            // 
            this.sliceDuration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.sliceDuration.Location = new System.Drawing.Point(153, 55);
            this.sliceDuration.Name = "sliceDuration";
            this.sliceDuration.Size = new System.Drawing.Size(94, 20);
            this.sliceDuration.TabIndex = 2;
            this.sliceDuration.KeyUp += new System.Windows.Forms.KeyEventHandler(this.sliceDuration_KeyUp);
            this.sliceDuration.Validating += new System.ComponentModel.CancelEventHandler(this.sliceDuration_Validating);
            // 
            // sliceTemp
            // 
            this.sliceTemp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.sliceTemp.Location = new System.Drawing.Point(153, 29);
            this.sliceTemp.Name = "sliceTemp";
            this.sliceTemp.Size = new System.Drawing.Size(94, 20);
            this.sliceTemp.TabIndex = 1;
            this.sliceTemp.KeyUp += new System.Windows.Forms.KeyEventHandler(this.sliceTemp_KeyUp);
            this.sliceTemp.Validating += new System.ComponentModel.CancelEventHandler(this.sliceTemp_Validating);
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 58);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(61, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "Duration (s)";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Temperature (C)";
            // 
            // textSliceName
            // 
            this.textSliceName.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.tableLayoutPanel1.SetColumnSpan(this.textSliceName, 2);
            this.textSliceName.Location = new System.Drawing.Point(153, 3);
            this.textSliceName.Name = "textSliceName";
            this.textSliceName.Size = new System.Drawing.Size(179, 20);
            this.textSliceName.TabIndex = 0;
            this.textSliceName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ControlKeyUp);
            this.textSliceName.Validating += new System.ComponentModel.CancelEventHandler(this.textSliceName_Validating);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Name";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textSliceName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label5, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelTempConst, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.sliceTemp, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.sliceDuration, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cbCaptureImageAt, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxSliceWaitTemp, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.checkCaptureImage, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.labelDurationConst, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxRampRates, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(350, 156);
            this.tableLayoutPanel1.TabIndex = 30;
            // 
            // comboBoxRampRates
            // 
            this.comboBoxRampRates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.comboBoxRampRates, 2);
            this.comboBoxRampRates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRampRates.FormattingEnabled = true;
            this.comboBoxRampRates.Location = new System.Drawing.Point(153, 81);
            this.comboBoxRampRates.Name = "comboBoxRampRates";
            this.comboBoxRampRates.Size = new System.Drawing.Size(194, 21);
            this.comboBoxRampRates.TabIndex = 28;
            // 
            // warningProvider1
            // 
            this.warningProvider1.ContainerControl = this;
            this.warningProvider1.Icon = ((System.Drawing.Icon)(resources.GetObject("warningProvider1.Icon")));
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SlicePropertiesBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SlicePropertiesBase";
            this.Size = new System.Drawing.Size(350, 156);
            this.Load += new System.EventHandler(this.SliceProperties_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private System.Windows.Forms.CheckBox checkBoxSliceWaitTemp;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cbCaptureImageAt;
        private System.Windows.Forms.CheckBox checkCaptureImage;
        private System.Windows.Forms.Label labelDurationConst;
        private System.Windows.Forms.Label labelTempConst;
        private System.Windows.Forms.TextBox sliceDuration;
        private System.Windows.Forms.TextBox sliceTemp;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textSliceName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// This is a second ErrorProvider with its own icon from resources. It carries the soft
        /// range warnings that ApplyChangesToSlice reads, while errorProvider carries the hard
        /// errors.
        /// </summary>
        private System.Windows.Forms.ErrorProvider warningProvider1;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.ComboBox comboBoxRampRates;
    }
}
