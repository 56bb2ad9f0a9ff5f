/*
 * Converts chip runs between layouts and stores them. ConvertToEndPoint cuts the image list to one
 * image per dye, copies those image files and saves the run into a new folder, deleting what it
 * wrote if a later step fails. GetMoreSampleLayout reads tag IDs from an original run's reagent
 * and sample names and computes how its assays regroup. FormatMoreSampleAndReagentContainer then
 * applies that grouping to a separate run, reading the original's block mappings, and marks the
 * chip type "-CMS". SaveAs and Open store runs with SOAP serialization, and the private helpers
 * check opened SNP runs before they are combined.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.IO;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.Common;
namespace Pelmemex.VelnoRia.DataModel
{
	public partial class ChipRun:Element,IParameterStore
	{
        #region FSW Conversion
        /// <summary>
        /// Turns this multi-cycle run into a run with one image per dye, saved as ChipRun.bml in
        /// szOutputDirectory with the kept image files copied into its Data subfolder. Returns
        /// false and sets szError in three cases: the run already has too few images, the target
        /// file already exists, or saving fails. szError is left untouched on success.
        /// </summary>
        public bool ConvertToEndPoint(string szOutputDirectory, ref string szError)
        {
            bool bSucceedTest = true;

            // One image per probe type plus one more, matching CreatedNewChipRunFromImages, whose
            // dye list is the passive reference followed by the probes; e.g. two probes give 3
            // images to keep.
            int numImageToSave = probeTypeArray.Length + 1;
            if (ImageDataArrayList.Count > numImageToSave)
            {
                // Removing index 0 repeatedly keeps the last numImageToSave entries in list order:
                // with 2 probes and 120 images, 117 are removed and former entries 117 to 119
                // stay. The in-memory run is trimmed before the output checks below, so it stays
                // trimmed even if those checks fail.
                int numImageToDelete = ImageDataArrayList.Count - numImageToSave;
                for (int i = 0; i < numImageToDelete; i++)
                {
                    ImageDataArrayList.RemoveAt(0);
                }

                // Every kept image becomes data index 0, the single cycle of the converted run.
                for (int i = 0; i < numImageToSave; i++)
                {
                    BMImage image = (BMImage)ImageDataArrayList[i];
                    image.DataIndex = 0;
                }

                iNumOfImageData = numImageToSave;
            }
            else
            {
                // A list no longer than numImageToSave is taken as already converted, and nothing
                // is written.
                szError = "Error: The source ChipRun.bml file already contains single cycle data.\n";
                bSucceedTest = false;
            }

            // choose output path, test it.
            string outputFilePath = System.IO.Path.Combine(szOutputDirectory, "ChipRun.bml");
            // An existing ChipRun.bml in the target folder is never overwritten; the conversion
            // stops here with an error.
            if (bSucceedTest)
            {
                if (System.IO.File.Exists(outputFilePath))
                {
                    szError = "Error: " + outputFilePath + " already exists.\n";
                    bSucceedTest = false;
                }
            }

            string outputDataDirectory = System.IO.Path.Combine(szOutputDirectory, "Data");
            // only what this conversion writes is cleaned up; a run already in the folder stays
            bool bOutputWritten = bSucceedTest;
            if (bSucceedTest)
            {
                // Both folders are created only when missing; an existing folder and its other
                // contents are reused.
                if (!System.IO.Directory.Exists(szOutputDirectory))
                {
                    System.IO.Directory.CreateDirectory(szOutputDirectory);
                }
                if (!System.IO.Directory.Exists(outputDataDirectory))
                {
                    System.IO.Directory.CreateDirectory(outputDataDirectory);
                }
            }

            if (bSucceedTest)
            {
                // Copy ImageData
                string inputDataDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Filename), "Data");
                // Each kept image's file is copied by its FileName from the Data folder next to
                // the run's current file. File.Copy is called without an overwrite flag, so it
                // throws if the destination file already exists.
                for (int j = 0; j < numImageToSave; j++)
                {
                    BMImage image = (BMImage)ImageDataArrayList[j];
                    string srcFilePath = System.IO.Path.Combine(inputDataDirectory, image.FileName);
                    string destFilePath = System.IO.Path.Combine(outputDataDirectory, image.FileName);
                    System.IO.File.Copy(srcFilePath, destFilePath);
                }
            }

            // Save the chip run file
            this.parameters = null;
            // parameters was cleared on every path just above, so the saved file carries none. On
            // success SaveAs also points Filename at the new file, so this object afterwards
            // refers to the converted copy.
            if (bSucceedTest)
            {
                bSucceedTest = ChipRun.SaveAs(this, outputFilePath);
                if (!bSucceedTest)
                {
                    szError = "Error: " + outputFilePath + " could not be written.\n";
                }
            }

            // clean up directory
            if (!bSucceedTest && bOutputWritten)
            {
                // Runs only when a step after the existence checks failed, so the cleanup happens
                // only when this call may have created folders or files.
                CleanOutputDirectory(szOutputDirectory, outputDataDirectory);
            }

            return bSucceedTest;
        }

        /// <summary>
        /// True for runs whose chip definition type contains "-CMS", the suffix
        /// FormatMoreSampleAndReagentContainer appends; false when there is no chip definition.
        /// </summary>
        public bool IsConvertedMoreSampleChipRun()
        {
            bool res = false;
            if (this.chipDefinition != null)
            {
                res = this.chipDefinition.Type.Contains("-CMS");
            }

            return res;
        }

        /// <summary>
        /// Checks that every assay and sample name of this run carries tag IDs consistently. If so,
        /// it returns the tag count, the new assay ID of each old assay, each old assay's tag and
        /// the distinct tag IDs in first-seen order. On every failure after the chamber size
        /// lookup, AssayLayout and AssayTagLayout come back null, though numTags may already have
        /// been set.
        /// </summary>
        public bool GetMoreSampleLayout(ref int numTags, ref int[] AssayLayout, ref string[] AssayTagLayout, ref string[] TagIDs)
        {
            int NumRowsPerColor;
            int NumColumnsPerColor;
            if (!this.GetImageChamberNumberRowsAndColumns(out NumRowsPerColor, out NumColumnsPerColor))
            {
                return false;
            }
            bool assayAsColumn = this.IsAssayAsColumn(); // "true" means => This chip run is laid out as 48x48.

            AssayLayout = null;
            AssayTagLayout = null;
            TagIDs = null;

            // Outside SNP only a single probe type is accepted, so probeTypeArray[0] below names
            // the only reporter.
            if (this.ApplicationType != VelnoRiaApplications.SNP && this.probeTypeArray.Length > 1)
            {
                return false; // Multi reporter gene expression is not allowed 
            }
            bool bSNPAssay = (this.ApplicationType == VelnoRiaApplications.SNP);
            string probeName = this.probeTypeArray[0].Name; // Probe name is indepent of the VelnoRiaApplication.

            // STEP 1. Get numTags
            int numAssays = this.ChipAssaysIterator.NumberOfAssays;
            string[] strTagIDs = new string[numAssays]; // "strTagIDs[i]" shows the TagID of ith Assay.
            bool bHasTag = true;
            List<string> listTagID = new List<string>();
            // Assay i is read along the first row or column of the image, depending on
            // assayAsColumn. SNP runs name assays by reagent mix, others by the reagent of the
            // single probe. Any assay without a tag ID fails the whole layout, and listTagID keeps
            // each distinct tag once, in first-seen order.
            for (int i = 0; i < numAssays; i++)
            {
                string tmpName = string.Empty;
                if (bSNPAssay)
                {
                    tmpName = (assayAsColumn) ? this.GetReagentMixName(i, 0) : this.GetReagentMixName(0, i);
                }
                else
                {
                    tmpName = (assayAsColumn) ? this.GetReagentName(i, 0, probeName) : this.GetReagentName(0, i, probeName); // With this, we can simulate the LIMS work flow like CMS conversion.                    
                }
                string tagID = Utilities.ExtractTagIDFromSingleTaggedName(tmpName); // For example : SNP Tag - ATTA:ROX:TAG_SNP_RI001_SEQ. For example : GE Tag - TAG_SEQ_RI002:FAM
                strTagIDs[i] = tagID;

                if (string.IsNullOrEmpty(tagID))
                {
                    bHasTag = false;                    
                }
                else if (!listTagID.Contains(tagID))
                {
                    listTagID.Add(tagID);
                }
            }

            if (!bHasTag)
            {
                return false;
            }
            numTags = listTagID.Count;

            // Get Number Of Assays Per Tag. It should be equal over all tags.
            int numAssaysPerTag = 0;
            // Each tag must label the same number of assays, e.g. 48 assays with 4 tags need 12
            // per tag; counts of 12, 12, 11 and 13 fail.
            for (int i = 0; i < listTagID.Count; i++)
            {
                string tagID = listTagID[i];
                int numAssaysPerTag_temp = 0;
                for (int j = 0; j < numAssays; j++)
                {
                    if (tagID == strTagIDs[j])
                    {
                        numAssaysPerTag_temp += 1;
                    }
                }
                if (i == 0)
                {
                    numAssaysPerTag = numAssaysPerTag_temp;
                }
                else
                {
                    if (numAssaysPerTag != numAssaysPerTag_temp)
                    {
                        bHasTag = false; // This is error case. Number of Assays should be equal over all tags
                    }
                }
            }
            if (!bHasTag)
            {
                return false;
            }

            // STEP 2. Make AssayLayout. (AssayLayout[i] represents the AssayID of New Chip Run which is converted from ith Assay of Original chip run)            
            AssayLayout = new int[numAssays];
            // -1 marks an assay not yet placed in a group; the loop below replaces it with group
            // numbers counting up from 0.
            for (int i = 0; i < numAssays; i++)
            {
                AssayLayout[i] = -1; // -1 means this Assay dosen't have its new tag ID.
            }

            // Groups assays by base name. The first unplaced assay opens group convertedAssayID,
            // and every later assay with the same base name and a tag other than that first
            // assay's tag joins it. For base names A, A, B, B with tags T1, T2, T1, T2 and 2 tags,
            // the layout becomes 0, 0, 1, 1.
            int convertedAssayID = 0;
            for (int i = 0; i < numAssays; i++)
            {
                int firstUnsettledAssayIndex = -1;
                for (int j = i; j < numAssays; j++)
                {
                    if (AssayLayout[j] == -1)
                    {
                        firstUnsettledAssayIndex = j;
                        break;
                    }
                }
                if (firstUnsettledAssayIndex >= 0)
                {
                    int numAssaySubset = 0; // This variable should be equal to "numTags"
                    string tmpAssayName = string.Empty;
                    if (bSNPAssay)
                    {
                        tmpAssayName = (assayAsColumn) ? this.GetReagentMixName(firstUnsettledAssayIndex, 0) : this.GetReagentMixName(0, firstUnsettledAssayIndex);
                    }
                    else
                    {
                        tmpAssayName = (assayAsColumn) ? this.GetReagentName(firstUnsettledAssayIndex, 0, probeName) : this.GetReagentName(0, firstUnsettledAssayIndex, probeName);
                    }
                    string baseAssayName = Utilities.ExtractNameFromSingleTaggedName(tmpAssayName);
                    List<string> selectedTagsAsInOrder = new List<string>();

                    numAssaySubset = 1;
                    AssayLayout[firstUnsettledAssayIndex] = convertedAssayID;
                    selectedTagsAsInOrder.Add(strTagIDs[firstUnsettledAssayIndex]);
                    for (int j = firstUnsettledAssayIndex + 1; j < numAssays; j++)
                    {
                        string AssayName = string.Empty;
                        if (bSNPAssay)
                        {
                            AssayName = (assayAsColumn) ? this.GetReagentMixName(j, 0) : this.GetReagentMixName(0, j);
                        }
                        else
                        {
                            AssayName = (assayAsColumn) ? this.GetReagentName(j, 0, probeName) : this.GetReagentName(0, j, probeName);
                        }
                        string AssayName_BaseName = Utilities.ExtractNameFromSingleTaggedName(AssayName);

                        if (AssayName_BaseName == baseAssayName && !(selectedTagsAsInOrder.Contains(strTagIDs[j])))
                        {
                            numAssaySubset++;
                            AssayLayout[j] = convertedAssayID;
                        }
                    }
                    // A group must have exactly numTags members; a base name missing a tag, or
                    // carrying extra members, fails the layout.
                    if (numAssaySubset != numTags) // There are missing elements. assay text should have all possible tags.
                    {
                        bHasTag = false;
                    }
                    ++convertedAssayID;
                }
            }

            if (!bHasTag) // TagID error occurs
            {
                AssayLayout = null;
                return false;
            }

            // Holds the tag ID of each old assay, read the same way as in step 1.
            AssayTagLayout = new string[numAssays]; // AssayTagLayout[i] represents the tagIDs of old chip run Assay i.
            for (int i = 0; i < numAssays; i++)
            {
                string tmpAssayName = string.Empty;
                if (bSNPAssay)
                {
                    tmpAssayName = (assayAsColumn) ? this.GetReagentMixName(i, 0) : this.GetReagentMixName(0, i);
                }
                else
                {
                    tmpAssayName = (assayAsColumn) ? this.GetReagentName(i, 0, probeName) : this.GetReagentName(0, i, probeName); // With this, we can simulate the LIMS work flow like CMS conversion.
                }
                AssayTagLayout[i] = Utilities.ExtractTagIDFromSingleTaggedName(tmpAssayName);
            }

            // ************** STEP 3 : Retrieve list of tag from Sample Text List .

            int numSamples = this.ChipAssaysIterator.NumberOfSamplesPerAssay;
            // Sample positions past the image's row count (assayAsColumn) or column count are
            // folded back by that count, e.g. with 48 rows sample 50 is read at position 2.
            for (int i = 0; i < numSamples; i++)
            {
                Sample sample = null;
                if (assayAsColumn)
                {
                    int sampleIndex = i;
                    if (i > NumRowsPerColor - 1)
                    {
                        sampleIndex = i - NumRowsPerColor;
                    }
                    sample = GetSample(0, sampleIndex);
                }
                else
                {
                    int ii = i;
                    if (i > NumColumnsPerColor - 1)
                    {
                        ii = i - NumColumnsPerColor;
                    }
                    sample = GetSample(ii, 0);
                }
                // A sample that is not a DNASample stops the check with failure; NTC samples are
                // skipped and need no tags.
                DNASample sampleClass = sample as DNASample;
                if (sampleClass == null) // Non DNA assay is not supported.
                {
                    bHasTag = false;
                    break;
                }
                if (sampleClass.SampleType == eDNASampleType.NTC)
                {
                    continue;
                }
                List<string> selectedNameList = null;
                List<string> selectedTagIDsList = null;
                Utilities.ExtractNamesAndTagIDs(sampleClass.Name, ref selectedNameList, ref selectedTagIDsList);

                // A non-NTC sample name must hold exactly as many tag IDs as the assays use, and
                // the sets must match both ways, checked position by position. With assay tags T1
                // and T2, sample tags T2, T1 pass and T1, T3 fail.
                if (selectedTagIDsList != null && selectedTagIDsList.Count == listTagID.Count)
                {
                    for (int j = 0; j < selectedTagIDsList.Count; j++)
                    {
                        if (!listTagID.Contains(selectedTagIDsList[j]))
                        {
                            bHasTag = false;
                            break;
                        }
                        else if (!selectedTagIDsList.Contains(listTagID[j]))
                        {
                            bHasTag = false;
                            break;
                        }
                    }
                }
                else
                {
                    bHasTag = false;
                    break;
                }
            }

            if (!bHasTag)
            {
                AssayLayout = null;
                AssayTagLayout = null;
                return false;
            }

            // Copies the distinct tags in the first-seen order built in step 1.
            TagIDs = new string[numTags];
            for (int i = 0; i < numTags; i++)
            {
                TagIDs[i] = listTagID[i];
            }
            return true;
        }

        /// <summary>
        /// Rebuilds this run's chip definition and its sample and reagent containers for the
        /// regrouped layout. It uses numTags and AssayLayout from GetMoreSampleLayout and reads
        /// positions, mappings, names and reagent mixes from orgChipRun. The original's mappings
        /// are read after this run's are replaced, so the two runs must not share a chip
        /// definition. The original's samples are used without null checks, so GetMoreSampleLayout
        /// should have succeeded on it first.
        /// </summary>
        public bool FormatMoreSampleAndReagentContainer(int numTags, int[] AssayLayout, string[] TagIds, ChipRun orgChipRun)
        {
            int NumRowsPerColor;
            int NumColumnsPerColor;
            if (!this.GetImageChamberNumberRowsAndColumns(out NumRowsPerColor, out NumColumnsPerColor))
            {
                return false;
            }
            bool assayAsColumn = this.IsAssayAsColumn(); // "true" means => This chip run is laid out as 48x48.
            bool bSNPAssay = (this.ApplicationType == VelnoRiaApplications.SNP);
            string probeName = this.probeTypeArray[0].Name; // Probe name is indepent of the VelnoRiaApplication.

            // Appends the "-CMS" suffix that IsConvertedMoreSampleChipRun looks for.
            this.chipDefinition.Type = this.chipDefinition.Type + "-CMS";
            int numSamples = this.ChipAssaysIterator.NumberOfSamplesPerAssay;
            // Each original sample becomes numTags new sample positions, e.g. 48 samples with 4
            // tags give 192.
            int totalAssays = numSamples * numTags;
            // the chamber counts set below are the chip definition's: along its own sample axis, as CreatedCompositeSNPChipRun
            // reads it (assayAsColumn is the image's, which a camera turned by 90 degrees swaps)
            bool sampleAsChipColumn = this.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;

            // The axis is chosen by the first block's sample mapping method: the chamber count per
            // block along it becomes totalAssays, and the block count on the other axis becomes 1.
            if (sampleAsChipColumn)
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X = totalAssays;
                this.chipDefinition.CamberInformation.NumOfBlocks.Y = 1;
            }
            else
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y = totalAssays;
                this.chipDefinition.CamberInformation.NumOfBlocks.X = 1;
            }

            ChipDefinition.ChamberInfo.BlockInfo tmpBlockInfo;
            // An original with more than one block is reduced to a single block that keeps the
            // first block's indices and mapping methods. Its mappings are rebuilt below, the
            // sample mapping first and the reagent mapping later.
            if (orgChipRun.chipDefinition.CamberInformation.NumOfBlocks.X > 1 || orgChipRun.chipDefinition.CamberInformation.NumOfBlocks.Y > 1)
            {
                tmpBlockInfo = this.chipDefinition.CamberInformation.BlockInfoArray[0];
                this.chipDefinition.CamberInformation.BlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[1];
                this.chipDefinition.CamberInformation.BlockInfoArray[0] = new ChipDefinition.ChamberInfo.BlockInfo();

                this.chipDefinition.CamberInformation.BlockInfoArray[0].BlockXIndex = tmpBlockInfo.BlockXIndex;
                this.chipDefinition.CamberInformation.BlockInfoArray[0].BlockYIndex = tmpBlockInfo.BlockYIndex;
                this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod = tmpBlockInfo.ReagentToChamberMappingMethod;
                this.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod = tmpBlockInfo.SampleToChamberMappingMethod;
            }

            // New sample i * numTags + j gets a 1-based chamber number derived from the original
            // sample's chamber.
            this.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping = new int[totalAssays];
            for (int i = 0; i < numSamples; i++)
            {
                int sampleIndex = i;
                int blockIndex = 0;
                // Samples past the image's row or column count come from the original's second
                // block, at the folded position.
                if (assayAsColumn)
                {
                    if (i > NumRowsPerColor - 1)
                    {
                        sampleIndex = i - NumRowsPerColor;
                        blockIndex = 1;
                    }
                }
                else
                {
                    if (i > NumColumnsPerColor - 1)
                    {
                        sampleIndex = i - NumColumnsPerColor;
                        blockIndex = 1;
                    }
                }

                int[] orgSampleToChamberMapping = orgChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping;
                int[] newSampleToChamberMapping = chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;

                for (int j = 0; j < numTags; j++)
                {
                    // Original chamber c gives chambers (c - 1) * numTags + j + 1, e.g. with 4
                    // tags, original chamber 3 gives chambers 9, 10, 11 and 12 to new samples i*4
                    // to i*4+3.
                    newSampleToChamberMapping[i * numTags + j] = (orgSampleToChamberMapping[sampleIndex] - 1) * numTags + j + 1;
                }
            }

            // The definition's sample container column and well counts are scaled by numTags
            // before NewSampleContainer is called for a fresh container.
            chipDefinition.sampleContainer.iNumberOfColumns = chipDefinition.sampleContainer.iNumberOfColumns * numTags;
            chipDefinition.sampleContainer.iNumberOfWells = chipDefinition.sampleContainer.iNumberOfWells * numTags;
            this.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);

            // Fills the fresh container's samples from each original sample, using the same folded
            // positions as the mapping above.
            for (int i = 0; i < numSamples; i++)
            {
                Sample orgSample = null;
                if (assayAsColumn)
                {
                    int sampleIndex = i;
                    if (i > NumRowsPerColor - 1)
                    {
                        sampleIndex = i - NumRowsPerColor;
                    }
                    orgSample = orgChipRun.GetSample(0, sampleIndex);
                }
                else
                {
                    int ii = i;
                    if (i > NumColumnsPerColor - 1)
                    {
                        ii = i - NumColumnsPerColor;
                    }
                    orgSample = orgChipRun.GetSample(ii, 0);
                }
                DNASample orgSampleClass = orgSample as DNASample;
                List<string> tmpNameList = null;
                List<string> tmpTagIDList = null;
                Utilities.ExtractNamesAndTagIDs(orgSampleClass.Name, ref tmpNameList, ref tmpTagIDList);
                for (int j = 0; j < numTags; j++)
                {
                    // The new sample for tag index j sits at i * numTags + j along the image's
                    // sample axis.
                    Sample sample = (assayAsColumn) ? GetSample(0, i * numTags + j) : GetSample(i * numTags + j, 0);
                    DNASample sampleClass = sample as DNASample;
                    // An NTC original turns each of its numTags new samples into an NTC carrying
                    // the original's name.
                    if (orgSampleClass.SampleType == eDNASampleType.NTC)
                    {
                        sampleClass.SampleType = eDNASampleType.NTC;
                        sampleClass.Name = orgSampleClass.Name;
                    }
                    else
                    {
                        // Names are taken in reverse order: with names a, b, c and 3 tags, j = 0,
                        // 1, 2 get c, b, a.
                        sampleClass.Name = tmpNameList[(numTags - 1) - (j)]; // With this, we can simulate the LIMS work flow like CMS conversion.
                        // A split name of NTC, in any letter case, makes that new sample an NTC.
                        if (sampleClass.Name.ToUpper() == "NTC")
                        {
                            sampleClass.SampleType = eDNASampleType.NTC;
                        }
                    }
                }
            }

            int[] r2c = this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping;            

            // Integer division gives the number of assay groups, e.g. 48 assays with 4 tags give
            // 12. That count becomes the chamber count along the reagent axis and a 1-based
            // identity mapping 1 to 12.
            int totalReagentAssays = this.ChipAssaysIterator.NumberOfAssays / numTags;

            if (sampleAsChipColumn)
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y = totalReagentAssays;
            }
            else
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X = totalReagentAssays;
            }
            this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping = new int[totalReagentAssays];
            for (int i = 0; i < totalReagentAssays; i++)
            {
                this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[i] = i + 1;
            }

            // The reagent well count is divided by numTags. If the result no longer divides evenly
            // into the column count, the largest column count from 8 down that divides it is used.
            // For example, 384 wells, 24 columns and 3 tags give 128 wells and 8 columns. The
            // search ends at 1 at worst, so a column count is always found.
            chipDefinition.reagentContainer.iNumberOfWells = chipDefinition.reagentContainer.iNumberOfWells / numTags;
            if (chipDefinition.reagentContainer.iNumberOfWells % chipDefinition.reagentContainer.iNumberOfColumns != 0)
            {
                int maximumColumns = -1;
                for (int i = 8; i > 0; i--)
                {
                    if (chipDefinition.reagentContainer.iNumberOfWells % i == 0)
                    {
                        maximumColumns = i;
                        break;
                    }
                }
                chipDefinition.reagentContainer.iNumberOfColumns = maximumColumns;
            }
            // A fresh reagent container is built only after the definition's well and column
            // counts are set.
            NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);

            // Each new reagent mix copies from the first original assay of its group, found
            // through AssayLayout. Every group number from 0 to totalReagentAssays - 1 must occur
            // there, since FindFirstIndex gives -1 otherwise.
            for (int i = 0; i < totalReagentAssays; i++)
            {
                ReagentMix rMixToSet = (assayAsColumn) ? GetReagentMix(i, 0) : GetReagentMix(0, i);
                int indexFirst = FindFirstIndex(AssayLayout, i);
                ReagentMix rMixOrg = (assayAsColumn) ? orgChipRun.GetReagentMix(indexFirst, 0) : orgChipRun.GetReagentMix(0, indexFirst);
                if (bSNPAssay)
                {
                    // SNP mixes take the original mix name without its tag and keep the names of
                    // the first two reagents.
                    rMixToSet.Name = Utilities.ExtractNameFromSingleTaggedName(rMixOrg.Name);
                    rMixToSet.ReagentArray[0].Name = rMixOrg.ReagentArray[0].Name;
                    rMixToSet.ReagentArray[1].Name = rMixOrg.ReagentArray[1].Name;
                }
                else
                {
                    // Other runs set only reagent 0, named without its tag. A name equal to the
                    // NRC detector type name gets that type; any other name keeps the original
                    // reagent's type.
                    rMixToSet.ReagentArray[0].Name = Utilities.ExtractNameFromSingleTaggedName(rMixOrg.ReagentArray[0].Name);
                    if (rMixToSet.ReagentArray[0].Name == eDetectorType.NRC.ToString())
                    {
                        rMixToSet.ReagentArray[0].SetTypeByName(eDetectorType.NRC.ToString());
                    }
                    else
                    {
                        rMixToSet.ReagentArray[0].SetTypeByName(rMixOrg.ReagentArray[0].GetTypeName());
                    }
                }                                
            }
            return true;
        }

        /// <summary>
        /// Index of the first old assay whose new assay ID is newIndex, or -1 when no assay has it.
        /// </summary>
        private int FindFirstIndex(int[] AssayLayout, int newIndex)
        {
            for (int i = 0; i < AssayLayout.Length; i++)
            {
                if (AssayLayout[i] == newIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Deletes the Data folder's files and then the folder, then ChipRun.bml and
        /// ChipRun.Processed.bin. It removes the output folder itself only if nothing else is left
        /// in it.
        /// </summary>
        private void CleanOutputDirectory(string szOutputDirectory, string outputDataDirectory)
        {
            if (System.IO.Directory.Exists(szOutputDirectory))
            {
                if (System.IO.Directory.Exists(outputDataDirectory))
                {
                    string[] fileEntries = System.IO.Directory.GetFiles(outputDataDirectory);
                    foreach (string fileName in fileEntries)
                    {
                        System.IO.File.Delete(fileName);
                    }
                    // Directory.Delete without the recursive flag throws if Data still holds
                    // subfolders, since only its files were deleted above.
                    System.IO.Directory.Delete(outputDataDirectory);
                }
                {
                    string outputFilePath = System.IO.Path.Combine(szOutputDirectory, "ChipRun.bml");
                    if (System.IO.File.Exists(outputFilePath))
                    {
                        System.IO.File.Delete(outputFilePath);
                    }
                }
                {
                    string outputFilePath = System.IO.Path.Combine(szOutputDirectory, "ChipRun.Processed.bin");
                    if (System.IO.File.Exists(outputFilePath))
                    {
                        System.IO.File.Delete(outputFilePath);
                    }
                }
                {
                    string[] fileEntries = System.IO.Directory.GetFileSystemEntries(szOutputDirectory);
                    if (0 == fileEntries.GetLength(0)) // it could be CMS directory which indicates a chip run 
                    {
                        System.IO.Directory.Delete(szOutputDirectory);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps an application type to its display name constant; any type other than the six
        /// listed gives "Unknown".
        /// </summary>
        public static String GetApplicationTypeName(VelnoRiaApplications app_type)
        {
            if (app_type == VelnoRiaApplications.GeneExpression)
                return GeneExpressionAppName;
            else if (app_type == VelnoRiaApplications.SNP)
                return SNPAppName;
            else if (app_type == VelnoRiaApplications.DID)
                return DIDAppName;
            else if (app_type == VelnoRiaApplications.ImmunoMatrix)
                return ImmunoAssayAppName;
            else if (app_type == VelnoRiaApplications.MeltingCurve)
                return MeltingCurveAppName;
            else if (app_type == VelnoRiaApplications.ThermalOnly)
                return ThermalOnlyName;
            else
                return "Unknown";
        }
        /// <summary>
        /// Reverses GetApplicationTypeName for the six named types; any other string gives None.
        /// </summary>
        public static VelnoRiaApplications GetApplicationTypeFromName(String strName)
        {
            if (strName == GeneExpressionAppName)
                return VelnoRiaApplications.GeneExpression;
            else if (strName == SNPAppName)
                return VelnoRiaApplications.SNP;
            else if (strName == DIDAppName)
                return VelnoRiaApplications.DID;
            else if (strName == ImmunoAssayAppName)
                return VelnoRiaApplications.ImmunoMatrix;
            else if (strName == MeltingCurveAppName)
                return VelnoRiaApplications.MeltingCurve;
            else if (strName == ThermalOnlyName)
                return VelnoRiaApplications.ThermalOnly;
            return VelnoRiaApplications.None;
        }
		/// <summary>
		/// Only SNP runs are refused single-color acquisition.
		/// </summary>
		public static Boolean ApplicationTypeAllowSingleColor(VelnoRiaApplications app_type)
		{
			if(app_type == VelnoRiaApplications.SNP)
				return false;
			else
				return true;
		}
		/// <summary>
		/// Accepts every application type; the argument is not examined.
		/// </summary>
		public static Boolean ApplicationTypeAllowMultipleColor(VelnoRiaApplications app_type)
		{
            return true;
		}
		/// <summary>
		/// Only gene expression requires real-time qPCR.
		/// </summary>
		public static Boolean ApplicationTypeRequireRealTimeQPCR(VelnoRiaApplications app_type)
		{
			if(app_type == VelnoRiaApplications.GeneExpression)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Builds a run from image files, using a template run's chip and camera. dyeNames[0]
		/// becomes the passive reference dye, and each later name becomes a probe type whose
		/// reporter dye has that name. Returns null unless the template is given, at least two dyes
		/// and one cycle are asked for, and there is one image name per dye and cycle.
		/// </summary>
		public static ChipRun CreatedNewChipRunFromImages(ChipRun templateChipRun, String[] dyeNames, int numCycles, String[] imageNames)
		{
			if(templateChipRun == null || dyeNames == null || dyeNames.Length<2 || numCycles < 1)
				return null;
            if (imageNames.Length != dyeNames.Length * numCycles)
                return null;

			ChipRun newChipRun = new ChipRun();
			newChipRun.ApplicationType = templateChipRun.ApplicationType;
			newChipRun.CCDCamera = templateChipRun.CCDCamera;
			newChipRun.chipDefinition = templateChipRun.chipDefinition;
			// Times are left at the default DateTime value and the barcode at "unknown".
			newChipRun.StartTime = new DateTime();
			newChipRun.EndTime = new DateTime();
			newChipRun.Barcode = "unknown";
			newChipRun.PassiveReferenceDye = new Dye();
			newChipRun.PassiveReferenceDye.Name = String.Copy(dyeNames[0]);
            newChipRun.probeTypeArray = new ProbeType[dyeNames.Length - 1];
			for(int i=1; i<dyeNames.Length; i++)
			{
				ProbeType probe = new ProbeType();
				probe.Name = String.Copy(dyeNames[i]);
				probe.ReporterDye = new Dye();
				probe.ReporterDye.Name = String.Copy(dyeNames[i]);
				newChipRun.probeTypeArray[i-1] = probe;
			}
			// Images are stored dye by dye, each dye's cycles in order, with DataIndex set to the
			// cycle.
			newChipRun.iNumOfImageData = dyeNames.Length * numCycles;
			newChipRun.ImageDataArrayList = new ArrayList();
			for(int i=0; i< dyeNames.Length; i++)
			{
				for(int j=0; j< numCycles; j++)
				{
					BMImage newImage = new BMImage();
					if(i==0)
                        newImage.DyeUsed = newChipRun.PassiveReferenceDye;
					else
                        newImage.DyeUsed = newChipRun.probeTypeArray[i - 1].ReporterDye;
					newImage.DataIndex = j;
			        newImage.ImageType = ImageBase.eImageType.Data;
                    // Each image takes its rotation, bit depth, color format, element size, active
                    // area and resolution from the template's camera.
                    newImage.ImageRotationRelatedToChipDefinition = newChipRun.CCDCamera.ImageRotationRelatedToChipDefinition;
                    newImage.BitsPerColorPlane = newChipRun.CCDCamera.BitsPerColorPlane;
                    newImage.ColorFormat = newChipRun.CCDCamera.ColorFormat;
                    newImage.ElementSizeInbytes = newChipRun.CCDCamera.ElementSizeInbytes;
                    newImage.ActiveArea = newChipRun.CCDCamera.ActiveArea;
                    newImage.PixelResolution = newChipRun.CCDCamera.PixelResolution;
					// The image name index is dye * numCycles + cycle, e.g. with 40 cycles, dye 1
					// cycle 5 uses imageNames[45].
					newImage.FileName = String.Copy(imageNames[i*numCycles+j]);
					newChipRun.ImageDataArrayList.Add(newImage);
				}
			}
			return newChipRun;
		}
        
        /// <summary>
        /// Writes the whole run with SoapFormatter, and FileMode.Create replaces any existing file.
        /// Any exception is traced and returns false instead of propagating, and the stream is
        /// closed on both paths.
        /// </summary>
        public static Boolean SaveAs(ChipRun objChipRun, String strFileName)
        {
            System.IO.Stream stream = null;
            Boolean bIsSucceed = true;

            try
            {
                stream = new System.IO.FileStream(strFileName, System.IO.FileMode.Create);
                SoapFormatter formatter = new SoapFormatter();  
                formatter.Serialize(stream, objChipRun);
                // Filename changes only after serialization has succeeded.
                objChipRun.Filename = strFileName;
            }
            catch (Exception ex)
            {
                String szMsg = "Error to serialize " + strFileName + 
                                " \nException: " + ex.Message;
                Trace.WriteLine(szMsg);

                bIsSucceed = false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return bIsSucceed;

        }


		// Saves the chip run as a template without image data, system ID and run times.
		public static Boolean SaveAsNewTemplate(ChipRun objChipRun, String szFileName)
		{
			if(objChipRun == null || String.IsNullOrEmpty(szFileName))
				return false;

			// Keeps the fields that are blanked for the template so the finally block can restore
			// them, even when SaveAs throws.
			int iOldNum= objChipRun.iNumOfImageData;
            ArrayList OldList = objChipRun.ImageDataArrayList;
			String szOldSystemID = objChipRun.SystemID;
			DateTime OldStartTime = objChipRun.StartTime;
			DateTime OldEndTime = objChipRun.EndTime;

			objChipRun.iNumOfImageData = 0;
			objChipRun.ImageDataArrayList = null;
			objChipRun.SystemID = "";
			objChipRun.StartTime = DateTime.Now;
			objChipRun.EndTime = DateTime.Now;

			Boolean bIsSucceed;
			try
			{
				bIsSucceed = ChipRun.SaveAs(objChipRun, szFileName);
			}
			finally
			{
				// Filename is not among the restored fields, so after a successful save the object
				// refers to the template file.
				objChipRun.iNumOfImageData = iOldNum;
				objChipRun.ImageDataArrayList = OldList;
				objChipRun.SystemID = szOldSystemID;
				objChipRun.StartTime = OldStartTime;
				objChipRun.EndTime = OldEndTime;
			}
			return bIsSucceed;
		}

        /// <summary>
        /// Reads a run with SoapFormatter, using ChipRunSerializationBinder to resolve types and a
        /// DateTime surrogate, and returns null when nothing could be read. A loaded run gets
        /// Data\&lt;SystemID&gt;_uniformityNormalization.bin from its folder attached when that
        /// file exists. It is marked read-only when its file cannot be opened for writing, and then
        /// CreateSchemaBackup is called.
        /// </summary>
        public static ChipRun Open(String strFileName)
        {
            ChipRun objChipRun = null;
            System.IO.Stream stream = null;
            Boolean bIsSucceed = true;

            try
            {
                // Can not make the file readonly, allow write permission.
                stream = new System.IO.FileStream(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                SoapFormatter formatter = new SoapFormatter();
                formatter.Binder = new ChipRunSerializationBinder();
                formatter.SurrogateSelector = DateTimeSurrogate.Selector();
                // The as cast gives null when the stream holds another type, so the steps below
                // are skipped and null is returned.
                objChipRun = formatter.Deserialize(stream) as ChipRun;

                if (objChipRun != null)
                {
                    objChipRun.Filename = strFileName;

                    string directory = System.IO.Path.GetDirectoryName(objChipRun.Filename);
                    string relativeFileName = @"Data\" + objChipRun.SystemID + @"_uniformityNormalization.bin";
                    string unmnormalizationFile = System.IO.Path.Combine(directory, relativeFileName);
                    if (System.IO.File.Exists(unmnormalizationFile))
                    {
                        using (System.IO.FileStream unFileStream = new System.IO.FileStream(unmnormalizationFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            try
                            {
                                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter unformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                objChipRun.UniformityNormalization = (UniformityNormalization)unformatter.Deserialize(unFileStream);
                                // A normalization saved with a different SystemID is dropped,
                                // leaving the property null.
                                if (objChipRun.UniformityNormalization.SystemID != objChipRun.SystemID)
                                {
                                    // It is an old uniformity normalization. We have to throw it away
                                    objChipRun.UniformityNormalization = null;
                                }
                            }
                            catch (System.Runtime.Serialization.SerializationException serializationException)
                            {
                                // A normalization file that cannot be deserialized is only
                                // reported to the console; the run itself is still returned.
                                System.Console.WriteLine(serializationException.Message);
                            }
                            finally
                            {
                                unFileStream.Close();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                String szMsg = "Error to deserialize " + strFileName +
                                " \nException: " + ex.Message;
                Trace.WriteLine(szMsg);
                // The run may already be deserialized when a later step throws. It is still
                // returned, but without the write-access probe and the schema backup below.
                bIsSucceed = false; 
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            if (bIsSucceed == true && objChipRun != null)
            {
                // Opening with ReadWrite only probes write access; the stream is closed at once,
                // and a failure just sets IsReadOnly.
                try
                {
                    //look back to make the write permession and open the file again.
                    stream = new System.IO.FileStream(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
                }
                catch (Exception)
                {
                    objChipRun.IsReadOnly = true;
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }
                // Runs only for runs that loaded fully, after IsReadOnly is known.
                objChipRun.CreateSchemaBackup();
            }
            return objChipRun;
        }
        /// <summary>
        /// Open the input chip runs and be ready for merge
        /// </summary>
        /// <param name="objChipRuns"></param>
        /// <param name="nNumChipRuns"></param>
        /// <param name="szError"></param>
        private static void OpenInputChipRuns(ChipRun[] objChipRuns, String[] inputFileNames, int nNumChipRuns, ref String szError)
        {
            // Opens the first nNumChipRuns files into objChipRuns and stops at the first run that
            // fails the checks. szError must be empty on entry, or the loop stops after the first
            // file.
            for (int i = 0; i < nNumChipRuns; i++)
            {
                objChipRuns[i] = ChipRun.Open(inputFileNames[i]);

                //check if the chip run is read correctly and all required information is there.
                CheckChipRunWellFormed(objChipRuns[i], inputFileNames[i],ref szError);
                if (szError != String.Empty)
                    break;
            }
        }

        /// <summary>
        /// Check if the chip run is well-formed as defined in the helper file
        /// </summary>
        /// <param name="chipRun"></param>
        /// <param name="szError"></param>
        private static void CheckChipRunWellFormed(ChipRun chipRun, String inputFileName, ref String szError)
        {
            // Checks run in a fixed order, and the first failure sets szError and returns: missing
            // run, non-SNP run, missing or undefined sample container, then missing or undefined
            // reagent container.
            if (chipRun == null)
            {
                szError = "Invalid file names: " + inputFileName;
                return;
            }

            if (chipRun.ApplicationType != VelnoRiaApplications.SNP)
            {
                szError = "Invalid chip run: " + inputFileName + ". It was acquired for different application.";
                return;
            }

            // check if sample tube is missing
            if (chipRun.sampleContainer == null)
            {
                szError = "Invalid chip run: " + inputFileName + ". Sample Annotation is required.";
                return;
            }

            // check if sample tube is undefined
            if (!chipRun.sampleContainer.IsContentDefined())
            {
                szError = "Invalid chip run: " + inputFileName + ". Sample Annotation is required.";
                return;
            }

            // check if reagent tube is missing
            if (chipRun.reagentContainer == null)
            {
                szError = "Invalid chip run: " + inputFileName + ". Reagent Annotation is required.";
                return;
            }

            // check if reagent tube is undefined
            if (!chipRun.reagentContainer.IsContentDefined())
            {
                szError = "Invalid chip run: " + inputFileName + ". Reagent Annotation is required.";
                return;
            }

            //Each sample tube has a name, if not "NTC"
            for (int i = 0; i < chipRun.chipDefinition.sampleContainer.iNumberOfWells; i++)
            {
                // Inlets are 1-based. Every sample well must hold a sample, and a sample whose
                // type name Chemitry.IsDataName accepts must have a name. This loop does not
                // return, so it goes on over the remaining wells after setting the message.
                DataModel.Sample sample = chipRun.GetSampleByInlet(i + 1);   //start with 1
                if (sample == null)
                {
                    // Chip caps could be off in some cases, which will lead to missing samples
                    szError = "Sample Annotation Required.";
                }
                else
                {
                    if (string.IsNullOrEmpty(sample.Name) && Chemitry.IsDataName(sample.GetTypeName()))
                    {
                        szError = "Sample Annotation Required.";
                    }
                }
            }
        }

        /// <summary>
        /// Check if all chip inputs have been acquired on the same chip type and configuration
        /// </summary>
        /// <param name="objChipRuns"></param>
        /// <param name="nNumChipRuns"></param>
        /// <param name="szError"></param>
        private static void ValidateChipRunsConsistency(ChipRun[] objChipRuns, int nNumChipRuns, ref String szError)
        {
            // Compares every run with run 0 and stops at the first difference; with one run or
            // none, nothing is checked.
            for(int i=1; i< nNumChipRuns; i++)
            {
                if (objChipRuns[i].chipDefinition.GUID != objChipRuns[0].chipDefinition.GUID)
                {
                    szError = "Can not combine Different chip type.";
                    return;
                }
                // Reporter dye names must match position by position over run 0's probe types.
                for (int j = 0; j < objChipRuns[0].probeTypeArray.Length; j++)
                {
                    if (objChipRuns[0].probeTypeArray[j].ReporterDye.Name != 
                        objChipRuns[i].probeTypeArray[j].ReporterDye.Name)
                    {
                        szError = "Inconsistant probe types.";
                        return;
                    }
                }
                // Reagent mix names must match inlet by inlet over run 0's reagent wells; a mix
                // missing in either run also counts as a mismatch.
                for (int j = 0; j < objChipRuns[0].chipDefinition.reagentContainer.iNumberOfWells; j++)
                {
                    DataModel.ReagentMix rMix0 = objChipRuns[0].GetReagentMixByInlet(j+1);
                    DataModel.ReagentMix rMixi = objChipRuns[i].GetReagentMixByInlet(j+1);
                    if( rMix0 == null || rMixi == null || rMix0.Name != rMixi.Name)
                    {
                        szError = "Inconsistant Reagent Annotation.";
                        return;
                    }
                }
                // PCR cycles are compared through iNumOfImageData, the run's image count.
                if (objChipRuns[0].iNumOfImageData != objChipRuns[i].iNumOfImageData)
                {
                    szError = "Inconsistant PCR cycles.";
                    return;
                }
                // All runs must carry the same instrument SystemID.
                if(objChipRuns[0].SystemID != objChipRuns[i].SystemID)
                {
                    szError = "Not from the same VelnoRia instrument.";
                    return;
                }
            }
        }

    }
}
