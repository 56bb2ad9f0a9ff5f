using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    partial class MiniMapDlg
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
            this.imageWidget1 = new Pelmemex.VelnoRia.UIControls.ImageWidget();
            this.SuspendLayout();
            // 
            // imageWidget1
            // 
            this.imageWidget1.AutoScroll = true;
            this.imageWidget1.BackColor = System.Drawing.Color.Transparent;
            this.imageWidget1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageWidget1.DrawImage = null;
            this.imageWidget1.EnableDragging = true;
            this.imageWidget1.EnableZooming = false;
            this.imageWidget1.Fit = Pelmemex.VelnoRia.UIControls.ImageWidget.FitType.eBest;
            this.imageWidget1.HideSelectionOnBitmap = true;
            this.imageWidget1.Location = new System.Drawing.Point(0, 0);
            this.imageWidget1.Name = "imageWidget1";
            this.imageWidget1.ShowOverlay = true;
            this.imageWidget1.Size = new System.Drawing.Size(143, 80);
            this.imageWidget1.TabIndex = 0;
            this.imageWidget1.ToolTipDelayMS = 1000;
            this.imageWidget1.ToolTipOffset = new System.Drawing.Point(50, 50);
            this.imageWidget1.Zoom = 1F;
            this.imageWidget1.OverlayMoved += new Pelmemex.VelnoRia.UIControls.ImageWidget.OverlayMovedEventHandler(this.imageWidget1_OverlayMoved);
            // 
            // MiniMapDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(143, 80);
            this.Controls.Add(this.imageWidget1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MiniMapDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Map";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MiniMapDlg_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MiniMapDlg_FormClosing);
            this.Load += new System.EventHandler(this.MiniMapDlg_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private ImageWidget imageWidget1;
    }
}
