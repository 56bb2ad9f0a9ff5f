using System.Drawing;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// Finds the largest font size at which a text fits a box.
    /// </summary>
    public static class FontFitter
    {
        /// <summary>
        /// Tries sizes from maxSize down to minSize in half points. On success size holds the
        /// fitting size and true is returned; otherwise size is minSize and false is returned.
        /// Vertical text is measured with width and height swapped.
        /// </summary>
        public static bool FitFont(Graphics gc, string fontFace, SizeF box, string text, float maxSize, float minSize, ref float size, bool vertical)
        {
            for (float s = maxSize; s >= minSize; s -= 0.5f)
            {
                using (Font font = new Font(fontFace, s))
                {
                    SizeF measured = gc.MeasureString(text, font);
                    if (vertical)
                        measured = new SizeF(measured.Height, measured.Width);
                    if (measured.Width <= box.Width && measured.Height <= box.Height)
                    {
                        size = s;
                        return true;
                    }
                }
            }
            size = minSize;
            return false;
        }

        public static bool FitFont(Graphics gc, string fontFace, SizeF box, string text, float maxSize, float minSize, ref float size)
        {
            return FitFont(gc, fontFace, box, text, maxSize, minSize, ref size, false);
        }

        public static bool FitFont(Graphics gc, string fontFace, RectangleF box, string text, float maxSize, float minSize, ref float size, bool vertical)
        {
            return FitFont(gc, fontFace, box.Size, text, maxSize, minSize, ref size, vertical);
        }

        public static bool FitFont(Graphics gc, string fontFace, RectangleF box, string text, float maxSize, float minSize, ref float size)
        {
            return FitFont(gc, fontFace, box.Size, text, maxSize, minSize, ref size, false);
        }
    }
}
