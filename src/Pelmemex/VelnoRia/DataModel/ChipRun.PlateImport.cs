/*
 * Fills a chip run's sample, reagent and immuno containers from plate files. The CSV loaders clear
 * the shared PlateReader and load the file into it. They read back the well lists and plate info,
 * replace the current container with a new one sized by the plate type, and write each well's
 * values into the matching slot. On a bad well they put back the container held before the import.
 * The genotype path reads blocks from an already parsed CSVReaderWriter instead, and the other
 * Load methods open a saved container through ContainerBase.Open and accept it only if it fits the
 * run's application and chip layout. Results come back as a bool, and the public loaders mostly
 * also show a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, IParameterStore
    {
        #region GenoTypeAnalysis
        /// <summary>
        /// Reads a genotyping assay plate from a parsed CSV with two kinds of block: an info block
        /// in transposed layout that gives format, plate name, barcode and plate type, and a well
        /// table in vertical layout. The probe-name columns of the well table are labelled from the
        /// run's first two probe types. The method returns false on a null reader, application data
        /// that is not GenoTypeAppData, a missing or repeated block kind, a wrong format string, a
        /// failed assay definition, or any exception while reading blocks. On success the plate
        /// name and barcode are stored on the reagent container.
        /// </summary>
        private bool importGenoTypingAssayPlate(CSVReaderWriter csvReader)
        {
            if (csvReader == null)
            {
                return false;
            }

            GenoTypeAppData myAppData = this.ApplicationData as GenoTypeAppData;
            if (myAppData == null)
            {
                return false;
            }

            // Column headers are the allele label of each probe type plus " Name", so the file
            // must use the labels from LabelSetup. This runs before the try block and reads two
            // entries of probeTypeArray, so the run needs at least two probe types for the method
            // to reach its checks.
            string headerProbeNameCol1 = myAppData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[0].Name) + " Name";
            string headerProbeNameCol2 = myAppData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[1].Name) + " Name";

            string[] headersInf = { "File Format", "Assay Plate Name", "Barcode ID", "Description", "Plate Type" };
            string[] headers = { "Well Location", "Assay Name", headerProbeNameCol1, headerProbeNameCol2 };

            string file_format = "VelnoRia GenoType Format V1.0";
            string assay_plate_name = "";
            string barcode_id = "";

            try
            {
                // Each header set must match exactly one block. No matching block, or two of them,
                // rejects the file before any container is created or changed.
                if (csvReader.GetBlockHeaderCount(0, CSVReaderWriter.Layout.Transpose, headersInf) != 1)
                    return false;

                if (csvReader.GetBlockHeaderCount(0, CSVReaderWriter.Layout.Vertical, headers) != 1)
                    return false;

                // The info block sets isSBS384 and plateType, and the well block reads them. The
                // plate type is only known to the well block if the info block comes earlier in
                // csvReader.Blocks. Otherwise the container choice sees an empty plateType.
                bool isSBS384 = false;
                string plateType = "";

                for (int i = 0; i < csvReader.Blocks.Length; i++)
                {
                    CSVReaderWriter.CSVReaderBlock block = csvReader.Blocks[i];
                    if (block == null)
                    {
                        continue;
                    }

                    // Blocks that match neither header set with High confidence are skipped
                    // without error.
                    if (block.TestBlockHeaders(0, CSVReaderWriter.Layout.Transpose, headersInf) == CSVReaderWriter.Confidence.High)
                    {
                        block.DataLayout = CSVReaderWriter.Layout.Transpose;
                        block.NumberOfHeaders = 1;

                        string aString = "";
                        if (!block.GetDataItem(headersInf[0], 0, ref aString))
                            return false;
                        // The format check ignores case, so "velnoria genotype format v1.0" is
                        // accepted as well.
                        if (aString.ToUpper() != file_format.ToUpper())
                            return false;

                        // Unlike name and barcode, the plate type is required, and a missing value
                        // fails the import.
                        if (!block.GetDataItem(headersInf[4], 0, ref plateType))
                            return false;
                        // Only the exact, case-sensitive text "Inlets" marks an inlet plate. It
                        // then gets an FICC container in SBS384 format, and the same flag is
                        // passed on to ProcessSNPAssayDefinition.
                        if (plateType == "Inlets")
                            isSBS384 = true;

                        // Name and barcode are optional: a failed lookup is ignored and the empty
                        // defaults are kept, and these values are written to the container after
                        // the loop.
                        block.GetDataItem(headersInf[1], 0, ref assay_plate_name);
                        block.GetDataItem(headersInf[2], 0, ref barcode_id);
                    }
                    else if (block.TestBlockHeaders(0, CSVReaderWriter.Layout.Vertical, headers) == CSVReaderWriter.Confidence.High)
                    {
                        // A container is created only when none exists yet, so an existing reagent
                        // container is filled as it is. For example, plateType "SBS96" with no
                        // container gives an SBSPlate in SBS96 format. Because the comparison is
                        // case-sensitive, "sbs96" or an unknown type creates nothing here.
                        if (this.reagentContainer == null)
                        {
                            if (isSBS384)
                                NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
                            else if (string.Compare(plateType, "SBS96") == 0)
                                NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
                            else if (string.Compare(plateType, "SBS384") == 0)
                                NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
                        }

                        // The well table rows go to ProcessSNPAssayDefinition, and a false result
                        // from it ends the whole import with false.
                        if (!this.ProcessSNPAssayDefinition(block, isSBS384))
                            return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception raised while testing or reading blocks becomes a plain false
                // result with no message.
                return false;
            }

            // Barcode and name are assigned only after every block has been processed, from the
            // values the info block supplied.
            this.reagentContainer.Barcode = barcode_id;
            this.reagentContainer.Name = assay_plate_name;

            return true;
        }
        #endregion

        #region Immuno Matrix Analysis
        /// <summary>
        /// Replaces ImmunoColumnsContainer with one built from an immuno CSV. An SBS96 plate
        /// addresses wells by position text. Any other plate type builds an FICC container in
        /// SBS384 format and expects 1-based well numbers. Only non-empty Name and Comment values
        /// overwrite the new container's defaults. The first well that can't be placed shows a
        /// message, stops the loop and leads to the previous container being put back.
        /// </summary>
        public bool LoadImmunoReagentContainerFromCSV(string FileName)
        {
            bool imported = false;
            try
            {
                // PlateReader is shared by all the CSV loaders in this class, so it is cleared
                // first and no wells from an earlier file remain.
                PlateReader.ClearPlateReader();
                try
                {
                    // Read and parse errors from SetCSV are shown with their own caption and end
                    // the load before any container is replaced.
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.eImmuno);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Failed importing immuno plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }

                List<ImmunoWellInfo> immunoWells = PlateReader.GetImmunoWells();
                PlateInfo plateInfo = PlateReader.GetPlateInfo();
                // imported starts true and is only cleared by a bad well, so a file with no well
                // rows still succeeds and yields an empty plate with the file's name and barcode.
                imported = true;

                // The current container is held so it can be restored if a well fails, and so its
                // chip mapping can be carried over to the new one.
                ImmunoColumnsContainer temp_Container = ImmunoColumnsContainer;
                // The plate type is compared with the enum name "SBS96" exactly, with case. Every
                // other value, including "sbs96" or an empty string, takes the FICC branch.
                if (plateInfo.PlateType == eContainerFormat.SBS96.ToString())
                {
                    NewImmunoColumnsContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);

                    foreach (ImmunoWellInfo immunoWell in immunoWells)
                    {
                        int iRow = 0, iColumn = 0;
                        // ParsePlatePosition turns the location text into a row and a column, and
                        // the container lookup takes them in column, row order.
                        if (Utilities.ParsePlatePosition(immunoWell.Location, ref iRow, ref iColumn))
                        {
                            ImmunoComponentSolutionMix immunoComponentSolutionMix = ImmunoColumnsContainer.GetImmunoComponentSolutionMix(iColumn, iRow);
                            // A null mix is treated as a position that the new container does not
                            // have.
                            if (immunoComponentSolutionMix == null)
                            {
                                MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                                imported = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Name))
                            {
                                // Empty cells keep the container's default name and comment
                                // instead of clearing them.
                                immunoComponentSolutionMix.Name = String.Copy(immunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Comment))
                            {
                                immunoComponentSolutionMix.Comment = String.Copy(immunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                            imported = false;
                            break;
                        }
                    }
                }
                else
                {
                    NewImmunoColumnsContainer(eContainerType.FICC, eContainerFormat.SBS384);

                    foreach (ImmunoWellInfo immunoWell in immunoWells)
                    {
                        int iWell = -1;

                        // convert well ID
                        try
                        {
                            // Locations that are not integer text, such as "A1", throw here and
                            // become -1, which the range check then rejects.
                            iWell = Convert.ToInt32(immunoWell.Location);
                        }
                        catch (Exception)
                        {
                            iWell = -1;
                        }

                        // The valid range runs from 1 to the well count of the chip definition's
                        // sample container and is turned into a 0-based index. For example,
                        // location "12" selects ImmunoColumnsContainer[11], while "0" or a number
                        // above the well count is rejected.
                        if (iWell >= 1 && iWell <= this.chipDefinition.sampleContainer.iNumberOfWells)
                        {
                            ImmunoComponentSolutionMix immunoComponentSolutionMix = ImmunoColumnsContainer[iWell - 1];
                            if (immunoComponentSolutionMix == null)
                            {
                                MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                                imported = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Name))
                            {
                                immunoComponentSolutionMix.Name = String.Copy(immunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Comment))
                            {
                                immunoComponentSolutionMix.Comment = String.Copy(immunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                            imported = false;
                            break;
                        }
                    }
                }

                // On success the plate's name and barcode are copied. The old chip mapping is
                // reused only when the old container existed and has the same container type, and
                // the format is not compared.
                if (imported)
                {
                    ImmunoColumnsContainer.Name = plateInfo.Name;
                    ImmunoColumnsContainer.Barcode = plateInfo.Barcode;
                    if (temp_Container != null &&
                        ImmunoColumnsContainer.ContainerType == temp_Container.ContainerType)
                    {
                        ImmunoColumnsContainer.ToChipContainerMapping = temp_Container.ToChipContainerMapping;
                    }
                }
                else
                {
                    // On failure the partly filled new container is dropped and the earlier one is
                    // put back, which may be null if there was none.
                    ImmunoColumnsContainer = temp_Container;
                }
            }
            catch (Exception ex)
            {
                // Exceptions outside SetCSV, for example from PlateReader getters or container
                // creation, are shown here and give false.
                MessageBox.Show("Error in reading the selected file: " + ex.Message, "Import CSV File");
                imported = false;
            }
            return imported;
        }
        /// <summary>
        /// Works like LoadImmunoReagentContainerFromCSV but fills ImmunoRowsContainer. It uses the
        /// same rules: position text for SBS96, 1-based well numbers otherwise, rollback on the
        /// first bad well, and mapping carry-over when the container type matches.
        /// </summary>
        public bool LoadImmunoSampleContainerFromCSV(string FileName)
        {
            bool imported = false;
            try
            {
                PlateReader.ClearPlateReader();
                try
                {
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.eImmuno);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Failed importing immuno plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }

                List<ImmunoWellInfo> immunoWells = PlateReader.GetImmunoWells();
                PlateInfo plateInfo = PlateReader.GetPlateInfo();
                imported = true;

                ImmunoRowsContainer temp_Container = ImmunoRowsContainer;
                // The exact, case-sensitive match on "SBS96" decides the layout, and every other
                // plate type becomes an FICC container in SBS384 format.
                if (plateInfo.PlateType == eContainerFormat.SBS96.ToString())
                {
                    NewImmunoRowsContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);

                    foreach (ImmunoWellInfo immunoWell in immunoWells)
                    {
                        int iRow = 0, iColumn = 0;
                        if (Utilities.ParsePlatePosition(immunoWell.Location, ref iRow, ref iColumn))
                        {
                            // Row and column are swapped into column, row order for this lookup,
                            // as in the reagent loader.
                            ImmunoComponentSolutionMix immunoComponentSolutionMix = ImmunoRowsContainer.GetImmunoComponentSolutionMix(iColumn, iRow);
                            if (immunoComponentSolutionMix == null)
                            {
                                MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                                imported = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Name))
                            {
                                immunoComponentSolutionMix.Name = String.Copy(immunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Comment))
                            {
                                immunoComponentSolutionMix.Comment = String.Copy(immunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                            imported = false;
                            break;
                        }
                    }
                }
                else 
                {
                    NewImmunoRowsContainer(eContainerType.FICC, eContainerFormat.SBS384);
                    foreach (ImmunoWellInfo immunoWell in immunoWells)
                    {
                        int iWell = -1;

                        // convert well ID
                        try
                        {
                            // Position text such as "B3" fails to convert and is mapped to -1 so
                            // the range check rejects it.
                            iWell = Convert.ToInt32(immunoWell.Location);
                        }
                        catch (Exception)
                        {
                            iWell = -1;
                        }

                        // Numbers run from 1 to the chip's sample-container well count. For
                        // example, "1" maps to ImmunoRowsContainer[0].
                        if (iWell >= 1 && iWell <= this.chipDefinition.sampleContainer.iNumberOfWells)
                        {
                            ImmunoComponentSolutionMix immunoComponentSolutionMix = ImmunoRowsContainer[iWell - 1];
                            if (immunoComponentSolutionMix == null)
                            {
                                MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                                imported = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Name))
                            {
                                immunoComponentSolutionMix.Name = String.Copy(immunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(immunoWell.Comment))
                            {
                                immunoComponentSolutionMix.Comment = String.Copy(immunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + immunoWell.Location + ".", "Import Immuno Plate from CSV");
                            imported = false;
                            break;
                        }
                    }
                }

                // The chip mapping carries over only when the old container had the same container
                // type.
                if (imported)
                {
                    ImmunoRowsContainer.Name = plateInfo.Name;
                    ImmunoRowsContainer.Barcode = plateInfo.Barcode;
                    if (temp_Container != null &&
                        ImmunoRowsContainer.ContainerType == temp_Container.ContainerType)
                    {
                        ImmunoRowsContainer.ToChipContainerMapping = temp_Container.ToChipContainerMapping;
                    }
                }
                else
                {
                    // The previous rows container is restored on any well failure, so a failed
                    // import leaves the run as it was.
                    ImmunoRowsContainer = temp_Container;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in reading the selected file: " + ex.Message, "Import CSV File");
                imported = false;
            }
            return imported;
        }
        #endregion

        #region GeneExpression and SNP
        /// <summary>
        /// Replaces sampleContainer from a sample CSV. Plate types "SBS96" and "SBS384", in any
        /// case, use position text on an SBS plate. "Inlets" uses 1-based well numbers on an FICC
        /// container. Any other type is rejected with a message. Each well may set a name, a
        /// relative concentration and a sample type, and the first bad position or concentration
        /// stops the import and restores the old container.
        /// </summary>
        public bool LoadSampleContainerFromCSV(string FileName)
        {
            bool imported;
            try
            {
                PlateReader.ClearPlateReader();
                try
                {
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.eSample);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Import Sample Plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }

                List<WellInfo> plateWells = PlateReader.GetPlateWells();
                PlateInfo plateInfo = PlateReader.GetPlateInfo();
                imported = true;

                SampleContainer temp_SampleContainer = this.sampleContainer;
                // Unlike the immuno loaders, plate type matching here ignores case, so "sbs384" is
                // accepted.
                if (string.Compare(plateInfo.PlateType, "SBS96", true) == 0 ||
                    string.Compare(plateInfo.PlateType, "SBS384", true) == 0)
                {
                    // The plate type chooses only the format, and both SBS sizes are read the same
                    // way by position text.
                    if (string.Compare(plateInfo.PlateType, "SBS96", true) == 0)
                        this.NewSampleContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
                    else
                        this.NewSampleContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);

                    foreach (WellInfo wellInfo in plateWells)
                    {
                        int iRow = 0, iColumn=0;
                        if (Utilities.ParsePlatePosition(wellInfo.Location, ref iRow, ref iColumn))
                        {
                            // The parsed row and column are passed in column, row order, and a
                            // null sample means the position is not on the new plate.
                            Sample sample = this.sampleContainer.GetSample(iColumn, iRow);
                            if (sample == null)
                            {
                                MessageBox.Show("Incorrect well position : " + wellInfo.Location + ".", "Import Sample Plate from CSV");
                                imported = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(wellInfo.Name))
                            {
                                sample.Name = wellInfo.Name;
                            }
                            if (!string.IsNullOrEmpty(wellInfo.Concentration))
                            {
                                bool convertFailed = false;
                                try
                                {
                                    sample.SetRelativeConcentration(Convert.ToDouble(wellInfo.Concentration));
                                }
                                catch (FormatException)
                                {
                                    convertFailed = true;
                                }
                                catch (OverflowException)
                                {
                                    convertFailed = true;
                                }
                                if (convertFailed)
                                {
                                    MessageBox.Show("Incorrect concentration value : " + wellInfo.Concentration + ".", "Import Sample Plate from CSV");
                                    imported = false;
                                    break;
                                }
                            }
                            if (!string.IsNullOrEmpty(wellInfo.Type))
                            {
                                // The type text is passed to SetTypeByName as read, and empty
                                // values keep the sample's default type.
                                sample.SetTypeByName(wellInfo.Type);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + wellInfo.Location + ".", "Import Sample Plate from CSV");
                            imported = false;
                            break;
                        }
                    }
                }
                else if (string.Compare(plateInfo.PlateType, "Inlets", true) == 0)
                {
                    this.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);

                    foreach (WellInfo wellInfo in plateWells)
                    {
                        int iWell = -1;
                        
                        // convert well ID
                        try
                        {
                            // Inlet locations must be plain integers, and text such as "A1"
                            // becomes -1.
                            iWell = Convert.ToInt32(wellInfo.Location);
                        }
                        catch (Exception)
                        {
                            iWell = -1;
                        }

                        // Valid inlet numbers run from 1 to the chip's sample-container well count
                        // and index SampleArray from 0. For example, "5" gives SampleArray[4].
                        if (iWell >= 1 && iWell <= this.chipDefinition.sampleContainer.iNumberOfWells)
                        {
                            Sample sample = this.sampleContainer.SampleArray[iWell - 1];
                            if (sample == null)
                            {
                                MessageBox.Show("Incorrect well position : " + wellInfo.Location + ".", "Import Sample Plate from CSV");
                                imported = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(wellInfo.Name))
                            {
                                sample.Name = wellInfo.Name;
                            }
                            if (!string.IsNullOrEmpty(wellInfo.Concentration))
                            {
                                bool convertFailed = false;
                                try
                                {
                                    // Inlet samples follow the same concentration rules as the SBS
                                    // branch, and a parse failure stops the loop.
                                    sample.SetRelativeConcentration(Convert.ToDouble(wellInfo.Concentration));
                                }
                                catch (FormatException)
                                {
                                    convertFailed = true;
                                }
                                catch (OverflowException)
                                {
                                    convertFailed = true;
                                }
                                if (convertFailed)
                                {
                                    MessageBox.Show("Incorrect concentration value : " + wellInfo.Concentration + ".", "Import Sample Plate from CSV");
                                    imported = false;
                                    break;
                                }
                            }
                            if (!string.IsNullOrEmpty(wellInfo.Type))
                            {
                                sample.SetTypeByName(wellInfo.Type);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + wellInfo.Location + ".", "Import Sample Plate from CSV");
                            imported = false;
                            break;
                        }
                    }
                }
                else
                {
                    // An unknown plate type creates no container, so the rollback below puts the
                    // unchanged container back.
                    MessageBox.Show("Error reading the selected file.  The plate type is not valid.  Select either 'SBS96/384' or 'Inlets'.", "Import CSV File");
                    imported = false;
                }

                if (imported)
                {
                    // Reference contents are refreshed before name and barcode are set. The chip
                    // mapping is reused only when both container type and format match the old
                    // container, which is stricter than the immuno loaders.
                    this.sampleContainer.RefreshReferenceContents();
                    this.sampleContainer.Name = plateInfo.Name;
                    this.sampleContainer.Barcode = plateInfo.Barcode;
                    if (temp_SampleContainer != null &&
                        this.sampleContainer.ContainerType == temp_SampleContainer.ContainerType &&
                        this.sampleContainer.ContainerFormat == temp_SampleContainer.ContainerFormat)
                    {
                        this.sampleContainer.ToChipContainerMapping = temp_SampleContainer.ToChipContainerMapping;
                    }
                }
                else
                {
                    // On failure the container held before the import is restored, so no partly
                    // filled plate remains.
                    this.sampleContainer = temp_SampleContainer;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in reading the selected file: " + ex.Message, "Import CSV File");
                imported = false;
            }
            return imported;
        }

        /// <summary>
        /// Replaces reagentContainer from a detector CSV holding up to two probe well lists. It
        /// first compares the file's probe names with the run's probe types: no shared name aborts,
        /// and a partial match asks the user whether to go on. It then builds a container for the
        /// plate type and imports each file probe list under the run probe type of the same name.
        /// On failure the old container is restored.
        /// </summary>
        public bool LoadReagentContainerFromCSV(string FileName)
        {
            bool imported = false;
            try
            {
                #region check header line and probe type

                PlateReader.ClearPlateReader();
                #region Step0: Read CSV file
                try
                {
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.eDetector);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Import Detector Plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
                #endregion
                PlateReader.GetProbeCount();
                List<string> probeNames = PlateReader.GetProbeNames();
                List<WellInfo> probe1Wells = PlateReader.GetProbe1Wells();
                List<WellInfo> probe2Wells = PlateReader.GetProbe2Wells();
                PlateInfo plateInfo = PlateReader.GetPlateInfo();

                bool bMatch = false;
                string str1 = "";
                int i = 0;
                // str1 collects the run's probe type names that appear in the file, joined by " :
                // ", for example "P1 : P2". bMatch records whether there is at least one.
                foreach (ProbeType probeType in probeTypeArray)
                {
                    if (Utilities.ContainString(probeNames, probeType.Name))
                    {
                        bMatch = true;
                        if (i == 0)
                        {
                            str1 = probeType.Name;
                        }
                        else
                        {
                            str1 = str1 + " : " + probeType.Name;
                        }
                        i++;
                    }
                }
                if (!bMatch)
                {
                    // Returning here leaves the existing reagent container untouched because
                    // nothing has been created yet.
                    MessageBox.Show("The selected CSV file does not have any probe type defined for the current chip run.", "Import Detector Plate from CSV");
                    return false;
                }

                string str2 = "";
                i = 0;
                bool bNoMatch = false;
                // str2 collects the run's probe types missing from the file, and it is used only
                // in the question put to the user.
                foreach (ProbeType probeType in probeTypeArray)
                {
                    if (!Utilities.ContainString(probeNames, probeType.Name))
                    {
                        bNoMatch = true;
                        if (i == 0)
                        {
                            str2 = probeType.Name;
                        }
                        else
                        {
                            str2 = str2 + " : " + probeType.Name;
                        }
                        i++;
                    }
                }

                if (bNoMatch)
                {
                    // Answering No ends the load before any container is replaced. Yes goes on,
                    // and only the probe types present in the file get imported.
                    if (MessageBox.Show("The probe type " + str1 + " is defined in the selected CSV file, but probe type " + str2 + " is not.\nDo you want to continue?",
                        "Import Detector Plate from CSV", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return false;
                    }
                }
                #endregion

                ReagentContainer temp_ReagentContainer = this.reagentContainer;
                // Anything other than SBS96 or SBS384 in any case, including "Inlets" or an empty
                // value, is treated as an FICC inlet plate. plateType tells
                // ImportReagentPlateForProbeType whether locations are positions or well numbers.
                eContainerType plateType = eContainerType.SBSPlate;
                if (string.Compare(plateInfo.PlateType, "SBS96", true) == 0)
                {
                    this.NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
                    plateType = eContainerType.SBSPlate;
                }
                else if (string.Compare(plateInfo.PlateType, "SBS384", true) == 0)
                {
                    this.NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
                    plateType = eContainerType.SBSPlate;
                }
                else 
                {
                    this.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
                    plateType = eContainerType.FICC;
                }

                // Import Probe type 1
                imported = true;

                // probeNames has at least one entry here because the match check passed. File
                // lists are matched to run probe types by name, not by order. For example, file
                // names [B, A] with run types [A, B] import probe2Wells under A and then
                // probe1Wells under B.
                if (probeNames[0] == probeTypeArray[0].Name)
                {
                    imported = ImportReagentPlateForProbeType(probe1Wells, probeNames[0], plateType);
                }

                if (probeNames.Count>1 && probeNames[1] == probeTypeArray[0].Name)
                {
                    imported = ImportReagentPlateForProbeType(probe2Wells, probeNames[1], plateType);
                }

                // Import Probe type 2
                if (probeTypeArray.Length > 1)
                {
                    // The second probe type is imported only if the previous step did not fail.
                    if (imported)
                    {
                        if (probeNames[0] == probeTypeArray[1].Name)
                        {
                            imported = ImportReagentPlateForProbeType(probe1Wells, probeNames[0], plateType);
                        }

                        if (probeNames.Count > 1 && probeNames[1] == probeTypeArray[1].Name)
                        {
                            imported = ImportReagentPlateForProbeType(probe2Wells, probeNames[1], plateType);
                        }
                    }
                }
                // As in the sample loader, the old chip mapping is reused only when the container
                // type and format both match.
                if (imported)
                {
                    this.reagentContainer.RefreshReferenceContents();
                    this.reagentContainer.Name = plateInfo.Name;
                    this.reagentContainer.Barcode = plateInfo.Barcode;
                    if (temp_ReagentContainer != null &&
                        this.reagentContainer.ContainerType == temp_ReagentContainer.ContainerType &&
                        this.reagentContainer.ContainerFormat == temp_ReagentContainer.ContainerFormat)
                    {
                        this.reagentContainer.ToChipContainerMapping = temp_ReagentContainer.ToChipContainerMapping;
                    }
                }
                else
                {
                    // A failed probe import puts back the reagent container that existed before,
                    // which may be null.
                    this.reagentContainer = temp_ReagentContainer;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in reading the selected file: " + ex.Message, "File Import");
                imported = false;
            }
            return imported;
        }

        /// <summary>
        /// Writes the name and type of each well entry into the reagent for one probe type. On SBS
        /// plates the reagent is found from position text through GetReagent(column, row, probe).
        /// On FICC plates a 1-based well number picks the reagent mix and then the probe's reagent.
        /// The first well that can't be resolved shows a message and returns false, and wells
        /// handled before it keep their new values.
        /// </summary>
        private bool ImportReagentPlateForProbeType(List<WellInfo> listProbeWellInfo, string ProbeTypeName, eContainerType plateType)
        {
            bool succ = true;
            // Row and column are declared outside the loop, but the lookup runs only after a
            // successful parse, so a failed parse leaves the reagent null.
            int iRow = 0, iColumn = 0;

            foreach (WellInfo wellInfo in listProbeWellInfo)
            {
                Reagent reagent = null;
                if (plateType != eContainerType.FICC)
                {
                    if (Utilities.ParsePlatePosition(wellInfo.Location, ref iRow, ref iColumn))
                    {
                        reagent = this.reagentContainer.GetReagent(iColumn, iRow, ProbeTypeName);
                    }
                }
                else
                {
                    try
                    {
                        // Any exception here leaves the reagent null, for example a
                        // FormatException for "A1" or an out-of-range index for well "0", and this
                        // is reported as an incorrect position.
                        int iWell = Convert.ToInt32(wellInfo.Location);
                        reagent = this.reagentContainer.ReagentMixArray[iWell - 1].GetReagent(ProbeTypeName);
                    }
                    catch (Exception)
                    {
                        reagent = null;
                    }
                }

                if (reagent != null)
                {
                    if (!string.IsNullOrEmpty(wellInfo.Name))
                    {
                        reagent.Name = wellInfo.Name;
                    }
                    // Empty name or type cells keep the reagent's defaults, and only non-empty
                    // values overwrite them.
                    if (!string.IsNullOrEmpty(wellInfo.Type))
                    {
                        reagent.SetTypeByName(wellInfo.Type);
                    }
                }
                else
                {
                    MessageBox.Show("Incorrect well position : " + wellInfo.Location + ".", "Import Detector Plate from CSV");
                    succ = false;
                    break;
                }
            }
            return succ;
        }

        /// <summary>
        /// Opens a saved container file for gene expression, SNP and melting-curve runs. It accepts
        /// the file only when it is a DNA sample container whose passive reference name matches the
        /// run's dye, whose FICC dimensions match the chip's sample container, and whose SBS chip
        /// mapping, if present, targets the chip's well layout. For any other application type
        /// bSucc stays false and the method returns false without a message.
        /// </summary>
        public bool LoadSampleContainer(string FileName)
        {
            SampleContainer read_sampleContainer = ContainerBase.Open(FileName) as SampleContainer;
            bool bSucc = false;

            if (read_sampleContainer == null)
            {
                MessageBox.Show("Invalid Sample Plate file.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (this.ApplicationType == VelnoRiaApplications.GeneExpression || 
                this.ApplicationType == VelnoRiaApplications.SNP ||
                this.ApplicationType == VelnoRiaApplications.MeltingCurve)
            {
                DNASampleContainer dnaSampleContainer = read_sampleContainer as DNASampleContainer;
                bSucc = true;
                // A file that opens but is not a DNA sample container fails this check, as does
                // one whose passive reference name differs from the run's dye.
                if (dnaSampleContainer == null ||
                    dnaSampleContainer.dnaSampleContents.PassiveReferenceName != this.PassiveReferenceDye.Name)
                {
                    bSucc = false;
                }

                if (bSucc)
                {
                    if (dnaSampleContainer.ContainerType == eContainerType.FICC)
                    {
                        // FICC files must match the chip's sample container in both rows and
                        // columns. For example, a file with one more row than the chip is
                        // rejected.
                        if (dnaSampleContainer.iNumberOfColumns != this.chipDefinition.sampleContainer.iNumberOfColumns ||
                            dnaSampleContainer.iNumberOfRows != this.chipDefinition.sampleContainer.iNumberOfRows)
                        {
                            bSucc = false;
                        }
                    }
                }

                if (bSucc)
                {
                    // An SBS plate with no chip mapping passes, and only a mapping to a different
                    // well layout ID is rejected.
                    if (dnaSampleContainer.ContainerType == eContainerType.SBSPlate &&
                        dnaSampleContainer.ToChipContainerMapping != null &&
                        dnaSampleContainer.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
                    {
                        bSucc = false;
                    }
                }
                if (!bSucc)
                {
                    MessageBox.Show("Invalid Sample Plate file for the Chip Run.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (bSucc)
            {
                // The opened container replaces the current one instead of being merged, and the
                // run is flagged as modified and as needing sample re-analysis.
                this.sampleContainer = read_sampleContainer;
                this.IsSampleContentModifiedForAnalysis = true;
                this.IsModified = true;
            }

            return bSucc;
        }
        #endregion

        #region Immuno Matrix Analysis
        /// <summary>
        /// Opens a saved ImmunoRowsContainer for ImmunoMatrix runs. It applies the FICC dimension
        /// check and the SBS layout check of LoadSampleContainer, without any dye check. Other
        /// application types return false without a message.
        /// </summary>
        public bool LoadImmunoSampleContainer(string FileName)
        {
            ImmunoRowsContainer read_immunoRowsContainer = ContainerBase.Open(FileName) as ImmunoRowsContainer;
            bool bSucc = false;

            if (read_immunoRowsContainer == null)
            {
                MessageBox.Show("Invalid Sample Plate file.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
            {
                bSucc = true;

                if (bSucc)
                {
                    if (read_immunoRowsContainer.ContainerType == eContainerType.FICC)
                    {
                        // FICC rows and columns are compared with the chip definition's sample
                        // container.
                        if (read_immunoRowsContainer.iNumberOfColumns != this.chipDefinition.sampleContainer.iNumberOfColumns ||
                            read_immunoRowsContainer.iNumberOfRows != this.chipDefinition.sampleContainer.iNumberOfRows)
                        {
                            bSucc = false;
                        }
                    }
                }

                if (bSucc)
                {
                    // Only an existing chip mapping with a different layout ID rejects an SBS
                    // file.
                    if (read_immunoRowsContainer.ContainerType == eContainerType.SBSPlate &&
                        read_immunoRowsContainer.ToChipContainerMapping != null &&
                        read_immunoRowsContainer.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
                    {
                        bSucc = false;
                    }
                }
                if (!bSucc)
                {
                    MessageBox.Show("Invalid Sample Plate file for the Chip Run.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (bSucc)
            {
                // On acceptance the rows container is replaced and the run is flagged as modified
                // with sample content changed for analysis.
                this.ImmunoRowsContainer = read_immunoRowsContainer;
                this.IsSampleContentModifiedForAnalysis = true;
                this.IsModified = true;
            }

            return bSucc;
        }
         /// <summary>
         /// Opens a saved ImmunoColumnsContainer for ImmunoMatrix runs with the same checks as
         /// LoadImmunoSampleContainer. The FICC dimensions are also compared with the chip's sample
         /// container. A file of another container class or a run of another application type
         /// returns false.
         /// </summary>
         public bool LoadImmunoReagentContainer(string FileName)
        {
            ImmunoColumnsContainer read_immunoColumnsContainer = ContainerBase.Open(FileName) as ImmunoColumnsContainer;
            bool bSucc = false;

            if (read_immunoColumnsContainer == null)
            {
                MessageBox.Show("Invalid Reagent Plate file.", "Open Reagent Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
            {
                bSucc = true;

                if (bSucc)
                {
                    if (read_immunoColumnsContainer.ContainerType == eContainerType.FICC)
                    {
                        // The column container's FICC size must equal the chip's sample-container
                        // rows and columns.
                        if (read_immunoColumnsContainer.iNumberOfColumns != this.chipDefinition.sampleContainer.iNumberOfColumns ||
                            read_immunoColumnsContainer.iNumberOfRows != this.chipDefinition.sampleContainer.iNumberOfRows)
                        {
                            bSucc = false;
                        }
                    }
                }

                if (bSucc)
                {
                    if (read_immunoColumnsContainer.ContainerType == eContainerType.SBSPlate &&
                        read_immunoColumnsContainer.ToChipContainerMapping != null &&
                        read_immunoColumnsContainer.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
                    {
                        bSucc = false;
                    }
                }
                if (!bSucc)
                {
                    MessageBox.Show("Invalid Reagent Plate file for the Chip Run.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (bSucc)
            {
                // Acceptance replaces the columns container and sets the same modified and
                // re-analysis flags as the sample loaders.
                this.ImmunoColumnsContainer = read_immunoColumnsContainer;
                this.IsSampleContentModifiedForAnalysis = true;
                this.IsModified = true;
            }

            return bSucc;
        }
        #endregion
    }
}
