namespace Pelmemex.VelnoRia.MatrixUI
{
	partial class MatrixGridLayout
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent ()
		{
			this.splitContainer1 = new System.Windows.Forms.SplitContainer ();
			this.splitContainer7 = new System.Windows.Forms.SplitContainer ();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer ();
			this.splitContainer3 = new System.Windows.Forms.SplitContainer ();
			this.matrixGridHeader3 = new MatrixGridHeader ();
			this.matrixGridHeader2 = new MatrixGridHeader ();
			this.matrixGridHeader1 = new MatrixGridHeader ();
			this.matrixGrid1 = new MatrixGrid ();
			this.splitContainer1.Panel1.SuspendLayout ();
			this.splitContainer1.Panel2.SuspendLayout ();
			this.splitContainer1.SuspendLayout ();
			this.splitContainer7.Panel1.SuspendLayout ();
			this.splitContainer7.Panel2.SuspendLayout ();
			this.splitContainer7.SuspendLayout ();
			this.splitContainer2.Panel1.SuspendLayout ();
			this.splitContainer2.Panel2.SuspendLayout ();
			this.splitContainer2.SuspendLayout ();
			this.splitContainer3.Panel2.SuspendLayout ();
			this.splitContainer3.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.Location = new System.Drawing.Point (0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add (this.splitContainer7);
			this.splitContainer1.Panel1MinSize = 16;
			this.splitContainer1.Panel2.Controls.Add (this.splitContainer2);
			this.splitContainer1.Panel2MinSize = 16;
			this.splitContainer1.Size = new System.Drawing.Size (441, 362);
			this.splitContainer1.SplitterDistance = 24;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 0;
			// 
			// splitContainer7
			// 
			this.splitContainer7.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitContainer7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer7.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer7.IsSplitterFixed = true;
			this.splitContainer7.Location = new System.Drawing.Point (0, 0);
			this.splitContainer7.Name = "splitContainer7";
			this.splitContainer7.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer7.Panel1.BackColor = System.Drawing.Color.Transparent;
			this.splitContainer7.Panel1.Controls.Add (this.matrixGridHeader3);
			this.splitContainer7.Panel1MinSize = 16;
			this.splitContainer7.Panel2.BackColor = System.Drawing.Color.Transparent;
			this.splitContainer7.Panel2.Controls.Add (this.matrixGridHeader2);
			this.splitContainer7.Panel2MinSize = 16;
			this.splitContainer7.Size = new System.Drawing.Size (24, 362);
			this.splitContainer7.SplitterDistance = 24;
			this.splitContainer7.SplitterWidth = 1;
			this.splitContainer7.TabIndex = 0;
			// 
			// splitContainer2
			// 
			this.splitContainer2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer2.ForeColor = System.Drawing.Color.Firebrick;
			this.splitContainer2.Location = new System.Drawing.Point (0, 0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer2.Panel1.BackColor = System.Drawing.Color.Transparent;
			this.splitContainer2.Panel1.Controls.Add (this.matrixGridHeader1);
			this.splitContainer2.Panel1MinSize = 16;
			this.splitContainer2.Panel2.BackColor = System.Drawing.Color.DarkGray;
			this.splitContainer2.Panel2.Controls.Add (this.matrixGrid1);
			this.splitContainer2.Panel2MinSize = 16;
			this.splitContainer2.Size = new System.Drawing.Size (416, 362);
			this.splitContainer2.SplitterDistance = 24;
			this.splitContainer2.SplitterWidth = 1;
			this.splitContainer2.TabIndex = 0;
			this.splitContainer2.SplitterMoved += new System.Windows.Forms.SplitterEventHandler (this.splitContainer2_SplitterMoved);
			// 
			// splitContainer3
			// 
			this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer3.IsSplitterFixed = true;
			this.splitContainer3.Location = new System.Drawing.Point (0, 0);
			this.splitContainer3.Margin = new System.Windows.Forms.Padding (0);
			this.splitContainer3.Name = "splitContainer3";
			this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer3.Panel1.Paint += new System.Windows.Forms.PaintEventHandler (this.splitContainer3_Panel1_Paint);
			this.splitContainer3.Panel1Collapsed = true;
			this.splitContainer3.Panel1MinSize = 16;
			this.splitContainer3.Panel2.Controls.Add (this.splitContainer1);
			this.splitContainer3.Size = new System.Drawing.Size (441, 362);
			this.splitContainer3.SplitterDistance = 16;
			this.splitContainer3.SplitterWidth = 1;
			this.splitContainer3.TabIndex = 1;
			// 
			// matrixGridHeader3
			// 
			this.matrixGridHeader3.BackColor = System.Drawing.Color.Transparent;
			this.matrixGridHeader3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.matrixGridHeader3.FontText = new System.Drawing.Font ("Microsoft Sans Serif", 8F);
			this.matrixGridHeader3.GridCtrl = null;
			this.matrixGridHeader3.Location = new System.Drawing.Point (0, 0);
			this.matrixGridHeader3.Name = "matrixGridHeader3";
			this.matrixGridHeader3.Orientation = MatrixGridHeader.OrientationEnum.Vert;
			this.matrixGridHeader3.Size = new System.Drawing.Size (22, 22);
			this.matrixGridHeader3.TabIndex = 0;
			this.matrixGridHeader3.VertText = false;
			// 
			// matrixGridHeader2
			// 
			this.matrixGridHeader2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.matrixGridHeader2.FontText = new System.Drawing.Font ("Microsoft Sans Serif", 8F);
			this.matrixGridHeader2.GridCtrl = null;
			this.matrixGridHeader2.Location = new System.Drawing.Point (0, 0);
			this.matrixGridHeader2.Name = "matrixGridHeader2";
			this.matrixGridHeader2.Orientation = MatrixGridHeader.OrientationEnum.Vert;
			this.matrixGridHeader2.Size = new System.Drawing.Size (22, 335);
			this.matrixGridHeader2.TabIndex = 0;
			this.matrixGridHeader2.VertText = false;
			// 
			// matrixGridHeader1
			// 
			this.matrixGridHeader1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.matrixGridHeader1.FontText = new System.Drawing.Font ("Microsoft Sans Serif", 8F);
			this.matrixGridHeader1.GridCtrl = null;
			this.matrixGridHeader1.Location = new System.Drawing.Point (0, 0);
			this.matrixGridHeader1.Name = "matrixGridHeader1";
			this.matrixGridHeader1.Orientation = MatrixGridHeader.OrientationEnum.Vert;
			this.matrixGridHeader1.Size = new System.Drawing.Size (414, 22);
			this.matrixGridHeader1.TabIndex = 0;
			this.matrixGridHeader1.VertText = false;
			// 
			// matrixGrid1
			// 
			this.matrixGrid1.AutoScroll = true;
			this.matrixGrid1.AutoScrollMinSize = new System.Drawing.Size (414, 335);
			this.matrixGrid1.BackColor = System.Drawing.Color.Transparent;
			this.matrixGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.matrixGrid1.GridCtrl = null;
			this.matrixGrid1.Location = new System.Drawing.Point (0, 0);
			this.matrixGrid1.Name = "matrixGrid1";
			this.matrixGrid1.Selectable = false;
			this.matrixGrid1.Selected = false;
			this.matrixGrid1.Size = new System.Drawing.Size (414, 335);
			this.matrixGrid1.TabIndex = 0;
			this.matrixGrid1.Scroll += new System.Windows.Forms.ScrollEventHandler (this.matrixGrid1_Scroll);
			this.matrixGrid1.CellClicked += new MatrixGrid.CellClickedEventHandler (this.matrixGrid1_CellClicked);
			this.matrixGrid1.CellHotTracked += new MatrixGrid.CellHotTrackedEventHandler (this.matrixGrid1_CellHotTracked);
			// 
			// MatrixGridLayout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add (this.splitContainer3);
			this.DoubleBuffered = true;
			this.Name = "MatrixGridLayout";
			this.Size = new System.Drawing.Size (441, 362);
			this.Load += new System.EventHandler (this.MatrixGridLayout_Load);
			this.TabIndexChanged += new System.EventHandler (this.MatrixGridLayout_TabIndexChanged);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler (this.MatrixGridLayout_KeyUp);
			this.SizeChanged += new System.EventHandler (this.MatrixGridLayout_SizeChanged);
			this.ClientSizeChanged += new System.EventHandler (this.MatrixGridLayout_ClientSizeChanged);
			this.splitContainer1.Panel1.ResumeLayout (false);
			this.splitContainer1.Panel2.ResumeLayout (false);
			this.splitContainer1.ResumeLayout (false);
			this.splitContainer7.Panel1.ResumeLayout (false);
			this.splitContainer7.Panel2.ResumeLayout (false);
			this.splitContainer7.ResumeLayout (false);
			this.splitContainer2.Panel1.ResumeLayout (false);
			this.splitContainer2.Panel2.ResumeLayout (false);
			this.splitContainer2.ResumeLayout (false);
			this.splitContainer3.Panel2.ResumeLayout (false);
			this.splitContainer3.ResumeLayout (false);
			this.ResumeLayout (false);
		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer7;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private MatrixGrid matrixGrid1;
		private MatrixGridHeader matrixGridHeader2;
		private MatrixGridHeader matrixGridHeader1;
		private MatrixGridHeader matrixGridHeader3;
		private System.Windows.Forms.SplitContainer splitContainer3;
	}
}
