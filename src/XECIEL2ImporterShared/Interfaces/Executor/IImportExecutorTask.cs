using System;
using System.Collections.Generic;
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Support.Core.Interfaces;
using XECEEL2Shared.Support.Enums;
using XECEEL2Shared.Support.Log;
using XECIEL2ImporterShared.Interfaces.Importer;

namespace XECIEL2ImporterShared.Interfaces.Executor
{
    /// <summary>
    /// A task that the engine's executor hands to an importer.
    /// </summary>
    public interface IImportExecutorTask
    {
        /// <summary>The task's id.</summary>
        Guid Id { get; }

        /// <summary>The task's import type.</summary>
        IMPORT_TYPE ImportType { get; }

        /// <summary>The task's action.</summary>
        IMPORT_ACTION ImportAction { get; }

        /// <summary>The importer that runs the task.</summary>
        IImporter2 Importer { get; }

        /// <summary>What the task works on.</summary>
        IImportExecutorData ImportData { get; }

        /// <summary>The categories that count as a hit in the task's profile.</summary>
        List<int> ListCategoriesCountAsHit { get; }

        /// <summary>Writes to the application log.</summary>
        void ApplicationLog(string message, Xeceel2ApplicationLog.SEVERITY severity = Xeceel2ApplicationLog.SEVERITY.INFORMATION, Exception ex = null);
    }

    /// <summary>
    /// What a task works on, and the host's calls for it.
    /// </summary>
    public interface IImportExecutorData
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
        IEnumerable<IXeceel2MetaNode> ListMetaNodes { get; }

        /// <summary>The number of nodes to match.</summary>
        long NoOfMetaNodes { get; }

        /// <summary>Opens the case file in the host.</summary>
        XECEEL2_CORE_STATUS OpenXryCaseFile();

        /// <summary>Closes the case file in the host.</summary>
        XECEEL2_CORE_STATUS CloseXryCaseFile();

        /// <summary>The MD5 of a node's media, as hex.</summary>
        string GetMD5HashValue(IXeceel2MetaNode metaNode);

        /// <summary>Marks a node in the host as found in a Project VIC database.</summary>
        bool MarkFoundVICMedia(IXeceel2MetaNode xMetaNode, int? mediaCategory, string mediaDatabaseRegion, List<string> mediaListOfTags, string dbType, string dbSource);

        /// <summary>Asks the host for the nodes that the action reads.</summary>
        void GetNodesForImportAction();
    }
}
