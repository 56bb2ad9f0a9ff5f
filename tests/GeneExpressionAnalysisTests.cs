using System;
using System.IO;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // J7: a gene-expression run from the instrument stand-in, analysed by the framework from AnalysisConfig/GeneExpression.xml.
    [Collection("AppPaths")]
    public class GeneExpressionAnalysisTests
    {
        private static string ConfigFile()
        {
            string program = new Uri(typeof(GeneExpressionAnalysisTests).Assembly.CodeBase).LocalPath;
            for (DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(program)); d != null; d = d.Parent)
            {
                string file = Path.Combine(d.FullName, "AnalysisConfig", "GeneExpression.xml");
                if (File.Exists(file))
                    return file;
            }
            throw new FileNotFoundException("AnalysisConfig/GeneExpression.xml");
        }

        private static string WriteRun(string name, RunParameters p)
        {
            string folder = Path.Combine(Path.GetTempPath(), "GeneExpressionAnalysisTests", name);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            return InstrumentRun.Write(p, folder);
        }

        // What the engine does: open the run with the configuration, analyse when it is not processed yet.
        private static CZenrevioAlgFW Open(string bml)
        {
            CZenrevioAlgFW fw = new CZenrevioAlgFW(ConfigFile(), bml);
            fw.ApplicationType = VelnoRiaApplications.GeneExpression;
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.InitFrameWork());
            return fw;
        }

        private static C2DDouble Result(CZenrevioAlgFW fw, string name, int color)
        {
            return ((C1D2DDouble)fw.APP.m_dataObjectList[fw.APP.GetDataIndexFromName(name)]).m_data[color];
        }

        [Fact]
        public void CtValuesFollowTheCurvesAndAreRestoredWhenReopened()
        {
            RunParameters p = new RunParameters();
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 12; y++)
                    if (x % 4 != 3)
                        p.Chamber(x, y).Ct = 18 + x + (y % 3);
            string bml = WriteRun("ge", p);

            CZenrevioAlgFW fw = Open(bml);
            Assert.False(fw.IsProcessed());
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.PerformAnalysis());
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(bml), "ChipRun.Processed.bin")));
            Assert.Contains("FAM.Ct Value.Ct Value", fw.Presentation.TableHeaderUsed);

            C2DDouble ct = Result(fw, "CtValues", 1), quality = Result(fw, "QualityScore", 1);
            double offset = ct.m_data[0, 0] - p.Chamber(0, 0).Ct;
            for (int x = 0; x < 12; x++)
            {
                for (int y = 0; y < 12; y++)
                {
                    if (x % 4 == 3)
                    {
                        Assert.Equal(999, ct.m_data[x, y]);
                        Assert.True(quality.m_data[x, y] < 0.5);
                    }
                    else
                    {
                        Assert.InRange(ct.m_data[x, y] - p.Chamber(x, y).Ct, offset - 0.3, offset + 0.3);
                        Assert.True(quality.m_data[x, y] > 0.8);
                    }
                }
            }

            CZenrevioAlgFW reopened = Open(bml);
            Assert.True(reopened.IsProcessed());
            Assert.Equal(ct.m_data, Result(reopened, "CtValues", 1).m_data);
        }

        // Every reporter dye is its own colour: ratios, Ct and the presentation's columns per probe type.
        [Fact]
        public void EachReporterDyeGetsItsOwnCt()
        {
            RunParameters p = new RunParameters { ReporterDyes = new[] { "FAM", "VIC" }, Cycles = 36 };
            p.Chamber(2, 5).Ct = 20;
            p.Chamber(2, 5).Ratio = 1;
            p.Chamber(7, 1).Ct = 26;
            p.Chamber(7, 1).Ratio = 0;
            CZenrevioAlgFW fw = Open(WriteRun("twodyes", p));
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.PerformAnalysis());

            Assert.NotEqual(999, Result(fw, "CtValues", 1).m_data[2, 5]);
            Assert.Equal(999, Result(fw, "CtValues", 1).m_data[7, 1]);
            Assert.Equal(999, Result(fw, "CtValues", 2).m_data[2, 5]);
            Assert.NotEqual(999, Result(fw, "CtValues", 2).m_data[7, 1]);
            Assert.Contains("VIC.Ct Value.Ct Value", fw.Presentation.TableHeaderUsed);
        }
    }
}
