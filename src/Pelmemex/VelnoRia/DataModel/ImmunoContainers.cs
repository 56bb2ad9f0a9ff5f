using System;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia.DataModel
{ 
    /// <summary>
    /// Base for immuno plate and chip containers; keeps one solution mix per well and an optional
    /// mapping to a chip.
    /// </summary>
    [Serializable]
    public class ImmunoContainer : ContainerBase
    {
        protected ImmunoComponentSolutionMix[] m_solutionMix = null;
        DispenseRecording m_dispenseReocrding = null;
        public DispenseRecording ToChipContainerMapping
        {
            get { return m_dispenseReocrding; }
            set { m_dispenseReocrding = value; }
          }

         /// <summary>
         /// Index is the 0-based well index produced by GetIndex, not a row or column number.
         /// </summary>
         public ImmunoComponentSolutionMix this[int index]
        {
            get
            {
                return m_solutionMix[index];
            }
            set
            {
                m_solutionMix[index] = value;
            }

        }

        public ImmunoContainer() 
        {

        }

        /// <summary>
        /// A FICC container always counts as associated; an SBS plate counts as associated only
        /// when a chip mapping is set. Any other container type gives false.
        /// </summary>
        public bool IsPlateAssociatedToChip()
        {
            bool bAssociated = false;

            if (this.ContainerType == eContainerType.FICC)
                return true;

            if (this.ToChipContainerMapping == null && this.ContainerType == eContainerType.SBSPlate)
                return false;
            if (this.ToChipContainerMapping != null && this.ContainerType == eContainerType.SBSPlate)
                return true;

            return bAssociated;
        }

        /// <summary>
        /// Looks only at unnamed mixes that are not source wells, and reports true on the first
        /// solution with a positive concentration.
        /// </summary>
        public bool IsThereSolutionAnnotatedWithConcentration()
        {
            int ii;

            // Assumes m_solutionMix and every entry in it are non-null, which the derived
            // constructors ensure by filling every well.
            foreach (ImmunoComponentSolutionMix mix in m_solutionMix)
            {
                 if ((string.IsNullOrEmpty(mix.Name)) &&
                    (mix.ImmunoSolutionMixType != eImmunoComponentType.SourceWell))
                {
                    ii = mix.Solutions.Count;
                    if (ii > 0)
                    {
                        foreach (ImmunoComponentSolution sol in mix.Solutions)
                        {
                            if (sol.Concentration > 0)
                                return true;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Base versions return -1 and null so that a container type without well indexing reports
        /// no wells.
        /// </summary>
        public virtual int GetIndex(int col_index, int row_index)
        {
            return -1;
        }

        public virtual ImmunoComponentSolutionMix GetImmunoComponentSolutionMix(int col_index, int row_index)
        {
            return null;
        }
    }

    /// <summary>
    /// containter that uses row/colum indexing methods to locate some datat object
    /// Used for some reagent solutions and for SBS plates
    ///     Example: 96 well plate with 12 columns and 8 rows
    ///     well A12 would have objArray[11];
    ///     well H1 would have objArray[84];
    /// </summary>
    [Serializable]
    public class ImmunoRowsContainer : ImmunoContainer
    {
        /// <summary>
        /// Defaults to a 96-well SBS plate of 8 rows by 12 columns, indexed row by row, with an
        /// empty mix in every well.
        /// </summary>
        public ImmunoRowsContainer()
        {
            ContainerType = eContainerType.SBSPlate;
            ContainerFormat = eContainerFormat.SBS96;
            FirstInletLocation = "A01";

            iNumberOfColumns = 12;
            iNumberOfRows = 8;
            iNumberOfWells = 96;

            IndexedMethod = eIndexedMethod.RowByRow;

            m_solutionMix = new ImmunoComponentSolutionMix[iNumberOfWells];

            for (int ii = 0; ii < (iNumberOfWells); ii++)
            {
                m_solutionMix[ii] = new ImmunoComponentSolutionMix();
            }
        }

        /// <summary>
        /// SBS96 and SBS384 are matched explicitly; any other format is sized as 1536 wells (32
        /// rows by 48 columns).
        /// </summary>
        public ImmunoRowsContainer(eContainerFormat cformat, VelnoRiaApplications appType)
        {
            ContainerType = eContainerType.SBSPlate;
            ContainerFormat = cformat;
            FirstInletLocation = "A01";

            if (cformat == eContainerFormat.SBS96)
            {
                iNumberOfColumns = 12;
                iNumberOfRows = 8;
                iNumberOfWells = 96;
                ContainerTypeName = "96 Wellplate";
            }
            else if (cformat == eContainerFormat.SBS384)
            {
                iNumberOfColumns = 24;
                iNumberOfRows = 16;
                iNumberOfWells = 384;
                ContainerTypeName = "384 Wellplate";
            }
            else
            {
                iNumberOfColumns = 48;
                iNumberOfRows = 32;
                iNumberOfWells = 1536;
                ContainerTypeName = "1536 Wellplate";
            }

            IndexedMethod = eIndexedMethod.RowByRow;

            m_solutionMix = new ImmunoComponentSolutionMix[iNumberOfWells];

            for (int ii = 0; ii < (iNumberOfWells); ii++)
            {
                m_solutionMix[ii] = new ImmunoComponentSolutionMix();
            }
        }

        /// <summary>
        /// Copies only the layout of the sample container; the well contents start empty and are
        /// not copied from the source.
        /// </summary>
        public ImmunoRowsContainer(SampleContainer source, VelnoRiaApplications appType)
        {
            if (source.ContainerTypeName != null)
                ContainerTypeName = String.Copy(source.ContainerTypeName);
            else
                ContainerTypeName = null;

            ContainerType = source.ContainerType;
            ContainerFormat = source.ContainerFormat;

            if (source.FirstInletLocation != null)
               FirstInletLocation = String.Copy(source.FirstInletLocation);
            else
               FirstInletLocation = null;

            iNumberOfColumns = source.iNumberOfColumns;
            iNumberOfRows = source.iNumberOfRows;
            iNumberOfWells = source.iNumberOfWells;

            IndexedMethod = source.IndexedMethod;

            m_solutionMix = new ImmunoComponentSolutionMix[iNumberOfWells];

            for (int ii = 0; ii < (iNumberOfWells); ii++)
            {
                m_solutionMix[ii] = new ImmunoComponentSolutionMix();
            }
        }

        /// <summary>
        /// This method returns the solution mix at a given well location.
        /// </summary>
        /// <param name="col_index"></param>
        /// <param name="row_index"></param>
        /// <returns></returns>
        public override ImmunoComponentSolutionMix GetImmunoComponentSolutionMix(int col_index, int row_index)
        {
            ImmunoComponentSolutionMix immunoMix = null;

            if (m_solutionMix == null)
                return null;

 
            // GetIndex does not check bounds, so the index range test here is what keeps
            // out-of-range wells from throwing.
            int iWellIndex = GetIndex(col_index, row_index); 
            if ((iWellIndex != -1) && (iWellIndex >= 0) && (iWellIndex < iNumberOfWells))
            {
                immunoMix = m_solutionMix[iWellIndex];
            }

            return immunoMix;
        }

        /// <summary>
        /// This method computes the index of the immuno component given the well location.
        /// </summary>
        /// <param name="col_index">The 1-based column index</param>
        /// <param name="row_index">The 1-based row index</param>
        /// <returns>The 0-based index</returns>
        public override int GetIndex(int col_index, int row_index)
        {
            int immunoSolutionIndex = -1;


            if (this.IndexedMethod == eIndexedMethod.RowByRow)
            {
                // Row by row, e.g. a 96-well plate with column 12 and row 1 gives (0 * 12) + 11 =
                // 11, and column 1 with row 8 gives 7 * 12 + 0 = 84.
                immunoSolutionIndex = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                // Column by column, e.g. a 96-well plate with column 2 and row 3 gives 1 * 8 + 2 =
                // 10.
                immunoSolutionIndex = (col_index - 1) * iNumberOfRows + (row_index - 1);
            }

            return immunoSolutionIndex;

        }

        /// <summary>
        /// This method checks the content established in the container is still valid.
        /// If the coverslip or chip is disassociated from container, the containter is considered invalid.
        /// If the containter contains invalid sample, the containter is considered invalid.
        /// </summary>
        /// <returns></returns>
        public override bool IsContentDefined()
        {
            bool bDefined = false;

            // If the array length does not match the well count, the content is treated as
            // undefined whatever the container type.
            if (m_solutionMix == null || m_solutionMix.Length != iNumberOfWells)
                return false;

            if (this.ContainerType == eContainerType.FICC)
            {
                bDefined = true;
                for (int ii = 0; ii < m_solutionMix.Length; ii++)
                {
                    if (m_solutionMix[ii] == null)
                    {
                        bDefined = false;
                        break;
                    }
                }
            }
            else
            {
                // A plate is defined only when a mapping with a well map list is present; an empty
                // list still counts as defined.
                if (this.ToChipContainerMapping != null &&
                   this.ToChipContainerMapping.WellMaps != null)
                {
                    bDefined = true;
                    for (int ii = 0; ii < this.ToChipContainerMapping.WellMaps.Count; ii++)
                    {
                        WellMap wellMap = this.ToChipContainerMapping.WellMaps[ii] as WellMap;
                        if (wellMap == null)
                        {
                            bDefined = false;
                            break;
                        }
                    }
                }
            }

            return bDefined;
        }

        /// <summary>
        /// This method checks whether the well is used.
        /// If the container type is plate, a well is used only if it is a mapping source.
        /// The well that is not mapped is not used.
        /// If the container type is FICC, every well is used.
        /// </summary>
        /// <param name="colIndex">The 1-based column index</param>
        /// <param name="rowIndex">The 1-based row index</param>
        /// <returns></returns>
        public override bool IsWellUsed(int colIndex, int rowIndex)
        {
            bool bUsed = false;

            if (this.ContainerType == eContainerType.FICC)
            {
                return true;
            }
            else 
            {
                if (this.ToChipContainerMapping == null)
                    return false;

                // Assumes WellMaps is non-null whenever a mapping is set.
                for (int ii = 0; ii < this.ToChipContainerMapping.WellMaps.Count; ii++)
                {
                    WellMap srcWellMap = this.ToChipContainerMapping.WellMaps[ii] as WellMap;
                    if (srcWellMap != null)
                    {
                        // Compares against 1-based column and row indexes, matching the caller's
                        // coordinates.
                        if (srcWellMap.SourceWell.ColumnIndex == colIndex && 
                            srcWellMap.SourceWell.RowNumericIndex == rowIndex)
                        {
                            bUsed = true;
                            break;
                        }
                    }
                }
            }

            return bUsed;
        }

        /// <summary>
        /// Gets the container row labels
        /// </summary>
        /// <returns>A string array representing the container row labels</returns>
        public override string[] GetRowLabels()
        {
            // Returns null only when both the row count is below 1 and FirstInletLocation is null;
            // with zero rows and an inlet set, an empty array is returned.
            if (iNumberOfRows < 1 && this.FirstInletLocation == null)
                return null;

            string[] labels = new string[this.iNumberOfRows];
            if (this.ContainerType == eContainerType.FICC)
            {
                for (int ii = 0; ii < this.iNumberOfRows; ii++)
                {
                    // FICC rows are labelled by the well numbers they span, e.g. with 12 columns,
                    // row index 1 gives "13,...,24".
                    int first = this.iNumberOfColumns * ii + 1;
                    int last = this.iNumberOfColumns * (ii + 1);
                    if (first == last)
                    {
                        labels[ii] = first.ToString();
                    }
                    else
                    {
                        labels[ii] = first.ToString() + ",...," + last.ToString();
                    }
                }
            }
            else
            {
                for (int ii = 0; ii < this.iNumberOfRows; ii++)
                {
                    // Plate rows are lettered from 'A'; past 26 rows the labels continue with the
                    // characters after 'Z'.
                    int ascii = Convert.ToInt32('A') + ii;
                    char ch = Convert.ToChar(ascii);
                    labels[ii] = ch.ToString();
                }
            }

            return labels;
        }

        /// <summary>
        /// Gets the container column labels
        /// </summary>
        /// <returns>A string array representing the container column labels</returns>
        public override string[] GetColumnLabels()
        {
            // Columns are always numbered from 1 upward, for FICC as well as plates.
            if (iNumberOfColumns < 1 && this.FirstInletLocation == null)
                return null;

            string[] labels = new string[this.iNumberOfColumns];

           for (int ii = 1; ii <= this.iNumberOfColumns; ii++)
                {
                    labels[ii - 1] = ii.ToString();
                }

            return labels;
        }
    }


    /// <summary>
    /// Container class for the reagent areas.
    /// Wells are located according to the container's IndexedMethod.
    /// </summary>
    [Serializable]
    public class ImmunoColumnsContainer : ImmunoContainer
    {
        /// <summary>
        /// The wells are filled twice; the second loop replaces the mixes made by the first.
        /// </summary>
        public ImmunoColumnsContainer()
        {
            ContainerType = eContainerType.SBSPlate;
            ContainerFormat = eContainerFormat.SBS96;
            FirstInletLocation = "A01";

            iNumberOfColumns = 12;
            iNumberOfRows = 8;
            iNumberOfWells = 96;

            IndexedMethod = eIndexedMethod.RowByRow;

            m_solutionMix = new ImmunoComponentSolutionMix[iNumberOfWells];

            for (int ii = 0; ii < (iNumberOfWells); ii++)
            {
                m_solutionMix[ii] = new ImmunoComponentSolutionMix();
            }

             for (int ii = 0; ii < (iNumberOfWells); ii++)
            {
                m_solutionMix[ii] = new ImmunoComponentSolutionMix();
            }
       }

         /// <summary>
         /// Layout matches ImmunoRowsContainer: any format other than SBS96 or SBS384 gets 1536
         /// wells.
         /// </summary>
         public ImmunoColumnsContainer(eContainerFormat cformat, VelnoRiaApplications appType)
        {
            ContainerType = eContainerType.SBSPlate;
            ContainerFormat = cformat;
            FirstInletLocation = "A01";

            if (cformat == eContainerFormat.SBS96)
            {
                iNumberOfColumns = 12;
                iNumberOfRows = 8;
                iNumberOfWells = 96;
                ContainerTypeName = "96 Wellplate";
            }
            else if (cformat == eContainerFormat.SBS384)
            {
                iNumberOfColumns = 24;
                iNumberOfRows = 16;
                iNumberOfWells = 384;
                ContainerTypeName = "384 Wellplate";
            }
            else
            {
                iNumberOfColumns = 48;
                iNumberOfRows = 32;
                iNumberOfWells = 1536;
                ContainerTypeName = "1536 Wellplate";
            }

            IndexedMethod = eIndexedMethod.RowByRow;

            m_solutionMix = new ImmunoComponentSolutionMix[iNumberOfWells];

            for (int ii = 0; ii < (iNumberOfWells); ii++)
            {
                m_solutionMix[ii] = new ImmunoComponentSolutionMix();
            }
       }

        /// <summary>
        /// Copies only the layout of the reagent container; the well contents start empty.
        /// </summary>
        public ImmunoColumnsContainer(ReagentContainer source, VelnoRiaApplications appType)
        {
            if (source.ContainerTypeName != null)
                ContainerTypeName = String.Copy(source.ContainerTypeName);
            else
                ContainerTypeName = null;

            ContainerType = source.ContainerType;
            ContainerFormat = source.ContainerFormat;

            if (source.FirstInletLocation != null)
               FirstInletLocation = String.Copy(source.FirstInletLocation);
            else
               FirstInletLocation = null;

            iNumberOfColumns = source.iNumberOfColumns;
            iNumberOfRows = source.iNumberOfRows;
            iNumberOfWells = source.iNumberOfWells;

            IndexedMethod = source.IndexedMethod;

            m_solutionMix = new ImmunoComponentSolutionMix[iNumberOfWells];

            for (int ii = 0; ii < (iNumberOfWells); ii++)
            {
                m_solutionMix[ii] = new ImmunoComponentSolutionMix();
            }

        }

        /// <summary>
        /// This method computes the index of the immuno component given the well location.
        /// </summary>
        /// <param name="col_index">The 1-based column index</param>
        /// <param name="row_index">The 1-based row index</param>
        /// <returns>The 0-based index</returns>
        public override int GetIndex(int col_index, int row_index)
        {
            int immunoSolutionIndex = -1;


            if (this.IndexedMethod == eIndexedMethod.RowByRow)
            {
                immunoSolutionIndex = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                immunoSolutionIndex = (col_index - 1) * iNumberOfRows + (row_index - 1);
            }

             return immunoSolutionIndex;

        }

         /// <summary>
        /// This method returns the solution mix at a given well location.
        /// </summary>
        /// <param name="col_index"></param>
        /// <param name="row_index"></param>
        /// <returns></returns>
        public override ImmunoComponentSolutionMix GetImmunoComponentSolutionMix(int col_index, int row_index)
        {
            ImmunoComponentSolutionMix immunoMix = null;

            if (m_solutionMix == null)
                return null;

             int iWellIndex = GetIndex(col_index, row_index); 
            // GetIndex does no bounds check, so this range test stops an out-of-range well from
            // throwing.
            if (iWellIndex >= 0 && iWellIndex < iNumberOfWells)
            {
                immunoMix = m_solutionMix[iWellIndex];
            }

            return immunoMix;
        }

        /// <summary>
        /// This method checks the content established in the container is still valid.
        /// If the coverslip or chip is disassociated from container, the containter is considered invalid.
        /// If the containter contains invalid sample, the containter is considered invalid.
        /// </summary>
        /// <returns></returns>
        public override bool IsContentDefined()
        {
            bool bDefined = false;

            if (m_solutionMix == null || m_solutionMix.Length != iNumberOfWells)
                return false;

            if (this.ContainerType == eContainerType.FICC)
            {
                bDefined = true;
                for (int ii = 0; ii < m_solutionMix.Length; ii++)
                {
                    if (m_solutionMix[ii] == null)
                    {
                        bDefined = false;
                        break;
                    }
                }
            }
            else
            {
                if (this.ToChipContainerMapping != null &&
                   this.ToChipContainerMapping.WellMaps != null)
                {
                    bDefined = true;
                    for (int ii = 0; ii < this.ToChipContainerMapping.WellMaps.Count; ii++)
                    {
                        WellMap wellMap = this.ToChipContainerMapping.WellMaps[ii] as WellMap;
                        if (wellMap == null)
                        {
                            bDefined = false;
                            break;
                        }
                    }
                }
            }

            return bDefined;
        }

        /// <summary>
        /// This method checks whether the well is used.
        /// If the container type is plate, a well is used only if it is a mapping source.
        /// The well that is not mapped is not used.
        /// If the container type is FICC, the wells in columns 1-3 of rows 7-9 and the well in column 3 of row 16 are not used.
        /// </summary>
        /// <param name="colIndex">The 1-based column index</param>
        /// <param name="rowIndex">The 1-based row index</param>
        /// <returns></returns>
        public override bool IsWellUsed(int colIndex, int rowIndex)
        {
            bool bUsed = false;

            if (this.ContainerType == eContainerType.FICC)
            {
                // On a FICC the wells in columns 1 to 3 of rows 7 to 9, and the well in column 3
                // of row 16, are reported unused; every other well is used.
                if (colIndex == 1 || colIndex == 2 || colIndex == 3)
                {
                    if (rowIndex == 7 || rowIndex == 8 || rowIndex == 9)
                        return false;
                }
                if ((colIndex == 3) && rowIndex == 16)
                    return false;

                return true;
            }
            else
            {
                if (this.ToChipContainerMapping == null)
                    return false;

                for (int ii = 0; ii < this.ToChipContainerMapping.WellMaps.Count; ii++)
                {
                    WellMap srcWellMap = this.ToChipContainerMapping.WellMaps[ii] as WellMap;
                    if (srcWellMap != null)
                    {
                        if (srcWellMap.SourceWell.ColumnIndex == colIndex &&
                            srcWellMap.SourceWell.RowNumericIndex == rowIndex)
                        {
                            bUsed = true;
                            break;
                        }
                    }
                }
            }

            return bUsed;
        }

        /// <summary>
        /// Gets the container column labels
        /// </summary>
        /// <returns>A string array representing the container column labels</returns>
        public override string[] GetColumnLabels()
        {
            if (iNumberOfColumns < 1 && this.FirstInletLocation == null)
                return null;

            string[] labels = new string[this.iNumberOfColumns];

            if (this.ContainerType == eContainerType.FICC)
            {
                for (int ii = 1; ii <= this.iNumberOfColumns; ii++)
                {
                    // FICC columns are numbered after an offset of one full column count, e.g. 12
                    // columns are labelled 13 to 24.
                    labels[ii - 1] = (ii + this.iNumberOfColumns).ToString();
                }
            }
            else
            {
                for (int ii = 1; ii <= this.iNumberOfColumns; ii++)
                {
                    labels[ii - 1] = ii.ToString();
                }
            }

            return labels;
        }

        /// <summary>
        /// Gets the container row labels
        /// </summary>
        /// <returns>A string array representing the container row labels</returns>
        public override string[] GetRowLabels()
        {
            if (iNumberOfRows < 1 && this.FirstInletLocation == null)
                return null;

            string[] labels = new string[this.iNumberOfRows];
            if (ContainerType == eContainerType.FICC)
            {
                for (int ii = 0; ii < this.iNumberOfRows; ii++)
                {
                    int first = this.iNumberOfColumns * ii + 1;
                    int last = this.iNumberOfColumns * (ii + 1);
                    if (first == last)
                    {
                        labels[ii] = first.ToString();
                    }
                    else
                    {
                        labels[ii] = first.ToString() + ",...," + last.ToString();
                    }
                }
            }
            else
            {
                for (int ii = 0; ii < this.iNumberOfRows; ii++)
                {
                    int ascii = Convert.ToInt32('A') + ii;
                    char ch = Convert.ToChar(ascii);
                    labels[ii] = ch.ToString();
                }
            }

            return labels;
        }

    }

}
