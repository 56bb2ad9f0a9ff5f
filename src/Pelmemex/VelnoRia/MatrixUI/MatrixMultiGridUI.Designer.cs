namespace Pelmemex.VelnoRia.MatrixUI
{
    partial class MatrixMultiGridUI
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MatrixMultiGridUI ) );
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.matrixMultiGrid1 = new MatrixMultiGrid();
            this.matrixGridLegend1 = new MatrixGridLegend();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonColorMap = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMap = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLegend = new System.Windows.Forms.ToolStripButton();
            this.buttonPrefs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSaveImage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripFitDropDown = new System.Windows.Forms.ToolStripDropDownButton();
            this.autoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.widghtToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.heightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButtonZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox2 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox3 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox4 = new System.Windows.Forms.ToolStripComboBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.saveFileDialogImage = new System.Windows.Forms.SaveFileDialog();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.ContentPanel.BackColor = System.Drawing.Color.Transparent;
            this.toolStripContainer1.ContentPanel.Controls.Add( this.matrixMultiGrid1 );
            this.toolStripContainer1.ContentPanel.Controls.Add( this.matrixGridLegend1 );
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size( 453, 331 );
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point( 0, 0 );
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size( 453, 356 );
            this.toolStripContainer1.TabIndex = 0;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add( this.toolStrip1 );
            // 
            // matrixMultiGrid1
            // 
            this.matrixMultiGrid1.AutoFitHeaders = false;
            this.matrixMultiGrid1.AutoScroll = true;
            this.matrixMultiGrid1.BackColor = System.Drawing.Color.Transparent;
            this.matrixMultiGrid1.BaseCellSize = new System.Drawing.Size( 10, 10 );
            this.matrixMultiGrid1.BaseCellTextSize = new System.Drawing.Size( 2, 2 );
            this.matrixMultiGrid1.CellRatio = 1F;
            this.matrixMultiGrid1.CellSize = new System.Drawing.Size( 10, 10 );
            this.matrixMultiGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixMultiGrid1.DrawGridLines = true;
            this.matrixMultiGrid1.GridLineColor = System.Drawing.Color.Black;
            this.matrixMultiGrid1.GridSize = new System.Drawing.Size( 20, 20 );
            this.matrixMultiGrid1.Location = new System.Drawing.Point( 0, 0 );
            this.matrixMultiGrid1.MaxZoom = 20;
            this.matrixMultiGrid1.Name = "matrixMultiGrid1";
            this.matrixMultiGrid1.NumberOfGrids = 12;
            this.matrixMultiGrid1.OrderedCols = ( (System.Collections.Generic.List<int>)( resources.GetObject( "matrixMultiGrid1.OrderedCols" ) ) );
            this.matrixMultiGrid1.OrderedRows = ( (System.Collections.Generic.List<int>)( resources.GetObject( "matrixMultiGrid1.OrderedRows" ) ) );
            this.matrixMultiGrid1.SelectBlocks = false;
            this.matrixMultiGrid1.SelectBorderColor = System.Drawing.Color.FromArgb( 0, 0, 255 );
            this.matrixMultiGrid1.SelectBorderColor2 = System.Drawing.Color.FromArgb( 0, 0, 255 );
            this.matrixMultiGrid1.SelectMatrixColor = System.Drawing.Color.LightGreen;
            this.matrixMultiGrid1.ShowCellText = false;
            this.matrixMultiGrid1.ShowColumnHeaders = false;
            this.matrixMultiGrid1.ShowHeaderLabels = false;
            this.matrixMultiGrid1.ShowPanelColumnHeaders = false;
            this.matrixMultiGrid1.ShowRowHeaders = false;
            this.matrixMultiGrid1.ShowTitles = true;
            this.matrixMultiGrid1.Size = new System.Drawing.Size( 336, 331 );
            this.matrixMultiGrid1.TabIndex = 0;
            this.matrixMultiGrid1.ToolTipDelayMS = 1000;
            this.matrixMultiGrid1.ToolTipOffset = new System.Drawing.Point( 0, 20 );
            this.matrixMultiGrid1.UseOrderedCols = false;
            this.matrixMultiGrid1.UseOrderedRows = false;
            this.matrixMultiGrid1.ValidDataRangeMax = 40F;
            this.matrixMultiGrid1.ValidDataRangeMin = 0F;
            this.matrixMultiGrid1.Zoom = 0;
            this.matrixMultiGrid1.CellSelectionChanged += new MatrixMultiGrid.CellSelectionChangedEventHandler( this.matrixMultiGrid1_CellSelectionChanged );
            // 
            // matrixGridLegend1
            // 
            this.matrixGridLegend1.BackColor = System.Drawing.Color.Transparent;
            this.matrixGridLegend1.Dock = System.Windows.Forms.DockStyle.Right;
            this.matrixGridLegend1.GridCtrl = null;
            this.matrixGridLegend1.Location = new System.Drawing.Point( 336, 0 );
            this.matrixGridLegend1.Name = "matrixGridLegend1";
            this.matrixGridLegend1.Size = new System.Drawing.Size( 117, 331 );
            this.matrixGridLegend1.TabIndex = 0;
            this.matrixGridLegend1.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonColorMap,
            this.toolStripButtonMap,
            this.toolStripButtonLegend,
            this.buttonPrefs,
            this.toolStripSaveImage,
            this.toolStripSeparator2,
            this.toolStripFitDropDown,
            this.toolStripButtonZoomIn,
            this.toolStripButtonZoomOut,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.toolStripComboBox1,
            this.toolStripLabel2,
            this.toolStripComboBox2,
            this.toolStripLabel3,
            this.toolStripComboBox3,
            this.toolStripLabel4,
            this.toolStripComboBox4} );
            this.toolStrip1.Location = new System.Drawing.Point( 0, 0 );
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size( 453, 25 );
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripButtonColorMap
            // 
            this.toolStripButtonColorMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonColorMap.Image = ( (System.Drawing.Image)( resources.GetObject( "toolStripButtonColorMap.Image" ) ) );
            this.toolStripButtonColorMap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonColorMap.Name = "toolStripButtonColorMap";
            this.toolStripButtonColorMap.Size = new System.Drawing.Size( 23, 22 );
            this.toolStripButtonColorMap.Text = "Color Lookup Editor";
            this.toolStripButtonColorMap.Click += new System.EventHandler( this.toolStripButton4_Click );
            // 
            // toolStripButtonMap
            // 
            this.toolStripButtonMap.CheckOnClick = true;
            this.toolStripButtonMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonMap.Image = ( (System.Drawing.Image)( resources.GetObject( "toolStripButtonMap.Image" ) ) );
            this.toolStripButtonMap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMap.Name = "toolStripButtonMap";
            this.toolStripButtonMap.Size = new System.Drawing.Size( 23, 22 );
            this.toolStripButtonMap.Text = "Map";
            this.toolStripButtonMap.Click += new System.EventHandler( this.toolStripButtonMap_Click );
            // 
            // toolStripButtonLegend
            // 
            this.toolStripButtonLegend.Checked = true;
            this.toolStripButtonLegend.CheckOnClick = true;
            this.toolStripButtonLegend.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonLegend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLegend.Image = ( (System.Drawing.Image)( resources.GetObject( "toolStripButtonLegend.Image" ) ) );
            this.toolStripButtonLegend.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLegend.Name = "toolStripButtonLegend";
            this.toolStripButtonLegend.Size = new System.Drawing.Size( 23, 22 );
            this.toolStripButtonLegend.Text = "Legend";
            this.toolStripButtonLegend.ToolTipText = "Spectrum Legend";
            this.toolStripButtonLegend.Click += new System.EventHandler( this.toolStripButton5_Click );
            // 
            // buttonPrefs
            // 
            this.buttonPrefs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonPrefs.Image = ( (System.Drawing.Image)( resources.GetObject( "buttonPrefs.Image" ) ) );
            this.buttonPrefs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonPrefs.Name = "buttonPrefs";
            this.buttonPrefs.Size = new System.Drawing.Size( 23, 22 );
            this.buttonPrefs.Text = "Preferences";
            this.buttonPrefs.Click += new System.EventHandler( this.buttonPrefs_Click );
            // 
            // toolStripSaveImage
            // 
            this.toolStripSaveImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSaveImage.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.window_colors_floppy_disk;
            this.toolStripSaveImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSaveImage.Name = "toolStripSaveImage";
            this.toolStripSaveImage.Size = new System.Drawing.Size( 23, 22 );
            this.toolStripSaveImage.Text = "Save Image";
            this.toolStripSaveImage.Visible = false;
            this.toolStripSaveImage.Click += new System.EventHandler( this.toolStripSaveImage_Click );
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size( 6, 25 );
            this.toolStripSeparator2.Visible = false;
            // 
            // toolStripFitDropDown
            // 
            this.toolStripFitDropDown.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.autoToolStripMenuItem,
            this.widghtToolStripMenuItem,
            this.heightToolStripMenuItem} );
            this.toolStripFitDropDown.Image = ( (System.Drawing.Image)( resources.GetObject( "toolStripFitDropDown.Image" ) ) );
            this.toolStripFitDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFitDropDown.Name = "toolStripFitDropDown";
            this.toolStripFitDropDown.Size = new System.Drawing.Size( 48, 22 );
            this.toolStripFitDropDown.Text = "Fit";
            // 
            // autoToolStripMenuItem
            // 
            this.autoToolStripMenuItem.Image = ( (System.Drawing.Image)( resources.GetObject( "autoToolStripMenuItem.Image" ) ) );
            this.autoToolStripMenuItem.Name = "autoToolStripMenuItem";
            this.autoToolStripMenuItem.Size = new System.Drawing.Size( 116, 22 );
            this.autoToolStripMenuItem.Text = "Auto";
            this.autoToolStripMenuItem.Click += new System.EventHandler( this.autoToolStripMenuItem_Click );
            // 
            // widghtToolStripMenuItem
            // 
            this.widghtToolStripMenuItem.Image = ( (System.Drawing.Image)( resources.GetObject( "widghtToolStripMenuItem.Image" ) ) );
            this.widghtToolStripMenuItem.Name = "widghtToolStripMenuItem";
            this.widghtToolStripMenuItem.Size = new System.Drawing.Size( 116, 22 );
            this.widghtToolStripMenuItem.Text = "Width";
            this.widghtToolStripMenuItem.Click += new System.EventHandler( this.widghtToolStripMenuItem_Click );
            // 
            // heightToolStripMenuItem
            // 
            this.heightToolStripMenuItem.Image = ( (System.Drawing.Image)( resources.GetObject( "heightToolStripMenuItem.Image" ) ) );
            this.heightToolStripMenuItem.Name = "heightToolStripMenuItem";
            this.heightToolStripMenuItem.Size = new System.Drawing.Size( 116, 22 );
            this.heightToolStripMenuItem.Text = "Height";
            this.heightToolStripMenuItem.Click += new System.EventHandler( this.heightToolStripMenuItem_Click );
            // 
            // toolStripButtonZoomIn
            // 
            this.toolStripButtonZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonZoomIn.Image = ( (System.Drawing.Image)( resources.GetObject( "toolStripButtonZoomIn.Image" ) ) );
            this.toolStripButtonZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonZoomIn.Name = "toolStripButtonZoomIn";
            this.toolStripButtonZoomIn.Size = new System.Drawing.Size( 23, 22 );
            this.toolStripButtonZoomIn.Text = "Zoom In";
            this.toolStripButtonZoomIn.Click += new System.EventHandler( this.toolStripButton2_Click );
            // 
            // toolStripButtonZoomOut
            // 
            this.toolStripButtonZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonZoomOut.Image = ( (System.Drawing.Image)( resources.GetObject( "toolStripButtonZoomOut.Image" ) ) );
            this.toolStripButtonZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonZoomOut.Name = "toolStripButtonZoomOut";
            this.toolStripButtonZoomOut.Size = new System.Drawing.Size( 23, 22 );
            this.toolStripButtonZoomOut.Text = "Zoom Out";
            this.toolStripButtonZoomOut.Click += new System.EventHandler( this.toolStripButton3_Click );
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size( 6, 25 );
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size( 78, 22 );
            this.toolStripLabel1.Text = "toolStripLabel1";
            this.toolStripLabel1.Visible = false;
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size( 121, 25 );
            this.toolStripComboBox1.SelectedIndexChanged += new System.EventHandler( this.toolStripComboBox1_SelectedIndexChanged );
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size( 78, 22 );
            this.toolStripLabel2.Text = "toolStripLabel2";
            this.toolStripLabel2.Visible = false;
            // 
            // toolStripComboBox2
            // 
            this.toolStripComboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox2.Name = "toolStripComboBox2";
            this.toolStripComboBox2.Size = new System.Drawing.Size( 121, 21 );
            this.toolStripComboBox2.SelectedIndexChanged += new System.EventHandler( this.toolStripComboBox2_SelectedIndexChanged );
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size( 78, 13 );
            this.toolStripLabel3.Text = "toolStripLabel3";
            this.toolStripLabel3.Visible = false;
            // 
            // toolStripComboBox3
            // 
            this.toolStripComboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox3.Name = "toolStripComboBox3";
            this.toolStripComboBox3.Size = new System.Drawing.Size( 121, 21 );
            this.toolStripComboBox3.SelectedIndexChanged += new System.EventHandler( this.toolStripComboBox3_SelectedIndexChanged );
            // 
            // toolStripLabel4
            // 
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabel4.Size = new System.Drawing.Size( 78, 13 );
            this.toolStripLabel4.Text = "toolStripLabel4";
            this.toolStripLabel4.Visible = false;
            // 
            // toolStripComboBox4
            // 
            this.toolStripComboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox4.Name = "toolStripComboBox4";
            this.toolStripComboBox4.Size = new System.Drawing.Size( 121, 21 );
            this.toolStripComboBox4.SelectedIndexChanged += new System.EventHandler( this.toolStripComboBox4_SelectedIndexChanged );
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "xml";
            this.saveFileDialog1.Filter = "XML files|*.xml";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "xml";
            this.openFileDialog1.Filter = "XML files|*.xml";
            // 
            // saveFileDialogImage
            // 
            this.saveFileDialogImage.DefaultExt = "jpg";
            this.saveFileDialogImage.Filter = "JPG files|*.jpg|PNG files|*.png|BMP files|*.bmp|GIF files|*.gif|TIFF files|*.tiff|All files|*.*";
            // 
            // MatrixMultiGridUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add( this.toolStripContainer1 );
            this.DoubleBuffered = true;
            this.Name = "MatrixMultiGridUI";
            this.Size = new System.Drawing.Size( 453, 356 );
            this.Load += new System.EventHandler( this.MatrixGridUI_Load );
            this.toolStripContainer1.ContentPanel.ResumeLayout( false );
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout( false );
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout( false );
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout( false );
            this.toolStrip1.PerformLayout();
            this.ResumeLayout( false );
        }

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomIn;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomOut;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox2;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox3;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox4;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.ToolStripButton buttonPrefs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButtonLegend;
        private MatrixGridLegend matrixGridLegend1;
        private MatrixMultiGrid matrixMultiGrid1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripButton toolStripButtonColorMap;
        private System.Windows.Forms.ToolStripButton toolStripButtonMap;
        private System.Windows.Forms.ToolStripDropDownButton toolStripFitDropDown;
        private System.Windows.Forms.ToolStripMenuItem autoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem widghtToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem heightToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private System.Windows.Forms.ToolStripButton toolStripSaveImage;
        private System.Windows.Forms.SaveFileDialog saveFileDialogImage;
    }
}
