/*
 * Draws a dashed dark outline around the control on the designer surface.
 */
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace Pelmemex.VelnoRia.PanelBox
{
    public class PanelBoxDesigner : System.Windows.Forms.Design.ControlDesigner
    {
        PanelBox panelBox;
        Pen borderPen = new Pen(Color.FromKnownColor(KnownColor.ControlDarkDark));

        public PanelBoxDesigner()
        {
            // Set once; the same pen serves every adornment paint.
            borderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
        }

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            // Throws InvalidCastException if attached to a control that is not a PanelBox.
            this.panelBox = (PanelBox)this.Control;
        }

        protected override void OnPaintAdornments(PaintEventArgs paintEvent)
        {
            base.OnPaintAdornments(paintEvent);
            // DrawRectangle covers width+1 pixels, so a 100-wide box gets an outline spanning x 0
            // to 98.
            paintEvent.Graphics.DrawRectangle(borderPen, 0, 0, this.panelBox.Width - 2, this.panelBox.Height - 2);
        }
    }
}
