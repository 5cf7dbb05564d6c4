/*
 * Prepares the shared engine state for the Engine test collection, and xUnit builds it once for
 * the whole collection. It moves the importers folder aside, calls Init, records the return and
 * the latest error message, and then moves the folder back. It then calls Init again and records
 * the progress status and error code before any test has started an import.
 */
using System.IO;
using Xunit;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.Support.Paths;
using XryHost;
using ZALBEDEX.API.Classes;

namespace ZALBEDEX.Tests
{
    /// <summary>
    /// Starts the engine, a singleton, once for the collection: first with its importers folder away, then with it,
    /// and reads the progress before any import.
    /// </summary>
    public class EngineFixture
    {
        public EngineFixture()
        {
            string importersFolder = Xeceel2Paths.ImportEngineImportersFolder;
            // The folder is renamed, not deleted, so the finally block can restore it even if Init
            // throws; without it the later Init and all importer tests would have no importers.
            Directory.Move(importersFolder, importersFolder + ".away");
            try
            {
                InitWithoutImportersFolder = ImportEngine.Instance.Init(ApplicationLog, Core);
                ImportEngine.Instance.GetLatestError(out _, out string message);
                MessageWithoutImportersFolder = message;
            }
            finally
            {
                Directory.Move(importersFolder + ".away", importersFolder);
            }

            ImportEngine.Instance.Init(ApplicationLog, Core);
            StatusBeforeAnyImport = ImportEngine.Instance.GetActionProgress(out _, out _);
            ImportEngine.Instance.GetLatestError(out IEL_RETURN errorCode, out _);
            ErrorBeforeAnyImport = errorCode;
        }

        /// <summary>
        /// TextWriter.Null discards every line, while this log still reports itself enabled.
        /// </summary>
        public XryHostApplicationLog ApplicationLog { get; } = new XryHostApplicationLog(TextWriter.Null);

        public XryHostCore Core { get; } = new XryHostCore();

        public IEL_RETURN InitWithoutImportersFolder { get; }

        public string MessageWithoutImportersFolder { get; }

        public IEL_STATUS StatusBeforeAnyImport { get; }

        public IEL_RETURN ErrorBeforeAnyImport { get; }
    }

    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
