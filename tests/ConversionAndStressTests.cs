/*
 * Runs chip-run conversions (end-point, more-samples and the composite SNP merge) on runs made by
 * InstrumentRun.Write, and one stress-test pass driven through StressTestForm. Each test writes
 * into fresh temporary folders from NewFolder, reopens what it produced through ChipRun.Open or a
 * ChipRunEngine, and checks image counts, names, files or calls. The merge test loads the merged
 * file into an engine with an analysis config and reads the SNPFinalCalls grid from the framework
 * object. The stress pass runs in its own AppDomain on an STA thread with a message loop, while
 * EventHub handlers do the close and reopen; those handlers are removed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    /// <summary>
    /// Chip run conversions through the data model's own code on runs written by the instrument stand-in, and the
    /// stress test with the shell's part (FileOpen / CloseOpenFile to the engine) played here.
    /// </summary>
    public class ConversionAndStressTests
    {
        /// <summary>
        /// Each call gives a path under its own GUID-named folder, so tests never share files;
        /// nothing is created or deleted here.
        /// </summary>
        private static string NewFolder(string name)
        {
            return Path.Combine(Path.GetTempPath(), "ConversionAndStressTests_" + Guid.NewGuid().ToString("N"), name);
        }

        // The end-point run keeps the last cycle's images and opens from its new folder
        [Fact]
        public void EndPointConversionWritesARunWithTheLastCycleThatOpens()
        {
            // Three cycles, so the conversion has earlier cycles to drop and cycle 3 to keep.
            string bml = InstrumentRun.Write(new RunParameters { Cycles = 3 }, NewFolder("ge"));
            string target = NewFolder("ge-endpoint");
            ChipRun run = ChipRun.Open(bml);
            string error = "";
            Assert.True(run.ConvertToEndPoint(target, ref error), error);

            ChipRun converted = ChipRun.Open(Path.Combine(target, "ChipRun.bml"));
            // Only cycle 3 remains: two images, the second being FAM_003.tif, with ROX_003.tif
            // copied under the target's Data folder.
            Assert.Equal(2, converted.iNumOfImageData);
            Assert.Equal("FAM_003.tif", ((Pelmemex.VelnoRia.DataModel.Images.BMImage)converted.ImageDataArrayList[1]).FileName);
            Assert.True(File.Exists(Path.Combine(target, "Data", "ROX_003.tif")));
            // A run that has already been converted to end point is refused a second conversion.
            Assert.False(converted.ConvertToEndPoint(NewFolder("again"), ref error));

            // a conversion into a folder that holds a run fails and leaves that run as it was
            Assert.False(ChipRun.Open(bml).ConvertToEndPoint(target, ref error));
            Assert.True(File.Exists(Path.Combine(target, "ChipRun.bml")));
            Assert.True(File.Exists(Path.Combine(target, "Data", "ROX_003.tif")));

            // a run file that cannot be written (a folder stands in its place) fails the conversion, which takes
            // the copied images away again
            string blocked = NewFolder("blocked");
            // A directory named ChipRun.bml makes the run file impossible to write, so the failure
            // happens after the images have been copied.
            Directory.CreateDirectory(Path.Combine(blocked, "ChipRun.bml"));
            Assert.False(ChipRun.Open(bml).ConvertToEndPoint(blocked, ref error));
            Assert.Contains("could not be written", error);
            Assert.False(Directory.Exists(Path.Combine(blocked, "Data")));
        }

        // a SNP run whose samples are named with two tags and assays in two tagged copies becomes a run with one
        // image row per tagged sample and half the assays
        [Fact]
        public void MoreSamplesConversionGivesARowForEachTaggedSample()
        {
            // A two-dye SNP run with one cycle; twelve sample inlets and twelve assay inlets are
            // renamed below.
            RunParameters p = new RunParameters { Application = VelnoRiaApplications.SNP, ReporterDyes = new[] { "FAM", "VIC" }, Cycles = 1 };
            string bml = InstrumentRun.Write(p, NewFolder("cms"));
            ChipRun run = ChipRun.Open(bml);
            for (int i = 1; i <= 12; i++)
            {
                // Each inlet holds two sample names separated by ';', tagged T1 and T2, e.g. inlet
                // 3 becomes "Pt3a<T1>;Pt3b<T2>".
                run.GetSampleByInlet(i).Name = "Pt" + i + "a<T1>;Pt" + i + "b<T2>";
                // Inlets pair up into one assay with two tags: inlet 1 gives Gn1<T1>, inlet 2
                // Gn1<T2>, inlet 3 Gn2<T1>, so assays Gn1 to Gn6 each appear twice.
                run.GetReagentMixByInlet(i).Name = "Gn" + ((i + 1) / 2) + "<T" + (2 - i % 2) + ">";
            }
            // Saved back to the same file so that both runs opened below carry the new names.
            ChipRun.SaveAs(run, bml);

            // Two separate opens: org supplies the layout and stays as the source, while cms is
            // reformatted.
            ChipRun org = ChipRun.Open(bml), cms = ChipRun.Open(bml);
            int tags = 0;
            int[] layout = null;
            string[] tagLayout = null, tagIDs = null;
            // The layout found here (tag count, per-inlet layout and tag IDs) is passed straight
            // into the reformatting of the other run.
            Assert.True(org.GetMoreSampleLayout(ref tags, ref layout, ref tagLayout, ref tagIDs));
            Assert.True(cms.FormatMoreSampleAndReagentContainer(tags, layout, tagIDs, org));
            string file = Path.Combine(NewFolder("cms-converted"), "ChipRun.bml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            ChipRun.SaveAs(cms, file);

            ChipRun converted = ChipRun.Open(file);
            int rows, columns;
            Assert.True(converted.GetImageChamberNumberRowsAndColumns(out rows, out columns));
            // 24 rows = 12 inlets × 2 tagged samples; 6 columns = 12 assay inlets halved.
            Assert.Equal(24, rows);
            Assert.Equal(6, columns);
            List<string> names = new List<string>();
            for (int y = 0; y < rows; y++)
                names.Add(converted.GetSample(0, y).Name);
            // Only the set of names is checked, not their row order, so both lists are sorted the
            // same way.
            names.Sort(StringComparer.Ordinal);
            List<string> expected = new List<string>();
            for (int i = 1; i <= 12; i++)
                expected.AddRange(new[] { "Pt" + i + "a", "Pt" + i + "b" });
            expected.Sort(StringComparer.Ordinal);
            Assert.Equal(expected, names);
            // The tag suffix is gone from the assay name in the converted run.
            Assert.Equal("Gn1", converted.GetReagentMix(0, 0).Name);
        }

        // SNP runs with different dye ratios merged as Open Multiple does: the merged run opens analysed, the
        // calls of each block of rows following its own source run (five runs do not share the 12 columns evenly)
        [Theory]
        [InlineData(2)]
        [InlineData(5)]
        public void MergedSnpRunCallsFollowEachSourceRun(int count)
        {
            double[] levels = { 0.9, 0.5, 0.1 };
            // Run r gives block k the level levels[(k + 3·count − r) % 3]; adding 3·count keeps
            // the index positive. For count = 2, run 0 gets 0.9, 0.5, 0.1 and run 1 gets 0.1, 0.9,
            // 0.5, so neighbouring runs differ in every block.
            double[][] ratios = Enumerable.Range(0, count).Select(r => Enumerable.Range(0, 3).Select(k => levels[(k + 3 * count - r) % 3]).ToArray()).ToArray();
            string[] files = new string[count];
            for (int r = 0; r < count; r++)
            {
                // Each run gets its own barcode.
                RunParameters p = new RunParameters { Application = VelnoRiaApplications.SNP, ReporterDyes = new[] { "FAM", "VIC" }, Cycles = 1, FirstCycle = 40, Barcode = "Run" + r };
                for (int x = 0; x < 12; x++)
                {
                    // Rows 0 to 10 are set; row 11 keeps its defaults and the check below skips
                    // it.
                    for (int y = 0; y < 11; y++)
                    {
                        p.Chamber(x, y).Ct = 20;
                        // y / 4 puts rows 0–3 in block 0, rows 4–7 in block 1 and rows 8–10 in
                        // block 2.
                        p.Chamber(x, y).Ratio = ratios[r][y / 4];
                    }
                }
                files[r] = InstrumentRun.Write(p, NewFolder("snp" + r));
                ChipRun run = ChipRun.Open(files[r]);
                for (int i = 1; i <= 12; i++)
                {
                    // Sample names carry the run index, so they differ between runs, while the
                    // assay names are the same in every run.
                    run.GetSampleByInlet(i).Name = "Run" + r + "Sample" + i;
                    run.GetReagentMixByInlet(i).Name = "Assay" + i;
                }
                // Inlet 1 is typed NTC; the assert checks the type name was accepted.
                Assert.True(run.GetSampleByInlet(1).SetTypeByName("NTC"));
                ChipRun.SaveAs(run, files[r]);
            }
            string error;
            // Returns null on failure, with the reason in error.
            ChipRun merged = ChipRun.CreatedCompositeSNPChipRun(files, out error);
            Assert.True(merged != null, error);
            string file = Path.Combine(NewFolder("snp-merged"), "ChipRun.bml");
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(file), "Data"));
            // The merged run's folder gets the first source run's images under Data.
            foreach (string image in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(files[0]), "Data")))
                File.Copy(image, Path.Combine(Path.GetDirectoryName(file), "Data", Path.GetFileName(image)));
            ChipRun.SaveAs(merged, file);

            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            // The analysis config folder sits two levels above the chip definition folder, in
            // AnalysisConfig.
            string config = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(InstrumentRun.DefaultChipDefinitionFolder())), "AnalysisConfig");
            engine.SetData(GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, "", config);
            // The file is registered as a composite run before loading; a null error read back
            // means it was accepted.
            engine.SetData(GenotypingCommand.CMD_SetCompositeChipRun, "", file);
            object o;
            engine.GetData(GenotypingCommand.CMD_GetCompositeChipRunError, "", out o);
            Assert.Null(o);
            // LoadFile returns 0 on success.
            Assert.Equal(0, engine.LoadFile(file, out error));
            Assert.True(engine.IsDataProcessed());
            engine.GetData(GECommand.CMD_GetFrameWorkObject, "", out o);
            CZenrevioAlgFW fw = (CZenrevioAlgFW)o;
            // The calls are looked up by data name in the framework's object list and indexed as
            // [x, y].
            C2DInt calls = (C2DInt)fw.APP.m_dataObjectList[fw.APP.GetDataIndexFromName("SNPFinalCalls")];
            // Each source run supplies 12 rows: y / 12 picks the run and (y % 12) / 4 the block.
            // For count = 5 and y = 29, that is run 2, block 1, level levels[(1 + 15 − 2) % 3] =
            // 0.1, so Allele22 is expected.
            for (int y = 0; y < 12 * count; y++)
            {
                if (y % 12 == 11)
                    continue;
                double ratio = ratios[y / 12][(y % 12) / 4];
                // The thresholds 0.7 and 0.3 place each of the three levels in its own call.
                SNPCallDefinition expected = ratio > 0.7 ? SNPCallDefinition.Allele11 : ratio > 0.3 ? SNPCallDefinition.Allele12 : SNPCallDefinition.Allele22;
                for (int x = 0; x < 12; x++)
                    Assert.Equal((int)expected, calls.m_data[x, y]);
            }
            engine.CloseFile();
            engine.DeinitializeEngine();
        }

        // One pass closes and reopens the run through the event hub and copies both memory figures
        // in a domain of its own: Mono hands a worker's completion to the thread of the first window its domain made
        [Fact]
        public void StressTestPassReopensTheRunAndCopiesTheMemoryFigures()
        {
            // The new domain copies the current setup, so assemblies resolve as they do in the
            // test domain.
            AppDomain domain = AppDomain.CreateDomain("stress", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack takes a static method with no captured state, which is why the pass
                // is the static StressTestPass.
                domain.DoCallBack(StressTestPass);
            }
            finally
            {
                // Unloading in finally tears down whatever the pass left running in that domain,
                // even when an assert throws.
                AppDomain.Unload(domain);
            }
        }

        private static void StressTestPass()
        {
            string bml = InstrumentRun.Write(new RunParameters { Cycles = 1 }, NewFolder("stress"));
            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            string error;
            // The run is already open before the form starts, so the close handler has a file to
            // close.
            Assert.Equal(0, engine.LoadFile(bml, out error));
            List<string> calls = new List<string>();
            // Both handlers log their call, so the order of events can be checked after the thread
            // ends, and then act on the engine.
            OpenFileEvent onOpen = (s, e) => { calls.Add("open " + e.Data); engine.LoadFile(e.Data, out error); };
            EventHubEvent onClose = (s, e) => { calls.Add("close"); engine.CloseFile(); };
            EventHub.AddHandler(FrameworkEvent.FileOpen, onOpen);
            EventHub.AddHandler(FrameworkEvent.CloseOpenFile, onClose);
            // Written on the STA thread and read only after Join has returned.
            string copied = null;
            Exception failure = null;
            // WinForms and the clipboard need an STA thread with a message loop, so the form runs
            // on this thread and not on the test thread.
            Thread sta = new Thread(() =>
            {
                // all windows on this thread: Mono hands the worker's completion to the thread of the first one
                VelnoRiaController controller = new VelnoRiaController();
                controller.InitModule();
                controller.AddConsole(new TestConsole());
                // The engine loaded above is passed to the form; the second argument is left null.
                StressTestForm form = new StressTestForm(controller, null, engine);
                ((NumericUpDown)Field(form, "numIter")).Value = 1;
                ((BackgroundWorker)Field(form, "backgroundWorker1")).RunWorkerCompleted += delegate
                {
                    // When the pass ends, the copied text is read from the clipboard and the form
                    // is closed, which ends Application.Run.
                    calls.Add("completed");
                    copied = Clipboard.GetText();
                    form.Close();
                };
                form.Shown += delegate
                {
                    calls.Add("shown");
                    try
                    {
                        // The Start button's handler is private, so it is found and invoked
                        // through reflection.
                        MethodInfo start = form.GetType().GetMethod("button1_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                        start.Invoke(form, new object[] { null, EventArgs.Empty });
                        // a second Start while the pass runs is ignored
                        start.Invoke(form, new object[] { null, EventArgs.Empty });
                    }
                    catch (Exception ex)
                    {
                        // Any exception is kept for the test thread and the form is closed, so
                        // Join does not wait out its timeout.
                        failure = ex;
                        form.Close();
                    }
                };
                // Runs the message loop until the form closes.
                Application.Run(form);
                controller.UninitModule();
            });
            // Must be set before Start, since the apartment cannot change once the thread runs.
            sta.SetApartmentState(ApartmentState.STA);
            // As a background thread it cannot keep the process alive if the form hangs.
            sta.IsBackground = true;
            try
            {
                sta.Start();
                // Waits at most 60 seconds; on timeout the message lists the events seen and any
                // captured exception.
                Assert.True(sta.Join(60000), "The stress test did not end: " + string.Join(", ", calls) + failure);
            }
            finally
            {
                EventHub.RemoveHandler(FrameworkEvent.FileOpen, onOpen);
                EventHub.RemoveHandler(FrameworkEvent.CloseOpenFile, onClose);
            }

            Assert.Null(failure);
            // Exactly one close and one reopen of the same file, so the second Start added
            // nothing.
            Assert.Equal(new[] { "shown", "close", "open " + bml, "completed" }, calls);
            string[] lines = copied.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.True(long.Parse(lines[0]) > 0 && long.Parse(lines[3]) > 0, copied);
            Assert.Equal("", lines[1] + lines[2]);
        }

        private static object Field(object o, string name)
        {
            // Reads a private instance field by name; for an unknown name GetField returns null
            // and the call throws.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }
    }
}
