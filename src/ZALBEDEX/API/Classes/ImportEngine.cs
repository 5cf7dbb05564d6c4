using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text;

using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.API.Engine.Interfaces;

using XECEEL2Shared.Interfaces.Importer;
using XECEEL2Shared.Support.Exceptions;
using XECEEL2Shared.Support.Language;
using XECEEL2Shared.Support.Log;
using XECEEL2Shared.Support.Paths;

using ZALBEDEX.Internal.Classes.Engine;
using ZALBEDEX.Internal.Classes.Executor;
using ZALBEDEX.Internal.Interfaces.Executor;
using ZALBEDEX.Internal.Manuscript;
using XECIEL2ImporterShared.Classes.Importer;
using XECIEL2ImporterShared.Classes.Importer.Profiles;
using XECIEL2ImporterShared.Interfaces.Importer;

namespace ZALBEDEX.API.Classes
{
    /// <summary>
    /// The Import engine provides the ability to import data into the engine.
    /// Import data is supported data as per list of supported formats defined in Import Engine.
    /// Role - Manage Import operation as and when requested by caller application 
    ///      - Deletion of Database
    ///      - Change in Source
    ///      - Change in Type
    ///      - Creation of Database
    ///      - Changing the importers
    /// </summary>
    public sealed class ImportEngine : IImportEngine
    {
        #region Properties
        /// <summary>
        /// Get the instance of the ZALBEDEX instance.
        /// </summary>
        public static IImportEngine Instance
        {
            get
            {
                // The lock ensures concurrent first calls create only one engine. After that first
                // assignment _instance never changes, so the return can sit outside the lock.
                lock (_padlock)
                {
                    if (_instance == null)
                        _instance = new ImportEngine();
                }
                return _instance;
            }
        }

        /// <summary>
        /// ComposeParts in LoadImporters fills this, so it is null before initialisation.
        /// ExportFactory lets the metadata type be read without creating an importer.
        /// </summary>
        [ImportMany(typeof(IImporter2))]
        internal IEnumerable<ExportFactory<IImporter2, IImporter2Meta>> Importers { get; set; }

        /// <summary>
        /// Each of these accessors goes through Instance, so reading one creates the singleton.
        /// Before Init every field they return is null, and IsInitialized is false.
        /// </summary>
        internal static ImportEngineApplicationLog ImportApplicationLog
        {
            get { return ((ImportEngine)Instance)._importApplicationLog; }
        }

        internal static ImportEngineLog ImportLog
        {
            get { return ((ImportEngine)Instance)._importLog; }
        }

        internal static ImportEngineCore ImportCore
        {
            get { return ((ImportEngine)Instance)._importCore; }
        }

        internal static ImportEngineLanguage ImportLanguage
        {
            get { return ((ImportEngine)Instance)._importLanguage; }
        }

        internal static ImportEngineError ImportError
        {
            get { return ((ImportEngine)Instance)._importError; }
        }

