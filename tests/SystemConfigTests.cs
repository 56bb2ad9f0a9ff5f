/*
 * Reads the shipped SystemConfig and ApplicationData files through the program's own readers and
 * checks the values they give. It also checks a logged configuration error and a DataSetGroup
 * background transform whose results are worked out by hand. The readers find their files through
 * process-wide state: XML_FILE_PATH.ApplicationFolderPath, the current directory and a registry
 * value. Each test therefore points these at the repository or at temporary copies and restores
 * the saved values in finally. The AppPaths collection stops xUnit from running these tests in
 * parallel with other classes in that collection.
 */
using System;
using System.IO;
using System.Reflection;
using Logger;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.AnalysisResult;
using Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper;
using Pelmemex.VelnoRia.DataModel.DatasetTransform;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.numerics;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.DataModel.RexDyeNormalization;
using Pelmemex.VelnoRia.Systems;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    /// <summary>
    /// The shipped SystemConfig/ and ApplicationData/ files, read through the program's own readers.
    /// </summary>
    [Collection("AppPaths")]
    public class SystemConfigTests
    {
        /// <summary>
        /// Walks up from the test output folder to the first folder that holds
        /// SystemConfig/sysconfig.xml. If there is none, dir becomes null at the top and the next
        /// check throws NullReferenceException.
        /// </summary>
        private static string RepoRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "SystemConfig", "sysconfig.xml")))
                dir = dir.Parent;
            return dir.FullName;
        }

        [Fact]
        public void ShippedSystemConfigurationIsReadAndItsRampRatesTimeTheProtocolTemplate()
        {
            string root = RepoRoot();
            // The folder, the working directory and the registry value are saved for the finally
            // block; the registry value is written back only if it existed before.
            string savedFolder = XML_FILE_PATH.ApplicationFolderPath;
            string savedCwd = Directory.GetCurrentDirectory();
            string savedName;
            bool hadName = RegistryAccess.GetLocalMachineValue(RegistryAccess.SystemConfigFileName, out savedName);
            try
            {
                // The program runs from <root>/bin (SystemConfigManager takes the parent of the
                // current folder); the registry value names SystemConfig/sysconfig.xml.
                XML_FILE_PATH.ApplicationFolderPath = root;
                Directory.SetCurrentDirectory(Path.Combine(root, "tests"));
                RegistryAccess.SetLocalMachineValue(RegistryAccess.SystemConfigFileName, "sysconfig");

                // on a sensor wider than high, a defect list's "*" rows run to the last row and its open
                // column range to the last column
                string copy = Path.Combine(Path.GetTempPath(), "SystemConfigTests_" + Guid.NewGuid().ToString("N"));
                // SystemConfig and the chip definitions are copied to a temporary folder, so
                // sysconfig.xml can be edited without touching the repository.
                foreach (string folder in new[] { "SystemConfig", Path.Combine("ApplicationData", "ChipDefinitions") })
                {
                    Directory.CreateDirectory(Path.Combine(copy, folder));
                    foreach (string file in Directory.GetFiles(Path.Combine(root, folder)))
                        File.Copy(file, Path.Combine(copy, folder, Path.GetFileName(file)));
                }
                string sysconfig = Path.Combine(copy, "SystemConfig", "sysconfig.xml");
                // The sensor height becomes 512 and the defect list gets two entries. The asserts
                // below expect "(*, 5)" to end at row 511, the last of 512, and "(3, 7:)" to end
                // at column 1023, the last of a 1024-wide row.
                File.WriteAllText(sysconfig, File.ReadAllText(sysconfig).Replace("Size_Y=\"1024\"", "Size_Y=\"512\"")
                    .Replace("DefectivePixels=\"\"", "DefectivePixels=\"(*, 5); (3, 7:)\""));
                XML_FILE_PATH.ApplicationFolderPath = copy;
                SystemConfigManager manager = SystemConfigManager.GetSingleton();
                // the program reads its configuration once; the test reads it again, from the copy
                FieldInfo processed = typeof(SystemConfigManager).GetField("bSystemConfigProcessed", BindingFlags.Instance | BindingFlags.NonPublic);
                processed.SetValue(manager, false);
                // A result of 1 means the configuration was read; the missing-configuration test
                // below expects -1.
                Assert.Equal(1, manager.ReadSystemParameters());
                // The defect areas end up in the SystemCamera singleton, in the order of the list.
                Assert.Equal(511, ((DefectiveRectangleInfo)SystemCamera.GetSingleton().DefectiveAreas[0]).EndY);
                Assert.Equal(1023, ((DefectiveRectangleInfo)SystemCamera.GetSingleton().DefectiveAreas[1]).EndX);
                processed.SetValue(manager, false);
                // Every later assert reads the unedited shipped files.
                XML_FILE_PATH.ApplicationFolderPath = root;

                Assert.Equal(1, manager.ReadSystemParameters());
                Assert.Equal("VR-SIM-01", manager.GetSystemID());
                Assert.Contains(manager.MonitorInputs, input => input.Type == MonitorInputType.Vacuum);
                Assert.Equal(10.0, SystemConfigManager.AutoExposureControl.dMaximumExposureTime);
                Assert.Equal("CCD-1024", SystemCamera.GetSingleton().ModelName);
                // global:: selects the top-level Systems namespace rather than the imported
                // Pelmemex.VelnoRia.Systems.
                Assert.Equal(40000, global::Systems.SystemConfigManager.HardwareCalibrationConfiguration.Load(XML_FILE_PATH.strSystemTCCalFile).GetCode1());

                ProtocolModelTemplate model = ProtocolModelTemplate.ReadFromFile(XML_FILE_PATH.ThermoProtocolModelTemplatesXmlFile);
                Assert.NotNull(model.SystemConfiguration);
                Assert.Equal("TC48", model.SystemConfiguration.ModelName);
                // This is the first slice of the second segment.
                ProtocolSliceTemplate denature = (ProtocolSliceTemplate)((ProtocolSegmentTemplate)model.Segments[1]).Slices[0];

                // A rate above the instrument's range is clipped to its fastest rate (TC48_RampRates.xml).
                denature.RampRate = 50;
                Assert.False(model.AllRampRatesInRange());
                model.ClipRampRatesToRange();
                Assert.Equal(20, denature.RampRate);
                Assert.Equal("Fast", denature.ProtocolRampRateType);

                float rate = 0;
                // CalculateRampRate returns true and writes 2.0 for the clipped slice through its
                // ref argument; CompensateModel must then produce a model for this configuration.
                Assert.True(model.CalculateRampRate(denature, ref rate));
                Assert.Equal(2.0f, rate);
                Assert.NotNull(ProtocolModelTranslator.CompensateModel(model));
            }
            finally
            {
                if (hadName)
                    RegistryAccess.SetLocalMachineValue(RegistryAccess.SystemConfigFileName, savedName);
                Directory.SetCurrentDirectory(savedCwd);
                XML_FILE_PATH.ApplicationFolderPath = savedFolder;
            }
        }

        [Fact]
        public void AppDataIsReadAndTheEditorSavesWithABackup()
        {
            // A new temporary root holds only ApplicationData/General/AppData.XML copied from the
            // repository, so the save writes into the copy.
            string root = Path.Combine(Path.GetTempPath(), "SystemConfigTests_" + Guid.NewGuid().ToString("N"));
            string general = Path.Combine(root, "ApplicationData", "General");
            Directory.CreateDirectory(general);
            string file = Path.Combine(general, "AppData.XML");
            File.Copy(Path.Combine(RepoRoot(), "ApplicationData", "General", "AppData.XML"), file);
            string original = File.ReadAllText(file);
            string savedFolder = XML_FILE_PATH.ApplicationFolderPath;
            try
            {
                XML_FILE_PATH.ApplicationFolderPath = root;
                // The predefined application data must give three dyes in ChemistryData.DyeArray.
                Assert.True(AppDataCollection.GetSingleton().RetrievePreDefinedAppData(false));
                Assert.Equal(3, ChemistryData.DyeArray.Length);

                // Each set of definitions is loaded by its own call; the only edit is VIC's
                // description, before SaveXMLFile.
                AppDataXMLWrapper wrapper = new AppDataXMLWrapper();
                wrapper.LoadDyeDefinitions();
                wrapper.LoadQuencherDefinitions();
                wrapper.LoadProbeDefinitions();
                Assert.Equal(3, wrapper.Probes.Length);
                wrapper.GetDyeByName("VIC").Description = "edited";
                Assert.True(wrapper.SaveXMLFile());

                // The save keeps the previous content as AppData.XML.bak, which must match the
                // file as it was before the edit.
                Assert.Equal(original, File.ReadAllText(file + ".bak"));
                // A second wrapper reads the saved file back: the edit has persisted, the three
                // probes remain, and the auto exposure default is 2.0.
                AppDataXMLWrapper reread = new AppDataXMLWrapper();
                reread.LoadDyeDefinitions();
                reread.LoadProbeDefinitions();
                Assert.Equal("edited", reread.GetDyeByName("VIC").Description);
                Assert.Equal(3, reread.Probes.Length);
                Assert.Equal(2.0, reread.AutoExposure.dDefaultExposureTime);
            }
            finally
            {
                XML_FILE_PATH.ApplicationFolderPath = savedFolder;
            }
        }

        [Fact]
        public void ShippedDataFilesAreReadAndTheLogFileHoldsAMissingConfiguration()
        {
            string data = Path.Combine(RepoRoot(), "ApplicationData");
            // Each shipped data file is read by its own type's reader and checked for one known
            // value.
            Assert.Equal("FAM-MGB,VIC-MGB", ApplicationTemplate.ReadFromFile(Path.Combine(data, "ApplicationTemplates", "TwoColourGenotyping.xml")).GetProbeTypeSignature());
            Assert.Equal("Green", ColorLookupScheme.ReadFromFile(Path.Combine(data, "ColorLookupScheme", "Default.xml")).GetVariableColor("VIC").Name);
            using (FileStream stream = File.OpenRead(Path.Combine(data, "AssayDatabase", "AssayDatabase.xml")))
                Assert.Equal("SNP01", GenotypingAssayDatabase.ReadDatabase(null, stream, true, null, null).entireAssayList[0].AssayName);

            // A folder without a system configuration: the error SystemConfigManager logs reaches the log file.
            string root = Path.Combine(Path.GetTempPath(), "SystemConfigTests_" + Guid.NewGuid().ToString("N"));
            ConfigurationDictionary config = new ConfigurationDictionary();
            config["path"] = Path.Combine(root, "Log", "@SessionLogName");
            FileLogWriter writer = Logger.Logger.CreateWriter<FileLogWriter>(config);
            writer.IsGlobalActive = true;
            string savedFolder = XML_FILE_PATH.ApplicationFolderPath, savedDataFolder = DATA_FILE_PATH.ApplicationFolderPath;
            string savedCwd = Directory.GetCurrentDirectory();
            try
            {
                XML_FILE_PATH.ApplicationFolderPath = root;
                // SetCurrentDirectory throws for a folder that does not exist, so root/Log must
                // exist by now; the only thing in this test that creates it is the log writer.
                Directory.SetCurrentDirectory(Path.Combine(root, "Log"));
                // A fresh manager is used rather than the singleton, and -1 reports that the
                // configuration could not be processed.
                Assert.Equal(-1, new SystemConfigManager().ReadSystemParameters());
            }
            finally
            {
                // The writer is taken out of Logger.Writers and closed in finally, so it leaves
                // the global list even when the assert fails, and the file is read only
                // afterwards.
                Logger.Logger.Writers.Remove(writer);
                writer.Close();
                Directory.SetCurrentDirectory(savedCwd);
                XML_FILE_PATH.ApplicationFolderPath = savedFolder;
                DATA_FILE_PATH.ApplicationFolderPath = savedDataFolder;
            }
            string log = File.ReadAllText(Path.Combine(root, "Log", Logger.Logger.SessionLogName));
            // The logged line must name the missing SystemConfig folder under the temporary root.
            Assert.Contains("ACQ_CONFIG_FILE_PROCESSING_ERROR; Failed to process " + Path.Combine(root, "SystemConfig"), log);
        }

        [Fact]
        public void DataSetGroupTransformsItsRexGroupAndEqualizesScaling()
        {
            // Two chambers, four cycles: core sample minus background is 10,20,30,40 and 30,40,50,60.
            double[][] background = { new double[] { 1, 1, 1, 1 }, new double[] { 3, 3, 5, 5 } };
            // For each cycle, core minus background is 10, 20, 30, 40 for chamber 0 and 30, 40,
            // 50, 60 for chamber 1.
            double[][] core = { new double[] { 11, 21, 31, 41 }, new double[] { 33, 43, 55, 65 } };
            DataSetGroup group = new DataSetGroup();
            group.Add(new ecRexGroup(background, core));

            // No window: the extended transform gives nothing and the simple transform runs.
            group.ComputeBackground();
            Assert.Null(group.ProcessedDataItem);
            // Without a window, Sequence is the mean of both chambers for each cycle: (10 + 30) /
            // 2 = 20, then 30, 40 and 50.
            Assert.Equal(new double[] { 20, 30, 40, 50 }, group.Sequence);

            group.WindowRange = new SequenceRange(1, 2, 4);
            // Used marks chamber 0 out (0) and chamber 1 in (1), so Sequence becomes chamber 1
            // alone, 30 to 60, and the extended transform now gives a background item.
            group.Used = new byte[] { 0, 1 };
            group.ComputeBackground();
            Assert.Equal(ROIType.Background, group.ProcessedDataItem.Region);
            Assert.Equal(new double[] { 0, 4 }, group.ProcessedDataItem.Values);
            Assert.Equal(new double[] { 30, 40, 50, 60 }, group.Sequence);

            // Scaled on the merged window 0..2, whose mean (40) becomes 1.
            group.RecomputeBackground();
            // Dividing by the window mean of 40 gives 30 / 40 = 0.75, then 1, 1.25 and 1.5.
            AssertClose(new double[] { 0.75, 1, 1.25, 1.5 }, group.Sequence);
            // The argument is exactly twice the scaled sequence (1.5 = 2 × 0.75, and so on), and
            // every calibrated value must be 0.5.
            AssertClose(new double[] { 0.5, 0.5, 0.5, 0.5 }, group.GetCalibratedSequence(new double[] { 1.5, 2, 2.5, 3 }));
        }

        /// <summary>
        /// Compares the lengths, then each pair after rounding both values to 9 decimal places,
        /// which is the precision argument of Assert.Equal for doubles.
        /// </summary>
        private static void AssertClose(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 9);
        }
    }
}
