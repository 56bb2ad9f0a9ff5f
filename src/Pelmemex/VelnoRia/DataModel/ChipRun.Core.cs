/*
 * Holds the chip run's saved state and converts a chamber at image column x and row y into
 * chip-definition coordinates by undoing the camera rotation. It then finds the block holding that
 * chamber and reads its sample and reagent inlets from that block's mappings. Those inlets select
 * a Sample or ReagentMix: in FICC containers directly by 1-based position, in plate containers
 * through a dispense recording's well lookup. The class also builds new sample, reagent and immuno
 * containers, laid out either from the chip definition or as a standard SBS plate. Most
 * bool-returning lookups report failure with false and leave -1 or 0 in their outputs.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// The core of the chip run: its stored data and the chamber addressing the other parts build on.
    /// Image coordinates (x, y) are chamber columns and rows of the camera image; the chip
    /// definition's coordinates are those rotated back by the camera rotation.
    /// </summary>
    [Serializable]
    public partial class ChipRun : Element, IParameterStore
    {
        public const string GeneExpressionAppName = "Gene Expression";
        public const string SNPAppName = "SNP Genotyping";
        public const string DIDAppName = "Digital PCR";
        public const string ImmunoAssayAppName = "Immuno Assay";
        public const string MeltingCurveAppName = "Melting Curve";
        public const string ThermalOnlyName = "Thermal Only";

        /// <summary>
        /// Supplies the block grid, chambers per block and per-block inlet mappings that all
        /// chamber addressing reads; the null-checked lookups return false or 0 when it is missing.
        /// </summary>
        public ChipDefinition chipDefinition;
        public ProbeType[] probeTypeArray;
        public Dye PassiveReferenceDye;
        public SampleContainer sampleContainer;
        public ReagentContainer reagentContainer;
        private ImmunoRowsContainer immunoRowsContainer;
        private ImmunoColumnsContainer immunoColumnsContainer;
        public ArrayList ImageDataArrayList;
        public int iNumOfImageData;
        public VelnoRiaApplications ApplicationType;
        /// <summary>
        /// Typed per application; CompositeChipRun only reads it when it is a GenoTypeAppData.
        /// </summary>
        public object ApplicationData;
        /// <summary>
        /// Its ImageRotationRelatedToChipDefinition drives every image-to-chip conversion; a null
        /// camera counts as no rotation in GetRotationDegrees.
        /// </summary>
        public CameraBase CCDCamera;
        public ProtocolModelTemplate ModelProtocol;
        public string SystemID;
        public string ThermoCyclerID;
        public string AcqVersion;
        public string AcqBuild;
        private DateTime startTime;
        private DateTime endTime;
        public bool IsSampleContentModifiedForAnalysis;
        public bool IsReagentContentModifiedForAnalysis;
        public bool IsQualityCallContentModifiedForAnalysis;
        public ChipRun secondaryAnalysisChipRun;

        /// <summary>
        /// The NonSerialized members below are per-session state; after deserialization they hold
        /// their type defaults (null, false) until set again.
        /// </summary>
        [NonSerialized]
        public string Filename;
        [NonSerialized]
        public string DataPath;
        [NonSerialized]
        public bool IsReadOnly;
        [NonSerialized]
        public UniformityNormalization UniformityNormalization;
        [NonSerialized]
        private bool m_bModified;
        [NonSerialized]
        private FileStream streamFileLock;
        [NonSerialized]
        private ChipAssaysIterator chipAssaysIterator;

        #region IParameterStore Members
        /// <summary>
        /// OptionalField lets a serialized run that lacks this field still load, leaving parameters
        /// null, so Params can return null.
        /// </summary>
        [OptionalField]
        private ParameterCollection parameters;

        public ParameterCollection Params
        {
            set { parameters = value; }
            get { return parameters; }
        }
        #endregion

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public ImmunoRowsContainer ImmunoRowsContainer
        {
            get { return immunoRowsContainer; }
            set { immunoRowsContainer = value; }
        }

        public ImmunoColumnsContainer ImmunoColumnsContainer
        {
            get { return immunoColumnsContainer; }
            set { immunoColumnsContainer = value; }
        }

        public CompositeChipRunData CompositeChipRun
        {
            get
            {
                // Only genotyping application data carries a composite run; any other type, or no
                // application data, yields null.
                GenoTypeAppData appData = ApplicationData as GenoTypeAppData;
                return appData == null ? null : appData.CompositeChipRun;
            }
        }

        public ChipAssaysIterator ChipAssaysIterator
        {
            get
            {
                // Built on first access and cached; because the field is NonSerialized, a loaded
                // run creates a new iterator the first time it is asked for.
                if (chipAssaysIterator == null)
                    chipAssaysIterator = new ChipAssaysIterator(this);
                return chipAssaysIterator;
            }
        }

        /// <summary>
        /// Keeps one copy of the chip run file as it was first opened, next to it as "*.bak".
        /// </summary>
        public void CreateSchemaBackup()
        {
            // Read-only runs, runs with no file name, and files that don't exist get no backup.
            if (IsReadOnly || string.IsNullOrEmpty(Filename) || !File.Exists(Filename))
                return;
            string backup = Filename + ".bak";
            try
            {
                // An existing backup is never overwritten, so it keeps the first copy made; IO and
                // permission failures during the copy are swallowed, so this method does not throw
                // for them.
                if (!File.Exists(backup))
                    File.Copy(Filename, backup);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        #region Chamber addressing

        private int GetRotationDegrees()
        {
            // Rounds to the nearest whole degree for a non-negative angle, then wraps into 0..359:
            // 269.6 gives 270, and 359.7 gives 360 % 360 = 0.
            return CCDCamera == null ? 0 : (int)(CCDCamera.ImageRotationRelatedToChipDefinition + 0.5) % 360;
        }

        public bool IsCameraRotated90or270Degrees()
        {
            int rotation = GetRotationDegrees();
            // Only exactly 90 and 270 swap the axes; any other rounded angle, such as 45, keeps
            // them.
            return rotation == 90 || rotation == 270;
        }

        public int GetBlockCount()
        {
            // A missing definition, chamber information or block array all count as zero blocks.
            if (chipDefinition == null || chipDefinition.CamberInformation == null || chipDefinition.CamberInformation.BlockInfoArray == null)
                return 0;
            return chipDefinition.CamberInformation.BlockInfoArray.Length;
        }

        /// <summary>
        /// Number of blocks along the image's x and y.
        /// </summary>
        public void GetBlockSize(ref int nx, ref int ny)
        {
            // Requires chipDefinition and its chamber information to be set. Counts come from the
            // chip's X and Y and are swapped for a quarter-turn camera.
            nx = chipDefinition.CamberInformation.NumOfBlocks.X;
            ny = chipDefinition.CamberInformation.NumOfBlocks.Y;
            if (IsCameraRotated90or270Degrees())
            {
                int temp = nx;
                nx = ny;
                ny = temp;
            }
        }

        /// <summary>
        /// Chamber rows and columns of the camera image.
        /// </summary>
        public bool GetImageChamberNumberRowsAndColumns(out int rows, out int columns)
        {
            rows = columns = 0;
            if (chipDefinition == null || chipDefinition.CamberInformation == null)
                return false;
            ChipDefinition.ChamberInfo ci = chipDefinition.CamberInformation;
            // Example: 2 by 1 blocks of 16 by 8 chambers give 32 columns and 8 rows; at 90 degrees
            // the image has 8 columns and 32 rows.
            columns = ci.NumOfChambersPerBlock.X * ci.NumOfBlocks.X;
            rows = ci.NumOfChambersPerBlock.Y * ci.NumOfBlocks.Y;
            if (IsCameraRotated90or270Degrees())
            {
                int temp = rows;
                rows = columns;
                columns = temp;
            }
            // Zero in either dimension counts as failure, although the computed counts are still
            // returned through the outputs.
            return rows > 0 && columns > 0;
        }

        /// <summary>
        /// Rotates image chamber (x, y) back to the chip definition's chamber column and row.
        /// </summary>
        private bool ImageToChipCoordinate(int x, int y, out int chipX, out int chipY)
        {
            chipX = chipY = -1;
            int rows, columns;
            if (!GetImageChamberNumberRowsAndColumns(out rows, out columns))
                return false;
            int nx = 0, ny = 0;
            // Rotating by the complementary angle undoes the camera rotation: an image taken at 90
            // degrees is rotated by 270. The image's own column and row counts are passed as the
            // grid size.
            return Utilities.RotateCoordinateIndex(x, y, columns, rows, (360 - GetRotationDegrees()) % 360,
                ref chipX, ref chipY, ref nx, ref ny);
        }

        private int FindBlock(int blockXIndex, int blockYIndex)
        {
            ChipDefinition.ChamberInfo.BlockInfo[] blocks = chipDefinition.CamberInformation.BlockInfoArray;
            // Linear scan for the block whose 1-based X and Y block indexes both match; a null
            // array or no match gives -1.
            for (int i = 0; blocks != null && i < blocks.Length; i++)
            {
                if (blocks[i].BlockXIndex == blockXIndex && blocks[i].BlockYIndex == blockYIndex)
                    return i;
            }
            return -1;
        }

        private static int PositionInBlock(ChipDefinition.ChamberInfo.eMappingMethod method, int xInBlock, int yInBlock)
        {
            // Column mapping uses the chamber's column inside the block, row mapping its row; any
            // other method puts every chamber at position 0.
            if (method == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                return xInBlock;
            if (method == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                return yInBlock;
            return 0;
        }

        /// <summary>
        /// For image chamber (x, y): the index into BlockInfoArray, and the chamber's positions in
        /// that block's sample mapping (inlet) and reagent mapping (chamber).
        /// </summary>
        public bool GetChamberIndex(int x, int y, out int block, out int inlet, out int chamber)
        {
            block = inlet = chamber = -1;
            int chipX, chipY;
            if (!ImageToChipCoordinate(x, y, out chipX, out chipY))
                return false;
            ChipDefinition.ChamberInfo ci = chipDefinition.CamberInformation;
            // Block indexes are 1-based. With 16 chambers per block along X, chip column 20 falls
            // in block column 20 / 16 + 1 = 2, at position 20 % 16 = 4 inside it.
            block = FindBlock(chipX / ci.NumOfChambersPerBlock.X + 1, chipY / ci.NumOfChambersPerBlock.Y + 1);
            if (block < 0)
                return false;
            ChipDefinition.ChamberInfo.BlockInfo info = ci.BlockInfoArray[block];
            int xInBlock = chipX % ci.NumOfChambersPerBlock.X;
            int yInBlock = chipY % ci.NumOfChambersPerBlock.Y;
            inlet = PositionInBlock(info.SampleToChamberMappingMethod, xInBlock, yInBlock);
            chamber = PositionInBlock(info.ReagentToChamberMappingMethod, xInBlock, yInBlock);
            // Succeeds only when both positions fall inside the block's mapping arrays;
            // ChamberImageIndexToInletIndex relies on this before it indexes those arrays.
            return info.SampeToChamberMapping != null && inlet < info.SampeToChamberMapping.Length
                && info.ReagentToChamberMapping != null && chamber < info.ReagentToChamberMapping.Length;
        }

        /// <summary>
        /// The 1-based sample and reagent inlets that feed image chamber (x, y). For "Primary"
        /// immuno inlets the reagent inlet follows the primary inlet numbering.
        /// </summary>
        public bool ChamberImageIndexToInletIndex(int x, int y, string szInletType, out int sampleInlet, out int reagentInlet)
        {
            sampleInlet = reagentInlet = -1;
            int block, inlet, chamber;
            if (!GetChamberIndex(x, y, out block, out inlet, out chamber))
                return false;
            ChipDefinition.ChamberInfo.BlockInfo info = chipDefinition.CamberInformation.BlockInfoArray[block];
            // The mapping entries are the inlet numbers themselves, read at the chamber's position
            // in the block.
            sampleInlet = info.SampeToChamberMapping[inlet];
            reagentInlet = info.ReagentToChamberMapping[chamber];
            // Only reagent positions 0 to 17 are renumbered. Chamber 0 gives 43, chamber 2 gives
            // 45, chamber 3 gives 3 + 43 - 6 = 40, and chamber 17 gives 17 + 43 - 30 = 30. Any
            // other inlet type, including null, keeps the mapped value.
            if (szInletType == "Primary" && chamber >= 0 && chamber <= 17)
            {
                reagentInlet = chamber + 43 - 6 * (chamber / 3);
            }
            return true;
        }

        /// <summary>
        /// The first image chamber fed by the two 1-based inlets.
        /// </summary>
        public bool ChamberInletIndexToImageIndex(int sampleInlet, int reagentInlet, out int x, out int y)
        {
            int rows, columns;
            if (GetImageChamberNumberRowsAndColumns(out rows, out columns))
            {
                // Searches row by row, so when several chambers share the inlet pair, the one in
                // the lowest row and then the lowest column wins. Because the inlet type is null,
                // reagentInlet is compared in plain mapping numbering, without the Primary
                // renumbering.
                for (y = 0; y < rows; y++)
                {
                    for (x = 0; x < columns; x++)
                    {
                        int s, r;
                        if (ChamberImageIndexToInletIndex(x, y, null, out s, out r) && s == sampleInlet && r == reagentInlet)
                            return true;
                    }
                }
            }
            // Out parameters must be assigned on every path, so a miss ends with both set to -1.
            x = y = -1;
            return false;
        }

        /// <summary>
        /// The 1-based reagent inlet of the chambers at imageIndex along the image's reagent axis.
        /// </summary>
        public int GetReagentIndexFromImageIndex(int imageIndex)
        {
            int s, r;
            // The reagent axis is the image's x when reagents map by column and its y otherwise.
            // The other coordinate is fixed at 0, so the answer is read from the first row or
            // column.
            bool column = GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            if (ChamberImageIndexToInletIndex(column ? imageIndex : 0, column ? 0 : imageIndex, null, out s, out r))
                return r;
            return -1;
        }

        /// <summary>
        /// Sample mapping in image orientation: a 90 or 270 degree camera swaps rows and columns.
        /// </summary>
        public ChipDefinition.ChamberInfo.eMappingMethod GetSampleMappingMethod()
        {
            // Falls back to row mapping without a chip definition or camera; only the first
            // block's method is read, so all blocks are treated as sharing it.
            if (chipDefinition == null || CCDCamera == null)
                return ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
            return InImageOrientation(chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod);
        }

        /// <summary>
        /// A camera image rotated by 90 degrees swaps rows and columns, so a row mapping on the chip appears as a
        /// column mapping on the image and the reverse. Other mapping methods pass through unchanged.
        /// </summary>
        private ChipDefinition.ChamberInfo.eMappingMethod InImageOrientation(ChipDefinition.ChamberInfo.eMappingMethod method)
        {
            // When the camera does not report a quarter-turn direction, the method is returned
            // unchanged.
            if (!CCDCamera.IsDirectionRotatedBy90Degrees)
                return method;
            if (method == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                return ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
            if (method == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                return ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            return method;
        }

        /// <summary>
        /// Mirrors an index along an image axis where the camera rotation reverses it.
        /// </summary>
        private int GetRotatedImageIndex(int index, ChipDefinition.ChamberInfo.eMappingMethod imageMethod)
        {
            int rows, columns;
            if (!GetImageChamberNumberRowsAndColumns(out rows, out columns))
                return index;
            bool alongX = imageMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            int rotation = GetRotationDegrees();
            // 180 degrees reverses both axes, 90 reverses x and 270 reverses y. Example: with 32
            // image columns at 90 degrees, column-mapped index 5 becomes 32 - 1 - 5 = 26, while a
            // row-mapped index keeps its value.
            bool reversed = rotation == 180 || (rotation == 90 && alongX) || (rotation == 270 && !alongX);
            return reversed ? (alongX ? columns : rows) - 1 - index : index;
        }

        public int GetRotatedSampleImageIndex(int index)
        {
            return GetRotatedImageIndex(index, GetSampleMappingMethod());
        }

        public int GetRotatedReagentImageIndex(int index)
        {
            return GetRotatedImageIndex(index, GetReagentMappingMethod());
        }

        /// <summary>
        /// Index into BlockInfoArray of the block at block column col and row row of the image.
        /// </summary>
        public int GetBlockIndexFromImageBlockCoordinate(int col, int row)
        {
            int nx = 0, ny = 0;
            GetBlockSize(ref nx, ref ny);
            int chipCol = 0, chipRow = 0, cx = 0, cy = 0;
            // Uses the same inverse rotation as ImageToChipCoordinate, applied to the block grid.
            // GetBlockSize already gives the image's block counts, and the 0-based chip result is
            // made 1-based for FindBlock.
            if (!Utilities.RotateCoordinateIndex(col, row, nx, ny, (360 - GetRotationDegrees()) % 360, ref chipCol, ref chipRow, ref cx, ref cy))
                return -1;
            return FindBlock(chipCol + 1, chipRow + 1);
        }

        public int GetDIDBlockNumericID(int x, int y)
        {
            return GetDIDBlockNumericIDFromBlockIndex(GetBlockIndex(x, y));
        }

        /// <summary>
        /// "Panel" and the two-digit block numeric ID, e.g. "Panel07" (read back by GetDIDBlockIndexFromBlockID).
        /// </summary>
        public string GetDIDBlockShortID(int x, int y)
        {
            // The "00" format pads to at least two digits; a block ID of 123 stays "Panel123", and
            // -1 would give "Panel-01".
            return "Panel" + GetDIDBlockNumericID(x, y).ToString("00");
        }

        #endregion

        #region Samples and reagents

        public Sample GetSampleByInlet(int inlet)
        {
            if (sampleContainer == null)
                return null;
            // FICC containers hold one entry per chip inlet in order, so inlet n is element n - 1;
            // inlets outside 1 to the array length give null.
            if (sampleContainer.ContainerType == eContainerType.FICC)
            {
                if (sampleContainer.SampleArray == null || inlet < 1 || inlet > sampleContainer.SampleArray.Length)
                    return null;
                return sampleContainer.SampleArray[inlet - 1];
            }
            // Plate containers go through the dispense recording: the inlet is looked up to a
            // source index, which names the plate well whose column and row select the sample.
            ContainerWell well = GetSourceWell(sampleContainer.ToChipContainerMapping, inlet);
            return well == null ? null : sampleContainer.GetSample(well.ColumnIndex, well.RowNumericIndex);
        }

        public ReagentMix GetReagentMixByInlet(int inlet)
        {
            if (reagentContainer == null)
                return null;
            // Same FICC rule as for samples: inlet n is element n - 1, and out-of-range inlets
            // give null.
            if (reagentContainer.ContainerType == eContainerType.FICC)
            {
                if (reagentContainer.ReagentMixArray == null || inlet < 1 || inlet > reagentContainer.ReagentMixArray.Length)
                    return null;
                return reagentContainer.ReagentMixArray[inlet - 1];
            }
            ContainerWell well = GetSourceWell(reagentContainer.ToChipContainerMapping, inlet);
            return well == null ? null : reagentContainer.GetReagentMix(well.ColumnIndex, well.RowNumericIndex);
        }

        private static ContainerWell GetSourceWell(DispenseRecording mapping, int inlet)
        {
            int sourceIndex = -1;
            // No recording, or an inlet the recording doesn't map, yields null instead of a well.
            if (mapping == null || !mapping.WellMapLookup(inlet, ref sourceIndex))
                return null;
            return mapping.GetSourceWell(sourceIndex);
        }

        public Sample GetSample(int x, int y)
        {
            int sampleInlet, reagentInlet;
            // A null inlet type means no Primary renumbering, so the reagent inlet here is the
            // plain mapped one.
            if (!ChamberImageIndexToInletIndex(x, y, null, out sampleInlet, out reagentInlet))
                return null;
            return GetSampleByInlet(sampleInlet);
        }

        public ReagentMix GetReagentMix(int x, int y)
        {
            int sampleInlet, reagentInlet;
            if (!ChamberImageIndexToInletIndex(x, y, null, out sampleInlet, out reagentInlet))
                return null;
            return GetReagentMixByInlet(reagentInlet);
        }

        public Reagent GetReagent(int x, int y, string probeTypeName)
        {
            ReagentMix mix = GetReagentMix(x, y);
            // The mix then picks the reagent by probe type name; a chamber with no mix gives null.
            return mix == null ? null : mix.GetReagent(probeTypeName);
        }

        public ReagentContainer GetReagentContainer()
        {
            return reagentContainer;
        }

        /// <summary>
        /// Gives a container the chip's inlet layout (FICC) or an SBS plate layout.
        /// </summary>
        private static void SetContainerLayout(ContainerBase container, eContainerType type, eContainerFormat format, ContainerBase chipContainer)
        {
            // Row-by-row indexing is the default; the FICC branch replaces it with the chip
            // container's own method.
            container.ContainerType = type;
            container.ContainerFormat = format;
            container.IndexedMethod = ContainerBase.eIndexedMethod.RowByRow;
            if (type == eContainerType.FICC && chipContainer != null)
            {
                container.iNumberOfWells = chipContainer.iNumberOfWells;
                container.iNumberOfColumns = chipContainer.iNumberOfColumns;
                // Rows come from wells and columns, e.g. 48 wells over 12 columns give 4 rows; a
                // chip container with zero columns yields 0 rows instead of dividing by zero.
                container.iNumberOfRows = chipContainer.iNumberOfColumns > 0 ? chipContainer.iNumberOfWells / chipContainer.iNumberOfColumns : 0;
                container.IndexedMethod = chipContainer.IndexedMethod;
                container.FirstInletLocation = chipContainer.FirstInletLocation;
                container.ContainerTypeName = chipContainer.ContainerTypeName;
                return;
            }
            // Everything except FICC with a chip container gets a plate layout starting at A01;
            // this includes FICC when no chip definition exists. Formats other than SBS96 and
            // SBS1536 fall back to 24 by 16.
            container.FirstInletLocation = "A01";
            if (format == eContainerFormat.SBS96)
            {
                container.iNumberOfColumns = 12;
                container.iNumberOfRows = 8;
            }
            else if (format == eContainerFormat.SBS1536)
            {
                container.iNumberOfColumns = 48;
                container.iNumberOfRows = 32;
            }
            else
            {
                container.iNumberOfColumns = 24;
                container.iNumberOfRows = 16;
            }
            // Gives 96, 1536 or 384 wells for the three plate layouts.
            container.iNumberOfWells = container.iNumberOfColumns * container.iNumberOfRows;
        }

        public void NewSampleContainer(eContainerType type, eContainerFormat format)
        {
            DNASampleContainer container = new DNASampleContainer();
            SetContainerLayout(container, type, format, chipDefinition == null ? null : chipDefinition.sampleContainer);
            // One new DNASample per well, so every element of SampleArray is non-null after this.
            container.SampleArray = new Sample[container.iNumberOfWells];
            for (int i = 0; i < container.SampleArray.Length; i++)
            {
                container.SampleArray[i] = new DNASample();
            }
            container.UpdatePassiveReference(PassiveReferenceDye);
            // The run's container is replaced only at the end, after the new one is fully filled.
            sampleContainer = container;
        }

        /// <summary>
        /// A detector plate with one detector per probe type of the run in every well.
        /// </summary>
        public void NewReagentContainer(eContainerType type, eContainerFormat format)
        {
            DetectorContainer container = new DetectorContainer();
            SetContainerLayout(container, type, format, chipDefinition == null ? null : chipDefinition.reagentContainer);
            // A null probe type array gives mixes with empty reagent arrays and no detector names.
            ProbeType[] probeTypes = probeTypeArray ?? new ProbeType[0];
            foreach (ProbeType pt in probeTypes)
            {
                container.detectorMixContents.AddProbeTypeName(pt.Name, ApplicationType);
            }
            container.ReagentMixArray = new ReagentMix[container.iNumberOfWells];
            for (int i = 0; i < container.ReagentMixArray.Length; i++)
            {
                ReagentMix mix = new ReagentMix();
                // Each well gets its own Detector objects in probe-type order, the same order in
                // which the names were added above.
                mix.ReagentArray = new Reagent[probeTypes.Length];
                for (int p = 0; p < probeTypes.Length; p++)
                {
                    Detector detector = new Detector();
                    detector.probeType = probeTypes[p];
                    mix.ReagentArray[p] = detector;
                }
                container.ReagentMixArray[i] = mix;
            }
            reagentContainer = container;
        }

        public void NewImmunoRowsContainer(eContainerType type, eContainerFormat format)
        {
            // A FICC container follows the chip's sample inlet layout; otherwise, including FICC
            // without a chip definition, it is built from the plate format.
            if (type == eContainerType.FICC && chipDefinition != null)
                ImmunoRowsContainer = new ImmunoRowsContainer(chipDefinition.sampleContainer, ApplicationType);
            else
                ImmunoRowsContainer = new ImmunoRowsContainer(format, ApplicationType);
        }

        public void NewImmunoColumnsContainer(eContainerType type, eContainerFormat format)
        {
            // The reagent-side counterpart: FICC follows the chip's reagent inlet layout,
            // otherwise the plate format is used.
            if (type == eContainerType.FICC && chipDefinition != null)
                ImmunoColumnsContainer = new ImmunoColumnsContainer(chipDefinition.reagentContainer, ApplicationType);
            else
                ImmunoColumnsContainer = new ImmunoColumnsContainer(format, ApplicationType);
        }

        #endregion
    }
}