        internal static bool IsInitialized
        {
            get { return ((ImportEngine)Instance)._initialized; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Private constructor as part of the singleton pattern
        /// </summary>
        private ImportEngine()
        {
            _initialized = false;
            _dictCurrImporters = new Dictionary<IMPORT_TYPE, IImporter2>();
        }
        #endregion

        #region Initialize
        private void InitEngine()
        {
            // A repeat Init rebuilds the application log, core, error and log wrappers, but
            // returns here and keeps the language, profiles and importers from the first
            // successful call.
            if (_initialized)
                return;

            // Order matters: the language reads the core created in Init, and the profiles need
            // the application log. Importers load last, and _initialized is set only after all of
            // them succeed.
            try
            {
                //Initialize Language.
                _importLanguage = new ImportEngineLanguage(ImportCore?.CurrentLanguage);

                //Set profile
                _importProfiles = new ImportEngineProfiles(_importApplicationLog.ApplicationLog);

                //Load the profiles
                _importProfiles.Load();

                LoadImporters();

                _initialized = true;
            }
            catch (Exception)
            {
                // A failure leaves the engine uninitialised, so a later Init runs the whole
                // sequence again. The rethrow reaches Init, which reports IEL_CALLSTACK_ERROR.
                _initialized = false;
                throw;
            }
        }

        private void LoadImporters()
        {
            try
            {
                string dirImporters = Xeceel2Paths.ImportEngineImportersFolder;
                // Without the folder no importer can load, so initialisation fails and the engine
                // stays uninitialised.
                if (!Directory.Exists(dirImporters))
                {
                    //Importer directory is missing
                    throw new Xeceel2Exceptions.DirectoryErrorException(Xeceel2Language.EelErrorExceptionLoadImportersDirectoryMissing);
                }

                AggregateCatalog aggregateCatalog = new AggregateCatalog();
                aggregateCatalog.Catalogs.Add(new DirectoryCatalog(dirImporters));
                var container = new CompositionContainer(aggregateCatalog);
                // Fills Importers from every assembly in the folder. This must come before the
                // loop below, which reads Importers.
                container.ComposeParts(this);

                foreach (IMPORT_TYPE importType in Enum.GetValues(typeof(IMPORT_TYPE))
                                                 .Cast<IMPORT_TYPE>()
                                                 .Where(importType => Importers.Any(f => f.Metadata.Type == importType)))
                {
                    // The value stays null until GetImporter first asks for this type, so no
                    // importer is instantiated at load time. Example: if the folder holds exports
                    // for just two enum values, the dictionary gets those two keys, both null.
                    _dictCurrImporters.Add(importType, null);
                }

            }
            catch (System.Reflection.ReflectionTypeLoadException rtle)
            {
                // The loader exceptions hold the per-type causes. They are written to the
                // application log, which Init has created by now, with the fusion log added when a
                // dependency file is missing. The exception is then rethrown.
                StringBuilder sbExpMsg = new StringBuilder();
                foreach (Exception exp in rtle.LoaderExceptions)
                {
                    sbExpMsg.AppendLine(exp.Message);
                    if (exp is FileNotFoundException fileNotFoundException && !string.IsNullOrEmpty(fileNotFoundException.FusionLog))
                    {
                        sbExpMsg.AppendLine("Fusion Log:");
                        sbExpMsg.AppendLine(fileNotFoundException.FusionLog);
                    }
                    sbExpMsg.AppendLine();
                }

                ImportApplicationLog.Log(sbExpMsg.ToString(), Xeceel2ApplicationLog.SEVERITY.LOG_ERROR);

                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Private Methods
        private bool IsImportRunning()
        {
            // Running means an executor exists and its status is none of the five terminal ones.
            // Example: IELS_INFO_COMPLETED gives false, and any status outside the five listed
            // gives true.
            return !(_importExecutor == null ||
                    _importExecutor.Status == IEL_STATUS.IELS_INFO_COMPLETED ||
                    _importExecutor.Status == IEL_STATUS.IELS_INFO_ABORTED ||
                    _importExecutor.Status == IEL_STATUS.IELS_INFO_FAILURE ||
                    _importExecutor.Status == IEL_STATUS.IELS_INFO_SUCCESS ||
                    _importExecutor.Status == IEL_STATUS.IELS_INFO_CANCELLED);
        }

        private bool IsImportActionPresent()
        {
            // This stays true after the import finishes, so the status, progress and result of the
            // last import remain readable until the next ImportAction replaces the executor.
            return _importExecutor != null;
        }

        private IEL_RETURN DoImportAction(IImportManuscript iImportManuscript)
        {
            try
            {
                // Only manuscripts built by CreateManuscript have this concrete type. Any other
                // implementation throws InvalidCastException here, and a null manuscript throws on
                // the next line; both end as IEL_CALLSTACK_ERROR below.
                ImportManuscript importManuscript = (ImportManuscript) iImportManuscript;
                
                // An empty manuscript fails before any executor is created, so the previous
                // import's status and result stay readable.
                if (!importManuscript.ListImportTasks.Any())
                    return ImportError.SetError(IEL_RETURN.IEL_EMPTY_MANUSCRIPT);

                ImportExecutorTasks importExecutorTasks= new ImportExecutorTasks(ImportLog, ImportApplicationLog);

                foreach (ImportManuscriptTask importManuscriptTask in importManuscript.ListImportTasks)
                {
                    if (importManuscriptTask != null)
                    {
                        // Null tasks and tasks whose type has no loaded importer are skipped
                        // without an error. The call fails only when every task is skipped.
                        IImporter2 importer = GetImporter(importManuscriptTask.ImportType);
                        if (importer != null)
                        {
                            ImportExecutorTask importExecutorTask = new ImportExecutorTask(_importProfiles.GetListOfCategoriesCountAsHit(importManuscriptTask.ImportType, importManuscriptTask.TaskData?.ImportProfile), importExecutorTasks, importManuscriptTask, importer, _importCore);
                            // GetImporter hands back one cached instance per import type, so when
                            // a manuscript holds two tasks of the same type, Init is called on
                            // that one object once for each task.
                            importer.Init(importExecutorTask, true);
                            importExecutorTasks.ListImportExecutorTasks.Add(importExecutorTask);
                        }
                    }
                }

                if (!importExecutorTasks.ListImportExecutorTasks.Any())
                    return IEL_RETURN.IEL_INVALID_IMPORTER;

                ImportLog.Start(importExecutorTasks.ImportName);

                // Replaces the previous executor, which ImportAction has already found absent or
                // in a terminal state. From here on, progress and result refer to this import.
                _importExecutor = new ImportExecutor(importExecutorTasks, ImportCore, ImportApplicationLog, ImportLog, _importProfiles);
                _importExecutor.Start();

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                //Error occurred during import
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, Xeceel2Language.IelErrorPrefixMsgDuringImport, Xeceel2ApplicationLog.IelErrorPrefixMsgDuringImport);
            }
        }

        private IImporter2 GetImporter(IMPORT_TYPE importType)
        {
            try
            {
                // Keys exist only for types that had an export when the importers were loaded. Any
                // other type yields null, and the callers report IEL_INVALID_IMPORTER.
                if (_dictCurrImporters == null || _dictCurrImporters.Count <= 0)
                    return null;

                if (!_dictCurrImporters.ContainsKey(importType))
                    return null;

                if (_dictCurrImporters[importType] != null)
                    return _dictCurrImporters[importType];

                ExportFactory<IImporter2, IImporter2Meta> importer = Importers.FirstOrDefault(f => f.Metadata.Type == importType);
                if (importer == null)
                    return null;

                // ExportFactory creates a fresh instance on each CreateExport, so caching it here
                // gives one importer per type for the engine's lifetime. It is initialised once
                // with no task, and import tasks later call Init again on the same object.
                _dictCurrImporters[importType] = importer.CreateExport().Value;
                _dictCurrImporters[importType]?.Init(null, true);
                return _dictCurrImporters[importType];
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize the Import Engine
        /// </summary>
        /// <param name="engineApplicationLog">Engine application log interface</param>
        /// <param name="engineCore">Engine core access interface</param>
        /// <returns></returns>
        public IEL_RETURN Init(IEngineApplicationLog engineApplicationLog, IEngineCore engineCore)
        {
            try
            {
                // The application log is built first because the core, error and log wrappers all
                // take it, and the log also needs the error object. InitEngine comes last because
                // it reads the core and the application log.
                _importApplicationLog = new ImportEngineApplicationLog(engineApplicationLog);

                _importCore = new ImportEngineCore(engineCore, _importApplicationLog);

                _importError = new ImportEngineError(_importApplicationLog);

                _importLog = new ImportEngineLog(_importApplicationLog, _importError);

                InitEngine();
                
                ImportApplicationLog.Log("ImportEngine::Init method called");

                return ImportError.SetOK();
            }
            catch (Exception exp)
            {
                //Error occurred while Initializing the importers
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, exp, Xeceel2Language.EelErrorPrefixMsgDuringImporterInitializing, Xeceel2ApplicationLog.EelErrorPrefixMsgDuringImporterInitializing);
            }
        }

        /// <summary>
        /// Create a manuscript containing Import actions
        /// </summary>
        /// <returns></returns>
        public IEL_RETURN CreateManuscript(out IImportManuscript importManuscript)
        {
            // The out value stays null on every path except success.
            importManuscript = null;

            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("CreateManuscript method called");

                importManuscript = new ImportManuscript(ImportCore);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "CreateManuscript");
            }
        }

        /// <summary>
        /// Cancels the ongoing Import action
        /// </summary>
        /// <returns></returns>
        public IEL_RETURN CancelAction()
        {
            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("CancelAction method called");

                //Clear previous error, if any.
                ImportError.Clear();

                // Abort is called only while an import runs. With nothing to cancel, the call
                // still returns OK.
                if (IsImportRunning())
                    _importExecutor?.Abort();

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                //Error occurred during cancellation of import
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, Xeceel2Language.EelErrorPrefixMsgCancellationOfExport, Xeceel2ApplicationLog.EelErrorPrefixMsgCancellationOfExport);
            }
        }

