/*
 * Loads an XML file, or an encoded .xmx file decoded through Cipher, into an in-memory tree of
 * CXMLElement nodes, then answers attribute lookups relative to a movable cursor. Initialize and
 * ParseXMLFile resolve the file name, choose a reader and hand it to ReadXml, which calls
 * ReadElement recursively to copy each element's attributes, text and children into the tree
 * before the reader is closed. The cursor m_CurrentRootNode is shared state: StepIntoChild,
 * StepOut, ResetRootNode and the CurrentRootNode setter move it, while FindChildNode,
 * HasChildNode, ReadHeaderInfo and the GetAttributeValue overloads search from it, so callers
 * position the cursor before reading values.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Xml;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public class CXMLParser
    {
        /// <summary>
        /// Reader shared by ReadXml and ReadElement during loading only; both advance it, so the
        /// tree is built in one forward pass, and it is closed once loading ends.
        /// </summary>
        private XmlTextReader m_Xtr;

        /// <summary>
        /// Top of the loaded tree: a synthetic node whose children are the file's top-level
        /// elements, or, after ParseXMLFile finds RootName, that named element itself.
        /// </summary>
        private CXMLElement m_RootNodes;
        /// <summary>
        /// Cursor that child lookups and attribute searches start from; StepOut and ResetRootNode
        /// move it back toward m_RootNodes.
        /// </summary>
        private CXMLElement m_CurrentRootNode;


        public CXMLElement RootNodes
        {
            get { return m_RootNodes; }
        }

        /// <summary>
        /// The setter takes any node without checking that it belongs to RootNodes; StepOut later
        /// searches for its parent starting from m_RootNodes.
        /// </summary>
        public CXMLElement CurrentRootNode
        {
            get { return m_CurrentRootNode; }
            set { m_CurrentRootNode = value; }
        }


        //*************************************************************************
        // Public Constructors
        //*************************************************************************
        public CXMLParser(string fileName)
        {
            // The bool from Initialize is dropped, so for an empty or missing file the tree and
            // cursor are left null.
            Initialize(fileName);
        }

        /// <summary>
        /// Leaves the tree unset; ParseXMLFile must run before any lookup, since every lookup walks
        /// from the cursor.
        /// </summary>
        public CXMLParser()
        {
        }


        /// <summary>
        /// Loads fileName under a synthetic node named "Roots" and points the cursor at it; returns
        /// false when the name is empty, when neither the name nor its 'x' variant exists, or when
        /// decoding throws.
        /// </summary>
        private bool Initialize(string fileName)
        {
            m_Xtr = null;

            //--------------------------------------------
            // Setup Reader
            //---------------------------------------------
            if (fileName == String.Empty)
            {
                // Only the empty string is rejected here; a null name goes on to the FileInfo
                // constructor, which throws ArgumentNullException.
                return false;
            }

            FileInfo file_info = new FileInfo(fileName);
            if (file_info.Exists == false)
            {
                // Falls back to the encoded twin of the file: if "setup.xml" is missing it becomes
                // "setup.xm" plus 'x', giving "setup.xmx", which is then decoded below.
                fileName = fileName.Remove(fileName.Length - 1, 1);
                fileName = fileName + 'x';
                file_info = new FileInfo(fileName);
                if (file_info.Exists == false)
                {
                    return false;
                }
            }

            try
            {
                string name_extension = Path.GetExtension(fileName);
                // The extension is lower-cased first, so ".XMX" is also decoded; any other
                // extension, or none, falls through to reading the file as plain XML.
                if ((name_extension != String.Empty) &&
                     (name_extension.ToLower().CompareTo(".xmx") == 0))
                {
                    string output = Cipher.ReadEncodedFile(fileName, Cipher.Scheme.VelnoriaScheme);

                    StringReader sr = new StringReader(output);
                    m_Xtr = new XmlTextReader(sr);
                }
            }
            catch
            {
                // Any exception from decoding or from building the reader ends the load with
                // false, before m_RootNodes is touched.
                return false;
            }
            
            if (m_Xtr == null)
            {
                m_Xtr = new XmlTextReader(fileName);
            }
            // With no resolver, external DTDs and entities referenced by the document are not
            // fetched.
            m_Xtr.XmlResolver = null;

            m_RootNodes = new CXMLElement("Roots");

            //Include all Nodes in the XML File gathered by the XMLTextReader object.
            ReadXml(ref m_RootNodes);
            // The Current Root is all nodes.
            CurrentRootNode = m_RootNodes;

            // The tree already holds the names and values read, so it stays usable after the
            // reader is closed.
            m_Xtr.Close();

            return true;

        }

        /// <summary>
        /// Loads the same way as Initialize, but the synthetic root is named RootName and there is
        /// no empty-name check. When RootName is non-empty, the top-level element with that name
        /// becomes both m_RootNodes and the cursor.
        /// </summary>
        public bool ParseXMLFile(string FileName, string RootName)
        {
            m_Xtr = null;

            //--------------------------------------------
            // Setup Reader
            //---------------------------------------------
            FileInfo file_info = new FileInfo(FileName);
            if (file_info.Exists == false)
            {
                FileName = FileName.Remove(FileName.Length - 1, 1);
                FileName = FileName + 'x';
                file_info = new FileInfo(FileName);
                if (file_info.Exists == false)
                {
                    return false;
                }
            }

            try
            {
                string name_extension = Path.GetExtension(FileName);
                if ((name_extension != String.Empty) &&
                     (name_extension.ToLower().CompareTo(".xmx") == 0))
                {
                    string output = Cipher.ReadEncodedFile(FileName, Cipher.Scheme.VelnoriaScheme);

                    StringReader sr = new StringReader(output);
                    m_Xtr = new XmlTextReader(sr);
                }
            }
            catch
            {
                return false;
            }

            if (m_Xtr == null)
            {
                m_Xtr = new XmlTextReader(FileName);
            }
            m_Xtr.XmlResolver = null;

            m_RootNodes = new CXMLElement(RootName);

            bool status = ReadXml(ref m_RootNodes);
            CurrentRootNode = m_RootNodes;
            if (RootName != "")
            {
                // The cursor is still the synthetic root here, so only top-level elements are
                // checked: for a file whose outer element is <Config>, RootName "Config" moves
                // both root and cursor onto that element.
                if (HasChildNode(RootName))
                {
                    m_RootNodes = FindChildNode(RootName);
                    CurrentRootNode = m_RootNodes;
                }
                else
                {
                    // A mismatched top-level name returns false but keeps the loaded tree, with
                    // root and cursor on the synthetic node.
                    status = false;
                }
            }

            m_Xtr.Close();

            return status;
        }

        /// <summary>
        /// Uses the same file resolution and decoding as the loaders but returns the unread reader
        /// instead of building a tree. The caller owns the reader and must close it; the result is
        /// null when no file is found or when decoding or construction throws.
        /// </summary>
        public static XmlTextReader GetXmlTextReaderFromXMXorXMLFile(string FileName)
        {
            XmlTextReader xmlTextReader = null;

            //--------------------------------------------
            // Setup Reader
            //---------------------------------------------
            FileInfo file_info = new FileInfo(FileName);
            if (file_info.Exists == false)
            {
                FileName = FileName.Remove(FileName.Length - 1, 1);
                FileName = FileName + 'x';
                file_info = new FileInfo(FileName);
                if (file_info.Exists == false)
                {
                    return null;
                }
            }

            try
            {
                string name_extension = Path.GetExtension(FileName);
                if ((name_extension != String.Empty) &&
                     (name_extension.ToLower().CompareTo(".xmx") == 0))
                {
                    string output = Cipher.ReadEncodedFile(FileName, Cipher.Scheme.VelnoriaScheme);

                    StringReader sr = new StringReader(output);
                    xmlTextReader = new XmlTextReader(sr);
                }
            }
            catch
            {
                return null;
            }

            // An exception from constructing the plain reader is swallowed here, leaving the
            // result null.
            try
            {
                if (xmlTextReader == null)
                {
                    xmlTextReader = new XmlTextReader(FileName);
                }
            }
            catch
            { }

            if (xmlTextReader != null)
            {
                xmlTextReader.XmlResolver = null;
            }

            return xmlTextReader;
        }

        /// <summary>
        /// Reads forward to the end of the document and hands each element found at this level to
        /// ReadElement, which consumes it through its end tag; comments, declarations and other
        /// non-element nodes here are skipped. Returns false at the first element ReadElement
        /// rejects.
        /// </summary>
        private bool ReadXml(ref CXMLElement arIn)
        {
            while (m_Xtr.Read())
            {
                //--------------------------------------------
                // Look for Element objects.  Object could contain other elements as well as
                // there own value setting
                //------------
                if (m_Xtr.NodeType == XmlNodeType.Element)
                {
                    if (ReadElement(ref arIn) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        //*************************************************************************
        // Private functions
        //*************************************************************************
        private bool ReadElement(ref CXMLElement arIn)
        {
            // An empty name is the only rejection. The name is captured before attributes are
            // visited because MoveToNextAttribute moves the reader onto attribute nodes.
            string strElementName = m_Xtr.Name;
            if (strElementName.Length == 0)
            {
                return false;
            }
            string strTest = strElementName;
            // The following get everything in the Whitespace between text
            string strWhiteSpaceTrim = "\r\n ";
            // Captured now for the same reason: once the reader sits on an attribute,
            // IsEmptyElement no longer describes the element. A self-closing element such as
            // <Gain/> must not enter the child loop, since no end tag follows it.
            bool bNextNode = !m_Xtr.IsEmptyElement;

            CXMLElement nAddedElement = new CXMLElement(strElementName);

            //--------------------------------------------
            // Read Element Attributes
            //------------
            if (m_Xtr.HasAttributes)
            {
                // Each attribute becomes a name/value pair appended in document order.
                while (m_Xtr.MoveToNextAttribute())
                {
                    StStringPair strAtr = new StStringPair();

                    strAtr.m_strName = m_Xtr.Name;
                    strAtr.m_strValue = m_Xtr.Value;

                    nAddedElement.m_arAttributes.Add(strAtr);
                }
            }

            //--------------------------------------------
            // Read Element Object
            //------------
            if (bNextNode == true)
            {
                while (m_Xtr.Read())
                {

                    // Children consume their own end tags in the recursive call, so the first end
                    // tag seen here with this name closes this element.
                    if ((m_Xtr.NodeType == XmlNodeType.EndElement) && (strTest == m_Xtr.Name))
                    {
                        break;
                    }

                    if (m_Xtr.NodeType != XmlNodeType.Whitespace)
                    {
                        //--------------------------------------------
                        // If Element has valued setting save it.
                        //------------
                        string strValue = m_Xtr.Value;
                        // Only carriage return, line feed and space are trimmed, and only to
                        // decide whether the node carries text; element nodes have an empty Value
                        // and take the else branch.
                        strValue = strValue.Trim(strWhiteSpaceTrim.ToCharArray());
                        if (strValue.Length > 0)
                        {
                            StStringPair strAtr = new StStringPair();

                            // Text is stored untrimmed as a pair named after the element itself:
                            // <Gain>\r\n 5 </Gain> yields ("Gain", "\r\n 5 "), which
                            // GetAttributeValue("Gain", "Gain", ...) can read. Comment nodes that
                            // contain text are stored the same way.
                            strAtr.m_strName = strElementName;
                            strAtr.m_strValue = m_Xtr.Value;

                            nAddedElement.m_arAttributes.Add(strAtr);
                        }

                        // If Node has Element Object
                        else
                        {

                            // The nested element is read in full, up to and including its end tag,
                            // and attached to nAddedElement; its bool result is not checked.
                            ReadElement(ref nAddedElement);
                            // This reads everthing between the open and close Element tag
                        }
                    }
                }
            }

            // Added only after all its children are read, so the parent receives a finished
            // subtree.
            arIn.Add(nAddedElement);

            return true;
        }

        /// <summary>
        /// After ParseXMLFile has found RootName, this returns to that element rather than to the
        /// synthetic node.
        /// </summary>
        public void ResetRootNode()
        {
            CurrentRootNode = m_RootNodes;
        }

        /// <summary>
        /// Moves the cursor one level up and always returns null. FindParentNode never tests
        /// m_RootNodes itself as a parent, so for a direct child of the root it returns null and
        /// the branch below sets the cursor to m_RootNodes, which is that parent. At the root, or
        /// for a node outside the tree, the cursor also lands on m_RootNodes.
        /// </summary>
        public CXMLElement StepOut()
        {
            CXMLElement Parent;

            Parent = FindParentNode(m_RootNodes, m_CurrentRootNode);

            // If no parent
            if (Parent == null)
            {
                CurrentRootNode = m_RootNodes;
            }
            else
            {
                CurrentRootNode = Parent;
            }

            return null;
        }



        /// <summary>
        /// Searches only the cursor's direct children and takes the first with the name; on no
        /// match the cursor stays where it was and false is returned.
        /// </summary>
        public bool StepIntoChild(string strChildElem)
        {

            CXMLElement ChildElem;

            // Determin if the child exist if yes step into the child
            ChildElem = FindChildNode(strChildElem);

            if (ChildElem != null)
            {
                CurrentRootNode = ChildElem;
            }


            if (ChildElem != null)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Accepts any non-null node, whether or not it is related to the cursor; a null argument
        /// leaves the cursor unchanged.
        /// </summary>
        public bool StepIntoChild(CXMLElement ChildElem)
        {
            if (ChildElem != null)
            {
                CurrentRootNode = ChildElem;
            }


            if (ChildElem != null)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        //*************************************************************************
        // Private functions
        //*************************************************************************

        private CXMLElement FindParentNode(CXMLElement CurrentNode, CXMLElement SearchNode)
        {
            // Depth-first search below CurrentNode for the node whose direct children include
            // SearchNode by reference. Children are tried in order, each checked before its own
            // subtree, so the first parent met in document order wins.
            CXMLElement Parent;

            IEnumerator ChildrenEnumerator = CurrentNode.GetEnumerator();

            while (ChildrenEnumerator.MoveNext())
            {
                Parent = (CXMLElement)ChildrenEnumerator.Current;

                // Check to see if the the Current Node has a Node that equals the Search node
                if (HasChildNode(Parent, SearchNode) == true)
                {
                    return Parent;
                }

                //--------------------------------------------
                // Recursivly call until we find the parent node
                //------------ 
                Parent = FindParentNode(Parent, SearchNode);

                if (Parent != null)
                {
                    return Parent;
                }
            }

            return null;
        }

        //-------------------------------------------------------
        // See if the passed in node is a child of the parent node
        //------------------------------------
        private bool HasChildNode(CXMLElement ParentNode, CXMLElement ChildSearch)
        {
            // Comparison is by reference, so a different element with the same name and attributes
            // does not count.
            IEnumerator ChildrenEnumerator = ParentNode.GetEnumerator();
            while (ChildrenEnumerator.MoveNext() == true)
            {
                if (ChildrenEnumerator.Current == ChildSearch)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasChildNode(CXMLElement ChildSearch)
        {
            // Relative to the cursor, so this tells whether ChildSearch is a direct child of the
            // current node.
            return HasChildNode(m_CurrentRootNode, ChildSearch);
        }

        public bool HasChildNode(string strChild)
        {
            CXMLElement Child;
            // Same single-level, first-match lookup as FindChildNode; deeper descendants are not
            // found.
            Child = FindChildNode(strChild);

            if (Child != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public CXMLElement FindChildNode(string strElemName)
        {
            // Only the cursor's direct children are scanned. String.Compare here is
            // case-sensitive, so "info" does not match "Info". Returns null when nothing matches.
            IEnumerator ChildrenEnumerator = m_CurrentRootNode.GetEnumerator();

            while (ChildrenEnumerator.MoveNext())
            {

                CXMLElement temp = (CXMLElement)ChildrenEnumerator.Current;


                if (String.Compare(temp.m_strElementName, strElemName) == 0)
                {
                    return temp;
                }
            }
            return null;
        }


        // This method reads pelmemex defined header info...
        public PelmemexXmlHeaderInfo ReadHeaderInfo()
        {
            // Info must be a direct child of the cursor; when it is absent, the header comes back
            // with every field still null.
            PelmemexXmlHeaderInfo header = new PelmemexXmlHeaderInfo();
            //-------------------------------------------------
            // Save the Current Root Node then Find the info node after the application node
            //-------------------------------------------------

            CXMLElement CurrentRoot = CurrentRootNode;

            if (StepIntoChild(PELMEMEX_XML_ELEMENTS.Info.ToString()))
            {
                // With the cursor now on Info, each lookup searches Info and its descendants for
                // the first node named Info that carries the attribute; a missing attribute leaves
                // that field unchanged.
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.SystemID.ToString(), ref header.SystemID);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Company.ToString(), ref header.Company);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Doc_Name.ToString(), ref header.Doc_Name);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Purpose.ToString(), ref header.Purpose);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Created_Date.ToString(), ref header.Created_Date);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Created_By.ToString(), ref header.Created_By);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Modified_Date.ToString(), ref header.Modified_Date);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Modified_By.ToString(), ref header.Modified_by);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.File_Type.ToString(), ref header.File_Type);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Version.ToString(), ref header.Version);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Comment.ToString(), ref header.Comment);
            }

            // StepIntoChild moved the cursor, so the saved node is put back and callers see no
            // cursor change.
            CurrentRootNode = CurrentRoot;

            return header;
        }


        public bool GetAttributeValue(string StrAttributeName, ref bool bAttribute)
        {
            // Uses the cursor's own name, so the attribute is found on the cursor itself or,
            // failing that, on the first descendant with the same name.
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref bool bAttribute)
        {
            string StrAttribute = "false";

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
            {
                return false;
            }

            // Convert.ToBoolean accepts "True" or "false" in any letter case and throws
            // FormatException on text such as "1" or "yes". Parse exceptions are not caught, so
            // the bool result only reports whether the attribute was found.
            bAttribute = System.Convert.ToBoolean(StrAttribute);

            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref string bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref string StrAttribute)
        {
            string StringAtrribute = "0"; // Convert it to a string so we do not get ambiquity between double and int due to 0

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StringAtrribute) == false)
                return false;

            // On a miss the caller's string is left untouched, so its prior value acts as the
            // default.
            StrAttribute = StringAtrribute;

            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref int bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref int iAttribute)
        {
            string StrAttribute = "0"; // Convert it to a string so we do not get ambiquity

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
                return false;

            // Invariant-culture parse: "42" gives 42, while "4.2" or an empty value throws
            // FormatException, and values outside Int32 range throw OverflowException.
            iAttribute = int.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

            return true;
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref UInt32 iAttribute)
        {
            string StrAttribute = "0"; // Convert it to a string so we do not get ambiquity

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
                return false;

            // A negative value such as "-1" throws OverflowException for this unsigned target.
            iAttribute = uint.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref Int16 bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref Int16 sAttribute)
        {
            string StrAttribute = "0"; // Convert it to a string so we do not get ambiquity

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
                return false;

            // Accepts only -32768 to 32767; "40000" throws OverflowException.
            sAttribute = Int16.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref double bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref double dAttribute)
        {
            string StrAttribute = "0.0";

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
                return false;

            // The invariant culture treats '.' as the decimal point and ',' as a group separator
            // on every machine: "2.5" gives 2.5, while "2,5" parses as 25.
            dAttribute = Double.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref float bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref float dAttribute)
        {
            string StrAttribute = "0.0";

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
                return false;

            // Same invariant-culture rules as the double overload, with the result held in single
            // precision.
            dAttribute = Single.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

            return true;
        }

        public bool GetAttributeValueGeneric<X>(string StrNodeName, string StrAttributeName, ref X RetData)
        {
            Type _type = RetData.GetType();
            TypeCode typeCode = Type.GetTypeCode(_type);

            string StrAttribute = RetData.ToString();

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
                return false;

            string Test = (RetData as string);

            return true;
        }

        /// <summary>
        /// Returns the boxed converted value for String, Boolean, Int16, Int32, Int64 and Double,
        /// using the same parsing rules as the typed overloads. For any other type code it returns
        /// null while bSucceed is still true, so a null result alone does not mean the attribute
        /// was missing.
        /// </summary>
        public object GetAttributeValue(string StrNodeName, string StrAttributeName, TypeCode TypeConvert, ref bool bSucceed)
        {
            string StrAttribute = "";

            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref StrAttribute) == false)
            {
                bSucceed = false;
                return null;
            }

            bSucceed = true;

            switch (TypeConvert)
            {
                case TypeCode.String:
                    return System.Convert.ToString(StrAttribute);

                case TypeCode.Boolean:
                    return System.Convert.ToBoolean(StrAttribute);

                case TypeCode.Int16:
                    return Int16.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

                case TypeCode.Int32:
                    return int.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

                case TypeCode.Int64:
                    return Int64.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);

                case TypeCode.Double:
                    return Double.Parse(StrAttribute, System.Globalization.CultureInfo.InvariantCulture);
            }

            return null;
        }

        // Void Get Attribute String is broken because the recursion change the data pointer.
        // I still like the concept.
        private bool GetAttributeString_NoUse(CXMLElement XMLNamedList, string StrNodeName, string StrAttributeName, ref string StrFoundValue)
        {
            IEnumerator XMLEnumnerator = XMLNamedList.GetEnumerator();

            bool return_status = GetAttributeString(XMLEnumnerator, StrNodeName, StrAttributeName, ref StrFoundValue);

            return return_status;
        }




        private bool HasAttribute(CXMLElement Element, string strAttribute)
        {
            // Linear scan of the element's pairs, which also include text pairs named after the
            // element.
            int iCurrentItem = 0;

            while (iCurrentItem < Element.m_arAttributes.Count)
            {
                StStringPair strFieldVal = (StStringPair)Element.m_arAttributes[iCurrentItem];
                if (String.Compare(strFieldVal.m_strName, strAttribute) == 0)
                {
                    iCurrentItem = 0;

                    return true;
                }
                iCurrentItem++;
            }
            return false;
        }

        private bool GetAttributeString(CXMLElement Element, string strAttribute, ref string strValue)
        {
            // Returns the first pair with the name, so text stored under the element's name is
            // found the same way as a real attribute.
            int iCurrentItem = 0;

            while (iCurrentItem < Element.m_arAttributes.Count)
            {
                StStringPair strFieldVal = (StStringPair)Element.m_arAttributes[iCurrentItem];
                if (String.Compare(strFieldVal.m_strName, strAttribute) == 0)
                {
                    strValue = strFieldVal.m_strValue;
                    return true;
                }
                iCurrentItem++;
            }
            return false;
        }


        /// <summary>
        /// Pre-order depth-first search: the element itself matches only if its name equals
        /// StrNodeName and it has the attribute; otherwise its children are searched in order. A
        /// same-named node without the attribute is passed over. The first match in document order
        /// wins: with the cursor on &lt;Instruments&gt;, ("Filter", "Name") returns the Name of the
        /// first Filter that has one, at any depth.
        /// </summary>
        private bool GetAttributeString(CXMLElement Element, string StrNodeName, string StrAttributeName, ref string StrFoundValue)
        {

            // check to see if it has the desired root node
            if ((String.Compare(Element.m_strElementName, StrNodeName) == 0)
                 && (HasAttribute(Element, StrAttributeName) == true))
            {
                return GetAttributeString(Element, StrAttributeName, ref StrFoundValue);
            }

            // Well it must be its child node look for it in child node collection
            IEnumerator ChildrenEnumerator = Element.GetEnumerator();

            while (ChildrenEnumerator.MoveNext() == true)
            {
                CXMLElement ChildElement = (CXMLElement)ChildrenEnumerator.Current;

                if (GetAttributeString(ChildElement, StrNodeName, StrAttributeName, ref StrFoundValue) == true)
                {
                    return true;
                }

            }

            return false;
        }


        private bool GetAttributeString(IEnumerator NamedListEnumberator, string StrNodeName, string StrAttributeName, ref string StrFoundValue)
        {

            while (NamedListEnumberator.MoveNext() == true)
            {
                // If the enumerator is a list of string pair collecation
                // Either you are a clone or a child of the base.
                // if it has more children go down the deep
                // False it could of contained a child so it must be looking for the 
                // next sibling.

                StStringPair StrPair = new StStringPair();

                if (StrPair.GetType() == NamedListEnumberator.Current.GetType())
                {
                    bool return_status = GetAttributeString(NamedListEnumberator, StrNodeName, StrAttributeName, ref StrFoundValue);
                    return return_status;
                }

                // Get the current data of the enumerator (I was having a problem with IEnumerator classes ignoreing there contaain so I did it this way
                // True, recursion
                // False, go to sibling
                CXMLElement XMLElement = (CXMLElement)NamedListEnumberator.Current;


                // The root item that contain the list must have the same name as the one we are querying
                if (String.Compare(XMLElement.m_strElementName, StrNodeName) == 0)
                {
                    IEnumerator AttributeEnumerator = XMLElement.GetEnumerator();

                    while (AttributeEnumerator.MoveNext() == true)
                    {
                        StStringPair StrAttribute = (StStringPair)AttributeEnumerator.Current;

                        if (String.Compare(StrAttribute.m_strName, StrAttributeName) == 0)
                        {
                            StrFoundValue = StrAttribute.m_strValue;
                            return true;
                        }
                    }
                }
                else
                {
                    // This may look like a mistake but it is not.
                    // The root Item we were examining may not be one we were looking for but could contain a child that had the attribute
                    // we are looking for.

                    bool return_status = GetAttributeString(XMLElement, StrNodeName, StrAttributeName, ref StrFoundValue);
                    return return_status;
                }
            }

            return false;
        }

    }
}
