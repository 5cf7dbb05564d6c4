// Small replacement of the maker's shared library XECEEL2Shared: its exceptions.
using System;

namespace XECEEL2Shared.Support.Exceptions
{
    /// <summary>
    /// The exceptions of an import; the method that threw is kept in Data["method"].
    /// </summary>
    public static class Xeceel2Exceptions
    {
        /// <summary>An import that can't go on.</summary>
        public class AbortingExportException : Exception
        {
            /// <summary>Message and method.</summary>
            public AbortingExportException(string message, string method) : base(message) => Data["method"] = method;
        }

        /// <summary>An error in an import step.</summary>
        public class ExportException : Exception
        {
            /// <summary>Message, method and cause.</summary>
            public ExportException(string message, string method, Exception innerException) : base(message, innerException) => Data["method"] = method;
        }

        /// <summary>A folder that is missing or can't be read.</summary>
        public class DirectoryErrorException : Exception
        {
            /// <summary>Message.</summary>
            public DirectoryErrorException(string message) : base(message)
            {
            }
        }
    }
}
