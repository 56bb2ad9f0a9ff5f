/*
 * Maps chamber positions on the chip image to reagent and sample identities for a chip run, and
 * moves plate definitions in and out of CSV blocks. Most lookups go through GetReagentName, which
 * falls back to an inlet or column label when no reagent is assigned. The search methods walk
 * either image columns or image rows, depending on the mapping method that GetReagentMappingMethod
 * or GetSampleMappingMethod reports. Export writes a vertical plate block followed by a horizontal
 * per-well block. Import checks that exactly one of each block exists, then handles them in file
 * order: the plate block creates or validates the containers, and each well block writes names
 * into them. The genotyping import replaces the reagent container and restores the previous one if
 * reading fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Pelmemex.VelnoRia.Common;
using static Pelmemex.VelnoRia.Common.CSVReaderWriter;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// The class contains all the information of the chip run.
    /// The chip is identified by the barcode tag. Sample and Detector information is recorded.
    /// </summary>
    public partial class ChipRun : Element,
                           IParameterStore      // need to support parameter sets
    {
        /// <summary>
        /// get the reagent mapping on the image
        /// </summary>
        /// <returns></returns>
        public ChipDefinition.ChamberInfo.eMappingMethod GetReagentMappingMethod()
        {
            // MatrixRow is the answer whenever the chip definition or the camera is missing, so
            // callers always get a usable method.
            ChipDefinition.ChamberInfo.eMappingMethod retVal = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
            if (chipDefinition != null && CCDCamera != null)
            {
                // Only the first block's mapping method is consulted, and it is passed through
                // InImageOrientation. The result therefore describes the image axis that reagents
                // run along, not the chip layout.
                retVal = InImageOrientation(chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod);
            }
            return retVal;
        }

        //////////////////////////////////////////////////////////
        /// <summary>
        /// get Reagent inlet Index by name
        /// Inlet index is 1-based
        /// </summary>
        /// <param name="ri_index"></param>
        /// <param name="withPreFix"></param>
        /// <returns></returns>
        public string GetReagentInletIndexName(int ri_index, bool withPreFix)
        {
            // The optional "A" prefix matches the inlet labels that GetReagentName produces when a
            // chamber has no reagent.
            string prefix = "";
            if (withPreFix == true)
            {
                prefix = "A";
            }

            string riName = "";
            // The number is written as given, with no +1, because inlet indexes are already
            // 1-based. The digit width follows the well count of the chip definition's reagent
            // container: index 7 gives "A07" with 96 wells and "A007" with 192 wells.
            if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
                riName = prefix + ri_index.ToString("000");
            else
                riName = prefix + ri_index.ToString("00");
            return riName;
        }

        /////////////////////////////////////////
        /// <summary>
        /// get Reagent Image Index by name
        /// </summary>
        /// <param name="ri_index"></param>
        /// <param name="withPreFix"></param>
        /// <returns></returns>
        public string GetReagentImageIndexName(int ri_index, bool withPreFix)
        {
            // The prefix follows the image axis: "C" when reagents run along image columns, "R"
            // otherwise.
            string prefix = "";
            if (withPreFix == true)
            {
                if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                    prefix = "C";
                else
                    prefix = "R";
            }
            // Rotation is applied before the +1 shift, so the label shows the rotated 0-based
            // index plus one. For example, if the rotated index is 4 on a 48-well container, the
            // result is "R05".
            ri_index = GetRotatedReagentImageIndex(ri_index);
            string riName = "";
            if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
            {
                riName = prefix + (ri_index + 1).ToString("000"); // image index is 1 based, rotated if necessary
            }
            else
            {
                riName = prefix + (ri_index + 1).ToString("00"); // image index is 1 based, rotated if necessary
            }
            return riName;
        }

        /// <summary>
        /// get indexes of regent by name
        /// </summary>
        /// <param name="GivenReagentName"></param>
        /// <param name="probeTypeName"></param>
        /// <returns></returns>
        public List<int> GetIndicesOfReagent(string GivenReagentName, string probeTypeName)
        {
            // The well count of the chip definition's reagent container sets how many image
            // positions are scanned along the reagent axis.
            int number = 0;
            if (chipDefinition != null && chipDefinition.reagentContainer!=null)
            {
                number = chipDefinition.reagentContainer.iNumberOfWells;
            }
            if (number < 1)
            {
                // Callers must tell these two outcomes apart: null means there are no wells to
                // scan, while an empty list means there were wells but none matched.
                return null;
            }
            List<int> results = new List<int>();
            // With column mapping, reagents vary along x, so the scan runs across row 0. Otherwise
            // it runs down column 0. Either way the returned values are 0-based image positions on
            // that axis.
            if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int i = 0; i < number; i++)
                {
                    // Names come from GetReagentName. A chamber with no reagent therefore matches
                    // its fallback label ("A.." or "C.."), not an empty string.
                    string reagentName = this.GetReagentName(i, 0, probeTypeName);
                    if (reagentName == GivenReagentName)
                    {
                        results.Add(i);
                    }
                }
            }
            else
            {
                for (int j = 0; j < number; j++)
                {
                    string reagentName = this.GetReagentName(0, j, probeTypeName);
                    if (reagentName == GivenReagentName)
                    {
                        results.Add(j);
                    }
                }
            }
            return results;
        }
        /////////////////////////////////
        /// <summary>
        /// get Reagent Names based on mapping method and probe type
        /// </summary>
        /// <param name="probeTypeName"></param>
        /// <returns></returns>
        public List<string> GetReagentNames(string probeTypeName)
        {
            // Uses the same scan as GetIndicesOfReagent but collects distinct names in the order
            // they are first seen. It also returns null when there are no wells.
            int number = 0;
            if (chipDefinition != null && chipDefinition.reagentContainer != null)
            {
                number = chipDefinition.reagentContainer.iNumberOfWells;
            }
            if (number < 1)
            {
                return null;
            }
            List<string> results = new List<string>();
            if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int i = 0; i < number; i++)
                {
                    string reagentName = this.GetReagentName(i, 0, probeTypeName);
                    // List.Contains is a linear search, which makes the scan quadratic in the well
                    // count. That cost is acceptable at plate sizes.
                    if (results.Contains(reagentName) == false)
                    {
                        results.Add(reagentName);
                    }
                }
            }
            else
            {
                for (int j = 0; j < number; j++)
                {
                    string reagentName = this.GetReagentName(0, j, probeTypeName);
                    if (results.Contains(reagentName) == false)
                    {
                        results.Add(reagentName);
                    }
                }
            }
            return results;
        }
        /////////////////////////////////////////////
        /// <summary>
        /// find next Location based on mapping method
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="szReagentName"></param>
        /// <param name="szProbeTypeName"></param>
        /// <param name="next_x"></param>
        /// <param name="next_y"></param>
        /// <returns></returns>
        public bool GetNextReagentChamberPosition(int x0, int y0, string szReagentName, string szProbeTypeName, out int next_x, out int next_y)
        {
            // The 48 values are placeholders only. The out parameters of
            // GetImageChamberNumberRowsAndColumns always overwrite them.
            int numRows = 48, numColumns = 48;
            next_x = -1;
            next_y = -1;
            if (GetImageChamberNumberRowsAndColumns(out numRows, out numColumns) == false)
            {
                return false;
            }
            // A negative coordinate means "start from the beginning", so (0,0) is tested itself.
            // Any other start point is skipped, which lets repeated calls step through the matches
            // one after another.
            if (x0 < 0 || y0 < 0)
            {
                x0 = 0;
                y0 = 0;
            }
            else
            {
                // The search moves one column forward and wraps to the next row at the end. With
                // 48 columns, a start of (47,2) continues from (0,3).
                x0++;
                if (x0 >= numColumns)
                {
                    x0 = 0;
                    y0++;
                }
            }
            for (int j = y0; j < numRows; j++)
            {
                // Only the first row scanned begins at x0. Every later row begins at column 0,
                // giving a row-major raster order.
                int i0 = 0;
                if (j == y0)
                {
                    i0 = x0;
                }
                for (int i = i0; i < numColumns; i++)
                {
                    string reagentName = this.GetReagentName(i, j, szProbeTypeName);
                    // Null and empty names count as equal, so passing an empty name finds chambers
                    // whose reagent has a null or empty Name.
                    if (reagentName == szReagentName || (string.IsNullOrEmpty(reagentName) && string.IsNullOrEmpty(szReagentName)))
                    {
                        next_x = i;
                        next_y = j;
                        return true;
                    }
                }
            }
            // Reaching the end without a match leaves both outputs at -1.
            return false;
        }
        ////////////////////////////////////////////////////////////
        /// <summary>
        ///  get reagent (ReagentMix.ReagentArray[m]) name in the indicated position
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public string GetReagentName(int x, int y, string probeTypeName)
        {
            // The probe type picks which reagent of the chamber's mix is named. When there is no
            // reagent, the name is made from the chamber's location instead.
            Reagent reagent = this.GetReagent(x, y, probeTypeName);
            string riName = "";
            if (reagent != null)
            {
                riName = reagent.Name;
            }
            else
            {
                int rX, rY;
                // If the chamber maps to an inlet, the label is "A" plus the inlet's rY value.
                // Otherwise it is "C" plus the 1-based image row, so y=4 on a 96-well container
                // gives "C05". Because of this fallback, an empty result can only come from a
                // reagent whose own Name is empty.
                if (this.ChamberImageIndexToInletIndex(x, y, null, out rX, out rY) == true)
                {
                    if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
                        riName = "A" + rY.ToString("000");
                    else
                        riName = "A" + rY.ToString("00");
                }
                else
                {
                    // Assumes chipDefinition and its reagent container are set, because the well
                    // count is read without a null check.
                    if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
                        riName = "C" + (y + 1).ToString("000");
                    else
                        riName = "C" + (y + 1).ToString("00");
                }
            }

            return riName;
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        ///  get reagent Mix name in the indicated position.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public string GetReagentMixName(int x, int y)
        {
            // Uses the same fallback labels as GetReagentName, but names the whole reagent mix at
            // the chamber instead of one probe's reagent.
            ReagentMix rMix = this.GetReagentMix(x, y);
            string riName = "";
            if (rMix != null)
            {
                riName = rMix.Name;
            }
            else
            {
                int rX, rY;
                if (this.ChamberImageIndexToInletIndex(x, y, null, out rX, out rY) == true)
                {
                    if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
                        riName = "A" + rY.ToString("000");
                    else
                        riName = "A" + rY.ToString("00");
                }
                else
                {
                    if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
                        riName = "C" + (y + 1).ToString("000");
                    else
                        riName = "C" + (y + 1).ToString("00");
                }
            }

            return riName;
        }

        /////////////////////////////////////////////////////////////////
        /// <summary>
        ///  get reference name of reagent
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public string GetReagentReferenceName(int x, int y, string probeTypeName)
        {
            // Never returns null. Both a missing reagent and a missing CompareRefToID give an
            // empty string, which callers treat as "no reference".
            Reagent reagent = this.GetReagent(x, y, probeTypeName);
            if (reagent != null)
            {
                if (reagent.CompareRefToID != null)
                {
                    return reagent.CompareRefToID;
                }
                else
                {
                    return "";
                }
            }
            return "";
        }
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// get the PCRImageIndex of the reference sample at the given x,y image index
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool GetSampleReferenceImageIndexes(int x, int y, string probeTypeName, bool allReagentImageIndex, out ArrayList refernceLocations)
        {
            // Finds every chamber that holds the reference sample together with the same reagent
            // as (x,y), and returns them as Point values in image coordinates.
            bool retStatus = false;
            string refNam = this.GetSampleReferenceName(x, y);
            string reagentName = this.GetReagentName(x, y, probeTypeName);
            // A chamber whose own sample is of Reference type uses its own name as the reference,
            // overriding the looked-up reference name.
            DNASample targetSample = this.GetSample(x, y) as DNASample;
            if (targetSample != null && targetSample.SampleType == eDNASampleType.Reference)
            {
                refNam = targetSample.Name;
            }
            refernceLocations = new ArrayList();
            if (refNam != null && refNam.Length > 0)
            {
                int imageCols, imageRows;
                this.GetImageMatrixSize(out imageCols, out imageRows);
                // tempCols is sized to the larger image dimension, so it can hold every matching
                // column or row index on either axis.
                int maxDimension = Math.Max(imageCols, imageRows);
                int rStart, rEnd;
                int[] tempCols = new int[maxDimension];

                int tempCount;

                // With column sample mapping, samples vary along x. The reference columns are
                // found on row 0, and then each row in the reagent range is tested for the same
                // reagent at column x.
                if (this.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    // allReagentImageIndex widens the search from row y alone to every image row.
                    // Each row that carries the same reagent as (x,y) then contributes one point
                    // per reference column.
                    if (allReagentImageIndex)
                    {
                        rStart = 0;
                        rEnd = imageRows - 1;
                    }
                    else
                    {
                        rStart = y;
                        rEnd = y;
                    }
                    tempCount = 0;
                    for (int i = 0; i < imageCols; i++)
                    {
                        string s = this.GetSampleName(i, 0);
                        if (s == refNam)
                        {
                            tempCols[tempCount] = i;
                            tempCount++;
                        }
                    }
                    // Example: the reference is in columns 3 and 10, y=5, and only row 5 is
                    // scanned. The reagent at (x,5) matches itself, so the result is (3,5) and
                    // (10,5).
                    for (int j = rStart; j <= rEnd; j++)
                    {
                        string s = this.GetReagentName(x, j, probeTypeName);
                        if (s == reagentName)
                        {
                            for (int k = 0; k < tempCount; k++)
                            {
                                Point p = new Point(tempCols[k], j);
                                refernceLocations.Add(p);
                                retStatus = true;
                            }
                        }
                    }
                }
                else if (this.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                {
                    if (allReagentImageIndex)
                    {
                        rStart = 0;
                        rEnd = imageCols - 1;
                    }
                    else
                    {
                        rStart = x;
                        rEnd = x;
                    }
                    tempCount = 0;
                    for (int j = 0; j < imageRows; j++)
                    {
                        string s = this.GetSampleName(0, j);
                        if (s == refNam)
                        {
                            tempCols[tempCount] = j;
                            tempCount++;
                        }
                    }
                    for (int i = rStart; i <= rEnd; i++)
                    {
                        string s = this.GetReagentName(i, y, probeTypeName);
                        if (s == reagentName)
                        {
                            for (int k = 0; k < tempCount; k++)
                            {
                                Point p = new Point(i, tempCols[k]);
                                refernceLocations.Add(p);
                                retStatus = true;
                            }
                        }
                    }
                }
            }
            // Returns true only if at least one point was added. An empty reference name, or a
            // mapping method that is neither of the two handled here, gives false and an empty
            // list.
            return retStatus;
        }


        ///////////////////////////////////////////////////////////////////
        /// <summary>
        /// get the PCRImageIndex of the reference reagent at the given x,y image index
        /// Indexes are 0-based
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool GetReagentReferenceImageIndexes(int x, int y, string probeTypeName, out ArrayList refernceLocations)
        {
            // Mirrors GetSampleReferenceImageIndexes with the roles swapped. It finds the
            // positions of the reference reagent that share the sample found at (x,y).
            bool retStatus = false;
            string reagentRefName = this.GetReagentReferenceName(x, y, probeTypeName);
            string sampleName = this.GetSampleName(x, y);
            // A chamber whose own detector is of Reference type becomes its own reference. The
            // as-cast makes non-Detector reagents fall back to CompareRefToID.
            Detector targetReagent = this.GetReagent(x, y, probeTypeName) as Detector;
            if (targetReagent != null && targetReagent.detectorType == DataModel.eDetectorType.Reference)
            {
                reagentRefName = targetReagent.Name;
            }
            refernceLocations = new ArrayList();
            if (reagentRefName != null && reagentRefName.Length > 0)
            {
                int imageCols, imageRows;
                this.GetImageMatrixSize(out imageCols, out imageRows);
                int maxDimension = Math.Max(imageCols, imageRows);
                int[] tempCols = new int[maxDimension];

                int tempCount;

                // With column reagent mapping, the reference reagent's columns are taken from row
                // 0. Rows are then kept where column x holds the same sample as (x,y), and each
                // kept row yields one point per reference column.
                if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    tempCount = 0;
                    for (int i = 0; i < imageCols; i++)
                    {
                        string s = this.GetReagentName(i, 0, probeTypeName);
                        if (s == reagentRefName)
                        {
                            tempCols[tempCount] = i;
                            tempCount++;
                        }
                    }
                    for (int j = 0; j < imageRows; j++)
                    {
                        // Every image row is scanned here, so chambers of the same sample in other
                        // rows also pair with the reference columns.
                        string s = this.GetSampleName(x, j);
                        if (s == sampleName)
                        {
                            for (int k = 0; k < tempCount; k++)
                            {
                                Point p = new Point(tempCols[k], j);
                                refernceLocations.Add(p);
                                retStatus = true;
                            }
                        }
                    }
                }
                else if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                {
                    // In row mapping the reference rows come from column 0, and the sample
                    // comparison runs along row y.
                    tempCount = 0;
                    for (int j = 0; j < imageRows; j++)
                    {
                        string s = this.GetReagentName(0, j, probeTypeName);
                        if (s == reagentRefName)
                        {
                            tempCols[tempCount] = j;
                            tempCount++;
                        }
                    }
                    for (int i = 0; i < imageCols; i++)
                    {
                        string s = this.GetSampleName(i, y);
                        if (s == sampleName)
                        {
                            for (int k = 0; k < tempCount; k++)
                            {
                                Point p = new Point(i, tempCols[k]);
                                refernceLocations.Add(p);
                                retStatus = true;
                            }
                        }
                    }
                }
            }
            return retStatus;
        }

        //////////////////////////////////////////////////////////
        /// <summary>
        /// for the given x,y, find all replicate cells
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="replicateLocations"></param>
        public void GetRegentReplicateImageIndexes(int x, int y, string probeTypeName, out ArrayList replicateLocations)
        {
            // Replicates are chambers on the reagent's axis through (x,y) that carry the same
            // reagent name. The result always includes (x,y) itself when a mapping method matches.
            string reagentName = this.GetReagentName(x, y, probeTypeName);
            replicateLocations = new ArrayList();
            // Only a reagent whose own Name is null or empty reaches this branch, since
            // GetReagentName otherwise returns a fallback label. Such a chamber is treated as its
            // own only replicate.
            if (string.IsNullOrEmpty(reagentName) == true)
            {
                Point p = new Point(x, y);
                replicateLocations.Add(p);
                return;
            }
            int imageCols, imageRows;
            this.GetImageMatrixSize(out imageCols, out imageRows);

            // With column mapping, reagents vary along x, so replicates are searched across row y.
            // With row mapping they are searched down column x.
            if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int i = 0; i < imageCols; i++)
                {
                    string s = this.GetReagentName(i, y, probeTypeName);
                    if (s == reagentName)
                    {
                        Point p = new Point(i, y);
                        replicateLocations.Add(p);
                    }
                }
            }
            else if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
            {
                for (int j = 0; j < imageRows; j++)
                {
                    string s = this.GetReagentName(x, j, probeTypeName);
                    if (s == reagentName)
                    {
                        Point p = new Point(x, j);
                        replicateLocations.Add(p);
                    }
                }
            }

        }
        ///////////////////////////////////////////////////////////////////////
        /// <summary>
        /// get the number of chamber columns and rows on the image,
        /// swapped when the image is rotated by 90 degrees
        /// </summary>
        /// <param name="numCols"></param>
        /// <param name="numRows"></param>
        public void GetImageMatrixSize(out int numCols, out int numRows)
        {
            // Both sizes stay 0 when the camera or the chip definition is missing. Loops that
            // depend on this method then scan nothing and return empty results.
            numCols = numRows = 0;
            if (CCDCamera == null)
            {
                return;
            }
            if (this.chipDefinition == null)
            {
                return;
            }

            // Under a 90-degree camera rotation the chip's X and Y chamber counts swap, so the
            // image's columns come from the chip's Y count.
            if (this.CCDCamera.IsDirectionRotatedBy90Degrees)
            {
                numCols = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                numRows = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            }
            else
            {
                numCols = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                numRows = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            }

        }

        /// <summary>
        /// check if with reference reagents
        /// </summary>
        /// <param name="probeTypeName"></param>
        /// <returns></returns>
        public bool ReagentContainReference(string probeTypeName)
        {
            // Unlike the image lookups above, this walks the run's own reagent container using its
            // 1-based well coordinates. It stops at the first used well whose reagent has a
            // non-empty reference ID.
            if (this.reagentContainer == null)
                return false;
            for (int Y = 0; Y < this.reagentContainer.iNumberOfRows; Y++)
            {
                for (int X = 0; X < this.reagentContainer.iNumberOfColumns; X++)
                {
                    if (this.reagentContainer.IsWellUsed(X + 1, Y + 1) == true)
                    {
                        Reagent reagent = this.reagentContainer.GetReagent(X + 1, Y + 1, probeTypeName);
                        if (reagent != null)
                        {
                            if (reagent.CompareRefToID != null)
                            {
                                if (reagent.CompareRefToID.Length >= 1)
                                {
                                    return true;
                                }
                            }


                        }
                    }
                }
            }
            return false;
        }
        //////////////////////////////////////////////////////////////
        /// <summary>
        /// get reagent type in the indicated position
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public string GetReagentTypeName(int x, int y, string probeTypeName)
        {
            // "Test" is the default type name for a chamber with no reagent for the given probe
            // type.
            Reagent reagent = this.GetReagent(x, y, probeTypeName);
            if (reagent != null)
            {
                return reagent.GetTypeName();
            }
            return "Test";
        }

        /// <summary>
        /// The analysis flag is raised only when a container was actually removed, so clearing an
        /// already empty run does not mark it modified.
        /// </summary>
        public void ClearSampleContainer()
        {
            if (sampleContainer != null)
            {
                sampleContainer = null;
                IsSampleContentModifiedForAnalysis = true;
            }
        }

        public void ClearReagentContainer()
        {
            if (reagentContainer != null)
            {
                reagentContainer = null;
                IsReagentContentModifiedForAnalysis = true;
            }
        }

        /// <summary>
        /// Builds the horizontal per-well block, with one header row and one data row per well of
        /// the chip definition's sample container. The columns are Well Location, then optionally
        /// three sample columns, then two columns per probe type.
        /// </summary>
        private CSVReaderBlock CreateDAInletDefinition(bool exportSamples, bool exportDetectors)
        {
            CSVReaderBlock block = new CSVReaderBlock();

            // plate definitions must exist
            if (sampleContainer == null)
            {
                return null;
            }

            // The export needs detector information, so a reagent container that is not a
            // DetectorContainer yields null and no well block is written.
            DetectorContainer detectorContainer = this.GetReagentContainer() as DetectorContainer;

            if (detectorContainer == null)
            {
                return null;
            }
            block.DataLayout = Layout.Horizontal;
            block.NumberOfHeaders = 1;

            int numDataColumns = 1;
            if (exportSamples)
            {
                numDataColumns += 3;
            }

            if (exportDetectors)
            {
                // Each probe type adds a name column and a " Type" column. With samples and two
                // probe types this gives 1 + 3 + 4 = 8 columns.
                numDataColumns += detectorContainer.detectorMixContents.ProbeTypeNames.Count * 2;
            }
            block.NumberDataColumns = numDataColumns;
            block.NumberDataRows = chipDefinition.sampleContainer.iNumberOfWells; // all wells are exported

            // Create headers


            int id_index = 0;
            // Header order fixes the column positions that ProcessDAInletDefinition relies on.
            // Detector columns begin at index 1, or at index 4 when samples are exported.
            block.SetHeaderItem(0, id_index++, "Well Location");

            if (exportSamples)
            {
                block.SetHeaderItem(0, id_index++, "Sample Name");
                block.SetHeaderItem(0, id_index++, "Sample Concentration");
                block.SetHeaderItem(0, id_index++, "Sample Type");
            }
            if (exportDetectors)
            {
                for (int pi = 0; pi < detectorContainer.detectorMixContents.ProbeTypeNames.Count; pi++)
                {
                    string probeName = (string)detectorContainer.detectorMixContents.ProbeTypeNames[pi];
                    block.SetHeaderItem(0, id_index++, probeName);
                    block.SetHeaderItem(0, id_index++, probeName + " Type");
                }
            }

            for (int wellIndex = 0; wellIndex < chipDefinition.sampleContainer.iNumberOfWells; wellIndex++)
            {
                // update the row data

                int inletIndex = wellIndex + 1;
                // Wells are written by their 1-based inlet number, and the import converts this
                // number back with Convert.ToInt32.
                block.SetDataItem("Well Location", wellIndex, inletIndex.ToString());

                Sample sample = GetSampleByInlet(inletIndex);
                ReagentMix reagentMix = GetReagentMixByInlet(inletIndex);

                if (sample != null)
                {
                    if (exportSamples)
                    {
                        block.SetDataItem("Sample Name", wellIndex, sample.Name);
                        block.SetDataItem("Sample Concentration", wellIndex, sample.GetRelativeConcentration().ToString());
                        block.SetDataItem("Sample Type", wellIndex, sample.GetTypeName());
                    }
                }

                // The probe loop runs for every row, but it writes cells only when detectors are
                // exported. Wells with no mix or no detector for a probe leave those cells unset.
                for (int pi = 0; pi < detectorContainer.detectorMixContents.ProbeTypeNames.Count; pi++)
                {
                    string probeName = (string)detectorContainer.detectorMixContents.ProbeTypeNames[pi];
                    if (reagentMix != null)
                    {
                        if (exportDetectors)
                        {
                            Detector detector = (Detector)reagentMix.GetReagent(probeName);
                            if (detector != null)
                            {
                                block.SetDataItem(probeName, wellIndex, detector.Name);
                                block.SetDataItem(probeName + " Type", wellIndex, detector.detectorType.ToString());
                            }
                        }
                    }
                }
            }

            return block;
        }

        /// <summary>
        /// Reads a horizontal well block back into the existing sample and reagent containers. Rows
        /// identify wells by inlet number, and only the names and types of objects that already
        /// exist are updated.
        /// </summary>
        private void ProcessDAInletDefinition(CSVReaderBlock block, bool importSamples, bool importDetectors)
        {
            if (block == null)
            {
                throw new Exception("CSV block data null");
            }
            // plate definitions must exist
            if (sampleContainer == null)
            {
                throw new Exception("Sample container is not defined");
            }
            if (reagentContainer == null)
            {
                throw new Exception("Detector container is not defined");
            }
            block.DataLayout = Layout.Horizontal;
            block.NumberOfHeaders = 1;

            // Detector columns are assumed to start right after Well Location, or after the three
            // sample columns when samples are imported. This matches the layout
            // CreateDAInletDefinition writes.
            int startDetector = 1;
            if (importSamples)
            {
                startDetector += 3;
            }

            int numDataColumns = block.NumberDataColumns;

            // process data

            for (int rowI = 0; rowI < block.NumberDataRows; rowI++)
            {
                string wellLocationStr = "";
                string sampleName = "";
                string sampleConc = "";
                string sampleType = "";

                // update the row data

                if (block.GetDataItem("Well Location", rowI, ref wellLocationStr))
                {
                    int wellLocation = 0;
                    try
                    {
                        wellLocation = Convert.ToInt32(wellLocationStr);
                    }
                    catch
                    {
                        // A row whose Well Location is not an integer is skipped without an error.
                        continue;
                    }

                    // process sample

                    if (importSamples)
                    {
                        block.GetDataItem("Sample Name", rowI, ref sampleName);
                        block.GetDataItem("Sample Concentration", rowI, ref sampleConc);
                        block.GetDataItem("Sample Type", rowI, ref sampleType);

                        double conc = 0.0;
                        try
                        {
                            // A missing or unparsable concentration leaves conc at 0.0, and that
                            // value is still written to the sample.
                            conc = Convert.ToDouble(sampleConc);
                        }
                        catch
                        {
                            // nothing done here
                        }
                        Sample sample = GetSampleByInlet(wellLocation);
                        if (sample != null)
                        {
                            sample.Name = sampleName;
                            sample.SetRelativeConcentration(conc);
                            sample.SetTypeByName(sampleType);
                        }
                    }
                    // process reagent
                    if (importDetectors)
                    {
                        // Every header from startDetector onward is tried as a probe type name.
                        // The " Type" columns are visited too, and they take effect only if the
                        // mix returns a Detector for that header text.
                        for (int detI = startDetector; detI < numDataColumns; detI++)
                        {
                            string reagentName = "";
                            if (block.GetHeaderItem(0, detI, ref reagentName))
                            {
                                string dName = "";
                                if (block.GetDataItem(reagentName, rowI, ref dName))
                                {
                                    ReagentMix reagentMix = GetReagentMixByInlet(wellLocation);
                                    if (reagentMix != null)
                                    {
                                        Detector detector = reagentMix.GetReagent(reagentName) as Detector;
                                        if (detector != null)
                                        {
                                            detector.Name = dName;
                                            string dType = "";
                                            if (block.GetDataItem(reagentName + " Type", rowI, ref dType))
                                            {
                                                detector.SetTypeByName(dType);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates and applies a DA plate CSV. The first block's headers decide whether the
        /// reader's content is accepted at all, and then each block is handled in file order. Any
        /// violation is reported by throwing, and changes already made to earlier blocks are kept.
        /// </summary>
        public void ImportDAPlateFromCSVReader(CSVReaderWriter csvReader, bool importSamples, bool importDetectors)
        {
            if (csvReader == null)
            {
                throw new ArgumentException("Csv reader is not initialized");
            }
            string[] checkForDAHeaders = new string[5]{
                                                          "File Format", 
                                                          "DA Plate Name",
                                                          "Barcode ID",
                                                          "Description",
                                                          "Plate Type"};

            string[] checkForDetHeaders = new string[1]{
                                                          "Well Location"}; 

            string fileFormatIdentifier = "VelnoRia Digital Array Format V1.0";
            

            // Exactly one vertical plate block and exactly one horizontal well block must be
            // present. A missing or repeated block is rejected before any change is made.
            int blockCount = csvReader.GetBlockHeaderCount(0, Layout.Vertical, checkForDAHeaders);
            if (blockCount != 1)
            {
                throw new Exception("Invalid file format");
            }

            blockCount = csvReader.GetBlockHeaderCount(0, Layout.Horizontal, checkForDetHeaders);
            if (blockCount != 1)
            {
                throw new Exception("Invalid file format");
            }

            // Blocks are processed in file order. A well block that comes before the plate block
            // reaches ProcessDAInletDefinition while containers may still be null, and that method
            // throws in that case.
            for (int cbI = 0; cbI < csvReader.Blocks.Length; cbI++)
            {
                CSVReaderBlock cBlock = csvReader.Blocks[cbI];
                if (cBlock != null)
                {
                    // look for plate type block

                    if (cBlock.TestBlockHeaders(0, Layout.Vertical, checkForDAHeaders) == Confidence.Abs)
                    {
                        cBlock.DataLayout = Layout.Vertical;
                        cBlock.NumberOfHeaders = 1;

                        string fileFormat = string.Empty;
                        if (!cBlock.GetDataItem("File Format", 0, ref fileFormat))
                        {
                            throw new Exception("File format field is missing");
                        }

                        string plateName = string.Empty;
                        if (!cBlock.GetDataItem("DA Plate Name", 0, ref plateName))
                        {
                            throw new Exception("DA Plate Name field is missing");
                        }

                        string barcode = string.Empty;
                        if (!cBlock.GetDataItem("Barcode ID", 0, ref barcode))
                        {
                            throw new Exception("Barcode ID field is missing");
                        }
                        string plateType = string.Empty;
                        if (!cBlock.GetDataItem("File Format", 0, ref plateType))
                        {
                            throw new Exception("File format field is missing");
                        }

                        string destPlateType = string.Empty;
                        if (!cBlock.GetDataItem("Plate Type", 0, ref destPlateType))
                        {
                            throw new Exception("Plate Type field is missing");
                        }
                        // verify file format

                        if (fileFormat.ToUpper() != fileFormatIdentifier.ToUpper())
                        {
                            throw new Exception("Incorrect file format");
                        }
                        eContainerType containerType = eContainerType.FICC;
                        eContainerFormat containerFormat = eContainerFormat.SBS384;

                        // An enum ToString returns the member name, so "sbs96" or "SBSPlate"
                        // selects a 96-well SBS plate and "SBS384" selects a 384-well one. Any
                        // other value, including the "Inlets" that export writes for inlet
                        // dispensing, selects FICC with the SBS384 format.
                        if (destPlateType.ToUpper() == eContainerFormat.SBS96.ToString() ||
                            destPlateType.ToUpper() == "SBSPLATE")
                        {
                            containerType = eContainerType.SBSPlate;
                            containerFormat = eContainerFormat.SBS96;
                        }
                        else if (destPlateType.ToUpper() == eContainerFormat.SBS384.ToString())
                        {
                            containerType = eContainerType.SBSPlate;
                            containerFormat = eContainerFormat.SBS384;
                        }
                        else
                        {
                            containerType = eContainerType.FICC;
                            containerFormat = eContainerFormat.SBS384;
                        }

                        // Containers are created only when absent. Existing containers keep their
                        // contents and are checked against the file instead.
                        if (sampleContainer == null)
                        {
                            NewSampleContainer(containerType, containerFormat);
                        }
                        if (reagentContainer == null)
                        {
                            NewReagentContainer(containerType, containerFormat);
                        }

                        // A type mismatch stops the import, and the message tells the user which
                        // dispensing setup to create.
                        if (sampleContainer.ContainerType != containerType)
                        {
                            string message = string.Empty;
                            if (sampleContainer.ContainerType == eContainerType.FICC)
                            {
                                message = string.Format(
@"The chip run is currently setup for Sample Inlet dispensing which does not match the dispensing type of the import file.
To import this file you will need to create a new SBS Plate dispensing setup.");
                            }
                            else
                            {
                                message = string.Format(
@"The chip run is currently setup for SBS Plate dispensing which does not match the dispensing type of the import file.
To import this file you will need to create a new Sample Inlet dispensing setup.");
                            }

                            throw new Exception(message);
                        }

                        // extra check if the container is SBS plate, the format needs to match

                        if (sampleContainer.ContainerType == eContainerType.SBSPlate)
                        {
                            if (sampleContainer.ContainerFormat != containerFormat)
                            {
                                string message = string.Format(
@"The dispensing setup plate format {0} does not match the format in the import file {1}.
To import this file you will need to create a new dispensing setup.",
                                sampleContainer.ContainerFormat.ToString(),
                                containerFormat.ToString());
                                throw new Exception(message);
                            }
                            // verify mapping is loaded
                            if (sampleContainer.ToChipContainerMapping == null)
                            {
                                throw new Exception("Importing a .csv file for SBS Plate dispensing requires that a plate mapping is first selected.");
                            }
                            if (reagentContainer.ToChipContainerMapping == null)
                            {
                                throw new Exception("Importing a .csv file for SBS Plate dispensing requires that a plate mapping is first selected.");
                            }
                        }

                        // update names :

                        sampleContainer.Name = plateName;
                        reagentContainer.Name = plateName;

                        sampleContainer.Barcode = barcode;
                        reagentContainer.Barcode = barcode;
                    }
                    else if (cBlock.TestBlockHeaders(0, Layout.Horizontal, checkForDetHeaders) == Confidence.Abs)
                    {
                        ProcessDAInletDefinition(cBlock, importSamples, importDetectors);
                    } // plate definitions are done
                }
            }
        }
        public bool IsDoseMeterDisabled()
        {
            // This is a case-insensitive substring test on the run description: "Test - Disable
            // DoseMeter" returns true, while a null or empty description returns false.
            return !string.IsNullOrEmpty(this.Description) && this.Description.ToUpper().Contains("DISABLE DOSEMETER");
        }

        /// <summary>
        /// Writes two blocks: a vertical plate block with five labelled fields, then the per-well
        /// block. It returns false only when the writer or the sample container is missing.
        /// </summary>
        public bool ExportDAPlateToCSVWriter(CSVReaderWriter csvWriter, bool exportSamples, bool exportDetectors)
        {
            if (csvWriter == null)
            {
                return false;
            }

            if (sampleContainer == null)
            {
                return false;
            }

            string fileFormatIdentifier = "VelnoRia Digital Array Format V1.0";

            // transfer data
            {
                CSVReaderBlock block = new CSVReaderBlock();
                block.DataLayout = Layout.Vertical;

                block.NumberOfHeaders = 1;
                block.HeaderIndex = 0;
                // In vertical layout each header is a row, so there are five rows with the value
                // in a single data column. The header order matches the fields that
                // ImportDAPlateFromCSVReader checks for.
                block.NumberDataRows = 5;
                block.NumberDataColumns = 1;

                block.SetHeaderItem(0, 0, "File Format");
                block.SetHeaderItem(1, 0, "DA Plate Name");
                block.SetHeaderItem(2, 0, "Barcode ID");
                block.SetHeaderItem(3, 0, "Description");
                block.SetHeaderItem(4, 0, "Plate Type");

                block.SetDataItem("File Format", 0, fileFormatIdentifier);
                block.SetDataItem("DA Plate Name", 0, sampleContainer.Name);
                block.SetDataItem("barcode id", 0, sampleContainer.Barcode);
                block.SetDataItem("Description", 0, sampleContainer.Description);
                // Inlet dispensing is written as "Inlets", which the import maps back to FICC. SBS
                // plates are written by format name, for example "SBS96".
                if (sampleContainer.ContainerType == eContainerType.FICC)
                {
                    block.SetDataItem("Plate Type", 0, "Inlets");
                }
                else
                {
                    block.SetDataItem("Plate Type", 0, sampleContainer.ContainerFormat.ToString());
                }
                csvWriter.AddBlock(block);
            }

            // export inlet data
            {
                // A null inlet block, which happens when there is no detector container, is simply
                // left out. The method still reports success.
                CSVReaderBlock inletBlock = CreateDAInletDefinition(exportSamples, exportDetectors);
                if (inletBlock != null)
                {
                    csvWriter.AddBlock(inletBlock);
                }
            }
            return true;
        }

        /// <summary>
        /// Applies an assay block to the existing reagent mixes. Each row names one mix and its
        /// first two reagents, which are the two alleles.
        /// </summary>
        bool ProcessSNPAssayDefinition(CSVReaderBlock block, bool bIsInletType)
        {
            if (block == null)
            {
                return false;
            }
            if (reagentContainer == null)
            {
                return false;
            }
            block.DataLayout = Layout.Horizontal;
            block.NumberOfHeaders = 1;

            GenoTypeAppData appData = this.ApplicationData as GenoTypeAppData;
            if (appData == null)
            {
                return false;
            }

            // Column headers come from the allele labels of the first two probe types plus "
            // Name". This needs a GenoTypeAppData and at least two probe types.
            string Allele1Column = appData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[0].Name) + " Name";
            string Allele2Column = appData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[1].Name) + " Name";
            // process data

            for (int rowI = 0; rowI < block.NumberDataRows; rowI++)
            {
                string wellLocationStr = "";
                string assayName = "";
                string allele1Name = "";
                string allele2Name = "";

                // update the row data

                if (block.GetDataItem("Well Location", rowI, ref wellLocationStr))
                {
                    int wellLocation = 0;
                    int curRow = 0;
                    int curColumn = 0;

                    // Inlet files give a 1-based inlet number, while plate files give a plate
                    // position that ParsePlatePosition splits into a row and a column. Rows that
                    // fail to parse are skipped.
                    if (bIsInletType == true)
                    {
                        try
                        {
                            wellLocation = Convert.ToInt32(wellLocationStr);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (Pelmemex.VelnoRia.Common.Utilities.ParsePlatePosition(wellLocationStr, ref curRow, ref curColumn) == false)
                            continue;
                    }
                    block.GetDataItem("Assay Name", rowI, ref assayName);
                    block.GetDataItem(Allele1Column, rowI, ref allele1Name);
                    block.GetDataItem(Allele2Column, rowI, ref allele2Name);

                    ReagentMix reagentMix = null;
                    // Lookup failures, such as an inlet number outside the mix array, skip the row
                    // instead of stopping the import.
                    try
                    {
                        if (bIsInletType == true)
                        {
                            reagentMix = reagentContainer.ReagentMixArray[wellLocation - 1];
                        }
                        else
                        {
                            reagentMix = reagentContainer.GetReagentMix(curColumn, curRow);// plate container starts from 1;
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    if (reagentMix != null)
                    {
                        reagentMix.Name = assayName;
                        // Assumes every mix holds at least two reagents, in the same order as the
                        // probe types that the column headers were built from.
                        reagentMix.ReagentArray[0].Name = allele1Name;
                        reagentMix.ReagentArray[1].Name = allele2Name;
                    }
                }
            }

            // Returns true once the block is valid, even if no row matched a mix.
            return true;
        }

        public bool ImportGenoTypingAssayPlateFromCSVReader(CSVReaderWriter csvReader)
        {
            bool ret = true;
            // The current container is set aside and the field cleared, so
            // importGenoTypingAssayPlate builds a fresh container.
            ReagentContainer oldReagentContainer = reagentContainer;
            reagentContainer = null;

            ret = importGenoTypingAssayPlate(csvReader);

            if (ret == true)
            {
                if (oldReagentContainer != null)
                {
                    // A successful import must leave reagentContainer set. The old plate mapping
                    // is carried over only when the container type and format are unchanged, since
                    // a mapping made for another plate format would not apply.
                    if (reagentContainer.ContainerType == oldReagentContainer.ContainerType 
                        && reagentContainer.ContainerFormat == oldReagentContainer.ContainerFormat)
                    {
                        reagentContainer.ToChipContainerMapping = oldReagentContainer.ToChipContainerMapping;
                    }
                }
            }
            else
            {
                // On failure the user is told through a message box, and the previous container is
                // put back so the run stays as it was.
                System.Windows.Forms.MessageBox.Show("Error in reading the selected file.", "File Import");
                reagentContainer = oldReagentContainer; // restore
            }

            return ret;
        }
    }


}
