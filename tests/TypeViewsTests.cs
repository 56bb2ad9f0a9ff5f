/*
 * Runs SNP, melting curve, immuno and digital runs end to end. RunParameters set each chamber's
 * Ct, ratio, Tm or level, InstrumentRun.Write turns them into a run file, and a ChipRunEngine
 * loads and analyses that file. The tests then read the results as the views do: through GetData
 * and GetDataAt with heat map commands, through the CallMapView control, or straight from the
 * analysis framework's named data objects. Analysed returns an initialized engine with the run
 * loaded, and every test ends it with DeinitializeEngine in finally.
 */
using System;
using System.IO;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Instrument;
using Pelmemex.VelnoRia.MatrixUI;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // The results of melting curve, SNP, immuno and digital runs from the instrument stand-in, analysed by the engine, in the views' data.
    [Collection("AppPaths")]
    public class TypeViewsTests
    {
        /// <summary>
        /// Writes the run into a new temporary folder; given ntc, it reopens the file, gives sample
        /// (0, 11) that type name and saves. The engine is then initialized and given the analysis
        /// configuration, EngineAnalysisTests.ConfigFile() unless one is passed. It then loads and
        /// analyses the run, each step asserted to return 0, and the caller must deinitialize it.
        /// </summary>
        private static ChipRunEngine Analysed(RunParameters p, string name, string ntc = null, string config = null)
        {
            string bml = InstrumentRun.Write(p, Path.Combine(Path.GetTempPath(), "TypeViewsTests_" + Guid.NewGuid().ToString("N"), name));
            if (ntc != null)
            {
                ChipRun run = ChipRun.Open(bml);
                // The && keeps SaveAs from running if the type name is rejected, and either
                // failure fails the test.
                Assert.True(run.GetSample(0, 11).SetTypeByName(ntc) && ChipRun.SaveAs(run, bml));
            }
            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            engine.SetData(GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, "", config ?? EngineAnalysisTests.ConfigFile());
            string error;
            Assert.Equal(0, engine.LoadFile(bml, out error));
            Assert.Equal(0, engine.PerformAnalysis());
            return engine;
        }

        // an SNP run whose image rows 0-3, 4-7 and 8-10 have the ratios 0.9, 0.5 and 0.1 (row 11 stays empty)
        private static RunParameters ThreeGenotypeSnpRun()
        {
            // Rows 0 to 10 of the 12×12 chambers get Ct 20 and a ratio by band of rows; there is
            // one cycle, starting at 40.
            RunParameters p = new RunParameters { Application = VelnoRiaApplications.SNP, ReporterDyes = new[] { "FAM", "VIC" }, Cycles = 1, FirstCycle = 40 };
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 11; y++)
                {
                    p.Chamber(x, y).Ct = 20;
                    p.Chamber(x, y).Ratio = y < 4 ? 0.9 : y < 8 ? 0.5 : 0.1;
                }
            return p;
        }

        // the call map shows an SNP run's call symbols, and only SNP and melting curve runs keep it
        [Fact]
        public void CallMapShowsTheSnpCalls()
        {
            RunParameters p = ThreeGenotypeSnpRun();
            ChipRunEngine engine = Analysed(p, "snp", "NTC");
            try
            {
                object removed;
                // The answer is false for SNP and melting curve runs, so the view stays, and true
                // for digital runs.
                engine.GetDataAt("Can View Be Removed", "SNP, MeltingCurve", "", out removed);
                Assert.Equal(false, removed);
                engine.GetDataAt("Can View Be Removed", "DID", "", out removed);
                Assert.Equal(true, removed);
                using (CallMapView view = new CallMapView())
                {
                    view.AddEngineInterface(engine);
                    // Initialize and MakeViewActive come before the grid is read.
                    view.Initialize();
                    view.MakeViewActive();
                    // The first child control is the matrix grid, whose combo box must start on
                    // DATA_CALL.
                    MatrixGridUI grid = (MatrixGridUI)view.Controls[0];
                    Assert.Equal(ChipRunEngine.DATA_CALL, grid.ComboBox1.SelectedItem);
                    // Every filled chamber shows its band's call: ratio 0.9 gives XX, 0.5 gives XY
                    // and 0.1 gives YY.
                    for (int y = 0; y < 11; y++)
                        for (int x = 0; x < 12; x++)
                            Assert.Equal(y < 4 ? "XX" : y < 8 ? "XY" : "YY", grid.GetCell(x, y).ValueLabel);
                }
                // labels set as the allele settings dialog sets them are kept with the run and shown when it is reopened
                GenoTypeLabelingSetup labels = new GenoTypeLabelingSetup("FAM", "VIC") { Allele1Symbol = 'A', Allele2Symbol = 'G' };
                // The label setup goes to the engine; saving, closing and loading the same file
                // then shows that the symbols come back with the run.
                engine.SetData(ChipRunEngine.CMD_SetLabelSetup, "", labels);
                // The engine's run is the current chip run of the ChipRunControl singleton, so its
                // file name is the one saved and reloaded.
                string bml = ChipRunControl.GetSingleton().GetCurrentChipRun().Filename, error;
                Assert.Equal(0, engine.SaveFile(bml));
                engine.CloseFile();
                Assert.Equal(0, engine.LoadFile(bml, out error));
                object map;
                engine.GetDataAt(ChipRunEngine.CMD_GetHeatMapData, ChipRunEngine.DATA_CALL, "", out map);
                // Heat map items run row by row, 12 to a row, so item 5 × 12 = 60 is chamber (0,
                // 5) in the 0.5 band; its heterozygous call now reads "AG", the allele 1 symbol
                // followed by the allele 2 symbol.
                Assert.Equal("AG", ((HeatMapData)map).HeatMapDataItems[5 * 12].ValueLabel);
            }
            finally
            {
                engine.DeinitializeEngine();
            }
        }

        // with an SNP analysis file whose auto calls need a confidence of 80, a chamber between two clusters
        // (confidence about 73) is no call and the others keep their calls
        [Fact]
        public void SnpAutoCallBelowTheMinimumConfidenceIsNoCall()
        {
            // This is a copy of the shipped SNP configuration, with Presentation.xml unchanged and
            // the first MinimumConfidence in SNP.xml raised.
            string config = Path.Combine(Path.GetTempPath(), "TypeViewsTests_" + Guid.NewGuid().ToString("N"), "SNP");
            string shipped = Path.Combine(Path.GetDirectoryName(EngineAnalysisTests.ConfigFile()), "SNP");
            Directory.CreateDirectory(config);
            File.Copy(Path.Combine(shipped, "Presentation.xml"), Path.Combine(config, "Presentation.xml"));
            string xml = File.ReadAllText(Path.Combine(shipped, "SNP.xml"));
            string minimum = "Name=\"MinimumConfidence\" DataType=\"double\" Value=\"";
            // The index points just past the opening quote of the first match; removing three
            // characters drops "0.5", and "80" takes its place.
            int auto = xml.IndexOf(minimum) + minimum.Length; // the first is AutoSNPCalling's "0.5"
            File.WriteAllText(Path.Combine(config, "SNP.xml"), xml.Remove(auto, 3).Insert(auto, "80"));

            RunParameters p = ThreeGenotypeSnpRun();
            // Chamber (3, 1) now lies between the 0.9 and 0.5 clusters.
            p.Chamber(3, 1).Ratio = 0.7;
            ChipRunEngine engine = Analysed(p, "snp", "NTC", Path.Combine(config, "SNP.xml"));
            try
            {
                object o;
                engine.GetData(GECommand.CMD_GetFrameWorkObject, "", out o);
                CZenrevioAlgFW fw = (CZenrevioAlgFW)o;
                // SNPAutoCalls is looked up by name in the application's data list, as a 2-D
                // integer array indexed [x, y].
                C2DInt calls = (C2DInt)fw.APP.m_dataObjectList[fw.APP.GetDataIndexFromName("SNPAutoCalls")];
                // The chamber below confidence 80 gets code 4, the no call; (4, 1) in the 0.9 band
                // keeps 0, and (3, 5) in the 0.5 band keeps 1.
                Assert.Equal(4, calls.m_data[3, 1]);
                Assert.Equal(0, calls.m_data[4, 1]);
                Assert.Equal(1, calls.m_data[3, 5]);
            }
            finally
            {
                engine.DeinitializeEngine();
            }
        }

        // a melting curve run's Tm and calls by sample, restored from its analysis type's results when the run is reopened
        [Fact]
        public void MeltingRunReopensWithItsTmAndCalls()
        {
            // Rows 0 to 5 melt at 76 and rows 6 to 11 at 82, with one dye and the diploid
            // genotyping analysis.
            RunParameters p = new RunParameters { Application = VelnoRiaApplications.MeltingCurve, ReporterDyes = new[] { "EvaGreen" }, MeltAnalysis = MeltingCurveAnalysisType.GenotypingDiploid };
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 12; y++)
                    p.Chamber(x, y).Tm = y < 6 ? 76 : 82;
            ChipRunEngine engine = Analysed(p, "mc");
            try
            {
                // Closing and reloading the saved run means the asserts test the restored results,
                // not the first analysis.
                string bml = ChipRunControl.GetSingleton().GetCurrentChipRun().Filename, error;
                engine.CloseFile();
                Assert.Equal(0, engine.LoadFile(bml, out error));
                object tm, calls;
                engine.GetDataAt(ChipRunEngine.CMD_GetHeatMapData, ChipRunEngine.DATA_TM, "", out tm);
                engine.GetDataAt(ChipRunEngine.CMD_GetHeatMapData, ChipRunEngine.DATA_CALL, "", out calls);
                for (int i = 0; i < 144; i++)
                {
                    // Item i is in row i / 12, and each Tm must be within 0.5 of that row's set
                    // value.
                    Assert.InRange((double)((HeatMapData)tm).HeatMapDataItems[i].Value, i / 12 < 6 ? 75.5 : 81.5, i / 12 < 6 ? 76.5 : 82.5);
                    // Exactly the chambers of rows 0 to 5 share item 0's call label, so the two Tm
                    // groups must get different calls.
                    Assert.Equal(i / 12 < 6, ((HeatMapData)calls).HeatMapDataItems[i].ValueLabel == ((HeatMapData)calls).HeatMapDataItems[0].ValueLabel);
                }
            }
            finally
            {
                engine.DeinitializeEngine();
            }
        }

        // an immuno run's heat map offers the intensities its analysis reads from the images, and no Ct
        [Fact]
        public void ImmunoHeatMapGivesTheAnalysedIntensities()
        {
            // A 48×48 immuno chip with one reporter, bright in columns 0 to 23 (3000) and dim in
            // columns 24 to 47 (500).
            RunParameters p = new RunParameters { ChipType = "I48.48", Application = VelnoRiaApplications.ImmunoMatrix, ReporterDyes = new[] { "FAM" }, Cycles = 1 };
            for (int x = 0; x < 48; x++)
                for (int y = 0; y < 48; y++)
                    p.Chamber(x, y).Level = x < 24 ? 3000 : 500;
            ChipRunEngine engine = Analysed(p, "immuno");
            try
            {
                object names, map;
                engine.GetData(ChipRunEngine.CMD_GetHeatMapDataNames, "", out names);
                Assert.DoesNotContain(ChipRunEngine.DATA_CT, (System.Collections.Generic.List<string>)names);
                engine.GetDataAt(ChipRunEngine.CMD_GetHeatMapData, ChipRunEngine.DATA_INTENSITY, "", out map);
                foreach (HeatMapDataItem item in ((HeatMapData)map).HeatMapDataItems)
                    Assert.InRange((double)item.Value, 1, 6000);
                // Item 0 is in the bright half and item 47 in the dim half (row 0, columns 0 and
                // 47), and they must differ by more than 1000.
                Assert.True((double)((HeatMapData)map).HeatMapDataItems[0].Value > (double)((HeatMapData)map).HeatMapDataItems[47].Value + 1000);
            }
            finally
            {
                engine.DeinitializeEngine();
            }
        }

        // an immuno run of two shots fits the reporter channel's background over both shots
        [Fact]
        public void ImmunoZStackFitsTheReporterBackgroundOfEveryShot()
        {
            // Cycles = 2 gives the two shots; no chamber levels are set.
            RunParameters p = new RunParameters { ChipType = "I48.48", Application = VelnoRiaApplications.ImmunoMatrix, ReporterDyes = new[] { "FAM" }, Cycles = 2 };
            ChipRunEngine engine = Analysed(p, "immuno-z");
            try
            {
                object o;
                engine.GetData(GECommand.CMD_GetFrameWorkObject, "", out o);
                CZenrevioAlgFW fw = (CZenrevioAlgFW)o;
                C1D2DInt background = (C1D2DInt)fw.APP.m_dataObjectList[fw.APP.GetDataIndexFromName("ImmunoBackgroundNoAdjust")];
                // m_data[1] is the second shot, and its background at [10, 10] must be within 100
                // of InstrumentRun.Background.
                Assert.InRange(background.m_data[1].m_data[10, 10], InstrumentRun.Background - 100, InstrumentRun.Background + 100);
            }
            finally
            {
                engine.DeinitializeEngine();
            }
        }

        // a digital run's heat map offers each block's hit count corrected by PoissonStatistics
        [Fact]
        public void DigitalHeatMapGivesTheCorrectedCountOfEachBlock()
        {
            // Chambers with x and y below 10 are set in a checkerboard, so 50 of those 100 get Ct
            // 22. The asserts expect them to count in the first block and the last block to have
            // no hits.
            RunParameters p = new RunParameters { ChipType = "D4.100", Application = VelnoRiaApplications.DID, Cycles = 30 };
            for (int x = 0; x < 10; x++)
                for (int y = 0; y < 10; y++)
                    if ((x + y) % 2 == 0)
                        p.Chamber(x, y).Ct = 22;
            ChipRunEngine engine = Analysed(p, "did");
            try
            {
                object names, map;
                engine.GetData(ChipRunEngine.CMD_GetHeatMapDataNames, "", out names);
                Assert.Contains(ChipRunEngine.DATA_CORRECTED, (System.Collections.Generic.List<string>)names);
                engine.GetDataAt(ChipRunEngine.CMD_GetHeatMapData, ChipRunEngine.DATA_CORRECTED, "", out map);
                HeatMapData data = (HeatMapData)map;
                double block0 = (double)data.HeatMapDataItems[0].Value, block3 = (double)data.HeatMapDataItems[data.HeatMapDataItems.Count - 1].Value;
                // The corrected count of the first block must exceed its raw 50 hits, and the
                // empty last block must stay at 0.
                Assert.True(block0 > 50, block0.ToString());
                Assert.Equal(0, block3);
            }
            finally
            {
                engine.DeinitializeEngine();
            }
        }
    }
}
