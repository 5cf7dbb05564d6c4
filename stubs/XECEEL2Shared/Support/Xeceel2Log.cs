// Small replacement of the maker's shared library XECEEL2Shared: the application log and the import log.
using System;
using System.Collections.Generic;
using System.Linq;
using XECEEL2Shared.API.Engine.Enums;
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.Support.Language;

namespace XECEEL2Shared.Support.Log
{
    /// <summary>
    /// Hands log entries on to the host's application log.
    /// </summary>
    public class Xeceel2ApplicationLog
    {
        private readonly IEngineApplicationLog _engineApplicationLog;

        /// <summary>Wraps the host's application log.</summary>
        public Xeceel2ApplicationLog(IEngineApplicationLog engineApplicationLog) => _engineApplicationLog = engineApplicationLog;

        /// <summary>Severity of an entry.</summary>
        public enum SEVERITY
        {
            INFORMATION,
            WARNING,
            SEVERITY_ERROR,
            LOG_ERROR
        }

        /// <summary>Whether the host writes log entries.</summary>
        public bool IsLogEnabled() => _engineApplicationLog?.IsLogEnabled ?? false;

        /// <summary>Writes an entry when the log is enabled.</summary>
        public void Log(string message, SEVERITY severity = SEVERITY.INFORMATION, Exception ex = null)
        {
            if (IsLogEnabled())
                _engineApplicationLog.Log(severity.ToString(), message, ex);
        }

        public const string EelErrorNoExporterDataDefinedInManuscript = Xeceel2Language.EelErrorNoExporterDataDefinedInManuscript;
        public const string IelErrorNoImporterTaskDefinedInManuscript = Xeceel2Language.IelErrorNoImporterTaskDefinedInManuscript;
        public const string EelErrorImportEngineNotInitialized = Xeceel2Language.EelErrorImportEngineNotInitialized;
        public const string EelErrorImportProfileNotFound = Xeceel2Language.EelErrorImportProfileNotFound;
        public const string EelErrorDatabaseAlreadyExist = Xeceel2Language.EelErrorDatabaseAlreadyExist;
        public const string EelErrorNoNodesInputted = Xeceel2Language.EelErrorNoNodesInputted;
        public const string EelErrorNoImagesInputted = Xeceel2Language.EelErrorNoImagesInputted;
        public const string EelErrorDuringImport = Xeceel2Language.EelErrorDuringImport;
        public const string EelErrorImporterDataFileDoesNotExist = Xeceel2Language.EelErrorImporterDataFileDoesNotExist;
        public const string EelErrorImportNotRunning = Xeceel2Language.EelErrorImportNotRunning;
        public const string EelErrorNoImporterInitialized = Xeceel2Language.EelErrorNoImporterInitialized;
        public const string EelErrorAnotherImportAlreadyRunning = Xeceel2Language.EelErrorAnotherImportAlreadyRunning;
        public const string EelErrorCode = Xeceel2Language.EelErrorCode;
        public const string IelErrorPrefixMsgDuringImport = Xeceel2Language.IelErrorPrefixMsgDuringImport;
        public const string EelErrorPrefixMsgDuringImporterInitializing = Xeceel2Language.EelErrorPrefixMsgDuringImporterInitializing;
        public const string EelErrorPrefixMsgCancellationOfExport = Xeceel2Language.EelErrorPrefixMsgCancellationOfExport;
        public const string EelErrorPrefixMsgGettingExportProgress = Xeceel2Language.EelErrorPrefixMsgGettingExportProgress;
        public const string IelErrorPrefixMsgAddingImportTask = Xeceel2Language.IelErrorPrefixMsgAddingImportTask;
        public const string IelErrorPrefixMsgRemovingImportTask = Xeceel2Language.IelErrorPrefixMsgRemovingImportTask;
    }

    /// <summary>
    /// The log of one import.
    /// </summary>
    public class Xeceel2Log
    {
        private readonly List<KeyValuePair<LOG_TYPE, string>> _listEntries = new List<KeyValuePair<LOG_TYPE, string>>();

        /// <summary>Drops every entry.</summary>
        public void Clear() => _listEntries.Clear();

        /// <summary>Adds an entry.</summary>
        public void Add(LOG_TYPE logType, string text) => _listEntries.Add(new KeyValuePair<LOG_TYPE, string>(logType, text));

        /// <summary>An error gives FINISHED_ERROR, else a warning FINISHED_WARNINGS, else FINISHED_SUCCESS.</summary>
        public FINISHED_STATUS GetFinishedStatus()
        {
            if (_listEntries.Any(e => e.Key == LOG_TYPE.Error))
                return FINISHED_STATUS.FINISHED_ERROR;

            return _listEntries.Any(e => e.Key == LOG_TYPE.Warning) ? FINISHED_STATUS.FINISHED_WARNINGS : FINISHED_STATUS.FINISHED_SUCCESS;
        }
    }
}
