/*
 * Shows up to three stacked progress rows in a borderless modal dialog while a BackgroundWorker
 * runs. BeginWorker resets state, starts the worker and blocks in ShowDialog. The worker's code
 * then calls the Begin and Step methods for the outer, inner and detail loops, which marshal onto
 * the UI thread and update the matching ProgressStatus and bar. A two-second timer turns each
 * active loop's elapsed time into a remaining-time estimate, and the completion handler unhooks
 * the worker, closes the dialog and clears all loop state.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.Common
{
    public partial class ProgressForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Guards the lazy creation in Singleton; ReleaseSingleton swaps it for a fresh object.
        /// </summary>
        private static object syncLock = new object();
        /// <summary>
        /// Held as object and cast on return; null until the first Singleton read or after
        /// ReleaseSingleton.
        /// </summary>
        static private object instance = null;

        // this is a singleton
        public static ProgressForm Singleton
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the form exists,
                // and the second test inside the lock stops two racing first callers from each
                // building a form.
                if (instance == null)
                {
                    lock (syncLock)
                    {
                        if (instance == null)
                        {
                            instance = new ProgressForm();
                        }
                    }
                }
                return (ProgressForm)instance;
            }
        }
        // for testing purpose only
        public static void ReleaseSingleton()
        {
            lock (syncLock)
            {
                // Only the reference is dropped, so the next Singleton read builds a new form; the
                // old form is neither closed nor disposed here.
                instance = null;
                syncLock = new Object();
            }
        }

        /// <summary>
        /// Per-loop state: steps becomes the bar maximum, step the position, and startLoop, taken
        /// when the object is created, is what UpdateTime measures from. Begin calls that reuse an
        /// existing object reset text, steps and step but keep startLoop.
        /// </summary>
        public class ProgressStatus
        {
            public int steps = 0;
            public int step = 0;
            public string text = String.Empty;
            public DateTime startLoop = DateTime.Now;
        }
        /// <summary>
        /// Null means the row is hidden, since UpdateBars derives visibility from these three
        /// fields.
        /// </summary>
        ProgressStatus outerLoop = null;
        ProgressStatus innerLoop = null;
        ProgressStatus detailLoop = null;

        #region Traditonal loop for syncronous thread

        delegate void BeginOuterLoopCallBack(string loopText, int stepCount);
        /// <summary>
        /// Returns at once unless BeginWorker has set a worker, so calls outside a run are ignored.
        /// From a non-UI thread it re-enters itself through Invoke, which blocks until the UI
        /// thread has run it; it then creates or reuses the status, rewinds to step 0 and redraws
        /// all rows.
        /// </summary>
        public void BeginOuterLoop(string loopText, int stepCount)
        {
            if (backgroundWorker == null)
                return;

            if (this.InvokeRequired)
            {
                BeginOuterLoopCallBack d = new BeginOuterLoopCallBack(BeginOuterLoop);
                this.Invoke(d, new object[] { loopText, stepCount });
                return;
            }

            if (outerLoop == null)
                outerLoop = new ProgressStatus();

            outerLoop.text = loopText;
            outerLoop.steps = stepCount;
            outerLoop.step = 0;

            UpdateBars();
        }

        delegate void StepOuterLoopCallBack();
        public void StepOuterLoop()
        {
            if (backgroundWorker == null)
                return;

            if (this.InvokeRequired)
            {
                StepOuterLoopCallBack d = new StepOuterLoopCallBack(StepOuterLoop);
                this.Invoke(d, new object[] {});
                return;
            }

            // Stepping before BeginOuterLoop does nothing. A step past the count given to
            // BeginOuterLoop sets Value above Maximum, which ProgressBar rejects with an
            // ArgumentOutOfRangeException.
            if (outerLoop != null)
            {
                outerLoop.step++;
                progressBarLoop1.Value = outerLoop.step;
            }
        }

        delegate void BeginInnerLoopCallBack(string loopText, int stepCount);
        public void BeginInnerLoop(string loopText, int stepCount)
        {
            if (backgroundWorker == null)
                return;

            if (this.InvokeRequired)
            {
                BeginInnerLoopCallBack d = new BeginInnerLoopCallBack(BeginInnerLoop);
                this.Invoke(d, new object[] { loopText, stepCount });
                return;
            }

            if (innerLoop == null)
                innerLoop = new ProgressStatus();

            innerLoop.text = loopText;
            innerLoop.steps = stepCount;
            innerLoop.step = 0;

            UpdateBars();
        }

        delegate void StepInnerLoopCallBack();
        public void StepInnerLoop()
        {
            if (backgroundWorker == null)
                return;

            if (this.InvokeRequired )
            {
                StepInnerLoopCallBack d = new StepInnerLoopCallBack(StepInnerLoop);
                this.Invoke(d, new object[] {});
                return;
            }

            // Same rules as StepOuterLoop, applied to the second bar.
            if (innerLoop != null)
            {
                innerLoop.step++;
                progressBarLoop2.Value = innerLoop.step;
            }
        }

        delegate void BeginDetailLoopCallBack(string loopText, int stepCount);
        public void BeginDetailLoop(string loopText, int stepCount)
        {
            if (backgroundWorker == null)
                return;

            if (this.InvokeRequired)
            {
                BeginDetailLoopCallBack d = new BeginDetailLoopCallBack(BeginDetailLoop);
                this.Invoke(d, new object[] { loopText, stepCount });
                return;
            }

            if (detailLoop == null)
                detailLoop = new ProgressStatus();

            detailLoop.text = loopText;
            detailLoop.steps = stepCount;
            detailLoop.step = 0;

            UpdateBars();
        }

        delegate void StepDetailLoopCallBack();
        public void StepDetailLoop()
        {
            if (backgroundWorker == null)
                return;

            if (this.InvokeRequired)
            {
                StepDetailLoopCallBack d = new StepDetailLoopCallBack(StepDetailLoop);
                this.Invoke(d, new object[] { });
                return;
            }
            
            if (detailLoop != null)
            {
                detailLoop.step++;
                progressBarLoop3.Value = detailLoop.step;
            }
        }
        #endregion

        /// <summary>
        /// Clears all three loops and hides their rows; runs before a worker starts and after it
        /// completes.
        /// </summary>
        private void Reset()
        {
            outerLoop = null;
            innerLoop = null;
            detailLoop = null;

            UpdateBars();

        }

        /// <summary>
        /// Shows a row only for a non-null loop and copies its text and range into the controls;
        /// Maximum is set before Value so the new step count bounds the position. Hidden rows keep
        /// their last values.
        /// </summary>
        private void UpdateBars()
        {
            tableLayoutPanel1.Visible = (outerLoop != null);
            tableLayoutPanel2.Visible = (innerLoop != null);
            tableLayoutPanel3.Visible = (detailLoop != null);

            if (outerLoop != null)
            {
                labelLoopText1.Text = outerLoop.text;
                progressBarLoop1.Minimum = 0;
                progressBarLoop1.Maximum = outerLoop.steps;
                progressBarLoop1.Value = outerLoop.step;
            }

            if (innerLoop != null)
            {
                labelLoopText2.Text = innerLoop.text;
                progressBarLoop2.Minimum = 0;
                progressBarLoop2.Maximum = innerLoop.steps;
                progressBarLoop2.Value = innerLoop.step;
            }

            if (detailLoop != null)
            {
                labelLoopText3.Text = detailLoop.text;
                progressBarLoop3.Minimum = 0;
                progressBarLoop3.Maximum = detailLoop.steps;
                progressBarLoop3.Value = detailLoop.step;
            }
        }

        private BackgroundWorker backgroundWorker = null;
        /// <summary>
        /// Hooks the worker's events, starts it, then blocks in ShowDialog until the completion
        /// handler closes the form. With a null worker no dialog is shown.
        /// </summary>
        public void BeginWorker(BackgroundWorker worker)
        {
            Reset();
            timer1.Enabled = true;

            backgroundWorker = worker;
            if (backgroundWorker != null)
            {
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);

                // for async thread
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                // Forcing the handle before the worker starts lets InvokeRequired and Invoke work
                // even when the worker reports before ShowDialog has created the window.
                if (!this.IsHandleCreated)
                    this.CreateHandle();
                backgroundWorker.RunWorkerAsync();
                base.ShowDialog();
            }
        }

        /// <summary>
        /// Raised when DoWork ends, whatever the outcome; e is not examined. Nulling
        /// backgroundWorker makes later Begin and Step calls return early, Close ends the
        /// ShowDialog in BeginWorker, and Reset hides the rows for the next run.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // I wasn't able to unsubscribe in the thread's execution context
            if (backgroundWorker != null)
            {
                // stop reporting
                backgroundWorker.ProgressChanged -= new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);

                backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                backgroundWorker = null;
            }
            timer1.Enabled = false;
            Close();
            Reset();
        }

        public ProgressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a ProgressFormArgs UserState is used, and only label1 and progress1 reach the first
        /// row; any other UserState, including null, is ignored.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressFormArgs args = e.UserState as ProgressFormArgs;
            if (args != null)
            {
                labelLoopText1.Text = args.label1;
                progressBarLoop1.Value = args.progress1;
            }
        }

        /// <summary>
        /// Estimates remaining time from the average step duration. Example: 30 s after startLoop
        /// at step 10 of 40, per is 3000 ms and remain is 3000 × 30 = 90000 ms, shown as Remaining
        /// 01:30. At step 0 the whole elapsed time counts as one step.
        /// </summary>
        private void UpdateTime(ProgressStatus progress, Label label)
        {
            if (progress != null)
            {
                TimeSpan interval = DateTime.Now - progress.startLoop;

                // milliseconds per step
                double per = interval.TotalMilliseconds;
                if (progress.step > 0)
                {
                    per = interval.TotalMilliseconds / progress.step;
                }
                // remaining milliseconds
                double remain = per * (progress.steps - progress.step);

                // to timespan
                TimeSpan remainSpan = new TimeSpan(0, 0, 0, 0, (int)remain);
                label.Text = String.Format("Remaining {0}:{1}", remainSpan.Minutes.ToString("00"), remainSpan.Seconds.ToString("00"));
            }
        }

        /// <summary>
        /// Runs every 2000 ms while enabled; labels of null loops are left unchanged.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            UpdateTime(outerLoop, labelLoopTime1);
            UpdateTime(innerLoop, labelLoopTime2);
            UpdateTime(detailLoop, labelLoopTime3);
        }
    }

    /// <summary>
    /// Passed as UserState to ReportProgress; the shown handler reads only label1 and progress1.
    /// </summary>
    public class ProgressFormArgs
    {
        public string label1 = String.Empty;
        public int progress1 = 0;

        public bool useSecondProgress = false;
        public string label2 = null;
        public int progress2;

        /// <summary>
        /// Leaves label2 null, progress2 at 0 and useSecondProgress false.
        /// </summary>
        public ProgressFormArgs(string label1, int progress1)
        {
            this.label1 = label1;
            this.progress1 = progress1;
            this.useSecondProgress = false;
        }
    }
}
