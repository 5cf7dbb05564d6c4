/*
 * Turns import return codes into recorded errors. Each SetError overload builds a Xeceel2ErrorItem
 * and hands it to a Xeceel2Error created over the application log of ImportEngineApplicationLog,
 * then returns the same code. The code-only overload first gets a display text from
 * Xeceel2Language and an internal text from Xeceel2ApplicationLog through GetMessages. SetOK and
 * Clear empty the handler, and LatestError reads back what was last stored.
 */
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.Support.Error;
using XECEEL2Shared.Support.Language;
using XECEEL2Shared.Support.Log;

namespace ZALBEDEX.Internal.Classes.Engine
{
    internal class ImportEngineError
    {
        /// <summary>
        /// Holds the recorded errors; every method here forwards to it through a null-conditional
        /// call.
        /// </summary>
        private readonly Xeceel2Error _errorHandler;

        /// <summary>
        /// The handler shares the application log of the passed ImportEngineApplicationLog, so a
        /// null argument throws here.
        /// </summary>
        internal ImportEngineError(ImportEngineApplicationLog importEngineApplicationLog)
        {
            _errorHandler = new Xeceel2Error(importEngineApplicationLog.ApplicationLog);
        }

        internal Xeceel2ErrorItem LatestError => _errorHandler?.LatestError;

        /// <summary>
        /// Clears any stored error and returns IEL_OK, so a caller can end a successful path with
        /// return SetOK().
        /// </summary>
        internal IEL_RETURN SetOK()
        {
            Clear();
            return IEL_RETURN.IEL_OK;
        }

        /// <summary>
        /// Stores the code as its integer value together with the exception and both prefixes. It
        /// returns the code unchanged so the caller can pass it straight back.
        /// </summary>
        internal IEL_RETURN SetError(IEL_RETURN errorCode, System.Exception ex, string prefix, string internalPrefix)
        {
            _errorHandler?.SetError(new Xeceel2ErrorItem((int)errorCode, ex, prefix, internalPrefix));
            return errorCode;
        }

        /// <summary>
        /// Records an error from the code alone. The parameter fills a placeholder only for
        /// IEL_ERROR_IMPORT_PROFILE_NOT_FOUND and is ignored by every other code.
        /// </summary>
        internal IEL_RETURN SetError(IEL_RETURN errorCode, string parameter = null)
        {
            GetMessages(errorCode, parameter, out string message, out string internalMessage);
            _errorHandler?.SetError(new Xeceel2ErrorItem((int)errorCode, message, internalMessage));
            return errorCode;
        }

        /// <summary>
        /// Sets both out texts on every path: a listed code gets its fixed display and log texts,
        /// and the default branch formats the code itself into a generic message.
        /// </summary>
        private void GetMessages(IEL_RETURN errorCode, string parameter, out string errorMessage, out string internalErrorMessage)
        {
            switch (errorCode)
            {
                case IEL_RETURN.IEL_ERROR_NO_EXPORTER_DATA_DEFINED:
                    errorMessage = Xeceel2Language.EelErrorNoExporterDataDefinedInManuscript;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorNoExporterDataDefinedInManuscript; 
                    return;
                case IEL_RETURN.IEL_ERROR_NO_IMPORTER_TASK_DEFINED:
                    errorMessage = Xeceel2Language.IelErrorNoImporterTaskDefinedInManuscript;
                    internalErrorMessage = Xeceel2ApplicationLog.IelErrorNoImporterTaskDefinedInManuscript;
                    return;

                case IEL_RETURN.IEL_ERROR_IMPORT_ENGINE_NOT_INITIALIZED:
                    errorMessage = Xeceel2Language.EelErrorImportEngineNotInitialized;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorImportEngineNotInitialized;
                    return;
                case IEL_RETURN.IEL_ERROR_IMPORT_PROFILE_NOT_FOUND:
                    // A null profile name is replaced by an empty string, so the message still
                    // formats with an empty slot.
                    errorMessage = string.Format(Xeceel2Language.EelErrorImportProfileNotFound, parameter ?? "");
                    internalErrorMessage = string.Format(Xeceel2ApplicationLog.EelErrorImportProfileNotFound, parameter ?? "");
                    return;
                case IEL_RETURN.IEL_ERROR_DATABASE_ALREADY_EXIST:
                    errorMessage = Xeceel2Language.EelErrorDatabaseAlreadyExist;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorDatabaseAlreadyExist;
                    return;
                case IEL_RETURN.IEL_ERROR_NO_NODES_INPUTTED:
                    errorMessage = Xeceel2Language.EelErrorNoNodesInputted;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorNoNodesInputted;
                    return;
                case IEL_RETURN.IEL_ERROR_NO_IMAGES_INPUTTED:
                    errorMessage = Xeceel2Language.EelErrorNoImagesInputted;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorNoImagesInputted;
                    return;
                case IEL_RETURN.IEL_ERROR_DURING_IMPORT:
                    errorMessage = Xeceel2Language.EelErrorDuringImport;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorDuringImport;
                    return;
                case IEL_RETURN.IEL_ERROR_IMPORTER_DATA_FILE_DOES_NOT_EXIST:
                    errorMessage = Xeceel2Language.EelErrorImporterDataFileDoesNotExist;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorImporterDataFileDoesNotExist;
                    return;
                case IEL_RETURN.IEL_ERROR_NO_IMPORT_RUNNING:
                    errorMessage = Xeceel2Language.EelErrorImportNotRunning;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorImportNotRunning;
                    return;
                case IEL_RETURN.IEL_ERROR_NO_IMPORTER_INITIALIED:
                    errorMessage = Xeceel2Language.EelErrorNoImporterInitialized;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorNoImporterInitialized;
                    return;
                case IEL_RETURN.IEL_ERROR_ANOTHER_IMPORT_ALREADY_RUNNING:
                    errorMessage = Xeceel2Language.EelErrorAnotherImportAlreadyRunning;
                    internalErrorMessage = Xeceel2ApplicationLog.EelErrorAnotherImportAlreadyRunning;
                    return;

                default:
                    // The enum is boxed into string.Format, which renders its member name, or its
                    // number if the value has no name.
                    errorMessage = string.Format(Xeceel2Language.EelErrorCode, errorCode);
                    internalErrorMessage = string.Format(Xeceel2ApplicationLog.EelErrorCode, errorCode);
                    return;
            }
        }

        internal void Clear() => _errorHandler?.Clear();
    }
}
