/*
 * xUnit tests for shared utilities: the XML round trip of ParameterCollection, per-thread
 * activation of FileLogWriter, CommandLineArguments parsing, time-stamped file names, and copy and
 * paste through CopyPasteHandler. The "AppPaths" collection runs these tests apart from others in
 * that collection, because the log test changes the process-wide
 * XML_FILE_PATH.ApplicationFolderPath. Clipboard work runs on a separate STA thread through
 * OnStaThread, and the results are asserted after that thread joins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Logger;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Common.CopyPasteManager;
using Pelmemex.VelnoRia.ErrorHandle;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    [Collection("AppPaths")]
    public class CommonTests
    {
        private static string NewTempDir()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own folder
            // and tests never share files.
            string dir = Path.Combine(Path.GetTempPath(), "CommonTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ParameterCollectionRoundTripsThroughXmlFile()
        {
            ParameterCollection store = new ParameterCollection();
            // The tree nests a child FAM::1 with a value, a maximum and NeedsInitialization under
            // TmAnalysisRanges, so all of these must survive the file.
            Parameter ranges = new Parameter("TmAnalysisRanges", null);
            Parameter inlet = new Parameter("FAM::1", 70.5);
            inlet.MaxValue = 85.0;
            inlet.NeedsInitialization = true;
            ranges.Parameters.Add(inlet);
            Parameter mask = new Parameter("UsedSampleMask", null);
            mask.SelectionValues.Add(true);
            mask.SelectionValues.Add(false);
            store.Add(ranges);
            store.Add(mask);
            store.Add(new Parameter("HierarchicalClusteringMethod", 2));

            string file = Path.Combine(NewTempDir(), "Params.xml");
            store.SaveXmlToFile(file);
            ParameterCollection read = ParameterCollection.ReadXmlFromFile(file);

            Assert.NotNull(read);
            Assert.Equal(2, read[BaseParameters.HierarchicalClusteringMethod].IntValue);
            // The child is looked up as "fam::1" though it was stored as "FAM::1", so this lookup
            // must ignore case.
            Parameter readInlet = read[BaseParameters.TmAnalysisRanges]["fam::1"];
            Assert.Equal(70.5, readInlet.DoubleValue);
            Assert.Equal(85.0, readInlet.MaxDoubleValue);
            Assert.True(readInlet.NeedsInitialization);
            Assert.False((bool)read[BaseParameters.UsedSampleMask].SelectionValues[1]);
        }

        [Fact]
        public void FileLogWriterWritesActiveEventsToItsFile()
        {
            string root = NewTempDir();
            // The global folder is saved here and restored in finally, so later tests see the
            // original path.
            string saved = XML_FILE_PATH.ApplicationFolderPath;
            XML_FILE_PATH.ApplicationFolderPath = root;
            try
            {
                ConfigurationDictionary config = new ConfigurationDictionary();
                // After Close, the file is expected under ConfigPrefixPath/logs with the name
                // Logger.SessionLogName, which is where "@SessionLogName" ends up.
                config["path"] = Path.Combine("logs", "@SessionLogName");
                config["mode"] = "overwrite";
                FileLogWriter writer = Logger.Logger.CreateWriter<FileLogWriter>(config);
                Assert.True(writer.IsOpen);

                // Activated for another thread only: nothing may be written.
                writer.AddThreadActivation(Thread.CurrentThread.ManagedThreadId + 1000);
                Log.Append("not for this thread");
                writer.AddThreadActivation(Thread.CurrentThread.ManagedThreadId);
                Log.AppendError(eAcqERROR.eAcqCameraConfig, "camera missing");
                // Closing flushes the writer before the file is read. The Close in finally covers
                // paths where an assert throws first.
                Logger.Logger.Close();

                string file = Path.Combine(XML_FILE_PATH.ConfigPrefixPath, "logs", Logger.Logger.SessionLogName);
                string text = File.ReadAllText(file);
                // An error is written as its enum name, a semicolon and the message.
                Assert.Contains("eAcqCameraConfig; camera missing", text);
                Assert.DoesNotContain("not for this thread", text);
            }
            finally
            {
                Logger.Logger.Close();
                XML_FILE_PATH.ApplicationFolderPath = saved;
            }
        }

        [Fact]
        public void CommandLineArgumentsParsesOptionsAliasesAndPositions()
        {
            // "-c" takes the next argument as its value, "--overwrite=y" carries its value after
            // '=', and a bare "-analysis" reads as "true". The trailing path becomes position
            // argument $0, and the path containing a space stays one argument.
            CommandLineArguments args = new CommandLineArguments(new string[] {
                "-analysis", "-c", "/data/run 1/ChipRun.bml", "--overwrite=y", "/tmp/out.csv" });
            // After the alias, reading "chiprun" returns what was given as "-c".
            args.SetAlias(new string[] { "chiprun" }, new string[] { "c" });

            Assert.Equal("true", args["analysis"]);
            Assert.Equal("/data/run 1/ChipRun.bml", args["chiprun"]);
            Assert.Equal("y", args["overwrite"]);
            Assert.Equal(1, args.NumberOfPositionArguments);
            Assert.Equal("/tmp/out.csv", args.PositionArguments("$0"));
            // The result is true here while "overwrite" was passed but is not among the names
            // listed.
            Assert.True(args.ContainsInvalidOptions(new string[] { "analysis", "chiprun" }));
        }

        [Fact]
        public void TimeStampAtFrontPutsTheStampBeforeTheNames()
        {
            string name = Utilities.ComposeFileName("Matrix", "Log", "txt", Utilities.eTimeStamp.eTimeStampAtFront);
            // The stamp is eight date digits, a dash and six time digits, followed by the names
            // joined with underscores.
            Assert.Matches(@"^\d{8}-\d{6}_Matrix_Log\.txt$", name);
        }

        [Fact]
        public void CopiedTablePastesBackIntoTheDataItems()
        {
            PasteHandlerResult result = PasteHandlerResult.eFail;
            CopyPasteHandler handler = new CopyPasteHandler();
            // Size is (columns, rows), so the grid has 3 columns and 2 rows. Points are (column,
            // row) while DataArray is indexed [row, column].
            handler.MaxDataGridSize = new Size(3, 2);
            DataItem ct = handler.AddDataItem("Ct");
            ct.DataItemType = typeof(double);
            DataItem name = handler.AddDataItem("Name");
            name.DataItemType = typeof(string);
            List<Point> selection = new List<Point>();
            for (int r = 0; r < 2; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    // Every cell holds a distinct value, so a paste into the wrong cell would
                    // show; for example, [1, 2] holds 12.
                    ct.DataArray[r, c] = r * 10.0 + c;
                    name.DataArray[r, c] = "n" + r + c;
                    selection.Add(new Point(c, r));
                }
            }
            OnStaThread(() =>
            {
                handler.CopyDataItemsToClipboard(selection);
                // The data is cleared between copy and paste, so any value found afterwards must
                // have come from the clipboard.
                handler.ClearItemData();
                result = handler.ProcessClipboard(selection);
            });

            Assert.Equal(PasteHandlerResult.eSuccess, result);
            Assert.Equal(12.0, ct.DataArray[1, 2]);
            Assert.Equal("n01", name.DataArray[0, 1]);

            // two stacked labels take the rows below them in turn; a trailing odd row is left out
            OnStaThread(() =>
            {
                // The two labels take the following rows in turn: "1 2 3" goes to Ct, "a b c" goes
                // to Name, and "4 5 6" is left out.
                System.Windows.Forms.Clipboard.SetText("Ct\nName\n1\t2\t3\na\tb\tc\n4\t5\t6\n");
                result = handler.ProcessClipboard(new List<Point> { new Point(0, 0) });
            });

            Assert.Equal(PasteHandlerResult.eSuccess, result);
            Assert.Equal(3.0, ct.DataArray[0, 2]);
            Assert.Equal("b", name.DataArray[0, 1]);
        }

        // the clipboard needs a single-threaded apartment
        private static void OnStaThread(ThreadStart work)
        {
            Thread sta = new Thread(work);
            sta.SetApartmentState(ApartmentState.STA);
            // Join blocks until the work is done, so result is set before the asserts read it.
            sta.Start();
            sta.Join();
        }
    }
}