        /// <summary>
        /// Get the status of import
        /// </summary>
        /// <param name="progressPercentage"></param>
        /// <param name="currentWork"></param>
        /// <returns></returns>
        public IEL_STATUS GetActionProgress(out int progressPercentage, out string currentWork)
        {
            try
            {
                if (!IsInitialized)
                {
                    progressPercentage = 0;
                    currentWork = "";
                    return IEL_STATUS.IELS_UNITIALIZED_ENGINE;
                }

                // No import has been started since Init. This is reported as IELS_UNKNOWN, with
                // IEL_ACTION_NOT_PRESENT recorded as the latest error.
                if (!IsImportActionPresent())
                {
                    progressPercentage = 0;
                    currentWork = "";
                    ImportError.SetError(IEL_RETURN.IEL_ACTION_NOT_PRESENT);
                    return IEL_STATUS.IELS_UNKNOWN;
                }

                progressPercentage = _importExecutor.Progress;
                currentWork = _importExecutor.Work;

                return _importExecutor.Status;
            }
            catch (Exception e)
            {
                // On failure the status is IELS_UNITIALIZED_ENGINE, the same as the uninitialised
                // case; the recorded IEL_PROCESS_NOT_STARTED error tells the two apart. Every path
                // assigns both out values.
                progressPercentage = 0;
                currentWork = "";
                ImportError.SetError(IEL_RETURN.IEL_PROCESS_NOT_STARTED, e, Xeceel2Language.EelErrorPrefixMsgGettingExportProgress, Xeceel2ApplicationLog.EelErrorPrefixMsgGettingExportProgress);
                return IEL_STATUS.IELS_UNITIALIZED_ENGINE;
            }
        }

