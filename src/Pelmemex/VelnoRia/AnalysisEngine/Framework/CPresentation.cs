/*
 * Turns a presentation XML file, found beside the framework's config file, into label hierarchies
 * for the table, summary, secondary, heatmap, data, block data, graph banner and tooltip views,
 * plus a list of calibrator intensity data indices. InitPresentation parses the file and hands
 * each top-level element to a builder. It then derives column types and probe-type indices from
 * what the builders produced, so those derived lists must come after the builders. Every builder
 * resolves a DataSource name through GetTypeFromDataObjectName, which chooses a column type and
 * decides whether the column appears for the current chip run and dye index. Each view keeps
 * parallel lists that grow in step: the label tree, the dotted FieldName of each leaf and the
 * data-list index of each leaf. GetPresentationNode reads the same file again on demand and
 * returns a raw XML node.
 */
using System;
using System.Collections.Generic;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.Common;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;

using ModuleManagement;
using Pelmemex.VelnoRia.ErrorHandle;



namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    public class CPresentation
    {
        /// <summary>
        /// Sentinel that GetMeltingCurveCallTypeLabel returns when a label's call-type number is
        /// above the configured number of call types. ReplaceOrSkipMeltingCurveCallLabel compares
        /// against it and drops that label without adding any leaf or index.
        /// </summary>
        private const string skipToken = "$$$$Skip$$$$";

        /// <summary>
        /// File name used by the parameterless InitPresentation. It starts as the default and is
        /// overwritten by every call to InitPresentation(string), so a later reload without
        /// arguments reuses the last name given.
        /// </summary>
        private string m_strXMLPresentationFileName = "Presentation.xml";

        /// <summary>
        /// Framework that supplies the chip run, dye names, color count, config path, application
        /// data list and the availability check that every builder depends on.
        /// </summary>
        public CZenrevioAlgFW m_fw;
        /// <summary>
        /// Taken from m_fw.APP once, in the constructor. InitPresentation refuses to run while it
        /// is null, although GetTypeFromDataObjectName and GetDataIndexFromName read m_fw.APP again
        /// on each call.
        /// </summary>
        public CZenrevioAppDefinition m_app;

        /// <summary>
        /// Label trees, one per view. In the three table views each top entry normally has three
        /// levels and the leaves sit on the third level. The data and block data views are flat
        /// lists of leaves, and the heatmap tree has the shape produced by the probe-type builders.
        /// </summary>
        private List<HeirarchyLabel> m_tableHeader,
                                        m_summaryTableHeader,
                                        m_secondaryTableHeader,
                                        m_dataHeader,
                                        m_blockDataHeader,
                                        m_heatmapHeader;


        /// <summary>
        /// Dotted FieldName of each leaf, one entry per leaf in build order; a Key attribute column
        /// gives "Key.Key.Key". The table variants are later split on '.' to find which probe type
        /// a column belongs to. The data and block data variants store the display name instead.
        /// </summary>
        private List<string>         m_tableHeaderUsed,
                                        m_summaryTableHeaderUsed,
                                        m_secondaryTableHeaderUsed,
                                        m_dataHeaderUsed,
                                        m_blockDataHeaderUsed,
                                        m_heatmapHeaderUsed;


        /// <summary>
        /// Data-list index of each leaf, parallel to the matching Used list: the position of the
        /// DataSource name in m_fw.APP.m_dataList, or -1 for attribute columns and ColorMapping
        /// entries. The ProbeTypeIndex lists hold the dye index per column and are derived after
        /// parsing, with -1 when no probe type name appears in the FieldName.
        /// </summary>
        private List<int>            m_tableIndex,
                                        m_summaryTableIndex,
                                        m_secondaryTableIndex,
                                        m_dataIndex,
                                        m_blockDataIndex,
                                        m_tableProbeTypeIndex,
                                        m_summaryTableProbeTypeIndex,
                                        m_secondaryTableProbeTypeIndex,
                                        m_heatmapIndex;


        /// <summary>
        /// Column type of each third-level leaf of the matching table header, collected after
        /// parsing in the order the trees are walked.
        /// </summary>
        private List<Type>           m_tableTypeUsed,
                                        m_summaryTableTypeUsed,
                                        m_secondaryTableTypeUsed;

        /// <summary>
        /// Full path resolved by InitPresentation. It stays null until then, which makes
        /// GetPresentationNode return null.
        /// </summary>
        private string m_strXMLPresentationFile;

        /// <summary>
        /// One String-typed label per dye index from 1 up to NumColors - 1, named after the probe
        /// type and linked to the data or block data header list.
        /// </summary>
        private List<HeirarchyLabel> m_graphDataHeader,
                                        m_blockGraphDataHeader;

        /// <summary>
        /// Holds a single root label built from the GraphViewBanner element's first attribute; the
        /// banner fields are the root's children.
        /// </summary>
        private List<HeirarchyLabel> m_graphViewBanner;
        /// <summary>
        /// Data-list index per banner field, in the same order as the root label's children.
        /// </summary>
        private List<int>           m_graphViewBannerIndex;
        /// <summary>
        /// Dye index per banner field, kept the same length as m_graphViewBannerIndex; -1 for
        /// fields that are not repeated per probe type.
        /// </summary>
        private List<int>           m_graphViewBannerProbeTypeIndex;

        /// <summary>
        /// Holds the single tooltip root label; its children are the tooltip fields, matched one to
        /// one by the two index lists below.
        /// </summary>
        private List<HeirarchyLabel> m_toolTip;
        private List<int>           m_toolTipIndex;
        /// <summary>
        /// Dye index per tooltip field, -1 for fields that are not repeated per probe type.
        /// </summary>
        private List<int>           m_toolTipProbeTypeIndex;

        /// <summary>
        /// Data-list indices of the CalibratorIntensity child elements, with -1 for each DataSource
        /// name that is not in the application data list.
        /// </summary>
        private List<int> m_CalibratorIntensities;
      
        #region GetPresentationNode
        /// <summary>
        /// Returns the first node matching "//Root_Element/" + path, or null when InitPresentation
        /// has not set a path, no file is found, the node is missing or loading throws. A thrown
        /// exception is also shown to the user in a message box before null is returned.
        /// </summary>
        public System.Xml.XmlNode GetPresentationNode(String path)
        {
            if (string.IsNullOrEmpty(m_strXMLPresentationFile))
            {
                return (null);
            }

            string presentationFile = m_strXMLPresentationFile;
            FileInfo m_presentationFileInfo = new FileInfo(presentationFile);
            if (!m_presentationFileInfo.Exists)
            {
                // When the named file is missing, its last character is replaced with 'x' and that
                // file is tried instead, so "D:\run\Layout.xml" falls back to "D:\run\Layout.xmx".
                // If neither exists the method returns null.
                presentationFile = presentationFile.Remove(presentationFile.Length - 1, 1);
                presentationFile = presentationFile + "x";
                m_presentationFileInfo = new FileInfo(presentationFile);
                if (!m_presentationFileInfo.Exists)
                {
                    return (null);
                }
            }

            try
            {
                System.Xml.XmlDocument doc = null;
                string str = Path.GetExtension(presentationFile);
                // Only a ".xmx" extension, compared without regard to case, is read through Cipher
                // with the DES scheme and parsed from the returned string. Any other extension
                // leaves doc null, which sends control to the plain file load below.
                if ((str != String.Empty) && (str.ToLower().CompareTo(".xmx") == 0))
                {
                    string xmlString = Cipher.ReadEncodedFile(presentationFile, Cipher.Scheme.DES);
                    doc = new System.Xml.XmlDocument();
                    // With a null XmlResolver, XmlDocument does not fetch external DTDs or
                    // entities while loading.
                    doc.XmlResolver = null;
                    doc.LoadXml(xmlString);
                }

                if (doc == null)
                {
                    doc = new System.Xml.XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(m_strXMLPresentationFile);
                }

                // The XPath searches the whole document for Root_Element elements and takes the
                // first matching child in document order; path "TableView" returns the first
                // TableView under a Root_Element.
                string strPath = "//Root_Element/" + path;
                System.Xml.XmlNode currNode = doc.SelectSingleNode(strPath);
                if (currNode != null)
                    return currNode;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }

            return (null);

        }
        #endregion

        #region Properties
        /// <summary>
        /// Each property returns the stored list object itself. Each is null until its section has
        /// been parsed. On a reparse some builders refill the same list and others clear it and
        /// assign a new one, so a caller holding an old reference may see it emptied rather than
        /// refilled.
        /// </summary>
        public List<int> CalibratorIntensities
        {
            get
            {
                return m_CalibratorIntensities;
            }
        }
        public List<int> TableProbeTypeIndex
        {
            get
            {
                return m_tableProbeTypeIndex;
            }
        }
        public List<int> SummaryTableProbeTypeIndex
        {
            get
            {
                return m_summaryTableProbeTypeIndex;
            }
        }
        public List<int> SecondaryTableProbeTypeIndex
        {
            get
            {
                return m_secondaryTableProbeTypeIndex;
            }
        }

        public List<Type> TableTypeUsed
        {
            get
            {
                return m_tableTypeUsed;
            }
        }
        public List<Type> SummaryTableTypeUsed
        {
            get
            {
                return m_summaryTableTypeUsed;
            }
        }
        public List<Type> SecondaryTableTypeUsed
        {
            get
            {
                return m_secondaryTableTypeUsed;
            }
        }
        public List<HeirarchyLabel> TableHeader
        {
            get
            {
                return m_tableHeader;
            }
        }
        public List<HeirarchyLabel> SummaryTableHeader
        {
            get
            {
                return m_summaryTableHeader;
            }
        }
        public List<HeirarchyLabel> SecondaryTableHeader
        {
            get
            {
                return m_secondaryTableHeader;
            }
        }

        public List<HeirarchyLabel> BlockDataHeader
        {
            get
            {
                return m_blockDataHeader;
            }
        }

        public List<HeirarchyLabel> DataHeader
        {
            get
            {
                return m_dataHeader;
            }
        }

        public List<HeirarchyLabel> HeatmapHeader
        {
            get
            {
                return m_heatmapHeader;
            }
        }

        public List<HeirarchyLabel> GraphViewBanner
        {
            get
            {
                return m_graphViewBanner;
            }
        }

        public List<HeirarchyLabel> ToolTip
        {
            get
            {
                return m_toolTip;
            }
        }

        public List<int> TableIndex
        {
            get
            {
                return m_tableIndex;
            }
        }

        public List<int> SummaryTableIndex
        {
            get
            {
                return m_summaryTableIndex;
            }
        }

        public List<int> SecondaryTableIndex
        {
            get
            {
                return m_secondaryTableIndex;
            }
        }
        public List<int> DataIndex
        {
            get
            {
                return m_dataIndex;
            }
        }
        public List<int> BlockDataIndex
        {
            get
            {
                return m_blockDataIndex;
            }
        }
        public List<int> HeatmapIndex
        {
            get
            {
                return m_heatmapIndex;
            }
        }

        public List<string> TableHeaderUsed
        {
            get
            {
                return m_tableHeaderUsed;
            }
        }
        public List<string> SummaryTableHeaderUsed
        {
            get
            {
                return m_summaryTableHeaderUsed;
            }
        }
        public List<string> SecondaryTableHeaderUsed
        {
            get
            {
                return m_secondaryTableHeaderUsed;
            }
        }

        public List<string> DataHeaderUsed
        {
            get
            {
                return m_dataHeaderUsed;
            }
        }
        public List<string> BlockDataHeaderUsed
        {
            get
            {
                return m_blockDataHeaderUsed;
            }
        }
        public List<string> HeatmapHeaderUsed
        {
            get
            {
                return m_heatmapHeaderUsed;
            }
        }

        public List<HeirarchyLabel> GraphDataHeader
        {
            get
            {
                return m_graphDataHeader;
            }
        }

        public List<HeirarchyLabel> BlockGraphDataHeader
        {
            get
            {
                return m_blockGraphDataHeader;
            }
        }

        public List<int> GraphViewBannerIndex
        {
            get
            {
                return m_graphViewBannerIndex;
            }
        }
        public List<int> ToolTipIndex
        {
            get
            {
                return m_toolTipIndex;
            }
        }

        public List<int> GraphViewBannerProbeTypeIndex
        {
            get
            {
                return m_graphViewBannerProbeTypeIndex;
            }
        }
        public List<int> ToolTipProbeTypeIndex
        {
            get
            {
                return m_toolTipProbeTypeIndex;
            }
        }
        #endregion

        /// <summary>
        /// Dereferences fw at once, so fw must not be null. m_app keeps whatever fw.APP held at
        /// this moment.
        /// </summary>
        public CPresentation(CZenrevioAlgFW fw)
        {
            m_fw = fw;
            m_app = m_fw.APP;
        }

        /// <summary>
        /// Loads the file named by the last InitPresentation(string) call, or "Presentation.xml"
        /// when that name is null or empty.
        /// </summary>
        public eAnalysisERROR InitPresentation()
        {
            if (!string.IsNullOrEmpty(m_strXMLPresentationFileName))
            {
                return InitPresentation(m_strXMLPresentationFileName);
            }
            else
            {
                return InitPresentation("Presentation.xml");
            }
        }

        /// <summary>
        /// The presentation file is looked up in the config file's
        /// folder, so "C:\cfg\App.xml" with "Presentation.xml" gives
        /// "C:\cfg\Presentation.xml".
        /// </summary>
        public eAnalysisERROR InitPresentation(string strPresentationXml)
        {
            // Returns before any field is changed when the framework had no application definition
            // at construction.
            if (m_app == null)
                return eAnalysisERROR.APPIsNothingStage;
            string strXMLConfig = m_fw.ConfigXMLFile;
            string strXMLPresentation = Path.Combine(Path.GetDirectoryName(strXMLConfig), strPresentationXml);
            m_strXMLPresentationFile = strXMLPresentation;
            m_strXMLPresentationFileName = strPresentationXml;

            // CXMLParser parses the whole file; only the first root node is used, and its direct
            // children are the view sections.
            CXMLParser xmlPresentation = new CXMLParser(strXMLPresentation);
            CXMLElement xePresentation = (CXMLElement)xmlPresentation.RootNodes[0];

            eAnalysisERROR error = eAnalysisERROR.OK;

            // Child elements are matched by exact name and unknown names are ignored. The separate
            // if statements still run at most one builder per element, because the names differ.
            // The first builder error returns at once, leaving the sections built so far in place
            // and skipping the derived lists below.
            for (int i = 0; i < xePresentation.Count; i++)
            {
                CXMLElement element = (CXMLElement)xePresentation[i];
                if (element.m_strElementName == "TableView")
                {
                    error = InitTableViewHeader(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }

                }
                if (element.m_strElementName == "SummaryTableView")
                {
                    error = InitSummaryTableViewHeader(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                if (element.m_strElementName == "SecondaryTableView")
                {
                    error = InitSecondaryTableViewHeader(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "HeatmapView")
                {
                    error = InitHeatmapViewHeader(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "BlockDataView")
                {
                    error = InitBlockDataViewHeader(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "DataView")
                {
                    error = InitDataViewHeader(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }

                else if (element.m_strElementName == "GraphViewBanner")
                {
                    error = InitializeGraphViewBanner(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "ToolTip")
                {
                    error = InitializeToolTip(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "CalibratorIntensity")
                {
                    error = InitializeCalibratorIntensity(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }                
            }

            // The derived lists walk the header trees and Used lists the builders just filled.
            // InitTableTypeUsed and InitTableProbeTypeIndex read m_tableHeader and
            // m_tableHeaderUsed without a null check, so a TableView section must have been parsed
            // by this call or an earlier one.
            InitTableTypeUsed();
            InitSummaryTableTypeUsed();
            InitSecondaryTableTypeUsed();

            InitTableProbeTypeIndex();
            InitSummaryTableProbeTypeIndex();
            InitSecondaryTableProbeTypeIndex();


            // Built after the parse loop, so m_dataHeader and m_blockDataHeader already hold the
            // lists from this parse when the graph labels link to them.
            InitGraphDataHeader();
            InitBlockGraphDataHeader();

            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Example: with NumColors 3, dye indices 1 and 2 produce two labels, each named by the
        /// chip run's probe type for that dye; dye index 0 never produces a label.
        /// </summary>
        private eAnalysisERROR InitGraphDataHeader()
        {
            if (m_graphDataHeader != null)
                m_graphDataHeader.Clear();

            // A new list replaces the field on every call; the Clear above empties the previous
            // list for any caller still holding it.
            m_graphDataHeader = new List<HeirarchyLabel>();
            for (Int32 ii = 1; m_app.m_iNumColors > ii; ii++)
            {
                HeirarchyLabel tmpHeaderLabel = new HeirarchyLabel();
                tmpHeaderLabel.Label = m_fw.m_chipRun.GetProbeTypeNameFromDyeName(m_fw.DyeNames[ii]);
                tmpHeaderLabel.FieldName = tmpHeaderLabel.Label;
                tmpHeaderLabel.Type = typeof(String);
                // Links to the m_dataHeader list object as it stands now. If a later parse assigns
                // a new data header list, this label still refers to the older one.
                tmpHeaderLabel.List = m_dataHeader;
               
                m_graphDataHeader.Add(tmpHeaderLabel);
            }

            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Mirrors InitGraphDataHeader, except that each label links to the block data header list.
        /// </summary>
        private eAnalysisERROR InitBlockGraphDataHeader()
        {
            if (m_blockGraphDataHeader != null)
                m_blockGraphDataHeader.Clear();

            m_blockGraphDataHeader = new List<HeirarchyLabel>();
            for (Int32 ii = 1; m_app.m_iNumColors > ii; ii++)
            {
                HeirarchyLabel tmpHeaderLabel = new HeirarchyLabel();
                tmpHeaderLabel.Label = m_fw.m_chipRun.GetProbeTypeNameFromDyeName(m_fw.DyeNames[ii]);
                tmpHeaderLabel.FieldName = tmpHeaderLabel.Label;
                tmpHeaderLabel.Type = typeof(String);
                // Same linking rule as in InitGraphDataHeader: the label keeps the block data list
                // object that exists at this moment.
                tmpHeaderLabel.List = m_blockDataHeader;

                m_blockGraphDataHeader.Add(tmpHeaderLabel);
            }

            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Builds one root label, then adds one child per accepted child element, keeping
        /// m_graphViewBannerIndex and m_graphViewBannerProbeTypeIndex the same length as the root's
        /// child list. The first helper error returns at once, leaving the fields added so far.
        /// </summary>
        private eAnalysisERROR InitializeGraphViewBanner(CXMLElement element)
        {
            if (m_graphViewBanner != null)
                m_graphViewBanner.Clear();
            m_graphViewBanner = new List<HeirarchyLabel>();

            // Reads the first attribute without checking the count, so the GraphViewBanner element
            // needs at least one attribute. Its value becomes the Label and its name the
            // FieldName; Title="Run" gives Label "Run" and FieldName "Title".
            StStringPair sp = (StStringPair)element.m_arAttributes[0];
            HeirarchyLabel HeaderLabel = new HeirarchyLabel();
            HeaderLabel.Label = sp.m_strValue;
            HeaderLabel.FieldName = sp.m_strName;
            HeaderLabel.Visible = true;
            HeaderLabel.Type = typeof(String);
            HeaderLabel.List = new List<HeirarchyLabel>();

            m_graphViewBanner.Add(HeaderLabel);

            if (m_graphViewBannerIndex != null)
                m_graphViewBannerIndex.Clear();
            else
                m_graphViewBannerIndex = new List<int>();

            if (m_graphViewBannerProbeTypeIndex != null)
                m_graphViewBannerProbeTypeIndex.Clear();
            else
                m_graphViewBannerProbeTypeIndex = new List<int>();

            eAnalysisERROR error = eAnalysisERROR.OK;
            for (int i = 0; i < element.Count; i++)
            {
                CXMLElement xe = (CXMLElement)element[i];
                // Only these five names add a single field with dye index -1. ProbeType expands to
                // one field per probe type, and any other child name is skipped.
                if (xe.m_strElementName == "ChamberID" || xe.m_strElementName == "SampleName" || xe.m_strElementName == "AssayName" || xe.m_strElementName == "CallSymbol" || xe.m_strElementName == "DetectorName")
                {
                    error = InitializeDisplayNameAndDataSource(xe, ref HeaderLabel, ref m_graphViewBannerIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }

                    // Matches the one index that InitializeDisplayNameAndDataSource just appended,
                    // keeping the two lists aligned.
                    m_graphViewBannerProbeTypeIndex.Add(-1);
                }
                else if (xe.m_strElementName == "ProbeType")
                {
                    // Appends the dye indices itself, one for each index entry it adds, so no -1
                    // is pushed here.
                    error = InitializeMultipleProbesDisplayNameAndDataSource(xe, ref HeaderLabel, ref m_graphViewBannerIndex, ref m_graphViewBannerProbeTypeIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Only the collected data indices are kept. The dummy parent merely receives the child
        /// labels that InitializeDisplayNameAndDataSource creates and is discarded when the method
        /// returns.
        /// </summary>
        private eAnalysisERROR InitializeCalibratorIntensity(CXMLElement element)
        {
            if (m_CalibratorIntensities != null)
                m_CalibratorIntensities.Clear();
            else
                m_CalibratorIntensities = new List<int>();

            HeirarchyLabel HeaderLabel = new HeirarchyLabel();
            HeaderLabel.Label = "dummy";
            HeaderLabel.FieldName = "dummy";
            HeaderLabel.Visible = true;
            HeaderLabel.Type = typeof(String);
            HeaderLabel.List = new List<HeirarchyLabel>();
            eAnalysisERROR error = eAnalysisERROR.OK;
            for (int i = 0; i < element.Count; i++)
            {
                CXMLElement xe = (CXMLElement)element[i];
                 // Only children named CalibratorIntensity contribute an index; any other child is
                 // ignored. An unknown DataSource still adds -1, because the helper records the
                 // index whether or not the name resolved.
                 if (xe.m_strElementName == "CalibratorIntensity")
                {
                    error = InitializeDisplayNameAndDataSource(xe, ref HeaderLabel, ref m_CalibratorIntensities);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                 
            }
            return (eAnalysisERROR.OK);
        }
        /// <summary>
        /// Differs from InitializeGraphViewBanner in which children it accepts: every child that is
        /// not ProbeType becomes a single field with dye index -1. The three lists are cleared and
        /// reused rather than replaced.
        /// </summary>
        private eAnalysisERROR InitializeToolTip(CXMLElement element)
        {
            if (m_toolTip != null)
                m_toolTip.Clear();
            else
                m_toolTip = new List<HeirarchyLabel>();

            if (m_toolTipIndex != null)
                m_toolTipIndex.Clear();
            else
                m_toolTipIndex = new List<int>();

            if (m_toolTipProbeTypeIndex != null)
                m_toolTipProbeTypeIndex.Clear();
            else
                m_toolTipProbeTypeIndex = new List<int>();

            // The first attribute is read without a count check, so the ToolTip element needs at
            // least one attribute.
            StStringPair sp = (StStringPair)element.m_arAttributes[0];
            HeirarchyLabel HeaderLabel = new HeirarchyLabel();
            HeaderLabel.Label = sp.m_strValue;
            HeaderLabel.FieldName = sp.m_strName;
            HeaderLabel.Visible = true;
            HeaderLabel.Type = typeof(String);
            HeaderLabel.List = new List<HeirarchyLabel>();

            m_toolTip.Add(HeaderLabel);

            eAnalysisERROR error = eAnalysisERROR.OK;
            for (int i = 0; i < element.Count; i++)
            {
                CXMLElement xe = (CXMLElement)element[i];
                if (xe.m_strElementName == "ProbeType")
                {
                    error = InitializeMultipleProbesDisplayNameAndDataSource(xe, ref HeaderLabel, ref m_toolTipIndex, ref m_toolTipProbeTypeIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else
                {
                    error = InitializeDisplayNameAndDataSource(xe, ref HeaderLabel, ref m_toolTipIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }

                    // Keeps m_toolTipProbeTypeIndex the same length as m_toolTipIndex after the
                    // single field added above.
                    m_toolTipProbeTypeIndex.Add(-1);
                }

            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Appends exactly one child label to parentLabel and exactly one entry to lsIndex, so
        /// callers can rely on a one-to-one pairing. The label takes its name from DisplayName and
        /// is typed String unless the data object is available, in which case the resolved type is
        /// used. The index is recorded even when unavailable, and is -1 when the name is unknown.
        /// </summary>
        private eAnalysisERROR InitializeDisplayNameAndDataSource(CXMLElement element, ref HeirarchyLabel parentLabel, ref List<int> lsIndex)
        {
            HeirarchyLabel xeHierarchy = new HeirarchyLabel();
            string displayName = "";
            string dataSource = "";
            GetAttributes(element, ref displayName, ref dataSource);
            if (displayName == null || dataSource == null)
                return eAnalysisERROR.PRESENTATIONRETRIEVALDataDisplyNameORdatasourceIsNothingSATGE;

            xeHierarchy.Label = displayName;
            xeHierarchy.Visible = true;
            xeHierarchy.Fixed = true;
            xeHierarchy.FieldName = displayName;

            bool exist = false;
            Type dataObjType = typeof(String);
            int iD = -1;
            int ic = 0;
            // Passes 0 as the index handed to IsDataObjectAvailable; the returned error code is
            // not used here, because iD and exist already reflect an unknown name.
            GetTypeFromDataObjectName(dataSource, ref dataObjType, ref exist, ref iD, ic);
            if (exist)
                xeHierarchy.Type = dataObjType ;

            // The index is appended before the label so both stay in step even when exist is
            // false.
            lsIndex.Add(iD);
            xeHierarchy.List = new List<HeirarchyLabel>();
            parentLabel.List.Add(xeHierarchy);


            
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Like InitializeDisplayNameAndDataSource, but the label comes from givenDisplayName. This
        /// method returns the missing-attribute error when either attribute is absent or empty, and
        /// InitializeMultipleProbesDisplayNameAndDataSource uses that error to treat the element as
        /// a group.
        /// </summary>
        private eAnalysisERROR InitializeDataSourceWithGivenDisplayName(String givenDisplayName, CXMLElement element, ref HeirarchyLabel parentLabel, ref List<int> lsIndex)
        {
            HeirarchyLabel xeHierarchy = new HeirarchyLabel();
            string displayName = string.Empty;
            string dataSource = string.Empty;

            GetAttributes(element, ref displayName, ref dataSource);
            if (displayName == string.Empty || dataSource == string.Empty)
                return eAnalysisERROR.PRESENTATIONRETRIEVALDataDisplyNameORdatasourceIsNothingSATGE;

            // the [Probe Type Name] is a token in the display name.
            if (displayName.Contains("[Probe Type Name]"))
            {
                // With givenDisplayName "PT1", "Ct of [Probe Type Name]" becomes "Ct of PT1". A
                // display name without the token is replaced entirely, so "Ct" becomes "PT1".
                displayName = displayName.Replace("[Probe Type Name]", givenDisplayName);
            }
            else
            {
                displayName = givenDisplayName;
            }
            xeHierarchy.Label = displayName;

            xeHierarchy.Visible = true;
            xeHierarchy.Fixed = true;
            xeHierarchy.FieldName = displayName;

            bool exist = false;
            Type dataObjType = typeof(String);
            int iD = -1;
            int ic = 0;
            // Uses index 0 for the availability check, the same as the single-field helper, not
            // the dye index of the probe type being labelled.
            GetTypeFromDataObjectName(dataSource, ref dataObjType, ref exist, ref iD, ic);
            if (exist)
                xeHierarchy.Type = dataObjType;

            lsIndex.Add(iD);
            xeHierarchy.List = new List<HeirarchyLabel>();
            parentLabel.List.Add(xeHierarchy);
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Repeats the element once per dye index from 1 to NumColors - 1. With NumColors 3 and an
        /// element carrying both attributes, two fields are added and lsProbeTypeIndex gains 1 and
        /// 2. An element lacking DisplayName or DataSource is treated as a group: per dye, one
        /// group label is added whose children each contribute an index and the dye number.
        /// </summary>
        private eAnalysisERROR InitializeMultipleProbesDisplayNameAndDataSource(CXMLElement element, ref HeirarchyLabel parentLabel, ref List<int> lsIndex, ref List<int> lsProbeTypeIndex)
        {
            Int32 iNumColors = m_fw.NumColors;

            for (Int32 ii = 1; iNumColors > ii; ii++)
            {
                string probeTypeName = m_fw.ChipRunObject.GetProbeTypeNameFromDyeName(m_fw.DyeNames[ii]);
                eAnalysisERROR err = eAnalysisERROR.OK;

                err = InitializeDataSourceWithGivenDisplayName(probeTypeName, element, ref parentLabel, ref lsIndex);
                // The called method only returns OK or the missing-attribute error, so anything
                // else here means one field and one index were added; the matching dye index is
                // recorded.
                if (err != eAnalysisERROR.PRESENTATIONRETRIEVALDataDisplyNameORdatasourceIsNothingSATGE)
                {
                    lsProbeTypeIndex.Add(ii);
                }
                else
                {
                    // Group branch: a String-typed label for this probe type whose children are
                    // the element's own child elements.
                    HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                    xeHierarchy.Visible = true;
                    xeHierarchy.Type = typeof(String);
                    xeHierarchy.List = new List<HeirarchyLabel>();

                    string str = string.Empty;

                    // An element with no attributes at all returns here, so no further dye indices
                    // are processed for it and nothing is added for this one.
                    if (element.m_arAttributes.Count == 0)
                    {
                        return eAnalysisERROR.OK;
                    }

                    // When DisplayName occurs more than once, the last one wins; str stays empty
                    // when there is none.
                    for (int ix = 0; ix < element.m_arAttributes.Count; ix++)
                    {
                        StStringPair sp = (StStringPair) element.m_arAttributes[ix];
                        if (sp.m_strName == "DisplayName")
                        str = sp.m_strValue;
                        
                    }
                    // The same token rule as in InitializeDataSourceWithGivenDisplayName: "[Probe
                    // Type Name] calls" becomes "PT2 calls" for probe type PT2, and a label
                    // without the token becomes "PT2".
                    xeHierarchy.Label = str;
                    // the [Probe Type Name] is a token in the display name.
                    if (xeHierarchy.Label.Contains("[Probe Type Name]"))
                    {
                        xeHierarchy.Label = xeHierarchy.Label.Replace("[Probe Type Name]", probeTypeName);
                    }
                    else
                    {
                        xeHierarchy.Label = probeTypeName;
                    }

                    // Each child adds one index through InitializeDisplayNameAndDataSource and one
                    // dye number here, keeping the two index lists the same length. A child error
                    // returns before the group label is attached.
                    for (int i = 0; i < element.Count; i++)
                    {
                        CXMLElement xe = (CXMLElement)element[i];
                        err = InitializeDisplayNameAndDataSource(xe, ref xeHierarchy, ref lsIndex);
                        if (err != eAnalysisERROR.OK)
                        {
                            return err;
                        }
                        lsProbeTypeIndex.Add(ii);
                    }
                    parentLabel.List.Add(xeHierarchy);
                }
            }

            return (eAnalysisERROR.OK);
        }
        
        /// <summary>
        /// Builds the main table header in two passes: first one fixed column per attribute of the
        /// TableView element, then the columns produced by its child elements, in document order.
        /// m_tableHeader, m_tableIndex and m_tableHeaderUsed are cleared and reused when they
        /// already exist.
        /// </summary>
        private eAnalysisERROR InitTableViewHeader(CXMLElement xe)
        {

            if (m_tableHeader != null)
                m_tableHeader.Clear();

            else
                m_tableHeader = new List<HeirarchyLabel>();

            if (m_tableIndex != null)
                m_tableIndex.Clear();
            else
                m_tableIndex = new List<int>();

            if (m_tableHeaderUsed != null)
                m_tableHeaderUsed.Clear();
            else
                m_tableHeaderUsed = new List<string>();


            // Each attribute becomes a String column with three levels, all named after the
            // attribute. "RowOrder" gives the FieldNames "RowOrder", "RowOrder.RowOrder" and
            // "RowOrder.RowOrder.RowOrder". Only the third is stored in m_tableHeaderUsed, with
            // index -1.
            for (int i = 0; i < xe.m_arAttributes.Count; i++)
            {
                StStringPair sp = (StStringPair)xe.m_arAttributes[i];
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Label = sp.m_strName;
                xeHierarchy.FieldName = sp.m_strName;
                xeHierarchy.Visible = true;
                xeHierarchy.Type = typeof(string);
                // Key and RowOrder columns are kept in the tree and the index lists but marked
                // invisible.
                if (sp.m_strName == "Key" || sp.m_strName == "RowOrder")
                {
                    xeHierarchy.Visible = false;
                }
                xeHierarchy.List = new List<HeirarchyLabel>();

                HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                xeHierarchyV2.Label = sp.m_strName;
                xeHierarchyV2.Type = xeHierarchy.Type;
                xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sp.m_strName;
                xeHierarchyV2.List = new List<HeirarchyLabel>();

                HeirarchyLabel xeHierarchyV3 = new HeirarchyLabel();
                xeHierarchyV3.FieldName = xeHierarchyV2.FieldName + "." + sp.m_strName;
                xeHierarchyV3.Label = sp.m_strName;
                xeHierarchyV3.Type = xeHierarchyV2.Type;
                xeHierarchyV2.List.Add(xeHierarchyV3);
                xeHierarchy.List.Add(xeHierarchyV2);
                m_tableHeaderUsed.Add(xeHierarchyV3.FieldName);
               
                m_tableHeader.Add(xeHierarchy);
                m_tableIndex.Add(-1);
            }

            eAnalysisERROR error = eAnalysisERROR.OK;
            // Names containing "ExperimentInfo", plus SampleInfo, Results and the three Immuno
            // names, go to InitSampleOrExperimentInfo. ProbeType and ImmunoProbeType expand per
            // dye, and other child names are ignored.
            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                if ((element.m_strElementName.Contains("ExperimentInfo")) ||
                    (element.m_strElementName == "SampleInfo") ||
                    (element.m_strElementName == "Results") ||
                    (element.m_strElementName == "ImmunoRow") ||
                    (element.m_strElementName == "ImmunoColumn") ||
                    (element.m_strElementName == "ImmunoIntensity"))
                {
                    error = InitSampleOrExperimentInfo(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }


                }
                else if (element.m_strElementName == "ProbeType")
                {
                    error = InitProbeTypes(element, ref m_tableHeader, ref m_tableHeaderUsed, ref m_tableIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "ImmunoProbeType")
                {
                    error = InitImmunoProbeTypes(element, ref m_tableHeader, ref m_tableHeaderUsed, ref m_tableIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
            }
            return (eAnalysisERROR.OK);
        }


        /// <summary>
        /// Builds the summary header the same way as the main table for attributes. Only
        /// ExperimentInfo-like, SampleInfo, Results and ProbeType children are handled; the Immuno
        /// names are ignored here.
        /// </summary>
        private eAnalysisERROR InitSummaryTableViewHeader(CXMLElement xe)
        {
            // Unlike InitTableViewHeader, every list here is cleared and then replaced with a new
            // one, so a caller holding the old list sees it emptied, not refilled.
            if (m_summaryTableHeader != null)
            {
                m_summaryTableHeader.Clear();
            }

            m_summaryTableHeader = new List<HeirarchyLabel>();

            if (m_summaryTableIndex != null)
            {
                m_summaryTableIndex.Clear();
            }
            m_summaryTableIndex = new List<int>();

            if (m_summaryTableHeaderUsed != null)
            {
                m_summaryTableHeaderUsed.Clear();
            }
            m_summaryTableHeaderUsed = new List<string>();


            // Same fixed three-level attribute columns as the main table, with index -1 and Key
            // and RowOrder hidden.
            for (int i = 0; i < xe.m_arAttributes.Count; i++)
            {
                StStringPair sp = (StStringPair)xe.m_arAttributes[i];
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Label = sp.m_strName;
                xeHierarchy.FieldName = sp.m_strName;
                xeHierarchy.Visible = true;
                xeHierarchy.Type = typeof(string);
                if (sp.m_strName == "Key" || sp.m_strName == "RowOrder")
                {
                    xeHierarchy.Visible = false;
                }
                xeHierarchy.List = new List<HeirarchyLabel>();

                HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                xeHierarchyV2.Label = sp.m_strName;
                xeHierarchyV2.Type = xeHierarchy.Type;
                xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sp.m_strName;
                xeHierarchyV2.List = new List<HeirarchyLabel>();

                HeirarchyLabel xeHierarchyV3 = new HeirarchyLabel();
                xeHierarchyV3.FieldName = xeHierarchyV2.FieldName + "." + sp.m_strName;
                m_summaryTableHeaderUsed.Add(xeHierarchyV3.FieldName);
                xeHierarchyV3.Label = sp.m_strName;
                xeHierarchyV3.Type = xeHierarchyV2.Type;
                xeHierarchyV2.List.Add(xeHierarchyV3);
                xeHierarchy.List.Add(xeHierarchyV2);

                m_summaryTableHeader.Add(xeHierarchy);
                m_summaryTableIndex.Add(-1);
            }

            // The first helper error returns at once; attribute columns and earlier children stay
            // in the lists.
            eAnalysisERROR error = eAnalysisERROR.OK;
            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                if ((element.m_strElementName.Contains("ExperimentInfo")) ||
                    (element.m_strElementName == "SampleInfo") ||
                     (element.m_strElementName == "Results"))
                {
                    error = InitSummarySampleOrExperimentInfo(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "ProbeType")
                {
                    error = InitProbeTypes(element, ref m_summaryTableHeader, ref m_summaryTableHeaderUsed, ref m_summaryTableIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
            }
            return (eAnalysisERROR.OK);
        }


        /// <summary>
        /// Mirrors InitSummaryTableViewHeader, but fills the secondary header, index and Used
        /// lists.
        /// </summary>
        private eAnalysisERROR InitSecondaryTableViewHeader(CXMLElement xe)
        {
            if (m_secondaryTableHeader != null)
            {
                m_secondaryTableHeader.Clear();
            }

            m_secondaryTableHeader = new List<HeirarchyLabel>();

            if (m_secondaryTableIndex != null)
            {
                m_secondaryTableIndex.Clear();
            }
            m_secondaryTableIndex = new List<int>();

            if (m_secondaryTableHeaderUsed != null)
            {
                m_secondaryTableHeaderUsed.Clear();
            }
            m_secondaryTableHeaderUsed = new List<string>();


            for (int i = 0; i < xe.m_arAttributes.Count; i++)
            {
                StStringPair sp = (StStringPair)xe.m_arAttributes[i];
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Label = sp.m_strName;
                xeHierarchy.FieldName = sp.m_strName;
                xeHierarchy.Visible = true;
                xeHierarchy.Type = typeof(string);
                if (sp.m_strName == "Key" || sp.m_strName == "RowOrder")
                {
                    xeHierarchy.Visible = false;
                }
                xeHierarchy.List = new List<HeirarchyLabel>();

                HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                xeHierarchyV2.Label = sp.m_strName;
                xeHierarchyV2.Type = xeHierarchy.Type;
                xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sp.m_strName;
                xeHierarchyV2.List = new List<HeirarchyLabel>();

                HeirarchyLabel xeHierarchyV3 = new HeirarchyLabel();
                xeHierarchyV3.FieldName = xeHierarchyV2.FieldName + "." + sp.m_strName;
                m_secondaryTableHeaderUsed.Add(xeHierarchyV3.FieldName);
                xeHierarchyV3.Label = sp.m_strName;
                xeHierarchyV3.Type = xeHierarchyV2.Type;
                xeHierarchyV2.List.Add(xeHierarchyV3);
                xeHierarchy.List.Add(xeHierarchyV2);

                m_secondaryTableHeader.Add(xeHierarchy);
                m_secondaryTableIndex.Add(-1);
            }

            eAnalysisERROR error = eAnalysisERROR.OK;
            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                if ((element.m_strElementName.Contains("ExperimentInfo")) ||
                    (element.m_strElementName == "SampleInfo") ||
                     (element.m_strElementName == "Results"))
                {
                    error = InitSecondarySampleOrExperimentInfo(element);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
                else if (element.m_strElementName == "ProbeType")
                {
                    error = InitProbeTypes(element, ref m_secondaryTableHeader, ref m_secondaryTableHeaderUsed, ref m_secondaryTableIndex);
                    if (error != eAnalysisERROR.OK)
                    {
                        return error;
                    }
                }
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Creates one group label named by the element's DisplayName and passes it to a helper for
        /// every child. The group is appended to m_summaryTableHeader even when none of its
        /// children produced a leaf.
        /// </summary>
        private eAnalysisERROR InitSummarySampleOrExperimentInfo(CXMLElement xe)
        {
            HeirarchyLabel xeDisplayHierarchy = new HeirarchyLabel();
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);
            xeDisplayHierarchy.Label = displayName;
            xeDisplayHierarchy.Visible = true;
            xeDisplayHierarchy.Fixed = true;
            xeDisplayHierarchy.FieldName = displayName;
            xeDisplayHierarchy.Type = typeof(string);
            xeDisplayHierarchy.List = new List<HeirarchyLabel>();

            // Only ProbeType children take the per-probe-type path. Every other child name,
            // including names containing ExperimentInfor or ResultData, reaches the same sample
            // helper.
            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                if (element.m_strElementName.Contains("ExperimentInfor") || element.m_strElementName.Contains("ResultData"))
                {
                    InitSummarySampleOrExperimentInfoSample((CXMLElement)xe[i], ref xeDisplayHierarchy);     // ExperimentInfo, SampleInfo, ResultData
                }
                else if (element.m_strElementName == "ProbeType")
                {
                    InitSummarySampleInfoProbeType((CXMLElement)xe[i], ref xeDisplayHierarchy);             // SampleInfo-->ProbeType
                }
                else
                {
                    InitSummarySampleOrExperimentInfoSample(element, ref xeDisplayHierarchy);     // Results
                }

            }
            m_summaryTableHeader.Add(xeDisplayHierarchy);
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Mirrors InitSummarySampleOrExperimentInfo, but appends the group to
        /// m_secondaryTableHeader.
        /// </summary>
        private eAnalysisERROR InitSecondarySampleOrExperimentInfo(CXMLElement xe)
        {
            HeirarchyLabel xeDisplayHierarchy = new HeirarchyLabel();
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);
            xeDisplayHierarchy.Label = displayName;
            xeDisplayHierarchy.Visible = true;
            xeDisplayHierarchy.Fixed = true;
            xeDisplayHierarchy.FieldName = displayName;
            xeDisplayHierarchy.Type = typeof(string);
            xeDisplayHierarchy.List = new List<HeirarchyLabel>();

            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                if (element.m_strElementName.Contains("ExperimentInfor") || element.m_strElementName.Contains("ResultData"))
                {
                    InitSecondarySampleOrExperimentInfoSample((CXMLElement)xe[i], ref xeDisplayHierarchy);     // ExperimentInfo, SampleInfo, ResultData
                }
                else if (element.m_strElementName == "ProbeType")
                {
                    InitSecondarySampleInfoProbeType((CXMLElement)xe[i], ref xeDisplayHierarchy);             // SampleInfo-->ProbeType
                }
                else
                {
                    InitSecondarySampleOrExperimentInfoSample(element, ref xeDisplayHierarchy);     // Results
                }

            }
            m_secondaryTableHeader.Add(xeDisplayHierarchy);
            return (eAnalysisERROR.OK);
        }


        /// <summary>
        /// Unlike the summary and secondary versions, children whose names match none of the tests
        /// below are ignored. The group is appended to m_tableHeader after its children, so the
        /// group comes after any leaves its helpers already recorded in the Used and Index lists.
        /// </summary>
        private eAnalysisERROR InitSampleOrExperimentInfo(CXMLElement xe)
        {
            string displayName = string.Empty;
            string dataSource = string.Empty;
            
            GetAttributes(xe, ref displayName, ref dataSource);

            HeirarchyLabel xeDisplayHierarchy = new HeirarchyLabel();

            xeDisplayHierarchy.Label = displayName;
            xeDisplayHierarchy.Visible = true;
            xeDisplayHierarchy.Fixed = true;
            xeDisplayHierarchy.FieldName = displayName;
            xeDisplayHierarchy.Type = typeof(string);
            xeDisplayHierarchy.List = new List<HeirarchyLabel>();

            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                if (element.m_strElementName.Contains("ExperimentInfor"))
                {
                    InitSampleOrExperimentInfoSample((CXMLElement)xe[i], ref xeDisplayHierarchy);
                }
                else if (element.m_strElementName == "ProbeType")
                {
                    InitSampleInfoProbeType((CXMLElement)xe[i], ref xeDisplayHierarchy);             // SampleInfo-->ProbeType
                }
                else if (element.m_strElementName == "Sample" || element.m_strElementName.Contains("ResultData"))
                {
                    InitSampleOrExperimentInfoSample((CXMLElement)xe[i], ref xeDisplayHierarchy);     // Results
                }
                else if ((element.m_strElementName == "Columns") || (element.m_strElementName == "Rows"))
                {
                    InitSampleOrExperimentInfoSample((CXMLElement)xe[i], ref xeDisplayHierarchy);     // c# Immuno
                }
            }
            // The group is added even when its children produced no leaves.
            m_tableHeader.Add(xeDisplayHierarchy);

            return (eAnalysisERROR.OK);


        }

        /// <summary>
        /// Adds one second-level label under lbOut and fills it with third-level leaves, one per
        /// child per pass. Each kept leaf appends one index and one FieldName to the summary lists.
        /// </summary>
        private eAnalysisERROR InitSummarySampleOrExperimentInfoSample(CXMLElement xe, ref HeirarchyLabel lbOut)
        {
            HeirarchyLabel xeHierarchy = new HeirarchyLabel();
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            xeHierarchy.Label = displayName;
            xeHierarchy.Visible = true;
            xeHierarchy.FieldName = lbOut.Label + "." + displayName;
            xeHierarchy.Type = typeof(string);
            xeHierarchy.List = new List<HeirarchyLabel>();
            bool bSave = false;

            for (int ik = 0; ik < xe.Count; ik++)
            {
                CXMLElement element = (CXMLElement)xe[ik];
                int nStart = 0;
                int nEnd = 0;
                // A ProbeType child is matched without regard to case and makes one pass per entry
                // of probeTypeArray, with j running from 1 to the array length. Any other child
                // makes a single pass with j 0; an array of length 2 gives j values 1 and 2.
                if (string.Compare(element.m_strElementName, "ProbeType", true) == 0)
                {
                    nStart = 1;
                    nEnd = m_fw.m_chipRun.probeTypeArray.Length;
                }

                for (int j = nStart; j <= nEnd; j++)
                {
                    string sShow = "";
                    string sSource = "";
                    int iD = -1;
                    GetAttributes((CXMLElement)xe[ik], ref sShow, ref sSource);
                    Type tt = typeof(string);
                    // j is the index given to IsDataObjectAvailable. A leaf is kept only when data
                    // is reported there and the AppCheckData rules allow it.
                    GetTypeFromDataObjectName(sSource, ref tt, ref bSave, ref iD, j);
                    if (bSave == true)
                    {
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        xeHierarchyV2.List = new List<HeirarchyLabel>();
                        xeHierarchyV2.Type = tt;
                        GetAttributes(element, ref sShow, ref sSource);
                        // Example: for group "Sample Info", second level "Results" and child
                        // DisplayName "Mean TBD", a pass with j 0 gives FieldName "Sample
                        // Info.Results.Mean TBD". With j 1 and probeTypeArray[0] named "PT1", the
                        // FieldName is "Sample Info.Results.PT1" and the label is "Mean PT1".
                        if (j == 0)
                        {
                            xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sShow;
                            xeHierarchyV2.Label = sShow;
                        }
                        else
                        {
                            xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + ((Element)m_fw.m_chipRun.probeTypeArray[j - 1]).Name;
                            xeHierarchyV2.Label = sShow.Replace("TBD", ((Element)m_fw.m_chipRun.probeTypeArray[j - 1]).Name);
                        }


                        xeHierarchy.List.Add(xeHierarchyV2);
                        // Index and FieldName are appended together, once per kept leaf, which
                        // keeps the summary lists parallel.
                        m_summaryTableIndex.Add(iD);
                        m_summaryTableHeaderUsed.Add(xeHierarchyV2.FieldName);
                    }
                }

            }
            // The second-level label is attached only when its Count is above zero, so empty
            // groups are dropped from the summary tree.
            if ((xeHierarchy.Count > 0))
                lbOut.List.Add(xeHierarchy);
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Mirrors InitSummarySampleOrExperimentInfoSample, but writes to the secondary index and
        /// Used lists.
        /// </summary>
        private eAnalysisERROR InitSecondarySampleOrExperimentInfoSample(CXMLElement xe, ref HeirarchyLabel lbOut)
        {
            HeirarchyLabel xeHierarchy = new HeirarchyLabel();
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            xeHierarchy.Label = displayName;
            xeHierarchy.Visible = true;
            xeHierarchy.FieldName = lbOut.Label + "." + displayName;
            xeHierarchy.Type = typeof(string);
            xeHierarchy.List = new List<HeirarchyLabel>();
            bool bSave = false;

            for (int ik = 0; ik < xe.Count; ik++)
            {
                CXMLElement element = (CXMLElement)xe[ik];
                int nStart = 0;
                int nEnd = 0;
                if (string.Compare(element.m_strElementName, "ProbeType", true) == 0)
                {
                    nStart = 1;
                    nEnd = m_fw.m_chipRun.probeTypeArray.Length;
                }

                for (int j = nStart; j <= nEnd; j++)
                {
                    string sShow = "";
                    string sSource = "";
                    int iD = -1;
                    GetAttributes((CXMLElement)xe[ik], ref sShow, ref sSource);
                    HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                    Type tt = typeof(string);
                    GetTypeFromDataObjectName(sSource, ref tt, ref bSave, ref iD, j);
                    if (bSave == true)
                    {
                        xeHierarchyV2.List = new List<HeirarchyLabel>();
                        GetAttributes(element, ref sShow, ref sSource);
                        xeHierarchyV2.Type = tt;
                        if (j == 0)
                        {
                            xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sShow;
                            xeHierarchyV2.Label = sShow;
                        }
                        else
                        {
                            xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + ((Element)m_fw.m_chipRun.probeTypeArray[j - 1]).Name;
                            xeHierarchyV2.Label = sShow.Replace("TBD", ((Element)m_fw.m_chipRun.probeTypeArray[j - 1]).Name);
                        }

                        xeHierarchy.List.Add(xeHierarchyV2);
                        m_secondaryTableIndex.Add(iD);
                        m_secondaryTableHeaderUsed.Add(xeHierarchyV2.FieldName);
                    }
                }

            }
            // Unlike the summary variant, the second-level label is attached even when no leaf was
            // kept.
            lbOut.List.Add(xeHierarchy);
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Main-table version of the sample helper: same passes and FieldName rules as the summary
        /// variant, writing to m_tableIndex and m_tableHeaderUsed. The second-level label is always
        /// attached.
        /// </summary>
        private eAnalysisERROR InitSampleOrExperimentInfoSample(CXMLElement xe, ref HeirarchyLabel lbOut)
        {
            HeirarchyLabel xeHierarchy = new HeirarchyLabel();
            string displayName = string.Empty;
            string dataSource = string.Empty;
            GetAttributes(xe, ref displayName, ref dataSource);

            xeHierarchy.Label = displayName;
            xeHierarchy.Visible = true;
            xeHierarchy.FieldName = lbOut.Label + "." + displayName;
            xeHierarchy.Type = typeof(string);
            xeHierarchy.List = new List<HeirarchyLabel>();
            bool bSave = false;

            for (int ik = 0; ik < xe.Count; ik++)
            {
                CXMLElement element = (CXMLElement)xe[ik];
                int nStart = 0;
                int nEnd = 0;
                if (string.Compare(element.m_strElementName, "ProbeType", true) == 0)
                {
                    nStart = 1;
                    nEnd = m_fw.m_chipRun.probeTypeArray.Length;
                }

                for (int j = nStart; j <= nEnd; j++)
                {
                    string sShow = string.Empty;
                    string sSource = string.Empty;
                    int iD = -1;
                    Type tt = typeof(string);
                    GetAttributes(element, ref sShow, ref sSource);
                    GetTypeFromDataObjectName(sSource, ref tt, ref bSave, ref iD, j);
                    if (bSave == true)
                    {
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        xeHierarchyV2.List = new List<HeirarchyLabel>();

                        xeHierarchyV2.Type = tt;
                        if (j == 0)
                        {
                            xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sShow;
                            xeHierarchyV2.Label = sShow;
                        }
                        else
                        {
                            xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + ((Element)m_fw.m_chipRun.probeTypeArray[j - 1]).Name;
                            xeHierarchyV2.Label = sShow.Replace("TBD", ((Element)m_fw.m_chipRun.probeTypeArray[j - 1]).Name);
                        }

                        xeHierarchy.List.Add(xeHierarchyV2);
                        m_tableIndex.Add(iD);
                        m_tableHeaderUsed.Add(xeHierarchyV2.FieldName);
                    }
                }

            }
            lbOut.List.Add(xeHierarchy);
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// For each dye index from 1 to NumColors - 1, creates a label named after that probe type.
        /// Each child with available data adds a leaf under it. Example: lbOut "Sample Info", probe
        /// type "PT1" and child DisplayName "Ct" give FieldName "Sample Info.PT1.Ct", which
        /// InitSummaryTableProbeTypeIndex later maps back to dye index 1.
        /// </summary>
        private eAnalysisERROR InitSummarySampleInfoProbeType(CXMLElement xe, ref HeirarchyLabel lbOut)
        {
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            bool bSave = false;

            // foreach probe type
            for (int i = 1; i < m_fw.NumColors; i++)
            {
                string ptName = m_fw.ChipRunObject.GetProbeTypeNameFromDyeName(m_fw.DyeNames[i]);
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Visible = true;
                xeHierarchy.Type = typeof(string);
                xeHierarchy.List = new List<HeirarchyLabel>();
                xeHierarchy.Label = ptName;
                xeHierarchy.FieldName = lbOut.Label + "." + ptName;

                for (int k = 0; k < xe.Count; k++)
                {
                    CXMLElement element = (CXMLElement)xe[k];
                    string sShow = "";
                    string sSource = "";
                    int iD = -1;
                    GetAttributes((CXMLElement)xe[k], ref sShow, ref sSource);
                    HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                    Type tt = typeof(string);

                    // The dye index i is passed to the availability check, so a child may appear
                    // under one probe type and not another.
                    GetTypeFromDataObjectName(sSource, ref tt, ref bSave, ref iD, i);
                    if (bSave == true)
                    {
                        GetAttributes(element, ref sShow, ref sSource);
                        xeHierarchyV2.Type = tt;
                        xeHierarchyV2.Label = sShow;
                        xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sShow;

                        xeHierarchy.List.Add(xeHierarchyV2);
                        m_summaryTableIndex.Add(iD);
                        m_summaryTableHeaderUsed.Add(xeHierarchyV2.FieldName);
                    }
                }
                // Probe-type labels with no leaves are dropped from the summary tree.
                if (xeHierarchy.Count > 0)
                    lbOut.List.Add(xeHierarchy);
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Mirrors InitSummarySampleInfoProbeType for the secondary lists, but attaches each
        /// probe-type label even when it has no leaves.
        /// </summary>
        private eAnalysisERROR InitSecondarySampleInfoProbeType(CXMLElement xe, ref HeirarchyLabel lbOut)
        {
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            bool bSave = false;

            // foreach probe type
            for (int i = 1; i < m_fw.NumColors; i++)
            {
                string ptName = m_fw.ChipRunObject.GetProbeTypeNameFromDyeName(m_fw.DyeNames[i]);
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Visible = true;
                xeHierarchy.Type = typeof(string);
                xeHierarchy.List = new List<HeirarchyLabel>();
                xeHierarchy.Label = ptName;
                xeHierarchy.FieldName = lbOut.Label + "." + ptName;

                for (int k = 0; k < xe.Count; k++)
                {
                    CXMLElement element = (CXMLElement)xe[k];
                    string sShow = "";
                    string sSource = "";
                    int iD = -1;
                    GetAttributes((CXMLElement)xe[k], ref sShow, ref sSource);
                    HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                    Type tt = typeof(string);

                    GetTypeFromDataObjectName(sSource, ref tt, ref bSave, ref iD, i);
                    if (bSave == true)
                    {
                        GetAttributes(element, ref sShow, ref sSource);
                        xeHierarchyV2.Type = tt;
                        xeHierarchyV2.Label = sShow;
                        xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sShow;

                        xeHierarchy.List.Add(xeHierarchyV2);
                        m_secondaryTableIndex.Add(iD);
                        m_secondaryTableHeaderUsed.Add(xeHierarchyV2.FieldName);
                    }
                }
                lbOut.List.Add(xeHierarchy);
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Main-table version of the probe-type helper, writing to m_tableIndex and
        /// m_tableHeaderUsed and attaching every probe-type label, empty or not.
        /// </summary>
        private eAnalysisERROR InitSampleInfoProbeType(CXMLElement xe, ref HeirarchyLabel lbOut)
        {
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            bool bSave = false;

            // foreach probe type
            for (int i = 1; i < m_fw.NumColors; i++)
            {
                string ptName = m_fw.ChipRunObject.GetProbeTypeNameFromDyeName(m_fw.DyeNames[i]);
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Visible = true;
                xeHierarchy.Type = typeof(string);
                xeHierarchy.List = new List<HeirarchyLabel>();
                xeHierarchy.Label = ptName;
                xeHierarchy.FieldName = lbOut.Label + "." + ptName;


                for (int k = 0; k < xe.Count; k++)
                {
                    CXMLElement element = (CXMLElement)xe[k];
                    string sShow = "";
                    string sSource = "";
                    int iD = -1;
                    GetAttributes((CXMLElement)xe[k], ref sShow, ref sSource);
                    HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                    Type tt = typeof(string);

                    GetTypeFromDataObjectName(sSource, ref tt, ref bSave, ref iD, i);
                    if (bSave == true)
                    {
                        GetAttributes(element, ref sShow, ref sSource);
                        xeHierarchyV2.Type = tt;
                        xeHierarchyV2.Label = sShow;
                        xeHierarchyV2.FieldName = xeHierarchy.FieldName + "." + sShow;

                        xeHierarchy.List.Add(xeHierarchyV2);
                        m_tableIndex.Add(iD);
                        m_tableHeaderUsed.Add(xeHierarchyV2.FieldName);
                    }
                }
                lbOut.List.Add(xeHierarchy);
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Heatmap children are routed by name without regard to case: ProbeType and
        /// ImmunoProbeType expand per dye, and anything else goes to InitNoneProbeTypes.
        /// </summary>
        private eAnalysisERROR InitHeatMapLabels(CXMLElement xe, ref List<HeirarchyLabel> lsHeader, ref List<string> lsUsed, ref List<int> lsIndex)
        {
            if (string.Compare(xe.m_strElementName, "ProbeType", true) == 0)
            {
                return InitProbeTypes(xe, ref lsHeader, ref lsUsed, ref lsIndex);
            }
            else if (string.Compare(xe.m_strElementName, "ImmunoProbeType", true) == 0)
            {
                return InitImmunoProbeTypes(xe, ref lsHeader, ref lsUsed, ref lsIndex);
            }
            else
            {
                return InitNoneProbeTypes(xe, ref lsHeader, ref lsUsed, ref lsIndex);
            }
        }

        /// <summary>
        /// Like InitProbeTypes, but starts at dye index 0 and names each top label after the dye
        /// itself, not after a probe type. Melting-curve call labels get no special handling here.
        /// With NumColors 3, dyes 0, 1 and 2 are each tried, and a dye without any kept leaf adds
        /// no top label.
        /// </summary>
        private eAnalysisERROR InitImmunoProbeTypes(CXMLElement xe, ref List<HeirarchyLabel> lsHeader, ref List<string> lsUsed, ref List<int> lsIndex)
        {
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            bool bSave = false;
            Int32 iNumColors = m_fw.NumColors;

            for (Int32 ii = 0; iNumColors > ii; ii++)
            {
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Label = m_fw.DyeNames[ii];
                xeHierarchy.FieldName = m_fw.DyeNames[ii];
                xeHierarchy.List = new List<HeirarchyLabel>();

                for (int k = 0; k < xe.Count; k++)
                {
                    CXMLElement element = (CXMLElement)xe[k];
                    GetAttributes(element, ref displayName, ref dataSource);

                    // A child without children becomes a three-level leaf, dye.display.display. A
                    // child with children becomes a group whose leaves are dye.group.childDisplay.
                    if (element.Count == 0)
                    {
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        Type tt = typeof(string);
                        int iD = -1;
                        GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, ii);
                        if (bSave == true)
                        {
                            xeHierarchyV2.Label = displayName;
                            xeHierarchyV2.Type = tt;
                            xeHierarchyV2.FieldName = m_fw.DyeNames[ii] + "." + displayName;
                            xeHierarchyV2.List = new List<HeirarchyLabel>();

                            HeirarchyLabel hl = new HeirarchyLabel();
                            hl.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                            hl.Type = xeHierarchyV2.Type;
                            hl.Label = displayName;
                            xeHierarchyV2.List.Add(hl);

                            xeHierarchy.List.Add(xeHierarchyV2);
                            lsIndex.Add(iD);
                            lsUsed.Add(hl.FieldName);
                        }
                    }
                    else
                    {
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        xeHierarchyV2.Label = displayName;
                        xeHierarchyV2.FieldName = m_fw.DyeNames[ii] + "." + displayName;
                        xeHierarchyV2.List = new List<HeirarchyLabel>();
                        for (int l = 0; l < element.Count; l++)
                        {
                            CXMLElement element1 = (CXMLElement)element[l];
                            GetAttributes(element1, ref displayName, ref dataSource);
                            HeirarchyLabel xeHierarchyV3 = new HeirarchyLabel();
                            Type tt = typeof(string);
                            int iD = -1;

                            // A ColorMapping child skips the data lookup: its label becomes the
                            // DataSource value and it is kept with type String and index -1.
                            if (displayName == "ColorMapping")
                            {
                                bSave = true;
                                displayName = dataSource;
                            }
                            else
                            {
                                GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, ii);
                            }
                            if (bSave == true)
                            {
                                xeHierarchyV3.Type = tt;
                                xeHierarchyV3.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                                xeHierarchyV3.Label = displayName;
                                xeHierarchyV2.List.Add(xeHierarchyV3);
                                xeHierarchyV2.Type = xeHierarchyV3.Type;
                                lsUsed.Add(xeHierarchyV3.FieldName);
                                lsIndex.Add(iD);
                            }
                        }
                        // Groups that kept no leaves are dropped.
                        if ((xeHierarchyV2.List.Count > 0))
                        {
                            xeHierarchy.List.Add(xeHierarchyV2);
                        }
                    }
                }
                if ((xeHierarchy.List.Count > 0))
                {
                    lsHeader.Add(xeHierarchy);
                }
            }

            return (eAnalysisERROR.OK);
        }

        private eAnalysisERROR InitImmunoHeatMapProbeTypes(CXMLElement xe, ref List<HeirarchyLabel> lsHeader, ref List<string> lsUsed, ref List<int> lsIndex)
        {
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            bool bSave = false;
            Int32 iNumColors = m_fw.NumColors;

            for (Int32 ii = 0; iNumColors > ii; ii++)
            {
                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                string probeTypeName = m_fw.ChipRunObject.GetProbeTypeNameFromDyeName(m_fw.DyeNames[ii]);
                xeHierarchy.Label = probeTypeName;
                xeHierarchy.FieldName = probeTypeName;
                xeHierarchy.List = new List<HeirarchyLabel>();

                for (int k = 0; k < xe.Count; k++)
                {
                    CXMLElement element = (CXMLElement)xe[k];
                    GetAttributes(element, ref displayName, ref dataSource);

                    if (element.Count == 0)
                    {
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        Type tt = typeof(string);
                        int iD = -1;
                        GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, ii);
                        if (bSave == true)
                        {
                            xeHierarchyV2.Label = displayName;
                            xeHierarchyV2.Type = tt;
                            xeHierarchyV2.FieldName = probeTypeName + "." + displayName;
                            xeHierarchyV2.List = new List<HeirarchyLabel>();

                            HeirarchyLabel hl = new HeirarchyLabel();
                            hl.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                            hl.Type = xeHierarchyV2.Type;
                            hl.Label = displayName;
                            xeHierarchyV2.List.Add(hl);

                            xeHierarchy.List.Add(xeHierarchyV2);
                            lsIndex.Add(iD);
                            lsUsed.Add(hl.FieldName);
                        }
                    }
                    else
                    {
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        xeHierarchyV2.Label = displayName;
                        xeHierarchyV2.FieldName = probeTypeName + "." + displayName;
                        xeHierarchyV2.List = new List<HeirarchyLabel>();
                        for (int l = 0; l < element.Count; l++)
                        {
                            CXMLElement element1 = (CXMLElement)element[l];
                            GetAttributes(element1, ref displayName, ref dataSource);
                            HeirarchyLabel xeHierarchyV3 = new HeirarchyLabel();
                            Type tt = typeof(string);
                            int iD = -1;

                            if (displayName == "ColorMapping")
                            {
                                bSave = true;
                                displayName = dataSource;
                            }
                            else
                            {
                                GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, ii);
                            }
                            if (bSave == true)
                            {
                                xeHierarchyV3.Type = tt;
                                xeHierarchyV3.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                                xeHierarchyV3.Label = displayName;
                                xeHierarchyV2.List.Add(xeHierarchyV3);
                                xeHierarchyV2.Type = xeHierarchyV3.Type;
                                lsUsed.Add(xeHierarchyV3.FieldName);
                                lsIndex.Add(iD);
                            }
                        }
                        if ((xeHierarchyV2.List.Count > 0))
                        {
                            xeHierarchy.List.Add(xeHierarchyV2);
                        }
                    }
                }
                if ((xeHierarchy.List.Count > 0))
                {
                    lsHeader.Add(xeHierarchy);
                }
            }

            return (eAnalysisERROR.OK);
        }

       
        /// <summary>
        /// Matches "# of [Type" followed by one or two digits and "]" anywhere in the label, so "#
        /// of [Type3]" and "# of [Type12]" match while "# of [Type123]" does not.
        /// </summary>
        private bool IsMeltingCurveCallTypeLabel(string label)
        {
            string pa = @"# of \[Type\d\d?]";
            return Regex.IsMatch(label, pa);
        }

        /// <summary>
        /// Returns the call-type name for a "# of [TypeN]" label, the skip token when N is above
        /// the number of call types, or an empty string when the run's application data is not
        /// melting-curve data or the lookup throws.
        /// </summary>
        private string GetMeltingCurveCallTypeLabel(string label)
        {
            string lbCall = string.Empty;

            // the label should be: # of [Type##]
            MeltingCurveAppData mcd = m_fw.m_chipRun.ApplicationData as MeltingCurveAppData;
            if (mcd != null)
            {
                MeltingCurveAnalysis mca = mcd.GetAnalysisObject();
                int nCallTypes = mca.CallSetup.NumberOfCallTypes;

                // we know the suffix index is 10, 
                int sccTypeIndex = 10;
                // The digits start at index 10 only when the label begins with "# of [Type".
                // Example: for "# of [Type3]", ']' is at 11, so the length is 1 and the number is
                // 3. With four call types this returns CallTypeName(2); with two it returns the
                // skip token.
                int nPos = label.IndexOf(']');
                int nLen = (nPos - sccTypeIndex);
                string sNameValue = label.Substring(sccTypeIndex, nLen);
                Int32 i = 0;
                try
                {
                    i = Convert.ToInt32(sNameValue);
                    if (i > nCallTypes)
                    {
                        return CPresentation.skipToken;
                    }
                    Int32 ix = i - 1;
                    lbCall = mca.CallSetup.CallTypeName(ix);
                        
                }
                catch
                {
                    return string.Empty;
                }
            }
            return lbCall;
        }

        /// <summary>
        /// replace the token of "# of [Type1]" to be "Spec" etc.
        /// </summary>
        private bool ReplaceOrSkipMeltingCurveCallLabel(string lbName, Type tt, Int32 iDataIndex,
                                    HeirarchyLabel lb, HeirarchyLabel lb2, HeirarchyLabel lb3, 
                                    ref List<string> lsUsed, ref List<Int32> lsIndex)
        {
            // Returns true when the caller must not add the label itself: either a leaf named
            // after the call type was added here, or the label is to be dropped. It returns false
            // when the label does not match or no call-type name could be found, and the caller
            // then adds the label under its own name.
            bool bSkip = false;
            bool bMatch = IsMeltingCurveCallTypeLabel( lbName);
            if (bMatch)
            {
                string sCalled = GetMeltingCurveCallTypeLabel(lbName);
                if (!string.IsNullOrEmpty(sCalled))
                {
                    // For the skip token nothing is added, so that column and its index disappear
                    // from every list.
                    if (sCalled != CPresentation.skipToken)
                    {
                        // The leaf is named after the call type and hangs under lb2. Its FieldName
                        // is built from the second-level label lb2, giving three levels, for
                        // example "PT1.Calls.Spec".
                        lb3.Type = tt;
                        lb3.Label = sCalled;
                        lb3.FieldName = lb2.FieldName + "." + sCalled;
                        lb2.List.Add(lb3);
                        lb2.Type = lb3.Type;
                        lsUsed.Add(lb3.FieldName);                        
                        lsIndex.Add(iDataIndex);
                    }
                    // even though the lb3 not replaced, for this label, we are done its process
                    bSkip = true;
                }
            }
            return bSkip;
        }

        /// <summary>
        /// For each dye index from 1 to NumColors - 1, builds a top label named after the probe
        /// type and adds one entry per child element. A leaf child becomes three levels,
        /// ptName.display.display; a child with children becomes a group,
        /// ptName.group.childDisplay. Probe types that keep no leaf are left out of lsHeader.
        /// </summary>
        private eAnalysisERROR InitProbeTypes(CXMLElement xe, ref List<HeirarchyLabel> lsHeader, ref List<string> lsUsed, ref List<int> lsIndex)
        {
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            bool bSave = false;



            // foreach probe type
            for (int i = 1; i < m_fw.NumColors; i++)
            {
                // Dye index 0 is skipped, so a run with NumColors 1 adds nothing.
                string ptName = m_fw.ChipRunObject.GetProbeTypeNameFromDyeName(m_fw.DyeNames[i]);

                HeirarchyLabel xeHierarchy = new HeirarchyLabel();
                xeHierarchy.Label = ptName;
                xeHierarchy.FieldName = ptName;
                xeHierarchy.List = new List<HeirarchyLabel>();

                for (int k = 0; k < xe.Count; k++)
                {
                    CXMLElement element = (CXMLElement)xe[k];
                    GetAttributes(element, ref displayName, ref dataSource);

                    if (element.Count == 0)
                    {
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        Type tt = typeof(string);
                        int iD = -1;
                        GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, i);
                        if (bSave == true)
                        {
                            
                            xeHierarchyV2.Label = displayName;
                            xeHierarchyV2.Type = tt;
                            // Example: probe type "PT1" and a leaf child DisplayName "Ct" give
                            // FieldName "PT1.Ct", and the stored leaf is "PT1.Ct.Ct". Repeating
                            // the name keeps leaves on the third level, where InitTableTypeUsed
                            // looks for them.
                            xeHierarchyV2.FieldName = ptName + "." + displayName;
                            xeHierarchyV2.List = new List<HeirarchyLabel>();
                            
                            HeirarchyLabel hl = new HeirarchyLabel();
                            hl.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                            hl.Type = xeHierarchyV2.Type;
                            hl.Label = displayName;
                            xeHierarchyV2.List.Add(hl);

                            xeHierarchy.List.Add(xeHierarchyV2);
                            lsIndex.Add(iD);
                            lsUsed.Add(hl.FieldName);
                        }
                    }
                    else
                    {
                        #region MultipleAttribute
                        // Group branch: a second-level label for the child, filled with its own
                        // children as third-level leaves.
                        HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                        xeHierarchyV2.Label = displayName;
                        xeHierarchyV2.FieldName = ptName + "." + displayName;
                        xeHierarchyV2.List = new List<HeirarchyLabel>();
                        for (int l = 0; l < element.Count; l++)
                        {
                            CXMLElement element1 = (CXMLElement)element[l];
                            GetAttributes(element1, ref displayName, ref dataSource);
                            HeirarchyLabel xeHierarchyV3 = new HeirarchyLabel();
                            Type tt = typeof(string);
                            int iD = -1;

                            // A ColorMapping entry is always kept with type String and index -1,
                            // and its label is taken from the DataSource value.
                            if (displayName == "ColorMapping")
                            {
                                bSave = true;
                                displayName = dataSource;
                            }
                            else
                            {
                                GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, i);
                            }
                            if (bSave == true)
                            {
                            
                                // in cases of label data type depends of call label, then utilize the call label
                                bool bSkip = ReplaceOrSkipMeltingCurveCallLabel(displayName, tt, iD, xeHierarchy, xeHierarchyV2, xeHierarchyV3,
                                                    ref lsUsed, ref lsIndex);
                                // A call-type label handled above has already appended its
                                // FieldName and index, or was dropped; adding it again here would
                                // push a second entry and break the parallel lists.
                                if (!bSkip)
                                {
                                    xeHierarchyV3.Type = tt;
                                    xeHierarchyV3.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                                    xeHierarchyV3.Label = displayName;
                                    xeHierarchyV2.List.Add(xeHierarchyV3);

                                    // The group's type follows its most recently added leaf.
                                    xeHierarchyV2.Type = xeHierarchyV3.Type;
                                    lsUsed.Add(xeHierarchyV3.FieldName);
                                    lsIndex.Add(iD);
                                }
                            }

                        }
                        // Groups that kept no leaves are dropped, so no empty second level reaches
                        // the header.
                        if ((xeHierarchyV2.List.Count > 0))
                        {
                            xeHierarchy.List.Add(xeHierarchyV2);
                        }
                        #endregion //MultipleAttribute
                    }
                }
                if ((xeHierarchy.List.Count > 0))
                {
                    lsHeader.Add(xeHierarchy);
                }
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Builds one top label for a non-probe-type heatmap element, named after the element with
        /// its DisplayName as FieldName. Child FieldNames are not prefixed by a probe type: a leaf
        /// "Tm" gives "Tm.Tm", and a group "Peaks" with child "Tm" gives "Peaks.Tm".
        /// </summary>
        private eAnalysisERROR InitNoneProbeTypes(CXMLElement xe, ref List<HeirarchyLabel> lsHeader, ref List<string> lsUsed, ref List<int> lsIndex)
        {
            string displayName = "";
            string dataSource = "";
            GetAttributes(xe, ref displayName, ref dataSource);

            bool bSave = false;


            HeirarchyLabel xeHierarchy = new HeirarchyLabel();
            xeHierarchy.Label = xe.m_strElementName;
            xeHierarchy.FieldName = displayName;
            xeHierarchy.List = new List<HeirarchyLabel>();

            for (int k = 0; k < xe.Count; k++)
            {
                CXMLElement element = (CXMLElement)xe[k];
                GetAttributes(element, ref displayName, ref dataSource);

                if (element.Count == 0)
                {
                    HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                    Type tt = typeof(string);
                    int iD = -1;
                    // Availability is checked with index 0, since these columns are not per probe
                    // type.
                    GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, 0);
                    if (bSave == true)
                    {
                        xeHierarchyV2.Label = displayName;
                        xeHierarchyV2.Type = tt;
                        xeHierarchyV2.FieldName = displayName;
                        xeHierarchyV2.List = new List<HeirarchyLabel>();

                        HeirarchyLabel hl = new HeirarchyLabel();
                        hl.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                        hl.Type = xeHierarchyV2.Type;
                        hl.Label = displayName;
                        xeHierarchyV2.List.Add(hl);

                        xeHierarchy.List.Add(xeHierarchyV2);
                        lsIndex.Add(iD);
                        lsUsed.Add(hl.FieldName);
                    }
                }
                else
                {
                    HeirarchyLabel xeHierarchyV2 = new HeirarchyLabel();
                    xeHierarchyV2.Label = displayName;
                    xeHierarchyV2.FieldName = displayName;
                    xeHierarchyV2.List = new List<HeirarchyLabel>();
                    for (int l = 0; l < element.Count; l++)
                    {
                        CXMLElement element1 = (CXMLElement)element[l];
                        GetAttributes(element1, ref displayName, ref dataSource);
                        HeirarchyLabel xeHierarchyV3 = new HeirarchyLabel();
                        Type tt = typeof(string);
                        int iD = -1;

                        if (displayName == "ColorMapping")
                        {
                            bSave = true;
                            displayName = dataSource;
                        }
                        else
                        {
                            GetTypeFromDataObjectName(dataSource, ref tt, ref bSave, ref iD, 0);
                        }
                        if (bSave == true)
                        {
                            xeHierarchyV3.Type = tt;
                            xeHierarchyV3.FieldName = xeHierarchyV2.FieldName + "." + displayName;
                            xeHierarchyV3.Label = displayName;
                            xeHierarchyV2.List.Add(xeHierarchyV3);
                            xeHierarchyV2.Type = xeHierarchyV3.Type;
                            lsUsed.Add(xeHierarchyV3.FieldName);
                            lsIndex.Add(iD);
                        }
                    }
                    if ((xeHierarchyV2.List.Count > 0))
                    {
                        xeHierarchy.List.Add(xeHierarchyV2);
                    }
                }
            }
            if ((xeHierarchy.List.Count > 0))
            {
                lsHeader.Add(xeHierarchy);
            }

            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Lists are cleared and then replaced with new ones. Each child element is routed through
        /// InitHeatMapLabels, which appends to the three heatmap lists in step.
        /// </summary>
        private eAnalysisERROR InitHeatmapViewHeader(CXMLElement xe)
        {
            if (m_heatmapHeader != null)
            {
                m_heatmapHeader.Clear();
            }

            m_heatmapHeader = new List<HeirarchyLabel>();

            if (m_heatmapIndex != null)
            {
                m_heatmapIndex.Clear();
            }
            m_heatmapIndex = new List<int>();

            if (m_heatmapHeaderUsed != null)
            {
                m_heatmapHeaderUsed.Clear();
            }
            m_heatmapHeaderUsed = new List<string>();

            // Builder results are not checked, so one child's outcome does not stop the remaining
            // children.
            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                InitHeatMapLabels(element, ref m_heatmapHeader, ref m_heatmapHeaderUsed, ref m_heatmapIndex);
            }
            return (eAnalysisERROR.OK);

        }

        /// <summary>
        /// Builds a flat list: each child whose data is available for index 1 gives one label. The
        /// label keeps the full DataSource string, including any "::" suffix, as FieldName, and
        /// m_blockDataHeaderUsed stores the display name.
        /// </summary>
        private eAnalysisERROR InitBlockDataViewHeader(CXMLElement xe)
        {
            if (m_blockDataHeader != null)
            {
                m_blockDataHeader.Clear();
            }

            m_blockDataHeader = new List<HeirarchyLabel>();

            if (m_blockDataHeaderUsed != null)
            {
                m_blockDataHeaderUsed.Clear();
            }
            m_blockDataHeaderUsed = new List<string>();
            if (m_blockDataIndex != null)
            {
                m_blockDataIndex.Clear();
            }
            m_blockDataIndex = new List<int>();

            // default for block data view
            string displayName = "";
            string dataSource = "";
            bool savt = false;
            Type tp = typeof(string);
            int idx = -1;

            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                GetAttributes(element, ref displayName, ref dataSource);

                HeirarchyLabel xe_dataDisplayHierarchy = new HeirarchyLabel();

                // tp, savt and idx are shared across iterations, but GetTypeFromDataObjectName
                // resets them on each call, so a child never inherits the previous child's result.
                GetTypeFromDataObjectName(dataSource, ref tp, ref savt, ref idx, 1);
                if (savt == true)
                {
                    xe_dataDisplayHierarchy.Type = tp;
                    xe_dataDisplayHierarchy.Label = displayName;
                    xe_dataDisplayHierarchy.FieldName = dataSource;
                    m_blockDataIndex.Add(idx);
                    m_blockDataHeaderUsed.Add(displayName);

                    m_blockDataHeader.Add(xe_dataDisplayHierarchy);
                }
            }
            return (eAnalysisERROR.OK);

        }

        /// <summary>
        /// Flat like InitBlockDataViewHeader, but the FieldName drops everything from the first
        /// "::" on. DataSource "Ct::double" gives FieldName "Ct" and type double, while
        /// m_dataHeaderUsed stores the display name.
        /// </summary>
        private eAnalysisERROR InitDataViewHeader(CXMLElement xe)
        {
            if (m_dataHeader != null)
            {
                m_dataHeader.Clear();
            }

            m_dataHeader = new List<HeirarchyLabel>();

            if (m_dataHeaderUsed != null)
            {
                m_dataHeaderUsed.Clear();
            }
            m_dataHeaderUsed = new List<string>();
            if (m_dataIndex != null)
            {
                m_dataIndex.Clear();
            }
            m_dataIndex = new List<int>();

            // default for data view
            string displayName = "";
            string dataSource = "";
            bool savt = false;
            Type tp = typeof(string);
            int idx = -1;

            for (int i = 0; i < xe.Count; i++)
            {
                CXMLElement element = (CXMLElement)xe[i];
                GetAttributes(element, ref displayName, ref dataSource);

                HeirarchyLabel xe_dataDisplayHierarchy = new HeirarchyLabel();

                GetTypeFromDataObjectName(dataSource, ref tp, ref savt, ref idx, 1);
                if (savt == true)
                {
                    xe_dataDisplayHierarchy.Type = tp;
                    xe_dataDisplayHierarchy.Label = displayName;
                    if (dataSource.Contains("::"))
                    {
                        string[] dataSourceToken = dataSource.Split(new string[] { "::" }, StringSplitOptions.None);

                        xe_dataDisplayHierarchy.FieldName = dataSourceToken[0];
                    }
                    else
                    {
                        xe_dataDisplayHierarchy.FieldName = dataSource;
                    }
                    m_dataIndex.Add(idx);
                     m_dataHeaderUsed.Add(displayName);

                    m_dataHeader.Add(xe_dataDisplayHierarchy);
                }

            }
            return (eAnalysisERROR.OK);

        }

        /// <summary>
        /// Resolves a DataSource string into a column type (tp), a data-list index (iD) and whether
        /// the column should be shown (bExist). It returns DataIndexIDMinusOneSATGE for an unknown
        /// name and APPIsNothingStage without an application definition, in both cases with bExist
        /// false. ic is passed through to IsDataObjectAvailable.
        /// </summary>
        private eAnalysisERROR GetTypeFromDataObjectName(string objName, ref Type tp, ref bool bExist, ref int iD, int ic)
        {
            string s = objName;

            tp = typeof(String);
            bool nameOK = false;
            bool removeProbeTypesNecessary = true; // default behaviour
            bool bTrueExportData = false;

            string runValue;
            // The registry is read on every call; only the exact text "True" enables exported
            // research data columns.
            if (RegistryAccess.GetValue(RegistryAccess.ExportRnDData, out runValue))
            {
                if (runValue == "True")
                    bTrueExportData = true;
            }


            bExist = false;
            iD = -1;
            // The DataSource may be "Name", "Name::type" or "Name::type::[AppCheckData]". The
            // recognised types are BITMAP or Bitmap, int, double, string and ushort. Any other
            // type text leaves nameOK false, so the data list's DataType decides the type below.
            if (objName.Contains("::"))
            {
                string[] strTk = objName.Split(new string[] { "::" }, StringSplitOptions.None);
                s = strTk[0];
                if (strTk[1] == "BITMAP" || strTk[1] == "Bitmap")
                {
                    tp = typeof(System.Drawing.Bitmap);
                    nameOK = true;
                }
                if (strTk[1] == "int")
                {
                    tp = typeof(int);
                    nameOK = true;
                }
                if (strTk[1] == "double")
                {
                    tp = typeof(double);
                    nameOK = true;
                }
                if (strTk[1] == "string")
                {
                    tp = typeof(string);
                    nameOK = true;
                }
                if (strTk[1] == "ushort")
                {
                    tp = typeof(ushort);
                    nameOK = true;
                }
                // With a recognised type and an available chip run, an AppCheckData column starts
                // hidden, and the rules per application type below can turn it back on. A run of
                // an application type not tested below keeps such a column hidden.
                if ((strTk.Length == 3) && (strTk[2] == "[AppCheckData]"))
                {
                    if ((nameOK == true) && (m_fw != null) && (m_fw.m_chipRun != null))
                    {
                        removeProbeTypesNecessary = false;
                        // For a gene expression run, RawData is listed only when ExportRnDData is
                        // "True"; every other name depends on probeTypeArray having more than one
                        // entry.
                        if (m_fw.m_chipRun.ApplicationType == VelnoRiaApplications.GeneExpression)
                        {
                            if (strTk[0] == "RawData")
                            {
                                removeProbeTypesNecessary = bTrueExportData;  // never shows up in UI
                            }
                            else
                            {
                                // if probeTypeArray.Length == 1, then this data object is for chip run centric to re-analyze of #of scc, #of Failed, Mean Scc, Std. Dev.
                                removeProbeTypesNecessary = (m_fw.m_chipRun.probeTypeArray.Length > 1);
                            }
                        }

                        // For an SNP run, RawData follows the registry switch and TagIDs follows
                        // IsConvertedMoreSampleChipRun; the second SNP block below can still
                        // change this.
                        if (m_fw.m_chipRun.ApplicationType == VelnoRiaApplications.SNP)
                        {
                            if (strTk[0] == "RawData")
                            {
                                removeProbeTypesNecessary = bTrueExportData; // Not on UI
                            }
                            else if (strTk[0] == "TagIDs")
                            {
                                removeProbeTypesNecessary = m_fw.m_chipRun.IsConvertedMoreSampleChipRun();
                            }
                        }

                        if (m_fw.m_chipRun.ApplicationType == VelnoRiaApplications.MeltingCurve)
                        {
                            if (strTk[0] == "RawData")
                            {
                                removeProbeTypesNecessary = bTrueExportData; // Not on UI
                            }
                            else if (strTk[0] == "TmValues2")
                            {
                                // tricky here - this label might not be supposed to be shown
                                MeltingCurveAppData mcd = m_fw.m_chipRun.ApplicationData as MeltingCurveAppData;
                                // TmValues2 is listed only when the analysis object is a
                                // MeltingCurveTMAnalysis with exactly two peaks.
                                MeltingCurveTMAnalysis mca = mcd.GetAnalysisObject() as MeltingCurveTMAnalysis;
                                if ((mca != null) && (mca.NumberOfPeaks == 2))
                                {
                                    removeProbeTypesNecessary = true;
                                }
                                else
                                {
                                    removeProbeTypesNecessary = false;
                                }
                            }

                        }


                        // Runs after the block above. For TagIDs the result is the same; for any
                        // other name, including RawData, when the genotype data has classifiers
                        // their use for analysis decides visibility and replaces the earlier
                        // decision.
                        if (m_fw.m_chipRun.ApplicationType == VelnoRiaApplications.SNP)
                        {
                            GenoTypeAppData gtd = m_fw.m_chipRun.ApplicationData as GenoTypeAppData;
                            if (strTk[0] == "TagIDs")
                            {
                                removeProbeTypesNecessary = m_fw.m_chipRun.IsConvertedMoreSampleChipRun();
                            }
                            else if (gtd != null)
                            {
                                if (gtd.ChipRunAssayClassifiers != null)
                                {
                                    removeProbeTypesNecessary = gtd.ChipRunAssayClassifiers.IsClassifierUsedForAnalysis();
                                }
                            }
                        }
                    }
                }

                if ((strTk.Length == 2) && (strTk[1] == "[AppCheckData]"))
                {
                    if ((nameOK == true) && (m_fw != null) && (m_fw.m_chipRun != null))
                    {
                        if ((m_fw.m_chipRun.ApplicationType == VelnoRiaApplications.SNP)
                            || (m_fw.m_chipRun.ApplicationType == VelnoRiaApplications.MeltingCurve)
                            || (m_fw.m_chipRun.ApplicationType == VelnoRiaApplications.SNP))
                        {

                            if (strTk[0] == "RawData")
                            {
                                removeProbeTypesNecessary = bTrueExportData;
                            }
                            else if (strTk[0] == "TagIDs")
                            {
                                removeProbeTypesNecessary = m_fw.m_chipRun.IsConvertedMoreSampleChipRun();
                            }
                        }
                    }
                }

            }
            bExist = false;
            // iD is resolved from the name without the "::" suffix. For an unknown name the method
            // returns here with tp holding only the suffix type, or String.
            iD = GetDataIndexFromName(s);
            if (iD == -1)
            {
                return eAnalysisERROR.DataIndexIDMinusOneSATGE;
            }

            if (m_fw.APP == null)
                return eAnalysisERROR.APPIsNothingStage;



            // Without a recognised suffix, the DataType of the data-list entry picks the type. Int
            // families give Int32; Double families and 2D2DBoxData give double; Bool and Byte
            // families give Bitmap; 2D2DUshort gives ushort; any other DataType stays String. For
            // example "2DDouble" gives double and "2DBool" gives Bitmap.
            if (!(nameOK))
            {
                if ((m_fw.APP.m_dataList[iD].DataType == "1D2DInt") || (m_fw.APP.m_dataList[iD].DataType == "2D2DInt") || (m_fw.APP.m_dataList[iD].DataType == "2DInt") ||
                    (m_fw.APP.m_dataList[iD].DataType == "1DInt") || (m_fw.APP.m_dataList[iD].DataType == "1D1DInt"))
                {
                    tp = typeof(Int32);
                }

                else
                    if ((m_fw.APP.m_dataList[iD].DataType == "1D2DDouble") || (m_fw.APP.m_dataList[iD].DataType == "1DDouble") || (m_fw.APP.m_dataList[iD].DataType == "2D2DDouble")
                        || (m_fw.APP.m_dataList[iD].DataType == "2DDouble") || (m_fw.APP.m_dataList[iD].DataType == "1D1DDouble"))
                {
                    tp = typeof(double);
                }
                else
                        if ((m_fw.APP.m_dataList[iD].DataType == "1D2DBool") || (m_fw.APP.m_dataList[iD].DataType == "2D2DBool") || (m_fw.APP.m_dataList[iD].DataType == "2DBool"))
                {
                    tp = typeof(System.Drawing.Bitmap);

                }
                else
                            if ((m_fw.APP.m_dataList[iD].DataType == "1D2DByte") || (m_fw.APP.m_dataList[iD].DataType == "2DByte"))
                {
                    tp = typeof(System.Drawing.Bitmap);
                }
                else if ((m_fw.APP.m_dataList[iD].DataType == "2D2DUshort"))
                {
                    tp = typeof(ushort);
                }
                else if ((m_fw.APP.m_dataList[iD].DataType == "2D2DBoxData"))
                {
                    tp = typeof(double);
                }

            }



            // Names without AppCheckData keep the default of true, so for them availability alone
            // decides; otherwise a false from the rules above hides the column even when the data
            // exists.
            bExist = m_fw.IsDataObjectAvailable(iD, ic);
            if (!removeProbeTypesNecessary)
            {
                bExist = false;
            }

            return eAnalysisERROR.OK;
        }

        /// <summary>
        /// Linear search for the first exact, case-sensitive match of str in the application data
        /// list. It returns -1 when there is no match or no application definition.
        /// </summary>
        private Int32 GetDataIndexFromName(string str)
        {
            if (m_fw.APP == null)
                return -1;

            int ii = -1;
            for (int i = 0; i < m_fw.APP.m_dataList.Length; i++)
            {
                if (str == m_fw.APP.m_dataList[i].Name)
                {
                    ii = i;
                    break;
                }
            }
            return (ii);
        }

        /// <summary>
        /// Both outputs are reset to empty first, so callers that reuse the same variables across
        /// elements never see a previous element's values. When an attribute repeats, the last one
        /// wins, and attributes other than DisplayName and DataSource are ignored.
        /// </summary>
        eAnalysisERROR GetAttributes(CXMLElement xe, ref string DisplayName, ref string dataSource)
        {
            DisplayName = string.Empty;
            dataSource = string.Empty;
            if (xe.m_arAttributes.Count == 0)
            {
                return eAnalysisERROR.OK;
            }
            for (int ix = 0; ix < xe.m_arAttributes.Count; ix++)
            {
                StStringPair sp = (StStringPair)xe.m_arAttributes[ix];
                if (sp.m_strName == "DisplayName")
                {
                    DisplayName = sp.m_strValue;
                }
                else if (sp.m_strName == "DataSource")
                {
                    dataSource = sp.m_strValue;
                }
            }
            return eAnalysisERROR.OK;
        }

        #region DataTypeInfor

        /// <summary>
        /// Collects the type of every third-level leaf of m_tableHeader, walking top, second and
        /// third level in order. The table builders put their leaves on that level in the same
        /// order in which they appended FieldNames, so the types line up with m_tableHeaderUsed.
        /// </summary>
        private eAnalysisERROR InitTableTypeUsed()
        {
            if (m_tableTypeUsed != null)
            {
                m_tableTypeUsed.Clear();
            }
            else
            {
                m_tableTypeUsed = new List<Type>();
            }


            // m_tableHeader is read without a null check; it exists only after a TableView section
            // has been parsed.
            for (int i = 0; i < m_tableHeader.Count; i++)
            {
                for (int j = 0; j < m_tableHeader[i].List.Count; j++)
                {
                    HeirarchyLabel hl = (HeirarchyLabel)m_tableHeader[i].List[j];
                    for (int k = 0; k < hl.List.Count; k++)
                    {
                        m_tableTypeUsed.Add(hl.List[k].Type);
                    }
                }
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Returns OK without changing anything when no SummaryTableView was parsed; otherwise the
        /// previous type list is cleared and replaced.
        /// </summary>
        private eAnalysisERROR InitSummaryTableTypeUsed()
        {
            if (m_summaryTableHeader == null)
            {
                return (eAnalysisERROR.OK);
            }

            if (m_summaryTableTypeUsed != null)
            {
                m_summaryTableTypeUsed.Clear();
            }

            m_summaryTableTypeUsed = new List<Type>();


            for (int i = 0; i < m_summaryTableHeader.Count; i++)
            {
                for (int j = 0; j < m_summaryTableHeader[i].List.Count; j++)
                {
                    HeirarchyLabel hl = (HeirarchyLabel)m_summaryTableHeader[i].List[j];
                    for (int k = 0; k < hl.List.Count; k++)
                    {
                        m_summaryTableTypeUsed.Add(hl.List[k].Type);
                    }
                }
            }
            return (eAnalysisERROR.OK);
        }


        /// <summary>
        /// Same as InitSummaryTableTypeUsed for the secondary header, returning early when no
        /// SecondaryTableView was parsed.
        /// </summary>
        private eAnalysisERROR InitSecondaryTableTypeUsed()
        {
            if (m_secondaryTableHeader == null)
            {
                return (eAnalysisERROR.OK);
            }

            if (m_secondaryTableTypeUsed != null)
            {
                m_secondaryTableTypeUsed.Clear();
            }

            m_secondaryTableTypeUsed = new List<Type>();


            for (int i = 0; i < m_secondaryTableHeader.Count; i++)
            {
                for (int j = 0; j < m_secondaryTableHeader[i].List.Count; j++)
                {
                    HeirarchyLabel hl = (HeirarchyLabel)m_secondaryTableHeader[i].List[j];
                    for (int k = 0; k < hl.List.Count; k++)
                    {
                        m_secondaryTableTypeUsed.Add(hl.List[k].Type);
                    }
                }
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Gives each m_tableHeaderUsed entry the dye index of the probe type named in its
        /// FieldName, or -1 when none is named.
        /// </summary>
        private eAnalysisERROR InitTableProbeTypeIndex()
        {
            if (m_tableProbeTypeIndex != null)
                m_tableProbeTypeIndex.Clear();
            else
                m_tableProbeTypeIndex = new List<int>();

            // Slot 0 stays null and dye indices 1 to NumColors - 1 hold probe type names, so a
            // slot index equals a dye index.
            string[] probeTypes = new string[m_fw.NumColors];

            for (int ii = 1; ii < m_fw.NumColors; ii++) // the "None" probe type is the index 0.
            {
                probeTypes[ii] = m_fw.m_chipRun.GetProbeTypeNameFromDyeName(m_fw.DyeNames[ii]);
            }

            char[] strArray = { '.' };

            int pidx = -1;
            // Each FieldName is split on '.' and its first three parts are compared with every
            // probe type; when several match, the highest dye index wins. Example: "Sample
            // Info.PT1.Ct" matches "PT1" in part 1 and gives 1, while "Key.Key.Key" gives -1. The
            // table builders produce at least three parts, which the part 2 access relies on when
            // parts 0 and 1 do not match.
            for (int ii = 0; ii < m_tableHeaderUsed.Count; ii++)
            {
                string[] strTk = m_tableHeaderUsed[ii].Split(strArray);

                pidx = -1;
                for (int i = 1; i < m_fw.NumColors; i++)
                {
                    // A display name that equals a probe type name also counts as a match, because
                    // every part is compared, not only the probe-type position.
                    if (strTk[0] == probeTypes[i] || strTk[1] == probeTypes[i] || strTk[2] == probeTypes[i])
                    {
                        pidx = i;
                    }
                }
                m_tableProbeTypeIndex.Add(pidx);
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Same derivation for the summary table. It returns early when no SummaryTableView was
        /// parsed, and otherwise replaces the previous list with a new one.
        /// </summary>
        private eAnalysisERROR InitSummaryTableProbeTypeIndex()
        {
            if (m_summaryTableHeaderUsed == null)
                return (eAnalysisERROR.OK);

            if (m_summaryTableProbeTypeIndex != null)
                m_summaryTableProbeTypeIndex.Clear();
            m_summaryTableProbeTypeIndex = new List<int>();

            string[] probeTypes = new string[m_fw.NumColors];

            for (int ii = 1; ii < m_fw.NumColors; ii++) // the "None" probe type is the index 0.
            {
                probeTypes[ii] = m_fw.m_chipRun.GetProbeTypeNameFromDyeName(m_fw.DyeNames[ii]);
            }

            char[] strArray = { '.' };

            int pidx = -1;
            for (int ii = 0; ii < m_summaryTableHeaderUsed.Count; ii++)
            {
                string[] strTk = m_summaryTableHeaderUsed[ii].Split(strArray);

                pidx = -1;
                for (int i = 1; i < m_fw.NumColors; i++)
                {
                    if (strTk[0] == probeTypes[i] || strTk[1] == probeTypes[i] || strTk[2] == probeTypes[i])
                    {
                        pidx = i;
                    }
                }
                m_summaryTableProbeTypeIndex.Add(pidx);
            }
            return (eAnalysisERROR.OK);
        }

        /// <summary>
        /// Same derivation for the secondary table, with the same early return and list replacement
        /// as the summary version.
        /// </summary>
        private eAnalysisERROR InitSecondaryTableProbeTypeIndex()
        {
            if (m_secondaryTableHeaderUsed == null)
                return (eAnalysisERROR.OK);

            if (m_secondaryTableProbeTypeIndex != null)
                m_secondaryTableProbeTypeIndex.Clear();
            m_secondaryTableProbeTypeIndex = new List<int>();

            string[] probeTypes = new string[m_fw.NumColors];

            for (int ii = 1; ii < m_fw.NumColors; ii++) // the "None" probe type is the index 0.
            {
                probeTypes[ii] = m_fw.m_chipRun.GetProbeTypeNameFromDyeName(m_fw.DyeNames[ii]);
            }

            char[] strArray = { '.' };

            int pidx = -1;
            for (int ii = 0; ii < m_secondaryTableHeaderUsed.Count; ii++)
            {
                string[] strTk = m_secondaryTableHeaderUsed[ii].Split(strArray);

                pidx = -1;
                for (int i = 1; i < m_fw.NumColors; i++)
                {
                    if (strTk[0] == probeTypes[i] || strTk[1] == probeTypes[i] || strTk[2] == probeTypes[i])
                    {
                        pidx = i;
                    }
                }
                m_secondaryTableProbeTypeIndex.Add(pidx);
            }
            return (eAnalysisERROR.OK);
        }

       

        #endregion //DataTypeInfor

       
    }
}
