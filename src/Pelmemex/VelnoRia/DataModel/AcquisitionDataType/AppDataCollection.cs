/*
 * Loads dye, quencher and probe type definitions from an XML file into the static ChemistryData
 * arrays, through one shared instance obtained from GetSingleton. RetrievePreDefinedAppData
 * decides whether a load is needed, parses the file, trying a second path if the first parse
 * fails, and checks the header. It then hands off to PopulateChemistryData, which reads counts and
 * numbered nodes one attribute at a time through the instance's CXMLParser. Probe types first get
 * name-only placeholders for their dye and quencher, and FillProbeTypeReporterDyesAndQuencherInfo
 * resolves those names against the loaded arrays as the last step. Any failure during population
 * logs the missing node and attribute, and the caller then resets all three arrays to null, so a
 * later call reads the file again.
 */
using System.Linq;

namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType
{
    using Pelmemex.VelnoRia.Common;
    using Pelmemex.VelnoRia.ErrorHandle;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization.Formatters.Soap;

    /// <summary>
    /// Lazy instantiation of the App Data (Dye, Probe and Quencher information)
    /// </summary>
    public class AppDataCollection
    {
        /// <summary>
        /// One parser exists per instance, and so one for the singleton. The attribute reads in
        /// PopulateChemistryData pass only node and attribute names, and they rely on the
        /// ParseXMLFile call made just before them in RetrievePreDefinedAppData.
        /// </summary>
        private CXMLParser m_XmlParser;
        /// <summary>
        /// Overwritten on each load that gets past parsing. Only its Company value is checked in
        /// this class.
        /// </summary>
        private PelmemexXmlHeaderInfo m_HeaderInfo;

        #region Singleton implementation
        /// <summary>
        /// Typed as object and cast back in GetSingleton. It stays null until the first
        /// GetSingleton call.
        /// </summary>
        private static object instance = null;
        /// <summary>
        /// Dedicated lock object for the creation step in GetSingleton, kept private so outside
        /// code cannot lock on it.
        /// </summary>
        private static object syncLock = new object();

        /// <summary>
        /// Private, so code outside the class has to go through GetSingleton to get an instance.
        /// </summary>
        private AppDataCollection()
        {
            m_XmlParser = new CXMLParser();
        }

        /// <summary>
        /// Retrieve pre defined dye, probe and quencher information
        /// </summary>
        /// <param name="bRetrieveDyeInformationOnly">true to retrieve dye information only;
        /// false to also retrieve quenchers and probe types</param>
        public bool RetrievePreDefinedAppData(bool bRetrieveDyeInformationOnly)
        {
            // A non-null dye array means a load already ran, so later calls return true without
            // rereading the file, unless quenchers and probe types are asked for and still missing.
            if (ChemistryData.DyeArray != null && (bRetrieveDyeInformationOnly ||
                (ChemistryData.QuencherArray != null && ChemistryData.ProbeTypeArray != null)))
            {
                // Returns without touching the parser, so a file changed on disk after a
                // successful load is not reread. For example, after a dye-only load, a call with
                // false finds QuencherArray null and parses the whole file again, rereading the
                // dyes too.
                return true;
            }

            // Parse the xml file
            bool bResult = m_XmlParser.ParseXMLFile(XML_FILE_PATH.strAppDataXmlfile, XML_FILE_PATH.strAppDataRoot);
            // The first attempt passes the configured name unchanged. A second path is built only
            // when this attempt fails.
            if (!bResult)
            {
                // Fallback: look for the same relative file name in the parent of the executable's
                // directory, for when the first parse fails.
                string appAssemblyFullPath = Assembly.GetEntryAssembly().Location;
                string appDirectory = Path.GetDirectoryName(appAssemblyFullPath);
                // Calling GetDirectoryName twice climbs one level. For an entry assembly at
                // /opt/app/bin/Tool.exe, appDirectory is /opt/app/bin, strAppParentDir is
                // /opt/app, and strXmlPath becomes /opt/app/ followed by the configured file name.
                string strAppParentDir = Path.GetDirectoryName(appDirectory);
                string strXmlPath = strAppParentDir + Path.DirectorySeparatorChar + XML_FILE_PATH.strAppDataXmlfile;
                bResult = m_XmlParser.ParseXMLFile(strXmlPath, XML_FILE_PATH.strAppDataRoot);
            }

            // bResult here comes from the fallback parse when the first parse failed, and from the
            // first parse otherwise. The logged message names only the configured file name, not
            // the fallback path that was tried.
            if (!bResult)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR1,
                    "Failed to process " + XML_FILE_PATH.strAppDataXmlfile + " with Root =" + XML_FILE_PATH.strAppDataRoot);
                return false;
            }

            // Runs only after a successful parse, on whichever of the two paths loaded.
            m_HeaderInfo = m_XmlParser.ReadHeaderInfo();
            // A header with no Company value is taken as an unreadable or foreign file, and
            // loading stops before any chemistry array is touched.
            if (m_HeaderInfo.Company == null)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR1,
                    "Failed to read Header " + XML_FILE_PATH.strAppDataXmlfile + " with Root =" + XML_FILE_PATH.strAppDataRoot);
                return false;
            }

            // Retrieve the information
            bResult = PopulateChemistryData(bRetrieveDyeInformationOnly);
            // On failure the three arrays are reset together, including any loaded by an earlier
            // call. PopulateChemistryData assigns each array before filling it and can stop
            // partway, and a partly filled DyeArray left in place would pass the early-return
            // check as if it were loaded.
            if (!bResult)
            {
                ChemistryData.DyeArray = null;
                ChemistryData.QuencherArray = null;
                ChemistryData.ProbeTypeArray = null;
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR1,
                    "Failed to retrieve Chemistry Data from  " + XML_FILE_PATH.strAppDataXmlfile);
                return false;
            }

            // In dye-only mode, true says nothing about quenchers or probe types.
            return true;
        }

        /// <summary>
        /// Member names double as XML element and attribute names through ToString(), so renaming a
        /// member changes the file format it reads.
        /// </summary>
        private enum eChemistryData { Dyes, DefaultAutoExposure, Dye, Quenchers, Quencher, ProbeTypes, ProbeType, Detectors, Name, ReferenceID, Description, Barcode,
                                /// <summary>
                                /// Members with an i, b or d prefix match attribute names in the
                                /// file exactly, prefix included. Dye, Quencher and ProbeType also
                                /// serve as node-name stems that get a number appended.
                                /// </summary>
                                iNumOfDyes, bCanBeUsedAsPassiveReference, dPassiveReferenceDefaultExposureTime, 
                                EmissionWaveLength, ExcitationWaveLength, EmissionFilterWaveLength, ExcitationFilterWaveLength, 
                                EmissionFilterBandwidth, ExcitationFilterBandwidth, iNumOfQuenchers, bEmissionType,
                                iNumOfProbeTypes, ReporterDye, dDefaultExposureTime, dTargetInitialUpperIntensity, dTargetInitialDesiredIntensity, dTargetInitialLowerIntensity, 
                                /// <summary>
                                /// ExposureRatio60To20 is the only attribute that
                                /// PopulateChemistryData treats as optional.
                                /// </summary>
                                ExposureRatio60To20
        }
        /// <summary>
        /// Reads dyes, then quenchers, then probe types, and then links each probe type to its dye
        /// and quencher. Any missing required attribute logs the node and attribute name and
        /// returns false at once.
        /// </summary>
        private bool PopulateChemistryData(bool bRetrieveDyeInformationOnly)
        {
            // Rebuilt for each dye, quencher and probe type as a stem plus a one-based index. It
            // is used in the error messages as well as in the lookups.
            string strNodeName;
            // Each count is read from its container node's attribute, and then sizes the matching
            // array and bounds its loop.
            int iNumOfDyes = 0;
            int iNumOfQuenchers = 0;
            int iNumOfProbeTypes = 0;
            // One loop index shared by all three loops. Each for statement resets it to zero.
            int i = 0;            

            // A failure here returns before any ChemistryData array is assigned, so the caller's
            // reset only clears state left from earlier.
            if (!m_XmlParser.GetAttributeValue(eChemistryData.Dyes.ToString(), eChemistryData.iNumOfDyes.ToString(), ref iNumOfDyes))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                    "Failed to retrieve " + eChemistryData.Dyes.ToString() + "->" + eChemistryData.iNumOfDyes.ToString());
                return false;
            }

            // Auto-exposure defaults are read once here and copied into every dye below, so all
            // dyes share the same passive-reference exposure and target intensities.
            _DyeDefaultAutoExposure strctDefaultAutoExposure = new _DyeDefaultAutoExposure();

            // The four DefaultAutoExposure reads all target the same node, and each one is
            // required. A single missing attribute fails the load even though no dye has been read
            // yet.
            if (!m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dPassiveReferenceDefaultExposureTime.ToString(),
                ref strctDefaultAutoExposure.dPassiveReferenceDefaultExposureTime))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dPassiveReferenceDefaultExposureTime.ToString());
                return false;
            }

            if (!m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dTargetInitialUpperIntensity.ToString(),
                ref strctDefaultAutoExposure.dTargetInitialUpperIntensity))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dTargetInitialUpperIntensity.ToString());
                return false;
            }

            if (!m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dTargetInitialDesiredIntensity.ToString(),
                ref strctDefaultAutoExposure.dTargetInitialDesiredIntensity))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dTargetInitialDesiredIntensity.ToString());
                return false;
            }

            if (!m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dTargetInitialLowerIntensity.ToString(),
                ref strctDefaultAutoExposure.dTargetInitialLowerIntensity))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dTargetInitialLowerIntensity.ToString());
                return false;
            }

            // The array is sized from iNumOfDyes before any dye is read. A count of zero gives an
            // empty array, which still counts as loaded for the check in
            // RetrievePreDefinedAppData.
            ChemistryData.DyeArray = new Dye[iNumOfDyes];
            // A negative iNumOfDyes makes the array creation just above throw OverflowException,
            // which nothing in this class catches. A count smaller than the number of DyeN nodes
            // in the file leaves the extra nodes unread.
            for (i = 0; i < iNumOfDyes; i++)
            {
                // The element is created before its attributes are read, because each read passes
                // one of its fields by ref.
                ChemistryData.DyeArray[i] = new Dye();

                // Dye nodes are numbered from 1, for example Dye1, Dye2, Dye3 when iNumOfDyes is
                // 3. A gap in the numbering fails the whole load.
                strNodeName = eChemistryData.Dye.ToString() + Convert.ToString(i + 1);
                // Name is the key that FillProbeTypeReporterDyesAndQuencherInfo later matches
                // against each probe type's ReporterDye attribute, so its exact spelling and case
                // matter.
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Name.ToString(), ref ChemistryData.DyeArray[i].Name))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Name.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.DyeArray[i].ReferenceID))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Description.ToString(), ref ChemistryData.DyeArray[i].Description))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Description.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Barcode.ToString(), ref ChemistryData.DyeArray[i].Barcode))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                // Attribute names and field names differ here. The fields carry a d prefix, and
                // the two bandwidth attributes fill fields named with WaveBandwidth.
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.EmissionWaveLength.ToString(), ref ChemistryData.DyeArray[i].dEmissionWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.EmissionWaveLength.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ExcitationWaveLength.ToString(), ref ChemistryData.DyeArray[i].dExcitationWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ExcitationWaveLength.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.EmissionFilterWaveLength.ToString(), ref ChemistryData.DyeArray[i].dEmissionFilterWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.EmissionFilterWaveLength.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ExcitationFilterWaveLength.ToString(), ref ChemistryData.DyeArray[i].dExcitationFilterWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ExcitationFilterWaveLength.ToString());
                    return false;
                }

                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.EmissionFilterBandwidth.ToString(), ref ChemistryData.DyeArray[i].dEmissionFilterWaveBandwidth))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.EmissionFilterBandwidth.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ExcitationFilterBandwidth.ToString(), ref ChemistryData.DyeArray[i].dExcitationFilterWaveBandwidth))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ExcitationFilterBandwidth.ToString());
                    return false;
                }

                // Unlike the 60-to-20 ratio below, this attribute is required for every dye.
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.bCanBeUsedAsPassiveReference.ToString(), ref ChemistryData.DyeArray[i].bCanBeUsedAsPassiveReference))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.bCanBeUsedAsPassiveReference.ToString());

                    return false;
                }

                // This attribute is optional. When it is absent the ratio defaults to 1.0, and no
                // error is logged.
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ExposureRatio60To20.ToString(), ref ChemistryData.DyeArray[i].d60To20ExposureRatio))
                {
                    ChemistryData.DyeArray[i].d60To20ExposureRatio = 1.0;
                }

                // These four copies come only after every per-dye read has passed. A dye that
                // fails partway never receives them, and the caller discards the whole load in
                // that case anyway.
                ChemistryData.DyeArray[i].dPassiveReferenceDefaultExposureTime = strctDefaultAutoExposure.dPassiveReferenceDefaultExposureTime;
                ChemistryData.DyeArray[i].dTargetInitialUpperIntensity = strctDefaultAutoExposure.dTargetInitialUpperIntensity;
                ChemistryData.DyeArray[i].dTargetInitialDesiredIntensity = strctDefaultAutoExposure.dTargetInitialDesiredIntensity;
                ChemistryData.DyeArray[i].dTargetInitialLowerIntensity = strctDefaultAutoExposure.dTargetInitialLowerIntensity;
            }

            // Dye-only mode stops here and leaves the quencher and probe type arrays untouched,
            // null on a first load.
            if (bRetrieveDyeInformationOnly)
            {
                return true;
            }

            // Reached only in full mode. A failure from here on still reaches the caller's reset,
            // which also clears the dye array just filled, so a full load either fills all three
            // arrays or leaves none of them set.
            if (!m_XmlParser.GetAttributeValue(eChemistryData.Quenchers.ToString(), eChemistryData.iNumOfQuenchers.ToString(), ref iNumOfQuenchers))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                    "Failed to retrieve " + eChemistryData.Quenchers.ToString() + "->" + eChemistryData.iNumOfQuenchers.ToString());
                return false;
            }

            // Same sizing rule as for dyes. A count of zero gives an empty array, and then no
            // probe type's quencher name can be linked.
            ChemistryData.QuencherArray = new Quencher[iNumOfQuenchers];
            for (i = 0; i < iNumOfQuenchers; i++)
            {
                ChemistryData.QuencherArray[i] = new Quencher();

                // Quencher nodes are numbered from 1, in the same way as dyes.
                strNodeName = eChemistryData.Quencher.ToString() + Convert.ToString(i + 1);
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Name.ToString(), ref ChemistryData.QuencherArray[i].Name))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Name.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.QuencherArray[i].ReferenceID))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Description.ToString(), ref ChemistryData.QuencherArray[i].Description))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Description.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Barcode.ToString(), ref ChemistryData.QuencherArray[i].Barcode))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                // bEmissionType is read only for quenchers. Quenchers carry no auto-exposure
                // values and no exposure ratio.
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.bEmissionType.ToString(), ref ChemistryData.QuencherArray[i].bEmissionType))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.bEmissionType.ToString());
                    return false;
                }

                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.EmissionWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dEmissionWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.EmissionWaveLength.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ExcitationWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dExcitationWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ExcitationWaveLength.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.EmissionFilterWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dEmissionFilterWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.EmissionFilterWaveLength.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ExcitationFilterWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dExcitationFilterWaveLength))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ExcitationFilterWaveLength.ToString());
                    return false;
                }

                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.EmissionFilterBandwidth.ToString(), ref ChemistryData.QuencherArray[i].dEmissionFilterWaveBandwidth))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.EmissionFilterBandwidth.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ExcitationFilterBandwidth.ToString(), ref ChemistryData.QuencherArray[i].dExcitationFilterWaveBandwidth))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ExcitationFilterBandwidth.ToString());
                    return false;
                }
            }

            // The probe type count is required even in a file that defines no probe type. A value
            // of 0 then gives an empty array.
            if (!m_XmlParser.GetAttributeValue(eChemistryData.ProbeTypes.ToString(), eChemistryData.iNumOfProbeTypes.ToString(), ref iNumOfProbeTypes))
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                    "Failed to retrieve " + eChemistryData.ProbeTypes.ToString() + "->" + eChemistryData.iNumOfProbeTypes.ToString());
                return false;
            }

            ChemistryData.ProbeTypeArray = new ProbeType[iNumOfProbeTypes];
            for (i = 0; i < iNumOfProbeTypes; i++)
            {
                ChemistryData.ProbeTypeArray[i] = new ProbeType();

                // Probe type nodes are numbered from 1. Their exposure and target intensities come
                // from each node itself, not from the DefaultAutoExposure values.
                strNodeName = eChemistryData.ProbeType.ToString() + Convert.ToString(i + 1);
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Name.ToString(), ref ChemistryData.ProbeTypeArray[i].Name))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Name.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.ProbeTypeArray[i].ReferenceID))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Description.ToString(), ref ChemistryData.ProbeTypeArray[i].Description))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Description.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Barcode.ToString(), ref ChemistryData.ProbeTypeArray[i].Barcode))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.dDefaultExposureTime.ToString(), ref ChemistryData.ProbeTypeArray[i].dDefaultExposureTime))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.dDefaultExposureTime.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.dTargetInitialUpperIntensity.ToString(), ref ChemistryData.ProbeTypeArray[i].dTargetInitialUpperIntensity))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.dTargetInitialUpperIntensity.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.dTargetInitialDesiredIntensity.ToString(), ref ChemistryData.ProbeTypeArray[i].dTargetInitialDesiredIntensity))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.dTargetInitialDesiredIntensity.ToString());
                    return false;
                }
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.dTargetInitialLowerIntensity.ToString(), ref ChemistryData.ProbeTypeArray[i].dTargetInitialLowerIntensity))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.dTargetInitialLowerIntensity.ToString());
                    return false;
                }

                // For now the reporter dye and the quencher are placeholders that hold only a
                // name. FillProbeTypeReporterDyesAndQuencherInfo later swaps them for the shared
                // array entries.
                ChemistryData.ProbeTypeArray[i].ReporterDye = new Dye();
    			// For example, a ReporterDye attribute of X stores X as the placeholder's Name.
    			// Linking later replaces the placeholder with the first DyeArray entry whose Name
    			// is exactly X.
    			if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.ReporterDye.ToString(), ref ChemistryData.ProbeTypeArray[i].ReporterDye.Name))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.ReporterDye.ToString());
                    return false;
                }
				
                ChemistryData.ProbeTypeArray[i].quencher = new Quencher();
                // The attribute name here is the same Quencher string used as the quencher
                // node-name stem, so one enum member serves both roles.
                if (!m_XmlParser.GetAttributeValue(strNodeName, eChemistryData.Quencher.ToString(), ref ChemistryData.ProbeTypeArray[i].quencher.Name))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.APP_DATA_ERROR2,
                        "Failed to retrieve " + strNodeName + "->" + eChemistryData.Quencher.ToString());
                    return false;
                }
            }

            // Linking must run after all three arrays are filled. Its return value is ignored.
            FillProbeTypeReporterDyesAndQuencherInfo();
            // Also true when some probe type names matched nothing, because the linking step
            // reports no mismatch.
            return true;
        }

        /// <summary>
        /// Replaces each probe type's placeholder dye and quencher with the first loaded entry of
        /// the same name, compared case-sensitively. Afterwards a probe type and the dye array
        /// share the same Dye object. An unmatched name keeps its placeholder, which holds only the
        /// name and default values.
        /// </summary>
        private bool FillProbeTypeReporterDyesAndQuencherInfo()
        {
            // All three arrays are non-null here, because the only caller invokes this method at
            // the end of a full-mode PopulateChemistryData, after every array has been filled.
            int iNumOfProbeTypes = ChemistryData.ProbeTypeArray.Length;
            int iNumOfDyes = ChemistryData.DyeArray.Length;
            int iNumOfQuenchers = ChemistryData.QuencherArray.Length;

            // The work is the number of probe types times the sum of dyes and quenchers, in
            // comparisons. For example, 10 probe types, 6 dyes and 4 quenchers give at most 10 ×
            // (6 + 4) = 100 comparisons.
            for (int i = 0; i < iNumOfProbeTypes; i++)
            {
                for (int j = 0; j < iNumOfDyes; j++)
                {
                    // string.Compare with two string arguments uses the current culture and is
                    // case-sensitive, so abc and ABC do not match.
                    if (string.Compare(ChemistryData.ProbeTypeArray[i].ReporterDye.Name, 
                        ChemistryData.DyeArray[j].Name) == 0)
                    {
                        // Assigning the array entry drops the placeholder. After this, the probe
                        // type's ReporterDye carries the full wavelength and exposure values read
                        // for that dye.
                        ChemistryData.ProbeTypeArray[i].ReporterDye = ChemistryData.DyeArray[j];
                        // Leaving the loop here means a later dye with a duplicate name is never
                        // considered. Duplicate names in the file are not reported.
                        break;
                    }
                }

                // The quencher search runs for every probe type, whether or not its dye matched.
                for (int k = 0; k < iNumOfQuenchers; k++)
                {
                    if (string.Compare(ChemistryData.ProbeTypeArray[i].quencher.Name,
                        ChemistryData.QuencherArray[k].Name) == 0)
                    {
                        ChemistryData.ProbeTypeArray[i].quencher = ChemistryData.QuencherArray[k];
                        break;
                    }
                }
            }

            // Always true, since unmatched names are not counted or reported.
            return true;
        }

        /// <summary>
        /// Double-checked lock, so concurrent first calls build only one instance. The chemistry
        /// data itself sits in the static ChemistryData arrays, not in this instance.
        /// </summary>
        public static AppDataCollection GetSingleton()
        {
            // The first check, made without the lock, lets calls skip locking once the instance
            // exists.
            if (instance == null)
            {
                lock (syncLock)
                {
                    // The second check, inside the lock, catches a thread that created the
                    // instance while this one was waiting.
                    if (instance == null)
                    {
                        // Construction only creates the parser. Nothing is read from disk until
                        // RetrievePreDefinedAppData is called.
                        instance = new AppDataCollection();
                    }
                }
            }

            // The cast succeeds because instance is only ever assigned an AppDataCollection.
            return (AppDataCollection)instance;
        }
        #endregion Singleton implementation
    }
}
