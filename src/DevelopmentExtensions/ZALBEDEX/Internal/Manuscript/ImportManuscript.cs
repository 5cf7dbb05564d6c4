/*
 * Builds the import plan a caller hands to the engine. ImportManuscript replaces any existing task
 * of the same type when a new one is added. Each ImportManuscriptTask receives its data through
 * one of two setters, and the setter chosen fixes the import action: hashset import or matching
 * against the database. Unused fields for that action are left as empty lists or null. Every
 * public manuscript method first checks that the engine is initialized and reports its outcome
 * through the engine's shared error state as an IEL_RETURN code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Support.Language;
using XECEEL2Shared.Support.Log;
using ZALBEDEX.API.Classes;
using ZALBEDEX.Internal.Classes.Engine;

namespace ZALBEDEX.Internal.Manuscript
{
    public sealed class ImportManuscript : IImportManuscript
    {
        private readonly ImportEngineCore _importCore;

        internal ImportManuscript(ImportEngineCore importCore)
        {
            _importCore = importCore;
            ListImportTasks = new List<IImportManuscriptTask>();
        }

        internal List<IImportManuscriptTask> ListImportTasks { get; private set; }

        /// <summary>
        /// When the engine is not initialized, importTask stays null and an API error is returned.
        /// Otherwise the new task replaces one existing task of the same type, so adding type A
        /// twice leaves a single A task (the newer one) at the end of the list.
        /// </summary>
        public IEL_RETURN AddExportTask(IMPORT_TYPE importType, out IImportManuscriptTask importTask)
        {
            importTask = null;
            try
            {
                if (!ImportEngine.IsInitialized)
                    return IEL_RETURN.ELIMPORTIEL2_ERROR_TASK_API_ERROR;

                importTask = new ImportManuscriptTask(importType);

                var existing = ListImportTasks.FirstOrDefault(et => et.ImportType == importType);
                if (existing != null)
                    ListImportTasks.Remove(existing);

                ListImportTasks.Add(importTask);

                return ImportEngine.ImportError.SetOK();
            }
            catch (Exception ex)
            {
                return ImportEngine.ImportError.SetError(
                    IEL_RETURN.ELIMPORTIEL2_ERROR,
                    ex,
                    Xeceel2Language.IelErrorPrefixMsgAddingImportTask,
                    Xeceel2ApplicationLog.IelErrorPrefixMsgAddingImportTask);
            }
        }

        /// <summary>
        /// An unknown Id is not an error; the call still returns OK.
        /// </summary>
        public IEL_RETURN RemoveExportTask(Guid id)
        {
            try
            {
                if (!ImportEngine.IsInitialized)
                    return IEL_RETURN.ELIMPORTIEL2_ERROR_TASK_API_ERROR;

                var existing = ListImportTasks.FirstOrDefault(et => et.Id == id);
                if (existing != null)
                    ListImportTasks.Remove(existing);

                return ImportEngine.ImportError.SetOK();
            }
            catch (Exception ex)
            {
                return ImportEngine.ImportError.SetError(
                    IEL_RETURN.ELIMPORTIEL2_ERROR,
                    ex,
                    Xeceel2Language.IelErrorPrefixMsgRemovingImportTask,
                    Xeceel2ApplicationLog.IelErrorPrefixMsgRemovingImportTask);
            }
        }

        /// <summary>
        /// Removes every task of this type; when none match, the call still returns OK.
        /// </summary>
        public IEL_RETURN RemoveExportTask(IMPORT_TYPE importType)
        {
            try
            {
                if (!ImportEngine.IsInitialized)
                    return IEL_RETURN.ELIMPORTIEL2_ERROR_TASK_API_ERROR;

                ListImportTasks.RemoveAll(et => et.ImportType == importType);

                return ImportEngine.ImportError.SetOK();
            }
            catch (Exception ex)
            {
                return ImportEngine.ImportError.SetError(
                    IEL_RETURN.ELIMPORTIEL2_ERROR,
                    ex,
                    Xeceel2Language.IelErrorPrefixMsgRemovingImportTask,
                    Xeceel2ApplicationLog.IelErrorPrefixMsgRemovingImportTask);
            }
        }
    }

    /// <summary>
    /// A new task has no data: TaskData stays null until a setter is called, and calling a setter
    /// again replaces the earlier data.
    /// </summary>
    internal class ImportManuscriptTask : IImportManuscriptTask
    {
        public ImportManuscriptTask(IMPORT_TYPE importType)
        {
            Id = Guid.NewGuid();
            ImportType = importType;
            TaskData = null;
        }

        public Guid Id { get; }

        public IMPORT_TYPE ImportType { get; }

        public IImportManuscriptTaskData TaskData { get; private set; }

        /// <summary>
        /// Selects the hashset import action; no case file or meta nodes are set.
        /// </summary>
        public void SetDataForImportProjectVICHashsets(
            string databaseFilePath,
            IImportProfile importProfile,
            List<string> listHashsetFilePaths)
        {
            TaskData = new ImportManuscriptTaskData(databaseFilePath, importProfile, listHashsetFilePaths);
        }

        /// <summary>
        /// Selects matching against the database. The node list is kept by reference, not copied.
        /// </summary>
        public void SetDataForCheckAgainstProjectVICDatabase(
            string databaseFilePath,
            IImportProfile importProfile,
            IEngineXryCaseFile engineXryCaseFile,
            List<IEngineMetaNode> listEngineMetaNodes)
        {
            TaskData = new ImportManuscriptTaskData(
                databaseFilePath,
                importProfile,
                engineXryCaseFile,
                listEngineMetaNodes);
        }
    }

    internal class ImportManuscriptTaskData : IImportManuscriptTaskData
    {
        /// <summary>
        /// Shared constructor that gives every field a default, so each action-specific constructor
        /// only overwrites the fields its action uses.
        /// </summary>
        private ImportManuscriptTaskData(
            IMPORT_ACTION importAction,
            string databaseFilePath,
            IImportProfile importProfile)
        {
            ImportAction = importAction;
            DatabaseFilePath = databaseFilePath;
            ImportProfile = importProfile;
            ListHashsetFilePaths = new List<string>();
            XryCaseFile = null;
            ListEngineMetaNodes = new List<IEngineMetaNode>();
        }

        internal ImportManuscriptTaskData(
            string databaseFilePath,
            IImportProfile importProfile,
            List<string> listHashsetFilePaths)
            : this(IMPORT_ACTION.PROJECT_VIC_IMPORT_HASHSET, databaseFilePath, importProfile)
        {
            // Passing null here replaces the empty default with null.
            ListHashsetFilePaths = listHashsetFilePaths;
        }

        internal ImportManuscriptTaskData(
            string databaseFilePath,
            IImportProfile importProfile,
            IEngineXryCaseFile engineXryCaseFile,
            List<IEngineMetaNode> listEngineMetaNodes)
            : this(IMPORT_ACTION.PROJECT_VIC_MATCH_AGAINST_DATABASE, databaseFilePath, importProfile)
        {
            XryCaseFile = engineXryCaseFile;
            // Passing a null node list here replaces the empty default with null;
            // ImportExecutorData then builds an empty node list from it.
            ListEngineMetaNodes = listEngineMetaNodes;
        }

        public IMPORT_ACTION ImportAction { get; }

        public string DatabaseFilePath { get; }

        public IImportProfile ImportProfile { get; }

        public List<string> ListHashsetFilePaths { get; }

        public IEngineXryCaseFile XryCaseFile { get; }

        public List<IEngineMetaNode> ListEngineMetaNodes { get; }
    }
}