        /// <summary>
        /// Get the latest error
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="errorMessage"></param>
        public void GetLatestError(out IEL_RETURN errorCode, out string errorMessage)
        {
            // There is no initialisation check. Before Init the error object is null, and the call
            // reports IEL_OK with an empty message.
            if (ImportError?.LatestError != null)
            {
                errorCode = (IEL_RETURN) ImportError.LatestError.ErrorCode;
                errorMessage = ImportError.LatestError.ErrorMessage;
                return;
            }

            errorCode = IEL_RETURN.IEL_OK;
            errorMessage = "";
        }

        /// <summary>
        /// Gets the result after taking action
        /// </summary>
        /// <param name="importActionResult"></param>
        public void GetResult(out IImportActionResult importActionResult)
        {
            // With no import started, or no result from the executor, the caller gets an empty
            // result rather than null. During a running import this is the current executor's
            // result.
            importActionResult = _importExecutor?.Result ?? new ImportActionResult();
        }

        /// <summary>
        /// Gets all the profiles supported by the import engine
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="listProfiles"></param>
        /// <returns></returns>
        public IEL_RETURN GetSupportedProfiles(IMPORT_TYPE importType, out List<IImportProfile> listProfiles)
        {
            // The caller gets an empty list, not null, on the uninitialised and failure paths.
            listProfiles = new List<IImportProfile>();

            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("GetSupportedProfiles method called");

                listProfiles = _importProfiles.GetSupported(importType);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "GetSupportedProfiles");
            }
        }

        /// <summary>
        /// Gets the profile that is working for that particular region
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="region"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        public IEL_RETURN GetProfile(IMPORT_TYPE importType, string region, out IImportProfile profile)
        {
            profile = null;

            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("GetProfile method called");

                profile = _importProfiles.GetForRegion(importType, region);
                // A missing profile is reported with the region as the error detail.
                return (profile == null) ? ImportError.SetError(IEL_RETURN.IEL_INVALID_PROFILE, region) : ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "GetProfile");
            }
        }

        /// <summary>
        /// Gets the profile item for that particular item.
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="region"></param>
        /// <param name="category"></param>
        /// <param name="profileItem"></param>
        /// <returns></returns>
        public IEL_RETURN GetProfileItem(IMPORT_TYPE importType, string region, int category, out IImportProfileItem profileItem)
        {
            profileItem = null;

            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("GetProfileItem method called");

                profileItem = _importProfiles.GetProfileItem(importType, region, category);
                return (profileItem == null) ? ImportError.SetError(IEL_RETURN.IEL_INVALID_PROFILE, region) : ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "GetProfileItem");
            }
        }

        /// <summary>
        /// Updates the current profile chosen by end user.
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="importProfileId"></param>
        /// <returns></returns>
        public IEL_RETURN SetCurrentProfile(IMPORT_TYPE importType, string importProfileId)
        {
            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("SetCurrentProfile method called");

                // The region is passed as null here, whereas GetDatabaseInfo passes the region
                // read from the database.
                _importProfiles.SetCurrent(importType, importProfileId, null);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "SetCurrentProfile");
            }
        }

        /// <summary>
        /// Create the database for given import type
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="databaseFilePath"></param>
        /// <param name="importProfileId"></param>
        /// <param name="databaseType"></param>
        /// <param name="databaseSource"></param>
        /// <returns></returns>
        public IEL_RETURN CreateDatabase(IMPORT_TYPE importType, string databaseFilePath, string importProfileId, string databaseType, string databaseSource)
        {
            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("CreateDatabase method called");

                // The importer returned by GetImporter is the same cached object that the running
                // import's tasks use, so database operations are refused while an import runs.
                if (IsImportRunning())
                    return ImportError.SetError(IEL_RETURN.IEL_IMPORT_IN_PROGRESS);

                IImporter2 importer = GetImporter(importType);

                if (importer == null)
                    return ImportError.SetError(IEL_RETURN.IEL_INVALID_IMPORTER);

                //Generate error if db file path already exists.
                if (File.Exists(databaseFilePath))
                    return ImportError.SetError(IEL_RETURN.IEL_DATABASE_ALREADY_EXISTS);

                // The profile is made current before it is read back, so SetCurrent has already
                // run by the time a null profile is reported as IEL_INVALID_PROFILE.
                _importProfiles.SetCurrent(importType, importProfileId, null);

                ImportProfile importProfile = _importProfiles.GetCurrent(importType, importProfileId, null);
                if (importProfile == null)
                    return ImportError.SetError(IEL_RETURN.IEL_INVALID_PROFILE, importProfileId);

                importer.CreateDatabase(databaseFilePath, importProfile, databaseType, databaseSource);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "CreateDatabase");
            }
        }

        /// <summary>
        /// Deletes the database as per the database file path
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="databaseFilePath"></param>
        /// <returns></returns>
        public IEL_RETURN DeleteDatabase(IMPORT_TYPE importType, string databaseFilePath)
        {
            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("DeleteDatabase method called");

                // Refused while running, for the same reason as in CreateDatabase.
                if (IsImportRunning())
                    return ImportError.SetError(IEL_RETURN.IEL_IMPORT_IN_PROGRESS);

                IImporter2 importer = GetImporter(importType);

                if (importer == null)
                    return ImportError.SetError(IEL_RETURN.IEL_INVALID_IMPORTER);

                // The file's existence is not checked here; that is left to the importer.
                importer.DeleteDatabase(databaseFilePath);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "DeleteDatabase");
            }
        }

        /// <summary>
        /// Gets the information of the database as per the database file path
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="databaseFilePath"></param>
        /// <param name="databaseInfo"></param>
        /// <param name="getTotalNumber"></param>
        /// <param name="getContent">Get full content of database</param>
        /// <returns></returns>
        public IEL_RETURN GetDatabaseInfo(IMPORT_TYPE importType, string databaseFilePath, out IDatabaseInfo databaseInfo, bool getTotalNumber = false, bool getContent = false)
        {
            databaseInfo = null;

            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("GetDatabaseInfo method called");

                if (IsImportRunning())
                    return ImportError.SetError(IEL_RETURN.IEL_IMPORT_IN_PROGRESS);

                IImporter2 importer = GetImporter(importType);

                if (importer == null)
                    return ImportError.SetError(IEL_RETURN.IEL_INVALID_IMPORTER);

                // databaseInfo starts null and is passed by ref. If the importer fills it, the
                // profile and region recorded in the database become the current ones for this
                // type.
                importer.GetDatabaseInfo(databaseFilePath, _importProfiles, ref databaseInfo, getTotalNumber, getContent);

                if (databaseInfo != null)
                    _importProfiles.SetCurrent(importType, databaseInfo.ImportProfileId, databaseInfo.Region);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "GetDatabaseInfo");
            }
        }

        /// <summary>
        /// Change the type of the database
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="databaseFilePath"></param>
        /// <param name="currentType"></param>
        /// <param name="newType"></param>
        /// <returns></returns>
        public IEL_RETURN ChangeType(IMPORT_TYPE importType, string databaseFilePath, string currentType, string newType)
        {
            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("ChangeType method called");

                // Refused while running, for the same reason as in CreateDatabase.
                if (IsImportRunning())
                    return ImportError.SetError(IEL_RETURN.IEL_IMPORT_IN_PROGRESS);

                IImporter2 importer = GetImporter(importType);

                if (importer == null)
                    return ImportError.SetError(IEL_RETURN.IEL_INVALID_IMPORTER);

                importer.ChangeType(databaseFilePath, currentType, newType);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "ChangeType");
            }
        }

        /// <summary>
        /// Change the source of the import
        /// </summary>
        /// <param name="importType"></param>
        /// <param name="databaseFilePath"></param>
        /// <param name="currentSource"></param>
        /// <param name="newSource"></param>
        /// <returns></returns>
        public IEL_RETURN ChangeSource(IMPORT_TYPE importType, string databaseFilePath, string currentSource, string newSource)
        {
            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("ChangeSource method called");

                // Refused while running, for the same reason as in CreateDatabase.
                if (IsImportRunning())
                    return ImportError.SetError(IEL_RETURN.IEL_IMPORT_IN_PROGRESS);

                IImporter2 importer = GetImporter(importType);

                if (importer == null)
                    return ImportError.SetError(IEL_RETURN.IEL_INVALID_IMPORTER);

                importer.ChangeSource(databaseFilePath, currentSource, newSource);

                return ImportError.SetOK();
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "ChangeSource");
            }
        }

        /// <summary>
        /// Import action
        /// CreateManuscript must be called before this call in order to create a valid manuscript to import
        /// </summary>
        /// <param name="importManuscript"></param>
        /// <returns></returns>
        public IEL_RETURN ImportAction(IImportManuscript importManuscript)
        {
            try
            {
                if (!IsInitialized)
                    return IEL_RETURN.IEL_UNITIALIZED_ENGINE;

                ImportApplicationLog.Log("ImportAction method called");

                // A new import is refused until the previous executor reaches one of the terminal
                // states checked in IsImportRunning.
                if (IsImportRunning())
                    return ImportError.SetError(IEL_RETURN.IEL_IMPORT_IN_PROGRESS);

                return DoImportAction(importManuscript);
            }
            catch (Exception e)
            {
                return ImportError.SetError(IEL_RETURN.IEL_CALLSTACK_ERROR, e, null, "ImportAction");
            }
        }
        #endregion

        #region Private Fields
        private bool _initialized;
        private ImportEngineApplicationLog _importApplicationLog;
        private ImportEngineLog _importLog;
        private ImportEngineCore _importCore;
        private ImportEngineLanguage _importLanguage;
        private ImportEngineError _importError;
        private ImportEngineProfiles _importProfiles;
        /// <summary>
        /// Keys are fixed when the importers load, and values fill in lazily in GetImporter.
        /// </summary>
        private readonly Dictionary<IMPORT_TYPE, IImporter2> _dictCurrImporters;
        private IImportExecutor _importExecutor;
        private static readonly object _padlock = new object();
        private static ImportEngine _instance;
        #endregion
    }
}
