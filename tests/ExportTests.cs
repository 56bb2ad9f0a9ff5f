/*
 * Exports a run's results through the engine and checks the CSV it writes. Results builds an
 * analysis definition in memory with two data items: per-dye Ct values and per-shot, per-dye
 * chamber boxes. The test writes a run and loads it, then writes that definition into the run
 * folder as the process binary. It exports twice to the same path and checks that the file holds
 * one FAM Ct heading, the single Ct value set, and the dose meter section.
 */
using System.Collections;
using System.IO;
using System.Linq;
using ModuleManagement.Constants;
using Pelmemex.VelnoRia.AnalysisEngine.Framework;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.Instrument;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    // File > Export goes to the engine's IEngineExporter, which hands the run's results to CZenrevioAppDefinition.ExportAll.
    public class ExportTests
    {
        // A results definition as the analysis leaves it: Ct values per dye and the ripped chambers.
        private static CZenrevioAppDefinition Results(int nX, int nY, int nShots)
        {
            CZenrevioAppDefinition app = new CZenrevioAppDefinition();
            app.m_iNumXWells = nX;
            app.m_iNumYWells = nY;
            app.m_iNumShoots = nShots;
            app.m_iNumColors = 2;
            app.m_strDyes = new string[] { "ROX", "FAM" };
            // The dimensions run columns, rows, shots and two dyes, followed by two 1 entries.
            // CreateData sizes each item from this list.
            app.m_alDims = new ArrayList { nX, nY, nShots, 2, 1, 1 };
            // Each row pairs a data name with its type name. Row 0 must stay CtValues and row 1
            // RippingResults, because the casts below depend on that order.
            string[,] items = { { "CtValues", "1D2DDouble" }, { "RippingResults", "2D2DBoxData" } };
            app.m_dataList = new CZenrevioData[2];
            app.m_dataObjectList = new ZenrevioData_base[2];
            for (int i = 0; i < 2; i++)
            {
                // m_dataList and m_dataObjectList are matched by index, so entry i describes
                // object i.
                app.m_dataList[i] = new CZenrevioData { Name = items[i, 0], DataType = items[i, 1] };
                DataAllocations.CreateData(items[i, 1], ref app.m_dataObjectList[i], app.m_alDims, items[i, 0]);
                app.m_dataObjectList[i].Init();
            }
            C1D2DDouble ct = (C1D2DDouble)app.m_dataObjectList[0];
            C2D2DBoxData boxes = (C2D2DBoxData)app.m_dataObjectList[1];
            for (int c = 0; c < 2; c++)
            {
                // Each dye gets an nX by nY grid of Ct values. Every shot and dye gets a box grid
                // in which each entry is a new CBoxData, so no entry is left null.
                ct.m_data[c] = new C2DDouble(new ArrayList { nX, nY });
                ct.m_data[c].Init();
                for (int s = 0; s < nShots; s++)
                {
                    boxes.m_data[s, c] = new C2DBoxData(new ArrayList { nX, nY });
                    boxes.m_data[s, c].Init();
                    for (int x = 0; x < nX; x++)
                        for (int y = 0; y < nY; y++)
                            boxes.m_data[s, c].m_data[x, y] = new CBoxData();
                }
            }
            // Dye 1 is "FAM" in m_strDyes; chamber x 2, y 0 gets 23.5, the only Ct value set.
            ct.m_data[1].m_data[2, 0] = 23.5;
            return app;
        }

        [Fact]
        public void ExportWritesTheRunsCtValuesAndReplacesAnEarlierFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ExportTests_" + System.Guid.NewGuid().ToString("N"));
            string bml = InstrumentRun.Write(new RunParameters { Cycles = 3 }, folder);
            ChipRunEngine engine = new ChipRunEngine();
            string szError;
            Assert.Equal(0, engine.LoadFile(bml, out szError));
            int rows, columns;
            // Results takes columns as nX and rows as nY. The shot count of 3 matches Cycles = 3.
            ChipRunControl.GetSingleton().GetCurrentChipRun().GetImageChamberNumberRowsAndColumns(out rows, out columns);
            // The results go beside the run under PROCESS_BIN_FILENAME, where the export reads
            // them.
            ZenrevioDataSrialization.Write(Path.Combine(folder, ModuleConst.PROCESS_BIN_FILENAME), Results(columns, rows, 3));

            string csv = Path.Combine(folder, "out.csv");
            int nDefault;
            // ExportAll is called with the option the engine reports as its default.
            engine.ExportOptions(out nDefault);
            Assert.Equal(0, engine.ExportAll(bml, csv, nDefault));
            // A second export to the same path: Assert.Single below fails if this appended a
            // second copy instead of replacing the file.
            Assert.Equal(0, engine.ExportAll(bml, csv, nDefault));

            string[] lines = File.ReadAllLines(csv);
            Assert.Single(lines, l => l == "Ct Values for Probe FAM");
            // row S<rows> is the image's row 0; the third column is chamber column 2
            string row = lines.First(l => l.StartsWith("S" + rows.ToString("00") + ","));
            Assert.Equal("23.5", row.Split(',')[3]);
            Assert.Contains("Dose Meter Reading Data", lines);
        }
    }
}
