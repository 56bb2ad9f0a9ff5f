using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    partial class ProtocolViewer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        	this.components = new System.ComponentModel.Container();
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolViewer));
        	this.panelTemp = new System.Windows.Forms.Panel();
        	this.panelName = new System.Windows.Forms.Panel();
        	this.tableLayoutPanelEditName = new System.Windows.Forms.TableLayoutPanel();
        	this.textBoxEditName = new System.Windows.Forms.TextBox();
        	this.panelTime = new System.Windows.Forms.Panel();
        	this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        	this.protocolView = new Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl();
        	this.panel1 = new System.Windows.Forms.Panel();
        	this.panel2 = new System.Windows.Forms.Panel();
        	this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
        	this.imageList1 = new System.Windows.Forms.ImageList(this.components);
        	this.imageList2 = new System.Windows.Forms.ImageList(this.components);
        	this.panelName.SuspendLayout();
        	this.tableLayoutPanelEditName.SuspendLayout();
        	this.tableLayoutPanel1.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
        	this.SuspendLayout();
        	// 
        	// panelTemp
        	// 
        	this.panelTemp.BackColor = System.Drawing.Color.Transparent;
        	this.panelTemp.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.panelTemp.Location = new System.Drawing.Point(0, 40);
        	this.panelTemp.Margin = new System.Windows.Forms.Padding(0);
        	this.panelTemp.Name = "panelTemp";
        	this.panelTemp.Size = new System.Drawing.Size(20, 280);
        	this.panelTemp.TabIndex = 0;
        	this.panelTemp.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTemp_Paint);
        	// 
        	// panelName
        	// 
        	this.panelName.BackColor = System.Drawing.Color.Transparent;
        	this.panelName.Controls.Add(this.tableLayoutPanelEditName);
        	this.panelName.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.panelName.Location = new System.Drawing.Point(20, 0);
        	this.panelName.Margin = new System.Windows.Forms.Padding(0);
        	this.panelName.Name = "panelName";
        	this.panelName.Size = new System.Drawing.Size(410, 40);
        	this.panelName.TabIndex = 0;
        	this.panelName.MouseLeave += new System.EventHandler(this.panelName_MouseLeave);
        	this.panelName.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
        	this.panelName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelName_MouseMove);
        	this.panelName.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panelName_MouseDoubleClick);
        	this.panelName.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelName_MouseClick);
        	// 
        	// tableLayoutPanelEditName
        	// 
        	this.tableLayoutPanelEditName.BackColor = System.Drawing.Color.WhiteSmoke;
        	this.tableLayoutPanelEditName.ColumnCount = 2;
        	this.tableLayoutPanelEditName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        	this.tableLayoutPanelEditName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        	this.tableLayoutPanelEditName.Controls.Add(this.textBoxEditName, 0, 0);
        	this.tableLayoutPanelEditName.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.tableLayoutPanelEditName.Location = new System.Drawing.Point(0, 0);
        	this.tableLayoutPanelEditName.Margin = new System.Windows.Forms.Padding(0);
        	this.tableLayoutPanelEditName.Name = "tableLayoutPanelEditName";
        	this.tableLayoutPanelEditName.RowCount = 1;
        	this.tableLayoutPanelEditName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        	this.tableLayoutPanelEditName.Size = new System.Drawing.Size(410, 40);
        	this.tableLayoutPanelEditName.TabIndex = 2;
        	this.tableLayoutPanelEditName.Visible = false;
        	// 
        	// textBoxEditName
        	// 
        	this.textBoxEditName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.textBoxEditName.Location = new System.Drawing.Point(3, 10);
        	this.textBoxEditName.Name = "textBoxEditName";
        	this.textBoxEditName.Size = new System.Drawing.Size(384, 20);
        	this.textBoxEditName.TabIndex = 0;
        	this.textBoxEditName.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.textBoxEditName_PreviewKeyDown);
        	this.textBoxEditName.Leave += new System.EventHandler(this.textBoxEditName_Leave);
        	// 
        	// panelTime
        	// 
        	this.panelTime.BackColor = System.Drawing.Color.Transparent;
        	this.panelTime.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.panelTime.Location = new System.Drawing.Point(20, 320);
        	this.panelTime.Margin = new System.Windows.Forms.Padding(0);
        	this.panelTime.Name = "panelTime";
        	this.panelTime.Size = new System.Drawing.Size(410, 20);
        	this.panelTime.TabIndex = 0;
        	this.panelTime.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTime_Paint);
        	// 
        	// tableLayoutPanel1
        	// 
        	this.tableLayoutPanel1.ColumnCount = 2;
        	this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        	this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        	this.tableLayoutPanel1.Controls.Add(this.protocolView, 1, 1);
        	this.tableLayoutPanel1.Controls.Add(this.panelTemp, 0, 1);
        	this.tableLayoutPanel1.Controls.Add(this.panelTime, 1, 2);
        	this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
        	this.tableLayoutPanel1.Controls.Add(this.panelName, 1, 0);
        	this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
        	this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        	this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
        	this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        	this.tableLayoutPanel1.RowCount = 3;
        	this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
        	this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        	this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        	this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        	this.tableLayoutPanel1.Size = new System.Drawing.Size(430, 340);
        	this.tableLayoutPanel1.TabIndex = 1;
        	// 
        	// protocolView
        	// 
        	this.protocolView.AllowEdit = false;
        	this.protocolView.AnnotateTimes = true;
        	this.protocolView.AutoScroll = true;
        	this.protocolView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        	this.protocolView.BackColor = System.Drawing.Color.White;
        	this.protocolView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        	this.protocolView.Cursor = System.Windows.Forms.Cursors.Default;
        	this.protocolView.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.protocolView.DrawRectangle = ((System.Drawing.RectangleF)(resources.GetObject("protocolView.DrawRectangle")));
        	this.protocolView.Location = new System.Drawing.Point(20, 40);
        	this.protocolView.Margin = new System.Windows.Forms.Padding(0);
        	this.protocolView.Name = "protocolView";
        	this.protocolView.ShowHitInfo = false;
        	this.protocolView.Size = new System.Drawing.Size(410, 280);
        	this.protocolView.SliceSizeMin = 50;
        	this.protocolView.StaticSegmentSize = 200;
        	this.protocolView.StaticSliceSize = 50;
        	this.protocolView.TabIndex = 0;
        	this.protocolView.TempMax = 100F;
        	this.protocolView.TempMin = 0F;
        	this.protocolView.Zoom = Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl.FitTypeEnum.StaticSlice;
        	this.protocolView.SliceClicked += new Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl.SliceClickedEventHandler(this.protocolView_SliceClicked);
        	this.protocolView.SegmentClicked += new Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl.SegmentClickedEventHandler(this.protocolView_SegmentClicked);
        	this.protocolView.ProtocolModified += new System.EventHandler(this.protocolView_ProtocolModified);
        	// 
        	// panel1
        	// 
        	this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
        	this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.panel1.Location = new System.Drawing.Point(0, 320);
        	this.panel1.Margin = new System.Windows.Forms.Padding(0);
        	this.panel1.Name = "panel1";
        	this.panel1.Size = new System.Drawing.Size(20, 20);
        	this.panel1.TabIndex = 1;
        	// 
        	// panel2
        	// 
        	this.panel2.BackColor = System.Drawing.Color.WhiteSmoke;
        	this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.panel2.Location = new System.Drawing.Point(0, 0);
        	this.panel2.Margin = new System.Windows.Forms.Padding(0);
        	this.panel2.Name = "panel2";
        	this.panel2.Size = new System.Drawing.Size(20, 40);
        	this.panel2.TabIndex = 2;
        	// 
        	// errorProvider1
        	// 
        	this.errorProvider1.ContainerControl = this;
        	// 
        	// imageList1
        	// 
        	this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
        	this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
        	this.imageList1.Images.SetKeyName(0, "edit");
        	// 
        	// imageList2
        	// 
        	this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
        	this.imageList2.TransparentColor = System.Drawing.Color.Magenta;
        	this.imageList2.Images.SetKeyName(0, "RampRate.bmp");
        	this.imageList2.Images.SetKeyName(1, "RampRateHot.bmp");
        	this.imageList2.Images.SetKeyName(2, "ramp-rate-button-hot.PNG");
        	this.imageList2.Images.SetKeyName(3, "ramp-rate-button.png");
        	this.imageList2.Images.SetKeyName(4, "ramp-rate-button.png");
        	this.imageList2.Images.SetKeyName(5, "Copy of ramp-rate-button.png");
        	// 
        	// ProtocolViewer
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.BackColor = System.Drawing.SystemColors.Control;
        	this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        	this.Controls.Add(this.tableLayoutPanel1);
        	this.DoubleBuffered = true;
        	this.Name = "ProtocolViewer";
        	this.Size = new System.Drawing.Size(430, 340);
        	this.SizeChanged += new System.EventHandler(this.ProtocolViewer_SizeChanged);
        	this.panelName.ResumeLayout(false);
        	this.tableLayoutPanelEditName.ResumeLayout(false);
        	this.tableLayoutPanelEditName.PerformLayout();
        	this.tableLayoutPanel1.ResumeLayout(false);
        	((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
        	this.ResumeLayout(false);
        }

        #endregion

        private static System.Drawing.Brush brushBackground = new SolidBrush(Color.WhiteSmoke);
        private static System.Drawing.Brush brushFont = new SolidBrush(Color.Black);

        private Panel panelTemp;
        private Panel panelName;
        private Panel panelTime;
        private ProtocolControl protocolView;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private Panel panel2;
        private TextBox textBoxEditName;
        private TableLayoutPanel tableLayoutPanelEditName;
        private ErrorProvider errorProvider1;
        private ImageList imageList1;
        private ImageList imageList2;
    }
}
