namespace Pelmemex.VelnoRia.MatrixUI {
    partial class MatrixCalibratorSelector {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MatrixCalibratorSelector));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.matrixGridLayout1 = new MatrixGridLayout();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonShowHistogram = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAdjustTable = new System.Windows.Forms.ToolStripButton();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox2 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.matrixGridLayout1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(541, 413);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(541, 438);
            this.toolStripContainer1.TabIndex = 0;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // matrixGridLayout1
            // 
            this.matrixGridLayout1.AutoSize = true;
            this.matrixGridLayout1.BackColor = System.Drawing.Color.Transparent;
            this.matrixGridLayout1.CaliSelector = null;
            this.matrixGridLayout1.ColumnHeader = "I'm the Column Header";
            this.matrixGridLayout1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixGridLayout1.GridTitle = "No Title";
            this.matrixGridLayout1.HeaderBackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.matrixGridLayout1.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.matrixGridLayout1.Location = new System.Drawing.Point(0, 0);
            this.matrixGridLayout1.Name = "matrixGridLayout1";
            this.matrixGridLayout1.RowHeader = "I'm the Row Header";
            this.matrixGridLayout1.ShowHeaderLabels = false;
            this.matrixGridLayout1.ShowTitle = false;
            this.matrixGridLayout1.Size = new System.Drawing.Size(541, 413);
            this.matrixGridLayout1.TabIndex = 2;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripButtonShowHistogram,
                this.toolStripButtonAdjustTable,
                this.toolStripComboBox1,
                this.toolStripComboBox2});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(272, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripButtonShowHistogram
            // 
            this.toolStripButtonShowHistogram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonShowHistogram.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonShowHistogram.Image")));
            this.toolStripButtonShowHistogram.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonShowHistogram.Name = "toolStripButtonShowHistogram";
            this.toolStripButtonShowHistogram.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonShowHistogram.Text = "Color Lookup Editor";
            this.toolStripButtonShowHistogram.Click += new System.EventHandler(this.toolStripButtonShowHistogram_Click);
            // 
            // toolStripButtonAdjustTable
            // 
            this.toolStripButtonAdjustTable.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAdjustTable.Image")));
            this.toolStripButtonAdjustTable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAdjustTable.Name = "toolStripButtonAdjustTable";
            this.toolStripButtonAdjustTable.Size = new System.Drawing.Size(87, 22);
            this.toolStripButtonAdjustTable.Text = "Adjust Table";
            this.toolStripButtonAdjustTable.Visible = false;
            this.toolStripButtonAdjustTable.Click += new System.EventHandler(this.toolStripButtonAdjustTable_Click);
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size(121, 25);
            this.toolStripComboBox1.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox1_SelectedIndexChanged);
            this.toolStripComboBox1.DropDown += new System.EventHandler(this.toolStripComboBox1_DropDown);
            // 
            // toolStripComboBox2
            // 
            this.toolStripComboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox2.Name = "toolStripComboBox2";
            this.toolStripComboBox2.Size = new System.Drawing.Size(121, 25);
            this.toolStripComboBox2.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox2_SelectedIndexChanged);
            this.toolStripComboBox2.DropDown += new System.EventHandler(this.toolStripComboBox2_DropDown);
            // 
            // MatrixCalibratorSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "MatrixCalibratorSelector";
            this.Size = new System.Drawing.Size(541, 438);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.PerformLayout();
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowHistogram;
        private System.Windows.Forms.ToolStripButton toolStripButtonAdjustTable;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox2;
        public MatrixGridLayout matrixGridLayout1;
    }
}
