/*
 * Checks that the heat map view shows chamber intensities from a run written to disk. A synthetic
 * run is written to a temp folder and loaded into an initialised ChipRunEngine. The view is then
 * given the engine, initialised and made active before its grid is inspected. The engine is
 * deinitialised in a finally block.
 */
using System.IO;
using System.Windows.Forms;
using ModuleManagement;
using Pelmemex.VelnoRia.Instrument;
using Pelmemex.VelnoRia.MatrixUI;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // The views of an open run, created and fed as the program does: module, engine, activation.
    public class ViewsTests
    {
        // Before analysis the heat map colours each chamber by its intensity in the reporter's last image.
        [Fact]
        public void HeatMapShowsTheChamberIntensitiesOfTheRun()
        {
            RunParameters p = new RunParameters { Cycles = 8 };
            // A lower Ct marks an earlier chamber. The test expects Ct 2 at (2,3) to be brighter
            // than Ct 7 at (5,5), and the unset chamber (0,0) to be dimmest.
            p.Chamber(2, 3).Ct = 2;
            p.Chamber(5, 5).Ct = 7;
            // A GUID in the folder name keeps each run's files separate.
            string folder = Path.Combine(Path.GetTempPath(), "ViewsTests_" + System.Guid.NewGuid().ToString("N"));
            string bml = InstrumentRun.Write(p, folder);

            ChipRunEngine engine = new ChipRunEngine();
            engine.InitializeEngine();
            string error;
            // The test requires a return of 0. The error text is not checked.
            Assert.Equal(0, engine.LoadFile(bml, out error));
            try
            {
                using (HeatMapView view = new HeatMapView())
                {
                    view.AddEngineInterface(engine);
                    view.Initialize();
                    view.MakeViewActive();

                    // The view's first child is its MatrixGridUI, which the test expects to be
                    // 12x12.
                    MatrixGridUI grid = (MatrixGridUI)view.Controls[0];
                    Assert.Equal(new System.Drawing.Size(12, 12), grid.MatrixGridSize);
                    float early = grid.GetCell(2, 3).Value, late = grid.GetCell(5, 5).Value, flat = grid.GetCell(0, 0).Value;
                    Assert.True(early > late && late > flat, early + " " + late + " " + flat);
                }
            }
            finally
            {
                engine.DeinitializeEngine();
            }
        }
    }
}
