/*
 * Wraps a Color so XML serialization can store it as one text element. The Color field is ignored,
 * and XmlColor converts it to and from a colon-separated string on each write and read.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    // this class is used to serialize the Color class to xml
    [Serializable]
    public class SerializableColor
    {
        public enum ColorFormat
        {
            NamedColor = 0,
            ARGBColor
        }
        [XmlIgnore]
        public Color color = Color.Black;
        public SerializableColor(Color clr)
        {
            color = clr;
        }

        public SerializableColor()
        {

        }

        public string SerializeColor(Color color)
        {
            if (color.IsNamedColor)
            {
                // Named colors keep their name, e.g. "NamedColor:Red"; all others are stored as
                // alpha and RGB bytes, e.g. "ARGBColor:255:10:20:30".
                return string.Format("{0}:{1}", ColorFormat.NamedColor, color.Name);
            }
            else
            {
                return string.Format("{0}:{1}:{2}:{3}:{4}", ColorFormat.ARGBColor, color.A, color.R, color.G, color.B);
            }
        }

        public Color DeserializeColor(string color)
        {
            string[] cvt = color.Split(':');

            // The first part is parsed without regard to case. A numeric first part outside the
            // enum, such as "7", reaches default and yields Color.Empty. Too few parts or non-byte
            // numbers throw.
            ColorFormat format = (ColorFormat)Enum.Parse(typeof(ColorFormat), cvt[0], true);
            switch (format)
            {
                case ColorFormat.NamedColor: // for NamedColor only has two terms
                    return Color.FromName(cvt[1]);
                case ColorFormat.ARGBColor: // for ARGBColor only has 5 terms
                    byte a = byte.Parse(cvt[1]);
                    byte r = byte.Parse(cvt[2]);
                    byte g = byte.Parse(cvt[3]);
                    byte b = byte.Parse(cvt[4]);
                    return Color.FromArgb(a, r, g, b);
                default:
                    return Color.Empty;
            }     
        }


		[XmlElement("Color")]
		public string XmlColor
		{
			get
			{
				return SerializeColor(color);
			}
			set
			{
				color = DeserializeColor(value);
			}
		}

    }
}
