using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Pelmemex.VelnoRia.DataModel;
using Xunit;

namespace Pelmemex.VelnoRia.Tests
{
    /// <summary>
    /// Runs the GUI program <root>/bin/Pelmemex.VelnoRia.VelnoRia.exe under Mono in its own process, as a user
    /// starts it (UIApplication finds App.xml and the modules beside the exe it runs as), and reads the main
    /// window's title from the X display: the shell sets it from App.xml at the end of the start sequence and adds
    /// the file name once a chip run has opened.
    /// </summary>
    public class ShellTests
    {
        private const string Title = "VelnoRia";

        [Fact]
        public void StartSequenceRunsOnTheProgramsAppXml()
        {
            using (Process program = StartProgram(string.Empty))
            {
                WaitForWindowTitle(program, Title);
            }
        }

        [Fact]
        public void ChipRunNamedOnTheCommandLineOpens()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ShellTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "ChipRun.bml");
                ChipRunControl control = new ChipRunControl();
                control.Barcode = "SHELL-0001";
                Assert.True(control.WriteSerialization(file), control.ErrorString);

                using (Process program = StartProgram("\"" + file + "\""))
                {
                    WaitForWindowTitle(program, Title + " - " + file);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static Process StartProgram(string szArguments)
        {
            OpenDisplay();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "bin", "Pelmemex.VelnoRia.VelnoRia.exe")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                Assert.True(dir != null, "Pelmemex.VelnoRia.VelnoRia.exe is not built in <root>/bin");
            }
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "bin", "Pelmemex.VelnoRia.VelnoRia.exe") + "\" " + szArguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            return Process.Start(info);
        }

        // waits for a window with this title while the program keeps running, then ends the program
        private static void WaitForWindowTitle(Process program, string szTitle)
        {
            try
            {
                DateTime end = DateTime.Now.AddSeconds(90);
                while (!WindowTitles().Contains(szTitle))
                {
                    AssertRunning(program);
                    Assert.True(DateTime.Now < end, "No window titled \"" + szTitle + "\"; titles: " + string.Join(" | ", WindowTitles()));
                    Thread.Sleep(250);
                }
                Thread.Sleep(1000);
                AssertRunning(program);
            }
            finally
            {
                if (!program.HasExited)
                {
                    program.Kill();
                }
            }
        }

        private static void AssertRunning(Process program)
        {
            if (program.HasExited)
            {
                Assert.Fail("The program ended: " + program.StandardError.ReadToEnd());
            }
        }

        #region X display

        private delegate int XErrorHandler(IntPtr display, IntPtr errorEvent);
        private static readonly XErrorHandler IgnoreErrors = delegate { return 0; };

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XSetErrorHandler(XErrorHandler handler);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11.so.6")] private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);

        private static IntPtr s_Display;

        // Xvfb resets, refusing connections for a moment, whenever its last client leaves; a connection
        // held from before the program starts until the tests end keeps it up
        private static void OpenDisplay()
        {
            // a window that goes while it is read gives an X error, which must not end the test run
            XSetErrorHandler(IgnoreErrors);
            for (int i = 0; s_Display == IntPtr.Zero && i < 40; i++)
            {
                s_Display = XOpenDisplay(IntPtr.Zero);
                if (s_Display == IntPtr.Zero)
                {
                    Thread.Sleep(250);
                }
            }
            Assert.True(s_Display != IntPtr.Zero, "No X display (DISPLAY=" + Environment.GetEnvironmentVariable("DISPLAY") + "); run the tests under xvfb-run.");
        }

        private static List<string> WindowTitles()
        {
            List<string> titles = new List<string>();
            AddTitles(s_Display, XDefaultRootWindow(s_Display), titles);
            return titles;
        }

        private static void AddTitles(IntPtr display, IntPtr window, List<string> titles)
        {
            IntPtr name;
            if (XFetchName(display, window, out name) != 0 && name != IntPtr.Zero)
            {
                titles.Add(Marshal.PtrToStringAnsi(name));
                XFree(name);
            }
            IntPtr root, parent, children;
            int count;
            if (XQueryTree(display, window, out root, out parent, out children, out count) == 0)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                AddTitles(display, Marshal.ReadIntPtr(children, i * IntPtr.Size), titles);
            }
            if (children != IntPtr.Zero)
            {
                XFree(children);
            }
        }

        #endregion
    }
}
