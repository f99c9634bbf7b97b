/*
 * Runs a staged worker that refreshes the global settings when they are lockable. The
 * MessageWorker base drives the Previous, Work and Exit phases. PreviousExecute finishes early as
 * a success when the settings are not lockable; otherwise WorkExecute queues doCheckUpdate. That
 * step asks GSettings whether an update is needed and polls in doWait while the reply arrives
 * through an event; a positive reply queues doUpdate, which calls ReadFromServer and polls again.
 * Progress counts three units, and ExitExit turns a successful run that was canceled into
 * CANCELLED.
 */
using Sealed;
using Seal.DesignPattern;
using Seal.Slogger;
using SsSettings;

namespace SsAddin.Settings
{
    public partial class SettingsUpdater : MessageWorker
    {
        BizLogic Logic;
        int TotalVolume;
        int ProcessedVolume;
        GlobalSettings GSettings;
        public bool Updated { get; private set; }
        public string ErrorMessage { get; private set; }
        SscLogger Logger;
        System.Diagnostics.Stopwatch Timer;

        /// <summary>
        /// Seconds doWait allows for a reply before it aborts the worker.
        /// </summary>
        const int MAX_WAIT_SECONDS = 10;

        public SettingsUpdater(BizLogic logic, GlobalSettings global_settings)
        {
            Logic = logic;
            Logger = logic.Logger;
            // Three progress units: the lockable check, a positive need-update reply and a
            // successful update; early exits jump straight to the total.
            TotalVolume = 3;
            ProcessedVolume = 0;
            Terminated = false;
            GSettings = global_settings;
            Updated = false;
            Timer = null;
        }

        public override int getTotalVolume()
        {
            return TotalVolume;
        }

        public override int getProcessedVolume()
        {
            return ProcessedVolume;
        }

        protected override void PreviousStart()
        {
            // Starts as ESCAPE; in this class only onUpdateFinished sets SUCCESS directly.
            WorkerResult = EWorkerResult.ESCAPE;
            Logger?.debugLog("SettingsUpdater::PreviousStart");
        }

        protected override void PreviousExecute()
        {
            Logger?.debugLog("SettingsUpdater::PreviousExecute");

            // Null settings, data or lock count as not lockable, so nothing is refreshed and the
            // worker finishes at full progress.
            if ((GSettings != null) && (GSettings.Data != null) && (GSettings.Data.SettingLock != null) && GSettings.Data.SettingLock.Lockable)
            {
                ProcessedVolume++;
            } else {
                ProcessedVolume = TotalVolume;
                SuccessfullyExit();
            }
        }

        protected override void PreviousExit()
        {
        }

        protected override void WorkStart()
        {
            Logger?.debugLog("SettingsUpdater::WorkStart");
        }

        protected override void WorkExecute()
        {
            Logger?.debugLog("SettingsUpdater::WorkExecute");
            setNextStep(doCheckUpdate);
        }

        protected override void WorkExit()
        {
            Logger?.debugLog("SettingsUpdater::WorkExit");
        }

        protected override void ExitStart()
        {
            Logger?.debugLog("SettingsUpdater::ExitStart");
        }

        protected override void ExitExecute()
        {
            Logger?.debugLog("SettingsUpdater::ExitExecute");
        }

        /// <summary>
        /// A run that succeeded but was canceled is reported as CANCELLED; Terminated then stops
        /// further timeout checks in doWait.
        /// </summary>
        protected override void ExitExit()
        {
            Logger?.debugLog("SettingsUpdater::ExitExecute");
            if ((WorkerResult == EWorkerResult.SUCCESS) && (Canceled == true))
            {
                WorkerResult = EWorkerResult.CANCELLED;
            }
            Terminated = true;
        }

        private void doCheckUpdate()
        {
            Logger?.traceLog("license working :start checking need to update");
            // Subscribes before calling CheckNeedUpdate, so a reply raised during that call is not
            // missed.
            GSettings.CheckNeedUpdateFinished += onCheckNeedUpdateFinished;
            GSettings.CheckNeedUpdate(Logic);
            Timer = new System.Diagnostics.Stopwatch();
            Timer.Start();
            setNextStep(doWait);
        }

        /// <summary>
        /// Lets queued Windows Forms messages run between checks, then aborts once the wait exceeds
        /// the limit, unsubscribing both handlers first.
        /// </summary>
        private void doWait()
        {
            System.Windows.Forms.Application.DoEvents();
            if (!Terminated && (Timer != null))
            {
                var time = Timer.Elapsed;
                if (MAX_WAIT_SECONDS < time.Seconds)
                {
                    Logger?.traceLog("license working :Update license timeouted.");
                    ErrorMessage = "Update license timeouted.";
                    // A late reply no longer reaches this aborted worker.
                    GSettings.CheckNeedUpdateFinished -= onCheckNeedUpdateFinished;
                    GSettings.UpdateFinished -= onUpdateFinished;
                    AbortExit();
                }
            }
        }

        /// <summary>
        /// Unsubscribes first, so a repeated event cannot run this step twice. A non-empty message
        /// means failure; otherwise e.Flag tells whether an update is needed.
        /// </summary>
        private void onCheckNeedUpdateFinished(object sender, SettingEventArgs e)
        {
            GSettings.CheckNeedUpdateFinished -= onCheckNeedUpdateFinished;
            Logger?.debugLog("SettingsUpdater::onCheckNeedUpdateFinished");
            Timer?.Stop();
            if (!string.IsNullOrEmpty(e.Message))
            {
                Logger?.traceLog("license working :response error : " + e.Message);
                // Clears the pending step before exiting, so doWait no longer runs.
                setNextStep(null);
                ErrorMessage = e.Message;
                ErrorExit();
                return;
            }

            if (e.Flag)
            {
                Logger?.traceLog("license working :Need to update!");
                setNextStep(doUpdate);
                ProcessedVolume++;
            }
            else
            {
                Logger?.debugLog("license working :No need to update.");
                setNextStep(null);
                ProcessedVolume = TotalVolume;
                SuccessfullyExit();
            }
        }

        private void doUpdate()
        {
            Logger?.traceLog("license updating:start to update!");
            GSettings.UpdateFinished += onUpdateFinished;
            GSettings.ReadFromServer(Logic);
            // The stopwatch was stopped when the check reply arrived, and Start resumes it, so
            // both waits add up against the same limit.
            Timer.Start();
            setNextStep(doWait);
        }

        /// <summary>
        /// An error message ends the worker through ErrorExit. Success records SUCCESS, sets
        /// Updated and adds the last progress unit. In both cases the pending doWait step is
        /// cleared.
        /// </summary>
        private void onUpdateFinished(object sender, SettingEventArgs e)
        {
            Logger?.traceLog("license updating:finished to update!");
            GSettings.UpdateFinished -= onUpdateFinished;
            if (!string.IsNullOrEmpty(e.Message))
            {
                Logger?.traceLog("license updater: error by "+e.Message);
                ErrorMessage = e.Message;
                ErrorExit();
            }
            else
            {
                WorkerResult = EWorkerResult.SUCCESS;
                Logger?.traceLog("license updating:update finished!");
                Updated = true;
                ProcessedVolume++;
            }
            setNextStep(null);
        }
    }

}
