/*
 * Exercises an automation server and its clients over loopback sockets, an HTTP status page, the
 * auto-focus and auto-exposure layer on generated chip images, and the route from LogBase to the
 * log window and log file. The socket tests take their ports from FreePort, so no fixed port is
 * assumed. The log test points the static application folder at a fresh temporary folder. Static
 * state the program keeps (folder path, log-to-file flag, the window's visibility) is put back in
 * finally blocks, so the next test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Automation;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Common.ImagingProcessing;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.Logging;
using Xunit;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;

namespace Pelmemex.VelnoRia.Tests
{
    /// <summary>
    /// Joins the "AppPaths" collection; the assembly-level attribute already runs every test one at
    /// a time.
    /// </summary>
    [Collection("AppPaths")]
    public class AutomationLoggingTests
    {
        /// <summary>
        /// Servers, adapters and the status page all bind or connect here, so the tests use only
        /// the loopback interface.
        /// </summary>
        private const string Host = "127.0.0.1";

        // Holds one value: Set/Get write and read it, "Double" doubles it; every change is sent as an event.
        private class ValueServer : AutomationServer
        {
            /// <summary>
            /// Shared by Set, Get and Execute. Execute casts it to int, so a Set with an int must
            /// come first.
            /// </summary>
            public object Value;

            public ValueServer(int port) : base("TestAutomation", port, Host)
            {
            }

            /// <summary>
            /// Only "Double" is accepted and its arguments are ignored; after Set("Value", 21) it
            /// stores 42 and sends it as an event.
            /// </summary>
            protected override ExecuteResult Execute(string command, object[] arguments)
            {
                if (command != "Double")
                    return ExecuteResult.InvalidCommand;
                Value = (int)Value * 2;
                // The event always carries the name "Value", whereas Set uses the parameter name
                // it was given.
                DispatchEvent("Values", "Value", Value);
                return ExecuteResult.Success;
            }

            protected override void Set(string parameter, object value)
            {
                Value = value;
                DispatchEvent("Values", parameter, value);
            }

            /// <summary>
            /// The parameter name is ignored: every Get returns the one stored value.
            /// </summary>
            public override object Get(string parameter)
            {
                return Value;
            }
        }

        private class StatusPage : AutomationStatusHttpHandler
        {
            /// <summary>
            /// The base constructor takes the host before the port, the reverse of ValueServer's.
            /// </summary>
            public StatusPage(int port) : base("TestStatus", Host, port)
            {
            }

            public override Dictionary<string, string> GetStatus()
            {
                Dictionary<string, string> status = new Dictionary<string, string>();
                status["state"] = "idle";
                return status;
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so a server
            // can bind that number.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void AutomationClientAttachesLocksExecutesSetsGetsReceivesEventsAndReleases()
        {
            int port = FreePort();
            ValueServer server = new ValueServer(port);
            // Each adapter is also given its own port.
            AutomationAdapter client = new AutomationAdapter("TestClient", FreePort(), Host);
            AutomationAdapter other = new AutomationAdapter("TestOther", FreePort(), Host);
            List<object> events = new List<object>();
            // Two events are expected at the client: one from Set(21) and one from Double (42).
            CountdownEvent received = new CountdownEvent(2);
            client.AutomationEvent += delegate(IAutomationServer sender, AutomationEventHandlerArgs e)
            {
                // The handler may run on a thread other than the test's, so the list is locked
                // while it is written.
                lock (events)
                    events.Add(e.Message);
                received.Signal();
            };
            client.Connect(Host, port, "TestAutomation");
            other.Connect(Host, port, "TestAutomation");
            Assert.Equal(2, server.Clients.Count);

            Assert.True(client.Lock());
            // The lock is exclusive: while client holds it, other cannot take it.
            Assert.False(other.Lock());
            client.Set("Value", 21);
            Assert.Equal(ExecuteResult.Success, client.Execute("Double", null));
            // Without the lock, other cannot execute but can still read: 21 doubled gives 42.
            Assert.Equal(ExecuteResult.CannotExecute, other.Execute("Double", null));
            Assert.Equal(42, other.Get("Value"));
            // Waits up to 10 s for both events before checking that 42 arrived.
            Assert.True(received.Wait(10000));
            Assert.Contains(42, events);

            client.Release();
            // Release leaves the server with no lock holder, which lets other take the lock next.
            Assert.False(server.HasLock);
            Assert.True(other.Lock());
            other.Disconnect();
            client.Disconnect();
        }

        [Fact]
        public void AutomationStatusPageAnswersOnLoopback()
        {
            int port = FreePort();
            StatusPage page = new StatusPage(port);
            page.Start();
            try
            {
                string xml = new WebClient().DownloadString(String.Format("http://{0}:{1}/TestStatus/", Host, port));
                Assert.Contains("<status state=\"idle\" />", xml);
            }
            finally
            {
                page.Stop();
            }
        }

        // A 96 x 96 chip image of 6 x 6 chambers (level 2000 on 200), blurred by 'blur' passes of a 3 x 3 mean.
        private static BMImage ChipImage(int blur)
        {
            const int size = 96;
            double[] img = new double[size * size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    img[y * size + x] = x >= 12 && y >= 12 && x < 84 && y < 84 && (x - 12) % 12 < 6 && (y - 12) % 12 < 6 ? 2000 : 200;
            // Each pass reads only from img and writes into a copy, so every mean uses values from
            // before this pass. The copy also keeps the one-pixel border unchanged.
            for (int p = 0; p < blur; p++)
            {
                double[] next = (double[])img.Clone();
                for (int y = 1; y < size - 1; y++)
                    for (int x = 1; x < size - 1; x++)
                        next[y * size + x] = (img[(y - 1) * size + x - 1] + img[(y - 1) * size + x] + img[(y - 1) * size + x + 1]
                            + img[y * size + x - 1] + img[y * size + x] + img[y * size + x + 1]
                            + img[(y + 1) * size + x - 1] + img[(y + 1) * size + x] + img[(y + 1) * size + x + 1]) / 9;
                img = next;
            }
            BMImage image = new BMImage();
            image.size = new System.Drawing.Size(size, size);
            image.BitsPerColorPlane = 16;
            // The cast drops fractions; the blurred values stay between 200 and 2000, so they fit
            // in a ushort.
            image.PixelData = Array.ConvertAll(img, v => (ushort)v);
            return image;
        }

        [Fact]
        public void AutoFocusFindsTheSharpestImageAndAutoExposureScalesTheExposure()
        {
            // Describes the same layout as ChipImage: one block of 6 x 6 chambers spaced 12 pixels
            // apart.
            ChamberInfo chip = new ChamberInfo();
            chip.NumOfBlocks.X = chip.NumOfBlocks.Y = 1;
            chip.NumOfChambersPerBlock.X = chip.NumOfChambersPerBlock.Y = 6;
            chip.Intra_Block_ChamberSpacing.dX = chip.Intra_Block_ChamberSpacing.dY = 12;
            // The 96 x 96 size and 16 bits match ChipImage; five images are stacked below.
            using (AutoExposureManagedLayer layer = new AutoExposureManagedLayer(96, 96, 16, 5))
            {
                layer.SetChamberInfo(chip);
                // an image of another bit depth is refused and not stacked
                BMImage eightBit = ChipImage(6);
                eightBit.BitsPerColorPlane = 8;
                Assert.False(layer.InsertBMImageData(eightBit));
                // The order 4, 0, 2, 5, 6 puts the unblurred image at index 1, which is the
                // best-focus index the test expects.
                foreach (int blur in new int[] { 4, 0, 2, 5, 6 })
                    layer.InsertBMImageData(ChipImage(blur));
                Assert.Equal(AutoFocuserManagedLayer.EAutoFocuserResults.eNoError, layer.RunWithImageStack());
                Assert.Equal(1, layer.GetBestFocusIndex());

                // Taken at 0.1 s, the chambers are at 2000: 20000 needs 1 s.
                double recommended = 0;
                layer.BeginAutoExposureTesting();
                Assert.Equal(AutoExposureManagedLayer.EAutoExposureStatusResults.eTryAgain,
                    layer.GetRecommendedExposureTimeOnFocusedImage(0.1, 15000, 20000, 25000, true, ref recommended));
                Assert.Equal(1.0, recommended, 2);
            }
        }

        [Fact]
        public void LogLineReachesTheLogWindowAndTheLogFile()
        {
            // A unique temporary root, so the log file is created in a fresh folder.
            string root = Path.Combine(Path.GetTempPath(), "AutomationLoggingTests_" + Guid.NewGuid().ToString("N"));
            // Saved so the finally block can restore the static path.
            string saved = XML_FILE_PATH.ApplicationFolderPath;
            XML_FILE_PATH.ApplicationFolderPath = root;
            try
            {
                // As the program does: the main window creates the Log, the analysis task writes its
                // outcome, and View > Log Window opens the window afterwards.
                new Log();
                FormLogManager form = FormLogManager.GetSingleton();
                form.Hide();
                // Turned on after the form exists and before the write, so the line also reaches
                // LogFileName.
                FormLogManager.IsLogToFile = true;
                LogBase.WriteLine("The chip run is analysed.");
                form.Show();

                // The match starts at a closing bracket because each written line carries a
                // bracketed prefix.
                Assert.Contains("]The chip run is analysed.", form.Controls["m_RTB_Message"].Text);
                Assert.Contains("]The chip run is analysed.", File.ReadAllText(FormLogManager.LogFileName));
                // The log file lies in a folder named "Log".
                Assert.Equal("Log", Path.GetFileName(Path.GetDirectoryName(FormLogManager.LogFileName)));

                // The menu shows the same window again after the user closed it.
                form.Close();
                // Close leaves the singleton form undisposed, so it can be shown again.
                Assert.False(form.IsDisposed);
            }
            finally
            {
                // Undoes the test's changes: turns off file logging, hides the singleton window
                // and restores the folder path.
                FormLogManager.IsLogToFile = false;
                FormLogManager.GetSingleton().Hide();
                XML_FILE_PATH.ApplicationFolderPath = saved;
            }
        }
    }
}
