/*
 * Turns parsed XML element trees into configuration objects: data items, choices, algorithms with
 * their parameters, document information and an application type. Every subclass overrides
 * Initialize, first confirms the element name through CheckInput and then copies attribute values
 * or child values into its fields, returning an error code instead of throwing on a name mismatch.
 * The algorithm class builds one CZenrevioParameter per child of its ParameterList element. It
 * then converts them into a list of typed values (string, int or double). That conversion depends
 * on the type names the parameter class normalizes during its own Initialize.
 */
using System.Collections;
using System;
using ErrorHandle = Pelmemex.VelnoRia.ErrorHandle;
using Common = Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    [Serializable]
    public abstract class CZenrevioBase
    {
        /// <summary>
        /// Filled by each subclass's Initialize from a "Name" attribute; stays null when the
        /// element has none.
        /// </summary>
        protected string m_strName = null;

        public CZenrevioBase()
        {
        }

        /// <summary>
        /// The base version reads nothing and reports success, so a subclass that does not override
        /// it leaves its fields at their defaults.
        /// </summary>
        public virtual ErrorHandle.eAnalysisERROR Initialize(Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            return ErrorHandle.eAnalysisERROR.SUCCEEDED;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so an element named "data" fails a check for
        /// "Data".
        /// </summary>
        protected ErrorHandle.eAnalysisERROR CheckInput(string strName, Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            if (strName == nl.m_strElementName)
            {
                return ErrorHandle.eAnalysisERROR.SUCCEEDED;
            }
            return ErrorHandle.eAnalysisERROR.MISMATCHED_XML_HEADER;
        }

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
    }

    /// Jalsanex Data List Item 
    [Serializable]
    public class CZenrevioData : Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioBase
    {
        private string m_strDataType = null;

        public CZenrevioData()
        {
        }

        public string DataType
        {
            get { return m_strDataType; }
            set { m_strDataType = value; }
        }

        public override ErrorHandle.eAnalysisERROR Initialize(Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            // A wrong element name is reported here as INVALID_XML_DOCUMENT, unlike the other
            // subclasses, which report MISMATCHED_XML_HEADER.
            if (CheckInput("Data", nl) != ErrorHandle.eAnalysisERROR.SUCCEEDED)
            {
                return ErrorHandle.eAnalysisERROR.INVALID_XML_DOCUMENT;
            }

            // Attributes other than Name and DataType are ignored; if an attribute repeats, the
            // last occurrence wins.
            for (int i = 0; i < nl.m_arAttributes.Count; i++)
            {
                Pelmemex.VelnoRia.Common.StStringPair sItem = (Pelmemex.VelnoRia.Common.StStringPair)nl.m_arAttributes[i];
                if (sItem.m_strName == "Name")
                {
                    this.Name = sItem.m_strValue;
                }
                else if (sItem.m_strName == "DataType")
                {
                    m_strDataType = sItem.m_strValue;
                }
            }
            return ErrorHandle.eAnalysisERROR.SUCCEEDED;
        }
    }

    /// Pelmemex Choice List Item 
    [Serializable]
    public class CZenrevioChoice : Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioBase
    {
        private string[] m_strDataList = null;

        public CZenrevioChoice()
        {
        }

        public string[] DataList
        {
            get { return m_strDataList; }
            set { m_strDataList = value; }
        }

        public override ErrorHandle.eAnalysisERROR Initialize(Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            if (CheckInput("Choice", nl) != ErrorHandle.eAnalysisERROR.SUCCEEDED)
            {
                return ErrorHandle.eAnalysisERROR.MISMATCHED_XML_HEADER;
            }
            Pelmemex.VelnoRia.Common.CXMLElement sb;

            // The slot count assumes two of the children are not choice entries, as the trailing
            // note describes.
            int chCnt = nl.Count - 2; // nl[0] = attribute node, nl[1];Sample Index Node, 

            m_strDataList = new string[chCnt];

            int j = 0;

            // Children are either name/value pairs or nested elements; the runtime type name tells
            // them apart.
            for (int i = 0; i < nl.Count; i++)
            {
                Type cType = nl[i].GetType();
                if (cType.Name == "StStringPair")
                {
                    // Both "Name" and "name" are accepted here, while the other classes accept
                    // only "Name".
                    if (((Pelmemex.VelnoRia.Common.StStringPair)nl[i]).m_strName == "Name" || ((Pelmemex.VelnoRia.Common.StStringPair)nl[i]).m_strName == "name")
                    {
                        Name = ((Pelmemex.VelnoRia.Common.StStringPair)nl[i]).m_strValue;
                    }
                }
                else
                {
                    sb = (Pelmemex.VelnoRia.Common.CXMLElement)nl[i];
                    // A nested element with entries contributes the value of its first pair; an
                    // empty one contributes an empty string so the slot is not left null.
                    if (sb.Count != 0)
                    {
                        m_strDataList[j] = ((Pelmemex.VelnoRia.Common.StStringPair)((Pelmemex.VelnoRia.Common.CXMLElement)nl[i])[0]).m_strValue;
                    }
                    else
                    {
                        m_strDataList[j] = "";
                    }
                    // j advances only for nested elements, so pairs do not consume slots.
                    j++;
                }
            }
            return ErrorHandle.eAnalysisERROR.SUCCEEDED;
        }
    }

    /// Jalsanex Algorithm
    [Serializable]
    public class CZenrevioAlgorithm : Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioBase
    {
        private string[] m_strInputDataList = null;
        private string[] m_strInputChoiceList = null;
        private string[] m_strOutputDataList = null;
        /// <summary>
        /// Default used when the element carries no Version attribute.
        /// </summary>
        private string m_strVersion = "1.000";
        /// <summary>
        /// Algorithms are enabled unless the bUse attribute says otherwise.
        /// </summary>
        private bool m_bUse = true;

        /// <summary>
        /// Typed parameter values built by InitAlgPars from m_parList, in the same order.
        /// </summary>
        private ArrayList m_pars;
        private Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioParameter[] m_parList;

        public CZenrevioAlgorithm()
        {
        }

        public string[] InputDataList
        {
            get { return m_strInputDataList; }
            set { m_strInputDataList = value; }
        }

        public string[] OutputDataList
        {
            get { return m_strOutputDataList; }
            set { m_strOutputDataList = value; }
        }

        public string[] InputChoiceList
        {
            get { return m_strInputChoiceList; }
            set { m_strInputChoiceList = value; }
        }

        public string Version
        {
            get { return m_strVersion; }
            set { m_strVersion = value; }
        }

        public ArrayList Parameters
        {
            get { return m_pars; }
            set { m_pars = value; }
        }

        public Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioParameter[] JalsanexParameters
        {
            get { return m_parList; }
            set { m_parList = value; }
        }

        public bool UseAlgorithm
        {
            get { return m_bUse; }
            set { m_bUse = value; }
        }

        public override ErrorHandle.eAnalysisERROR Initialize(Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            if (CheckInput("Algorithm", nl) != ErrorHandle.eAnalysisERROR.SUCCEEDED)
            {
                return ErrorHandle.eAnalysisERROR.MISMATCHED_XML_HEADER;
            }

            for (int i = 0; i < nl.m_arAttributes.Count; i++)
            {
                Pelmemex.VelnoRia.Common.StStringPair sItem = (Pelmemex.VelnoRia.Common.StStringPair)nl.m_arAttributes[i];
                if (sItem.m_strName == "Name")
                {
                    this.Name = sItem.m_strValue;
                }
                else if (sItem.m_strName == "bUse")
                {
                    // Only the exact text "true" enables the algorithm; any other value, including
                    // "True", disables it.
                    m_bUse = (sItem.m_strValue == "true");
                }
                else if (sItem.m_strName == "Version")
                {
                    m_strVersion = sItem.m_strValue;
                }
            }

            Pelmemex.VelnoRia.Common.CXMLElement sb;

            // Every child is treated as an element; only InputList, OutputList and ParameterList
            // are read, and other names are skipped.
            for (int i = 0; i < nl.Count; i++)
            {
                sb = (Pelmemex.VelnoRia.Common.CXMLElement)nl[i];
                string strName = sb.m_strElementName;

                if (strName == "InputList") // Get Input List
                {
                    // The first pass counts data entries so both arrays can be sized exactly
                    // before filling. For example, children Data, Choice, Data give a data list of
                    // 2 and a choice list of 1.
                    int dCnt = 0;
                    int j;
                    for (j = 0; j < sb.Count; j++)
                    {
                        if (((Pelmemex.VelnoRia.Common.CXMLElement)sb[j]).m_strElementName == "Data" || ((Pelmemex.VelnoRia.Common.CXMLElement)sb[j]).m_strElementName == "data")
                        {
                            dCnt++;
                        }
                    }

                    m_strInputDataList = new string[dCnt];
                    m_strInputChoiceList = new string[sb.Count - dCnt];

                    dCnt = 0;
                    int iCnt = 0;

                    for (j = 0; j < sb.Count; j++)
                    {
                        // Only the first attribute of each entry is read, so the name must be the
                        // entry's first attribute.
                        Pelmemex.VelnoRia.Common.StStringPair stmp = (Pelmemex.VelnoRia.Common.StStringPair)((Pelmemex.VelnoRia.Common.CXMLElement)sb[j]).m_arAttributes[0]; //get name pair only 
                        // Any entry not named Data or data goes to the choice list, whatever its
                        // element name.
                        if (((Pelmemex.VelnoRia.Common.CXMLElement)sb[j]).m_strElementName == "Data" || ((Pelmemex.VelnoRia.Common.CXMLElement)sb[j]).m_strElementName == "data")
                        {
                            m_strInputDataList[dCnt] = stmp.m_strValue;
                            dCnt++;
                        }
                        else
                        {
                            m_strInputChoiceList[iCnt] = stmp.m_strValue;
                            iCnt++;
                        }
                    }
                }

                if (strName == "OutputList") // Get Output List
                {
                    m_strOutputDataList = new string[sb.Count];
                    for (int j = 0; j < sb.Count; j++)
                    {
                        // Each output entry likewise contributes the value of its first attribute.
                        m_strOutputDataList[j] = ((Pelmemex.VelnoRia.Common.StStringPair)((Pelmemex.VelnoRia.Common.CXMLElement)sb[j]).m_arAttributes[0]).m_strValue;
                    }
                }

                if (strName == "ParameterList") // Get Parameter List
                {
                    m_parList = new Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioParameter[sb.Count];
                    for (int j = 0; j < sb.Count; j++)
                    {
                        m_parList[j] = new CZenrevioParameter();
                        // Each parameter parses its own attributes and normalizes its DataType,
                        // which InitAlgPars relies on next.
                        m_parList[j].Initialize((Pelmemex.VelnoRia.Common.CXMLElement)sb[j]);
                    }
                }
            }
            // The overall result comes from InitAlgPars; the results of the individual parameter
            // Initialize calls are not checked.
            return InitAlgPars();
        }

        private ErrorHandle.eAnalysisERROR InitAlgPars()
        {
            // With no ParameterList element, m_pars is left unchanged, null for a freshly
            // constructed object.
            if (m_parList == null)
            {
                return ErrorHandle.eAnalysisERROR.SUCCEEDED;
            }

            this.m_pars = new ArrayList();
            for (int i = 0; i < m_parList.Length; i++)
            {
                // The checks match the normalized spellings set by CZenrevioParameter.Initialize
                // ("String", "int", "bool"), so "string" in the XML still reaches this branch.
                if (m_parList[i].DataType == "String")
                {
                    this.m_pars.Add(m_parList[i].StringDataValue);
                }

                else if (m_parList[i].DataType == "int" || m_parList[i].DataType == "bool")
                {
                    // The double is truncated to a boxed int; for example, Value "3" with DataType
                    // "Int" is stored as 3.0 and added here as the int 3.
                    this.m_pars.Add((int)m_parList[i].DValue);
                }
                else
                {
                    // Doubles and any unrecognized type land here; an unrecognized type adds 0.0
                    // because its DValue is never parsed.
                    this.m_pars.Add(m_parList[i].DValue);
                }
            }

            return ErrorHandle.eAnalysisERROR.SUCCEEDED;
        }
    }

    /// Jalsanex Parameter 
    [Serializable]
    public class CZenrevioParameter : Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioBase
    {
        /// <summary>
        /// Read from the "Index" attribute; Int32.Parse throws if the text is not a whole number.
        /// </summary>
        private int m_iIndex;
        private string m_strDataType = null;
        private string m_strValue;
        private double m_dValue = 0;

        public CZenrevioParameter()
        {
        }

        public double DValue
        {
            get { return m_dValue; }
            set { m_dValue = value; }
        }

        public string StringDataValue
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }

        public string DataType
        {
            get { return m_strDataType; }
            set { m_strDataType = value; }
        }

        public override ErrorHandle.eAnalysisERROR Initialize(Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            if (CheckInput("Parameter", nl) != ErrorHandle.eAnalysisERROR.SUCCEEDED)
            {
                return ErrorHandle.eAnalysisERROR.MISMATCHED_XML_HEADER;
            }

            int i = 0;
            // Reset so that a second Initialize with no numeric value does not keep the previous
            // number.
            this.m_dValue = 0;

            for (i = 0; i < nl.m_arAttributes.Count; i++)
            {
                Pelmemex.VelnoRia.Common.StStringPair sData = (Pelmemex.VelnoRia.Common.StStringPair)nl.m_arAttributes[i];
                string strName = sData.m_strName;
                string strValue = sData.m_strValue;

                if (strName == "Index")
                {
                    this.m_iIndex = Int32.Parse(strValue);
                }
                else if (strName == "Name")
                {
                    this.Name = strValue;
                }
                else if (strName == "DataType")
                {
                    m_strDataType = strValue;
                }
                else if (strName == "Value")
                {
                    m_strValue = strValue;
                }
            }

            // Type names are matched in two spellings and rewritten to one canonical form. Other
            // spellings keep their text and leave DValue at 0.
            if (m_strDataType == "Double" || m_strDataType == "double")
            {
                // The invariant culture makes "2.5" parse the same regardless of the machine's
                // locale. A missing Value attribute makes the parse throw.
                this.m_dValue = double.Parse(this.m_strValue, System.Globalization.CultureInfo.InvariantCulture);
                m_strDataType = "double";
            }

            else if (m_strDataType == "Int" || m_strDataType == "int")
            {
                this.m_dValue = int.Parse(this.m_strValue, System.Globalization.CultureInfo.InvariantCulture);
                m_strDataType = "int";
            }

            else if (m_strDataType == "Bool" || m_strDataType == "bool")
            {
                // Bool values are parsed as integers, so the XML must hold a number such as 0 or
                // 1; int.Parse throws a FormatException on text like "true".
                this.m_dValue = int.Parse(this.m_strValue, System.Globalization.CultureInfo.InvariantCulture);
                m_strDataType = "bool";
            }

            else if (m_strDataType == "String" || m_strDataType == "string")
            {
                // String parameters keep their text in StringDataValue only; DValue stays 0.
                m_strDataType = "String";
            }

            return ErrorHandle.eAnalysisERROR.SUCCEEDED;
        }
    }

    /// Jalsanex Algorithm Information 
    [Serializable]
    public class CZenrevioAppInfo : Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioBase
    {
        private string m_strCompany = null;
        private string m_strXMLFileName = null;
        private string m_strPurpose = null;

        private string m_tmCreation = null;
        private string m_tmModified = null;

        private string m_strCreatedBy = null;
        private string m_strModifiedBy = null;

        private string m_strVersion = null;

        public CZenrevioAppInfo()
        {
        }

        public override ErrorHandle.eAnalysisERROR Initialize(Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            if (CheckInput("Info", nl) != ErrorHandle.eAnalysisERROR.SUCCEEDED)
            {
                return ErrorHandle.eAnalysisERROR.MISMATCHED_XML_HEADER;
            }
            // Each child element stores the value of its first attribute in the field chosen by
            // the child's element name. Unknown names are ignored.
            for (int i = 0; i < nl.Count; i++)
            {
                Pelmemex.VelnoRia.Common.CXMLElement sItem = (Pelmemex.VelnoRia.Common.CXMLElement)nl[i];
                string sName = sItem.m_strElementName;
                Pelmemex.VelnoRia.Common.StStringPair sPair = (Pelmemex.VelnoRia.Common.StStringPair)sItem.m_arAttributes[0];
                string sValue = sPair.m_strValue;

                if (sName == "Company")
                {
                    this.m_strCompany = sValue;
                }
                else if (sName == "Doc_Name")
                {
                    this.m_strXMLFileName = sValue;
                }
                else if (sName == "Purpose")
                {
                    this.m_strPurpose = sValue;
                }
                else if (sName == "Created_Date")
                {
                    m_tmCreation = sValue;
                }
                else if (sName == "Modified_Date")
                {
                    m_tmModified = sValue;
                }
                else if (sName == "Created_By")
                {
                    m_strCreatedBy = sValue;
                }
                else if (sName == "Modified_By")
                {
                    m_strModifiedBy = sValue;
                }
                else if (sName == "Version")
                {
                    m_strVersion = sValue;
                }
            }
            return ErrorHandle.eAnalysisERROR.SUCCEEDED;
        }
    }

    /// Jalsanex Application Type 
    [Serializable]
    public class CZenrevioAppType : Pelmemex.VelnoRia.AnalysisEngine.Framework.CZenrevioBase
    {
        private string m_strAppType = null;

        public CZenrevioAppType()
        {
        }

        public string ApplicationType
        {
            get { return m_strAppType; }
            set { m_strAppType = value; }
        }

        public override ErrorHandle.eAnalysisERROR Initialize(Pelmemex.VelnoRia.Common.CXMLElement nl)
        {
            if (CheckInput("Application", nl) != ErrorHandle.eAnalysisERROR.SUCCEEDED)
            {
                return ErrorHandle.eAnalysisERROR.MISMATCHED_XML_HEADER;
            }
            // The application type is taken from the first attribute, whatever its name.
            Pelmemex.VelnoRia.Common.StStringPair sPair = (Pelmemex.VelnoRia.Common.StStringPair)nl.m_arAttributes[0];
            m_strAppType = sPair.m_strValue;

            return ErrorHandle.eAnalysisERROR.SUCCEEDED;
        }
    }
}
