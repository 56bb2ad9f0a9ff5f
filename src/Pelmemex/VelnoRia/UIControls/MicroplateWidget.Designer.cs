namespace Pelmemex.VelnoRia.UIControls
{
    partial class MicroplateWidget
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.messageTimer = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.Transparent;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 382);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(520, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            this.statusStrip1.Visible = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BackColor = System.Drawing.Color.Transparent;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(89, 17);
            this.toolStripStatusLabel1.Text = "labelHitContainer";
            // 
            // messageTimer
            // 
            this.messageTimer.Tick += new System.EventHandler(this.messageTimer_Tick);
            // 
            // MicroplateWidget
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.statusStrip1);
            this.DoubleBuffered = true;
            this.Name = "MicroplateWidget";
            this.Size = new System.Drawing.Size(520, 404);
            this.Load += new System.EventHandler(this.MicroplateWidget_Load);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MicroplateWidget_MouseMove);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MicroplateWidget_MouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.MicroplateWidget_MouseDoubleClick);
            this.Resize += new System.EventHandler(this.MicroplateWidget_Resize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MicroplateWidget_Paint);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Timer messageTimer;
    }
}
