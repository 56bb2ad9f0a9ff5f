/*
 * Runs generated gene-expression runs through the engine and checks its results against the Ct
 * values drawn into them. Open writes a run to a fresh temporary folder, starts an engine, gives
 * it the configuration found by ConfigFile and loads the run. Result then pulls one colour plane
 * of a named result out of the engine's framework object. The tests check per-chamber Ct and
 * quality, that saved results are restored on reopening without a new analysis, and that each
 * reporter dye is analysed on its own. Tests in the AppPaths collection never run in parallel with
 * each other.
 */
using System;
using System.IO;
using ModuleManagement.Commands;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // A gene-expression run from the instrument stand-in analysed through the engine module with AnalysisConfig/GeneExpression.xml.
    [Collection("AppPaths")]
    public class EngineAnalysisTests
    {
        // AnalysisConfig/GeneExpression.xml of the checkout, found above the test assembly (the other engine tests use it too)
        internal static string ConfigFile()
        {
            // CodeBase gives the assembly location as a URI, and LocalPath turns it into a file
            // path. The search then climbs from that folder towards the root, and the first folder
            // holding the file wins.
            string program = new Uri(typeof(EngineAnalysisTests).Assembly.CodeBase).LocalPath;
            for (DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(program)); d != null; d = d.Parent)
            {
                string file = Path.Combine(d.FullName, "AnalysisConfig", "GeneExpression.xml");
                if (File.Exists(file))
                    return file;
            }
            // Reaching the root without a match stops the test here rather than later inside the
            // engine.
            throw new FileNotFoundException("AnalysisConfig/GeneExpression.xml");
        }

        private static C2DDouble Result(ChipRunEngine engine, string name, int color)
        {
            object o;
            // GetData must return 0. The object is cast to the framework type, the named entry is
            // found by index and cast to a list of 2D planes, and one plane is returned per colour
            // index. The dye test shows that colour 1 holds the first reporter dye and colour 2
            // the second.
            Assert.Equal(0, engine.GetData(GECommand.CMD_GetFrameWorkObject, "", out o));
            CZenrevioAlgFW fw = (CZenrevioAlgFW)o;
            return ((C1D2DDouble)fw.APP.m_dataObjectList[fw.APP.GetDataIndexFromName(name)]).m_data[color];
        }

        private static ChipRunEngine Open(RunParameters p, out string bml)
        {
            // Each call writes into a new GUID-named temporary folder, so results saved next to
            // the bml never collide between tests.
            bml = InstrumentRun.Write(p, Path.Combine(Path.GetTempPath(), "EngineAnalysisTests_" + Guid.NewGuid().ToString("N")));
            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            // The configuration is set before LoadFile, the order every engine test here keeps.
            engine.SetData(GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, "", ConfigFile());
            string error;
            Assert.Equal(0, engine.LoadFile(bml, out error));
            return engine;
        }

        // Ct and quality of each chamber follow the curves drawn into the images; results are saved and restored on reopening.
        [Fact]
        public void AnalysedRunGivesCtThatFollowsTheCurvesAndReopensWithoutAnalysis()
        {
            // The drawn Ct is 18 + x + (y % 3); for example, chamber (5, 4) gets 18 + 5 + 1 = 24.
            // Columns with x % 4 == 3, that is 3, 7 and 11, get no curve at all.
            RunParameters p = new RunParameters();
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 12; y++)
                    if (x % 4 != 3)
                        p.Chamber(x, y).Ct = 18 + x + (y % 3);
            string bml, error;
            ChipRunEngine engine = Open(p, out bml);
            object need;
            // A freshly loaded run that has not been analysed asks for background analysis.
            engine.GetData(GECommand.CMD_NeedBackgroundWalker, "", out need);
            Assert.Equal(true, need);
            Assert.Equal(0, engine.PerformAnalysis());
            // Analysis saves its results next to the run file.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(bml), "ChipRun.Processed.bin")));

            C2DDouble ct = Result(engine, "CtValues", 1), quality = Result(engine, "QualityScore", 1);
            // The engine's Ct may differ from the drawn value by a constant. The offset is taken
            // from chamber (0, 0), and every other chamber with a curve must stay within 0.3 of
            // it.
            double offset = ct.m_data[0, 0] - p.Chamber(0, 0).Ct;
            for (int x = 0; x < 12; x++)
            {
                for (int y = 0; y < 12; y++)
                {
                    if (x % 4 == 3)
                    {
                        Assert.Equal(DataAnalysisConstants.INVALID_CT_VALUE, ct.m_data[x, y]);
                        Assert.True(quality.m_data[x, y] < 0.5);
                    }
                    else
                    {
                        Assert.InRange(ct.m_data[x, y] - p.Chamber(x, y).Ct, offset - 0.3, offset + 0.3);
                        Assert.True(quality.m_data[x, y] > 0.8);
                    }
                }
            }

            // Reopening must find the saved results: the run counts as processed, no background
            // analysis is requested, and the Ct plane equals the one analysed before.
            engine.CloseFile();
            Assert.Equal(0, engine.LoadFile(bml, out error));
            Assert.True(engine.IsDataProcessed());
            engine.GetData(GECommand.CMD_NeedBackgroundWalker, "", out need);
            Assert.Equal(false, need);
            Assert.Equal(ct.m_data, Result(engine, "CtValues", 1).m_data);
            engine.DeinitializeEngine();
        }

        // Every reporter dye is its own colour: ratios, Ct and the presentation's columns per probe type.
        [Fact]
        public void EachReporterDyeGetsItsOwnCt()
        {
            // Ratio splits the drawn signal between the two dyes: 1 puts it all in FAM and 0 all
            // in VIC. Chamber (2, 5) must therefore have a FAM Ct and no VIC Ct, and chamber (7,
            // 1) the reverse.
            RunParameters p = new RunParameters { ReporterDyes = new[] { "FAM", "VIC" }, Cycles = 36 };
            p.Chamber(2, 5).Ct = 20;
            p.Chamber(2, 5).Ratio = 1;
            p.Chamber(7, 1).Ct = 26;
            p.Chamber(7, 1).Ratio = 0;
            string bml;
            ChipRunEngine engine = Open(p, out bml);
            Assert.Equal(0, engine.PerformAnalysis());

            Assert.NotEqual(DataAnalysisConstants.INVALID_CT_VALUE, Result(engine, "CtValues", 1).m_data[2, 5]);
            Assert.Equal(DataAnalysisConstants.INVALID_CT_VALUE, Result(engine, "CtValues", 1).m_data[7, 1]);
            Assert.Equal(DataAnalysisConstants.INVALID_CT_VALUE, Result(engine, "CtValues", 2).m_data[2, 5]);
            Assert.NotEqual(DataAnalysisConstants.INVALID_CT_VALUE, Result(engine, "CtValues", 2).m_data[7, 1]);
            object o;
            engine.GetData(GECommand.CMD_GetFrameWorkObject, "", out o);
            // The result table's headers carry the dye name, so VIC gets its own Ct column.
            Assert.Contains("VIC.Ct Value.Ct Value", ((CZenrevioAlgFW)o).Presentation.TableHeaderUsed);
            engine.DeinitializeEngine();
        }
    }
}
