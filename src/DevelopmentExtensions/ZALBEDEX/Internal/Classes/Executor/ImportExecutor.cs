/*
 * Runs the first queued import task on a BackgroundWorker and keeps its progress, status text and
 * result for callers to poll. Start launches DoImportAction on a worker thread. That method opens
 * the importer, prepares the task data, hands control to the importer with progress and
 * cancellation callbacks, then closes the importer and stores its result. Progress reaches the
 * executor through ReportProgress, whose handler updates Progress and the current WorkStruct.
 * ImportCompleted sets a failed or aborted status and ends the import log. Abort only requests
 * cancellation, which the importer sees by polling CheckCancellation.
 */
using System;
using System.ComponentModel;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.Interfaces.Importer;
using XECEEL2Shared.Support.Exceptions;
using XECEEL2Shared.Support.Language;
using XECEEL2Shared.Support.Log;
using ZALBEDEX.API.Classes;
using ZALBEDEX.Internal.Classes.Engine;
using ZALBEDEX.Internal.Interfaces.Executor;
using XECIEL2ImporterShared.Classes.Importer;
using XECIEL2ImporterShared.Classes.Importer.Profiles;
using XECIEL2ImporterShared.Interfaces.Executor;
using XECIEL2ImporterShared.Interfaces.Importer;

namespace ZALBEDEX.Internal.Classes.Executor
{
    internal class ImportExecutor : IImportExecutor
    {
        private readonly ImportExecutorTasks _importTasks;
        private readonly ImportEngineCore _importCore;
        private readonly ImportEngineApplicationLog _applicationLog;
        private readonly ImportEngineLog _importLog;
        private readonly ImportEngineProfiles _importProfiles;
        private readonly BackgroundWorker _importBackgroundWorker;
        /// <summary>
        /// Holds the latest status and work text; it is always replaced as a whole, since
        /// WorkStruct is immutable.
        /// </summary>
        private WorkStruct _currentWork;
        /// <summary>
        /// These delegates are created once and handed to the importer, so the importer can report
        /// progress and poll for cancellation without knowing about the worker.
        /// </summary>
        private readonly ImportUpdateProgressCallback _updateProgressCallback;
        private readonly ImportCheckCancellationCallback _checkCancellationCallback;

