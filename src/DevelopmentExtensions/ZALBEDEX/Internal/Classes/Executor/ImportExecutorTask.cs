/*
 * Bundles one manuscript task with the importer that will run it, the categories counted as hits,
 * and an ImportExecutorData built from the task's data, and gives each bundle a fresh Guid. Type
 * and action fall back to NOT_DEFINED when the manuscript task or its data is missing. Log
 * messages are routed through the owning task list.
 */
using System;
using System.Collections.Generic;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Support.Core.Interfaces;
using XECEEL2Shared.Support.Log;
using ZALBEDEX.Internal.Classes.Engine;
using XECIEL2ImporterShared.Interfaces.Executor;
using XECIEL2ImporterShared.Interfaces.Importer;

namespace ZALBEDEX.Internal.Classes.Executor
{
    internal class ImportExecutorTask : IImportExecutorTask
    {
        private readonly ImportExecutorTasks _parent;
        private readonly IImportManuscriptTask _importManuscriptTask;

        internal ImportExecutorTask(List<int> listCategoriesCountAsHit, ImportExecutorTasks parent, IImportManuscriptTask importManuscriptTask, IImporter2 importer, ImportEngineCore importEngineCore)
        {
            _parent = parent;
            Id = Guid.NewGuid();

            _importManuscriptTask = importManuscriptTask;

            Importer = importer;
            ListCategoriesCountAsHit = listCategoriesCountAsHit;
            ImportData = new ImportExecutorData(_importManuscriptTask?.TaskData, importEngineCore);
        }

        public Guid Id { get; }

        public IMPORT_TYPE ImportType => _importManuscriptTask?.ImportType ?? IMPORT_TYPE.NOT_DEFINED;

        /// <summary>
        /// A task whose data was never set reports NOT_DEFINED, and the executor aborts on that
        /// rather than running it.
        /// </summary>
        public IMPORT_ACTION ImportAction => _importManuscriptTask?.TaskData?.ImportAction ?? IMPORT_ACTION.NOT_DEFINED;

        public IImporter2 Importer { get; }
        
        public IImportExecutorData ImportData { get; }

        public List<int> ListCategoriesCountAsHit { get; private set; }

        public void ApplicationLog(string message, Xeceel2ApplicationLog.SEVERITY severity = Xeceel2ApplicationLog.SEVERITY.INFORMATION, Exception ex = null)
        {
            // With no parent, the message is dropped.
            _parent?.ApplicationLog(message, severity, ex);
        }
    }
}
