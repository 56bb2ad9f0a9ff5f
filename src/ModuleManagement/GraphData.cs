/*
 * Holds data for drawing charts. GraphBannerData stores banner values and also appends most of
 * them to an internal list as they are set. Its integer indexer reads that list back by position,
 * so the order of assignments fixes each value's index. GraphData is a property bag for one curve:
 * primary and secondary data arrays, axis labels, Y ranges, threshold and Tm values, a target hit
 * range and the colours used to draw them. Several of its colours start with non-default values.
 * GridDataItem is a field-only record of a grid position, a key and colours.
 */
using System;
using System.Drawing;
using Pelmemex.VelnoRia.Common;

namespace ModuleManagement
{
    /// <summary>
    /// Banner values for one graph. Each setter of a shown value adds a new entry to
    /// objectArrayList instead of replacing an old one, so assigning the same property twice leaves
    /// two entries. Entries are numbered in assignment order.
    /// </summary>
    public class GraphBannerData
    {
        private string chamberID = String.Empty;
        private string sampleName = String.Empty;
        private string assayName = String.Empty;
        private string detectorName = String.Empty;
        private bool ctValuesValid = true;
        private double ctValues;
        private bool ctQualityManualValid = true;
        private bool ctQualityManual;
        private bool ctTargetHit;
        private bool ctTargetHitValid;
        private string callSymbol;
        /// <summary>
        /// Positional store read by the indexer; no member removes entries, so it only grows.
        /// </summary>
        private System.Collections.ArrayList objectArrayList =
            new System.Collections.ArrayList();

