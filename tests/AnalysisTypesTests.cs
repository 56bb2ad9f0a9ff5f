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
    // J8-J10: runs from the instrument stand-in, analysed by the framework from AnalysisConfig/<type>/<type>.xml.
    [Collection("AppPaths")]
    public class AnalysisTypesTests
    {
        private static string ConfigFile(string type)
        {
            string program = new Uri(typeof(AnalysisTypesTests).Assembly.CodeBase).LocalPath;
            for (DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(program)); d != null; d = d.Parent)
            {
                string file = Path.Combine(d.FullName, "AnalysisConfig", type, type + ".xml");
                if (File.Exists(file))
                    return file;
            }
            throw new FileNotFoundException("AnalysisConfig/" + type);
        }

        private static ChipRun WriteRun(string name, RunParameters p, out string bml)
        {
            string folder = Path.Combine(Path.GetTempPath(), "AnalysisTypesTests", name);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            bml = InstrumentRun.Write(p, folder);
            return ChipRun.Open(bml);
        }

        private static object Result(CZenrevioAlgFW fw, string name)
        {
            int index = fw.APP.GetDataIndexFromName(name);
            Assert.True(index >= 0, name);
            return fw.APP.m_dataObjectList[index];
        }

        // J8: Tm of each chamber from the melt curves; the genotyping clustering groups the samples of each assay by curve.
        [Fact]
        public void MeltingTmAndCallsFollowTheMeltCurves()
        {
            RunParameters p = new RunParameters { Application = VelnoRiaApplications.MeltingCurve, ReporterDyes = new[] { "EvaGreen" }, MeltStart = 70, MeltEnd = 90, MeltStep = 0.5 };
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 12; y++)
                    p.Chamber(x, y).Tm = y < 6 ? 78 : 84.5;
            string bml;
            ChipRun run = WriteRun("mc", p, out bml);
            ((MeltingCurveAppData)run.ApplicationData).AnalysisType = MeltingCurveAnalysisType.GenotypingDiploid;

            CZenrevioAlgFW fw = new CZenrevioAlgFW(ConfigFile("MeltingCurve"), run, bml);
            fw.ApplicationType = VelnoRiaApplications.MeltingCurve;
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.InitMCAFrameWork());
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.PerformAnalysis());
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(bml), "ChipRun.GD.Processed.bin")));

            C2DDouble tm = ((C1D2DDouble)Result(fw, "TmValues")).m_data[1];
            C2DInt calls = ((C1D2DInt)Result(fw, "FinalCalls")).m_data[1];
            for (int x = 0; x < 12; x++)
            {
                for (int y = 0; y < 12; y++)
                {
                    Assert.InRange(tm.m_data[x, y], p.Chamber(x, y).Tm - 0.5, p.Chamber(x, y).Tm + 0.5);
                    Assert.Equal(calls.m_data[x, y] == calls.m_data[x, 0], y < 6);
                }
            }
        }

        // J9: allele calls from the two dyes' ratios (FAM share 0.9 / 0.5 / 0.1 by sample), with the no-template control in row 11.
        [Fact]
        public void SnpCallsFollowTheDyeRatios()
        {
            RunParameters p = new RunParameters { Application = VelnoRiaApplications.SNP, ReporterDyes = new[] { "FAM", "VIC" }, Cycles = 1, FirstCycle = 40 };
            for (int x = 0; x < 12; x++)
            {
                for (int y = 0; y < 11; y++)
                {
                    p.Chamber(x, y).Ct = 20;
                    p.Chamber(x, y).Ratio = y < 4 ? 0.9 : y < 8 ? 0.5 : 0.1;
                }
            }
            string bml;
            ChipRun run = WriteRun("snp", p, out bml);
            Assert.True(run.GetSample(0, 11).SetTypeByName("NTC"));

            CZenrevioAlgFW fw = new CZenrevioAlgFW(ConfigFile("SNP"), run, bml);
            fw.ApplicationType = VelnoRiaApplications.SNP;
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.InitSNPFrameWork());
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.PerformAnalysis());

            C2DInt calls = (C2DInt)Result(fw, "SNPFinalCalls");
            for (int y = 0; y < 11; y++)
            {
                SNPCallDefinition expected = y < 4 ? SNPCallDefinition.Allele11 : y < 8 ? SNPCallDefinition.Allele12 : SNPCallDefinition.Allele22;
                for (int x = 0; x < 12; x++)
                    Assert.Equal((int)expected, calls.m_data[x, y]);
            }
            Assert.Equal("XY", ((C2DString)Result(fw, "SNPSymbolCalls")).m_data[0, 5]);
        }

        // J10: hits per block follow the chambers drawn with an amplification curve; the Poisson correction counts more.
        [Fact]
        public void DigitalCountsPerBlockFollowTheHits()
        {
            RunParameters p = new RunParameters { ChipType = "D4.100", Application = VelnoRiaApplications.DID, Cycles = 30 };
            int[] expected = new int[4];
            for (int x = 0; x < 20; x++)
            {
                for (int y = 0; y < 20; y++)
                {
                    if ((x < 10 && y < 10 && (x + y) % 3 == 0) || (x >= 10 && y >= 10 && x < 12))
                    {
                        p.Chamber(x, y).Ct = 22;
                        expected[(y / 10) * 2 + x / 10]++;
                    }
                }
            }
            string bml;
            ChipRun run = WriteRun("did", p, out bml);

            // opened from the file, as the engine does: the framework then sizes its PoissonStatistics by the chip's blocks
            CZenrevioAlgFW fw = new CZenrevioAlgFW(ConfigFile("DID"), bml);
            fw.ApplicationType = VelnoRiaApplications.DID;
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.InitDIDFrameWork());
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.PerformAnalysis());

            C2DInt counts = (C2DInt)Result(fw, "HitCounts");
            for (int block = 0; block < 4; block++)
                Assert.Equal(expected[block], counts.m_data[1, run.GetBlockIndex(block % 2 * 10, block / 2 * 10)]);
            Assert.True(fw.m_poissonStatistics.CalculatePoissonCorrectedCount(expected[0]) > expected[0]);
        }

        // Immuno: the well intensity of each chamber follows the level drawn into it, per row and column.
        [Fact]
        public void ImmunoWellIntensitiesFollowTheLevels()
        {
            RunParameters p = new RunParameters { ChipType = "I48.48", Application = VelnoRiaApplications.ImmunoMatrix, ReporterDyes = new[] { "FAM" }, Cycles = 1 };
            for (int x = 0; x < 48; x++)
                for (int y = 0; y < 48; y++)
                    p.Chamber(x, y).Level = (x + y) % 2 == 0 ? 3000 : 500;
            string bml;
            ChipRun run = WriteRun("immuno", p, out bml);

            CZenrevioAlgFW fw = new CZenrevioAlgFW(ConfigFile("ImmunoMatrix"), run, bml);
            fw.ApplicationType = VelnoRiaApplications.ImmunoMatrix;
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.InitImmunoMatrixFrameWork());
            Assert.Equal(eAnalysisERROR.ALGO_NO_ERROR, fw.PerformAnalysis());

            // ImmunoWarpingCorrection puts the chambers' mean intensities into ImmunoBackground (slot 1: the reporter) and their stdevs into ImmunoWell
            C2DInt well = ((C1D2DInt)Result(fw, "ImmunoBackground")).m_data[1];
            for (int x = 0; x < 47; x++)
                for (int y = 0; y < 48; y++)
                    Assert.True((well.m_data[x, y] > well.m_data[x + 1, y] + 1000) == ((x + y) % 2 == 0), x + "," + y);
        }
    }
}
