/*
 * Paints a filled colour swatch, outlined in black, over the standard button face.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia
{
	/// <summary>
	/// A button that shows its SelectedColor as a swatch.
	/// </summary>
	public class ColorPickerButton : Button
	{
		private Color selectedColor = Color.Black;

		public Color SelectedColor
		{
			get { return selectedColor; }
			// Invalidate makes the new colour show on the next paint.
			set { selectedColor = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle rc = ClientRectangle;
			// Shrinks the rectangle by 5 pixels on every side; for example, a 75 by 23 button gets
			// a 65 by 13 swatch.
			rc.Inflate(-5, -5);
			using (Brush brush = new SolidBrush(selectedColor))
				e.Graphics.FillRectangle(brush, rc);
			e.Graphics.DrawRectangle(Pens.Black, rc);
		}
	}
}
