/*
 * Creates a Xeceel2Language for the given language name and keeps it for this object's lifetime.
 */
using XECEEL2Shared.Support.Language;

namespace ZALBEDEX.Internal.Classes.Engine
{
    internal class ImportEngineLanguage
    {
        private readonly Xeceel2Language _xeceel2Language;

        internal ImportEngineLanguage(string language) => _xeceel2Language = new Xeceel2Language(language);
    }
}
