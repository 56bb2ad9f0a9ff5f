/*
 * Combines several saved chip runs into one composite run by growing the first run's chip
 * definition, sample mapping and sample annotations to span all of them. It also manages a lock
 * file beside a chip run file. CreatedCompositeSNPChipRun opens and checks the inputs, then calls
 * ExpandCompositeChipRunDimensions, SetCompositeChipRunSampleAnnotations and
 * SetCompositeChipRunFields in that order. All three change objChipRuns[0] in place, and the
 * dimension step returns the per-run well counts that the annotation step uses. The lock is an
 * open stream kept in streamFileLock until RemoveChipRunLockFile closes it and deletes the file.
 */
using System;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun:Element, IParameterStore
    {
        #region CompositeSNPChip
        /// <summary>
        /// CompositeSNPChip will re-arrange the sample<->chamber map for each chip run
        /// </summary>
        /// <param name="compositeChipRun"></param>
        /// <param name="objChipRuns"></param>
        /// <param name="nNumChipRuns"></param>
        /// <param name="wellSizes"></param>
        /// <param name="sampleMappingSizes"></param>
        private static void ExpandCompositeChipRunDimensions(ChipRun compositeChipRun, ChipRun[] objChipRuns, int nNumChipRuns, out int[] wellSizes, out int[] sampleMappingSizes)
        {
            // Reused as a running total for several unrelated sums below, and reset before each
            // one.
            int nNumOfChambersPerBlock = 0;
            // The number of blocks along the merged axis in the first run. Every run's chamber
            // count is multiplied by it and newBlockInfo is sized by it. Any value above 1
            // collapses the composite to a single block.
            int junction = 1;
            // Chambers per block on the axis that is not merged; with several blocks it sizes the
            // single block's reagent mapping.
            int activeDim = -1;
            int i, j;

            // 1. Fix up the number of chambers per block.
            if (compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                // Column mapping merges blocks stacked in Y: each run adds its X chambers times
                // the first run's Y block count. E.g. two runs of 4 X chambers with 2 Y blocks add
                // 8 each, giving 16 X chambers in one block.
                junction = objChipRuns[0].chipDefinition.CamberInformation.NumOfBlocks.Y;

                if (junction != 1)
                {
                    // Matches the single block that replaces BlockInfoArray further down.
                    compositeChipRun.chipDefinition.CamberInformation.NumOfBlocks.Y = 1;
                }
                
                for (i = 0; i < nNumChipRuns; i++)
                {
                    nNumOfChambersPerBlock += objChipRuns[i].chipDefinition.CamberInformation.NumOfChambersPerBlock.X * junction; // only one column per 4 rows
                }

                compositeChipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X = nNumOfChambersPerBlock;
  
                activeDim = compositeChipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            }
            else
            {
                // Row mapping mirrors the column case with X and Y swapped: blocks side by side in
                // X are merged and the runs' Y chamber counts are added.
                junction = objChipRuns[0].chipDefinition.CamberInformation.NumOfBlocks.X;

                if (junction != 1)
                {
                    compositeChipRun.chipDefinition.CamberInformation.NumOfBlocks.X = 1;
                }
                
                for (i = 0; i < nNumChipRuns; i++)
                {
                    nNumOfChambersPerBlock += objChipRuns[i].chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * junction; // Only one row per 4 columns
                }

                compositeChipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y = nNumOfChambersPerBlock;
                

                activeDim = compositeChipRun.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            }
            // 2. Adjust how many rows of wells there are in the compositeChipRun Container.
            nNumOfChambersPerBlock = 0;
            // The runs' sample-container columns are added; e.g. two runs of 24 give 48.
            for (i = 0; i < nNumChipRuns; i++)
            {
                nNumOfChambersPerBlock += 
                    objChipRuns[i].chipDefinition.sampleContainer.iNumberOfColumns;
            }
            compositeChipRun.chipDefinition.sampleContainer.iNumberOfColumns = nNumOfChambersPerBlock;

            // 3. Create the well sizes and sample mappings.
            wellSizes = new int[nNumChipRuns];
            // Populate the wellsizes
            for (i = 0; i < nNumChipRuns; i++)
            {
                // Each run's own well count is kept so the annotation step knows where that run's
                // inlets begin in the composite.
                wellSizes[i] = objChipRuns[i].chipDefinition.sampleContainer.iNumberOfWells;
            }
            // Adjust the size of the CompositeChipRun's wells
            nNumOfChambersPerBlock = 0;
            for (i = 0; i < nNumChipRuns; i++)
            {
                nNumOfChambersPerBlock +=
                    objChipRuns[i].chipDefinition.sampleContainer.iNumberOfWells;
            }
            // The first run's well count is overwritten with the total here, which is why the
            // caller reads it beforehand.
            compositeChipRun.chipDefinition.sampleContainer.iNumberOfWells = nNumOfChambersPerBlock;
            // Adjust the size of the CompositeChipRun's UsedWells
            nNumOfChambersPerBlock = 0;
            for (i = 0; i < nNumChipRuns; i++)
            {
                nNumOfChambersPerBlock +=
                    objChipRuns[i].chipDefinition.sampleContainer.iNumberOfUsedWells;
            }
            compositeChipRun.chipDefinition.sampleContainer.iNumberOfUsedWells = nNumOfChambersPerBlock;
            // Set up the new blocks.
            ChipDefinition.ChamberInfo.BlockInfo[] newBlockInfo =
                new ChipDefinition.ChamberInfo.BlockInfo[junction];

            int nBlockInfoSize, nMappingSize;

            // Copies the first run's block settings and mapping arrays into newBlockInfo before
            // BlockInfoArray can be replaced, since the sample mapping below is rebuilt from these
            // copies.
            for (i = 0; i < junction; i++)
            {

                newBlockInfo[i].BlockXIndex =
                    compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].BlockXIndex;
                newBlockInfo[i].BlockYIndex =
                    compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].BlockYIndex;
                newBlockInfo[i].ReagentToChamberMappingMethod =
                    compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod;
                newBlockInfo[i].SampleToChamberMappingMethod =
                    compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod;
                nBlockInfoSize = compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].ReagentToChamberMapping.Length;
                newBlockInfo[i].ReagentToChamberMapping = new int[nBlockInfoSize];
                for (j = 0; j < nBlockInfoSize; j++)
                {
                    newBlockInfo[i].ReagentToChamberMapping[j] =
                        compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].ReagentToChamberMapping[j];
                }

                nMappingSize = compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length;
                newBlockInfo[i].SampeToChamberMapping = new int[nMappingSize];
                for (j = 0; j < nMappingSize; j++)
                {
                    newBlockInfo[i].SampeToChamberMapping[j] =
                        compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping[j];
                }

            }           

            // With several blocks the composite gets one new block carrying block 0's settings and
            // the first activeDim entries of its reagent mapping. With one block the existing
            // block stays, and only its sample mapping is replaced below.
            if (junction != 1)
            {
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[1];
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0] = new ChipDefinition.ChamberInfo.BlockInfo();
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].BlockXIndex =
                    newBlockInfo[0].BlockXIndex;
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].BlockYIndex =
                    newBlockInfo[0].BlockYIndex;
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod =
                    newBlockInfo[0].ReagentToChamberMappingMethod;
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod =
                    newBlockInfo[0].SampleToChamberMappingMethod;
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping =
                    new int[activeDim];
                for (i = 0; i < activeDim; i++)
                {
                    compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[i] =
                        newBlockInfo[0].ReagentToChamberMapping[i];
                }
            }

            int blockInfoIxOffset;
            // The length of the second run's first-block sample mapping is the stride that splits
            // every run's flat index into block and entry, and the block size counted for the
            // first run. This needs at least two runs, which the caller guarantees.
            blockInfoIxOffset = objChipRuns[1].chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping.Length;
            sampleMappingSizes = new int[nNumChipRuns];
            nMappingSize = 0;
            for (i = 0; i < nNumChipRuns; i++)
            {
                sampleMappingSizes[i] = 0;
                for (j = 0; j < junction; j++)
                {

                    // The first run counts each block as one stride and later runs use their own
                    // block lengths; e.g. two blocks of 96 give a mapping size of 192 per run.
                    nBlockInfoSize = i == 0 ? blockInfoIxOffset :
                            objChipRuns[i].chipDefinition.CamberInformation.BlockInfoArray[j].SampeToChamberMapping.Length;

                    sampleMappingSizes[i] += nBlockInfoSize;
                }
                nMappingSize += sampleMappingSizes[i];
            }
            // One flat mapping holds all runs back to back, starting with the first run.
            compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping = new int[nMappingSize];

            //1st sample mapping
            for (i = 0; i < sampleMappingSizes[0]; i++)
            {
                int nInnerMappingOffset = -1;
                if (junction == 1)
                {
                    // With one block the first run's entries are copied unchanged.
                    nInnerMappingOffset = newBlockInfo[0].SampeToChamberMapping[i];
                }
                else
                {
                    // With several blocks, entry i comes from block i / stride at position i %
                    // stride; e.g. with a stride of 96, i = 100 reads block 1, entry 4.
                    int nBlockInfoIndex = i / blockInfoIxOffset;
                    int nBlockInfoMappingIndex = i % blockInfoIxOffset;
                    nInnerMappingOffset = newBlockInfo[nBlockInfoIndex].SampeToChamberMapping[nBlockInfoMappingIndex];
                }
                compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping[i] = nInnerMappingOffset;
            }

            //2 ~ nNumChipRuns sample mapping
            int nMappingIndexOffset = sampleMappingSizes[0];
            int nRealMappingIndex, nTmpBlockInfoIndex, nTmpBlockInfoMappingIndex;
            int[] curMapping;
            // Each later run is written after the runs before it, and its chamber numbers are
            // shifted by the same offset. E.g. after a first-run size of 192, entry j of run 1
            // goes to index 192 + j, and its chamber 5 becomes 197.
            for (i = 1; i < nNumChipRuns; i++)
            {
                for (j = 0; j < sampleMappingSizes[i]; j++)
                {
                    nRealMappingIndex = -1;
                    if (junction == 1)
                    {
                        // With one block each later run takes the first run's mapping pattern from
                        // newBlockInfo[0], shifted by its start.
                        nRealMappingIndex = nMappingIndexOffset + newBlockInfo[0].SampeToChamberMapping[j];
                    }
                    else
                    {
                        nTmpBlockInfoIndex = j / blockInfoIxOffset;
                        nTmpBlockInfoMappingIndex = j % blockInfoIxOffset;
                        // With several blocks each later run's own block mappings are read and
                        // split by the same stride.
                        curMapping = objChipRuns[i].chipDefinition.CamberInformation.BlockInfoArray[nTmpBlockInfoIndex].SampeToChamberMapping;
                        nRealMappingIndex = nMappingIndexOffset + curMapping[nTmpBlockInfoMappingIndex];
                    }
                    compositeChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping[nMappingIndexOffset + j] = nRealMappingIndex;
                }
                nMappingIndexOffset += sampleMappingSizes[i];
            }

            // Combine the AssayClassifiers
            GenoTypeAppData compAppData = compositeChipRun.ApplicationData as GenoTypeAppData;

            // Only genotype application data carries assay classifiers; any other kind ends the
            // merge here and leaves the classifiers untouched.
            if (compAppData == null)
            {
                return;
            }

            for (int i2 = 0; i2 < nNumChipRuns; i2++)
            {
                GenoTypeAppData chipRunAppData = objChipRuns[i2].ApplicationData as GenoTypeAppData;

                if (chipRunAppData == null)
                {
                    continue;
                }

                // The composite keeps the classifiers with the latest CreateTime. It starts with
                // the first run's own; a strictly later time replaces them, and a tie keeps the
                // earlier pick.
                if (chipRunAppData.ChipRunAssayClassifiers != null)
                {
                    if (compAppData.ChipRunAssayClassifiers == null)
                    {
                        compAppData.ChipRunAssayClassifiers = chipRunAppData.ChipRunAssayClassifiers;
                    }
                    else
                    {
                        DateTime compAssayCreate = compAppData.ChipRunAssayClassifiers.CreateTime;
                        bool newest = chipRunAppData.ChipRunAssayClassifiers.CreateTime.CompareTo(compAssayCreate) > 0;
                        if (newest)
                        {
                            compAppData.ChipRunAssayClassifiers = chipRunAppData.ChipRunAssayClassifiers;
                        }
                    }
                }
            }
         }

        private static void SetCompositeChipRunSampleAnnotations(ChipRun compositeChipRun, ChipRun[] objChipRuns, int nNumChipRuns, int[] wellSizes, int[] sampleMappingSizes, int nFirstChipRunNumberInlets)
        {
            // The old container is held so the first run's samples can still be read once
            // NewSampleContainer has replaced it.
            SampleContainer chipRunSampleContainer = compositeChipRun.sampleContainer;
            compositeChipRun.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
            SampleContainer compositeSampleContainer = compositeChipRun.sampleContainer;
            int i;
            Sample curChamberSample, curWellSample;
            for (i = 0; i < nFirstChipRunNumberInlets; i++)
            {
                // Inlets are numbered from 1, so index i is inlet i + 1.
                curChamberSample = compositeChipRun.GetSampleByInlet(i + 1);
                // sampleContainer is pointed at the old container to read the first run's sample
                // and then back at the new one, and the name and type are copied across.
                compositeChipRun.sampleContainer = chipRunSampleContainer;
                curWellSample = compositeChipRun.GetSampleByInlet(i + 1);
                compositeChipRun.sampleContainer = compositeSampleContainer;
                curChamberSample.Name = curWellSample.Name;
                curChamberSample.SetTypeByName(curWellSample.GetTypeName());
            }
            // start from 2nd chip runs, the first chip run will reparrange its sample mapping
            int inletOffset = wellSizes[0];
            // Later runs' inlets follow the first run's wells and each other; e.g. with 48 wells
            // in the first run, inlet 3 of the second run becomes composite inlet 51.
            for (int i2 = 1; i2 < nNumChipRuns; i2++)
            {
                ChipRun curChipRun = objChipRuns[i2];

                // Later runs are read from their own containers, so no swapping is needed.
                for (int j = 0; j < wellSizes[i2]; j++)
                {
                    curWellSample = curChipRun.GetSampleByInlet(j + 1);
                    curChamberSample = compositeChipRun.GetSampleByInlet(j + 1 + inletOffset);
                    curChamberSample.Name = curWellSample.Name;
                    curChamberSample.SetTypeByName(curWellSample.GetTypeName());
                }
                inletOffset += wellSizes[i2];

            }
        }

        private static void SetCompositeChipRunFields(ChipRun compositeChipRun, string[] inputFileNames, ChipRun[] objChipRuns, int nNumChipRuns)
        {
            // Fill up the CompositeChipRun data with the array of things that we need to build replay, etc.
            CompositeChipRunData newCompInfo = new CompositeChipRunData();

            

            // Determine if there were previous composite chip runs in the list of chip runs.
            int nSubChipRuns = 0;
            // This pass only counts entries: a run that is itself a composite adds each of its
            // sub-runs, so an earlier composite of three plus one plain run gives four.
            int i = 0;
            for (i = 0; i < objChipRuns.Length; i++)
            {
                GenoTypeAppData chipRunGAD = objChipRuns[i].ApplicationData as GenoTypeAppData;
                CompositeChipRunData chipRunCCRD = null;
                if (chipRunGAD != null)
                {
                    chipRunCCRD = chipRunGAD.CompositeChipRun;
                }

                if (chipRunCCRD != null)
                {
                    nSubChipRuns += chipRunCCRD.ChipRunNames.Length;
                }
                else
                {
                    nSubChipRuns++;
                }
            }

            newCompInfo.ChipRunFileNames = new string[nSubChipRuns];
            newCompInfo.ChipRunNames = new string[nSubChipRuns];
            newCompInfo.ChipRunBarcodes = new string[nSubChipRuns];
            newCompInfo.SelectedCycles = new int[nSubChipRuns];
            newCompInfo.DoseMeterReadings = new double[nSubChipRuns][];
            
            // From here i indexes the flat entry arrays while z walks the input runs; both passes
            // count the same way, so i ends at nSubChipRuns.
            i = 0;
            for (int z = 0; z < nNumChipRuns; z++) // for every chip run
            {
                GenoTypeAppData chipRunGAD = objChipRuns[z].ApplicationData
                                                        as GenoTypeAppData;
                CompositeChipRunData chipRunCCRD = null;
                if (chipRunGAD != null)
                {
                    chipRunCCRD = chipRunGAD.CompositeChipRun;
                }
                // If there was no pre-existing CompComposite run information
                if (chipRunCCRD == null)
                {
                    newCompInfo.ChipRunFileNames[i] = inputFileNames[z];
                    newCompInfo.ChipRunNames[i] = objChipRuns[z].Name;
                    newCompInfo.ChipRunBarcodes[i] = objChipRuns[z].Barcode;
                    // Every entry starts with SelectedCycles -1, whatever an earlier composite
                    // held.
                    newCompInfo.SelectedCycles[i] = -1;
                    newCompInfo.DoseMeterReadings[i] = new double[objChipRuns[z].iNumOfImageData];
                    for (int j = 0; j < objChipRuns[z].iNumOfImageData; j++)
                    {
                        // One reading is taken per image; each ImageDataArrayList entry must be a
                        // BMImage, since the as cast would leave null and the next line would
                        // throw.
                        BMImage bmImage = objChipRuns[z].ImageDataArrayList[j] as BMImage;
                        newCompInfo.DoseMeterReadings[i][j] = bmImage.DoseMeterReading;
                    }
                    i++;
                }
                else // for any additional items in the inner CompositeChipRunData
                {
                    // A nested composite is flattened: its sub-runs' file names, names and
                    // barcodes are copied, and each dose-meter array is copied element by element
                    // into a new array.
                    for (int j = 0; j < chipRunCCRD.ChipRunNames.Length; j++)
                    {
                        newCompInfo.ChipRunFileNames[i] = chipRunCCRD.ChipRunFileNames[j];
                        newCompInfo.ChipRunNames[i] = chipRunCCRD.ChipRunNames[j];
                        newCompInfo.ChipRunBarcodes[i] = chipRunCCRD.ChipRunBarcodes[j];
                        newCompInfo.SelectedCycles[i] = -1;
                        newCompInfo.DoseMeterReadings[i] = new double[chipRunCCRD.DoseMeterReadings[j].Length];
                        for(int iDoseMeter =0; iDoseMeter<chipRunCCRD.DoseMeterReadings[j].Length; iDoseMeter++)
                        {
                            newCompInfo.DoseMeterReadings[i][iDoseMeter] = chipRunCCRD.DoseMeterReadings[j][iDoseMeter];
                        }

                        i++;
                    }
                }
            }

            GenoTypeAppData myAppData = compositeChipRun.ApplicationData as GenoTypeAppData;
            // Application data that is not genotype data is replaced by a new GenoTypeAppData to
            // hold the composite information.
            if (myAppData == null)
            {
                myAppData = new GenoTypeAppData();
                compositeChipRun.ApplicationData = myAppData;
            }
            myAppData.CompositeChipRun = newCompInfo;

            // Barcodes follow in entry order, commas between them and a full stop after the last;
            // e.g. A1 and B2 give "...following chip runs: A1, B2."
            compositeChipRun.Description = "This chip run was combined from the " +
                                            "following chip runs:";
            for (int j = 0; j < newCompInfo.ChipRunBarcodes.Length; j++)
            {
                if (j != newCompInfo.ChipRunBarcodes.Length - 1)
                {
                    compositeChipRun.Description += " " + newCompInfo.ChipRunBarcodes[j] + ",";
                }
                else
                {
                    compositeChipRun.Description += " " + newCompInfo.ChipRunBarcodes[j] + ".";
                }
            }

            // The first run's barcode is replaced, so the real barcodes remain only in the
            // composite information and the description.
            compositeChipRun.Barcode = "Combined Chip Run";
        }

        /// <summary>
        /// Check if current ChipRun is assay as column
        /// </summary>
        /// <returns></returns>
        private bool IsAssayAsColumn()
        {
            // True only for the MatrixColumn reagent mapping method.
            if (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// CreatedCompositeSNPChipRun combines several chip runs into one composite chip run
        /// and arranges the chambers accordingly. 
        /// </summary>
        /// <param name="inputFileNames">the input filenames to open and work with.</param>
        /// <param name="szError">error string</param>
        /// <returns></returns>
        public static ChipRun CreatedCompositeSNPChipRun(

            string[] inputFileNames, out string szError)
        {
            // Every step below reports failure only by setting szError, so each check compares it
            // with string.Empty.
            szError = string.Empty;

            if (inputFileNames == null || inputFileNames.Length < 1)
            {
                szError = "Invalid file names.";
                return null;
            }

            int nNumChipRuns = inputFileNames.Length;
            ChipRun[] objChipRuns = new ChipRun[nNumChipRuns];

            OpenInputChipRuns(objChipRuns, inputFileNames, nNumChipRuns, ref szError);

            if (szError != string.Empty)
            {
                return null;
            }

            // A single file is returned as opened, skipping the consistency checks and all
            // merging.
            if (nNumChipRuns == 1) //just return the original chip run
            {
                return objChipRuns[0];
            }
            
            ValidateChipRunsConsistency(objChipRuns, nNumChipRuns, ref szError);

            if (szError != string.Empty)
            {
                return null;
            }

            // The composite is the first run itself, changed in place, not a new object.
            ChipRun compositeChipRun = objChipRuns[0];

            // Read before the expansion replaces iNumberOfWells with the total, because the
            // annotation step needs the first run's own count.
            int nNumOfInlets = objChipRuns[0].chipDefinition.sampleContainer.iNumberOfWells;

            int[] wellSizes,sampleMappingSizes;
            // The expansion must come first because it yields wellSizes for the annotation step.
            ExpandCompositeChipRunDimensions(compositeChipRun, objChipRuns, nNumChipRuns, out wellSizes, out sampleMappingSizes);
            SetCompositeChipRunSampleAnnotations(compositeChipRun, objChipRuns, nNumChipRuns, wellSizes, sampleMappingSizes, nNumOfInlets);
            SetCompositeChipRunFields(compositeChipRun, inputFileNames, objChipRuns, nNumChipRuns);
   
            return compositeChipRun;
        }
        #endregion
        #region ChipRunLockFile

        public bool CreateChipRunLockFile()
        {
            // A stream from an earlier call is closed first, so this object never holds two lock
            // handles.
            if (streamFileLock !=null)
                streamFileLock.Close();
            streamFileLock = null;

            // if the filename is empty
            if (string.IsNullOrEmpty(Filename))
            {
                return false;
            }

            // create the lock file
            String szLockFileName;
            // The lock sits beside the run file with .lock appended; e.g. A.run gets A.run.lock.
            szLockFileName = String.Format("{0}.lock", Filename);

            try
            {
                // An old lock is deleted first. If another holder still has it open, the delete
                // throws and the method returns false with no stream.
                if (File.Exists(szLockFileName))
                {
                    File.Delete(szLockFileName);
                }

                // The open stream is the lock and stays in streamFileLock until
                // RemoveChipRunLockFile; FileMode.Create makes a new empty file.
                streamFileLock = new FileStream(szLockFileName, FileMode.Create, FileAccess.ReadWrite);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true if the chip run is already locked. Otherwise return false
        /// </summary>
        /// <returns></returns>
        public bool ChipRunLockFileExist()
        {
            String szLockFileName;
            bool bRes = false;
            // Tests for a lock by trying to delete the lock file. If the delete throws, as it does
            // while a stream from CreateChipRunLockFile holds the file open, the result is true. A
            // missing lock gives false, and a lock that can be deleted is removed and also gives
            // false.
            try
            {
                szLockFileName = String.Format("{0}.lock", Filename);
                if (File.Exists(szLockFileName))
                {
                    File.Delete(szLockFileName);
                }

            }
            catch
            {
                bRes = true;
            }

            return bRes;

        }

        /// <summary>
        /// Remove the lock file that was created by CreateChipRunLockFile
        /// </summary>
        public void RemoveChipRunLockFile()
        {
            
            try
            {
                // Closing the stream first releases the handle so the file can be deleted below.
                if (streamFileLock != null)
                    streamFileLock.Close();
                streamFileLock = null;

                String szLockFileName;
                szLockFileName = String.Format("{0}.lock", Filename);
                if (File.Exists(szLockFileName))
                {
                    File.Delete(szLockFileName);
                }
            }
            catch
            {
            }
        }
        #endregion

    }
}
