namespace Pelmemex.VelnoRia
{
    partial class StressTestForm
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
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.buttonGo = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.numIter = new System.Windows.Forms.NumericUpDown();
            this.buttonStop = new System.Windows.Forms.Button();
            this.listBoxMem1 = new System.Windows.Forms.ListBox();
            this.listBoxMem2 = new System.Windows.Forms.ListBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.numIter)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            // 
            // buttonGo
            // 
            this.buttonGo.Location = new System.Drawing.Point(247, 3);
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.Size = new System.Drawing.Size(75, 23);
            this.buttonGo.TabIndex = 0;
            this.buttonGo.Text = "Start";
            this.buttonGo.UseVisualStyleBackColor = true;
            this.buttonGo.Click += new System.EventHandler(this.button1_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(3, 32);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(238, 23);
            this.progressBar1.TabIndex = 1;
            // 
            // numIter
            // 
            this.numIter.Location = new System.Drawing.Point(3, 3);
            this.numIter.Maximum = new decimal(new int[] {
            2500,
            0,
            0,
            0});
            this.numIter.Name = "numIter";
            this.numIter.Size = new System.Drawing.Size(120, 20);
            this.numIter.TabIndex = 2;
            // 
            // buttonStop
            // 
            this.buttonStop.Location = new System.Drawing.Point(247, 32);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(75, 23);
            this.buttonStop.TabIndex = 3;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // listBoxMem1
            // 
            this.listBoxMem1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxMem1.FormattingEnabled = true;
            this.listBoxMem1.IntegralHeight = false;
            this.listBoxMem1.Location = new System.Drawing.Point(3, 61);
            this.listBoxMem1.Name = "listBoxMem1";
            this.listBoxMem1.Size = new System.Drawing.Size(238, 174);
            this.listBoxMem1.TabIndex = 4;
            // 
            // listBoxMem2
            // 
            this.listBoxMem2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxMem2.FormattingEnabled = true;
            this.listBoxMem2.IntegralHeight = false;
            this.listBoxMem2.Location = new System.Drawing.Point(247, 61);
            this.listBoxMem2.Name = "listBoxMem2";
            this.listBoxMem2.Size = new System.Drawing.Size(238, 174);
            this.listBoxMem2.TabIndex = 4;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.numIter, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonStop, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.listBoxMem2, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.progressBar1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonGo, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.listBoxMem1, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(488, 238);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // StressTestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 238);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "StressTestForm";
            this.Text = "StressTestForm";
            this.Load += new System.EventHandler(this.StressTestForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numIter)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Button buttonGo;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.NumericUpDown numIter;
        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.ListBox listBoxMem1;
        private System.Windows.Forms.ListBox listBoxMem2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
