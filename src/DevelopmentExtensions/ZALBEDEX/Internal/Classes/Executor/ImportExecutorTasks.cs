/*
 * Holds the executor task list, the import name passed when the import log is ended, and the
 * shared log wrappers. The list starts empty, and the executor runs only its first entry.
 */
using System;
using System.Collections.Generic;
using XECEEL2Shared.Support.Log;
using ZALBEDEX.Internal.Classes.Engine;
using XECIEL2ImporterShared.Interfaces.Executor;

namespace ZALBEDEX.Internal.Classes.Executor
{
    internal class ImportExecutorTasks
    {
        private readonly ImportEngineLog _importLog;
        private readonly ImportEngineApplicationLog _importApplicationLog;
        private readonly ImportExecutorTasksImportPaths _importPaths;

        internal ImportExecutorTasks(ImportEngineLog importLog, ImportEngineApplicationLog importApplicationLog)
        {
            _importLog = importLog;
            _importApplicationLog = importApplicationLog;
            _importPaths = new ImportExecutorTasksImportPaths();
            ListImportExecutorTasks = new List<IImportExecutorTask>();
        }

        internal string ImportName => _importPaths.ImportName;

        internal List<IImportExecutorTask> ListImportExecutorTasks { get; private set; }

        #region Logging

        /// <summary>
        /// Lets each task log through its parent without holding a log reference of its own.
        /// </summary>
        internal void ApplicationLog(string message,  Xeceel2ApplicationLog.SEVERITY severity = Xeceel2ApplicationLog.SEVERITY.INFORMATION, Exception ex = null)
        {
            _importApplicationLog.Log(message, severity, ex);
        }

        #endregion
    }
}
