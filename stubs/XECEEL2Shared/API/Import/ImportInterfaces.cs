// Small replacement of the maker's shared library XECEEL2Shared: the import API that a host calls.
using System;
using System.Collections.Generic;
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.Interfaces.Importer;

namespace XECEEL2Shared.API.Import.Interfaces
{
    /// <summary>
    /// The import engine: hash databases and imports into them.
    /// </summary>
    public interface IImportEngine
    {
        /// <summary>Starts the engine: loads the profiles and the importers.</summary>
        IEL_RETURN Init(IEngineApplicationLog engineApplicationLog, IEngineCore engineCore);

        /// <summary>Creates an empty manuscript of import tasks.</summary>
        IEL_RETURN CreateManuscript(out IImportManuscript importManuscript);

        /// <summary>Cancels the running import.</summary>
        IEL_RETURN CancelAction();

        /// <summary>The progress, the work and the state of the latest import.</summary>
        IEL_STATUS GetActionProgress(out int progressPercentage, out string currentWork);

        /// <summary>The latest error.</summary>
        void GetLatestError(out IEL_RETURN errorCode, out string errorMessage);

        /// <summary>What the latest import did.</summary>
        void GetResult(out IImportActionResult importActionResult);

        /// <summary>The profiles of an import type.</summary>
        IEL_RETURN GetSupportedProfiles(IMPORT_TYPE importType, out List<IImportProfile> listProfiles);

        /// <summary>The profile of a region.</summary>
        IEL_RETURN GetProfile(IMPORT_TYPE importType, string region, out IImportProfile profile);

        /// <summary>The item of a category in the profile of a region.</summary>
        IEL_RETURN GetProfileItem(IMPORT_TYPE importType, string region, int category, out IImportProfileItem profileItem);

        /// <summary>Chooses the current profile.</summary>
        IEL_RETURN SetCurrentProfile(IMPORT_TYPE importType, string importProfileId);

        /// <summary>Creates a database.</summary>
        IEL_RETURN CreateDatabase(IMPORT_TYPE importType, string databaseFilePath, string importProfileId, string databaseType, string databaseSource);

        /// <summary>Deletes a database.</summary>
        IEL_RETURN DeleteDatabase(IMPORT_TYPE importType, string databaseFilePath);

        /// <summary>Reads a database; it also makes the database's profile current.</summary>
        IEL_RETURN GetDatabaseInfo(IMPORT_TYPE importType, string databaseFilePath, out IDatabaseInfo databaseInfo, bool getTotalNumber = false, bool getContent = false);

        /// <summary>Replaces a database's type when it is the current one given.</summary>
        IEL_RETURN ChangeType(IMPORT_TYPE importType, string databaseFilePath, string currentType, string newType);

        /// <summary>Replaces a database's source when it is the current one given.</summary>
        IEL_RETURN ChangeSource(IMPORT_TYPE importType, string databaseFilePath, string currentSource, string newSource);

        /// <summary>Starts the import of a manuscript.</summary>
        IEL_RETURN ImportAction(IImportManuscript importManuscript);
    }

    /// <summary>
    /// The tasks of an import.
    /// </summary>
    public interface IImportManuscript
    {
        /// <summary>Adds a task of an import type, replacing one of the same type.</summary>
        IEL_RETURN AddExportTask(IMPORT_TYPE importType, out IImportManuscriptTask importTask);

        /// <summary>Removes a task by its id.</summary>
        IEL_RETURN RemoveExportTask(Guid id);

        /// <summary>Removes the tasks of an import type.</summary>
        IEL_RETURN RemoveExportTask(IMPORT_TYPE importType);
    }

    /// <summary>
    /// A task of a manuscript.
    /// </summary>
    public interface IImportManuscriptTask
    {
        /// <summary>The task's id.</summary>
        Guid Id { get; }

        /// <summary>The task's import type.</summary>
        IMPORT_TYPE ImportType { get; }

        /// <summary>What the task works on.</summary>
        IImportManuscriptTaskData TaskData { get; }

        /// <summary>Makes the task import Project VIC hashsets into a database.</summary>
        void SetDataForImportProjectVICHashsets(string databaseFilePath, IImportProfile importProfile, List<string> listHashsetFilePaths);

        /// <summary>Makes the task match the nodes of a case file against a database.</summary>
        void SetDataForCheckAgainstProjectVICDatabase(string databaseFilePath, IImportProfile importProfile, IEngineXryCaseFile engineXryCaseFile, List<IEngineMetaNode> listEngineMetaNodes);
    }

    /// <summary>
    /// What a task works on.
    /// </summary>
    public interface IImportManuscriptTaskData
    {
        /// <summary>The action.</summary>
        IMPORT_ACTION ImportAction { get; }

        /// <summary>The database.</summary>
        string DatabaseFilePath { get; }

        /// <summary>The profile.</summary>
        IImportProfile ImportProfile { get; }

        /// <summary>The hashsets to import.</summary>
        List<string> ListHashsetFilePaths { get; }

        /// <summary>The case file to match.</summary>
        IEngineXryCaseFile XryCaseFile { get; }

        /// <summary>The nodes to match.</summary>
        List<IEngineMetaNode> ListEngineMetaNodes { get; }
    }

    /// <summary>
    /// An import profile: the categories of a region.
    /// </summary>
    public interface IImportProfile
    {
        /// <summary>The profile's id.</summary>
        string Id { get; }

        /// <summary>The profile's name.</summary>
        string Name { get; }

        /// <summary>The profile's region.</summary>
        string Region { get; }

        /// <summary>The profile's import type.</summary>
        IMPORT_TYPE ImportType { get; }
    }

    /// <summary>
    /// A category of an import profile.
    /// </summary>
    public interface IImportProfileItem
    {
        /// <summary>The category.</summary>
        int Category { get; }

        /// <summary>The category's name.</summary>
        string Name { get; }

        /// <summary>Whether a media of the category is a hit.</summary>
        bool CountAsHit { get; }
    }

    /// <summary>
    /// What a database holds.
    /// </summary>
    public interface IDatabaseInfo
    {
        /// <summary>The profile that the database was made with.</summary>
        string ImportProfileId { get; }

        /// <summary>The profile's region.</summary>
        string Region { get; }

        /// <summary>The database's type.</summary>
        string Type { get; }

        /// <summary>The database's source.</summary>
        string Source { get; }

        /// <summary>The number of media, when asked for.</summary>
        long TotalNumber { get; }

        /// <summary>Every media, when asked for.</summary>
        List<IDatabaseMedia> Content { get; }
    }

    /// <summary>
    /// A media of a database.
    /// </summary>
    public interface IDatabaseMedia
    {
        /// <summary>The MD5, upper-case hex.</summary>
        string MD5 { get; }

        /// <summary>The category.</summary>
        int Category { get; }

        /// <summary>The tags.</summary>
        List<string> Tags { get; }
    }
}
