namespace Pelmemex.VelnoRia.Common
{
    partial class ProgressForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.progressBarLoop1 = new System.Windows.Forms.ProgressBar();
            this.labelLoopText1 = new System.Windows.Forms.Label();
            this.progressBarLoop2 = new System.Windows.Forms.ProgressBar();
            this.labelLoopText2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelLoopTime1 = new System.Windows.Forms.Label();
            this.labelLoopTime2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.progressBarLoop3 = new System.Windows.Forms.ProgressBar();
            this.labelLoopText3 = new System.Windows.Forms.Label();
            this.labelLoopTime3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBarLoop1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.progressBarLoop1, 2);
            this.progressBarLoop1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBarLoop1.Location = new System.Drawing.Point(3, 19);
            this.progressBarLoop1.Name = "progressBarLoop1";
            this.progressBarLoop1.Size = new System.Drawing.Size(388, 19);
            this.progressBarLoop1.TabIndex = 0;
            // 
            // labelLoopText1
            // 
            this.labelLoopText1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelLoopText1.AutoSize = true;
            this.labelLoopText1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoopText1.ForeColor = System.Drawing.Color.Black;
            this.labelLoopText1.Location = new System.Drawing.Point(3, 1);
            this.labelLoopText1.Name = "labelLoopText1";
            this.labelLoopText1.Size = new System.Drawing.Size(33, 13);
            this.labelLoopText1.TabIndex = 1;
            this.labelLoopText1.Text = "Text";
            // 
            // progressBarLoop2
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.progressBarLoop2, 2);
            this.progressBarLoop2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBarLoop2.Location = new System.Drawing.Point(3, 19);
            this.progressBarLoop2.Name = "progressBarLoop2";
            this.progressBarLoop2.Size = new System.Drawing.Size(388, 19);
            this.progressBarLoop2.TabIndex = 2;
            // 
            // labelLoopText2
            // 
            this.labelLoopText2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelLoopText2.AutoSize = true;
            this.labelLoopText2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoopText2.ForeColor = System.Drawing.Color.Black;
            this.labelLoopText2.Location = new System.Drawing.Point(3, 1);
            this.labelLoopText2.Name = "labelLoopText2";
            this.labelLoopText2.Size = new System.Drawing.Size(33, 13);
            this.labelLoopText2.TabIndex = 1;
            this.labelLoopText2.Text = "Text";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.labelLoopText1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelLoopTime1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.progressBarLoop1, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(394, 41);
            this.tableLayoutPanel1.TabIndex = 3;
            this.tableLayoutPanel1.Visible = false;
            // 
            // labelLoopTime1
            // 
            this.labelLoopTime1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelLoopTime1.AutoSize = true;
            this.labelLoopTime1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoopTime1.ForeColor = System.Drawing.Color.DimGray;
            this.labelLoopTime1.Location = new System.Drawing.Point(391, 1);
            this.labelLoopTime1.Name = "labelLoopTime1";
            this.labelLoopTime1.Size = new System.Drawing.Size(0, 13);
            this.labelLoopTime1.TabIndex = 1;
            // 
            // labelLoopTime2
            // 
            this.labelLoopTime2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelLoopTime2.AutoSize = true;
            this.labelLoopTime2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoopTime2.ForeColor = System.Drawing.Color.DimGray;
            this.labelLoopTime2.Location = new System.Drawing.Point(391, 1);
            this.labelLoopTime2.Name = "labelLoopTime2";
            this.labelLoopTime2.Size = new System.Drawing.Size(0, 13);
            this.labelLoopTime2.TabIndex = 1;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.labelLoopText2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelLoopTime2, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.progressBarLoop2, 0, 1);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 50);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(394, 41);
            this.tableLayoutPanel2.TabIndex = 4;
            this.tableLayoutPanel2.Visible = false;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.progressBarLoop3, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.labelLoopText3, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.labelLoopTime3, 1, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 97);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(394, 41);
            this.tableLayoutPanel3.TabIndex = 5;
            this.tableLayoutPanel3.Visible = false;
            // 
            // progressBarLoop3
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.progressBarLoop3, 2);
            this.progressBarLoop3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBarLoop3.Location = new System.Drawing.Point(3, 19);
            this.progressBarLoop3.Name = "progressBarLoop3";
            this.progressBarLoop3.Size = new System.Drawing.Size(388, 19);
            this.progressBarLoop3.TabIndex = 2;
            // 
            // labelLoopText3
            // 
            this.labelLoopText3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelLoopText3.AutoSize = true;
            this.labelLoopText3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoopText3.ForeColor = System.Drawing.Color.Black;
            this.labelLoopText3.Location = new System.Drawing.Point(3, 1);
            this.labelLoopText3.Name = "labelLoopText3";
            this.labelLoopText3.Size = new System.Drawing.Size(33, 13);
            this.labelLoopText3.TabIndex = 1;
            this.labelLoopText3.Text = "Text";
            // 
            // labelLoopTime3
            // 
            this.labelLoopTime3.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelLoopTime3.AutoSize = true;
            this.labelLoopTime3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoopTime3.ForeColor = System.Drawing.Color.DimGray;
            this.labelLoopTime3.Location = new System.Drawing.Point(391, 1);
            this.labelLoopTime3.Name = "labelLoopTime3";
            this.labelLoopTime3.Size = new System.Drawing.Size(0, 13);
            this.labelLoopTime3.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.tableLayoutPanel4);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(405, 146);
            this.panel1.TabIndex = 7;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.AutoSize = true;
            this.tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel4.ColumnCount = 1;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 400F));
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 3;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.Size = new System.Drawing.Size(400, 141);
            this.tableLayoutPanel4.TabIndex = 6;
            // 
            // timer1
            // 
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Magenta;
            this.ClientSize = new System.Drawing.Size(481, 210);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProgressForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ProgressForm";
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBarLoop1;
        private System.Windows.Forms.Label labelLoopText1;
        private System.Windows.Forms.ProgressBar progressBarLoop2;
        private System.Windows.Forms.Label labelLoopText2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelLoopTime1;
        private System.Windows.Forms.Label labelLoopTime2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label labelLoopText3;
        private System.Windows.Forms.ProgressBar progressBarLoop3;
        private System.Windows.Forms.Label labelLoopTime3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
    }
}
