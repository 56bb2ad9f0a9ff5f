/*
 * Runs a repeated close, reopen, navigate and select cycle on the currently loaded chip run file,
 * recording the process working set after each close and again after each full cycle. Start
 * gathers the file name, the current view state and the "Details" keys on the UI thread and hands
 * them to a BackgroundWorker. The worker drives the cycle and sends each step back to the UI
 * thread through the Invoke wrappers. When the worker finishes or is stopped, both memory lists
 * are copied to the clipboard.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using System.Collections;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.Common;

using ModuleManagement;

namespace Pelmemex.VelnoRia
{
    public partial class StressTestForm : Form
    {
        /// <summary>
        /// Supplied by the constructor and used on the UI thread: controller for the view state and
        /// keys, console for navigation, engine for the chip run.
        /// </summary>
        UIController controller;
        protected IConsole console;
        protected IEngineModule engine;
        // Test parameters to pass in to Bgwrk
        private class Params
        {
            /// <summary>
            /// Taken from numIter, which the designer caps at 2500; a value of 0 lets the worker
            /// finish at once.
            /// </summary>
            public int iterations;
            /// <summary>
            /// Null skips the navigate and select steps of every iteration.
            /// </summary>
            public ViewNavigationState vns = null;
            public string file = string.Empty;
            public List<KeyData> keys = new List<KeyData>();
            public string selectionProvider = string.Empty;
        } 
        // Stuff needed for updating GUI from inside BgWrk
        private delegate void OpenFileCallBack(string path);
        private delegate void CloseFileCallBack();
        private delegate void NavigateCallBack(ViewNavigationState vns);
        private delegate void SetSelectionCallBack(List<KeyData> keys, string provider);
        private delegate void Memory1CallBack();
        private delegate void Memory2CallBack();
       

        // Routines to allow Bgwrk to spin off GUI updates
        public void CloseFile()
        {
            // Invoke is synchronous, so the worker thread waits here until the UI thread has
            // handled the event, and only then starts its sleep.
            if (this.InvokeRequired)
            {
                Invoke(new CloseFileCallBack(CloseFile), new object[] { });
                return;
            }

            EventHub.Fire(this, FrameworkEvent.CloseOpenFile, null);
        }
        public void OpenFile(string path)
        {
            if (this.InvokeRequired)
            {
                Invoke(new OpenFileCallBack(OpenFile), new object[]{path});
                return;
            }

            EventHub.Fire(this, FrameworkEvent.FileOpen, new EventArg<string>(path));
        }
        public void SetSelection(List<KeyData> keys, string provider)
        {
            if (this.InvokeRequired)
            {
                Invoke(new SetSelectionCallBack(SetSelection), new object[] { keys, provider });
                return;
            }

            EventHub.Fire(this, FrameworkEvent.ChangeSelection, new SelectionEventArgs(provider, keys));
           
        }
        public void Navigate(ViewNavigationState vns)
        {
            if (this.InvokeRequired)
            {
                Invoke(new NavigateCallBack(Navigate), new object[] { vns });
                return;
            }
           
            console.ChangeTreeNode(vns.ViewNodeName, vns.Guid, vns.ViewState);
          

        }
        public void Memory1()
        {
            if (this.InvokeRequired)
            {
                Invoke(new Memory1CallBack(Memory1), new object[] { });
                return;
            }
            // Forces a collection before reading the working set, then records it in whole
            // kilobytes by integer division; e.g. 52,430,000 bytes shows as 51201.
            GC.Collect();
            Process curProc = Process.GetCurrentProcess();
            Int64 memUsed = curProc.WorkingSet64;
            listBoxMem1.Items.Add(string.Format("{0}", memUsed / 1024));

        }
        public void Memory2()
        {
            if (this.InvokeRequired)
            {
                Invoke(new Memory2CallBack(Memory2), new object[] { });
                return;
            }

            GC.Collect();
            Process curProc = Process.GetCurrentProcess();
            Int64 memUsed = curProc.WorkingSet64;
            listBoxMem2.Items.Add(string.Format("{0}",memUsed/1024));
        }

        public StressTestForm(UIController ctrl, IConsole con, IEngineModule eng)
        {
            this.engine = eng;
            this.controller = ctrl;
            this.console = con;
            InitializeComponent();
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            Params p = e.Argument as Params;
            // One iteration sleeps for at least 8 seconds, or 12 when a view state was captured,
            // plus the time the UI thread spends on each step.
            for (int i = 0; i < p.iterations; ++i)
            {
                // Reports the iteration index, not a percentage; the bar range of 0 to
                // iterations-1 set in button1_Click lets the last index fill the bar.
                backgroundWorker1.ReportProgress(i);
                CloseFile();
                System.Threading.Thread.Sleep(4000);
                Memory1();
                OpenFile(p.file);
                System.Threading.Thread.Sleep(4000);
            
                if (p.vns!=null)
                {
                    Navigate(p.vns);
                    System.Threading.Thread.Sleep(2000);
                    SetSelection(p.keys, p.selectionProvider);
                    System.Threading.Thread.Sleep(2000);
                }
                Memory2();

                // Cancellation is checked only after a whole iteration, so Stop can take a full
                // cycle to take effect.
                if (backgroundWorker1.CancellationPending)
                {
                    return;
                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                return;
            }
            object chipRun = null;
            engine.GetData("ChipRun Object", ModuleManagement.ModuleUtility.ModuleGUID(this), out chipRun);

            // These early returns leave the worker idle and the lists untouched when the engine
            // supplies no ChipRun.
            if (null == chipRun)
            {
                return;
            }

            ChipRun chip = chipRun as ChipRun;
            if (null == chip)
            {
                return;
            }

            // set up parameters of test
            Params p = new Params();
            p.vns = controller.GetCurrentViewState();
            // For now, select all entries in grid
            p.selectionProvider = "Details";

            p.file = chip.Filename;

            p.iterations = Convert.ToInt32(numIter.Value);

            Hashtable keyTable = controller.GetKeyHashtable(p.selectionProvider);
            if (null != keyTable && 0 < keyTable.Count)
            {
                foreach (DictionaryEntry ht in keyTable)
                {
                    // A value that is not a KeyData adds null, and the keys follow Hashtable
                    // enumeration order, which is unspecified.
                    KeyData key = ht.Value as KeyData;
                    p.keys.Add(key);
                }
            }
            listBoxMem1.Items.Clear();
            listBoxMem2.Items.Clear();
            progressBar1.Value = 0;
            progressBar1.Minimum = 0;
            // Math.Max keeps the maximum at 0 rather than -1 when the iteration count is 0.
            progressBar1.Maximum = Math.Max(0, p.iterations-1);

            // A click while a run is in progress returns at the top.
            backgroundWorker1.RunWorkerAsync(p);
        }

       

        private void StressTestForm_Load(object sender, EventArgs e)
        {

        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
                backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// Runs on the UI thread after a normal end and after cancellation alike, so a stopped run
        /// still copies the readings taken so far.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // copy results to clipboard

            StringBuilder sb = new StringBuilder();
            // Items were added as strings, so the as cast yields their text; the two blank lines
            // then separate the after-close readings from the after-cycle ones.
            for (int i = 0; i < listBoxMem1.Items.Count; ++i)
            {
                sb.AppendLine(listBoxMem1.Items[i] as string);
            }
            sb.AppendLine(string.Empty);
            sb.AppendLine(string.Empty);

            for (int i = 0; i < listBoxMem2.Items.Count; ++i)
            {
                sb.AppendLine(listBoxMem2.Items[i] as string);
            }
            // copy to clipboard
            Clipboard.SetText(sb.ToString());
        }
    }
}
