/*
 * Runs an analysis, moves every chamber by hand through the engine, and analyses again. The test
 * expects the ripping box of chamber (0, 0) to move by the same offset. Box fetches the analysis
 * framework from the engine and returns the RippingResults box for the first shot and first dye at
 * (x, y).
 */
using System.Drawing;
using System.IO;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // Through the engine module: chambers moved by hand are where the next analysis rips.
    [Collection("AppPaths")]
    public class GridEditTests
    {
        private static CBoxData Box(ChipRunEngine engine, int x, int y)
        {
            object o;
            engine.GetData(GECommand.CMD_GetFrameWorkObject, "", out o);
            CZenrevioAppDefinition app = ((CZenrevioAlgFW)o).APP;
            // GetDataIndexFromName finds the RippingResults item by name. [0, 0] selects shot 0
            // and dye 0, the same layout ExportTests fills.
            return ((C2D2DBoxData)app.m_dataObjectList[app.GetDataIndexFromName("RippingResults")]).m_data[0, 0].m_data[x, y];
        }

        [Fact]
        public void MovedChambersAreUsedByTheNextAnalysis()
        {
            RunParameters p = new RunParameters();
            string folder = Path.Combine(Path.GetTempPath(), "GridEditTests_" + System.Guid.NewGuid().ToString("N"));
            string bml = InstrumentRun.Write(p, folder);

            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            // The analysis configuration is set on the engine before the run is loaded and
            // analysed.
            engine.SetData(GlobalDataGroupNames.ANALYSIS_CONFIG_FILE, "", EngineAnalysisTests.ConfigFile());
            string error;
            Assert.Equal(0, engine.LoadFile(bml, out error));
            Assert.Equal(0, engine.PerformAnalysis());
            CBoxData before = Box(engine, 0, 0);
            // The coordinates are copied out now, so the comparison does not depend on whether the
            // second analysis reuses this box object.
            int beforeX = before.wellx, beforeY = before.welly;

            object o;
            engine.GetData(CommonCommand.CMD_GetGridLocations, "", out o);
            GridResults chambers = (GridResults)o;
            for (int i = 0; i < chambers.ChamberCenters.Length; i++)
                chambers.ChamberCenters[i].Offset(7, 5);
            engine.SetData(CommonCommand.CMD_SetChamberLocations, "", chambers);
            // Both the new locations and the manual-corners flag are set before re-analysing.
            engine.SetData(CommonCommand.CMD_SetCornersWereManuallyFound, "", true);
            Assert.Equal(0, engine.PerformAnalysis());

            CBoxData after = Box(engine, 0, 0);
            Assert.Equal(beforeX + 7, after.wellx);
            Assert.Equal(beforeY + 5, after.welly);
            engine.DeinitializeEngine();
        }
    }
}
