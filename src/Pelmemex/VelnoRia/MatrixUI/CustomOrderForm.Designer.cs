namespace Pelmemex.VelnoRia.MatrixUI
{
	partial class CustomOrderForm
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listBoxHidden = new System.Windows.Forms.ListBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.listBoxVisible = new System.Windows.Forms.ListBox();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxToggleReplicate = new System.Windows.Forms.CheckBox();
			this.toolStripButtonAddRight = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAddAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonMoveLeft = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonMoveLeftAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSortAsc = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSortDesc = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonNumAsc = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonNumericDesc2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonMoveUp = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonMoveDown = new System.Windows.Forms.ToolStripButton();
			this.tableLayoutPanel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// listBoxHidden
			// 
			this.listBoxHidden.AllowDrop = true;
			this.listBoxHidden.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxHidden.FormattingEnabled = true;
			this.listBoxHidden.IntegralHeight = false;
			this.listBoxHidden.Items.AddRange(new object[] {
			"a",
			"b",
			"c",
			"d",
			"e",
			"f",
			"g",
			"h",
			"i",
			"j",
			"k",
			"l",
			"m",
			"n",
			"o",
			"p",
			"q",
			"r",
			"s",
			"t",
			"u",
			"v",
			"w",
			"x",
			"y",
			"z"});
			this.listBoxHidden.Location = new System.Drawing.Point(3, 16);
			this.listBoxHidden.Name = "listBoxHidden";
			this.listBoxHidden.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxHidden.Size = new System.Drawing.Size(176, 198);
			this.listBoxHidden.Sorted = true;
			this.listBoxHidden.TabIndex = 0;
			this.listBoxHidden.SelectedIndexChanged += new System.EventHandler(this.listBoxHidden_SelectedIndexChanged);
			this.listBoxHidden.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxHidden_KeyDown);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49.99999F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.00001F));
			this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.toolStrip2, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.groupBox2, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.checkBoxToggleReplicate, 2, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.ForeColor = System.Drawing.Color.DimGray;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(398, 279);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.listBoxVisible);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(3, 28);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(180, 217);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Visible";
			// 
			// listBoxVisible
			// 
			this.listBoxVisible.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxVisible.FormattingEnabled = true;
			this.listBoxVisible.IntegralHeight = false;
			this.listBoxVisible.Location = new System.Drawing.Point(3, 16);
			this.listBoxVisible.Name = "listBoxVisible";
			this.listBoxVisible.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxVisible.Size = new System.Drawing.Size(174, 198);
			this.listBoxVisible.TabIndex = 1;
			this.listBoxVisible.SelectedIndexChanged += new System.EventHandler(this.listBoxVisible_SelectedIndexChanged);
			this.listBoxVisible.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxVisible_KeyPress);
			this.listBoxVisible.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxVisible_KeyDown);
			// 
			// toolStrip2
			// 
			this.toolStrip2.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonAddRight,
			this.toolStripButtonAddAll,
			this.toolStripButtonMoveLeft,
			this.toolStripButtonMoveLeftAll});
			this.toolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.toolStrip2.Location = new System.Drawing.Point(186, 89);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip2.Size = new System.Drawing.Size(24, 94);
			this.toolStrip2.TabIndex = 5;
			this.toolStrip2.Text = "toolStrip2";
			// 
			// toolStrip1
			// 
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonSortAsc,
			this.toolStripButtonSortDesc,
			this.toolStripButtonNumAsc,
			this.toolStripButtonNumericDesc2,
			this.toolStripSeparator1,
			this.toolStripButtonMoveUp,
			this.toolStripButtonMoveDown});
			this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(186, 25);
			this.toolStrip1.TabIndex = 4;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
			this.label1.Location = new System.Drawing.Point(3, 248);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.label1.Size = new System.Drawing.Size(151, 19);
			this.label1.TabIndex = 9;
			this.label1.Text = "[Ctrl]+Up = Move Selection Up";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.listBoxHidden);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Location = new System.Drawing.Point(213, 28);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(182, 217);
			this.groupBox2.TabIndex = 8;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Hidden";
			// 
			// checkBoxToggleReplicate
			// 
			this.checkBoxToggleReplicate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBoxToggleReplicate.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBoxToggleReplicate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxToggleReplicate.Location = new System.Drawing.Point(213, 251);
			this.checkBoxToggleReplicate.Name = "checkBoxToggleReplicate";
			this.checkBoxToggleReplicate.Size = new System.Drawing.Size(182, 25);
			this.checkBoxToggleReplicate.TabIndex = 2;
			this.checkBoxToggleReplicate.Text = "Toggle Replicates";
			this.checkBoxToggleReplicate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBoxToggleReplicate.UseVisualStyleBackColor = true;
			// 
			// toolStripButtonAddRight
			// 
			this.toolStripButtonAddRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAddRight.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.navigate_right;
			this.toolStripButtonAddRight.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonAddRight.Name = "toolStripButtonAddRight";
			this.toolStripButtonAddRight.Size = new System.Drawing.Size(22, 20);
			this.toolStripButtonAddRight.Text = "Hide Selection ";
			this.toolStripButtonAddRight.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButtonAddAll
			// 
			this.toolStripButtonAddAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAddAll.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.navigate_right2;
			this.toolStripButtonAddAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonAddAll.Name = "toolStripButtonAddAll";
			this.toolStripButtonAddAll.Size = new System.Drawing.Size(22, 20);
			this.toolStripButtonAddAll.Text = "Hide All";
			this.toolStripButtonAddAll.Click += new System.EventHandler(this.toolStripButtonAddAll_Click);
			// 
			// toolStripButtonMoveLeft
			// 
			this.toolStripButtonMoveLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonMoveLeft.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.navigate_left;
			this.toolStripButtonMoveLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonMoveLeft.Name = "toolStripButtonMoveLeft";
			this.toolStripButtonMoveLeft.Size = new System.Drawing.Size(22, 20);
			this.toolStripButtonMoveLeft.Text = "Display Selection";
			this.toolStripButtonMoveLeft.Click += new System.EventHandler(this.toolStripButtonMoveLeft_Click);
			// 
			// toolStripButtonMoveLeftAll
			// 
			this.toolStripButtonMoveLeftAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonMoveLeftAll.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.navigate_left2;
			this.toolStripButtonMoveLeftAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonMoveLeftAll.Name = "toolStripButtonMoveLeftAll";
			this.toolStripButtonMoveLeftAll.Size = new System.Drawing.Size(22, 20);
			this.toolStripButtonMoveLeftAll.Text = "Display All";
			this.toolStripButtonMoveLeftAll.Click += new System.EventHandler(this.toolStripButtonMoveLeftAll_Click);
			// 
			// toolStripButtonSortAsc
			// 
			this.toolStripButtonSortAsc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSortAsc.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.sort_az_descending;
			this.toolStripButtonSortAsc.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonSortAsc.Name = "toolStripButtonSortAsc";
			this.toolStripButtonSortAsc.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSortAsc.Text = "Sort Name Ascending";
			this.toolStripButtonSortAsc.Click += new System.EventHandler(this.toolStripButtonSortAsc_Click);
			// 
			// toolStripButtonSortDesc
			// 
			this.toolStripButtonSortDesc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSortDesc.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.sort_az_ascending;
			this.toolStripButtonSortDesc.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonSortDesc.Name = "toolStripButtonSortDesc";
			this.toolStripButtonSortDesc.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSortDesc.Text = "Sort Name Descending";
			this.toolStripButtonSortDesc.Click += new System.EventHandler(this.toolStripButtonSortDesc_Click);
			// 
			// toolStripButtonNumAsc
			// 
			this.toolStripButtonNumAsc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonNumAsc.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.sort_ascending;
			this.toolStripButtonNumAsc.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonNumAsc.Name = "toolStripButtonNumAsc";
			this.toolStripButtonNumAsc.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonNumAsc.Text = "Sort Numeric Ascending";
			this.toolStripButtonNumAsc.Click += new System.EventHandler(this.toolStripButtonNumAsc_Click);
			// 
			// toolStripButtonNumericDesc2
			// 
			this.toolStripButtonNumericDesc2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonNumericDesc2.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.sort_descending;
			this.toolStripButtonNumericDesc2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonNumericDesc2.Name = "toolStripButtonNumericDesc2";
			this.toolStripButtonNumericDesc2.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonNumericDesc2.Text = "Sort Numeric Descending";
			this.toolStripButtonNumericDesc2.Click += new System.EventHandler(this.toolStripButtonNumericDesc2_Click);
			// 
			// toolStripButtonMoveUp
			// 
			this.toolStripButtonMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonMoveUp.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.sort_up;
			this.toolStripButtonMoveUp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonMoveUp.Name = "toolStripButtonMoveUp";
			this.toolStripButtonMoveUp.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonMoveUp.Text = "Move Up";
			this.toolStripButtonMoveUp.Click += new System.EventHandler(this.toolStripButtonMoveUp_Click_1);
			// 
			// toolStripButtonMoveDown
			// 
			this.toolStripButtonMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonMoveDown.Image = global::Pelmemex.VelnoRia.MatrixUI.Properties.Resources.sort_down;
			this.toolStripButtonMoveDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonMoveDown.Name = "toolStripButtonMoveDown";
			this.toolStripButtonMoveDown.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonMoveDown.Text = "Move Down";
			this.toolStripButtonMoveDown.Click += new System.EventHandler(this.toolStripButtonMoveDown_Click);
			// 
			// CustomOrderForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(398, 279);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "CustomOrderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Order";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.CustomOrderForm_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.ListBox listBoxHidden;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ListBox listBoxVisible;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButtonSortAsc;
		private System.Windows.Forms.ToolStripButton toolStripButtonSortDesc;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripButton toolStripButtonAddRight;
		private System.Windows.Forms.ToolStripButton toolStripButtonAddAll;
		private System.Windows.Forms.ToolStripButton toolStripButtonNumAsc;
		private System.Windows.Forms.ToolStripButton toolStripButtonNumericDesc2;
		private System.Windows.Forms.ToolStripButton toolStripButtonMoveLeft;
		private System.Windows.Forms.ToolStripButton toolStripButtonMoveLeftAll;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ToolStripButton toolStripButtonMoveUp;
		private System.Windows.Forms.ToolStripButton toolStripButtonMoveDown;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxToggleReplicate;
	}
}
