/*
 * Extends ChipRun with setup and lookup operations over the probeTypeArray, chipDefinition, image
 * list and modification flags shared by the partial class. Loading a reagent container or a
 * dispense mapping checks the file against the chip definition, shows a message box on rejection
 * and, on success, installs it and raises IsModified plus the matching analysis flag. Image
 * lookups treat the image list as groups of probeTypeArray.Length + 1 images per data index, with
 * slot 0 used for any dye that is not a probe reporter, and continue into the secondary analysis
 * run's list past the end of this one. Chamber coordinates become sample or reagent numbers by
 * undoing the camera rotation, and an OnDeserialized hook fills defaults for fields a loaded
 * stream leaves empty.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.Serialization; 
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, IParameterStore
    {
        #region location operations

        /// <summary>
        /// Accepts the file only when it opens as a ReagentContainer and the run is Gene
        /// Expression, SNP or Melting Curve; for any other application type bSuccess is never set,
        /// so the method returns false without a message. On acceptance the reagents are reordered
        /// to the chip's probe order and the container is installed.
        /// </summary>
        public bool LoadReagentContainer(string FileName)
        {
            ReagentContainer reagentCon = ContainerBase.Open(FileName) as ReagentContainer;

            bool bSuccess = false;
            if (reagentCon == null)
            {
                MessageBox.Show("Invalid Reagent Plate file.", "Open Reagent Plate", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return bSuccess;
            }
            else if (ApplicationType == VelnoRiaApplications.GeneExpression || ApplicationType == VelnoRiaApplications.SNP || (ApplicationType == VelnoRiaApplications.MeltingCurve))
            {
                DetectorContainer detCont = reagentCon as DetectorContainer;

                bSuccess = true;
                if (detCont == null || detCont.detectorMixContents == null)
                    bSuccess = false;

                // Check whether it has reagents with the same set of probe types as in chip
                if (!bSuccess || detCont.detectorMixContents.ProbeTypeNames.Count != probeTypeArray.Length)
                    bSuccess = false;
                else
                {
                    // Reached only when the counts match, so j can index probeTypeArray up to
                    // nCount. Each file name must appear among the chip's names; the outer loop
                    // stops at the first name with no match, leaving bSuccess false.
                    int nCount = detCont.detectorMixContents.ProbeTypeNames.Count;
                    for (int i = 0; i < nCount && bSuccess != false; ++i)
                    {
                        bSuccess = false;
                        for (int j = 0; j < nCount; ++j)
                        {
                            if (probeTypeArray[j].Name == detCont.detectorMixContents.ProbeTypeNames[i] as string)
                                bSuccess = true;
                        }
                    }
                }

                // Check whether it has same as chip row/col
                if (bSuccess && detCont.ContainerType == eContainerType.FICC)
                {
                    if (detCont.iNumberOfColumns != chipDefinition.reagentContainer.iNumberOfColumns ||
                        detCont.iNumberOfRows != chipDefinition.reagentContainer.iNumberOfRows)
                    {
                        bSuccess = false;
                    }
                }

                // Check whether it has same layout
                if (bSuccess && detCont.ContainerType == eContainerType.SBSPlate && detCont.ToChipContainerMapping != null)
                {
                    // SBS plates are compared by layout ID only when they carry a chip mapping; a
                    // plate without one passes this step.
                    if (detCont.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != chipDefinition.SampleReagentWellLayoutID)
                    {
                        bSuccess = false;
                    }
                }

                if (!bSuccess)
                    MessageBox.Show("Invalid Reagent Plate file for the Chip Run.", "Open Reagent Plate", MessageBoxButtons.OK, MessageBoxIcon.Stop);

            } // else if(GE or SNP)

            // Check if the probe type matches and update
            if(bSuccess)
            {
                // The container is known to be a DetectorContainer with contents here, because
                // bSuccess can only be true through the checks above.
                DetectorContainer detCont2 = (reagentCon as DetectorContainer);
                int numProbeTypes = detCont2.detectorMixContents.ProbeTypeNames.Count;
                bool bMatchedOrder = true;

                // A difference at any position means the reagents must be reordered to the chip's
                // probe order.
                for(int i=0;i<numProbeTypes;++i)
                {
                    if(probeTypeArray[i].Name !=  detCont2.detectorMixContents.ProbeTypeNames[i] as string)
                        bMatchedOrder = false;
                }

                // Only do this if reagent contents probetype orders  do not match.
                if(bMatchedOrder == false)
                {
                    int j;
                    // Create Array to track reagent plate relations
                    int[] indexMapping = new int[numProbeTypes];
                    // indexMapping[i] is the file position of chip probe i. Example: chip order
                    // {A,B} and file order {B,A} give {1,0}.
                    for(int i=0;i<numProbeTypes;++i)
                    {
                        for(j=0;j<numProbeTypes;++j)
                        {
                            if(probeTypeArray[i].Name == detCont2.detectorMixContents.ProbeTypeNames[j] as string)
                                indexMapping[i] = j;
                        }
                    }

                    // Names are rewritten to chip order only after the mapping is built, since the
                    // mapping reads the file's original order.
                    for(int i=0;i<numProbeTypes;++i)
                    {
                        detCont2.detectorMixContents.ProbeTypeNames[i] = probeTypeArray[i].Name;
                    }

                
                    // Each mix's reagents are copied to tempArray first because the permutation
                    // reads slots it also overwrites; with mapping {1,0}, reagents {rB,rA} become
                    // {rA,rB}. A mix's ReagentArray length must not exceed the probe type count,
                    // since indexMapping is indexed by reagent position.
                    ArrayList tempArray = new ArrayList();
                    for(int i=0;i<detCont2.iNumberOfWells;++i)
                    {
                        ReagentMix mix = detCont2.ReagentMixArray[i];
                        tempArray.Clear();
                        for(j=0;j<mix.ReagentArray.Length;++j)
                        {
                            tempArray.Add(mix.ReagentArray[j]);
                        }
                        // Now, update the Reagent detectors to the new rearrangement.
                        for(j=0;j<mix.ReagentArray.Length;++j)
                        {
                            mix.ReagentArray[j] = (tempArray[indexMapping[j]] as Reagent);
                        }
                    }
                }

                // Marking reagent contents as changed makes IsAnalysisUpdateRequired report true
                // once images are present.
                reagentContainer = reagentCon;
                IsReagentContentModifiedForAnalysis = true;
                IsModified = true;
            }

            return bSuccess;
        }

        /// <summary>
        /// Passes the current passive reference dye to the sample container; nothing happens when
        /// no container is loaded.
        /// </summary>
        public void UpdatePassiveReferenceInSampleContainer()
        {
            if (sampleContainer != null)
                sampleContainer.UpdatePassiveReference(PassiveReferenceDye);
        }

        /// <summary>
        /// Passes the run's probe type array to the reagent container; nothing happens when no
        /// container is loaded.
        /// </summary>
        public void UpdateProbeTypesInReagentContainer()
        {
            if (reagentContainer != null)
                reagentContainer.UpdateProbeTypes(probeTypeArray);
        }


        /// <summary>
        /// Linear search returning the first match's reporter dye name, or an empty string when the
        /// array is null or no name matches; GetProbeTypeDyeName performs the same lookup.
        /// </summary>
        public string GetReporterDyeNameFromProbeTypeName(string probeTypeName)
        {
            if (probeTypeArray == null)
                return "";

            for (int i = 0; i < probeTypeArray.Length; ++i)
            {
                if (probeTypeArray[i].Name == probeTypeName)
                {
                    return probeTypeArray[i].ReporterDye.Name;
                }
            }

            return "";
        }

        /// <summary>
        /// Rejects, with the same message each time, a file that fails to read, records reagent
        /// dispensing, targets a different well layout than the chip, or comes from a source plate
        /// whose format differs from the sample container's. A sampleContainer must be loaded for
        /// the format check. On success the mapping is attached to the sample container and sample
        /// contents are flagged for reanalysis.
        /// </summary>
        public bool LoadSampleDispenseMapping(string strFileName)
        {
            DispenseRecording dispRec = DispenseRecording.ReadFromFile(strFileName);
            if (dispRec == null)
            {
                MessageBox.Show("Invalid Mapping File", "Sample Mapping");
                return false;
            }

            if (dispRec.MappingType == DispenseRecording.DispensingType.Reagents ||
                dispRec.TargetPlateDefinition.SampleReagentWellLayoutID != chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Sample Mapping");
                return  false;
            }

            if (dispRec.SourcePlateContainerFormat != sampleContainer.ContainerFormat)
            {
                MessageBox.Show("Invalid Mapping File", "Sample Mapping");
                return false;
            }


            sampleContainer.ToChipContainerMapping = dispRec;
            IsSampleContentModifiedForAnalysis = true;
            IsModified = true;
            return true;
        }

        /// <summary>
        /// Unlike sample mapping, the type must be exactly Samples and no source format is checked;
        /// success flags sample contents.
        /// </summary>
        public bool LoadImmunoRowDispenseMapping(string strFileName)
        {
            DispenseRecording dispRec = DispenseRecording.ReadFromFile(strFileName);
            if (dispRec == null)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Rows Mapping");
                return false;
            }


            if (dispRec.MappingType != DispenseRecording.DispensingType.Samples ||
                dispRec.TargetPlateDefinition.SampleReagentWellLayoutID != chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Rows Mapping");
                return false;
            }

            ImmunoRowsContainer.ToChipContainerMapping = dispRec;
            IsSampleContentModifiedForAnalysis = true;
            IsModified = true;

            return true;
        }

        /// <summary>
        /// Mirrors the immuno row loader but requires a Reagents mapping and flags reagent contents
        /// instead.
        /// </summary>
        public bool LoadImmunoColumnDispenseMapping(string strFileName)
        {
            DispenseRecording dispRec = DispenseRecording.ReadFromFile(strFileName);
            if (dispRec == null)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Columns Mapping");
                return false;
            }

            if (dispRec.MappingType != DispenseRecording.DispensingType.Reagents ||
                dispRec.TargetPlateDefinition.SampleReagentWellLayoutID != chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Columns Mapping");
                return false;
            }

            ImmunoColumnsContainer.ToChipContainerMapping = dispRec;
            IsReagentContentModifiedForAnalysis = true;
            IsModified = true;

            return true;
        }

        /// <summary>
        /// Any mapping type other than Samples is accepted, followed by the layout check and a
        /// source format check against the loaded reagentContainer, which must exist.
        /// </summary>
        public bool LoadReagentDispenseMapping(string strFileName)
        {
            DispenseRecording dispRec = DispenseRecording.ReadFromFile(strFileName);
            if (dispRec == null)
            {
                MessageBox.Show("Invalid Mapping File", "Reagent Mapping");
                return false;
            }


            if (dispRec.MappingType == DispenseRecording.DispensingType.Samples ||
                dispRec.TargetPlateDefinition.SampleReagentWellLayoutID != chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Ragent Mapping");
                return false;
            }

            if (dispRec.SourcePlateContainerFormat != reagentContainer.ContainerFormat)
            {
                MessageBox.Show("Invalid Mapping File", "Ragent Mapping");
                return false;
            }

            reagentContainer.ToChipContainerMapping = dispRec;
            IsReagentContentModifiedForAnalysis = true;
            IsModified = true;
            return true;
        }


        /// <summary>
        /// Returns null rather than an empty array when no probe types are defined; the result is a
        /// new array holding the names.
        /// </summary>
        public string[] GetProbeTypeNames()
        {
            if (probeTypeArray == null || probeTypeArray.Length < 1)
                return null;

            string[] check = new string[probeTypeArray.Length];
            for(int i=0;i<probeTypeArray.Length;++i)
            {
                check[i]=probeTypeArray[i].Name;
            }
            
            return check;
        }

        /// <summary>
        /// Reverse of GetProbeTypeDyeName: the first probe type whose reporter dye has this name,
        /// or an empty string when none does.
        /// </summary>
        public string GetProbeTypeNameFromDyeName(string strDyeName)
        {
            if (probeTypeArray == null)
                return "";

            for (int i = 0; i < probeTypeArray.Length; ++i)
            {
                if (probeTypeArray[i].ReporterDye.Name == strDyeName)
                    return probeTypeArray[i].Name;
            }

            return "";
        }

        public string GetProbeTypeDyeName(string strProbeTypeName)
        {
            if (probeTypeArray == null)
                return "";

            for (int i = 0; i < probeTypeArray.Length; ++i)
            {
                if (probeTypeArray[i].Name == strProbeTypeName)
                    return probeTypeArray[i].ReporterDye.Name;
            }

            return "";
        }


        #endregion

        #region Initialization
        /// <summary>
        /// This initializes the application used based on the chip id for versionpre3 and prior
        /// or to a supported value that is defined in the chipdefinition for versions 3 and later
        /// </summary>
        /// <returns></returns>
        public bool InitChipRunApplicationType()
        {
            // Returns false only without a chip definition; every other path returns true, even
            // when the application type stays unchanged.
            if (chipDefinition == null)
                return false;

            // The current type is replaced only when it is None or shares no bit with the chip's
            // ApplicationTypes mask. The first supported type wins in the order Gene Expression,
            // SNP, DID, Melting Curve, Thermal Only; a mask with SNP and Melting Curve bits gives
            // SNP. A mask with none of these bits leaves ApplicationType as it was.
            if (ApplicationType == VelnoRiaApplications.None || ((uint)ApplicationType & chipDefinition.ApplicationTypes) == 0)
            {
                if ((chipDefinition.ApplicationTypes & (uint)VelnoRiaApplications.GeneExpression) != 0)
                {
                    ApplicationType = VelnoRiaApplications.GeneExpression;
                }
                else if ((chipDefinition.ApplicationTypes & (uint)VelnoRiaApplications.SNP) != 0)
                {
                    ApplicationType = VelnoRiaApplications.SNP;
                }
                else if ((chipDefinition.ApplicationTypes & (uint)VelnoRiaApplications.DID) != 0)
                {
                    ApplicationType = VelnoRiaApplications.DID;
                }
                else if ((chipDefinition.ApplicationTypes & (uint)VelnoRiaApplications.MeltingCurve) != 0)
                {
                    ApplicationType = VelnoRiaApplications.MeltingCurve;
                }
                else if ((chipDefinition.ApplicationTypes & (uint)VelnoRiaApplications.ThermalOnly) != 0)
                {
                    ApplicationType = VelnoRiaApplications.ThermalOnly;
                }
            }

            return true;
        }

        /// <summary>
        /// The parameter hides the ApplicationType property, so this tests the value passed in, not
        /// the run's own; any bit shared with the chip mask counts as allowed.
        /// </summary>
        public bool IsApplicationTypeAllowed(VelnoRiaApplications ApplicationType)
        {
            if (chipDefinition != null)
                if ((chipDefinition.ApplicationTypes & (uint)ApplicationType) != 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Replaces any existing passive reference dye with a new one named by a copy of the
        /// string; a null or empty name leaves the current dye in place and returns false.
        /// </summary>
        public bool CreatePassiveReferenceDye(string szDyeName)
        {
            if (string.IsNullOrEmpty(szDyeName))
                return false;

            PassiveReferenceDye = new Dye();
            PassiveReferenceDye.Name = string.Copy(szDyeName);
            return true;
        }

        /// <summary>
        /// Replaces the whole probe type array, giving each probe type a reporter dye with the same
        /// name, so dye-to-probe and probe-to-dye lookups then return the name they are given.
        /// </summary>
        public bool CreateProbeTypes(string[] szProbeTypeNames)
        {
            if (szProbeTypeNames == null || szProbeTypeNames.Length < 1)
                return false;

            probeTypeArray = new ProbeType[szProbeTypeNames.Length];
            for (int i = 0; i < szProbeTypeNames.Length; ++i)
            {
                ProbeType pt = new ProbeType();
                pt.Name = string.Copy(szProbeTypeNames[i]);
                pt.ReporterDye = new Dye();
                pt.ReporterDye.Name = string.Copy(szProbeTypeNames[i]);
                probeTypeArray[i] = pt;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Builds a new VelnoRiaChip on every call, loads its chip definitions and filters them by
        /// the run's current application type.
        /// </summary>
        public ArrayList GetCompatibleChipDefinitions()
        {
            Pelmemex.VelnoRia.DataModel.AcquisitionDataType.VelnoRiaChip bmc = new Pelmemex.VelnoRia.DataModel.AcquisitionDataType.VelnoRiaChip();
            bmc.RetrieveChipDefinitions();
            return bmc.GetCompatibleChipDefinitions(ApplicationType);
        }

        /// <summary>
        /// Normalizes the passive reference dye first and then each non-null probe's reporter dye,
        /// each against its own average; PassiveReferenceDye and probeTypeArray must be set once
        /// images exist.
        /// </summary>
        public void CalculateNormalizedDoseMeterValues()
        {
            if (ImageDataArrayList == null || ImageDataArrayList.Count < 1)
                return;

            CalculateNormalizedDoseMeterValuesPerDye(PassiveReferenceDye.Name);

            for (int i = 0; i < probeTypeArray.Length; ++i)
            {
                ProbeType pt = probeTypeArray[i];
                if (pt != null)
                    CalculateNormalizedDoseMeterValuesPerDye(pt.ReporterDye.Name);
            }
        }

        /// <summary>
        /// Treats this run's images and the secondary run's images as one list: with 12 images
        /// here, key 15 returns the secondary image at 3. Without a secondary run a key past the
        /// end yields null; with one, the key must stay below the combined count.
        /// </summary>
        public BMImage GetImageFromImageKeyListIndex(int imageKeyIndex)
        {
            if (ImageDataArrayList != null)
            {
                if (secondaryAnalysisChipRun == null)
                {
                    if (imageKeyIndex < ImageDataArrayList.Count)
                    {
                        return ImageDataArrayList[imageKeyIndex] as BMImage;
                    }
                }
                else
                { 
                    if (imageKeyIndex < ImageDataArrayList.Count)
                    {
                        return ImageDataArrayList[imageKeyIndex] as BMImage;                        
                    }
                    else
                    {
                        int index = imageKeyIndex - ImageDataArrayList.Count;
                        return secondaryAnalysisChipRun.ImageDataArrayList[index] as BMImage;
                    }
                }
            }
            return null;
        }

        #region BMImageGetters
        public BMImage GetBMImageFromImageIndex(int index, String dye)
        {
            if (ImageDataArrayList == null)
                return null;


            // Slot within the group is i + 1 for the probe whose reporter dye matches and 0 for
            // any other dye; if several probes share the dye the last one wins.
            int probe = 0;
            for (int i = 0; i < probeTypeArray.Length; i++)
            {
                if (probeTypeArray[i].ReporterDye.Name == dye)
                    probe = i + 1;
            }
            // Each data index owns probeTypeArray.Length + 1 consecutive images. Example: two
            // probe types, index 3 and the second probe's dye give 3 * 3 + 2 = 11; an index past
            // this run continues into the secondary run after subtracting this run's count.
            int totalIndex = (index * (probeTypeArray.Length + 1)) + probe;
            if (totalIndex < ImageDataArrayList.Count)
            {
                return ImageDataArrayList[totalIndex] as BMImage;
            }
            else if(secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
            {
                totalIndex = totalIndex - ImageDataArrayList.Count;
                if (totalIndex < secondaryAnalysisChipRun.ImageDataArrayList.Count)
                {
                    return secondaryAnalysisChipRun.ImageDataArrayList[totalIndex] as BMImage;
                }
            }
            return null;
        }

        /// <summary>
        /// Concatenates this run's images and then the secondary run's; entries that are not
        /// BMImage appear as null, so the count matches the combined lists.
        /// </summary>
        public List<BMImage> GetFullBMImageList()
        {
            List<BMImage> imageList = new List<BMImage>();
            if (ImageDataArrayList != null)
            {
                for (int index = 0; index < ImageDataArrayList.Count; index++)
                {
                    imageList.Add(ImageDataArrayList[index] as BMImage);
                }
            }

            if (secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
            {
                for (int index = 0; index < secondaryAnalysisChipRun.ImageDataArrayList.Count; index++)
                {
                    imageList.Add(secondaryAnalysisChipRun.ImageDataArrayList[index] as BMImage);
                }
            }
            return imageList;

        }

        /// <summary>
        /// Same concatenation as GetFullBMImageList but keeps every entry as it is, without the
        /// BMImage cast.
        /// </summary>
        public List<Object> GetFullBMImageObjectList()
        {
            List<Object> imageList = new List<Object>();
            if (ImageDataArrayList != null)
            {
                for (int index = 0; index < ImageDataArrayList.Count; index++)
                {
                    imageList.Add(ImageDataArrayList[index]);
                }
            }

            if (secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
            {
                for (int index = 0; index < secondaryAnalysisChipRun.ImageDataArrayList.Count; index++)
                {
                    imageList.Add(secondaryAnalysisChipRun.ImageDataArrayList[index]);
                }
            }
            return imageList;

        }

        /// <summary>
        /// Counts data indices rather than images, dividing each list separately by the group size
        /// with integer division; 13 images and two probe types give 13 / 3 = 4 for that list.
        /// </summary>
        public int GetFullImageCount()
        {
            int imageCount = 0;
            if (ImageDataArrayList != null)
                imageCount += ImageDataArrayList.Count / (probeTypeArray.Length + 1);

            if (secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
                imageCount += secondaryAnalysisChipRun.ImageDataArrayList.Count / (probeTypeArray.Length + 1);


            return imageCount;
        }

        /// <summary>
        /// Searches only this run's images, comparing file names without regard to case, and
        /// returns the first match.
        /// </summary>
        public BMImage FindBMImageFromFileName(string strImageFileName)
        {
            if (ImageDataArrayList == null || ImageDataArrayList.Count < 1)
                return null;

            for (int nImage = 0; nImage < ImageDataArrayList.Count; ++nImage)
            {
                BMImage curImage = ImageDataArrayList[nImage] as BMImage;
                if (curImage != null && string.Compare(curImage.FileName, strImageFileName, true) == 0)
                    return curImage;
            }

            return null;
        }

        /// <summary>
        /// Searches only this run's images; the stored DataIndex and the dye name must both match,
        /// and the first such image is returned.
        /// </summary>
        public BMImage FindBMImageFromDyeAndIndex(string dyeName, int data_index)
        {
            if (ImageDataArrayList == null)
                return null;

            foreach (BMImage bmImage in ImageDataArrayList)
            {
                if (bmImage != null)
                {
                    if (bmImage.DataIndex == data_index && bmImage.DyeUsed.Name == dyeName)
                        return bmImage;
                }
            }

            return null;
        }

        /// <summary>
        /// Same match as FindBMImageFromDyeAndIndex but returns the list position, or -1 when the
        /// list is missing or nothing matches.
        /// </summary>
        public int FindImageArrayIndexFromDyeAndIndex(string dyeName, int data_index)
        {
            if (ImageDataArrayList == null)
                return -1;

            for (int i = 0; i < ImageDataArrayList.Count; ++i)
            {
                BMImage curImage = ImageDataArrayList[i] as BMImage;
                if (curImage != null)
                {
                    if (curImage.DataIndex == data_index && curImage.DyeUsed.Name == dyeName)
                        return i;
                }
            }

            return -1;
        }
        #endregion

        #region privates

        /// <summary>
        /// Divides each image's dose meter reading for this dye by the dye's average reading:
        /// readings 2, 4 and 6 average 4 and become 0.5, 1 and 1.5. When no image uses the dye or
        /// the average is not positive, existing normalized values are left untouched.
        /// </summary>
        void CalculateNormalizedDoseMeterValuesPerDye(string dyeName)
        {
            double dNum = 0f;
            int nImages = 0;

            for (int i = 0; i < ImageDataArrayList.Count; ++i)
            {
                BMImage curImage = ImageDataArrayList[i] as BMImage;
                if (curImage != null && curImage.DyeUsed.Name == dyeName)
                {
                    dNum += curImage.DoseMeterReading;
                    ++nImages;
                }
            }

            double averageVal;
            if (nImages > 0)
                averageVal = dNum / nImages;
            else
                averageVal = 0;

            if (averageVal > 0)
            {
                for (int i = 0; i < ImageDataArrayList.Count; ++i)
                {
                    BMImage curImage = ImageDataArrayList[i] as BMImage;
                    if (curImage != null && curImage.DyeUsed.Name == dyeName)
                    {
                        curImage.NormalizedDoseMeterReading = (curImage.DoseMeterReading / averageVal);
                    }
                }
            }
        }
        #endregion

        #region OptionalFieldsInit

        /// <summary>
        /// Runs after the run is deserialized and puts defaults into fields the stream left null or
        /// out of range.
        /// </summary>
        [OnDeserialized()]
        void SetOptionalDataToDefault(StreamingContext sc)
        {
            if (AcqVersion == null)
                AcqVersion = "1.0";

            if (AcqBuild == null)
                AcqBuild = "2006";

            // An undefined or None application type falls back to Gene Expression, and
            // melting-curve data is then dropped from a run of any other type.
            if (!Enum.IsDefined(typeof(VelnoRiaApplications), ApplicationType) || ApplicationType == VelnoRiaApplications.None)
                ApplicationType = VelnoRiaApplications.GeneExpression;
            
            // application data must be null for GE, SNP, and DID
            if (ApplicationType != VelnoRiaApplications.MeltingCurve && ApplicationData is MeltingCurveAppData)
                ApplicationData = null; 

            if (ImageDataArrayList != null && ImageDataArrayList.Count >= 1)
            {
                BMImage curImage = ImageDataArrayList[0] as BMImage;
                int minDataIndex = -1;

                // Finds the smallest non-negative DataIndex: the first non-negative value seeds it
                // and later smaller ones replace it, while negative indices are ignored.
                for (int nImage = 0; nImage < ImageDataArrayList.Count; ++nImage)
                {
                    curImage = ImageDataArrayList[nImage] as BMImage;
                    if (curImage != null)
                    {
                        if (curImage.DataIndex >= 0 && minDataIndex == -1)
                        {
                            minDataIndex = curImage.DataIndex;
                        }

                        if (minDataIndex >= 0 && curImage.DataIndex >= 0 && curImage.DataIndex < minDataIndex)
                            minDataIndex = curImage.DataIndex;

                    }
                }

                // if minDataIndex is greater than 0, we need to normalize ImageIndex by reducing the minimum value.
                // This will allow all data analysis software to assume image data starting from 0 while saving
                // data file with actual data index.
                if (minDataIndex > 0)
                {
                    // Example: indices 5, 6 and 7 give every image an offset of 5; a minimum of 0,
                    // or no non-negative index at all, leaves offsets unset.
                    for (int nImage = 0; nImage < ImageDataArrayList.Count; ++nImage)
                    {
                        curImage = ImageDataArrayList[nImage] as BMImage;
                        if (curImage != null)
                            curImage.DataIndexOffset = minDataIndex;
                    }
                }
            }

            // For SNP runs with a DNA sample container, a Control type entry, marked included, is
            // appended when no existing entry has that type.
            if (ApplicationType == VelnoRiaApplications.SNP)
            {
                DNASampleContainer dnaSampleCont = sampleContainer as DNASampleContainer;
                if (dnaSampleCont != null)
                {
                    DNASampleContents.DNASampleTypeContent stc;
                    bool bControlMissing = true;
                    for (int i = 0; i < dnaSampleCont.dnaSampleContents.TypeContents.Count; ++i)
                    {
                        stc = dnaSampleCont.dnaSampleContents.TypeContents[i] as DNASampleContents.DNASampleTypeContent;
                        if (stc.SampleType == eDNASampleType.Control)
                            bControlMissing = false;
                    }

                    // if does not have Control type, add one
                    // When you create a SNP experiment through Pelmemex acquisition software, this 
                    // is added by default, however, since this was accidentally not initialized for a 
                    // few days,  some of the users have chand beedn createionn sample mapping.
                    // In any case, having DNASample Control with all wells unselected, does not hurt.
                    if (bControlMissing)
                    {
                        stc = new DNASampleContents.DNASampleTypeContent();
                        stc.SampleType = eDNASampleType.Control;
                        stc.bIncluded = true;
                        dnaSampleCont.dnaSampleContents.TypeContents.Add(stc);
                    }
                }
            }

            //parameters is now defaulted to a new parameter collection
            if(parameters == null)
                parameters = new ParameterCollection();
        }

        #endregion

        #region Properties

        public bool IsEndPointRun
        {
            // Example: with two probe types, exactly three images make an end point run; any other
            // count does not.
            get
            {
                // if only one image is there, then this is end point run
                return (iNumOfImageData == (probeTypeArray.Length + 1));
            }
        }

        public bool IsModified
        {
            get { return m_bModified; }
            set { m_bModified = value; }
        }

        /// <summary>
        /// Reports false while no images exist, whatever the flags say. Setting false clears all
        /// three content flags; setting true does nothing, so only the flags themselves can raise
        /// it.
        /// </summary>
        public bool IsAnalysisUpdateRequired
        {
            get {
                if (iNumOfImageData == 0)
                    return false;
            
                return IsReagentContentModifiedForAnalysis || IsSampleContentModifiedForAnalysis || IsQualityCallContentModifiedForAnalysis;
            }
            set {
                if (!value)
                {
                    IsReagentContentModifiedForAnalysis = false;
                    IsSampleContentModifiedForAnalysis = false;
                    IsQualityCallContentModifiedForAnalysis = false;
                }
            }
        }
        #endregion


        #region Chip ID mapping
        /// <summary>
        /// Numbers the chamber's sample position from 1 and pads to three digits when the chip's
        /// sample container has at least 100 wells, else two: translated index 4 gives S05 with 96
        /// wells and S005 with 384.
        /// </summary>
        public string GetChipBasedSampleID(int x, int y)
        {
            string id = "";
            int index = TranslateUnRotatedIndex(x, y, GetSampleMappingMethod());
            if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
            {
                id = "S" + (index + 1).ToString("000");
            }
            else
            {
                id = "S" + (index + 1).ToString("00");
            }
            return id;
        }

        /// <summary>
        /// Same numbering as the sample ID, using the reagent mapping method and the reagent
        /// container's well count, with an R prefix.
        /// </summary>
        public string GetChipBasedReagentID(int x, int y)
        {
            string id = "";
            int index = TranslateUnRotatedIndex(x, y, GetReagentMappingMethod());
            if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
            {
                id = "R" + (index + 1).ToString("000");
            }
            else
            {
                id = "R" + (index + 1).ToString("00");
            }
            return id;
        }

        private int TranslateUnRotatedIndex(int x, int y, ChipDefinition.ChamberInfo.eMappingMethod mapping_method )
        {
            int ret_index = -1;

            // Rotation is rounded to the nearest degree and reduced modulo 360, so 89.6 gives 90.
            // Any value other than exactly 0, 90 or 180 takes the last branch, as 270 does.
            int rotated = (int)(CCDCamera.ImageRotationRelatedToChipDefinition + 0.5) % 360;

            int numRow, numCol;
            // Blocks times chambers per block give the totals; the X and Y products swap roles
            // when the camera direction is rotated by 90 degrees.
            if (CCDCamera.IsDirectionRotatedBy90Degrees)
            {
                numRow = chipDefinition.CamberInformation.NumOfBlocks.Y * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                numCol = chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            }
            else
            {
                numRow = chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                numCol = chipDefinition.CamberInformation.NumOfBlocks.Y * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            }

            // Column numbering reads x at 0 degrees and y at 90, and counts back from the far edge
            // at 180 and at the remaining angles: 48 rows and x = 5 at 180 degrees give 48 - 5 - 1
            // = 42.
            if (mapping_method == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)  // column based numbering 
            {
                // top-left corner
                if (rotated == 0)
                    ret_index = x;

                // top-right corner
                else if (rotated == 90)
                    ret_index = y;

                // bottom-right corner
                else if (rotated == 180)
                    ret_index = numRow - x - 1;

                // bottom-left corner
                else
                    ret_index = numCol - y - 1;
            }
            // Matrix Row based numbering
            else
            {
                // top-left corner
                if (rotated == 0)
                    ret_index = y;

                // top-right corner
                else if (rotated == 90)
                    ret_index = numRow - x - 1;

                // bottom-right corner
                else if (rotated == 180)
                    ret_index = numCol - y - 1;

                // bottom-left corner
                else
                    ret_index = x;
            }

            return ret_index;
        }

        #endregion

        #region API for Sample Mapping

        /// <summary>
        /// Walks blocks in order and, within each, the mapping entries equal to si_index, counting
        /// earlier occurrences until one sits at (x, y). A sample placed at three chambers whose
        /// second matches (x, y) returns 1. No match also returns 0, the same as the first
        /// replicate.
        /// </summary>
        public int GetSampleReplicateIndex(int si_index, int x, int y)
        {
            int replicateIndex = 0;

            for (int i = 0; i < chipDefinition.CamberInformation.BlockInfoArray.Length; ++i)
            {
                for (int j = 0; j < chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; ++j)
                {
                    if (chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping[j] == si_index)
                    {
                        if (IsSameSampleLocation(i, j, x, y))
                            return replicateIndex;

                        ++replicateIndex;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// True only for SNP runs whose genotype data carries a composite chip run.
        /// </summary>
        public bool IsCombinedChipRun()
        {
            if (ApplicationType == VelnoRiaApplications.SNP)
            {
                GenoTypeAppData gdad = ApplicationData as GenoTypeAppData;
                if (gdad != null)
                {
                    if (gdad.CompositeChipRun != null)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every block is judged by block 0's mapping method. Block indices are 1-based, so the
        /// offset is (block index - 1) * chambers per block + mapping position; block X index 2, 24
        /// chambers per block and position 3 give 27, which must equal the unrotated index of (x,
        /// y).
        /// </summary>
        bool IsSameSampleLocation(int blockIndex, int mappingIndex, int x, int y)
        {
            //Check to see if chambers are arranged in a column fashion.  For SNP, all 96 samples are in the 
            //same column so accomodate for this when calculating offset.
            int replicateOffset;
            if (chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                replicateOffset = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockXIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.X + mappingIndex;
            }
            //SI-NN have sample container based within a column
            else
            {
                replicateOffset = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockYIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y + mappingIndex;
            }            

            return (replicateOffset == TranslateUnRotatedIndex(x, y, chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod));
        }

        #endregion

        #region API for Reagent Mapping
        /// <summary>
        /// Reagent counterpart of GetSampleReplicateIndex, walking ReagentToChamberMapping and
        /// testing positions with IsSameReagentLocation; no match returns 0.
        /// </summary>
        public int GetReagentReplicateIndex(int ri_index, int x, int y)
        {
            int replicateIndex = 0;

            for (int i = 0; i < chipDefinition.CamberInformation.BlockInfoArray.Length; ++i)
            {
                for (int j = 0; j < chipDefinition.CamberInformation.BlockInfoArray[i].ReagentToChamberMapping.Length; ++j)
                {
                    if (chipDefinition.CamberInformation.BlockInfoArray[i].ReagentToChamberMapping[j] == ri_index)
                    {
                        if (IsSameReagentLocation(i, j, x, y))
                            return replicateIndex;

                        ++replicateIndex;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Compatible only for SNP runs with exactly two probe types whose names the genotype label
        /// setup gives as allele 1 and allele 2 in array order; every other case returns false.
        /// </summary>
        public bool IsApplicationDataCompatible( object objApplicationData)
        {
            if (ApplicationType == VelnoRiaApplications.SNP)
            {
                GenoTypeAppData gtad = objApplicationData as GenoTypeAppData;
                if (gtad != null && gtad.LabelSetup != null)
                {
                    if (probeTypeArray.Length == 2)
                        return (
                            gtad.LabelSetup.Allele1ProbeType == probeTypeArray[0].Name &&
                            gtad.LabelSetup.Allele2ProbeType == probeTypeArray[1].Name
                            );
                }
            }
            return false;
        }

        /// <summary>
        /// Same offset rule as IsSameSampleLocation, with block 0's reagent mapping method applied
        /// to every block.
        /// </summary>
        bool IsSameReagentLocation(int blockIndex, int mappingIndex, int x, int y)
        {
            //Check to see if chambers are arranged in a column fashion.  For SNP, all 96 samples are in the 
            //same column so accomodate for this when calculating offset.
            int replicateOffset;
            if (chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                replicateOffset = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockXIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.X + mappingIndex;
            }
            //SI-NN have sample container based within a column
            else
            {
                replicateOffset = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockYIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y + mappingIndex;
            }            

            return (replicateOffset == TranslateUnRotatedIndex(x, y, chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod));
        }

        #endregion

        //Helper functions to use meltingTemperatureTemplate from protocol
        public bool GetMeltingTemperatureRange(ref double dMax, ref double dMin, ref double dInc)
        {
            //We can do the following because the translation does not change  
            if (ModelProtocol.GetMeltingTemperatureRange(ref dMax, ref dMin, ref dInc))
            {
                // Step count is images divided by the group size, and the last step's temperature
                // caps dMax. Example: 300 images and two probe types give 100 steps, so with dMin
                // 60 and dInc 0.3 the end is 60 + 0.3 * 99 = 89.7, and dMax becomes the lower of
                // that and the protocol's maximum.
                double endTemp = dMin + dInc * ((iNumOfImageData / (1 + probeTypeArray.Length)) - 1);
                dMax = Math.Min(endTemp, dMax);
                
                return true;
            }
            else
            {
                //Default Values. Something went wrong with the acquisition or consruction of the meltCurves Temperature Template
                dInc = 1;
                // Without a protocol range the scale starts at 45 in steps of 1 and ends at the
                // last image step, and the method still returns true.
                dMin = 45;
                dMax = dMin + dInc * ((iNumOfImageData / (1 + probeTypeArray.Length)) - 1);
                return true;
            }
        }
        /// <summary>
        /// Maps a step index, which may be fractional, onto the range's linear scale: dMin 60, dInc
        /// 0.3 and index 10 give 63.
        /// </summary>
        public double GetMeltingTemperature(double dShortIndex)
        {
            double dMax = 0, dMin = 0, dInc = 1;

            GetMeltingTemperatureRange(ref dMax, ref dMin, ref dInc);

            return dShortIndex * dInc + dMin;
        }

        /// <summary>
        /// Finds the smallest nonzero relative concentration below 1 among used wells and returns
        /// enough decimals to show it, never fewer than 2: 0.0005 gives ceil(3.30) = 4. Without a
        /// DNA sample container, or with no value below 1, the result is 2.
        /// </summary>
        public int GetSampleConcDecimals()
        {
            DNASampleContainer container = sampleContainer as DNASampleContainer;
            int minDigits = 2;
            double minRelConc = 1;

            if (container != null)
            {
                for (int x = 0; x < container.iNumberOfColumns; ++x)
                {
                    for (int y = 0; y < container.iNumberOfRows; ++y)
                    {
                        // Container positions are 1-based, hence x + 1 and y + 1.
                        DNASample curSample = container.GetSample(x + 1, y + 1) as DNASample;
                        if (container.IsWellUsed(x + 1, y + 1) && curSample != null)
                        {
                            double relConc = curSample.GetRelativeConcentration();
                            if (relConc != 0 && relConc < minRelConc)
                                minRelConc = relConc;
                        }
                    }
                }

                minDigits = Math.Max(2, (int)(Math.Ceiling(-Math.Log10(minRelConc)) + 0.5));
            }
            return minDigits;
        }

        /// <summary>
        /// Returns null unless the genotype data holds a composite of more than one chip. Each
        /// dye's value sums the composite readings over all chips and all data indices of that dye,
        /// then divides by their product, so 2 chips and 3 images per dye divide by 6.
        /// </summary>
        public double[] GetCompositeChipRunAverageDoseMeterReading()
        {

            GenoTypeAppData appData = ApplicationData as GenoTypeAppData;
            if (appData == null || appData.CompositeChipRun == null || appData.CompositeChipRun.ChipRunNames.Length <= 1)
                return null;

            // Dye 0 is the passive reference and dyes 1 onward are the probe reporters, matching
            // the image group layout.
            int iNumDyes = probeTypeArray.Length + 1;
            int iNumChips = appData.CompositeChipRun.ChipRunNames.Length;
            int iNumImagesPerDyeChip = ImageDataArrayList.Count / iNumDyes;

            double[] ret = new double[iNumDyes];
            for (int iDye = 0; iDye < iNumDyes; ++iDye)
            {
                string dyeName;
                if (iDye == 0)
                    dyeName = this.PassiveReferenceDye.Name;
                else
                    dyeName = this.probeTypeArray[iDye - 1].ReporterDye.Name;

                double val = 0;
                for (int iChip = 0; iChip < iNumChips; ++iChip)
                {
                    int nChipIdx = iChip;
                    if ((int)(CCDCamera.ImageRotationRelatedToChipDefinition + 0.5) == 270)
                        nChipIdx = iNumChips - iChip - 1;

                    for (int imgIdx = 0; imgIdx < iNumImagesPerDyeChip; ++imgIdx)
                    {
                        // Readings are looked up by this run's image list position, so each
                        // composite chip's readings must follow the same order, and every dye must
                        // have an image at each data index.
                        int nArrayIdx = FindImageArrayIndexFromDyeAndIndex(dyeName, imgIdx);
                        val += appData.CompositeChipRun.DoseMeterReadings[nChipIdx][nArrayIdx];
                    }
                }

                ret[iDye] = val / (iNumImagesPerDyeChip * iNumChips);
            }

            return ret;
        }

        /// <summary>
        /// Prefixes the first two detector names of every reagent well with the well's mix name, so
        /// mix M1 and detector D become M1 : D, and an empty detector name becomes M1. Each mix
        /// must hold at least two Detector entries, and a second call prefixes the names again.
        /// </summary>
        public void ConvertSNPToGeneExpression()
        {
            if (reagentContainer != null)
            {
                for (int y = 0; y < reagentContainer.iNumberOfRows; ++y)
                {
                    for (int x = 0; x < reagentContainer.iNumberOfColumns; ++x)
                    {
                        ReagentMix curMix = reagentContainer.GetReagentMix(x + 1, y + 1);
                        Detector reg1 = curMix.ReagentArray[0] as Detector;
                        Detector reg2 = curMix.ReagentArray[1] as Detector;

                        if (string.IsNullOrEmpty(reg1.Name))
                            reg1.Name = curMix.Name;
                        else
                            reg1.Name = curMix.Name + " : " + reg1.Name;

                        if (string.IsNullOrEmpty(reg2.Name))
                            reg2.Name = curMix.Name;
                        else
                            reg2.Name = curMix.Name + " : " + reg2.Name;

                    }
                }
            }
        }

    }
}
