/*
 * Loads a temperature run protocol into segments, each of which is repeated a given number of
 * times and holds a list of slices, and turns it into an ordered list of script commands.
 * ParseProtocolXMLFile reads the run name, the segment count and every slice's attributes from an
 * XML file. ParseNewProtocol instead takes a template model through ProtocolModelTranslator. Both
 * paths end in TranslateToScripts_Modified, which rebuilds ScriptsMappingList from NumOfSegments
 * and SegmentArray, so the list reflects the last parse. Callers share one instance through
 * GetSingleton, so its segments, name and scripts are common state.
 */
using System;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public class ProtocolParser
    {
        /// <summary>
        /// Member names are turned into XML element names with ToString, so their spelling must
        /// match the file exactly. Segment and Slice get 1-based numbers appended, for example
        /// Segment2 and Segment2_Slice3.
        /// </summary>
        public enum eProtoclXmlElements
        {
            Run_Protocol,
            Segment,
            Slice
        };

        /// <summary>
        /// These names are likewise looked up as XML attribute names through ToString, so renaming
        /// a member changes which attribute is read.
        /// </summary>
        public enum eProtocolXmlAttributes
        {
            Name,
            Number_Of_Segments,
            Number_Of_Repeats,
            Number_Of_Slices,
            Type,
            Holding_Time,
            Wait_For_Reach_Target,
            Target_Temperature,
            Slope_For_Target_Temperature,
            Image_Capture_Mode
        };

        private int m_iNumOfSegments;
        private string m_strProtocolFileName;
        private string m_strProtocolName;
        /// <summary>
        /// Set to empty at the start of each script translation and written to the trace output at
        /// its end.
        /// </summary>
        private string m_Scripts = "";

        private PelmemexXmlHeaderInfo m_PelmemexXmlHeaderInfo;
        private CXMLParser m_XmlParser;
        private Segment[] SegmentArray;
        /// <summary>
        /// syncLock guards creation and release of the shared instance. instance is typed as object
        /// and cast back in GetSingleton.
        /// </summary>
        private static object syncLock = new object();
        private static object instance = null;

        // Managed Script Container
        public ArrayList ScriptsMappingList = new ArrayList();

        public ProtocolParser()
        {

        }

        #region Properties
        public int NumOfSegments
        {
            get { return m_iNumOfSegments; }
            set { m_iNumOfSegments = value; }
        }
        public string ProtocolFileName
        {
            get { return m_strProtocolFileName; }
            set { m_strProtocolFileName = value; }
        }
        public string ProtocolName
        {
            get { return m_strProtocolName; }
            set { m_strProtocolName = value; }
        }
        public string Scripts
        {
            get { return m_Scripts; }
            set { m_Scripts = value; }
        }



        /// <summary>
        /// Adds each slice's Holding_Time times its segment's repeat count, plus 10 per repeat for
        /// each slice that waits for its target. For example, 40 repeats of a slice holding 15 with
        /// waiting on gives 40*15 + 40*10 = 1000. If no protocol has been parsed, SegmentArray is
        /// null and the foreach throws NullReferenceException.
        /// </summary>
        public double GetEstimatedProtocolTime()
        {
            double imagingTime = 0;

            foreach (Segment seg in SegmentArray)
            {
                foreach (Slice sl in seg.SliceArray)
                {
                    imagingTime += sl.Holding_Time * seg.iNumOfRepeats;
                    if (sl.Wait_For_Reach_Target == true)
                    {
                        imagingTime += 10 * seg.iNumOfRepeats;
                    }
                }
            }
            return imagingTime;
        }

        /// <summary>
        /// Re-reads the header from the last parsed file on each access rather than returning the
        /// cached m_PelmemexXmlHeaderInfo; it fails if no XML file has been parsed yet.
        /// </summary>
        public PelmemexXmlHeaderInfo ProtocolHeaderInfo
        {
            get
            {
                return m_XmlParser.ReadHeaderInfo();
            }
        }
        public Segment[] Segments
        {
            get { return SegmentArray; }
            set { SegmentArray = value; }
        }
        #endregion

        /// <summary>
        /// Double-checked creation. The outer check skips the lock once an instance exists, and the
        /// inner check stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static ProtocolParser GetSingleton()
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new ProtocolParser();
                    }
                }
            }

            return (ProtocolParser)instance;
        }

        /// <summary>
        /// After this call a later GetSingleton that finds no instance creates a new one.
        /// </summary>
        public static void ReleaseSingleton()
        {
            lock (syncLock)
            {
                instance = null;
            }
        }


        /// <summary>
        /// Returns false after logging at the first required attribute that cannot be read, which
        /// leaves SegmentArray partly filled. It throws InvalidOperationException when the segment
        /// count is below 1. m_XmlParser is replaced before anything else, so ProtocolHeaderInfo
        /// reads this file even when the parse fails later.
        /// </summary>
        public bool ParseProtocolXMLFile(string strXMLFile)
        {
            string strElementName;
            string str;
            int i;
            int j;
            string strAttName;
            string strSliceType;

            m_XmlParser = new CXMLParser();
            bool bVal = m_XmlParser.ParseXMLFile(strXMLFile, XML_FILE_PATH.strProtocolXmlRoot);
            if (bVal == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.XML_PARSE_ERROR, "Failed to process " + strXMLFile + " with Root =" + XML_FILE_PATH.strProtocolXmlRoot);
                return false;
            }

            // The file name is recorded only once the XML has loaded under the expected root.
            ProtocolFileName = strXMLFile;

            m_PelmemexXmlHeaderInfo = m_XmlParser.ReadHeaderInfo();




            if (m_XmlParser.GetAttributeValue(eProtoclXmlElements.Run_Protocol.ToString(), eProtocolXmlAttributes.Name.ToString(), ref m_strProtocolName) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + eProtoclXmlElements.Run_Protocol.ToString() + "->" + eProtocolXmlAttributes.Name.ToString() + " in " + strXMLFile);
                return false;
            }
            if (m_XmlParser.GetAttributeValue(eProtoclXmlElements.Run_Protocol.ToString(), eProtocolXmlAttributes.Number_Of_Segments.ToString(), ref m_iNumOfSegments) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + eProtoclXmlElements.Run_Protocol.ToString() + "->" + eProtocolXmlAttributes.Number_Of_Segments.ToString() + " in " + strXMLFile);
                return false;
            }
            if (this.NumOfSegments < 1)
            {
                //Must throw an exception. IFC cannot use the program with incorrect 
                //protocol file.

                str = "Failed to parse Protocol number of segments. \n";
                str += "Please check the file, " + this.ProtocolFileName;
                throw new InvalidOperationException(str);
            }

            // Segment i is read from the element named Segment followed by i+1, so the file's
            // numbering must run from 1 to NumOfSegments without gaps.
            SegmentArray = new Segment[NumOfSegments];
            for (i = 0; i < NumOfSegments; i++)
            {

                strElementName = eProtoclXmlElements.Segment.ToString() + (i + 1);


                if (m_XmlParser.GetAttributeValue(strElementName, eProtocolXmlAttributes.Number_Of_Repeats.ToString(), ref SegmentArray[i].iNumOfRepeats) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + strElementName + "->" + eProtocolXmlAttributes.Number_Of_Repeats.ToString() + " in " + strXMLFile);
                    return false;
                }
                if (m_XmlParser.GetAttributeValue(strElementName, eProtocolXmlAttributes.Number_Of_Slices.ToString(), ref SegmentArray[i].iNumOfSlices) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + strElementName + "->" + eProtocolXmlAttributes.Number_Of_Slices.ToString() + " in " + strXMLFile);
                    return false;
                }
                // The slice array takes its size from the file's count. A negative count makes
                // array creation throw OverflowException.
                SegmentArray[i].SliceArray = new Slice[SegmentArray[i].iNumOfSlices];
                strSliceType = "";
                for (j = 0; j < SegmentArray[i].iNumOfSlices; j++)
                {
                    // Each slice has its own element, named from the segment element, an
                    // underscore, Slice and a 1-based number, for example Segment1_Slice2.
                    strAttName = strElementName + "_" + eProtoclXmlElements.Slice.ToString() + (j + 1);
                    if (m_XmlParser.GetAttributeValue(strAttName, eProtocolXmlAttributes.Type.ToString(), ref strSliceType) == false)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + strAttName + "->" + eProtocolXmlAttributes.Type.ToString() + " in " + strXMLFile);
                        return false;
                    }
                    // A type that matches no known name becomes UNKNOWN_SLICE_TYPE. Such a slice
                    // still gets a progress command during translation, but no temperature or
                    // capture commands.
                    SegmentArray[i].SliceArray[j].SliceType = ConvertSliceType(strSliceType);

                    if (m_XmlParser.GetAttributeValue(strAttName, eProtocolXmlAttributes.Holding_Time.ToString(), ref SegmentArray[i].SliceArray[j].Holding_Time) == false)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + strAttName + "->" + eProtocolXmlAttributes.Holding_Time.ToString() + " in " + strXMLFile);
                        return false;
                    }
                    // Wait_For_Reach_Target is the only optional slice attribute. When it is
                    // missing, the slice defaults to waiting for the target.
                    if (m_XmlParser.GetAttributeValue(strAttName, eProtocolXmlAttributes.Wait_For_Reach_Target.ToString(), ref SegmentArray[i].SliceArray[j].Wait_For_Reach_Target) == false)
                    {
                        SegmentArray[i].SliceArray[j].Wait_For_Reach_Target = true; //by default always reach target temperature
                    }
                    if (m_XmlParser.GetAttributeValue(strAttName, eProtocolXmlAttributes.Target_Temperature.ToString(), ref SegmentArray[i].SliceArray[j].Target_Temperature) == false)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + strAttName + "->" + eProtocolXmlAttributes.Target_Temperature.ToString() + " in " + strXMLFile);
                        return false;
                    }
                    if (m_XmlParser.GetAttributeValue(strAttName, eProtocolXmlAttributes.Slope_For_Target_Temperature.ToString(), ref SegmentArray[i].SliceArray[j].Ramp_Rate) == false)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + strAttName + "->" + eProtocolXmlAttributes.Slope_For_Target_Temperature.ToString() + " in " + strXMLFile);
                        return false;
                    }
                    // strSliceType is reused here to hold the capture-mode text before it is
                    // converted.
                    if (m_XmlParser.GetAttributeValue(strAttName, eProtocolXmlAttributes.Image_Capture_Mode.ToString(), ref strSliceType) == false)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.ATTRIBUTE_NOT_EXIST, "Failed to read " + strAttName + "->" + eProtocolXmlAttributes.Image_Capture_Mode.ToString() + " in " + strXMLFile);
                        return false;
                    }
                    SegmentArray[i].SliceArray[j].CaptureMode = ConvertCaptureMode(strSliceType);
                }
            }
            TranslateToScripts_Modified();
            return true;
        }

        /// <summary>
        /// Returns false for a null model or a failed compensation. Otherwise it builds the
        /// expert-time model using imageCaptureTime, compensates it, passes it to
        /// TranslateModelToParser, and then builds scripts from whatever NumOfSegments and
        /// SegmentArray hold at that point.
        /// </summary>
        public bool ParseNewProtocol(ProtocolModelTemplate protocolModel, double imageCaptureTime)
        {
            if (protocolModel == null) return false;

            ProtocolModelTemplate expertTemplateModel = protocolModel.GetExpertTimeModel(imageCaptureTime);
            ProtocolModelTemplate compensatedModel = ProtocolModelTranslator.CompensateModel(expertTemplateModel);
            if (compensatedModel == null) return false;
            ProtocolModelTranslator.TranslateModelToParser(compensatedModel);
            TranslateToScripts_Modified();
            return true;
        }

        /// <summary>
        /// A null result from ReadFromFile reaches ParseNewProtocol and comes back as false.
        /// </summary>
        public bool ParseNewProtocolFile(string strXMLFile, double imageCaptureTime)
        {
            ProtocolModelTemplate protocolModel = ProtocolModelTemplate.ReadFromFile(strXMLFile);
            return ParseNewProtocol(protocolModel, imageCaptureTime);
        }

        /// <summary>
        /// There is no bounds check, so an out-of-range index throws IndexOutOfRangeException. The
        /// next script translation overwrites every MessageIndex.
        /// </summary>
        public void SetSliceMessgeID(int seg_index, int slc_index, int msg_id)
        {
            SegmentArray[seg_index].SliceArray[slc_index].MessageIndex = msg_id;
        }


        #region private methods
        /// <summary>
        /// Matching ignores case because the input is upper-cased and compared with the enum names,
        /// so hold_target maps to HOLD_TARGET. Any other text gives UNKNOWN_SLICE_TYPE.
        /// </summary>
        private eSliceType ConvertSliceType(string strVal)
        {
            string strType = strVal.ToUpper();
            if (strType.CompareTo(eSliceType.HOLD_TARGET.ToString()) == 0)
            {
                return eSliceType.HOLD_TARGET;
            }
            else if (strType.CompareTo(eSliceType.CAPTURE_IMAGE.ToString()) == 0)
            {
                return eSliceType.CAPTURE_IMAGE;
            }
            else if (strType.CompareTo(eSliceType.CONTINUE_CAPTURE.ToString()) == 0)
            {
                return eSliceType.CONTINUE_CAPTURE;
            }
            else
            {
                return eSliceType.UNKNOWN_SLICE_TYPE;
            }
        }

        /// <summary>
        /// Upper-cases the text and compares it with the enum names, so smart_time gives
        /// SMART_TIME. Any other value gives CAPTURE_MODE_NONE.
        /// </summary>
        private eCaptureMode ConvertCaptureMode(string strVal)
        {
            string strMode = strVal.ToUpper();
            if (strMode.CompareTo(eCaptureMode.EXPERT_TIME.ToString()) == 0)
            {
                return eCaptureMode.EXPERT_TIME;
            }
            else if (strMode.CompareTo(eCaptureMode.SMART_TIME.ToString()) == 0)
            {
                return eCaptureMode.SMART_TIME;
            }
            else
            {
                return eCaptureMode.CAPTURE_MODE_NONE;
            }
        }

        /// <summary>
        /// First counts the slices with repeats unrolled, so progress can be shown as a percentage.
        /// For example, a segment of 1 repeat with 2 slices and a segment of 40 repeats with 3
        /// slices give 2 + 120 = 122. It then emits commands for each slice of each repeat in
        /// order. A slice in a repeated segment ends up holding the message index of its last
        /// repetition.
        /// </summary>
        private bool TranslateToScripts_Modified()
        {
            this.Scripts = "";
            ScriptsMappingList.Clear();

            //total slice number in protocol
            int total_slice_num = 0;
            for (int i = 0; i < this.NumOfSegments; i++)
            {
                for (int j = 0; j < this.SegmentArray[i].iNumOfRepeats; j++)
                {
                    total_slice_num += this.SegmentArray[i].iNumOfSlices;
                }
            }



            //PCR cycle index
            int cycleIndex = 0;

            //Script Index
            int msg_index = 0;

            for (int i = 0; i < this.NumOfSegments; i++)
            {
                for (int j = 0; j < this.SegmentArray[i].iNumOfRepeats; j++)
                {
                    for (int k = 0; k < this.SegmentArray[i].iNumOfSlices; k++)
                    {
                        //Update msg_index
                        SegmentArray[i].SliceArray[k].MessageIndex = msg_index;
                        msg_index++;

                        // Integer division. With 122 slices in total, the 6th gives 600/122 = 4,
                        // and the last gives 100.
                        int progressPct = 100 * msg_index / total_slice_num;

                        //Add progress percentage message
                        int PCR_progress = progressPct + (this.SegmentArray[i].SliceArray[k].MessageIndex << 8);
                        AddScriptMapping(eScriptID.updatechiprunstatus, 2, SegmentArray[i].SliceArray[k].PCRCycleIndex, PCR_progress);

                        switch (this.SegmentArray[i].SliceArray[k].SliceType)
                        {
                            // Sets the ramp, then the target temperature, then holds. Both
                            // temperature commands carry the slice's wait flag.
                            case eSliceType.HOLD_TARGET:
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[i].SliceArray[k].Ramp_Rate, null);
                                AddScriptMapping(eScriptID.settemp, 2, SegmentArray[i].SliceArray[k].Target_Temperature, SegmentArray[i].SliceArray[k].Wait_For_Reach_Target);
                                AddScriptMapping(eScriptID.holdtemp, 2, SegmentArray[i].SliceArray[k].Holding_Time, SegmentArray[i].SliceArray[k].Wait_For_Reach_Target);
                                break;

                            // The same sequence as HOLD_TARGET, followed by a capture in the
                            // slice's capture mode with 0 as its second parameter.
                            case eSliceType.CAPTURE_IMAGE:
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[i].SliceArray[k].Ramp_Rate, null);
                                AddScriptMapping(eScriptID.settemp, 2, SegmentArray[i].SliceArray[k].Target_Temperature, SegmentArray[i].SliceArray[k].Wait_For_Reach_Target);
                                AddScriptMapping(eScriptID.holdtemp, 2, SegmentArray[i].SliceArray[k].Holding_Time, SegmentArray[i].SliceArray[k].Wait_For_Reach_Target);
                                AddScriptMapping(eScriptID.capture, 2, SegmentArray[i].SliceArray[k].CaptureMode, 0);
                                break;

                            // There is no separate hold command. Holding_Time goes to the capture
                            // command as its second parameter, and the set temperature does not
                            // wait for the target.
                            case eSliceType.CONTINUE_CAPTURE:
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[i].SliceArray[k].Ramp_Rate, null);
                                AddScriptMapping(eScriptID.settemp, 2, SegmentArray[i].SliceArray[k].Target_Temperature, false); //if false, it will not pause to wait chip temperature reaches the target temperature
                                AddScriptMapping(eScriptID.capture, 2, SegmentArray[i].SliceArray[k].CaptureMode, SegmentArray[i].SliceArray[k].Holding_Time);
                                break;

                            // Unknown slice types emit only the progress command added above.
                            default:
                                break;
                        }
                    }
                }
            }

            System.Diagnostics.Trace.WriteLine(Scripts);
            return true;

        }
        // Add methods
        private int AddScriptMapping(eScriptID ScriptID, int iNumberOfParameters, object ObjParam1, object ObjParam2)
        {
            // Every mapping stores two parameter slots, so single-parameter commands such as
            // setramp keep a null second slot. iNumberOfParameters tells consumers how many slots
            // count. The method always returns 1.
            ScriptsMapping myMapping = new ScriptsMapping();
            myMapping.iScriptID = (int)ScriptID;
            myMapping.ScriptName = ScriptID.ToString();
            myMapping.iNumberOfParameters = iNumberOfParameters;
            myMapping.ParameterList.Add(ObjParam1);
            myMapping.ParameterList.Add(ObjParam2);
            ScriptsMappingList.Add(myMapping);

            return 1;
        }

        /// <summary>
        /// Builds one line per mapping: the numeric id and the parameter count in brackets, then
        /// the name, then each parameter, with null printed as 0. A setramp entry with ramp 2.5
        /// prints its id, (1), setramp, then 2.5 0.
        /// </summary>
        public string DumpScriptMappingList()
        {
            string ScriptDump = "";

            IEnumerator myEnumerator = ScriptsMappingList.GetEnumerator();

            while (myEnumerator.MoveNext())
            {
                ScriptsMapping myMapping = (ScriptsMapping)myEnumerator.Current;
                ScriptDump = ScriptDump + "[" + myMapping.iScriptID.ToString() + "(" + myMapping.iNumberOfParameters.ToString() + ")]";
                ScriptDump = ScriptDump + myMapping.ScriptName + " ";

                IEnumerator ParamEnum = myMapping.ParameterList.GetEnumerator();

                while (ParamEnum.MoveNext())
                {
                    if (ParamEnum.Current != null)
                        ScriptDump = ScriptDump + ParamEnum.Current.ToString() + " ";
                    else
                        ScriptDump = ScriptDump + "0" + " ";
                }
                ScriptDump = ScriptDump + "\n";
            }

            return ScriptDump;
        }

        public int GetScriptsCount()
        {
            int iCount = this.ScriptsMappingList.Count;
            return iCount;
        }
        #endregion private methods
    }
}
