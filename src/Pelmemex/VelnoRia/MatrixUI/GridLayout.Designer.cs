namespace Pelmemex.VelnoRia.MatrixUI
{
    partial class GridLayout
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
              
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelTitle = new System.Windows.Forms.Panel();
            this.matrixGrid1 = new MatrixGrid();
            this.matrixGridHeader3 = new MatrixGridHeader();
            this.matrixGridHeader2 = new MatrixGridHeader();
            this.matrixGridHeader1 = new MatrixGridHeader();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.matrixGrid1, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.matrixGridHeader3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.matrixGridHeader2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.matrixGridHeader1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelTitle, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(70, 90);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // panelTitle
            // 
            this.panelTitle.AutoSize = true;
            this.panelTitle.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelTitle.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.SetColumnSpan(this.panelTitle, 2);
            this.panelTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTitle.Location = new System.Drawing.Point(0, 0);
            this.panelTitle.Margin = new System.Windows.Forms.Padding(0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new System.Drawing.Size(70, 20);
            this.panelTitle.TabIndex = 1;
            this.panelTitle.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTitle_Paint);
            // 
            // matrixGrid1
            // 
            this.matrixGrid1.AutoScroll = true;
            this.matrixGrid1.AutoScrollMinSize = new System.Drawing.Size(33, 33);
            this.matrixGrid1.AutoSize = true;
            this.matrixGrid1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.matrixGrid1.BackColor = System.Drawing.SystemColors.Control;
            this.matrixGrid1.DrawSelection = true;
            this.matrixGrid1.GridCtrl = null;
            this.matrixGrid1.Location = new System.Drawing.Point(20, 40);
            this.matrixGrid1.Margin = new System.Windows.Forms.Padding(0);
            this.matrixGrid1.MinimumSize = new System.Drawing.Size(50, 50);
            this.matrixGrid1.Name = "matrixGrid1";
            this.matrixGrid1.Selectable = false;
            this.matrixGrid1.Selected = false;
            this.matrixGrid1.SelectedColor = System.Drawing.Color.LightGreen;
            this.matrixGrid1.Size = new System.Drawing.Size(50, 50);
            this.matrixGrid1.TabIndex = 0;
            this.matrixGrid1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.matrixGrid1_Scroll);
            this.matrixGrid1.CellClicked += new Pelmemex.VelnoRia.MatrixUI.MatrixGrid.CellClickedEventHandler(this.matrixGrid1_CellClicked);
            this.matrixGrid1.CellHotTracked += new Pelmemex.VelnoRia.MatrixUI.MatrixGrid.CellHotTrackedEventHandler(this.matrixGrid1_CellHotTracked);
            // 
            // matrixGridHeader3
            // 
            this.matrixGridHeader3.AutoFit = true;
            this.matrixGridHeader3.BackColor = System.Drawing.SystemColors.Control;
            this.matrixGridHeader3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixGridHeader3.FontFace = "Veranda";
            this.matrixGridHeader3.FontSize = 12F;
            this.matrixGridHeader3.FontText = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.matrixGridHeader3.GridCtrl = null;
            this.matrixGridHeader3.GridLayout = null;
            this.matrixGridHeader3.Location = new System.Drawing.Point(0, 20);
            this.matrixGridHeader3.Margin = new System.Windows.Forms.Padding(0);
            this.matrixGridHeader3.Name = "matrixGridHeader3";
            this.matrixGridHeader3.Orientation = MatrixGridHeader.OrientationEnum.Vert;
            this.matrixGridHeader3.Size = new System.Drawing.Size(20, 20);
            this.matrixGridHeader3.TabIndex = 0;
            this.matrixGridHeader3.VertText = false;
            // 
            // matrixGridHeader2
            // 
            this.matrixGridHeader2.AutoFit = true;
            this.matrixGridHeader2.AutoSize = true;
            this.matrixGridHeader2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.matrixGridHeader2.BackColor = System.Drawing.SystemColors.Control;
            this.matrixGridHeader2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixGridHeader2.FontFace = "Veranda";
            this.matrixGridHeader2.FontSize = 12F;
            this.matrixGridHeader2.FontText = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.matrixGridHeader2.GridCtrl = null;
            this.matrixGridHeader2.GridLayout = null;
            this.matrixGridHeader2.Location = new System.Drawing.Point(0, 40);
            this.matrixGridHeader2.Margin = new System.Windows.Forms.Padding(0);
            this.matrixGridHeader2.Name = "matrixGridHeader2";
            this.matrixGridHeader2.Orientation = MatrixGridHeader.OrientationEnum.Vert;
            this.matrixGridHeader2.Size = new System.Drawing.Size(20, 50);
            this.matrixGridHeader2.TabIndex = 0;
            this.matrixGridHeader2.VertText = false;
            // 
            // matrixGridHeader1
            // 
            this.matrixGridHeader1.AutoFit = true;
            this.matrixGridHeader1.AutoSize = true;
            this.matrixGridHeader1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.matrixGridHeader1.BackColor = System.Drawing.SystemColors.Control;
            this.matrixGridHeader1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixGridHeader1.FontFace = "Veranda";
            this.matrixGridHeader1.FontSize = 12F;
            this.matrixGridHeader1.FontText = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.matrixGridHeader1.GridCtrl = null;
            this.matrixGridHeader1.GridLayout = null;
            this.matrixGridHeader1.Location = new System.Drawing.Point(20, 20);
            this.matrixGridHeader1.Margin = new System.Windows.Forms.Padding(0);
            this.matrixGridHeader1.Name = "matrixGridHeader1";
            this.matrixGridHeader1.Orientation = MatrixGridHeader.OrientationEnum.Vert;
            this.matrixGridHeader1.Size = new System.Drawing.Size(50, 20);
            this.matrixGridHeader1.TabIndex = 0;
            this.matrixGridHeader1.VertText = false;
            // 
            // GridLayout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "GridLayout";
            this.Size = new System.Drawing.Size(70, 90);
            this.Load += new System.EventHandler(this.MatrixGridLayout_Load);
            this.TabIndexChanged += new System.EventHandler(this.MatrixGridLayout_TabIndexChanged);
            this.SizeChanged += new System.EventHandler(this.MatrixGridLayout_SizeChanged);
            this.ClientSizeChanged += new System.EventHandler(this.MatrixGridLayout_ClientSizeChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();


        }

        #endregion


        private MatrixGridHeader matrixGridHeader1;
        private MatrixGridHeader matrixGridHeader3;
        private MatrixGridHeader matrixGridHeader2;
        private MatrixGrid matrixGrid1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panelTitle;
    }
}
