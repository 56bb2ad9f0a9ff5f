namespace Pelmemex.VelnoRia.MatrixUI {
    partial class MatrixGridHeader {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (disposing && (tooltip != null)) {
                tooltip.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // MatrixGridHeader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "MatrixGridHeader";
            this.Size = new System.Drawing.Size(123, 25);
            this.MouseLeave += new System.EventHandler(this.MatrixGridHeader_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MatrixGridHeader_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MatrixGridHeader_MouseMove);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MatrixGridHeader_KeyUp);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MatrixGridHeader_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MatrixGridHeader_MouseDown);
            this.MouseHover += new System.EventHandler(this.MatrixGridHeader_MouseHover);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MatrixGridHeader_MouseUp);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