        /// <summary>
        /// Returns the entry at index, or null when index is negative or not below the entry count.
        /// Example: set ChamberID, then SampleName, then CtValues while CtValuesValid is false,
        /// giving entries [chamber, sample, null]. Both this[2] and this[3] return null, one from
        /// the stored null and one from the range check.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (index >= 0 && index < objectArrayList.Count)
                {
                    return objectArrayList[index];
                }
                else
                {
                    return null;
                }
            }
        }

        public string ChamberID
        {
            get { return chamberID; }
            // Appends the new value even when a ChamberID entry is already in the list.
            set
            {
                chamberID = value;
                objectArrayList.Add(chamberID);
            }
        }

        public string SampleName
        {
            get { return sampleName; }
            set
            {
                sampleName = value;
                objectArrayList.Add(sampleName);
            }
        }

        public string AssayName
        {
            get { return assayName; }
            set
            {
                assayName = value;
                objectArrayList.Add(assayName);
            }
        }

        public string DetectorName
        {
            get { return detectorName; }
            set
            {
                detectorName = value;
                objectArrayList.Add(detectorName);
            }
        }

        /// <summary>
        /// Adds nothing to the list itself but decides what CtValues appends, so it must be set
        /// before CtValues to have an effect.
        /// </summary>
        public bool CtValuesValid
        {
            get { return ctValuesValid; }
            set
            {
                ctValuesValid = value;
            }
        }

        public double CtValues
        {
            get { return ctValues; }
            // Appends null instead of the number when CtValuesValid is false at the moment of
            // assignment; the field keeps the number either way. Changing CtValuesValid afterwards
            // does not alter an entry already added.
            set
            {
                ctValues = value;
                if (ctValuesValid == false)
                {
                    objectArrayList.Add(null);
                }
                else
                {
                    objectArrayList.Add(ctValues);
                }
            }
        }

        /// <summary>
        /// Stored without touching the list; CtQualityManual appends its value whatever this flag
        /// holds.
        /// </summary>
        public bool CtQualityManualValid
        {
            get { return ctQualityManualValid; }
            set
            {
                ctQualityManualValid = value;
            }
        }

        public bool CtQualityManual
        {
            get { return ctQualityManual; }
            // Appends the bool boxed as an object, so indexer readers receive a bool rather than
            // text.
            set
            {
                ctQualityManual = value;
                objectArrayList.Add(ctQualityManual);
            }
        }

        public bool CtTargetHit
        {
            get { return ctTargetHit; }
            set
            {
                ctTargetHit = value;
                objectArrayList.Add(ctTargetHit);
            }
        }

        public bool CtTargetHitValid
        {
            get { return ctTargetHitValid; }
            set
            {
                ctTargetHitValid = value;
            }
        }

        public string CallSymbol
        {
            get { return callSymbol; }
            // Appends the value as given, so a null symbol becomes a null entry that looks the
            // same as an out-of-range read.
            set
            {
                callSymbol = value;
                objectArrayList.Add(callSymbol);
            }
        }

    }

    /// <summary>
    /// Settings and data for one plotted curve. The constructor assigns nothing, so arrays,
    /// Parameter objects, strings and Key start null and numbers and flags start at 0 and false.
    /// The only exceptions are the fields with initializers below.
    /// </summary>
    public class GraphData
    {
        private string m_szXaxis;
        private string m_szYaxis;
        private string m_szY2axis;
        private object m_oKey;
        private double m_dCtValue;
        private bool m_bCtQualityManual;
        private double[] m_alDataPoints;
        private double[] m_alXDataPoints;
        private double[] m_alSecondaryDataPoints;
        private double[] m_alSecondaryXDataPoints;
        private double m_dThreshold;
        private string m_szThresholdKey;
        private string m_szProbeType;
        private Type m_Type;
        private float m_fMinimumY;
        private float m_fMaximumY;
        private float m_fMinimumY2;
        private float m_fMaximumY2;
        private bool m_bIsVisibleY2;
        private Color m_CurveColor;
        /// <summary>
        /// Secondary curve colour starts black, and its use flag starts false.
        /// </summary>
        private Color m_SecondaryCurveColor = Color.Black;
        private Color m_SelectedCurveColor;
        /// <summary>
        /// Both Tm values start at -1 instead of 0.
        /// </summary>
        private double m_dTmValue = -1;
        private double m_dTmValue2 = -1;
        private int m_Priority;
        private int m_ChartOrder;
        private bool m_bUseSecondaryCurveColor = false;
        /// <summary>
        /// Target hit range drawing colours start as SteelBlue for the range and Cyan for the
        /// divide.
        /// </summary>
        private Color targetHitRangeColor = Color.SteelBlue;
        private Color targetHitDivideColor = Color.Cyan;
        private string m_ColorKey;
        /// <summary>
        /// Temporary colours start White and the Tm value colours Black, so each has a value before
        /// any assignment.
        /// </summary>
        private Color tempColor1 = Color.White;
        private Color tempColor2 = Color.White;
        private Color colorTmValue = Color.Black;
        private Color colorTmValue2 = Color.Black;
        private bool m_bTargetHitRangeValid;
        private double m_dTargetHitRangeMin;
        private double m_dTargetHitRangeMax;
        /// <summary>
        /// Row IDs and keys start null; their lengths are not checked against any other array.
        /// </summary>
        private int[] m_nRowIDs;
        private string[] m_szKeys;
        private Parameter thresholdParameter;
        private Parameter hitRangeParameter;
        private bool useHitRangeDivide;
        private Parameter paramTargetHitRange;
        /// <summary>
        /// Has no access modifier, so it is private like the other fields.
        /// </summary>
        Parameter verticalParameter;

        private bool isInvalid;

        /// <summary>
        /// Stores the Parameter reference, so later changes to that object show through this
        /// property.
        /// </summary>
        public Parameter ThresholdParameter
        {
            get
            {
                return thresholdParameter;
            }
            set
            {
                thresholdParameter = value;
            }
        }

        public Color TargetHitRangeColor
        {
            get { return targetHitRangeColor; }
            set { targetHitRangeColor = value; }
        }

        public Parameter HitRangeParameter
        {
            get
            {
                return hitRangeParameter;
            }
            set
            {
                hitRangeParameter = value;
            }
        }

        public bool UseHitRangeDivide
        {
            get { return useHitRangeDivide; }
            set { useHitRangeDivide = value; }
        }

        public Color TargetHitDivideColor
        {
            get { return targetHitDivideColor; }
            set { targetHitDivideColor = value; }
        }

        public Parameter ParamTargetHitRange
        {
            get
            {
                return paramTargetHitRange;
            }
            set
            {
                paramTargetHitRange = value;
            }
        }

        /// <summary>
        /// The flag and the Min and Max values are independent: setting Min or Max leaves the flag
        /// unchanged, and nothing checks that Min is below Max.
        /// </summary>
        public bool TargetHitRangeValid
        {
            get { return m_bTargetHitRangeValid; }
            set { m_bTargetHitRangeValid = value; }
        }
        public double TargetHitRangeMin
        {
            get { return m_dTargetHitRangeMin; }
            set { m_dTargetHitRangeMin = value; }
        }
        public double TargetHitRangeMax
        {
            get { return m_dTargetHitRangeMax; }
            set { m_dTargetHitRangeMax = value; }
        }
        public Parameter VerticalParameter
        {
            get
            {
                return verticalParameter;
            }
            set
            {
                verticalParameter = value;
            }
        }
        public Color TempColor1
        {
            get { return tempColor1; }
            set { tempColor1 = value; }
        }
        public Color TempColor2
        {
            get { return tempColor2; }
            set { tempColor2 = value; }
        }
        public bool IsInvalid
        {
            get { return isInvalid; }
            set { isInvalid = value; }
        }

        /// <summary>
        /// Creates an empty curve that callers fill through the properties afterwards.
        /// </summary>
        public GraphData()
        {
        }
        /// <summary>
        /// Arrays are stored and returned by reference, not copied, so editing a returned array
        /// edits this object's data.
        /// </summary>
        public string[] Keys
        {
            get
            {
                return m_szKeys;
            }
            set
            {
                m_szKeys = value;
            }
        }
        public int[] RowIDs
        {
            get
            {
                return m_nRowIDs;
            }
            set
            {
                m_nRowIDs = value;
            }
        }
        public bool IsVisibleY2
        {
            get
            {
                return m_bIsVisibleY2;
            }
            set
            {
                m_bIsVisibleY2 = value;
            }
        }
        /// <summary>
        /// Y limits are floats while data points are doubles; the setters do not check that
        /// MinimumY is below MaximumY.
        /// </summary>
        public float MaximumY
        {
            get
            {
                return m_fMaximumY;
            }
            set
            {
                m_fMaximumY = value;
            }
        }
        public float MinimumY
        {
            get
            {
                return m_fMinimumY;
            }
            set
            {
                m_fMinimumY = value;
            }
        }
        /// <summary>
        /// Limits for the second Y axis, stored separately from IsVisibleY2.
        /// </summary>
        public float MaximumY2
        {
            get
            {
                return m_fMaximumY2;
            }
            set
            {
                m_fMaximumY2 = value;
            }
        }
        public float MinimumY2
        {
            get
            {
                return m_fMinimumY2;
            }
            set
            {
                m_fMinimumY2 = value;
            }
        }
        /// <summary>
        /// Accepts any object; this class only stores it and never reads it.
        /// </summary>
        public object Key
        {
            get
            {
                return m_oKey;
            }
            set
            {
                m_oKey = value;
            }
        }
        public Color CurveColor
        {
            get
            {
                return m_CurveColor;
            }
            set
            {
                m_CurveColor = value;
            }
        }
        public Color SecondaryCurveColor
        {
            get
            {
                return m_SecondaryCurveColor;
            }
            set
            {
                m_SecondaryCurveColor = value;
            }
        }
        public bool UseSecondaryCurveColor
        {
            get
            {
                return m_bUseSecondaryCurveColor;
            }
            set
            {
                m_bUseSecondaryCurveColor = value;
            }
        }
        public Color SelectedCurveColor
        {
            get
            {
                return m_SelectedCurveColor;
            }
            set
            {
                m_SelectedCurveColor = value;
            }
        }
        public int ChartOrder
        {
            get
            {
                return m_ChartOrder;
            }
            set
            {
                m_ChartOrder = value;
            }
        }
        public int Priority
        {
            get
            {
                return m_Priority;
            }
            set
            {
                m_Priority = value;
            }
        }
        public string ColorKey
        {
            get
            {
                return m_ColorKey;
            }
            set
            {
                m_ColorKey = value;
            }
        }
        public string XAxis
        {
            get
            {
                return m_szXaxis;
            }
            set
            {
                m_szXaxis = value;
            }
        }
        public string YAxis
        {
            get
            {
                return m_szYaxis;
            }
            set
            {
                m_szYaxis = value;
            }
        }
        public string Y2Axis
        {
            get
            {
                return m_szY2axis;
            }
            set
            {
                m_szY2axis = value;
            }
        }
        /// <summary>
        /// DataPoints and XDataPoints are separate arrays with no length check between them, and
        /// the same holds for the secondary pair.
        /// </summary>
        public double[] DataPoints
        {
            get
            {
                return m_alDataPoints;
            }
            set
            {
                m_alDataPoints = value;
            }
        }
        public double[] XDataPoints
        {
            get
            {
                return m_alXDataPoints;
            }
            set
            {
                m_alXDataPoints = value;
            }
        }
        public double[] SecondaryDataPoints
        {
            get
            {
                return m_alSecondaryDataPoints;
            }
            set
            {
                m_alSecondaryDataPoints = value;
            }
        }
        public double[] SecondaryXDataPoints
        {
            get
            {
                return m_alSecondaryXDataPoints;
            }
            set
            {
                m_alSecondaryXDataPoints = value;
            }
        }
        /// <summary>
        /// Unlike the GraphBannerData setters, these only store the value and keep no list.
        /// </summary>
        public bool CtQualityManual
        {
            get
            {
                return m_bCtQualityManual;
            }
            set
            {
                m_bCtQualityManual = value;
            }
        }
        public double CtValue
        {
            get
            {
                return m_dCtValue;
            }
            set
            {
                m_dCtValue = value;
            }
        }

        public double Threshold
        {
            get
            {
                return m_dThreshold;
            }
            set
            {
                m_dThreshold = value;
            }
        }
        public string ThresholdKey
        {
            get
            {
                return m_szThresholdKey;
            }
            set
            {
                m_szThresholdKey = value;
            }
        }
        public string ProbeType
        {
            get
            {
                return m_szProbeType;
            }
            set
            {
                m_szProbeType = value;
            }
        }
        /// <summary>
        /// Holds a System.Type, and the property's name is the same as its type.
        /// </summary>
        public Type Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        /// <summary>
        /// Returns -1 until assigned because of the field initializer.
        /// </summary>
        public double TmValue
        {
            get { return m_dTmValue; }
            set { m_dTmValue = value; }
        }
        public Color ColorTmValue
        {
            get { return colorTmValue; }
            set { colorTmValue = value; }
        }

        public double TmValue2
        {
            get { return m_dTmValue2; }
            set { m_dTmValue2 = value; }
        }
        public Color ColorTmValue2
        {
            get { return colorTmValue2; }
            set { colorTmValue2 = value; }
        }


    }

    /// <summary>
    /// Plain record with public fields. X and X2 and Y and Y2 are separate ints with no ordering
    /// check, and the colours start Red and, for selection, Lime.
    /// </summary>
    public class GridDataItem
    {
        public int BlockIndex;
        public int X;
        public int X2;
        public int Y;
        public int Y2;
        public int ColumnIndex;
        public int RowIndex;
        public string Key;
        public Color Color = Color.Red;
        public Color SelectedColor = Color.Lime;
    }

}
