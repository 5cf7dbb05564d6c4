// Small replacement of the maker's shared library XECEEL2Shared: the messages, in English only.
namespace XECEEL2Shared.Support.Language
{
    /// <summary>
    /// The messages that the engine shows.
    /// </summary>
    public class Xeceel2Language
    {
        /// <summary>Takes the host's language; the messages are English.</summary>
        public Xeceel2Language(string language) => Language = language;

        /// <summary>The host's language.</summary>
        public string Language { get; }

        public const string EelErrorNoExporterDataDefinedInManuscript = "No importer data is defined in the manuscript.";
        public const string IelErrorNoImporterTaskDefinedInManuscript = "No importer task is defined in the manuscript.";
        public const string EelErrorImportEngineNotInitialized = "The import engine is not initialized.";
        public const string EelErrorImportProfileNotFound = "Import profile not found: {0}";
        public const string EelErrorDatabaseAlreadyExist = "The database already exists.";
        public const string EelErrorNoNodesInputted = "No nodes were given.";
        public const string EelErrorNoImagesInputted = "No images were given.";
        public const string EelErrorDuringImport = "Error during import.";
        public const string EelErrorImporterDataFileDoesNotExist = "The importer's data file does not exist.";
        public const string EelErrorImportNotRunning = "No import is running.";
        public const string EelErrorNoImporterInitialized = "No importer is initialized.";
        public const string EelErrorAnotherImportAlreadyRunning = "Another import is already running.";
        public const string EelErrorCode = "Error code {0}";
        public const string IelErrorPrefixMsgDuringImport = "Error during import";
        public const string EelErrorPrefixMsgDuringImporterInitializing = "Error while initializing the importers";
        public const string EelErrorPrefixMsgCancellationOfExport = "Error while cancelling the import";
        public const string EelErrorPrefixMsgGettingExportProgress = "Error while getting the import progress";
        public const string IelErrorPrefixMsgAddingImportTask = "Error while adding an import task";
        public const string IelErrorPrefixMsgRemovingImportTask = "Error while removing an import task";
        public const string EelErrorExceptionLoadImportersDirectoryMissing = "The importers folder is missing.";
        public const string IelAbortNoImportActionDefined = "No import action is defined.";
        public const string IelErrorWhenCallingOpenOnImporter = "Error when opening the importer {0}";
        public const string IelErrorWhenCallingAbortOnImporter = "Error when aborting the importer {0}";
        public const string IelErrorWhenCallingCloseOnImporter = "Error when closing the importer {0}";
        public const string IelErrorInUpdateExportProgress = "Error while updating the import progress";
        public const string IelLogStart = "{0} started at {1}";
        public const string IelLogCancelled = "{0} cancelled at {1} after {2}";
        public const string IelLogEnd = "{0} ended at {1} after {2}";
        public const string EelLogErrorPrefix = "Error in";
        public const string EelLogWarningPrefix = "Warning in";
    }
}
