namespace Pelmemex.VelnoRia.MatrixUI
{
    partial class MiniMapForm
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
            this.matrixGridMiniMap1 = new MatrixGridMiniMap();
            this.SuspendLayout();
            // 
            // matrixGridMiniMap1
            // 
            this.matrixGridMiniMap1.BackColor = System.Drawing.Color.Transparent;
            this.matrixGridMiniMap1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixGridMiniMap1.GridCtrl = null;
            this.matrixGridMiniMap1.Location = new System.Drawing.Point(0, 0);
            this.matrixGridMiniMap1.MiniMapSize = new System.Drawing.Size(200, 200);
            this.matrixGridMiniMap1.Name = "matrixGridMiniMap1";
            this.matrixGridMiniMap1.Size = new System.Drawing.Size(642, 430);
            this.matrixGridMiniMap1.TabIndex = 0;
            this.matrixGridMiniMap1.ViewRectangleColor = System.Drawing.Color.Blue;
            this.matrixGridMiniMap1.ViewRectangleTransparency = 64;
            // 
            // MiniMapForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(642, 430);
            this.Controls.Add(this.matrixGridMiniMap1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MiniMapForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Map";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MiniMapForm_FormClosed);
            this.SizeChanged += new System.EventHandler(this.MiniMapForm_SizeChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MiniMapForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private MatrixGridMiniMap matrixGridMiniMap1;
    }
}
