/*
 * A container of reagent mixes arranged as rows and columns. 1-based column and row positions map
 * to a flat ReagentMixArray index, counted either row by row or column by column. FICC containers
 * address mixes directly and treat every well as used. Other containers depend on
 * ToChipContainerMapping, whose well maps decide which wells are used and which chip inlet a well
 * feeds. The virtual refresh, update and init members return false or do nothing in this class.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ReagentContainer : ContainerBase, IParameterStore
    {
        public ReagentMix[] ReagentMixArray;
        public DispenseRecording ToChipContainerMapping;
        public object ReagentMixMap;

        #region IParameterStore Members
        /// <summary>
        /// OptionalField lets data serialized without this field still deserialize, and parameters
        /// is then null.
        /// </summary>
        [OptionalField]
        private ParameterCollection parameters;

        public ParameterCollection Params
        {
            set { parameters = value; }
            get { return parameters; }
        }
        #endregion

        /// <summary>
        /// The mix array must exist and have exactly iNumberOfWells entries. For FICC, every entry
        /// must also be non-null. For other types, only the well maps are checked: every entry must
        /// be a WellMap, and an empty list counts as defined. A missing mapping or WellMaps list
        /// gives false.
        /// </summary>
        public override bool IsContentDefined()
        {
            bool bResult = false;

            if (this.ReagentMixArray == null || (this.ReagentMixArray.Length != this.iNumberOfWells)) return false;

            if(this.ContainerType == eContainerType.FICC)
            {
                bResult = true;
                for (int i = 0; i < this.ReagentMixArray.Length; i++)
                {
                    if (this.ReagentMixArray[i] == null)
                    {
                        bResult = false;
                        break;
                    }
                }
            }
            else
            {
                if (this.ToChipContainerMapping!=null && this.ToChipContainerMapping.WellMaps != null)
                {
                    bResult = true;
                    for (int i = 0; i < this.ToChipContainerMapping.WellMaps.Count;i++)
                    {
                        WellMap map = this.ToChipContainerMapping.WellMaps[i] as WellMap;
                        if (map == null)
                        {
                            bResult = false;
                            break;
                        }
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// For FICC the index is computed with no range check. RowByRow with 12 columns puts column
        /// 3, row 2 at 1*12+2 = 14; column-wise with 8 rows gives 2*8+1 = 17. For other types the
        /// chip well comes from the mapping. The result is -1 when there is no mapping or no target
        /// well.
        /// </summary>
        public int GetReagentInletIndex(int columnOrder, int rowOrder)
        {
            int iIndex = -1;
            if (this.ContainerType == eContainerType.FICC)
            {
                if(this.IndexedMethod==eIndexedMethod.RowByRow)
                    iIndex = (rowOrder - 1)* this.iNumberOfColumns +(columnOrder-1);
                else
                    iIndex = (columnOrder - 1) * this.iNumberOfRows + (rowOrder - 1);
            }
            else
            {
                if (this.ToChipContainerMapping == null) return iIndex;

                int targetIndex=0, sourceIndex=0;
                // Row is passed before column here, the reverse of this method's own parameter
                // order.
                this.ToChipContainerMapping.GetTargetFromSourceWellMapLookup(rowOrder, columnOrder, ref targetIndex, ref sourceIndex);
                ContainerWell tcw = this.ToChipContainerMapping.GetTargetWell(targetIndex, sourceIndex);
                
                if(tcw!=null)
                {
                    return tcw.Index - 1;   //IFC index starts at 0, thus needs to be changed from 1 to 0 based.
                }
            }

            return iIndex;

        }

        /// <summary>
        /// Uses the same flat-index formula as GetReagentMix, whatever the container type. Returns
        /// null when the mix array is empty, the position falls outside iNumberOfWells, the slot is
        /// empty, or no reagent has the given probe type name.
        /// </summary>
        public Reagent GetReagent(int col_index, int row_index, string probeTypeName)
        {
            ReagentMix aReagentMix = null;

            if (ReagentMixArray == null || ReagentMixArray.Length < 1)
                return null;

            int wellIndex = -1;
            if (this.IndexedMethod == eIndexedMethod.RowByRow)
            {
                wellIndex = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                wellIndex = (col_index-1)* this.iNumberOfRows + (row_index - 1);
            }

            if (wellIndex >= 0 && wellIndex < this.iNumberOfWells)
            {
                aReagentMix = this.ReagentMixArray[wellIndex];
            }


            Reagent r = null;
            if (aReagentMix != null && aReagentMix.ReagentArray != null)
            {
                for (int i = 0; i < aReagentMix.ReagentArray.Length; i++)
                {
                    if (aReagentMix.ReagentArray[i].GetProbeTypeName() == probeTypeName)
                    {
                        r = aReagentMix.ReagentArray[i];
                        break;
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Returns null for an empty array, a position outside the well count, or an empty slot.
        /// Column comes before row in the arguments.
        /// </summary>
        public ReagentMix GetReagentMix(int col_index, int row_index)
        {
            ReagentMix aReagentMix = null;

            if (ReagentMixArray == null || ReagentMixArray.Length < 1)
                return null;

            int wellIndex = -1;
            if (this.IndexedMethod == eIndexedMethod.RowByRow)
            {
                wellIndex = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                wellIndex = (col_index - 1) * this.iNumberOfRows + (row_index - 1);
            }

            if (wellIndex >= 0 && wellIndex < this.iNumberOfWells)
            {
                aReagentMix = this.ReagentMixArray[wellIndex];
            }

            return aReagentMix;
        }

        /// <summary>
        /// FICC is always associated with a chip. An SBSPlate is associated exactly when it has a
        /// mapping. Any other container type gives false.
        /// </summary>
        public bool IsPlateAssociatedToChip()
        {
            bool bResult = false;

            if (this.ContainerType == eContainerType.FICC)
            {
                return true;
            }
            if (this.ToChipContainerMapping == null && this.ContainerType == eContainerType.SBSPlate)
            {
                return false;
            }
            if (this.ToChipContainerMapping != null && this.ContainerType == eContainerType.SBSPlate)
            {
                return true;

            }

            return bResult;
        }



        /// <summary>
        /// FICC counts every well as used. Otherwise a well is used only when some WellMap's source
        /// well has this column index and numeric row index. A null mapping means no well is used.
        /// </summary>
        public override bool IsWellUsed(int colIndex, int rowIndex)
        {
            bool bResult = false;
            if (this.ContainerType == eContainerType.FICC)
            {
                return true;
            }
            if (this.ToChipContainerMapping ==null)
            {
                return false;
            }

            for (int i = 0; i < this.ToChipContainerMapping.WellMaps.Count; i++)
            {
                WellMap wMap = this.ToChipContainerMapping.WellMaps[i] as WellMap;
                if(wMap!=null)
                {
                    if (wMap.SourceWell.ColumnIndex == colIndex && wMap.SourceWell.RowNumericIndex == rowIndex)
                    {
                        bResult = true;
                        break;
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Scans every 1-based position row by row and returns at the first reagent of the given
        /// probe type whose type name equals szReagentType. For a Detector that is the
        /// eDetectorType name, such as Test.
        /// </summary>
        public virtual bool IsReagentTypeUsed(string szReagentType, string probeTypeName)
        {
            for (int i = 1; i <= this.iNumberOfRows;i++ )
            {
                for (int j = 1; j <= this.iNumberOfColumns; j++)
                {
                    Reagent r = this.GetReagent(j, i, probeTypeName);
                    if(r != null && r.GetTypeName()== szReagentType)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //Need to override method
        public virtual bool RefreshReferenceContents()
        {
            return false;
        }

        public virtual bool RefreshReferenceContents(string ProbeTypeName)
        {
            return false;
        }

        //We need to override this method at DataCollectionContainer class because some wells are used as Blank reagent in DataCollection
        public virtual bool IsReagentPlateDefinitionCompleted()
        {
            bool bCompleted = true;
            // An SBSPlate without a mapping is never complete. Another non-FICC type without a
            // mapping has no used wells, so it counts as complete.
            if (this.ContainerType == eContainerType.SBSPlate && ToChipContainerMapping == null) return false;
            // Both loops test bCompleted, so the scan stops once any used well fails. The continue
            // on an empty mix relies on this to end the loops.
            for (int rowLoop = 1; (rowLoop <= this.iNumberOfRows) & (bCompleted != false); rowLoop++)
            {
                int row_index = rowLoop;

                for (int colLoop = 1; (colLoop <= this.iNumberOfColumns) & (bCompleted != false); colLoop++)
                {
                    int col_index = colLoop;
                    if (this.IsWellUsed(col_index, row_index))
                    {
                        // A used well whose mix or reagent array is null is not defined.
                        ReagentMix rMix = this.GetReagentMix(col_index, row_index);
                        if (rMix == null || rMix.ReagentArray == null) { bCompleted = false; continue; }
                        for (int j = 0; j < rMix.ReagentArray.Length; j++)
                        {
                            // IsReagentMixDefined checks the whole mix, so repeating it per
                            // reagent gives the same result. An empty reagent array leaves
                            // bCompleted true.
                            if (!rMix.IsReagentMixDefined()) bCompleted = false;
                        }
                    }
                }
            }

            return bCompleted;
        }

        public virtual bool UpdateDataType(ArrayList changedLocs, string probeTypeName)
        {
            return false;
        }

        public virtual void InitReagents(object objInfo)
        {
        }
        public virtual void UpdateProbeTypes(object objInfo)
        {
        }
    }
}
