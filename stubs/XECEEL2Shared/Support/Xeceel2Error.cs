// Small replacement of the maker's shared library XECEEL2Shared: the keeping of the latest error.
using System;
using XECEEL2Shared.Support.Log;

namespace XECEEL2Shared.Support.Error
{
    /// <summary>
    /// Keeps the latest error and writes it to the application log.
    /// </summary>
    public class Xeceel2Error
    {
        private readonly Xeceel2ApplicationLog _applicationLog;

        /// <summary>Writes the errors to the application log given.</summary>
        public Xeceel2Error(Xeceel2ApplicationLog applicationLog) => _applicationLog = applicationLog;

        /// <summary>The latest error, or null.</summary>
        public Xeceel2ErrorItem LatestError { get; private set; }

        /// <summary>Keeps an error and logs it.</summary>
        public void SetError(Xeceel2ErrorItem errorItem)
        {
            LatestError = errorItem;
            _applicationLog?.Log(errorItem.InternalErrorMessage, Xeceel2ApplicationLog.SEVERITY.LOG_ERROR);
        }

        /// <summary>Forgets the latest error.</summary>
        public void Clear() => LatestError = null;
    }

    /// <summary>
    /// An error: its code, its message, and its message for the log.
    /// </summary>
    public class Xeceel2ErrorItem
    {
        /// <summary>An error from an exception: the prefix and the exception's message.</summary>
        public Xeceel2ErrorItem(int errorCode, Exception ex, string prefix, string internalPrefix)
            : this(errorCode, Join(prefix, ex), Join(internalPrefix, ex))
        {
        }

        /// <summary>An error with the messages given.</summary>
        public Xeceel2ErrorItem(int errorCode, string message, string internalMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = message ?? "";
            InternalErrorMessage = internalMessage ?? ErrorMessage;
        }

        /// <summary>The error code.</summary>
        public int ErrorCode { get; }

        /// <summary>The message for the user.</summary>
        public string ErrorMessage { get; }

        internal string InternalErrorMessage { get; }

        private static string Join(string prefix, Exception ex)
        {
            if (ex == null)
                return prefix;

            return string.IsNullOrEmpty(prefix) ? ex.Message : prefix + ": " + ex.Message;
        }
    }
}
