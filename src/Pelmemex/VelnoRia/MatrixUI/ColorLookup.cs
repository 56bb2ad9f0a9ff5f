using System.Drawing;

namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// One entry of a grid's colour table: a value range (or a discrete value) with its colour,
    /// legend label and legend shape.
    /// </summary>
    public class ColorLookup
    {
        public enum Comparator
        {
            GreaterEqual,
            Greater,
            Less,
            LesserEqual
        }

        public float minimum;
        public float maximum;
        public Comparator minCompare = Comparator.GreaterEqual;
        public Comparator maxCompare = Comparator.Less;
        public string label = "";
        public Color color = Color.White;
        public bool discrete;
        public int discreteValue;
        public CellShape shape = CellShape.Rect;
    }
}
