/*
 * A task panel owns the shell's shared long-task worker only while m_Worker is set. A click
 * attaches this panel's handlers and starts the worker. OnCompleted detaches the handlers, clears
 * m_Worker and turns the button back to Analyse. During a run the engine's progress and cancel
 * questions are routed through the worker, so progress reaches the bar on the UI thread.
 * PerformAnalysis returns 0 for analysed and 1 for cancelled. Any other value, or an exception,
 * counts as failure.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Interfaces;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The task beside the run's views: Analyse has the engine analyse the open run in the shell's long task worker,
    /// with its progress shown here; while it runs the button cancels it. Its outcome also goes to the log (View > Log Window).
    /// </summary>
    [ModuleIdentity(GECommand.GUID_AnalysisTask, "Analysis", "Analyses the chip run", "VelnoRia", ModuleType.Task)]
    public class AnalysisTask : UserControl, ITaskModule, IChangeTreeViewSelection
    {
        /// <summary>
        /// Must be set through AddEngineInterface before RefreshTask or a click, since both use it
        /// directly.
        /// </summary>
        private IEngineModule m_Engine;
        private BackgroundWorker m_Worker;
        private Button m_Analyse = new Button();
        private ProgressBar m_Bar = new ProgressBar();
        private Label m_Text = new Label();

        public event UpdateDataViaControllerEvent UpdateDataViaController;

        public IApplicationModule ApplicationModule { get; set; }

        public AnalysisTask()
        {
            m_Analyse.Text = "Analyse";
            m_Analyse.Dock = DockStyle.Top;
            m_Analyse.Click += OnAnalyseClick;
            m_Bar.Dock = DockStyle.Top;
            m_Text.Dock = DockStyle.Top;
            m_Text.Height = 40;
            // Docked controls added later are laid out first, so the button ends up on top, then
            // the bar, then the text.
            Controls.Add(m_Text);
            Controls.Add(m_Bar);
            Controls.Add(m_Analyse);
        }

        public bool AddEngineInterface(IEngineModule engineModule)
        {
            m_Engine = engineModule;
            return true;
        }

        public bool RemoveEngineInterface()
        {
            m_Engine = null;
            return true;
        }

        public bool Initialize()
        {
            return true;
        }

        public void RefreshTask()
        {
            // While an analysis runs, the text and bar are left to the progress handler.
            if (m_Worker != null)
            {
                return;
            }
            object processed;
            m_Engine.GetData(GECommand.CMD_IsDataProcessed, ModuleUtility.ModuleGUID(this), out processed);
            // Anything other than a boolean true counts as not analysed.
            m_Text.Text = (processed is bool && (bool)processed) ? "The chip run is analysed." : "The chip run is not analysed yet.";
            m_Bar.Value = 0;
        }

        private void OnAnalyseClick(object sender, EventArgs e)
        {
            if (m_Worker != null)
            {
                m_Worker.CancelAsync();
                return;
            }
            BackgroundWorker worker = ApplicationModule.Console.ProgresBarLongTask;
            // The worker is shared, so a click does nothing while another task holds it.
            if (worker.IsBusy)
            {
                return;
            }
            m_Worker = worker;
            m_Worker.WorkerReportsProgress = true;
            m_Worker.WorkerSupportsCancellation = true;
            // Handlers are attached per run and detached in OnCompleted, so the shared worker
            // never calls this panel for another task's work.
            m_Worker.DoWork += OnDoWork;
            m_Worker.ProgressChanged += OnProgressChanged;
            m_Worker.RunWorkerCompleted += OnCompleted;
            m_Analyse.Text = "Cancel";
            m_Text.Text = "Analysing...";
            m_Worker.RunWorkerAsync();
        }

        // worker thread: the engine's progress and cancel go through the worker
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            IEngineAccessAnalysis analysis = (IEngineAccessAnalysis)m_Engine;
            OnVelnoRiaReportProgress progress = delegate(object s, VelnoRiaProgressEventArgs p) { m_Worker.ReportProgress(p.ProgressPercentage, p.ProgressText); };
            CancellationPendingDelegate cancel = delegate { return m_Worker.CancellationPending; };
            m_Engine.BackendReportProgress += progress;
            m_Engine.CancellationPendingEvent += cancel;
            // finally unhooks the engine events even when PerformAnalysis throws; BackgroundWorker
            // then delivers the exception as e.Error.
            try
            {
                e.Result = analysis.PerformAnalysis();
            }
            finally
            {
                m_Engine.BackendReportProgress -= progress;
                m_Engine.CancellationPendingEvent -= cancel;
            }
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar.Value throws outside its 0..100 range, so engine percentages are
            // clamped.
            m_Bar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            if (e.UserState is string)
            {
                m_Text.Text = (string)e.UserState;
            }
        }

        private void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detached first, so a later user of the shared worker cannot trigger this panel.
            m_Worker.DoWork -= OnDoWork;
            m_Worker.ProgressChanged -= OnProgressChanged;
            m_Worker.RunWorkerCompleted -= OnCompleted;
            m_Worker = null;
            m_Analyse.Text = "Analyse";
            // e.Result must not be read when e.Error is set, because it would rethrow. An error
            // counts as failure code 2.
            int nResult = (e.Error != null) ? 2 : (int)e.Result;
            m_Text.Text = (nResult == 0) ? "The chip run is analysed." : (nResult == 1) ? "The analysis was cancelled." : "The chip run could not be analysed." + ((e.Error != null) ? " " + e.Error.Message : "");
            Pelmemex.VelnoRia.Logging.LogBase.WriteLine(m_Text.Text);
            m_Bar.Value = (nResult == 0) ? 100 : 0;
            // Asks the engine to refresh its presentation after every run, whatever the outcome.
            m_Engine.SetData(GECommand.CMD_SetDataPresentation, ModuleUtility.ModuleGUID(this), null);
        }
    }
}
