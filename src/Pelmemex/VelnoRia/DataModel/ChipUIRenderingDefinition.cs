/*
 * Describes how a chip is drawn: a list of sample and reagent wells with row, column and label
 * fields, a list of shapes that may reference another shape as anchor, and SaveToFile, which
 * writes the whole definition as XML.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;


namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ChipUIRenderingDefinitionWell
    {
        [Serializable]
        public enum WellType { Sample, Reagent };

        public WellType type;

        public string sbsRowIndex;
        public int sbsColIndex;
        public string sbsLabel;
        public int index;
        /// <summary>
        /// The initializer runs under XmlSerializer, but formatter-based deserialization skips it,
        /// so a stream lacking this optional field yields false.
        /// </summary>
        [OptionalField]
        public bool bIsAvailableForUse = true;

        public ChipUIRenderingDefinitionWell()
        {
            sbsRowIndex = "A";
            sbsColIndex = 1;
            sbsLabel = "A1";
            index = 1;
        }
    }

    //---------------------------------------------------------------------------------------

    [Serializable]
    public class ChipUIRenderingDefinitionGraphic
    {
        [Serializable]
        public enum Anchor
        {
            Center, Left, Top, Bottom, Right,
            TopLeft, TopRight, BottomLeft, BottomRight
        }

        [Serializable]
        public enum GraphicType { Ellipse, Rectangle, RoundedRectangle, FilledRectangle }

        public ChipUIRenderingDefinitionGraphic anchor = null;
        public Anchor anchorPoint;
        public Anchor anchorTo;

        public GraphicType type = GraphicType.Rectangle;

        public RectangleF rect = new RectangleF();

        public string label = "";
    }

    //---------------------------------------------------------------------------------------

    [Serializable]
    public class ChipUIRenderingDefinition
    {
        private ArrayList wells = new ArrayList();

        public eContainerFormat format;
        [XmlArrayItem(typeof(ChipUIRenderingDefinitionWell))]
        public ArrayList Wells { get { return wells; } }

        public string	SampleReagentWellLayoutID = "";
        public string Name = "";
        public string ChipDefGUID = "";

        [OptionalField]
        [XmlArrayItem(typeof(ChipUIRenderingDefinitionGraphic))]
        public ArrayList Graphics = new ArrayList();

        /// <summary>
        /// Writes this object as XML to the given path, replacing its content. Exceptions are shown
        /// in an error message box instead of being thrown, and the method returns true in both
        /// cases.
        /// </summary>
        public bool SaveToFile(string strXMLFile)
        {
            try
            {
                System.IO.TextWriter tw = new StreamWriter(strXMLFile);
                XmlSerializer x = new XmlSerializer(typeof(ChipUIRenderingDefinition));
                x.Serialize(tw, this);
                tw.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "File Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return true;
        }
    }
}
