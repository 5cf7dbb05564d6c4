/*
 * Builds one Xeceel2Core from the engine core and the shared application log, and exposes it along
 * with its current language to the import classes.
 */
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.Support.Core.Classes;
using XECEEL2Shared.Support.Core.Interfaces;

namespace ZALBEDEX.Internal.Classes.Engine
{
    internal class ImportEngineCore
    {
        internal ImportEngineCore(IEngineCore engineCore, ImportEngineApplicationLog importEngineApplicationLog)
        {
            // Reads ApplicationLog from the wrapper, so the log wrapper passed in cannot be null.
            Xeceel2Core = new Xeceel2Core(engineCore, importEngineApplicationLog.ApplicationLog);
        }

        internal IXeceel2Core Xeceel2Core { get; }

        internal string CurrentLanguage => Xeceel2Core.Language;
    }
}