        internal ImportExecutor(
            ImportExecutorTasks importTasks,
            ImportEngineCore importCore,
            ImportEngineApplicationLog applicationLog,
            ImportEngineLog importLog,
            ImportEngineProfiles importProfiles)
        {
            _importTasks = importTasks;
            _importCore = importCore;
            _applicationLog = applicationLog;
            _importLog = importLog;
            _importProfiles = importProfiles;
            Progress = 0;
            // Stays in the waiting state with empty work text until the worker reports progress.
            _currentWork = new WorkStruct(IEL_STATUS.ELIMPORTIEL2_WAITING, "");

            _updateProgressCallback = UpdateProgress;
            _checkCancellationCallback = CheckCancellation;

            _importBackgroundWorker = new BackgroundWorker();
            _importBackgroundWorker.DoWork += DoImportAction;
            _importBackgroundWorker.ProgressChanged += UpdateImportProgress;
            _importBackgroundWorker.RunWorkerCompleted += ImportCompleted;
            // Both flags are required: without them BackgroundWorker throws
            // InvalidOperationException from CancelAsync and ReportProgress.
            _importBackgroundWorker.WorkerSupportsCancellation = true;
            _importBackgroundWorker.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Called by the importer; every report it makes is tagged as running, whatever the
        /// percentage.
        /// </summary>
        private void UpdateProgress(int importProgress, string work)
        {
            _importBackgroundWorker.ReportProgress(importProgress, new WorkStruct(IEL_STATUS.ELIMPORTIEL2_RUNNING, work));
        }


        /// <summary>
        /// Opens the case file and, for a database match, replaces the node list. A null task or
        /// null data is skipped, and any failure propagates to DoImportAction.
        /// </summary>
        private void PrepareImportData(IImportExecutorTask task)
        {
            try
            {
                if (task?.ImportData == null)
                    return;

                task.ImportData.OpenXryCaseFile();

                task.ImportData.GetNodesForImportAction();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs on the worker thread. Only element 0 of the task list is executed; any further
        /// tasks are not run.
        /// </summary>
        private void DoImportAction(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A missing or empty list, a null task, or an undefined action all abort before
                // the importer is touched. The exception then reaches ImportCompleted as e.Error.
                if (_importTasks?.ListImportExecutorTasks == null || _importTasks?.ListImportExecutorTasks.Count <= 0)
                    throw new Xeceel2Exceptions.AbortingExportException(Xeceel2Language.IelAbortNoImportActionDefined,"DoImportAction");

                var task = _importTasks.ListImportExecutorTasks[0];
                if (task == null || task.ImportAction == IMPORT_ACTION.NOT_DEFINED)
                    throw new Xeceel2Exceptions.AbortingExportException(Xeceel2Language.IelAbortNoImportActionDefined,"DoImportAction");

                // Reports 0% running before the importer opens, so pollers see the switch away
                // from waiting.
                _importBackgroundWorker.ReportProgress(0, new WorkStruct(IEL_STATUS.ELIMPORTIEL2_RUNNING, ""));
                try
                {
                    // Open failures are only logged; the run continues into preparation and the
                    // import itself.
                    task.Importer.Open();
                }
                catch (Exception ex)
                {
                    _importLog.Error(new Xeceel2Exceptions.ExportException(string.Format(Xeceel2Language.IelErrorWhenCallingOpenOnImporter, task.Importer.ImporterType), "Importer.Open", ex));
                }

                //PREPARE TASK DATA
                PrepareImportData(task);


                try
                {
                    // The importer's return value becomes e.Cancel, so true makes
                    // RunWorkerCompleted report Cancelled. The case file is closed after a normal
                    // return.
                    e.Cancel = task.Importer.DoImportAction(task, _updateProgressCallback, _checkCancellationCallback,
                        _importProfiles);
                    task.ImportData?.CloseXryCaseFile();
                }
                catch (Xeceel2Exceptions.AbortingExportException)
                {
                    // On an aborting exception, the case file is closed and the importer is asked
                    // to abort, with any abort failure only logged. The exception is then rethrown
                    // so the completion handler records it.
                    task.ImportData?.CloseXryCaseFile();
                    try
                    {
                        task.Importer.Abort();
                    }
                    catch (Exception ex)
                    {
                        _importLog.Error(new Xeceel2Exceptions.ExportException(
                            string.Format(Xeceel2Language.IelErrorWhenCallingAbortOnImporter, task.Importer.ImporterType),
                            "Importer.Abort", ex));
                    }

                    throw;
                }
                catch (Exception)
                {
                    throw;
                }

                //CLOSING IMPORTER

                try
                {
                    // Close failures are logged, and the result is still read afterwards.
                    task.Importer.Close();
                }
                catch (Exception ex)
                {
                    _importLog.Error(new Xeceel2Exceptions.ExportException(string.Format(Xeceel2Language.IelErrorWhenCallingCloseOnImporter, task.Importer.ImporterType), "Importer.Close", ex));
                }

                Result = task.Importer.Result;

                // A normal finish reports 100% with the status the import log derives. A cancelled
                // run keeps the last percentage (for example 40) and reports aborted.
                if (!e.Cancel)
                    _importBackgroundWorker.ReportProgress(100, new WorkStruct(_importLog.GetFinishedStatus(), ""));
                else
                    _importBackgroundWorker.ReportProgress(Progress,
                        new WorkStruct(IEL_STATUS.ELIMPORTIEL2_ABORTED, ""));
            }
            catch (Exception ex)
            {
                // Rethrowing hands the exception to BackgroundWorker, which delivers it to
                // ImportCompleted as e.Error.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Handles ReportProgress. Progress is set first, so if the user state is not a WorkStruct
        /// the cast throws after Progress changed; the failure is logged as a warning and the
        /// previous work is kept.
        /// </summary>
        private void UpdateImportProgress(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                Progress = e.ProgressPercentage;
                if (e.UserState != null)
                    _currentWork = (WorkStruct) e.UserState;
            }
            catch (Exception ex)
            {
                _applicationLog.Log(Xeceel2Language.IelErrorInUpdateExportProgress, Xeceel2ApplicationLog.SEVERITY.WARNING, ex);
            }
        }

        /// <summary>
        /// An error takes precedence over cancellation and marks the run failed. A successful run
        /// keeps the finished status already reported from DoImportAction. The import log is ended
        /// in finally in every case, and a failure there also marks the run failed.
        /// </summary>
        private void ImportCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    //ERROR DURING IMPORT
                    ImportEngine.ImportLog.Error(e.Error);
                    _currentWork = new WorkStruct(IEL_STATUS.ELIMPORTIEL2_FAILED, "");
                }
                else if (e.Cancelled)
                    _currentWork = new WorkStruct(IEL_STATUS.ELIMPORTIEL2_ABORTED, "");
            }
            catch (Exception ex)
            {
                _importLog.Error(ex);
                _currentWork = new WorkStruct(IEL_STATUS.ELIMPORTIEL2_FAILED, "");
            }
            finally
            {
                try
                {
                    _importLog.End(_importTasks.ImportName, e.Cancelled);
                }
                catch (Exception ex)
                {
                    _importLog.Error(ex);
                    _currentWork = new WorkStruct(IEL_STATUS.ELIMPORTIEL2_FAILED, "");
                }
            }
        }

        private bool CheckCancellation()
        {
            // True once Abort has been called while the worker is running.
            return _importBackgroundWorker.CancellationPending;
        }

        private void ImportAddNoOfNodesExported(uint noOfNodesExported)
        {
        }


        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException while the worker is busy, so calling
        /// Start during a run fails.
        /// </summary>
        public void Start()
        {
            _importBackgroundWorker.RunWorkerAsync();
        }

        public void Abort()
        {
            // Cancellation is cooperative: the run stops only when the importer checks the flag
            // and returns.
            _importBackgroundWorker.CancelAsync();
        }

        public int Progress { get; private set; }

        public IEL_STATUS Status => _currentWork.Status;

        public string Work => _currentWork.Work;

        public IImportActionResult Result { get; private set; }

        /// <summary>
        /// Immutable pair of status and work text, carried as the ReportProgress user state and
        /// kept as the current snapshot.
        /// </summary>
        public struct WorkStruct
        {
            public IEL_STATUS Status { get; }
            public string Work { get; }

            public WorkStruct(IEL_STATUS status, string work)
            {
                Status = status;
                Work = work;
            }
        }
    }
}
