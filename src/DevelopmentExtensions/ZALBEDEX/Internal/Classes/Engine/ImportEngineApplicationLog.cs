/*
 * Wraps the engine-supplied application log in a single Xeceel2ApplicationLog created at
 * construction, and forwards enablement checks and messages to it. The wrapped instance is exposed
 * so the core wrapper can share the same log.
 */
using System;
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.Support.Log;

namespace ZALBEDEX.Internal.Classes.Engine
{
    internal class ImportEngineApplicationLog
    {
        internal ImportEngineApplicationLog(IEngineApplicationLog engineApplicationLog)
        { 
            ApplicationLog = new Xeceel2ApplicationLog(engineApplicationLog);
        }

        internal Xeceel2ApplicationLog ApplicationLog { get; }

        internal bool IsLogEnabled()
        {
            return ApplicationLog.IsLogEnabled();
        }

        internal void Log(string message, Xeceel2ApplicationLog.SEVERITY severity = Xeceel2ApplicationLog.SEVERITY.INFORMATION, Exception ex = null)
        {
            ApplicationLog.Log(message, severity, ex);
        }

    }
}
