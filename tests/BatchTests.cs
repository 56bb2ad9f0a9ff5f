/*
 * Runs the built batch executable as a child process through mono. Each test writes a chip run
 * into its own temporary folder, calls RunBatch with command-line arguments, and checks the exit
 * code and printed text. It then reopens the ChipRun or reads the files produced to check their
 * contents. FindRoot locates the folder that holds bin/Pelmemex.VelnoRia.Batch.exe, the test data
 * and the analysis configurations, and Dispose deletes the temporary folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    /// <summary>
    /// Runs the batch program <root>/bin/Pelmemex.VelnoRia.Batch.exe under Mono on run folders written by the
    /// instrument stand-in, as a user runs it (the command-line module finds App.xml and the engine beside the exe).
    /// It needs a display (the analysis framework reads the modifier keys), as the tests run under xvfb-run.
    /// </summary>
    public class BatchTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, and
        /// Dispose removes it afterwards.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "BatchTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Evaluated when the instance is built; if the executable is not found, the test fails
        /// before it runs.
        /// </summary>
        private readonly string root = FindRoot();

        public void Dispose()
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        // sample and reagent .csv plates named by inlet give their names to the chip run's inlets
        [Fact]
        public void AnnotationPutsTheCsvSampleAndReagentNamesIntoTheRun()
        {
            // Two cycles are enough for annotation, which only sets names.
            string bml = InstrumentRun.Write(new RunParameters { Cycles = 2 }, Path.Combine(dir, "run"));
            string data = Path.Combine(root, "tests", "BatchData");

            string output;
            // Uses the long option names; the plate test checks the short ones.
            Assert.Equal(0, RunBatch(out output, "-annotation", "-chiprun", bml,
                "-sample", Path.Combine(data, "Samples.csv"), "-reagent", Path.Combine(data, "Reagents.csv")));

            ChipRun run = ChipRun.Open(bml);
            // These names are read from the CSV files in tests/BatchData; "Patient8, left" checks
            // that a name containing a comma is read whole.
            Assert.Equal("Batch Samples", run.sampleContainer.Name);
            Assert.Equal("Patient7", run.GetSampleByInlet(7).Name);
            Assert.Equal("Patient8, left", run.GetSampleByInlet(8).Name);
            Assert.Equal("Gene12", run.GetReagentMixByInlet(12).ReagentArray[0].Name);
        }

        // a .plt sample plate (SBS96) reaches the chip inlets through its .dsp dispense map
        [Fact]
        public void AnnotationReadsPlateFilesThroughTheirDispenseMapping()
        {
            string bml = InstrumentRun.Write(new RunParameters { Cycles = 2 }, Path.Combine(dir, "run"));
            // This ChipRun is used only to build and save an SBS96 sample plate.
            ChipRun plate = new ChipRun();
            plate.PassiveReferenceDye = new Dye();
            plate.PassiveReferenceDye.Name = "ROX";
            plate.NewSampleContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
            DispenseRecording map = new DispenseRecording();
            map.MappingType = DispenseRecording.DispensingType.Samples;
            map.SourcePlateContainerType = eContainerType.SBSPlate;
            map.SourcePlateContainerFormat = eContainerFormat.SBS96;
            map.TargetPlateDefinition = new ChipUIRenderingDefinition();
            // The map's target layout is taken from the run written above, so its inlets match
            // that chip.
            map.TargetPlateDefinition.SampleReagentWellLayoutID = ChipRun.Open(bml).chipDefinition.SampleReagentWellLayoutID;
            for (int column = 1; column <= 12; column++)
            {
                // Row index 2 is row B, the same row the source wells name.
                plate.sampleContainer.GetSample(column, 2).Name = "PlateB" + column;
                // plate row B, column c is dispensed into chip inlet 13 - c
                ContainerWell source = new ContainerWell("B", column);
                source.RowNumericIndex = 2;
                // Row B's wells follow the 12 wells of row A, so B1 has index 13 and B12 has index
                // 24.
                source.Index = 12 + column;
                // Column 12 maps to inlet 1 and column 3 to inlet 10, which gives PlateB12 and
                // PlateB3 in the checks below.
                ContainerWell target = new ContainerWell("A", 13 - column);
                target.RowNumericIndex = 1;
                target.Index = 13 - column;
                // Each pair is stored both as a WellMap and as a recorded step before the map is
                // saved.
                map.WellMaps.Add(new WellMap(target, source));
                map.RecordStep(target, source, false);
            }
            string plt = Path.Combine(dir, "samples.plt");
            string dsp = Path.Combine(dir, "samples.dsp");
            Assert.True(ContainerBase.SaveAs(plate.sampleContainer, plt));
            Assert.True(map.SaveToFile(dsp));

            string output;
            // Short options: -c for the chip run, -s for the plate and -sm for its dispense map.
            Assert.Equal(0, RunBatch(out output, "-annotation", "-c", bml, "-s", plt, "-sm", dsp));

            ChipRun run = ChipRun.Open(bml);
            Assert.Equal(eContainerType.SBSPlate, run.sampleContainer.ContainerType);
            Assert.Equal("PlateB12", run.GetSampleByInlet(1).Name);
            Assert.Equal("PlateB3", run.GetSampleByInlet(10).Name);
        }

        // -analysis saves the results beside the run (and logs to -log); -export writes them as CSV
        [Fact]
        public void AnalysisSavesResultsThatExportWritesAsCsv()
        {
            RunParameters p = new RunParameters { Cycles = 30 };
            // Gives one chamber a Ct of 18 so that the run holds an amplifying curve.
            p.Chamber(6, 3).Ct = 18;
            string bml = InstrumentRun.Write(p, Path.Combine(dir, "run"));
            string log = Path.Combine(dir, "logs", "batch.log");
            string output;
            // "-overwrite y" allows results to be written; the "logs" folder does not exist
            // beforehand.
            Assert.Equal(0, RunBatch(out output, "-analysis", "-chiprun", bml, "-overwrite", "y", "-log", log));
            // The printed output is the failure message, so a failing run shows what the batch
            // program reported.
            Assert.True(File.Exists(Path.Combine(dir, "run", ModuleConst.PROCESS_BIN_FILENAME)), output);
            Assert.Contains("Chip run analyzed successfully.", File.ReadAllText(log));

            string csv = Path.Combine(dir, "results.csv");
            Assert.Equal(0, RunBatch(out output, "-export", "-chiprun", bml, "-output", csv, "-outputType", "table"));
            Assert.Contains("FAM", File.ReadAllText(csv));
        }

        // the positional form <config> <chiprun> <output> analyses with that configuration, then exports
        [Fact]
        public void PositionalFormAnalysesWithItsConfigurationAndExports()
        {
            RunParameters p = new RunParameters { Cycles = 30 };
            p.Chamber(6, 3).Ct = 18;
            string bml = InstrumentRun.Write(p, Path.Combine(dir, "run"));
            // a threshold no curve reaches gives Ct 999 everywhere
            string config = Path.Combine(dir, "config", "Threshold.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            // Presentation.xml is copied into the same folder as the new configuration.
            File.Copy(Path.Combine(root, "AnalysisConfig", "Presentation.xml"), Path.Combine(dir, "config", "Presentation.xml"));
            // Replaces the automatic global threshold with a fixed threshold of 1000.
            File.WriteAllText(config, File.ReadAllText(Path.Combine(root, "AnalysisConfig", "GeneExpression.xml")).Replace("<Algorithm Name=\"AutoCtThresholdGlobal\">",
                "<Algorithm Name=\"InputCtThresholdGlobal\"><ParameterList><Parameter Index=\"0\" Name=\"Threshold\" DataType=\"double\" Value=\"1000\"/></ParameterList>"));
            string csv = Path.Combine(dir, "results.csv");
            string output;
            // Three positional arguments with no option names: configuration, chip run and output
            // file.
            Assert.Equal(0, RunBatch(out output, config, bml, csv));
            // the Ct rows of the first section, S12 to S01
            Assert.All(File.ReadAllLines(csv).Skip(2).Take(12), row => Assert.EndsWith("," + string.Concat(Enumerable.Repeat("999,", 12)), row));
        }

        // a missing chip run, an unknown option or no operation print the help and fail
        [Fact]
        public void BadArgumentsPrintTheHelpAndFail()
        {
            string output;
            // The path points into a folder that does not exist.
            Assert.NotEqual(0, RunBatch(out output, "-analysis", "-chiprun", Path.Combine(dir, "none", "ChipRun.bml")));
            Assert.Contains("does not exist", output);
            Assert.Contains("-annotation load sample/reagent definitions", output);

            string bml = InstrumentRun.Write(new RunParameters { Cycles = 1 }, Path.Combine(dir, "run"));
            // "-colour" is not an export option, so the export is refused.
            Assert.NotEqual(0, RunBatch(out output, "-export", "-chiprun", bml, "-output", Path.Combine(dir, "out.csv"), "-colour", "red"));
            Assert.Contains("export operation contains invalid options", output);
            Assert.Contains("-export export report for a chip run.", output);

            // A chip run without any operation flag.
            Assert.NotEqual(0, RunBatch(out output, "-chiprun", bml));
            Assert.Contains("-analysis load and analyze a chip run.", output);
        }

        private static string FindRoot()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test's base directory one folder at a time; at the filesystem root
            // GetDirectoryName returns null and the assert ends the search.
            while (!File.Exists(Path.Combine(root, "bin", "Pelmemex.VelnoRia.Batch.exe")))
            {
                // The trailing separator is trimmed first; otherwise GetDirectoryName would only
                // drop the separator and stay in the same folder.
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                Assert.True(root != null, "Pelmemex.VelnoRia.Batch.exe is not built in <root>/bin");
            }
            return root;
        }

        // runs the batch program and returns its exit code, with what it printed
        private int RunBatch(out string output, params string[] args)
        {
            // Each argument is wrapped in double quotes so that paths and values containing spaces
            // arrive as one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "bin", "Pelmemex.VelnoRia.Batch.exe") + "\" " +
                string.Join(" ", args.Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process batch = Process.Start(info))
            {
                // Standard output is read asynchronously before waiting, so a full pipe buffer
                // cannot block the child while the test waits for it.
                Task<string> read = batch.StandardOutput.ReadToEndAsync();
                // Waits at most 120 s; on timeout the process is killed and the test fails with
                // the output read so far.
                if (!batch.WaitForExit(120000))
                {
                    batch.Kill();
                    Assert.Fail("The batch program did not end: " + read.Result);
                }
                // Only standard output is collected; standard error is not redirected.
                output = read.Result;
                return batch.ExitCode;
            }
        }
    }
}
