/*
 * Draws the data model's small status and marker icons with GDI+ at run time. Every property calls
 * Shape or Mark, so each read paints a new 16x16 bitmap and hands it to the caller, who owns it;
 * nothing is cached. Mark first paints a filled circle through Shape, then writes a white bold
 * letter centred on it.
 */
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// The data model's icons (16x16), drawn at run time: coloured circles and squares, and
    /// lettered marks for the status icons.
    /// </summary>
    internal static class Resource1
    {
        private static Bitmap Shape(bool circle, Color color)
        {
            // The bitmap is returned to the caller, so only the Graphics and the Brush are
            // disposed here.
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush brush = new SolidBrush(color))
            {
                // Clearing to transparent leaves the 2-pixel border around the 12x12 shape
                // see-through.
                g.Clear(Color.Transparent);
                if (circle)
                    g.FillEllipse(brush, 2, 2, 12, 12);
                else
                    g.FillRectangle(brush, 2, 2, 12, 12);
            }
            return bmp;
        }

        private static Bitmap Mark(Color color, string letter)
        {
            // The circle is drawn first so that the letter lands on top of it.
            Bitmap bmp = Shape(true, color);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Bold))
            {
                StringFormat format = new StringFormat();
                // Centring both ways within the full 16x16 rectangle places the letter at 8,8,
                // which is also the centre of the circle drawn at 2,2 with size 12.
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(letter, font, Brushes.White, new RectangleF(0, 0, 16, 16), format);
            }
            return bmp;
        }

        /// <summary>
        /// A transparent fill over a cleared bitmap leaves every pixel transparent, giving an empty
        /// icon of the usual size.
        /// </summary>
        internal static Bitmap Blank_16x16 { get { return Shape(false, Color.Transparent); } }
        internal static Bitmap Circle_Blue_16x16 { get { return Shape(true, Color.Blue); } }
        internal static Bitmap Circle_Green_16x16 { get { return Shape(true, Color.Green); } }
        internal static Bitmap Circle_Grey_16x16 { get { return Shape(true, Color.Gray); } }
        internal static Bitmap Circle_Orange_16x16 { get { return Shape(true, Color.Orange); } }
        internal static Bitmap Circle_Purple_16x16 { get { return Shape(true, Color.Purple); } }
        /// <summary>
        /// The yellow icons are painted in Gold, both here and in Square_Yellow_16x16.
        /// </summary>
        internal static Bitmap Circle_Yellow_16x16 { get { return Shape(true, Color.Gold); } }
        internal static Bitmap Square_Blue_16x16 { get { return Shape(false, Color.Blue); } }
        internal static Bitmap Square_Green_16x16 { get { return Shape(false, Color.Green); } }
        internal static Bitmap Square_Grey_16x16 { get { return Shape(false, Color.Gray); } }
        internal static Bitmap Square_Yellow_16x16 { get { return Shape(false, Color.Gold); } }
        /// <summary>
        /// The marks differ only in circle colour and letter. pawn_delete and forbidden both show X
        /// and differ only in their red shade. The three pawn_glass_white icons share one colour
        /// and differ by letter.
        /// </summary>
        internal static Bitmap Pass { get { return Mark(Color.Green, "P"); } }
        internal static Bitmap Fail { get { return Mark(Color.Red, "F"); } }
        internal static Bitmap Target_Hit2 { get { return Mark(Color.DarkGreen, "+"); } }
        internal static Bitmap Target_NoHit { get { return Mark(Color.DimGray, "-"); } }
        internal static Bitmap cluster1 { get { return Mark(Color.SteelBlue, "C"); } }
        internal static Bitmap database4 { get { return Mark(Color.SlateGray, "D"); } }
        internal static Bitmap forbidden { get { return Mark(Color.Firebrick, "X"); } }
        internal static Bitmap pawn_check { get { return Mark(Color.SeaGreen, "V"); } }
        internal static Bitmap pawn_delete { get { return Mark(Color.IndianRed, "X"); } }
        internal static Bitmap pawn_glass_white { get { return Mark(Color.LightSlateGray, "S"); } }
        internal static Bitmap pawn_glass_white_all { get { return Mark(Color.LightSlateGray, "A"); } }
        internal static Bitmap pawn_glass_white_forbidden { get { return Mark(Color.LightSlateGray, "-"); } }
    }
}
