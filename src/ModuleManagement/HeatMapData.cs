/*
 * Describes heat map content and layout. HeatMapData holds a list of HeatMapDataItem cells and an
 * optional table of DiscreteLookupItem entries that pair a discrete value with a colour, label and
 * shape. It also holds range and division settings, selection colours and a HeatMapLayoutInfo.
 * HeatMapLayoutInfo gives row and column counts, keys and header labels, and has static helpers
 * that list and test the three view method names. BlockHeatMapLayoutInfo describes a layout built
 * from blocks. All values are stored as given, and no member checks that counts, keys and labels
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelmemex.VelnoRia.DataModel;

namespace ModuleManagement
{
    /// <summary>
    /// One heat map cell: a key and a value of any type, a pass flag, text labels and explicit
    /// colours. Both lists are created by each constructor, so they start empty rather than null.
    /// </summary>
    public class HeatMapDataItem
    {
        private object m_oKey;
        private object m_oValue;
        private object m_oValueLabel;
        private bool m_bIsPass;
        private bool m_bInvalidOverride = false;
        private int m_DisplayShape;
        private List<string> m_listLabels;
        private List<Color> m_listExplicitCellColors;
        private double m_dPredictedQuantity;


        /// <summary>
        /// Key, Value and ValueLabel start null, IsPassed and InvalidOverride false, and
        /// DisplayShape and PredictedQuantity 0.
        /// </summary>
        public HeatMapDataItem()
        {
            m_oKey = null;
            m_oValue = null;
            m_bIsPass = false;
            m_listLabels = new List<string>();
            m_listExplicitCellColors = new List<Color>();
        }

        /// <summary>
        /// Stores key, value and pass flag as given; the other members get the same defaults as the
        /// parameterless constructor.
        /// </summary>
        public HeatMapDataItem(object oKey, object oValue, bool bIsPass)
        {
            m_oKey = oKey;
            m_oValue = oValue;
            m_bIsPass = bIsPass;
            m_listLabels = new List<string>();
            m_listExplicitCellColors = new List<Color>();
        }

        /// <summary>
        /// Appends to the current Labels list and keeps duplicates and nulls.
        /// </summary>
        public void Add(string szLabel)
        {
            m_listLabels.Add(szLabel);
        }

        /// <summary>
        /// Has no setter, but the returned list is the live one, so callers add colours to it
        /// directly.
        /// </summary>
        public List<Color> ExplicitColors
        {
            get
            {
                return m_listExplicitCellColors;
            }
        }

        /// <summary>
        /// Empties only the labels; explicit colours, key and value are kept.
        /// </summary>
        public void Clear()
        {
            m_listLabels.Clear();
        }

        /// <summary>
        /// The setter replaces the list object itself, so assigning null makes later Add or Clear
        /// calls throw a NullReferenceException.
        /// </summary>
        public List<string> Labels
        {
            get
            {
                return m_listLabels;
            }
            set
            {
                m_listLabels = value;
            }
        }
        public bool InvalidOverride
        {
            get
            {
                return m_bInvalidOverride;
            }
            set
            {
                m_bInvalidOverride = value;
            }
        }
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
        public object Value
        {
            get
            {
                return m_oValue;
            }
            set
            {
                m_oValue = value;
            }
        }
        public object ValueLabel
        {
            get
            {
                return m_oValueLabel;
            }
            set
            {
                m_oValueLabel = value;
            }
        }
        public bool IsPassed
        {
            get
            {
                return m_bIsPass;
            }
            set
            {
                m_bIsPass = value;
            }
        }

        public int DisplayShape
        {
            get
            {
                return m_DisplayShape;
            }
            set
            {
                m_DisplayShape = value;
            }
        }

        public double PredictedQuantity
        {
            get
            {
                return m_dPredictedQuantity;
            }
            set
            {
                m_dPredictedQuantity = value;
            }
        }
    }

    /// <summary>
    /// Lookup entry pairing an integer value with a display colour, label and shape.
    /// </summary>
    public class DiscreteLookupItem
    {
        public int DiscreteValue;
        public Color DisplayColor;
        public string DisplayLabel;
        public int DisplayShape;
    }

    /// <summary>
    /// Container for a whole heat map. Only the item list is created in the constructor, so
    /// DiscreteLookupTable, LayoutInfo, the names and the range objects stay null until assigned.
    /// </summary>
    public class HeatMapData
    {
        private List<HeatMapDataItem> m_listHeatMapDataItems;
        private List<DiscreteLookupItem> m_listDiscreteLookupTable;//data item and color
        private string m_szCtColorMappingLookupTableName;
        private string m_szDataType;
        /// <summary>
        /// Range bounds are typed object, so any type fits; this class stores them without
        /// comparing them.
        /// </summary>
        private object m_oDataRangeMax;
        private object m_oDataRanegMin;
        private int m_nDataNumberOfDivision;
        /// <summary>
        /// Explicit layout colour starts red and both selection colours blue, while
        /// OverrideSelectionColor starts false.
        /// </summary>
        private Color m_explicitLayoutColor = Color.Red;
        private Color m_selectionColor = Color.Blue;
        private Color m_selectionColor2 = Color.Blue;
        private bool m_overrideSelectionColor;
        private HeatMapLayoutInfo m_layoutInfo;

        public HeatMapLayoutInfo LayoutInfo
        {
            get { return m_layoutInfo; }
            set { m_layoutInfo = value; }
        }
        public List<HeatMapDataItem> HeatMapDataItems
        {
            get
            {
                return m_listHeatMapDataItems;
            }
            set
            {
                m_listHeatMapDataItems = value;
            }
        }
        public Color ExplicitLayoutColor
        {
            get
            {
                return m_explicitLayoutColor;
            }
            set
            {
                m_explicitLayoutColor = value;
            }
        }
        public Color SelectionColor2
        {
            get
            {
                return m_selectionColor2;
            }
            set
            {
                m_selectionColor2 = value;
            }
        }
        public Color SelectionColor
        {
            get
            {
                return m_selectionColor;
            }
            set
            {
                m_selectionColor = value;
            }
        }
        public bool OverrideSelectionColor
        {
            get
            {
                return m_overrideSelectionColor;
            }
            set
            {
                m_overrideSelectionColor = value;
            }
        }
        public List<DiscreteLookupItem> DiscreteLookupTable
        {
            get
            {
                return m_listDiscreteLookupTable;
            }
            set
            {
                m_listDiscreteLookupTable = value;
            }
        }
        /// <summary>
        /// Holds only the name of a lookup table, not the table itself.
        /// </summary>
        public string ColorLookupTableName
        {
            get
            {
                return m_szCtColorMappingLookupTableName;
            }
            set
            {
                m_szCtColorMappingLookupTableName = value;
            }
        }
        public string DataType
        {
            get
            {
                return m_szDataType;
            }
            set
            {
                m_szDataType = value;
            }
        }
        /// <summary>
        /// Stored with no check for zero or negative values.
        /// </summary>
        public int DataNumberOfDivision
        {
            get
            {
                return m_nDataNumberOfDivision;
            }
            set
            {
                m_nDataNumberOfDivision = value;
            }
        }
        public object DataRangeMax
        {
            get
            {
                return m_oDataRangeMax;
            }
            set
            {
                m_oDataRangeMax = value;
            }
        }
        public object DataRangeMin
        {
            get
            {
                return m_oDataRanegMin;
            }
            set
            {
                m_oDataRanegMin = value;
            }
        }

        public HeatMapData()
        {
            m_listHeatMapDataItems = new List<HeatMapDataItem>();
        }
    }

    /// <summary>
    /// Row and column structure for a heat map, plus the view method names. The three constants are
    /// the only strings the Is...View helpers match, and they match without regard to case.
    /// </summary>
    public class HeatMapLayoutInfo
    {
        public const string szInletBasedView = "Inlet-based View";
        public const string szChipBasedView = "Chip-based View";
        public const string szCustomView = "Custom View";
        /// <summary>
        /// The row and column counts are separate ints, not derived from the key or label lists, so
        /// callers keep them consistent.
        /// </summary>
        private int m_nNumberOfColumns;
        private string m_szColumnHeaderName;
        private List<string> m_szlistColumnHeaderLabels;
        private List<object> m_olistColumnKeys;
        private int m_nNumberOfRows;
        private string m_szRowHeaderName;
        private List<string> m_szlistRowHeaderLabels;
        private List<object> m_olistRowKeys;
        private List<string> m_szlistAvailableDataLabels;
        /// <summary>
        /// customOrder starts false and customLayout null; both are private because they have no
        /// modifier.
        /// </summary>
        bool customOrder = false;
        CustomHeatMapLayout customLayout;

        /// <summary>
        /// Creates all five lists empty so callers can add to them at once; CustomLayout stays
        /// null.
        /// </summary>
        public HeatMapLayoutInfo()
        {
            m_szlistAvailableDataLabels = new List<string>();
            m_olistRowKeys = new List<object>();
            m_olistColumnKeys = new List<object>();
            m_szlistColumnHeaderLabels = new List<string>();
            m_szlistRowHeaderLabels = new List<string>();
        }
        public List<string> ColumnHeaderLabels
        {
            get
            {
                return m_szlistColumnHeaderLabels;
            }
            set
            {
                m_szlistColumnHeaderLabels = value;
            }
        }
        public List<string> RowHeaderLabels
        {
            get
            {
                return m_szlistRowHeaderLabels;
            }
            set
            {
                m_szlistRowHeaderLabels = value;
            }
        }
        public bool CustomOrder
        {
            get
            {
                return customOrder;
            }
            set
            {
                customOrder = value;
            }
        }
        public List<object> ColumnKeys
        {
            get
            {
                return m_olistColumnKeys;
            }
            set
            {
                m_olistColumnKeys = value;
            }
        }
        public List<object> RowKeys
        {
            get
            {
                return m_olistRowKeys;
            }
            set
            {
                m_olistRowKeys = value;
            }
        }
        public int NumberOfRows
        {
            get
            {
                return m_nNumberOfRows;
            }
            set
            {
                m_nNumberOfRows = value;
            }
        }
        public int NumberOfColumns
        {
            get
            {
                return m_nNumberOfColumns;
            }
            set
            {
                m_nNumberOfColumns = value;
            }
        }
        public string RowName
        {
            get
            {
                return m_szRowHeaderName;
            }
            set
            {
                m_szRowHeaderName = value;
            }
        }
        public string ColumnName
        {
            get
            {
                return m_szColumnHeaderName;
            }
            set
            {
                m_szColumnHeaderName = value;
            }
        }
        public List<string> AvailableDataLabels
        {
            get
            {
                return m_szlistAvailableDataLabels;
            }
            set
            {
                m_szlistAvailableDataLabels = value;
            }
        }

        /// <summary>
        /// Builds a new list in a fixed order: inlet view first when allowed, then chip view.
        /// Example: false gives [Inlet-based View, Chip-based View], and true gives [Chip-based
        /// View].
        /// </summary>
        public static List<string> AvailableLayoutMethods(bool ChipBasedViewOnly)
        {
            List<string> szlistAvailable = new List<string>();
            if (!ChipBasedViewOnly)
            {
                szlistAvailable.Add(HeatMapLayoutInfo.szInletBasedView);
            }
            szlistAvailable.Add(HeatMapLayoutInfo.szChipBasedView);

            return szlistAvailable;
        }

        /// <summary>
        /// Works like the one-argument overload and appends Custom View last when supportCustom is
        /// true; chip view is always included.
        /// </summary>
        public static List<string> AvailableLayoutMethods(bool ChipBasedViewOnly, bool supportCustom)
        {
            List<string> szlistAvailable = new List<string>();
            if (!ChipBasedViewOnly)
            {
                szlistAvailable.Add(HeatMapLayoutInfo.szInletBasedView);
            }
            szlistAvailable.Add(HeatMapLayoutInfo.szChipBasedView);

            if (supportCustom)
            {
                szlistAvailable.Add(HeatMapLayoutInfo.szCustomView);
            }

            return szlistAvailable;

        }

        /// <summary>
        /// Each flag adds its view on its own, in the order inlet, chip, custom, so with all three
        /// false the result is an empty list.
        /// </summary>
        public static List<string> AvailableLayoutMethods(bool chipBased, bool inletBased, bool supportCustom)
        {
            List<string> szlistAvailable = new List<string>();
            if (inletBased)
            {
                szlistAvailable.Add(HeatMapLayoutInfo.szInletBasedView);
            }
            if (chipBased)
            {
                szlistAvailable.Add(HeatMapLayoutInfo.szChipBasedView);
            }

            if (supportCustom)
            {
                szlistAvailable.Add(HeatMapLayoutInfo.szCustomView);
            }

            return szlistAvailable;
        }

        /// <summary>
        /// Compares both strings upper-cased, so "inlet-based view" also matches. szViewMethod must
        /// not be null, because calling ToUpper on null throws.
        /// </summary>
        public static bool IsInletBasedView(string szViewMethod)
        {
            if (szInletBasedView.ToUpper() == szViewMethod.ToUpper())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same case-insensitive comparison, this time against the chip view constant.
        /// </summary>
        public static bool IsChipBasedView(string szViewMethod)
        {
            if (szChipBasedView.ToUpper() == szViewMethod.ToUpper())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same comparison against Custom View; because the three constants differ, no string
        /// passes more than one of these tests.
        /// </summary>
        public static bool IsCustomView(string szViewMethod)
        {
            if (szCustomView.ToUpper() == szViewMethod.ToUpper())
            {
                return true;
            }
            return false;
        }

        public CustomHeatMapLayout CustomLayout
        {
            get
            {
                return customLayout;
            }
            set
            {
                customLayout = value;
            }
        }

    }

    /// <summary>
    /// Layout of a heat map split into blocks. Its lists and BlockSize come from field initializers
    /// and start empty and 0 by 0. AvailableDataLabels has no initializer and stays null until set,
    /// unlike in HeatMapLayoutInfo.
    /// </summary>
    public class BlockHeatMapLayoutInfo
    {
        private List<string> m_szlistAvailableDataLabels;
        public string RowName
        {
            get
            {
                return m_szRowHeaderName;
            }
            set
            {
                m_szRowHeaderName = value;
            }
        }
        public string ColumnName
        {
            get
            {
                return m_szColumnHeaderName;
            }
            set
            {
                m_szColumnHeaderName = value;
            }
        }
        public List<string> AvailableDataLabels
        {
            get
            {
                return m_szlistAvailableDataLabels;
            }
            set
            {
                m_szlistAvailableDataLabels = value;
            }
        }

        /// <summary>
        /// Public lists created empty; nothing here keeps them the same length.
        /// </summary>
        public List<string> BlockKeys = new List<string>();
        public List<string> BlockTitles = new List<string>();
        public List<Point> BlockLocations = new List<Point>();
        public List<string> ProbeTypes = new List<string>();
        public List<string> LayoutTypes = new List<string>();
        public Size BlockSize = new Size(0, 0);
        private string m_szRowHeaderName;
        private string m_szColumnHeaderName;
    }
}
