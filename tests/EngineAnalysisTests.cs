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
    // J7 through the engine module: a stand-in run analysed by PerformAnalysis, its Ct restored when reopened.
    [Collection("AppPaths")]
    public class EngineAnalysisTests
    {
        private static string ConfigFile()
        {
            string program = new Uri(typeof(EngineAnalysisTests).Assembly.CodeBase).LocalPath;
            for (DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(program)); d != null; d = d.Parent)
            {
                string file = Path.Combine(d.FullName, "AnalysisConfig", "GeneExpression.xml");
                if (File.Exists(file))
                    return file;
            }
            throw new FileNotFoundException("AnalysisConfig/GeneExpression.xml");
        }

        private static C2DDouble Ct(ChipRunEngine engine)
        {
            object o;
            Assert.Equal(0, engine.GetData(GECommand.CMD_GetFrameWorkObject, "", out o));
            CZenrevioAlgFW fw = (CZenrevioAlgFW)o;
            return ((C1D2DDouble)fw.APP.m_dataObjectList[fw.APP.GetDataIndexFromName("CtValues")]).m_data[1];
        }

        [Fact]
        public void AnalysedRunGivesCtAndReopensWithoutAnalysis()
        {
            RunParameters p = new RunParameters();
            for (int x = 0; x < 6; x++)
                for (int y = 0; y < 12; y++)
                    p.Chamber(x, y).Ct = 20;
            string folder = Path.Combine(Path.GetTempPath(), "EngineAnalysisTests");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            string bml = InstrumentRun.Write(p, folder);

            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            engine.SetData(GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, "", ConfigFile());
            string error;
            Assert.Equal(0, engine.LoadFile(bml, out error));
            object need;
            engine.GetData(GECommand.CMD_NeedBackgroundWalker, "", out need);
            Assert.Equal(true, need);
            Assert.Equal(0, engine.PerformAnalysis());
            double first = Ct(engine).m_data[0, 0];
            Assert.InRange(first, 15, 25);
            Assert.Equal(999, Ct(engine).m_data[8, 0]);

            engine.CloseFile();
            Assert.Equal(0, engine.LoadFile(bml, out error));
            Assert.True(engine.IsDataProcessed());
            engine.GetData(GECommand.CMD_NeedBackgroundWalker, "", out need);
            Assert.Equal(false, need);
            Assert.Equal(first, Ct(engine).m_data[0, 0]);
            engine.DeinitializeEngine();
        }
    }
}
