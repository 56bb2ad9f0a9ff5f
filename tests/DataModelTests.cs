/*
 * Tests the data model directly: a ChipRun built in memory by MakeChipRun is saved and reloaded
 * through ChipRunControl, its image-to-inlet mapping is checked under a 90° camera rotation, a
 * 16-bit BMImage makes a round trip with and without amplifier correction, and nested box data
 * makes a round trip through ZenrevioDataSrialization. xUnit builds a new instance for each test,
 * so each test gets its own temporary folder, created in the constructor and deleted in Dispose.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.ErrorHandle;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    public class DataModelTests : IDisposable
    {
        /// <summary>
        /// One folder per instance, so parallel or repeated tests never write the same files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "DataModelTests_" + Guid.NewGuid().ToString("N"));

        public DataModelTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive, so run files, images and Data subfolders written by a test all go.
            Directory.Delete(dir, true);
        }

        // A one-block chip of 4 sample columns by 3 assay rows, inlets numbered along each axis.
        private static ChipRun MakeChipRun(double cameraRotation)
        {
            // The definition has one block, whose mappings hand sample inlets 1–4 to the four
            // columns and assay inlets 1–3 to the three rows.
            ChipDefinition def = new ChipDefinition();
            def.Type = "4.3";
            def.CamberInformation = new ChipDefinition.ChamberInfo();
            def.CamberInformation.NumOfBlocks.X = 1;
            def.CamberInformation.NumOfBlocks.Y = 1;
            def.CamberInformation.NumOfChambersPerBlock.X = 4;
            def.CamberInformation.NumOfChambersPerBlock.Y = 3;
            ChipDefinition.ChamberInfo.BlockInfo block = new ChipDefinition.ChamberInfo.BlockInfo();
            block.BlockXIndex = 1;
            block.BlockYIndex = 1;
            block.SampleToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            block.SampeToChamberMapping = new int[] { 1, 2, 3, 4 };
            block.ReagentToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
            block.ReagentToChamberMapping = new int[] { 1, 2, 3 };
            def.CamberInformation.BlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[] { block };
            def.sampleContainer = new SampleContainer();
            def.sampleContainer.ContainerType = eContainerType.FICC;
            def.sampleContainer.iNumberOfWells = 4;
            def.sampleContainer.iNumberOfColumns = 4;
            def.sampleContainer.FirstInletLocation = "1";
            def.reagentContainer = new ReagentContainer();
            def.reagentContainer.ContainerType = eContainerType.FICC;
            def.reagentContainer.iNumberOfWells = 3;
            def.reagentContainer.iNumberOfColumns = 3;
            def.reagentContainer.FirstInletLocation = "1";

            // The containers created below depend on chipDefinition, so it is set before them.
            ChipRun run = new ChipRun();
            run.Barcode = "1234567890";
            run.chipDefinition = def;
            run.ApplicationType = VelnoRiaApplications.GeneExpression;
            run.PassiveReferenceDye = new Dye();
            run.PassiveReferenceDye.Name = "ROX";
            // One probe type; GetReagent in the tests looks assays up by its name "FAM-MGB".
            run.probeTypeArray = new ProbeType[] { new ProbeType("FAM-MGB", "FAM") };
            run.CCDCamera = new CameraBase();
            // The rotation decides how image indices map to chip inlets: 0 keeps the chip's
            // layout, and 90 swaps rows and columns.
            run.CCDCamera.ImageRotationRelatedToChipDefinition = cameraRotation;
            run.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
            run.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
            for (int i = 1; i <= 4; i++)
                run.GetSampleByInlet(i).Name = "Sample" + i;
            for (int i = 1; i <= 3; i++)
                run.GetReagentMixByInlet(i).ReagentArray[0].Name = "Assay" + i;
            return run;
        }

        [Fact]
        public void SavedChipRunReopensWithDefinitionContainersAndImages()
        {
            ChipRun run = MakeChipRun(0);
            run.ImageDataArrayList = new ArrayList();
            BMImage image = new BMImage();
            image.FileName = "Data/ROX_0001.tif";
            run.ImageDataArrayList.Add(image);
            // The image count is kept next to the list and set to match it.
            run.iNumOfImageData = 1;
            // The SystemID also names the uniformity file read at the end:
            // SYS-1_uniformityNormalization.bin.
            run.SystemID = "SYS-1";
            string file = Path.Combine(dir, "ChipRun.bml");
            Assert.True(ChipRun.SaveAs(run, file));

            // The loaded run is reached through the singleton's current chip run.
            ChipRunControl control = ChipRunControl.GetSingleton();
            Assert.True(control.LoadSerialization(file), control.ErrorString);
            ChipRun loaded = control.GetCurrentChipRun();

            Assert.Equal(file, loaded.Filename);
            Assert.Equal(4, loaded.chipDefinition.CamberInformation.NumOfChambersPerBlock.X);
            // At rotation 0, column 2 maps to sample inlet 3 and row 1 to assay inlet 2.
            Assert.Equal("Sample3", loaded.GetSampleName(2, 1));
            Assert.Equal("Assay2", loaded.GetReagent(2, 1, "FAM-MGB").Name);
            Assert.Single(loaded.ImageDataArrayList);
            Assert.Equal("Data/ROX_0001.tif", ((BMImage)loaded.ImageDataArrayList[0]).FileName);

            // the run's uniformity normalization is read while another reader holds its file open
            string uniformity = Path.Combine(dir, @"Data\SYS-1_uniformityNormalization.bin");
            Directory.CreateDirectory(Path.Combine(dir, "Data"));
            using (FileStream fs = File.Create(uniformity))
                new BinaryFormatter().Serialize(fs, new UniformityNormalization { SystemID = "SYS-1", Normalizations = new ArrayList() });
            // The open handle allows only reading, so ChipRun.Open must read the file while
            // sharing it.
            using (new FileStream(uniformity, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal("SYS-1", ChipRun.Open(file).UniformityNormalization.SystemID);
        }

        [Fact]
        public void RotatedCameraMapsImageChambersBackToChipInlets()
        {
            ChipRun run = MakeChipRun(90);
            int rows, columns, sample, reagent;
            // The 4-column by 3-row chip shows up in the image as 4 rows by 3 columns.
            Assert.True(run.GetImageChamberNumberRowsAndColumns(out rows, out columns));
            Assert.Equal(4, rows);
            Assert.Equal(3, columns);
            // At 90 degrees image (x, y) is chip column y and chip row 2 - x.
            Assert.True(run.ChamberImageIndexToInletIndex(0, 1, null, out sample, out reagent));
            Assert.Equal(2, sample);
            Assert.Equal(3, reagent);
            Assert.Equal("Sample2", run.GetSampleName(0, 1));
            int x, y;
            // The reverse mapping takes the same inlets back to image (0, 1).
            Assert.True(run.ChamberInletIndexToImageIndex(2, 3, out x, out y));
            Assert.Equal(0, x);
            Assert.Equal(1, y);
        }

        [Fact]
        public void SixteenBitImageSavedThroughBMImageLoadsBackWithSamePixels()
        {
            ushort[] pixels = new ushort[5 * 3];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (ushort)(i * 4000 + 7);
            BMImage image = new BMImage();
            image.size = new Size(5, 3);
            image.BitsPerColorPlane = 16;
            image.PixelData = pixels;
            string file = Path.Combine(dir, "image.tif");
            Assert.True(image.SaveAs(file));

            BMImage loaded = new BMImage();
            Assert.True(loaded.LoadFromFile(file));
            Assert.Equal(new Size(5, 3), loaded.size);
            Assert.Equal(pixels, (ushort[])loaded.PixelData);

            // the amplifier's offset and gain correct the pixels; one below the offset reads 0
            BMImage corrected = new BMImage();
            corrected.NumberOfXAmplifier = 1;
            corrected.NumberOfYAmplifier = 1;
            // One amplifier covers the whole image. The expected 1954 equals (4007 − 100) / 2
            // rounded up, and the first pixel, 7, is below the offset.
            corrected.AmplifierParamsArray = new[] { new _AmplifierParams { dOffset = 100, dGain = 2 } };
            Assert.True(corrected.LoadFromFile(file));
            Assert.Equal(0, ((ushort[])corrected.PixelData)[0]);
            Assert.Equal(1954, ((ushort[])corrected.PixelData)[1]);
        }

        [Fact]
        public void ProcessedResultsFileRoundTripsBoxData()
        {
            // The same dims serve both levels; Dim[1] = 3 is checked after reading.
            ArrayList dims = new ArrayList { 2, 3, 1, 1 };
            C2D2DBoxData data = new C2D2DBoxData(dims);
            Assert.Equal(eAnalysisERROR.ERR_NONE, data.Init());
            // Only the outer element [0, 0] is filled, and it must be initialized before its cells
            // are set.
            data.m_data[0, 0] = new C2DBoxData(dims);
            data.m_data[0, 0].Init();
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 3; j++)
                {
                    data.m_data[0, 0].m_data[i, j] = new CBoxData();
                    // ave = 100·i + j, so cell [1, 2] holds 102.
                    data.m_data[0, 0].m_data[i, j].ave = (ushort)(100 * i + j);
                    data.m_data[0, 0].m_data[i, j].bwellfound = j == 1;
                }
            string file = Path.Combine(dir, "ChipRun.Processed.bin");
            // Init reports success as ERR_NONE, while Write and Read report it as ALGO_NO_ERROR.
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, ZenrevioDataSrialization.Write(file, data));

            C2D2DBoxData read = null;
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, ZenrevioDataSrialization.Read(file, ref read));
            Assert.Equal(102, read.m_data[0, 0].m_data[1, 2].ave);
            Assert.True(read.m_data[0, 0].m_data[0, 1].bwellfound);
            Assert.Equal(3, (int)read.Dim[1]);
            C2DDouble wrongType = null;
            // Reading the file into a different data type fails with a type error instead of
            // converting.
            Assert.Equal(eAnalysisERROR.READ_DATA_TYPE_ERROR, ZenrevioDataSrialization.Read(file, ref wrongType));
        }
    }
}
