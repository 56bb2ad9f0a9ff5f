/*
 * A small panel that shows an image at a tenth of its size inside one docked ImageWidget, with
 * dragging and an overlay turned on. SetImage resizes the panel and passes the image to the
 * widget. NavigationItemChangedEventArgs carries a text, an object and an index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Text starts as an empty string, while Object starts as null and Index as zero.
    /// </summary>
    public class NavigationItemChangedEventArgs : EventArgs
    {
        public string Text = "";
        public object Object;
        public int Index;
    }

    /// <summary>
    /// The viewer is docked to fill, so the size SetImage sets is also the viewer's size.
    /// </summary>
    public class MiniMap : UserControl
    {
        private System.ComponentModel.IContainer components;
        private ImageWidget imageWidget1;
        public MiniMap()
        {
            InitializeComponent();
        }

        public void SetImage(Image img)
        {

            // Integer division truncates, so a 1280x960 image gives a 128x96 panel, and a side
            // under 10 pixels gives zero. img must not be null.
            this.Size = new Size(img.Width / 10, img.Height / 10);
            // The inner widget draws the image. The panel itself keeps no field for it.
            imageWidget1.DrawImage = img;
        }
        protected override void Dispose(bool disposing)
        {
            // The base call disposes child controls such as imageWidget1 through Controls.
            // components holds only non-control parts.
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Component Designer generated code


        /// <summary>
        /// Layout is suspended while the properties are set, so they lead to a single layout pass
        /// at ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.imageWidget1 = new ImageWidget();
            this.SuspendLayout();
            // 
            // imageWidget1
            // 
            this.imageWidget1.AutoScroll = true;
            this.imageWidget1.BackColor = System.Drawing.Color.Transparent;
            this.imageWidget1.DrawImage = null;
            this.imageWidget1.EnableDragging = true;
            this.imageWidget1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageWidget1.Location = new System.Drawing.Point(0, 0);
            this.imageWidget1.Name = "imageWidget1";
            this.imageWidget1.ShowOverlay = true;
            this.imageWidget1.Size = new System.Drawing.Size(150, 150);
            this.imageWidget1.TabIndex = 0;
            this.imageWidget1.Zoom = 0F;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.imageWidget1);
            this.DoubleBuffered = true;
            this.Name = "MiniMap";
            this.ResumeLayout(false);

        }
        #endregion


    }


}
