using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Seal.DesignPattern
{
    public enum EWorkerResult
    {
        SUCCESS,
        CANCELLED,
        EXCEPTION_THROWN,
        ESCAPE
    }

    /// <summary>
    /// A job run in small steps on the caller's thread: PreviousStart, PreviousExecute,
    /// PreviousExit, WorkStart, WorkExecute, then the step set by setNextStep again and again
    /// until setNextStep(null), then WorkExit, ExitStart, ExitExecute, ExitExit.
    /// SuccessfullyExit, ErrorExit, AbortExit and Cancel request a jump to ExitStart.
    /// Terminated is the subclasses' own flag; the run never skips a phase because of it.
    /// </summary>
    public abstract class MessageWorker
    {
        private enum EPhase { PreviousStart, PreviousExecute, PreviousExit, WorkStart, WorkExecute, Steps, WorkExit, ExitStart, ExitExecute, ExitExit, Finished }

        private EPhase Phase = EPhase.PreviousStart;
        private Action NextStep;
        private bool ExitRequested;
        private bool Busy;

        public bool Terminated { get; protected set; }
        public bool Canceled { get; private set; }
        public EWorkerResult WorkerResult { get; protected set; }
        public bool Finished => Phase == EPhase.Finished;

        public abstract int getTotalVolume();
        public abstract int getProcessedVolume();

        protected abstract void PreviousStart();
        protected abstract void PreviousExecute();
        protected abstract void PreviousExit();
        protected abstract void WorkStart();
        protected abstract void WorkExecute();
        protected abstract void WorkExit();
        protected abstract void ExitStart();
        protected abstract void ExitExecute();
        protected abstract void ExitExit();

        /// <summary>
        /// The step run from the next turn on; null ends the step loop.
        /// </summary>
        protected void setNextStep(Action step) { NextStep = step; }

        protected void SuccessfullyExit() { ExitRequested = true; }
        protected void ErrorExit() { ExitRequested = true; }
        protected void AbortExit() { ExitRequested = true; }

        /// <summary>
        /// Stops the run as the user asked: the exit phase still runs.
        /// </summary>
        public void Cancel()
        {
            Canceled = true;
            Terminated = true;
            ExitRequested = true;
        }

        /// <summary>
        /// Runs one phase or one step. Returns false once ExitExit has run. A call made while a
        /// step is still running (from its message pumping) does nothing.
        /// </summary>
        public bool Execute()
        {
            if (Phase == EPhase.Finished || Busy)
            {
                return Phase != EPhase.Finished;
            }
            Busy = true;
            EPhase current = Phase;
            try
            {
                if (current == EPhase.Steps && !ExitRequested && NextStep != null)
                {
                    NextStep();
                }
                else if (current != EPhase.Steps)
                {
                    Action[] hooks = { PreviousStart, PreviousExecute, PreviousExit, WorkStart, WorkExecute, null, WorkExit, ExitStart, ExitExecute, ExitExit };
                    hooks[(int)current]();
                    Phase = current + 1;
                }
                else
                {
                    Phase = EPhase.WorkExit;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("MessageWorker: " + current + " failed: " + e.Message);
                ExitRequested = true;
                if (current >= EPhase.ExitStart)
                {
                    Phase = current + 1;
                }
            }
            finally
            {
                Busy = false;
            }
            if (ExitRequested && Phase < EPhase.ExitStart)
            {
                Phase = EPhase.ExitStart;
            }
            return Phase != EPhase.Finished;
        }

        /// <summary>
        /// Runs the whole job at once, without a dialog.
        /// </summary>
        public void Run()
        {
            while (Execute())
            {
            }
        }
    }

    /// <summary>
    /// Runs a worker modally on the UI thread with a progress bar and Cancel, and closes when
    /// the worker's exit phase is done.
    /// </summary>
    public class FormSyncExecuter : Form
    {
        private readonly MessageWorker Worker;
        private readonly ProgressBar Progress;
        private readonly Timer StepTimer;

        public FormSyncExecuter(MessageWorker worker, string caption, string message)
        {
            Worker = worker;
            Name = "FormSyncExecuter";
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(344, 104);
            var label = new Label { Text = message, Location = new Point(12, 9), Size = new Size(320, 20) };
            Progress = new ProgressBar { Location = new Point(12, 34), Size = new Size(320, 20), Maximum = 1000 };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", Location = new Point(257, 66) };
            cancel.Click += (s, e) => Worker.Cancel();
            Controls.AddRange(new Control[] { label, Progress, cancel });
            StepTimer = new Timer { Interval = 1 };
            StepTimer.Tick += OnTick;
            Shown += (s, e) => StepTimer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            StepTimer.Stop();
            var watch = Stopwatch.StartNew();
            bool running = true;
            while (running && watch.ElapsedMilliseconds < 50)
            {
                running = Worker.Execute();
            }
            int total = Worker.getTotalVolume();
            Progress.Value = total <= 0 ? 0 : Math.Max(0, Math.Min(1000, (int)(1000L * Worker.getProcessedVolume() / total)));
            if (running)
            {
                StepTimer.Start();
            }
            else
            {
                DialogResult = Worker.Canceled ? DialogResult.Cancel : DialogResult.OK;
            }
        }

        /// <summary>
        /// The close box cancels the worker; the dialog closes once its exit phase is done.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!Worker.Finished)
            {
                Worker.Cancel();
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StepTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
