/*
 * Holds every assay of a reference library, finds or creates assays by name and chip-run entries
 * by barcode, and adds cluster points to them. Each change to an assay's points is followed by
 * that assay's Update, while filtered summaries are rebuilt only when AccumulateForSystem runs,
 * through UpdateEntireAccumulatedInfoForSystem or GetAssayAccmulatedCluster. The object keeps the
 * FileStream it was read from: ReadDatabase tries binary and then XML, and WriteDatabase truncates
 * that same stream and writes the binary form back, with BackgroundStream reporting progress in
 * the variant that takes a callback and worker.
 */
using System;
using System.Collections.Generic;
using Pelmemex.VelnoRia.Common;
using System.Xml.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class GenotypingAssayDatabase
    {
        public GenoTypeLabelingSetup GenotypeLabel;
        
        /// <summary>
        /// Not written to either format; InitNonSerializedData recreates both name lists after
        /// binary loading.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public List<string> assayNames = new List<string>();
        [NonSerialized]
        [XmlIgnore]
        public List<string> chiprunNames = new List<string>();

        /// <summary>
        /// The only assay store; indices returned by FindIndexOfAssayInList and FindOrAddChipRun
        /// are positions in this list.
        /// </summary>
        public BindingListView<GenotypingAssay> entireAssayList = new BindingListView<GenotypingAssay>();

        /// <summary>
        /// OptionalField lets a binary stream that lacks this field still load, leaving it false.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public bool AlignNTCs;

        [NonSerialized]
        [XmlIgnore]
        public string szCurrentSystemID;
        [NonSerialized]
        [XmlIgnore]
        public string szCurrentChipTypeID;

        [NonSerialized]
        [XmlIgnore]
        public System.Boolean ReadOnly = false;

        /// <summary>
        /// Kept open by this object and reused by both WriteDatabase overloads; Close closes it but
        /// leaves the reference set.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public System.IO.FileStream fileStream = null;

        // XmlSerializer needs a parameterless constructor to read the database as XML.
        public GenotypingAssayDatabase()
        {
        }

        public GenotypingAssayDatabase(System.IO.FileStream fileStream, Boolean readOnly)
        {
            this.fileStream = fileStream;
            this.ReadOnly = readOnly;
        }

        /// <summary>
        /// After binary loading, restores the skipped fields to empty values and sorts the assays
        /// by name.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void InitNonSerializedData(System.Runtime.Serialization.StreamingContext sc)
        {
            this.assayNames = new List<string>();
            this.chiprunNames = new List<string>();
            this.szCurrentSystemID = string.Empty;
            this.szCurrentChipTypeID = string.Empty;

            ApplySort();
        }

        public void Add(GenotypingAssay genotypingAssay)
        {
            this.entireAssayList.Add(genotypingAssay);
        }

        /// <summary>
        /// Every assay first realigns and updates its runs, then all assays rebuild
        /// FinalClusterInfo for the given filter, so the summaries use the updated runs.
        /// </summary>
        public void UpdateBySystemIDAndChipTypeID(string systemID, string chiptypeID)
        {
            foreach (GenotypingAssay assayInfoEntireDB in this.entireAssayList)
            {
                assayInfoEntireDB.Update(AlignNTCs);
            }

            UpdateEntireAccumulatedInfoForSystem(systemID, chiptypeID);
        }

        /// <summary>
        /// Linear search with case-sensitive equality; returns the first match, or -1 when the list
        /// is null or no name matches.
        /// </summary>
        public int FindIndexOfAssayInList(string assayName)
        {
            int assayInfoIdx = -1;

            if (null == this.entireAssayList)
            {
                return assayInfoIdx;
            }

            //find the assay
            for (int i = 0; i < this.entireAssayList.Count; i++)
            {
                GenotypingAssay assay = this.entireAssayList[i];
                if (assay.szAssayName == assayName)
                {
                    assayInfoIdx = i;
                    break;
                }
            }

            return assayInfoIdx;
        }

        /// <summary>
        /// Takes the property set from the first assay, so an empty list yields null; the name
        /// lookup is case-sensitive.
        /// </summary>
        System.ComponentModel.PropertyDescriptor GetSortPropertyDescriptor(string propertyName)
        {
            if (this.entireAssayList.Count > 0)
            {
                System.ComponentModel.PropertyDescriptorCollection pdc =
                    System.ComponentModel.TypeDescriptor.GetProperties(this.entireAssayList[0]);
                bool ignoreCase = false;
                return pdc.Find(propertyName, ignoreCase);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Sorts ascending by AssayName; nothing is sorted when the list is empty because no
        /// descriptor is found.
        /// </summary>
        void ApplySort()
        {
            System.ComponentModel.IBindingListView blv = this.entireAssayList;
            if (null != blv)
            {
                System.ComponentModel.PropertyDescriptor sortName = GetSortPropertyDescriptor("AssayName");
                if(null != sortName)
                    blv.ApplySort(sortName, System.ComponentModel.ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Matches by barcode only, ignoring system and chip type; returns the first hit or -1.
        /// </summary>
        int FindIndexOfChiprunInList(AssayChipRunInfo chiprunInfo, GenotypingAssay assayInfoEntire)
        {
            int chipRunIdx = -1;
            if (assayInfoEntire.ClusterInfoListOverChipRuns == null)
            {
                return chipRunIdx;
            }

            for (int j = 0; j < assayInfoEntire.ClusterInfoListOverChipRuns.Count; j++)
            {
                AssayClusterInfoWithChipRunInfo acInfo = assayInfoEntire.ClusterInfoListOverChipRuns[j];
                if (acInfo.acInfo.szBarcode == chiprunInfo.szBarcode)
                {
                    chipRunIdx = j;
                    break;
                }
            }

            return chipRunIdx;
        }
        
        /// <summary>
        /// Returns false when the assay name or the barcode is not found. Neither the assay's
        /// Update nor FinalClusterInfo is recomputed here; the summary changes only on the next
        /// AccumulateForSystem.
        /// </summary>
        public bool DeleteChipRun(AssayChipRunInfo chiprunInfo, string assayName)
        {
            int assayInfoIdx = FindIndexOfAssayInList(assayName);
            if (assayInfoIdx == -1)
            {
                return false;
            }

            GenotypingAssay assayInfo = this.entireAssayList[assayInfoIdx];
            int iAssayCRIdx = FindIndexOfChiprunInList(chiprunInfo, assayInfo);
            if (iAssayCRIdx == -1)
            {
                return false;
            }
            assayInfo.ClusterInfoListOverChipRuns.RemoveAt(iAssayCRIdx);

            return true;
        }

        public void UpdateEntireAccumulatedInfoForSystem(string systemID, string chiptypeID)
        {
            for (int i = 0; i < this.entireAssayList.Count; i++)
            {
                GenotypingAssay assayInfo = this.entireAssayList[i];
                assayInfo.AccumulateForSystem(systemID, chiptypeID, AlignNTCs);
            }
        }

        /// <summary>
        /// Rebuilds the assay's summary for the filter and returns the assay's own FinalClusterInfo
        /// object, whose contents are replaced by the next accumulation for that assay. Returns
        /// null for an unknown name.
        /// </summary>
        public AssayClusterInfo GetAssayAccmulatedCluster(string systemID,
                                                          string chiptypeID,
                                                          string assayName,
                                                          NormalizationInfo normInfo)
        {
            int assayInfoIdx = FindIndexOfAssayInList(assayName);
            if (assayInfoIdx == -1)
            {
                return null;
            }

            GenotypingAssay assayInfo = this.entireAssayList[assayInfoIdx];
            assayInfo.AccumulateForSystem(systemID, chiptypeID, AlignNTCs);

            return assayInfo.FinalClusterInfo;
        }

        /// <summary>
        /// Returns the assay's live list of every chip run, not a copy; systemID and chiptypeID do
        /// not filter it. Returns null for an unknown name.
        /// </summary>
        public BindingListView<AssayClusterInfoWithChipRunInfo> GetListOfClusterInfoOverChipRuns(string systemID,
                                                                                                 string chiptypeID,
                                                                                                 string assayName,
                                                                                                 NormalizationInfo normInfo)
        {
            int assayInfoIdx = FindIndexOfAssayInList(assayName);
            if (assayInfoIdx == -1)
            {
                return null;
            }

            GenotypingAssay assayInfo = this.entireAssayList[assayInfoIdx];
            return assayInfo.ClusterInfoListOverChipRuns;
        }

        /// <summary>
        /// Builds one entry per assay name, all sharing the same chipRun object. For each assay row
        /// and sample column, planes 1 and 2 of ratioData supply A1 and A2, and the matching
        /// finalCalls value is cast to SNPCallDefinition to label the point.
        /// </summary>
        private BindingListView<AssayClusterInfoWithChipRunInfo> CreateAssayInfoForNewChiprun(AssayChipRunInfo chipRun,
                                                                                              int cycleIndex,
                                                                                              AnalysisDataType.C1D2DDouble ratioData,
                                                                                              AnalysisDataType.C2DInt finalCalls,
                                                                                              string[] assayNames)
        {
            //different assay but same chipRun and same cyleIndex
            int numOfSampleIDs = ratioData.m_data.GetLength(1);

            BindingListView<AssayClusterInfoWithChipRunInfo> assClusterInfoList = new BindingListView<AssayClusterInfoWithChipRunInfo>();

            for (int assayIdx = 0; assayIdx < assayNames.Length; assayIdx++)
            {
                AssayClusterInfoWithChipRunInfo assayInfoW = new AssayClusterInfoWithChipRunInfo();
                assayInfoW.acInfo = chipRun;
                assayInfoW.assayName = assayNames[assayIdx];

                //go through all the sampleIndex
                for (int sampleIndex = 0; sampleIndex < numOfSampleIDs; sampleIndex++)
                {
                    double A1 = ratioData.m_data[1].m_data[assayIdx, sampleIndex];
                    double A2 = ratioData.m_data[2].m_data[assayIdx, sampleIndex];

                    assayInfoW.IncrementClusterParameters(A1, A2, (SNPCallDefinition)finalCalls.m_data[assayIdx, sampleIndex]);
                }

                assClusterInfoList.Add(assayInfoW);
            }

            return assClusterInfoList;
        }

        private BindingListView<AssayClusterInfoWithChipRunInfo> NormalizeNewChiprunInformation(BindingListView<AssayClusterInfoWithChipRunInfo> assayInfoList, NormalizationInfo normInfo)
        {
            return assayInfoList;
        }

        /// <summary>
        /// Appends each entry to the assay with the same name, creating that assay with a new list
        /// when it does not exist. The assay is updated after every single entry, so an assay that
        /// receives several entries is recomputed each time.
        /// </summary>
        private BindingListView<AssayClusterInfoWithChipRunInfo> AddNewChiprunInfoToDatabase(BindingListView<AssayClusterInfoWithChipRunInfo> assayInfoList)
        {
            for (int k = 0; k < assayInfoList.Count; k++)
            {
                {
                    AssayClusterInfoWithChipRunInfo assayInfo = assayInfoList[k];
                    string curAssName = assayInfo.assayName;
                    int curAssIdx = FindIndexOfAssayInList(curAssName);
                    if (curAssIdx == -1)
                    {
                        GenotypingAssay newAssay = new GenotypingAssay();
                        newAssay.szAssayName = curAssName;
                        newAssay.ClusterInfoListOverChipRuns = new BindingListView<AssayClusterInfoWithChipRunInfo>();
                        newAssay.ClusterInfoListOverChipRuns.Add(assayInfo);
                        newAssay.Update(AlignNTCs);
                        this.entireAssayList.Add(newAssay);
                    }
                    else
                    {
                        GenotypingAssay newAssay = this.entireAssayList[curAssIdx];
                        newAssay.ClusterInfoListOverChipRuns.Add(assayInfo);
                        newAssay.Update(AlignNTCs);
                    }
                }
            }
            //done
            return null;
        }

        /// <summary>
        /// Index-based form for callers that already have positions from FindOrAddChipRun; -1 in
        /// either index means nothing is added. The assay is updated after the point is counted.
        /// </summary>
        public void AddPoint(double a1, double a2, SNPCallDefinition label, int assayIdx, int chipRunIdx)
        {
            if (assayIdx == -1 || chipRunIdx == -1)
            {
                return;
            }

            GenotypingAssay assayInfoEntire = this.entireAssayList[assayIdx];
            AssayClusterInfoWithChipRunInfo acInfoW = assayInfoEntire.ClusterInfoListOverChipRuns[chipRunIdx];
            acInfoW.IncrementClusterParameters(a1, a2, label);
            assayInfoEntire.Update(AlignNTCs);
        }

        /// <summary>
        /// Name and barcode based form; unlike FindOrAddChipRun, it creates nothing and silently
        /// returns when either lookup fails.
        /// </summary>
        public void AddPoint(double a1, double a2, SNPCallDefinition label, string snpName, AssayChipRunInfo chiprunInfo)
        {
            int assayInfoIdx = FindIndexOfAssayInList(snpName);
            if (assayInfoIdx == -1)
            {
                return;
            }

            //find the assay
            GenotypingAssay assayInfoEntire = this.entireAssayList[assayInfoIdx];
            int iAssayCRIdx = FindIndexOfChiprunInList(chiprunInfo, assayInfoEntire);
            if (iAssayCRIdx == -1)
            {
                return;
            }
            AssayClusterInfoWithChipRunInfo acInfoW = assayInfoEntire.ClusterInfoListOverChipRuns[iAssayCRIdx];
            acInfoW.IncrementClusterParameters(a1, a2, label);
            assayInfoEntire.Update(AlignNTCs);
        }

        /// <summary>
        /// Distinct system IDs in first-seen order, walking assays in list order and each assay's
        /// runs in order; repeated values, including null, appear once.
        /// </summary>
        public List<string> GetSystemIDs()
        {
            List<string> listOfSystems = new List<string>();
            //go through all the assays
            for (int i = 0; i < this.entireAssayList.Count; i++)
            {
                GenotypingAssay assayInfo = this.entireAssayList[i];
                //go through all the runs
                for (int j = 0; j < assayInfo.ClusterInfoListOverChipRuns.Count; j++)
                {
                    AssayClusterInfoWithChipRunInfo assayClInfo = assayInfo.ClusterInfoListOverChipRuns[j];
                    if (!listOfSystems.Contains(assayClInfo.SystemID))
                    {
                        listOfSystems.Add(assayClInfo.SystemID);
                    }
                }
            }

            return listOfSystems;
        }

        /// <summary>
        /// Distinct chip type IDs collected the same way as GetSystemIDs.
        /// </summary>
        public List<string> GetChipTypeIDs()
        {
            List<string> listOfChipTypes = new List<string>();

            //go through all the assays
            for (int i = 0; i < this.entireAssayList.Count; i++)
            {
                GenotypingAssay assayInfo = this.entireAssayList[i];
                //go through all the runs
                for (int j = 0; j < assayInfo.ClusterInfoListOverChipRuns.Count; j++)
                {
                    AssayClusterInfoWithChipRunInfo assayClInfo = assayInfo.ClusterInfoListOverChipRuns[j];

                    if (!listOfChipTypes.Contains(assayClInfo.ChipTypeID))
                    {
                        listOfChipTypes.Add(assayClInfo.ChipTypeID);
                    }
                }
            }

            return listOfChipTypes;
        }

        /// <summary>
        /// The search stops only when both name and barcode match. If several assays share the
        /// name, the first one that holds the barcode wins; if none holds it, foundAssayIdx ends on
        /// the last assay with that name. A new assay or run entry is appended at the end, so its
        /// index is Count - 1, and the new entry starts with no points and is not updated here.
        /// </summary>
        public void FindOrAddChipRun(AssayChipRunInfo chipRun,
                                     string snpName,
                                     ref int assayIdx,
                                     ref int chipRunIdx)
        {
            //find assayName and chipRun and get the assayIdx and chipRunIdx
            int foundAssayIdx = -1;
            int foundChipRunIdx = -1;
            bool bFound = false;
            //find the assay
            for (int i = 0; (!bFound) && (i < this.entireAssayList.Count); i++)
            {
                GenotypingAssay assayInfo = this.entireAssayList[i];
                if (assayInfo.szAssayName == snpName)
                {
                    foundAssayIdx = i;

                    //find the chip run
                    for (int j = 0; (!bFound) && (j < assayInfo.ClusterInfoListOverChipRuns.Count); j++)
                    {
                        AssayClusterInfoWithChipRunInfo acInfo = assayInfo.ClusterInfoListOverChipRuns[j];
                        if (acInfo.acInfo.szBarcode == chipRun.szBarcode)
                        {
                            foundChipRunIdx = j;
                            bFound = true;
                            break;
                        }
                    }
                }
            }

            if (foundAssayIdx == -1)
            {
                // create an assay and append it to the entireAssayList 
                GenotypingAssay newAssayInfo = new GenotypingAssay();
                newAssayInfo.szAssayName = snpName;
                this.entireAssayList.Add(newAssayInfo);
                foundAssayIdx = (this.entireAssayList.Count - 1);
            }

            if (foundChipRunIdx == -1)
            {
                GenotypingAssay assayInfo = this.entireAssayList[foundAssayIdx];
                AssayClusterInfoWithChipRunInfo newClusterInfoForChipRun = new AssayClusterInfoWithChipRunInfo();

                newClusterInfoForChipRun.acInfo = chipRun;
                assayInfo.ClusterInfoListOverChipRuns.Add(newClusterInfoForChipRun);
                foundChipRunIdx = (assayInfo.ClusterInfoListOverChipRuns.Count - 1);
            }

            assayIdx = foundAssayIdx;
            chipRunIdx = foundChipRunIdx;
        }

        public void Close()
        {
            if (null != fileStream)
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// One unit per assay plus one per chip-run entry, times 360: two assays with three runs
        /// between them give (2 + 3) * 360 = 1800.
        /// </summary>
        private long GetEstimatedLength()
        {

            long length = this.entireAssayList.Count;
            foreach (GenotypingAssay assay in this.entireAssayList)
            {
                length += assay.ClusterInfoListOverChipRuns.Count;
            }
            return length * 360;
        }

        /// <summary>
        /// The whole object graph is written except NonSerialized fields. The buffered stream is
        /// disposed first, which flushes its 4096-byte buffer into the BackgroundStream before that
        /// is disposed. Adding a null callback with += adds no handler.
        /// </summary>
        private void Serialize<T>(System.IO.Stream stream,
                                          System.ComponentModel.ProgressChangedEventHandler callback,
                                          System.ComponentModel.BackgroundWorker backgroundWorker)
        {
            if (null == stream)
            {
                throw new System.ArgumentNullException("stream");
            }
            using (BackgroundStream bgStream = new BackgroundStream(stream))
            {
                bgStream.ProgressChanged += callback;
                bgStream.BackgroundWorker = backgroundWorker;
                long length = this.GetEstimatedLength();
                bgStream.WriteEstimatedLength = length;

                using (System.IO.BufferedStream bStream = new System.IO.BufferedStream(bgStream, 4096))
                {
                    try
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new
                            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        formatter.Serialize(bStream, this);

                    }
                    catch (System.IO.IOException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no stream is held or any exception occurs during writing, and true
        /// otherwise.
        /// </summary>
        public Boolean WriteDatabase(string szFileName,
                                          System.ComponentModel.ProgressChangedEventHandler callback,
                                          System.ComponentModel.BackgroundWorker backgroundWorker)
        {
            if (null == this.fileStream)
            {
                return false;
            }
            try
            {
                // Rewinding and truncating to zero first means a shorter output leaves no old
                // trailing bytes in the file.
                this.fileStream.Seek(0, System.IO.SeekOrigin.Begin);
                this.fileStream.SetLength(0);
                Serialize<GenotypingAssayDatabase>(this.fileStream, callback, backgroundWorker);
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }

        //Write not in background thread..
        public Boolean WriteDatabase(string szFileName)
        {
            if (null == this.fileStream)
            {
                return false;
            }
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                this.fileStream.Seek(0, System.IO.SeekOrigin.Begin);
                this.fileStream.SetLength(0);
                formatter.Serialize(this.fileStream, this);
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prints the outer exception and at most one level of inner exception; deeper inner
        /// exceptions are not printed.
        /// </summary>
        private static void DumpException(Exception ex)
        {
            Console.WriteLine("--------- Outer Exception Data ---------");
            WriteExceptionInfo(ex);
            ex = ex.InnerException;
            if (null != ex)
            {
                Console.WriteLine("--------- Inner Exception Data ---------");
                WriteExceptionInfo(ex);
                ex = ex.InnerException;
            }
        }

        private static void WriteExceptionInfo(Exception ex)
        {
            Console.WriteLine("Message: {0}",
                            ex.Message);
            Console.WriteLine("Exception Type: {0}",
                             ex.GetType().FullName);
            Console.WriteLine("Source: {0}",
                             ex.Source);
            Console.WriteLine("StrackTrace: {0}",
                             ex.StackTrace);
            Console.WriteLine("TargetSite: {0}",
                             ex.TargetSite);
        }

            /// <summary>
            /// Returns null when fileStream is null or neither format can be read. Deserialize
            /// handles an IOException itself and returns null, which skips the XML attempt and ends
            /// in null. Only after a successful load are ReadOnly and the stream, which are never
            /// serialized, attached to the result.
            /// </summary>
            public static GenotypingAssayDatabase ReadDatabase(string szFileName, System.IO.FileStream fileStream, bool readOnly, System.ComponentModel.ProgressChangedEventHandler callback, System.ComponentModel.BackgroundWorker backgroundWorker)
        {
            GenotypingAssayDatabase genotypeAssayDatabase = null;
            bool binaryFileIOFailureDetected = false;

            if (null != fileStream)
            {
                try
                {
                    genotypeAssayDatabase = Deserialize<GenotypingAssayDatabase>(fileStream,
                                                                                 callback,
                                                                                 backgroundWorker);
                }
                catch (Exception)
                {
                    binaryFileIOFailureDetected = true;
                }

                //try to load as an XML file....if failed, we return....
                if (binaryFileIOFailureDetected == true)
                {
                    try
                    {
                        // The failed binary read has moved the position, so the stream is rewound
                        // before the XML attempt.
                        fileStream.Position = 0;
                        genotypeAssayDatabase = XmlDeserialize<GenotypingAssayDatabase>(fileStream,
                                                                                        callback,
                                                                                        backgroundWorker);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                if (null == genotypeAssayDatabase)
                {
                    return null;
                }
                genotypeAssayDatabase.ReadOnly = readOnly;
                genotypeAssayDatabase.fileStream = fileStream;
            }
            return genotypeAssayDatabase;
        }

        /// <summary>
        /// Attaches the callback and worker only when they are non-null. An IOException shows a
        /// message and returns default(T), null here; any other exception reaches the caller.
        /// </summary>
        private static T Deserialize<T>(System.IO.Stream stream,
                                        System.ComponentModel.ProgressChangedEventHandler callback,
                                        System.ComponentModel.BackgroundWorker backgroundWorker)
        {
            T result = default(T);
            if (null == stream)
            {
                throw new ArgumentNullException("stream");
            }
            using (BackgroundStream bgStream = new BackgroundStream(stream))
            {
                if (null != callback)
                {
                    bgStream.ProgressChanged += callback;
                }
                if (null != backgroundWorker)
                {
                    bgStream.BackgroundWorker = backgroundWorker;
                }

                using (System.IO.BufferedStream bStream = new System.IO.BufferedStream(bgStream, 4096))
                {
                    try
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new
                            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        result = (T)formatter.Deserialize(bStream);
                    }
                    catch (System.IO.IOException) 
                    {
                        System.Windows.Forms.MessageBox.Show("Opening Assay Reference Library operation is canceled.");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same progress stream and IOException handling as Deserialize. XmlSerializer
        /// runs the parameterless constructor and does not call OnDeserialized, so an XML load is
        /// not sorted and leaves the current system and chip type IDs null.
        /// </summary>
        private static T XmlDeserialize<T>(System.IO.Stream stream,
                                        System.ComponentModel.ProgressChangedEventHandler callback,
                                        System.ComponentModel.BackgroundWorker backgroundWorker)
        {
            T result = default(T);
            if (null == stream)
            {
                throw new ArgumentNullException("stream");
            }
            using (BackgroundStream bgStream = new BackgroundStream(stream))
            {
                bgStream.ProgressChanged += callback;
                bgStream.BackgroundWorker = backgroundWorker;

                using (System.IO.BufferedStream bStream = new System.IO.BufferedStream(bgStream, 4096))
                {
                    try
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                        System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                        // A document containing a DTD throws instead of being processed, and with
                        // no resolver no external resources are loaded.
                        settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(bStream, settings))
                        {
                            result = (T)xmlSerializer.Deserialize(reader);
                        }
                    }
                    catch (System.IO.IOException)
                    {
                        System.Windows.Forms.MessageBox.Show("Opening Assay Reference Library operation is canceled.");
                    }
                }
            }
            return result;
        }
    }
}
