using System;
using System.Xml.Serialization;
using System.Collections;
using Pelmemex.VelnoRia.Common;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// This is the file holding the chip definition information from xml file.
	/// The scripts writer will read the xml and analyzes the persistent data for
	/// the scripts schema. The acquisition engine owns the exact same xml and
	/// interpret the same data for the images acquisition routines.
	/// </summary>
    [Serializable]
    public class ChipDefinition : Element
    {
        public PelmemexXmlHeaderInfo HeaderInfo = null;


        /// <summary>
        /// the type of array.
        /// </summary>
        public string Family;

        /// <summary>
        /// The form factor of the array/chip.
        /// </summary>
        public string Type;

        /// <summary>
        /// The version of this array type.
        /// </summary>
        public string Version;

        /// <summary>
        /// The manufature IDs of this chip
        /// </summary>
        public string ManufactureID;

        /// <summary>
        /// Every array type should have a globally unique ID.
        /// </summary>
        public string GUID;

/* The settings needs if the app supports multiple application types. Now App 3.1
 * and 3.3 will only support EP1 type applications.
 * 
 */
        [OptionalField]
            public uint ApplicationTypes;

        /// <summary>
        /// Numeric values are part of the serialized form, so renumbering or reordering these
        /// members changes the meaning of stored definitions.
        /// </summary>
        [Serializable]
        public enum eMixMethod
        {
            PostMixing = 0,
            PreMixing = 1
        }

        /// <summary>
        /// For GF we only support post-mixing.
        /// </summary>
        public eMixMethod Sample_Reagent_MixMethod = eMixMethod.PostMixing;


        [Serializable]
        public class _AcquisitionSettings
        {
            /// <summary>
            /// Focus offset refers to the offset between the bottom or top surface and the focus plane.
            /// The unit is in um
            /// </summary>
            public double FocusOffset = 0.0;

            
            /// <summary>
            /// The contact offset between the vacuum and the chip surface.
            /// </summary>
            public double dContactOffset = 0.0;

            /// <summary>
            /// The range of the coarse focus which is one direction from the adjusted focus plane,
            /// so it is only half of the range from verticla top to bottom.
            /// </summary>
            public double CoarseFocusRange = 0.0;

            /// <summary>
            /// The stepping of the coarse focus
            /// </summary>
            public double CoarseFocusStepping = 0.0;


            /// <summary>
            /// The fine focus which tolerates smaller difference than the coarse focus.
            /// </summary>
            public double FineFocusRange = 0.0;


            /// <summary>
            /// The fine focus stepping.
            /// </summary>
            public double FineFocusStepping = 0.0;


            /// <summary>
            /// If there is any vacuum designed, this value will be set to true, otherwise false.
            /// </summary>
            public bool bUseVacuum = false;


            /// <summary>
            /// Set the temperature to is default value
            /// </summary>
            public double dDefaultTemperature = 0.0;


            public double dFocusWavelengthOffsetScaling;


            public _AcquisitionSettings()
            {
            }
        }

        [Serializable]
        public class _AnalysisSettings
        {
            public double dBackgroundBoxSizeX = 0.0;


            public double dBackgroundBoxSizeY = 0.0;


            /// <summary>
            /// For the static chip barcode analysis, we need more features of 
            /// 
            /// </summary>
            public double dChamberlOuterBorderInPixel = 0.0;


            public double dChamberInnerBorderInPixel = 0.0;


            public _AnalysisSettings()
            {
            }
        }


        /// <summary>
        /// We will start with IFC.INACTIVE chip chamber layout specification.
        /// As for IFC.INACTIVE_CAP chip, it is the same as an IFC.INACTIVE chip.
        /// NEW: This will generate two XML parts. One is the ChamberInfo containing
        /// all raw values set, and the other one is the computed serve the acquisiton
        /// engine for image acquisition of each chamber.
        /// </summary>
        [Serializable]
        public class ChamberInfo
        {
            /// <summary>
            /// This indicates the default 
            /// </summary>
            [Serializable]
            public enum eMappingMethod
            {
                MatrixRow = 0,
                MatrixColumn = 1,
                Single = 2,
                ReagentNumberAndSampleNumber = 3
            }


            /// <summary>
            /// Based on the data reveiwed and simplify the GFlex chips, there are at most two inlets associated to an individual chamber defined in the raw GFlex chips.
            /// 1. One is regular inlets and second is the extended inlet. 
            /// 2. Some may claim there exists differences in block, Yes. But the structure defined in the following data settings already meet the requirements.
            ///    The only different part is from 192.24.GFD.s7 which expands th Y-dimension due to backward compatibility and easier for GF1.0 flow rate guidline algorithm derivation.
            ///    The mother chip, namely, the 96.96.ES will have four blocks in a single chip. The child chip 192.24.GFDs7 will expands the rows from 48 to 96. Both still share the same
            ///    relative chip file defined here which is for 192.24.GFDs6. The image analysising process just take care if the Y-values are out of the boundary of the chip since the later
            ///    generated chips have more checkerboard well image which will cause the pelmemex software to analysis as image background, which results in something abnormal (all very close to
            ///    the background detection makes sense and the acceptable output was expected.
            /// </summary>            
            [Serializable]
            public struct Number
            {
                public int X;
                public int Y;
            }

            [Serializable]
            public struct Size
            {
                public double dX;
                public double dY;
            }
            
            [Serializable]
            public struct Space
            {
                public double dX;
                public double dY;
            }

            [Serializable]
            public struct BlockInfo
            {
                public int BlockXIndex;

                public int BlockYIndex;
                
                public eMappingMethod SampleToChamberMappingMethod;

                public int[] SampeToChamberMapping;

                public eMappingMethod ReagentToChamberMappingMethod;
                
                public int[] ReagentToChamberMapping;
            }


            public Number NumOfBlocks;

            public Space Inter_Block_Spacing;
                        
            public Number NumOfChambersPerBlock;

            public Space Intra_Block_ChamberSpacing;

            public Size ChamberSize;

            public BlockInfo[] BlockInfoArray;

            // Mono's SOAP reader loses arrays held in structs of an array, so the block
            // mappings are also saved here and put back after loading.
            [OptionalField]
            private int[][] sampleMappings;
            [OptionalField]
            private int[][] reagentMappings;

            [OnSerializing]
            private void KeepBlockMappings(StreamingContext sc)
            {
                if (BlockInfoArray == null)
                    return;
                sampleMappings = new int[BlockInfoArray.Length][];
                reagentMappings = new int[BlockInfoArray.Length][];
                for (int i = 0; i < BlockInfoArray.Length; i++)
                {
                    sampleMappings[i] = BlockInfoArray[i].SampeToChamberMapping;
                    reagentMappings[i] = BlockInfoArray[i].ReagentToChamberMapping;
                }
            }

            [OnDeserialized]
            private void RestoreBlockMappings(StreamingContext sc)
            {
                for (int i = 0; BlockInfoArray != null && sampleMappings != null && i < BlockInfoArray.Length && i < sampleMappings.Length; i++)
                {
                    BlockInfoArray[i].SampeToChamberMapping = sampleMappings[i];
                    BlockInfoArray[i].ReagentToChamberMapping = reagentMappings[i];
                }
            }

            /// <summary>
            /// Example: 2x2 blocks of 48x24 chambers gives 48*24*2*2 = 4608. This can overflow int
            /// for very large counts.
            /// </summary>
            public int TotalNumberOfChambers
            {
                get
                {
                    return this.NumOfChambersPerBlock.X * this.NumOfChambersPerBlock.Y * 
                        this.NumOfBlocks.X * this.NumOfBlocks.Y;
                }
            }

            /// <summary>
            /// True when either the X or Y detectable count is non-zero. The base class always
            /// returns 0 from both, so only ChamberInfo2 can report a sparse matrix.
            /// </summary>
            public bool IsSparseMatrix()
            {
                return (NumOfXDetectableChambersPerBlock != 0 ||
                    NumOfYDetectableChambersPerBlock != 0);
            }

            /// <summary>
            /// These are no-op defaults: setters discard the value and getters return 0 or null.
            /// ChamberInfo2 overrides them with backing fields.
            /// </summary>
            public virtual int NumOfXDetectableChambersPerBlock
            {
                get { return 0; }
                set { }
            }

            public virtual int[] PositionsOfXChambersPerBlock
            {
                get { return null; }
                set { }
            }

            public virtual int NumOfYDetectableChambersPerBlock
            {
                get { return 0; }
                set { }
            }

            public virtual int[] PositionsOfYChambersPerBlock
            {
                get { return null; }
                set { }
            }
        }


        [Serializable]
        public class ChamberInfo2 : ChamberInfo
        {
            [OptionalField]
                private int numOfXDetectableChambersPerBlock;
            private int[] positionsOfXChambersPerBlock;
            [OptionalField]
                private int numOfYDetectableChambersPerBlock;
            private int[] positionsOfYChambersPerBlock;


            public override int NumOfXDetectableChambersPerBlock
            {
                get { return numOfXDetectableChambersPerBlock; }
                set { numOfXDetectableChambersPerBlock = value; }
            }

            public override int[] PositionsOfXChambersPerBlock
            {
                get { return positionsOfXChambersPerBlock; }
                set { positionsOfXChambersPerBlock = value; }
            }

            public override int NumOfYDetectableChambersPerBlock
            {
                get { return numOfYDetectableChambersPerBlock; }
                set { numOfYDetectableChambersPerBlock = value; }
            }

            public override int[] PositionsOfYChambersPerBlock
            {
                get { return positionsOfYChambersPerBlock; }
                set { positionsOfYChambersPerBlock = value; }
            }


            /// <summary>
            /// Runs before any field is read, so streams written without the optional counts leave
            /// them at 0, and IsSparseMatrix then reports false for such chips.
            /// </summary>
            [OnDeserializing]
            private void InitializeOptionalDataToDefault(StreamingContext sc)
            {
                this.numOfXDetectableChambersPerBlock = 0;
                this.numOfYDetectableChambersPerBlock = 0;
            }

        }

        /// <summary>
        /// NEW: Add new class to handle the addition chamber info data without modifing the original class for device specific objects.
        /// </summary>
        [Serializable]
        public class ChamberAnalysisDescription
        {
            /// <summary>
            /// Indicating the matching method for the chambers. At the moment we have only line works since we find it generic and 
            /// suitable for most likely situations. Any may be developed to handle other more complex situation.
            /// </summary>
            [Serializable]
            public enum eMatchingMethod
            {
                Line = 0
            }

            [Serializable]
            public class MatchLine
            {
                public PointF StartPos;
                public PointF EndPos;
                public byte GradientDirections;
                public float LineThickness;
            }

            // Several bits mask to specify the directions where the gradient if expanded for background intensity
            // determination.
            public const byte GradientXPositive = 1;
            public const byte GradientXNegative = 2;
            public const byte GradientYPositive = 4;
            public const byte GradientYNegative = 8;
            /// <summary>
            /// Several rectangles describe the regions for each well.
            /// The accumulated values from these regions are called A-ROX for passive reference dyes.
            /// the rectangle width and height may be different. The position is relative to the content boundary in pixel meaurements.
            /// The method defined the way how the chambers are matched agains the chamber image. In older version of IFCs, an orientation
            /// is used to determine which coordinates and layout setup must be used. The later chips for Dynamic Array, the orientation of chip
            /// can be arbitrary. So we need they system software to calcuate the orientation and the coordinates thereof for such chips.
            /// Where each coordination will only play the role as a reference for the system software to run the matching and alignment alogrithm.
            /// The specifics for each analysis is defined in the AnalysisRegions below.
            /// </summary>
            public eMatchingMethod MatchingMethod;


            /// <summary>
            /// If the mathcing method is set as line, coordinates are treated as stard and ending of a line. If the matching method is pointer, the
            /// we need only mathcing positions, which can be expressed by one point provided in the MatchLine.
            /// </summary>
            public ArrayList MatchingCoordinates;


            /// <summary>
            /// For passive reference mesurements. This maybe in-measurable. We need to
            /// update the ChipAnalyzer for the latest design using chip barcode analysis.  
            /// </summary>
            public CalculationRegion[] PassiveReferenceRegions;
            

            public CalculationRegion[] ReporterRegions;           


            public CalculationRegion[] BackgroundRegions;


            [Serializable]
            public class CalculationRegion
            {
                public PointF[] Positions;


                /// <summary>
                /// Too avoid optical and vacuum related issues, we need ability to search for a value around the targeted positions.
                /// This requirement is not extended to all measurements. So the veness here just applies to the situations that are necessary.
                /// We define the searching range is in micros such that either in chip.ADscript or chip.ADpropeties .dt files the same unit and settings
                /// contains this info. Another thing is here the searching shall just be one direction. If the searching range = 1, and the
                /// position (x,y) has value (12,20), The rectangle covers region from (12,20) to (13,21).
                /// 
                /// Its meaning for the coefficients of searching range is the number of defined positions in a 2-D direction, (- or +).
                /// </summary>
                public PointF SearchingRange;
            }
        }


        [Serializable]
        public class ChamberInfoAD : ChamberInfo
        {            
            public ChamberAnalysisDescription AnalysisDescription;
        }


        public _AcquisitionSettings AcquisitionSettings;


        public _AnalysisSettings AnalysisSettings;

        // The reagent loading container containing the sample and assay
        // One multi-well plate corresponds to one column
        public SampleContainer sampleContainer;

        // the reagent loading container containing the assay and inhibitor reagents
        public ReagentContainer reagentContainer;

        #region take over from UserChipSetup

        public ChamberInfo CamberInformation;

        #endregion


        /// <summary>
        /// There exists cases where the well layouts are different although the scripts are exactly the same. 
        /// We need such a string key parameters to indentify the relations of the well layout ID in the 
        /// microscope active.ini and the well ID name for the chip. We use two strings for each cases that
        ///
        /// This can be used to stored as a dictionary, Dictionary(keyvalue, ArrayList(a,b,c,...)): keyvalue
        /// stored the well layout types, arraylist stores the IDs or names for the chips.
        /// 
        /// Since the well layout shall be separated to chamber layout for each chip definition, the sample and
        /// reagent loading container shall be cut according to this file and no relations among the chips
        /// for well layouts acrossed chips. We abandon all reference to various well layouts and just keep
        /// what the latest chip uses.
        /// </summary>
        [OptionalField]
        public string SampleReagentWellLayoutID;


        [NonSerialized]
        private MultiMap SampleInletToChamberIndexMapping = null;
        [NonSerialized]
        private int[] ReagentInletToChamberIndexMapping = null;

        #region /* Serialization changes */
        [OnDeserialized]
        void SetOptionalDataToDefault(StreamingContext sc)
        {
            // Zero means the field was absent from an older stream ([OptionalField] leaves it at
            // its default), so it is read as 1.
            if (this.ApplicationTypes == 0)
            {
                this.ApplicationTypes = 1;  // EP1 or AMP app chips
            }

            // Only fills the layout ID when none was stored. The two checks are case-sensitive and
            // exact, and any other Type leaves the ID null.
            if( this.SampleReagentWellLayoutID == null && this.Type != null ) 
            {
                // check for the types and set the default layouts based on chip type
                if (this.Type.Equals("M48"))
                {
                    this.SampleReagentWellLayoutID = "M48x48_WELL_LAYOUT_V1";
                }
 
                if (this.Type.Equals("DID"))
                {
                    this.SampleReagentWellLayoutID = "DID12_WELLLAYOUT_V1";
                }
            }
            // The container type is forced to FICC on every load, overriding whatever value was
            // stored.
            if (reagentContainer != null)
            {
                reagentContainer.ContainerType = eContainerType.FICC;
            }

            if (sampleContainer != null)
            {
                sampleContainer.ContainerType = eContainerType.FICC;
            }

            // Runs after the layout-ID defaulting above, which compares Type case-sensitively, so
            // a stored "48.48cs" never matches "M48" or "DID". The comparison here is
            // case-insensitive and rewrites the name to "48.48cs (124x)", which then also shows
            // through ToString.
            if (Type != null && Type.ToLower() == "48.48cs")
            {
                Type = "48.48cs (124x)";
            }
        }

        public override string ToString()
        {
            return this.Type;
        }
        #endregion

        /// <summary>
        /// Returns null, not a partial definition, if anything throws, for example when
        /// reagentContainer, sampleContainer or CamberInformation is null, or a container has zero
        /// columns.
        /// </summary>
        public ChipUIRenderingDefinition GenerateRenderingDefinition()
        {
            ChipUIRenderingDefinition def = new ChipUIRenderingDefinition();
                
            try
            {
                def.format = reagentContainer.ContainerFormat;
				def.SampleReagentWellLayoutID = this.SampleReagentWellLayoutID;
                def.Name = this.Type;
                def.ChipDefGUID = this.GUID;

                //
                // Add reagent wells
                //   
                int size = reagentContainer.iNumberOfWells;
                // Integer division gives the rows per column. Example: 96 wells over 12 columns
                // gives 8. A remainder is dropped, and zero columns throws DivideByZeroException,
                // which the catch turns into null.
                int subsize = size / reagentContainer.iNumberOfColumns;
				int index = reagentContainer.FirstLocationColumnIndex();
				string position = reagentContainer.FirstLocationRowIndex();

                if (null != reagentContainer.ActualInletLocations)
                {
                    for (int j = 0; j < reagentContainer.ActualInletLocations.Length; ++j)
                    {
                        string locationInfo = reagentContainer.ActualInletLocations[j];
                        // Empty entries are skipped, but j still advances, so well indices keep
                        // matching their position in ActualInletLocations. A null entry is not
                        // skipped here, and ParseLocation then throws on it.
                        if (locationInfo == string.Empty)
                            continue;

                        int colIndex = 0;
                        string rowIndex = "";
                        if (ParseLocation(locationInfo, out colIndex, out rowIndex))
                        {
                            ChipUIRenderingDefinitionWell info = new ChipUIRenderingDefinitionWell();
                            info.index = j + 1;
                            info.sbsColIndex = colIndex;
                            info.sbsRowIndex = rowIndex;
                            info.sbsLabel = locationInfo;
                            info.type = ChipUIRenderingDefinitionWell.WellType.Reagent;

                            // Assumes ActualInletTypes is at least as long as
                            // ActualInletLocations, otherwise the catch returns null. Sample wells
                            // have no equivalent availability check.
                            if (reagentContainer.ActualInletTypes[j] == "NOTUSED")
                                info.bIsAvailableForUse = false;

                            def.Wells.Add(info);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < reagentContainer.iNumberOfColumns; ++i)
                    {
                        for (int j = 0; j < subsize; ++j)
                        {
                            // Row letters are derived by adding the offset to the first row
                            // character. Example: first row "A" with j = 2 gives "C". Past "Z" the
                            // result becomes a non-letter character. An empty first-row string
                            // throws.
                            char index2 = Convert.ToChar(position[0]);
                            string position2 = Convert.ToString((char)(j + index2));
                            ChipUIRenderingDefinitionWell info = new ChipUIRenderingDefinitionWell();

                            // IndexedMethod 0 numbers row-major across columns, anything else
                            // column-major. Example: 12 columns, 8 rows, i = 1, j = 2 gives
                            // 2*12+1+1 = 26 versus 1*8+2+1 = 11.
                            if (0 == reagentContainer.IndexedMethod)
                            {
                                info.index = j * reagentContainer.iNumberOfColumns + i + 1;
                            }
                            else
                            {
                                info.index = i * subsize + j + 1;
                            }

                            info.sbsColIndex = (index + i);
                            info.sbsRowIndex = "" + position2;
                            info.sbsLabel = "" + position2 + (index + i);
                            info.type = ChipUIRenderingDefinitionWell.WellType.Reagent;

                            def.Wells.Add(info);
                        }
                    }
                }

                //
                // Add sample wells
                //
                size = sampleContainer.iNumberOfWells;
                subsize = size / sampleContainer.iNumberOfColumns;
                index = sampleContainer.FirstLocationColumnIndex();
                position = sampleContainer.FirstLocationRowIndex();

                if (null != sampleContainer.ActualInletLocations)
                {
                    for (int j = 0; j < sampleContainer.ActualInletLocations.Length; ++j)
                    {
                        string locationInfo = sampleContainer.ActualInletLocations[j];
                        if (locationInfo == string.Empty)
                            continue;

                        int colIndex = 0;
                        string rowIndex = "";
                        if (ParseLocation(locationInfo, out colIndex, out rowIndex))
                        {
                            ChipUIRenderingDefinitionWell info = new ChipUIRenderingDefinitionWell();
                            info.index = j + 1;
                            info.sbsColIndex = colIndex;
                            info.sbsRowIndex = rowIndex;
                            info.sbsLabel = locationInfo;
                            info.type = ChipUIRenderingDefinitionWell.WellType.Sample;

                            def.Wells.Add(info);
                        }
                    }                 
                }
                else
                {
                    for (int i = 0; i < sampleContainer.iNumberOfColumns; ++i)
                    {
                        for (int j = 0; j < subsize; ++j)
                        {
                            char index2 = Convert.ToChar(position[0]);
                            string position2 = Convert.ToString((char)(j + index2));
                            ChipUIRenderingDefinitionWell info = new ChipUIRenderingDefinitionWell(); 
                    

                            if (0 == sampleContainer.IndexedMethod)
                            {
                                info.index = j * sampleContainer.iNumberOfColumns + i + 1;
                            }
                            else
                            {
                                info.index = i * subsize + j + 1;
                            }                            
                            
                            info.sbsColIndex = (index + i);
                            info.sbsRowIndex = "" + position2;
                            info.sbsLabel = "" + position2 + (index + i);
                            info.type = ChipUIRenderingDefinitionWell.WellType.Sample;
                            
                            def.Wells.Add(info);
                        }
                    }  
                }


                if (this.CamberInformation.NumOfBlocks.X > 0 && this.CamberInformation.NumOfBlocks.Y > 0)
                {
                    ChipUIRenderingDefinitionGraphic graphic = new ChipUIRenderingDefinitionGraphic();

                    int width = CamberInformation.NumOfChambersPerBlock.X * CamberInformation.NumOfBlocks.X;
                    int height = CamberInformation.NumOfChambersPerBlock.Y * CamberInformation.NumOfBlocks.Y;
                    // Spacing is counted (n-1) times between chambers. Inter_Block_Spacing is not
                    // added. Example: 96 chambers of 100 with spacing 50 gives 9600 + 4750 =
                    // 14350, or 14.35 after division by 1000.
                    float totalWidth = width * (float)CamberInformation.ChamberSize.dX + (width - 1) * (float)CamberInformation.Intra_Block_ChamberSpacing.dX;
                    float totalHeight = height * (float)CamberInformation.ChamberSize.dY + (height - 1) * (float)CamberInformation.Intra_Block_ChamberSpacing.dY;

                    graphic.rect = new RectangleF(0, 0, totalWidth / 1000.0f, totalHeight / 1000.0f);

                    def.Graphics.Add(graphic);

                    graphic = new ChipUIRenderingDefinitionGraphic();
                    graphic.rect = new RectangleF(0, 0, totalWidth / 1000.0f, totalHeight / 1000.0f);
                    // The second rectangle is the first one shrunk by 1 on each side and drawn
                    // filled. If either dimension is 2 or less, the width or height becomes zero
                    // or negative.
                    graphic.rect.Inflate(-1, -1);
                    graphic.type = ChipUIRenderingDefinitionGraphic.GraphicType.FilledRectangle;

                    def.Graphics.Add(graphic);
                }

            }
            catch
            {
                return null;
            }


            return def;
        }

        /// <summary>
        /// Digits and letters are gathered separately regardless of order, so "A12" and "12A" both
        /// give column 12 and row "A", and other characters are dropped. Both parts must be
        /// present.
        /// </summary>
        private bool ParseLocation(string strLoc, out int column, out string row)
        {
            column = 0;
            row = "";

            // assume the strLoc is "12A". we need col to be 12 and row to be "A".
            if (strLoc == string.Empty)
                return false;

            string szColumn = "";
            string szRow = "";

            for (int i = 0; i < strLoc.Length; ++i)
            {
                if (Char.IsDigit(strLoc[i]))
                    szColumn = szColumn + strLoc[i];
                
                if (Char.IsLetter(strLoc[i]))
                    szRow = szRow + strLoc[i];
            }

            if (szColumn == string.Empty)
                return false;

            if (szRow == string.Empty)
                return false;

            try
            {
                // A run of digits too long for int throws OverflowException here, which becomes a
                // false return.
                column = Convert.ToInt32(szColumn);
                row = szRow;
            }
            catch    // from any kinds of exceptions
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Only the first block is consulted, so all blocks are assumed to share one method. An
        /// empty BlockInfoArray throws.
        /// </summary>
        public ChamberInfo.eMappingMethod GetSampleToChamberMappingMethod()
        {
            return CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod;
        }


        public ChamberInfo.eMappingMethod GetReagentToChamberMappingMethod()
        {
            return CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod;
        }

        /// <summary>
        /// Each semicolon-separated ID is treated as a prefix of the barcode. An empty segment, for
        /// example from a trailing ';', matches every barcode. A null ManufactureID throws before
        /// the null check.
        /// </summary>
        public bool IsMyManufactureID(string szBarcode)
        {
            string[] srs = ManufactureID.Split(';');
            if (null == srs || null == szBarcode)
                return false;

            for (int i = 0; i < srs.Length; ++i)
            {
                if (0 == szBarcode.IndexOf(srs[i]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// si_index is 1-based here, but GetReplicatedChamberIndicesFromSampleInlet indexes the
        /// same map directly. Returns -1 when the inlet has no chamber, and otherwise only the
        /// first chamber of that inlet.
        /// </summary>
        public int GetChamberIndexFromSampleInlet(int si_index)
        {
            int base_index = 1;
            int invalid_index = -1;
            int result;

            // The map is built lazily and then kept. It is [NonSerialized], so it is rebuilt after
            // loading, but it is not rebuilt if CamberInformation later changes.
            if(SampleInletToChamberIndexMapping == null) CreateSampleInletToChamberIndexMapping();

            ArrayList chamberIndices = (ArrayList)SampleInletToChamberIndexMapping[si_index - base_index];
            if (chamberIndices != null && chamberIndices.Count > 0)
            {
                result = (int)chamberIndices[0];
            }
            else
            {
                result = invalid_index;
            }
            return result;
        }

        public ArrayList GetReplicatedChamberIndicesFromSampleInlet(int si_index)
        {
            if (SampleInletToChamberIndexMapping == null) CreateSampleInletToChamberIndexMapping();

            ArrayList chamberIndices = (ArrayList)SampleInletToChamberIndexMapping[si_index];
            if (chamberIndices != null)
            {
                return chamberIndices;
            }
            else
            {
                return null;
            }
        }

        private void CreateSampleInletToChamberIndexMapping()
        {
            SampleInletToChamberIndexMapping = new MultiMap();

            for (int i = 0; i < CamberInformation.BlockInfoArray.Length; i++)
            {
               int startingIdxForAnAssay;
                 
               // The block offset comes from the 1-based block index along the mapping axis.
               // Example: MatrixColumn, BlockXIndex 2, 48 chambers per block gives 48.
               if (CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                 {
                     startingIdxForAnAssay = (CamberInformation.BlockInfoArray[i].BlockXIndex - 1) * CamberInformation.NumOfChambersPerBlock.X;
                 }
                 else
                 {
                     startingIdxForAnAssay = (CamberInformation.BlockInfoArray[i].BlockYIndex - 1) * CamberInformation.NumOfChambersPerBlock.Y;
                 }

                 // CamberInformation.BlockInfoArray[0].SampeToChamberMapping is the same for all blocks by assumption
                 if (IsSampleReplicated())
                 {
                     for (int idx = 0; idx < CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; idx++)
                     {
                         // Mapping entries are 1-based inlet numbers and are stored 0-based as
                         // keys.
                         int si_idx = CamberInformation.BlockInfoArray[i].SampeToChamberMapping[idx] - 1;
                         SampleInletToChamberIndexMapping.Add(si_idx, idx);
                     }
                 }
                 else
                 {
                     for (int idx = 0; idx < CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; idx++)
                     {
                         int si_idx = CamberInformation.BlockInfoArray[i].SampeToChamberMapping[idx] - 1;
                         SampleInletToChamberIndexMapping.Add(si_idx, idx + startingIdxForAnAssay);
                     }
                 }

            }

        }

        /// <summary>
        /// Replication is only reported when the axis length differs from the well count and, in
        /// addition, samples times reagents differs from the total chamber count. Example: 48 wells
        /// on a 96-chamber axis with 48*48 = 2304 versus 96*96 = 9216 gives true.
        /// </summary>
        public bool IsSampleReplicated()
        {
            if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.Single)
                return false;

            int totalChamberXDim = CamberInformation.NumOfBlocks.X * CamberInformation.NumOfChambersPerBlock.X;
            int totalChamberYDim = CamberInformation.NumOfBlocks.Y * CamberInformation.NumOfChambersPerBlock.Y;

            bool dimMismatched = false;

            if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
            {
                dimMismatched = !(totalChamberXDim == sampleContainer.iNumberOfWells);
            }
            else
            {
                dimMismatched = !(totalChamberYDim == sampleContainer.iNumberOfWells);
            }

            bool dimOfTotalSampleAndTotalChambersMismatched = IsTotalSampleAndTotalChambersMismatched(totalChamberXDim, totalChamberYDim); 

            if (dimMismatched)
                return dimOfTotalSampleAndTotalChambersMismatched;

            return false;
        }

        /// <summary>
        /// The check counts sample wells times reagent wells as the number of combinations to
        /// compare against all chambers.
        /// </summary>
        private bool IsTotalSampleAndTotalChambersMismatched(int nImageXDim, int nImageYDim)        
        {            
            int nNumOfSamples = this.sampleContainer.iNumberOfWells * this.reagentContainer.iNumberOfWells;

            int nNumOfChambers = nImageXDim * nImageYDim;

            return nNumOfSamples != nNumOfChambers;
        }

        public bool IsReagentReplicated()
        {
            if (CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.Single)
                return false;

            int totalChamberXDim = CamberInformation.NumOfBlocks.X * CamberInformation.NumOfChambersPerBlock.X;
            int totalChamberYDim = CamberInformation.NumOfBlocks.Y * CamberInformation.NumOfChambersPerBlock.Y;

            bool dimMismatched = false;

            if (CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
            {
                dimMismatched = !(totalChamberXDim == reagentContainer.iNumberOfWells);
            }
            else
            {
                dimMismatched = !(totalChamberYDim == reagentContainer.iNumberOfWells);
            }

            bool dimOfTotalSampleAndTotalChambersMismatched = IsTotalSampleAndTotalChambersMismatched(totalChamberXDim, totalChamberYDim);

            if (dimMismatched)
                return dimOfTotalSampleAndTotalChambersMismatched;

            return false;
        }        

        public int GetChamberIndexFromReagentInlet(int ri_index)
        {
            // The array is sized by the reagent well count. Any mapping entry above that count, or
            // below 1, throws IndexOutOfRangeException. Later blocks overwrite earlier ones for
            // the same inlet.
            if (this.ReagentInletToChamberIndexMapping == null)
            {
                this.ReagentInletToChamberIndexMapping = new int[this.reagentContainer.iNumberOfWells];

                for (int i = 0; i < CamberInformation.BlockInfoArray.Length; i++)
                {
                    int startingIdxForAnAssay;

                    if (CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                    {
                        startingIdxForAnAssay = (CamberInformation.BlockInfoArray[i].BlockXIndex - 1) * CamberInformation.NumOfChambersPerBlock.X;
                    }
                    else
                    {
                        startingIdxForAnAssay = (CamberInformation.BlockInfoArray[i].BlockYIndex - 1) * CamberInformation.NumOfChambersPerBlock.Y;
                    }

                    // CamberInformation.BlockInfoArray[0].ReagentToChamberMapping is the same for all blocks by assumption
                    for (int idx = 0; idx < CamberInformation.BlockInfoArray[i].ReagentToChamberMapping.Length; idx++)
                    {                        
                        int ri_idx = CamberInformation.BlockInfoArray[i].ReagentToChamberMapping[idx] - 1; 
                        ReagentInletToChamberIndexMapping[ri_idx] = idx + startingIdxForAnAssay;
                    }

                }
            }

            // ri_index is 1-based. The lazily built array is kept and never refreshed.
            return ReagentInletToChamberIndexMapping[ri_index - 1];
        }

        //image_index : 0 based index to the image files from the ScanAll command
        public int GetReagentInletFromChamberIndex(int image_index)
        {
            // A 1x1 block layout always maps to inlet 1 without reading the mapping array.
            if (this.CamberInformation.NumOfChambersPerBlock.X == 1 && this.CamberInformation.NumOfChambersPerBlock.Y == 1)
                return 1;

            // Reads block 0's mapping entry, which is the 1-based inlet number, at the 0-based
            // image index.
            return this.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[image_index];
        }
    }
}
