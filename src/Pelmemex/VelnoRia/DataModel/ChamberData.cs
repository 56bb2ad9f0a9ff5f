/*
 * Describes one chip chamber by index, centre position and size, with several subclasses that add
 * no members and differ from the base only by runtime type. Clone copies the five integer fields
 * through MemberwiseClone, and ToString shows the index and centre.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;


using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia.DataModel
{
    public class ChamberData : ICloneable
    {
        int m_nChamberIndex = 0;
        int m_nCenterX = 0;
        int m_nCenterY = 0;
        int m_nWidth = 0;
        int m_nHeight = 0;

        public ChamberData()
        {
        }

        public int Index
        {
            get { return m_nChamberIndex; }
            set { m_nChamberIndex = value; }
        }


        public int CenterX
        {
            get { return m_nCenterX; }
            set { m_nCenterX = value; }
        }

        public int CenterY
        {
            get { return m_nCenterY; }
            set { m_nCenterY = value; }
        }

        public int Width
        {
            get { return m_nWidth; }
            set { m_nWidth = value; }
        }

        public int Height
        {
            get { return m_nHeight; }
            set { m_nHeight = value; }
        }

        public override string ToString()
        {
            // Width and height are left out; index 7 at (120,45) prints "Index: (7) Pos:
            // (120,45)".
            return "Index: ("+m_nChamberIndex+") Pos: ("+m_nCenterX+","+m_nCenterY+")";
        }

        public Object Clone()
        {
            // Every field is a value type, so the copy shares no state with the original.
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Each of these subclasses adds only an empty constructor, so they differ from ChamberData
    /// only by runtime type.
    /// </summary>
    public class CustomRXC_ChamberData : ChamberData
    {
        public CustomRXC_ChamberData()
        {
        }
    }


    public class Custom384HD_ChamberData : ChamberData
    {
        public Custom384HD_ChamberData()
        {
        }
    }

    public class Custom96_26_ChamberData : ChamberData
    {
        public Custom96_26_ChamberData()
        {
        }
    }

    public class Rev01_4_ChamberData : ChamberData
    {
        public Rev01_4_ChamberData()
        {
        }
    }

    public class CustomIFC_V1_ChamberData : ChamberData
    {
        public CustomIFC_V1_ChamberData()
        {
        }
    }



}
