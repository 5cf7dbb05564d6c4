// Stands in for the host program: its application log, one line per entry to a TextWriter.
using System;
using System.IO;
using XECEEL2Shared.API.Engine.Interfaces;

namespace XryHost
{
    /// <summary>
    /// The host's application log: writes each entry as a line.
    /// </summary>
    public class XryHostApplicationLog : IEngineApplicationLog
    {
        private readonly TextWriter _writer;

        /// <summary>A log that writes to the writer given.</summary>
        public XryHostApplicationLog(TextWriter writer) => _writer = TextWriter.Synchronized(writer);

        /// <inheritdoc />
        public bool IsLogEnabled => true;

        /// <inheritdoc />
        public void Log(string severity, string message, Exception ex)
        {
            _writer.WriteLine($"[{severity}] {message}{(ex != null ? " (" + ex.Message + ")" : "")}");
        }
    }
}
