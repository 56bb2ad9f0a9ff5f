/*
 * Keeps one current ChipRun in memory, saves it to a SOAP file and loads it back, with a binder
 * that maps stored type names onto current types and a DateTime surrogate used only under Mono.
 * ChipRunControl forwards most properties straight to the current run and tracks whether it has
 * been saved and the last error text. Loading replaces the run, then adds a matching uniformity
 * normalization from a Data subfolder if one exists, marks the run read-only when the file cannot
 * be opened for writing, and calls CreateSchemaBackup. A lazily created process-wide instance is
 * available through GetSingleton.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Runtime.Serialization;
using System.Collections;



namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class is used to serialize/deserialize ChipRun objects. It has a binder that converts old formats
    /// to new formats so that serialization and deserialization always work on the ChipRun objects.
    /// 
    /// @see ChipRunSerializationBinder
    /// </summary>
    
    public class ChipRunSerializationBinder : System.Runtime.Serialization.SerializationBinder
    {

        /// <summary>
        /// The first four checks compare full type names case-insensitively and ignore the stored
        /// assembly name entirely, so "pelmemex.velnoria.datamodel.range" from any assembly binds
        /// to this Range type.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {

            if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.ParameterCollection".ToUpper())
            {
                return typeof(ParameterCollection);
            }
            if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Range".ToUpper())
            {
                return typeof(Range);
            }
            if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Parameter".ToUpper())
            {
                return typeof(Parameter);
            }
            if (typeName.ToUpper() == "System.Drawing.Color".ToUpper())
            {
                return typeof(Color);
            }
            // String.Compare here is case-sensitive. Only the exact short name "DataModel.ChipRun"
            // is given the full namespace before the general lookup below.
            if (0 == String.Compare(typeName, "DataModel.ChipRun"))
                typeName = "Pelmemex.VelnoRia.DataModel.ChipRun";
            

            // The name is resolved together with the assembly name from the stream, for example
            // "Pelmemex.VelnoRia.DataModel.ChipRun, X" for assembly X.
            return System.Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

        }
    }

    /// <summary>
    /// Mono's SOAP reader hands each DateTime field to DateTime's serialization constructor without its data, which
    /// throws; under Mono the chip run is read with this surrogate, which keeps the value the reader has parsed.
    /// Writing does not use it, so the file format stays.
    /// </summary>
    public class DateTimeSurrogate : ISerializationSurrogate
    {
        // null (no surrogates) where the runtime is not Mono
        public static ISurrogateSelector Selector()
        {
            // The presence of the Mono.Runtime type is what marks the Mono runtime. On any other
            // runtime no selector is returned and DateTime is read normally.
            if (Type.GetType("Mono.Runtime") == null)
            {
                return null;
            }
            SurrogateSelector selector = new SurrogateSelector();
            // The surrogate is registered for DateTime under every streaming context state, so it
            // applies whatever context the formatter reads with.
            selector.AddSurrogate(typeof(DateTime), new StreamingContext(StreamingContextStates.All), new DateTimeSurrogate());
            return selector;
        }

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Only LoadSerialization installs this selector, so writing never reaches this method.
            throw new NotSupportedException();
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Returns the instance the reader has already filled in, so the parsed DateTime value
            // is kept as read.
            return obj;
        }
    }

    /// <summary>
    /// This class is used to allow static access of the ChipRun, and is the core of most of its operations. This can
    /// almost be considered to be the centrally used interface of the ChipRun DataModel
    /// </summary>
    [Serializable]
    public class ChipRunControl
    {
        /// <summary>
        /// This is the run that every forwarding property reads and writes. CreateChipRun replaces
        /// it, and so does a successful deserialize in LoadSerialization.
        /// </summary>
        protected ChipRun m_ObjCurrentChipRun = null;
		/// <summary>
		/// Set only by WriteSerialization, to that method's result. CreateChipRun clears it, and
		/// LoadSerialization leaves it unchanged.
		/// </summary>
		protected bool m_bIsCurrentChipRunSaved;
        /// <summary>
        /// Holds the message from the last failed write or load. Nothing here ever clears it.
        /// </summary>
        protected string m_StrError;

        #region Behavior/Editability
        private string m_ProjectPath = "";
        private bool m_bSingleProbeType = true;
        private bool m_bNeedToDoCaching = false;

        /// <summary>
        ///  Indicates whether the current ChipRun has been saved.
        /// </summary>
        public bool IsCurrentChipRunSaved
        {
            get
            {
                return m_bIsCurrentChipRunSaved;
            }
        }
        public string ErrorString
        {
            get
            {
                return m_StrError;
            }
        }
        /// <summary>
        /// This accessor and the forwarding properties after it dereference the current run with no
        /// null check. Only IsApplicationTypeAllowed and InitChipRunApplicationType guard against
        /// null.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.Images.CameraBase CCDCamera
        {
            get { return m_ObjCurrentChipRun.CCDCamera; }
            set { m_ObjCurrentChipRun.CCDCamera = value; }
        }
        public ChipDefinition chipDefinition
        {
            get { return m_ObjCurrentChipRun.chipDefinition; }
            set { m_ObjCurrentChipRun.chipDefinition = value; }
        }
        public DateTime StartTime
        {
            get { return m_ObjCurrentChipRun.StartTime; }
            set { m_ObjCurrentChipRun.StartTime = value; }
        }
        public DateTime EndTime
        {
            get { return m_ObjCurrentChipRun.EndTime; }
            set { m_ObjCurrentChipRun.EndTime = value; }
        }
        public Dye PassiveReferenceDye
        {
            get { return m_ObjCurrentChipRun.PassiveReferenceDye; }
            set { m_ObjCurrentChipRun.PassiveReferenceDye = value; }
        }
        public ProbeType[] probeTypeArray
        {
            get { return m_ObjCurrentChipRun.probeTypeArray; }
            set { m_ObjCurrentChipRun.probeTypeArray = value; }
        }
        public string SystemID
        {
            get { return m_ObjCurrentChipRun.SystemID; }
            set { m_ObjCurrentChipRun.SystemID = value; }
        }
        public string ThermoCyclerID
        {
            get { return m_ObjCurrentChipRun.ThermoCyclerID; }
            set { m_ObjCurrentChipRun.ThermoCyclerID = value; }
        }
        /// <summary>
        /// Returns the counter that Insert increments, not a count read from ImageDataArrayList.
        /// </summary>
        public int NumOfImageData
        {
            get { return m_ObjCurrentChipRun.iNumOfImageData; }
        }
        public string Barcode
        {
            get { return m_ObjCurrentChipRun.Barcode; }
            set { m_ObjCurrentChipRun.Barcode = value; }
        }
        public string Name
        {
            get { return m_ObjCurrentChipRun.Name; }
            set { m_ObjCurrentChipRun.Name = value; }
        }
        public string Description
        {
            get { return m_ObjCurrentChipRun.Description; }
            set { m_ObjCurrentChipRun.Description = value; }
        }
        /// <summary>
        /// The ApplicationType is the current DataModel analysis type
        /// </summary>
        public VelnoRiaApplications ApplicationType
        {
            get { return m_ObjCurrentChipRun.ApplicationType; }
            set { m_ObjCurrentChipRun.ApplicationType = value; }
        }
        public bool IsApplicationTypeAllowed(VelnoRiaApplications ApplicationType)
        {
            // With no current run, no application type is reported as allowed.
            if (m_ObjCurrentChipRun == null)
            {
                return false;
            }

            return m_ObjCurrentChipRun.IsApplicationTypeAllowed(ApplicationType);
        }
        /// <summary>
        /// Initialize the chip run application type based on AssayType in analysis protocol and
        /// ReagentType in chip definition. This function is used when chip run is loaded and
        /// the chip run is not Pelmemex genotyping chip run.
        /// </summary>
        public bool InitChipRunApplicationType()
        {
            bool bRes = true;
            bool bAppTypeSetByDataExport = false;
            if (m_ObjCurrentChipRun == null)
            {
                return (false);
            }

            // This is captured before the ChipRun call below, which works out the application
            // type. If a type other than None was already present, SingleProbeType is left exactly
            // as it was.
            bAppTypeSetByDataExport = (m_ObjCurrentChipRun.ApplicationType != VelnoRiaApplications.None);

            bRes = (m_ObjCurrentChipRun.InitChipRunApplicationType());

            if (!bAppTypeSetByDataExport)
            {

                // Otherwise SingleProbeType follows the resulting type: true when that type allows
                // a single color, false when it does not.
                if (ChipRun.ApplicationTypeAllowSingleColor(m_ObjCurrentChipRun.ApplicationType))
                {
                    m_bSingleProbeType = true;
                }
                else
                {
                    m_bSingleProbeType = false;
                }
            }
            return (bRes);
        }
        /// <summary>
        /// Retrieves and Sets the model protocol. The model protocol is the saved run protocol that was
        /// used to create the current ChipRun.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolModelTemplate ModelProtocol
        {
            get { return m_ObjCurrentChipRun.ModelProtocol; }  
            set { m_ObjCurrentChipRun.ModelProtocol = value; }
        }
        public bool NeedToDoCaching
        {
            get { return m_bNeedToDoCaching; }
            set { m_bNeedToDoCaching = value; }
        }
        public string ProjectPath
        {
            get { return m_ProjectPath; }
            set { m_ProjectPath = value; }
        }
        /// <summary>
        /// ChipRunControl is marked Serializable, and this attribute keeps the template out of any
        /// serialized copy of the control.
        /// </summary>
        [NonSerialized]
        private ChipRun m_ChipRunTemplate = null;
        public ChipRun ChipRunTemplate
        {
            get { return m_ChipRunTemplate; }
            set { m_ChipRunTemplate = value; }
        }

        /// <summary>
        /// Only stored here. Nothing in this class reads the flag or acts on it.
        /// </summary>
        private bool m_bBusy = false;

        public bool Busy
        {
            get { return m_bBusy;; }
            set { m_bBusy = value; }
        }
        /// <summary>
        /// If this is set, the chip run will be treated as a single probe (color) type (i.e. one channel).
        /// </summary>
        public bool SingleProbeType
        {
            get { return m_bSingleProbeType; }
            set { m_bSingleProbeType = value; }
        }
        #endregion
        #region BarcodeSettings
        private bool m_bUseBarcodeAsExperimentName = true;
        public bool UseBarcodeAsExperimentName
        {
            get { return m_bUseBarcodeAsExperimentName; }
            set { m_bUseBarcodeAsExperimentName = value; }
        }
        #endregion
        #region Lifecycle
        public ChipRunControl()
        {
            // Creating the run in the constructor means the forwarding properties have a run to
            // work on from the start.
            CreateChipRun();
        }

        /// <summary>
        /// This function creates a new, empty ChipRun with an empty image list and marks it as not saved.
        /// </summary>
        /// <returns>True if it succeeds</returns>
        public bool CreateChipRun()
        {
            m_ObjCurrentChipRun = new ChipRun();
            // The list has to be non-null, because Insert locks on it and then appends to it.
            m_ObjCurrentChipRun.ImageDataArrayList = new ArrayList();
            m_bIsCurrentChipRunSaved = false;
            return (true);
        }
        #endregion

        #region ObjectAccessAndSerialization
        public ChipRun GetCurrentChipRun()
        {
            return m_ObjCurrentChipRun;        
        }

        public bool WriteSerialization(string strFileName)
        {
            // FileMode.Create truncates an existing file. The stream is opened before the try
            // block, so a failure to open it is not caught by this method.
            System.IO.Stream objStream = new FileStream(strFileName, FileMode.Create);
            bool bRes = true;
            try
            {
                System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                formatter.Serialize(objStream, m_ObjCurrentChipRun);
                // Filename is updated only after Serialize has returned without throwing.
                m_ObjCurrentChipRun.Filename = strFileName;

            }
            catch (Exception ex)
            {
                m_StrError = "Error to serialize " + strFileName + " \nException: " + ex.Message;
                Trace.WriteLine(m_StrError);
                bRes = false;
            }
            finally
            {
                if (objStream != null)
                {
                    objStream.Close();
                }
            }
            
            // The saved flag mirrors the result, so a failed write leaves the run marked as not
            // saved.
            m_bIsCurrentChipRunSaved = bRes;
            return (bRes);
        }

        public bool LoadSerialization(string strFileName)
        {
            System.IO.Stream objStream = null;
            bool bRes = true;
            try
            {
                objStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
                System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();

                // The binder and the surrogate selector are set only for reading, so old type
                // names and the Mono DateTime handling affect loads alone.
                formatter.Binder = new ChipRunSerializationBinder();
                formatter.SurrogateSelector = DateTimeSurrogate.Selector();
                // If Deserialize throws, this assignment never runs and the previous run stays
                // current, while the method returns false.
                m_ObjCurrentChipRun = (ChipRun)formatter.Deserialize(objStream);
                if (m_ObjCurrentChipRun != null)
                {
                    m_ObjCurrentChipRun.Filename = strFileName;

                    // read the uniformity normalization
                    string sFolder = System.IO.Path.GetDirectoryName(m_ObjCurrentChipRun.Filename);
                    // For example, a run file at runs/a.soap with SystemID "S1" is paired with
                    // runs/Data/S1_uniformityNormalization.bin.
                    string sUniformityFileName = System.IO.Path.Combine("Data", m_ObjCurrentChipRun.SystemID + "_uniformityNormalization.bin");
                    string sPath = System.IO.Path.Combine(sFolder, sUniformityFileName);
                    if (System.IO.File.Exists(sPath))
                    {
                        using (System.IO.FileStream fstream = new System.IO.FileStream(sPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            try
                            {
                                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                m_ObjCurrentChipRun.UniformityNormalization = (UniformityNormalization)binaryFormatter.Deserialize(fstream);
                                // A normalization recorded for a different system is dropped, so
                                // the run ends up with none.
                                if (m_ObjCurrentChipRun.UniformityNormalization.SystemID != m_ObjCurrentChipRun.SystemID)
                                    m_ObjCurrentChipRun.UniformityNormalization = null;
                            }
                            catch (SerializationException e)
                            {
                                // Only SerializationException is handled here, and the load still
                                // succeeds. Any other exception goes to the outer catch, which
                                // returns false even though the new run has already replaced the
                                // old one.
                                Console.WriteLine(e.Message);
                            }
                            finally
                            {
                                fstream.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_StrError = "Error to deserialize " + strFileName + " \nException: " + ex.Message;
                // Unlike WriteSerialization, a failed load also shows a modal message box as well
                // as writing to the trace.
                MessageBox.Show(m_StrError);
                Trace.WriteLine(m_StrError);
                bRes = false;
            }
            finally
            {
                if (objStream != null)
                {
                    objStream.Close();
                }
            }
            // check if file is read only
            if (bRes && m_ObjCurrentChipRun != null)
            {
                try
                {
                    // The file is opened for read-write purely as a test and is closed straight
                    // away. Any exception, such as denied access, counts as read-only.
                    objStream = new FileStream(strFileName, FileMode.Open, FileAccess.ReadWrite);
                }
                catch (Exception)
                {
                    m_ObjCurrentChipRun.IsReadOnly = true;
                }
                finally
                {
                    if (objStream != null)
                    {
                        objStream.Close();
                    }
                }

                // Called once after each successful load, after the read-only check.
                m_ObjCurrentChipRun.CreateSchemaBackup();
            }

            return (bRes);
        }


        public bool Insert(BMImage bmImage)
        {
            // Locking the list makes concurrent inserts take turns, which keeps iNumOfImageData
            // equal to the number of entries added through Insert.
            lock (m_ObjCurrentChipRun.ImageDataArrayList)
            {
                m_ObjCurrentChipRun.ImageDataArrayList.Add(bmImage);
                m_ObjCurrentChipRun.iNumOfImageData++;
            }
                    
            // There is no failure path, so the method always returns true.
            return (true);
        }
        #endregion

        #region Singleton Implementation
        /// <summary>
        /// Declared as object and cast back to ChipRunControl in GetSingleton.
        /// </summary>
        private static object instance;
        private static object syncLock = new Object();
        
        public static ChipRunControl GetSingleton()
        {
            // Double-checked locking: once the instance exists, callers return without taking the
            // lock, and the second check inside the lock stops two racing callers from each
            // building one.
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new ChipRunControl();
                    }
                }
            }
            return (ChipRunControl)(instance);
        }
        public static void ReleaseSingleton()
        {
            lock (syncLock)
            {
                // Only the shared reference is dropped. Callers that still hold the old control
                // keep using it, and the next GetSingleton builds a new control with a fresh empty
                // run.
                instance = null;
            }
        }

        #endregion
    }
}
