/*
 * A WinForms user control for editing a melting slice template. Assigning CurrentSlice fills the
 * text boxes, the constraint labels, the capture settings and the ramp-rate list from the slice.
 * Each field's Validating handler checks the typed text in two tiers: a hard error on
 * errorProvider1 that cancels the focus change, and a soft warning on warningProvider when the
 * value is outside the slice's range. ApplyChangesToSlice writes the controls back to the same
 * slice object. The protocol model passed to the constructor supplies the ramp-rate list and the
 * system temperature limits.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
  public partial class MeltingSliceProperties : UserControl
  {
    /// <summary>
    /// Display texts for cbCaptureImageAt. The code never compares these texts; it works only by
    /// SelectedIndex, so the add order in the constructor is what carries meaning.
    /// </summary>
    private static string strEndofSlice = "At the end of slice";
    private static string strEndofSegment = "At the end of last slice";

    private static string strAfterEndofSlice = "After the end of slice";
    private static string strAfterEndofSegment = "After the end of last slice";

    private bool showSliceRampSelect = false;

    /// <summary>
    /// While this is null, each Validating handler and ApplyChangesToSlice returns early without
    /// touching anything.
    /// </summary>
    private ProtocolSliceTemplate currentSlice = null;
    private ProtocolModelTemplate protocolModel = null;

    /// <summary>
    /// Shows or hides the ramp-rate label and combo together. Only visibility changes, so a hidden
    /// combo keeps its selection and ApplyChangesToSlice still writes that selection to the slice.
    /// </summary>
    public bool ShowSliceRampSelect
    {
      get { return showSliceRampSelect; }
      set
      {
        showSliceRampSelect = value;
        label4.Visible = showSliceRampSelect;
        comboBoxRampRates.Visible = showSliceRampSelect;
      }
    }       

    /// <summary>
    /// Appends every configured ramp rate and selects the one whose DisplayName equals the slice's
    /// ProtocolRampRateType. If none match, nothing is selected; if several match, the last one
    /// wins. Items are not cleared here, so this relies on LoadSliceProperties having cleared them
    /// first.
    /// </summary>
    private void LoadRampRates( ProtocolSliceTemplate slice )
    {
      if (slice == null)
        return;

      foreach( var rampRate in this.protocolModel.SystemConfiguration.RampRates )
      {
        this.comboBoxRampRates.Items.Add( rampRate );
        if (slice.ProtocolRampRateType == rampRate.DisplayName)
        {
          this.comboBoxRampRates.SelectedItem = rampRate;
        }
      }
    }

    public ProtocolSliceTemplate CurrentSlice
    {
      get
      {
        return currentSlice;
      }
      // currentSlice is cleared while the controls are refilled, so any Validating handler that
      // runs meanwhile returns early instead of checking against the previous slice's ranges.
      // Assigning null leaves the form blank.
      set
      {
        currentSlice = null;
        LoadSliceProperties(value);
        currentSlice = value;
      }
    }
       
    /// <summary>
    /// protocolModel must be stored before anything loads, because LoadRampRates and
    /// ValidateTemperature read its SystemConfiguration.
    /// </summary>
    public MeltingSliceProperties(ProtocolModelTemplate protocol)
    {
      this.protocolModel = protocol;
      InitializeComponent();

      // The add order fixes the indices that LoadSliceProperties and ApplyChangesToSlice use: 0
      // and 1 pair with EXPERT_TIME (image after the slice's time), 2 and 3 with SMART_TIME (within it).
      this.cbCaptureImageAt.Items.Add(strAfterEndofSlice);
      this.cbCaptureImageAt.Items.Add(strAfterEndofSegment);
      this.cbCaptureImageAt.Items.Add(strEndofSlice);
      this.cbCaptureImageAt.Items.Add(strEndofSegment);

      // Starts on the first capture option. LoadSliceProperties never resets this index, so a
      // selection can carry over from a previously loaded slice.
      this.cbCaptureImageAt.SelectedIndex = 0;
    }

    /// <summary>
    /// Blanks the controls first, so both early returns below leave an empty form with an empty
    /// ramp-rate list.
    /// </summary>
    private void LoadSliceProperties(ProtocolSliceTemplate slice)
    {
      this.comboBoxRampRates.Items.Clear();
      textSliceName.Text = "";
      sliceTemp.Text = "";
      sliceEndTemp.Text = "";
      sliceDuration.Text = "";
      sliceTempInc.Text = "";
      labelTempConst.Text = "";
      labelDurationConst.Text = "";
      labelEndTempConst.Text = "";
      checkBoxSliceWaitTemp.Checked = false;
      checkCaptureImage.Enabled = true;
      cbCaptureImageAt.Enabled = false;
      checkCaptureImage.Checked = false;

      if (slice == null)
        return;

      if (slice.TempIncrementEndSlice == null)
        return;
      
      textSliceName.Text = slice.Name;
      sliceIncDuration.Text = slice.TempIncrementEndSlice.Duration.ToString();
      sliceTemp.Text = slice.Temperature.ToString();
      sliceEndTemp.Text = slice.TempIncrementEndSlice.Temperature.ToString();
      sliceDuration.Text = slice.Duration.ToString();
      // Setting Checked raises CheckedChanged, which already enables or disables cbCaptureImageAt;
      // the explicit block further down sets the same state again.
      checkCaptureImage.Checked = slice.CaptureImage;
      sliceTempInc.Text = slice.TemperatureIncrement.ToString();

      // Any mode other than EXPERT_TIME maps to the "At" entries, 2 or 3.
      if (slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
      {
        // If CaptureImageType is neither EndOfSlice nor EndOfSegment, no branch runs and the combo
        // keeps whatever index it already had.
        if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice)
        {
          this.cbCaptureImageAt.SelectedIndex = 0;
        }
        else if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
        {
          this.cbCaptureImageAt.SelectedIndex = 1;
        }

      }
      else
      {
        if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice)
        {
          this.cbCaptureImageAt.SelectedIndex = 2;
        }
        else if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
        {
          this.cbCaptureImageAt.SelectedIndex = 3;
        }
      }
      

      checkBoxSliceWaitTemp.Checked = slice.WaitToReachTemp;
      // Each constraint label reads "(lower - upper)". For example, LowerTemp 50 and UpperTemp 95
      // give "(50 - 95)".
      labelTempConst.Text = "(" + slice.LowerTemp.ToString() + " - " + slice.UpperTemp.ToString() + ")";
      labelEndTempConst.Text = "(" + slice.TempIncrementEndSlice.LowerTemp.ToString() + " - " + slice.TempIncrementEndSlice.UpperTemp.ToString() + ")";
      labelDurationConst.Text = "(" + slice.LowerDuration.ToString() + " - " + slice.UpperDuration.ToString() + ")";
      labelTempIncConst.Text = "(" + slice.LowerTemperatureIncrement.ToString() + " - " + slice.UpperTemperatureIncrement.ToString() + ")";
      labelIncDurationConst.Text = "(" + slice.TempIncrementEndSlice.LowerDuration.ToString() + " - " + slice.TempIncrementEndSlice.UpperDuration.ToString() + ")";

      if (checkCaptureImage.Checked)
      {
        cbCaptureImageAt.Enabled = true;
      }
      else
      {
        cbCaptureImageAt.Enabled = false;
      }
      // Runs last; the ramp combo was emptied at the top of this method, so the list is not
      // duplicated.
      LoadRampRates(slice);    
    }

    private void checkCaptureImage_CheckedChanged(object sender, EventArgs e)
    {
      if (checkCaptureImage.Checked)
      {
        cbCaptureImageAt.Enabled = true;
      }
      else
      {
        cbCaptureImageAt.Enabled = false;
      }
    }

    private void buttonApply_Click(object sender, EventArgs e)
    {
      ApplyChangesToSlice();
    }

    private void SliceProperties_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Returns true when there is nothing to apply: no slice, or a slice without
    /// TempIncrementEndSlice. Returns false when the user cancels the warning prompt or any text
    /// fails to convert.
    /// </summary>
    public bool ApplyChangesToSlice()
    {
      if (this.currentSlice == null)
        return true;

      if (this.currentSlice.TempIncrementEndSlice == null)
        return true;

      // These warnings exist only if the Validating handlers have run. Only temperature and
      // duration warnings trigger the prompt; warnings on the other three fields do not.
      string tempError  = warningProvider.GetError(sliceTemp);
      string durationError = warningProvider.GetError(sliceDuration);

      if (!string.IsNullOrEmpty(tempError) || !string.IsNullOrEmpty(durationError))
      {
        DialogResult button = MessageBox.Show("Some of the values are outside of the recommended ranges.\nDo you to apply these values to the protocol slice?", "Apply", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
        if (button == DialogResult.Cancel)
        {
          return false;
        }
      }

      // This is null when nothing is selected, and in that case the slice keeps its current ramp
      // type and rate.
      var rampRateDefinition = this.comboBoxRampRates.SelectedItem as Pelmemex.VelnoRia.Common.ProtocolSystemConfiguration.RampRateDefinition;
      if (rampRateDefinition != null)
      {
        this.currentSlice.ProtocolRampRateType = rampRateDefinition.DisplayName;
        this.currentSlice.RampRate = rampRateDefinition.StoredRampRate;
      }

      currentSlice.Name = textSliceName.Text;
      currentSlice.WaitToReachTemp = checkBoxSliceWaitTemp.Checked;

      // Reset first so every branch below starts from CAPTURE_MODE_NONE.
      currentSlice.ImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;

      // Example: index 2 yields EndOfSlice with SMART_TIME. Any index other than 0 to 2, including
      // -1 for no selection, falls into the final branch.
      if (cbCaptureImageAt.SelectedIndex == 0)
      {
        currentSlice.CaptureImageType = ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice;
        currentSlice.ImageCaptureMode = eCaptureMode.EXPERT_TIME;
      }
      else if (cbCaptureImageAt.SelectedIndex == 1)
      {
        currentSlice.CaptureImageType = ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment;
        currentSlice.ImageCaptureMode = eCaptureMode.EXPERT_TIME;
      }
      else if (cbCaptureImageAt.SelectedIndex == 2)
      {
        currentSlice.CaptureImageType = ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice;
        currentSlice.ImageCaptureMode = eCaptureMode.SMART_TIME;
      }
      else
      {
        currentSlice.CaptureImageType = ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment;
        currentSlice.ImageCaptureMode = eCaptureMode.SMART_TIME;
      }

      currentSlice.CaptureImage = checkCaptureImage.Checked;
      // With capture off the mode goes back to CAPTURE_MODE_NONE, but the chosen CaptureImageType is still
      // stored.
      if (currentSlice.CaptureImage == false)
        currentSlice.ImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
      
      {
        try
        {
          // Assignments run in order; if one text fails to convert, those before it stay applied,
          // the rest keep their old values and the slice is not applied. A decimal duration, which
          // validation accepts, is rounded to whole seconds.
          currentSlice.Temperature = Convert.ToDouble(sliceTemp.Text);
          // Convert.ToInt32 rounds halves to the even number, so "2.5" is stored as 2 and "3.5" as
          // 4.
          currentSlice.Duration = Convert.ToInt32(Convert.ToDouble(sliceDuration.Text));
          currentSlice.TempIncrementEndSlice.Temperature = Convert.ToDouble(sliceEndTemp.Text);
          currentSlice.TempIncrementEndSlice.Duration = Convert.ToInt32(Convert.ToDouble(sliceIncDuration.Text));
          currentSlice.TemperatureIncrement = Convert.ToDouble(sliceTempInc.Text);

        }
        catch { return false; }
      }

      return true;
    }

    /// <summary>
    /// Clears both providers, then validates. Empty or unparsable text, or a value beyond the
    /// system TemperatureMin/Max, sets an error and returns false. A value within the system limits
    /// but outside min to max only sets a warning and returns true. Example: with system max 100
    /// and a range of 60 to 95, 98 gives a warning and true, while 101 gives an error and false.
    /// </summary>
    private bool ValidateTemperature(TextBox textBox, double min, double max)
    {
      errorProvider1.SetError(textBox, string.Empty );
      warningProvider.SetError(textBox, string.Empty);

      if (currentSlice == null)
        return false;

      try
      {
        if (string.IsNullOrEmpty(textBox.Text))
          throw new Exception("The value cannot be empty");

        double value = Convert.ToDouble(textBox.Text);

        if (value > protocolModel.SystemConfiguration.TemperatureMax)
          throw new Exception(string.Format("The temperature is greater than the system limit of {0}", protocolModel.SystemConfiguration.TemperatureMax.ToString("0.00")));

        if (value < protocolModel.SystemConfiguration.TemperatureMin)
          throw new Exception(string.Format("The temperature is less than the system limit of {0}", protocolModel.SystemConfiguration.TemperatureMin.ToString("0.00")));

        if (value < min || value > max)
          warningProvider.SetError(textBox, string.Format("The value is outside of the defined range."));
      }
      catch (Exception exception)
      {
        // For unparsable text, the message shown is the one from Convert's own FormatException.
        errorProvider1.SetError(textBox, exception.Message);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Unlike ValidateTemperature, this applies no system limit. Zero and negative values pass,
    /// getting only a warning when they fall outside min to max.
    /// </summary>
    private bool ValidateIncrement(TextBox textBox, double min, double max)
    {
      errorProvider1.SetError(textBox, string.Empty);
      warningProvider.SetError(textBox, string.Empty);

      if (currentSlice == null)
        return false;

      try
      {
        if (string.IsNullOrEmpty(textBox.Text))
          throw new Exception("The value cannot be empty");

        double value = Convert.ToDouble(textBox.Text);

        if (value < min || value > max)
          warningProvider.SetError(textBox, string.Format("The value is outside of the defined range."));
      }
      catch (Exception exception)
      {
        errorProvider1.SetError(textBox, exception.Message);
        return false;
      }

      return true;
    }

    /// <summary>
    /// A value of zero or below is a hard error. Positive decimals such as 12.5 pass here and are
    /// rounded only later, in ApplyChangesToSlice.
    /// </summary>
    private bool ValidateDuration(TextBox textBox, double min, double max)
    {
      errorProvider1.SetError(textBox, string.Empty);
      warningProvider.SetError(textBox, string.Empty);

      if (currentSlice == null)
        return false;

      try
      {
        if (string.IsNullOrEmpty(textBox.Text))
          throw new Exception("The value cannot be empty");

        double value = Convert.ToDouble(textBox.Text);
        if (value <= 0.0)
          throw new Exception("The value cannot be <= 0");

        if (value < min || value > max)
          warningProvider.SetError(textBox, string.Format("The value is outside of the defined range."));
      }
      catch (Exception exception)
      {
        errorProvider1.SetError(textBox, exception.Message);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Only an empty name is rejected; a name made of spaces passes.
    /// </summary>
    private bool ValidateName()
    {
      errorProvider1.SetError( textSliceName, string.Empty);
      if (currentSlice == null)
        return false;

      try
      {
        if (string.IsNullOrEmpty(textSliceName.Text))
          throw new Exception("The value cannot be empty");
      }
      catch (Exception exception)
      {
        errorProvider1.SetError(textSliceName, exception.Message);
        return false;
      }
      return true;
    }

    private void textSliceName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Setting Cancel keeps focus in the name box until the error clears.
      e.Cancel = !ValidateName();
    }

    /// <summary>
    /// With no slice, Cancel is left false, so focus moves on without any check.
    /// </summary>
    private void sliceTemp_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      TextBox tb = sender as TextBox;
      if (tb == null || currentSlice == null)
      {
        return;
      }
      e.Cancel = !ValidateTemperature(tb, currentSlice.LowerTemp, currentSlice.UpperTemp);
    }

    private void sliceDuration_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      TextBox tb = sender as TextBox;
      if (tb == null || currentSlice == null)
      {
        return;
      }
      e.Cancel = !ValidateDuration(tb, currentSlice.LowerDuration, currentSlice.UpperDuration);
    }

    private void sliceEndTemp_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      TextBox tb = sender as TextBox;
      if (tb == null || currentSlice == null)
      {
        return;
      }
      // Checks against the end slice's own temperature range, not the start temperature's range.
      e.Cancel = !ValidateTemperature(tb, currentSlice.TempIncrementEndSlice.LowerTemp, currentSlice.TempIncrementEndSlice.UpperTemp);
    }

    private void sliceTempInc_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      TextBox tb = sender as TextBox;
      if (tb == null || currentSlice == null)
      {
        return;
      }
      // Checks against the increment range; see ValidateIncrement for why no system limit applies
      // here.
      e.Cancel = !ValidateIncrement(tb, currentSlice.LowerTemperatureIncrement, currentSlice.UpperTemperatureIncrement);
    }

    private void sliceIncDuration_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      TextBox tb = sender as TextBox;
      if (tb == null || currentSlice == null)
      {
        return;
      }
      // Checks against the end slice's duration range rather than the hold duration's range.
      e.Cancel = !ValidateDuration(tb, currentSlice.TempIncrementEndSlice.LowerDuration, currentSlice.TempIncrementEndSlice.UpperDuration);
    }
  }
}
