/*
 * Records the course of one import in a Xeceel2Log and copies errors to the application log and to
 * the shared ImportEngineError. Start clears the log and stamps the start time. End appends a
 * finished or cancelled entry with the elapsed time, and Error turns an exception into a user log
 * entry, an internal log line and a stored error. GetFinishedStatus maps the log's outcome to
 * IEL_STATUS. Start must run before End for a duration to appear.
 */
using System;
using XECEEL2Shared.API.Engine.Enums;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.Support.Enums;
using XECEEL2Shared.Support.Language;
using XECEEL2Shared.Support.Log;

namespace ZALBEDEX.Internal.Classes.Engine
{
    internal class ImportEngineLog
    {
        private readonly Xeceel2ApplicationLog _applicationLog;
        private readonly ImportEngineError _importEngineError;
        /// <summary>
        /// DateTime.MinValue means Start has not run; End then prints "--" instead of a duration.
        /// </summary>
        private DateTime _startTime;

        internal ImportEngineLog(ImportEngineApplicationLog importEngineApplicationLog, ImportEngineError importEngineError)
        {
            Log = new Xeceel2Log();
            _applicationLog = importEngineApplicationLog.ApplicationLog;
            _importEngineError = importEngineError;
            _startTime = DateTime.MinValue;
        }

        internal Xeceel2Log Log { get; }

        /// <summary>
        /// Warnings map to WARNING, errors to ERROR, and any other finished status counts as
        /// SUCCESS.
        /// </summary>
        internal IEL_STATUS GetFinishedStatus()
        {
            switch (Log.GetFinishedStatus())
            {
                case FINISHED_STATUS.FINISHED_WARNINGS: return IEL_STATUS.IEL_STATUS_WARNING;
                case FINISHED_STATUS.FINISHED_ERROR: return IEL_STATUS.IEL_STATUS_ERROR;
                default: return IEL_STATUS.IEL_STATUS_SUCCESS;
            }
        }

        internal void Start(string importName)
        {
            // Clearing first keeps entries of an earlier run out of this run's entries and its
            // finished status.
            Log.Clear();
            _startTime = DateTime.Now;
            Log.Add(LOG_TYPE.Start, string.Format(Xeceel2Language.IelLogStart, importName, _startTime));
        }

        internal void End(string importName, bool cancelled)
        {
            try
            {
                var endTime = DateTime.Now;
                // TimeSpan.MinValue marks an unknown duration and is printed as "--".
                var duration = TimeSpan.MinValue;
                if (_startTime > DateTime.MinValue)
                {
                    duration = endTime - _startTime;
                }

                // The colons are escaped because custom TimeSpan formats need literal separators
                // quoted; a run of 1 h 2 min 3 s prints 01:02:03.
                Log.Add(LOG_TYPE.End, cancelled ?
                    string.Format(Xeceel2Language.IelLogCancelled, importName, endTime, duration == TimeSpan.MinValue ? "--" : duration.ToString("hh\\:mm\\:ss")) :
                    string.Format(Xeceel2Language.IelLogEnd, importName, endTime, duration == TimeSpan.MinValue ? "--" : duration.ToString("hh\\:mm\\:ss")));
            }
            catch (Exception)
            {
                // ignored
            }
        }

        internal void Error(Exception ex)
        {
            try
            {
                var prefix = GetLogPrefix(false, ex);

                // Uses the inner exception's message when there is one, else the exception's own.
                // Passing false to GetLogPrefix selects the warning prefix text.
                var message = (!string.IsNullOrEmpty(prefix) ? prefix + ": " : "") + (ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                Log.Add(LOG_TYPE.Error, message);

                var postfix = GetLogPostfix(ex);
                // Example: Data with fileName a.xml, viewName V and method Load gives "(Error)
                // <prefix> a.xml:V: <message> in Load".
                var internalLogMessage = "(Error) " +
                    (!string.IsNullOrEmpty(prefix) ? prefix + ": " : "") + 
                    (ex.InnerException != null ? ex.InnerException.Message : ex.Message) +
                    (!string.IsNullOrEmpty(postfix) ? " " + postfix : "");
                _applicationLog.Log(internalLogMessage, Xeceel2ApplicationLog.SEVERITY.SEVERITY_ERROR, ex.InnerException);

                // The stored error carries the inner exception, which may be null, and the user
                // message followed by the during-import text.
                _importEngineError.SetError(
                    IEL_RETURN.IEL_ERROR_DURING_IMPORT,
                    ex.InnerException,
                    message + " " + Xeceel2Language.IelErrorPrefixMsgDuringImport,
                    message + " " + Xeceel2Language.IelErrorPrefixMsgDuringImport);
            }
            catch (Exception)
            {
                // If building the messages throws, only the generic during-import text is stored,
                // with the outer exception.
                _importEngineError.SetError(
                    IEL_RETURN.IEL_ERROR_DURING_IMPORT, 
                    ex,
                    Xeceel2Language.IelErrorPrefixMsgDuringImport,
                    Xeceel2Language.IelErrorPrefixMsgDuringImport);
            }
        }

        /// <summary>
        /// Builds "&lt;prefix&gt; fileName:viewName" from the exception's Data, or "&lt;prefix&gt;
        /// value" when only one key exists. With neither key, or if reading Data fails, it returns
        /// an empty string, and callers then add no ": ".
        /// </summary>
        private string GetLogPrefix(bool error, Exception ex)
        {
            try
            {
                var prefix = error ? Xeceel2Language.EelLogErrorPrefix : Xeceel2Language.EelLogWarningPrefix;
                var logPrefix = "";
                if (ex.Data.Contains("fileName") && ex.Data.Contains("viewName"))
                {
                    logPrefix = $"{prefix} {ex.Data["fileName"]}:{ex.Data["viewName"]}";
                }
                else if (ex.Data.Contains("fileName"))
                {
                    logPrefix = $"{prefix} {ex.Data["fileName"]}";
                }
                else if (ex.Data.Contains("viewName"))
                {
                    logPrefix = $"{prefix} {ex.Data["viewName"]}";
                }
                return logPrefix;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Follows the same pattern for method and artifactMessage, giving "in M (A)", "in M",
        /// "(A)" or an empty string.
        /// </summary>
        private string GetLogPostfix(Exception ex)
        {
            try
            {
                string logPostfix = "";
                if (ex.Data.Contains("method") && ex.Data.Contains("artifactMessage"))
                {
                    logPostfix = $"in {ex.Data["method"]} ({ex.Data["artifactMessage"]})";
                }
                else if (ex.Data.Contains("method"))
                {
                    logPostfix = $"in {ex.Data["method"]}";
                }
                else if (ex.Data.Contains("artifactMessage"))
                {
                    logPostfix = $"({ex.Data["artifactMessage"]})";
                }
                return logPostfix;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
