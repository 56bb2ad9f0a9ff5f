namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
  partial class MeltingSliceProperties
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeltingSliceProperties));
      this.labelTempIncConst = new System.Windows.Forms.Label();
      this.labelEndTempConst = new System.Windows.Forms.Label();
      this.sliceTempInc = new System.Windows.Forms.TextBox();
      this.sliceEndTemp = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.checkBoxSliceWaitTemp = new System.Windows.Forms.CheckBox();
      this.label4 = new System.Windows.Forms.Label();
      this.cbCaptureImageAt = new System.Windows.Forms.ComboBox();
      this.checkCaptureImage = new System.Windows.Forms.CheckBox();
      this.labelIncDurationConst = new System.Windows.Forms.Label();
      this.labelDurationConst = new System.Windows.Forms.Label();
      this.labelTempConst = new System.Windows.Forms.Label();
      this.sliceIncDuration = new System.Windows.Forms.TextBox();
      this.sliceDuration = new System.Windows.Forms.TextBox();
      this.sliceTemp = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.textSliceName = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.comboBoxRampRates = new System.Windows.Forms.ComboBox();
      this.tableLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // labelTempIncConst
      // 
      this.labelTempIncConst.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.labelTempIncConst.AutoSize = true;
      this.labelTempIncConst.Location = new System.Drawing.Point(253, 110);
      this.labelTempIncConst.Name = "labelTempIncConst";
      this.labelTempIncConst.Size = new System.Drawing.Size(54, 13);
      this.labelTempIncConst.TabIndex = 35;
      this.labelTempIncConst.Text = "Constraint";
      // 
      // labelEndTempConst
      // 
      this.labelEndTempConst.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.labelEndTempConst.AutoSize = true;
      this.labelEndTempConst.Location = new System.Drawing.Point(253, 84);
      this.labelEndTempConst.Name = "labelEndTempConst";
      this.labelEndTempConst.Size = new System.Drawing.Size(54, 13);
      this.labelEndTempConst.TabIndex = 34;
      this.labelEndTempConst.Text = "Constraint";
      // 
      // sliceTempInc
      // 
      this.sliceTempInc.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.sliceTempInc.Location = new System.Drawing.Point(153, 107);
      this.sliceTempInc.Name = "sliceTempInc";
      this.sliceTempInc.Size = new System.Drawing.Size(64, 20);
      this.sliceTempInc.TabIndex = 4;
      this.sliceTempInc.Validating += new System.ComponentModel.CancelEventHandler(this.sliceTempInc_Validating);
      // 
      // sliceEndTemp
      // 
      this.sliceEndTemp.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.sliceEndTemp.Location = new System.Drawing.Point(153, 81);
      this.sliceEndTemp.Name = "sliceEndTemp";
      this.sliceEndTemp.Size = new System.Drawing.Size(64, 20);
      this.sliceEndTemp.TabIndex = 3;
      this.sliceEndTemp.Validating += new System.ComponentModel.CancelEventHandler(this.sliceEndTemp_Validating);
      // 
      // label7
      // 
      this.label7.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(3, 110);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(117, 13);
      this.label7.TabIndex = 33;
      this.label7.Text = "Temperature Increment";
      // 
      // label8
      // 
      this.label8.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(3, 84);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(105, 13);
      this.label8.TabIndex = 32;
      this.label8.Text = "End Temperature (C)";
      // 
      // checkBoxSliceWaitTemp
      // 
      this.checkBoxSliceWaitTemp.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.checkBoxSliceWaitTemp.AutoSize = true;
      this.checkBoxSliceWaitTemp.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.tableLayoutPanel1.SetColumnSpan(this.checkBoxSliceWaitTemp, 2);
      this.checkBoxSliceWaitTemp.Location = new System.Drawing.Point(3, 186);
      this.checkBoxSliceWaitTemp.Name = "checkBoxSliceWaitTemp";
      this.checkBoxSliceWaitTemp.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
      this.checkBoxSliceWaitTemp.Size = new System.Drawing.Size(146, 17);
      this.checkBoxSliceWaitTemp.TabIndex = 7;
      this.checkBoxSliceWaitTemp.Text = "Wait to reach target temp";
      this.checkBoxSliceWaitTemp.UseVisualStyleBackColor = true;
      // 
      // label4
      // 
      this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(3, 162);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(61, 13);
      this.label4.TabIndex = 27;
      this.label4.Text = "Ramp Rate";
      // 
      // cbCaptureImageAt
      // 
      this.cbCaptureImageAt.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.tableLayoutPanel1.SetColumnSpan(this.cbCaptureImageAt, 2);
      this.cbCaptureImageAt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbCaptureImageAt.FormattingEnabled = true;
      this.cbCaptureImageAt.Location = new System.Drawing.Point(153, 211);
      this.cbCaptureImageAt.Name = "cbCaptureImageAt";
      this.cbCaptureImageAt.Size = new System.Drawing.Size(194, 21);
      this.cbCaptureImageAt.TabIndex = 6;
      this.cbCaptureImageAt.Visible = false;
      // 
      // checkCaptureImage
      // 
      this.checkCaptureImage.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.checkCaptureImage.AutoSize = true;
      this.checkCaptureImage.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.checkCaptureImage.Location = new System.Drawing.Point(3, 212);
      this.checkCaptureImage.Name = "checkCaptureImage";
      this.checkCaptureImage.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
      this.checkCaptureImage.Size = new System.Drawing.Size(106, 17);
      this.checkCaptureImage.TabIndex = 5;
      this.checkCaptureImage.Text = "Capture image at";
      this.checkCaptureImage.UseVisualStyleBackColor = true;
      this.checkCaptureImage.Visible = false;
      this.checkCaptureImage.CheckedChanged += new System.EventHandler(this.checkCaptureImage_CheckedChanged);
      // 
      // labelIncDurationConst
      // 
      this.labelIncDurationConst.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.labelIncDurationConst.AutoSize = true;
      this.labelIncDurationConst.Location = new System.Drawing.Point(253, 136);
      this.labelIncDurationConst.Name = "labelIncDurationConst";
      this.labelIncDurationConst.Size = new System.Drawing.Size(54, 13);
      this.labelIncDurationConst.TabIndex = 20;
      this.labelIncDurationConst.Text = "Constraint";
      // 
      // labelDurationConst
      // 
      this.labelDurationConst.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.labelDurationConst.AutoSize = true;
      this.labelDurationConst.Location = new System.Drawing.Point(253, 58);
      this.labelDurationConst.Name = "labelDurationConst";
      this.labelDurationConst.Size = new System.Drawing.Size(54, 13);
      this.labelDurationConst.TabIndex = 20;
      this.labelDurationConst.Text = "Constraint";
      // 
      // labelTempConst
      // 
      this.labelTempConst.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.labelTempConst.AutoSize = true;
      this.labelTempConst.Location = new System.Drawing.Point(253, 32);
      this.labelTempConst.Name = "labelTempConst";
      this.labelTempConst.Size = new System.Drawing.Size(54, 13);
      this.labelTempConst.TabIndex = 19;
      this.labelTempConst.Text = "Constraint";
      // 
      // sliceIncDuration
      // 
      this.sliceIncDuration.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.sliceIncDuration.Location = new System.Drawing.Point(153, 133);
      this.sliceIncDuration.Name = "sliceIncDuration";
      this.sliceIncDuration.Size = new System.Drawing.Size(64, 20);
      this.sliceIncDuration.TabIndex = 5;
      this.sliceIncDuration.Validating += new System.ComponentModel.CancelEventHandler(this.sliceIncDuration_Validating);
      // 
      // sliceDuration
      // 
      this.sliceDuration.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.sliceDuration.Location = new System.Drawing.Point(153, 55);
      this.sliceDuration.Name = "sliceDuration";
      this.sliceDuration.Size = new System.Drawing.Size(64, 20);
      this.sliceDuration.TabIndex = 2;
      this.sliceDuration.Validating += new System.ComponentModel.CancelEventHandler(this.sliceDuration_Validating);
      // 
      // sliceTemp
      // 
      this.sliceTemp.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.sliceTemp.Location = new System.Drawing.Point(153, 29);
      this.sliceTemp.Name = "sliceTemp";
      this.sliceTemp.Size = new System.Drawing.Size(64, 20);
      this.sliceTemp.TabIndex = 1;
      this.sliceTemp.Validating += new System.ComponentModel.CancelEventHandler(this.sliceTemp_Validating);
      // 
      // label9
      // 
      this.label9.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(3, 136);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(127, 13);
      this.label9.TabIndex = 13;
      this.label9.Text = "Temp Increment Duration";
      // 
      // label6
      // 
      this.label6.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(3, 58);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(127, 13);
      this.label6.TabIndex = 13;
      this.label6.Text = "Hold Start Temp Duration";
      // 
      // label5
      // 
      this.label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(3, 32);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(108, 13);
      this.label5.TabIndex = 11;
      this.label5.Text = "Start Temperature (C)";
      // 
      // textSliceName
      // 
      this.textSliceName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel1.SetColumnSpan(this.textSliceName, 2);
      this.textSliceName.Location = new System.Drawing.Point(153, 3);
      this.textSliceName.Name = "textSliceName";
      this.textSliceName.Size = new System.Drawing.Size(194, 20);
      this.textSliceName.TabIndex = 0;
      this.textSliceName.Validating += new System.ComponentModel.CancelEventHandler(this.textSliceName_Validating);
      // 
      // label3
      // 
      this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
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
      this.tableLayoutPanel1.Controls.Add(this.labelTempIncConst, 2, 4);
      this.tableLayoutPanel1.Controls.Add(this.label3, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.labelEndTempConst, 2, 3);
      this.tableLayoutPanel1.Controls.Add(this.labelIncDurationConst, 2, 5);
      this.tableLayoutPanel1.Controls.Add(this.label5, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.sliceTempInc, 1, 4);
      this.tableLayoutPanel1.Controls.Add(this.label6, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.sliceEndTemp, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.labelDurationConst, 2, 2);
      this.tableLayoutPanel1.Controls.Add(this.label8, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.labelTempConst, 2, 1);
      this.tableLayoutPanel1.Controls.Add(this.label7, 0, 4);
      this.tableLayoutPanel1.Controls.Add(this.label9, 0, 5);
      this.tableLayoutPanel1.Controls.Add(this.checkBoxSliceWaitTemp, 0, 7);
      this.tableLayoutPanel1.Controls.Add(this.sliceIncDuration, 1, 5);
      this.tableLayoutPanel1.Controls.Add(this.label4, 0, 6);
      this.tableLayoutPanel1.Controls.Add(this.checkCaptureImage, 0, 8);
      this.tableLayoutPanel1.Controls.Add(this.sliceTemp, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.sliceDuration, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.textSliceName, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.cbCaptureImageAt, 1, 8);
      this.tableLayoutPanel1.Controls.Add(this.comboBoxRampRates, 1, 6);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 9;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(350, 234);
      this.tableLayoutPanel1.TabIndex = 2;
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // warningProvider
      // 
      this.warningProvider.ContainerControl = this;
      this.warningProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("warningProvider.Icon")));
      // 
      // comboBoxRampRates
      // 
      this.comboBoxRampRates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel1.SetColumnSpan(this.comboBoxRampRates, 2);
      this.comboBoxRampRates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxRampRates.FormattingEnabled = true;
      this.comboBoxRampRates.Location = new System.Drawing.Point(153, 159);
      this.comboBoxRampRates.Name = "comboBoxRampRates";
      this.comboBoxRampRates.Size = new System.Drawing.Size(194, 21);
      this.comboBoxRampRates.TabIndex = 36;
      // 
      // MeltingSliceProperties
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "MeltingSliceProperties";
      this.Size = new System.Drawing.Size(350, 234);
      this.Load += new System.EventHandler(this.SliceProperties_Load);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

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
    private System.Windows.Forms.Label labelTempIncConst;
    private System.Windows.Forms.Label labelEndTempConst;
    private System.Windows.Forms.TextBox sliceTempInc;
    private System.Windows.Forms.TextBox sliceEndTemp;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label labelIncDurationConst;
    private System.Windows.Forms.TextBox sliceIncDuration;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.ErrorProvider warningProvider;
    private System.Windows.Forms.ComboBox comboBoxRampRates;
  }
}
