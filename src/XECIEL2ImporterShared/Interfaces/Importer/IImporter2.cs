using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Interfaces.Importer;
using XECIEL2ImporterShared.Classes.Importer.Profiles;
using XECIEL2ImporterShared.Interfaces.Executor;

namespace XECIEL2ImporterShared.Interfaces.Importer
{
    /// <summary>
    /// Reports the progress of an import action.
    /// </summary>
    /// <param name="progress">Percent done</param>
    /// <param name="work">Short text of the work</param>
    public delegate void ImportUpdateProgressCallback(int progress, string work);

    /// <summary>
    /// Tells whether the import action is to be cancelled.
    /// </summary>
    public delegate bool ImportCheckCancellationCallback();

    /// <summary>
    /// An importer plug-in, exported with MEF as IImporter2 with IImporter2Meta metadata.
    /// </summary>
    public interface IImporter2
    {
        /// <summary>The import type of the importer.</summary>
        IMPORT_TYPE ImporterType { get; }

        /// <summary>What the latest import action did.</summary>
        IImportActionResult Result { get; }

        /// <summary>Keeps the task to run (null when none).</summary>
        void Init(IImportExecutorTask importExecutorTask, bool clearResult);

        /// <summary>Opens the task's database.</summary>
        void Open();

        /// <summary>Closes the task's database.</summary>
        void Close();

        /// <summary>Drops what the unfinished action wrote.</summary>
        void Abort();

        /// <summary>Runs the task's import action; true when it was cancelled.</summary>
        bool DoImportAction(IImportExecutorTask importExecutorTask, ImportUpdateProgressCallback updateProgressCallback, ImportCheckCancellationCallback checkCancellationCallback, ImportEngineProfiles importProfiles);

        /// <summary>Creates a database for a profile.</summary>
        void CreateDatabase(string databaseFilePath, ImportProfile importProfile, string databaseType, string databaseSource);

        /// <summary>Deletes a database.</summary>
        void DeleteDatabase(string databaseFilePath);

        /// <summary>Reads a database.</summary>
        void GetDatabaseInfo(string databaseFilePath, ImportEngineProfiles importProfiles, ref IDatabaseInfo databaseInfo, bool getTotalNumber, bool getContent);

        /// <summary>Replaces a database's type when it is the current one given.</summary>
        void ChangeType(string databaseFilePath, string currentType, string newType);

        /// <summary>Replaces a database's source when it is the current one given.</summary>
        void ChangeSource(string databaseFilePath, string currentSource, string newSource);
    }

    /// <summary>
    /// The MEF metadata of an importer.
    /// </summary>
    public interface IImporter2Meta
    {
        /// <summary>The import type that the importer serves.</summary>
        IMPORT_TYPE Type { get; }
    }
}
