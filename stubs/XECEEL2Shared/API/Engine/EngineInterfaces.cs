// Small replacement of the maker's shared library XECEEL2Shared: the host's side of the engine.
using System;
using System.Collections.Generic;

namespace XECEEL2Shared.API.Engine.Interfaces
{
    /// <summary>
    /// The host program's application log.
    /// </summary>
    public interface IEngineApplicationLog
    {
        /// <summary>Whether the host writes log entries.</summary>
        bool IsLogEnabled { get; }

        /// <summary>Writes one entry.</summary>
        void Log(string severity, string message, Exception ex);
    }

    /// <summary>
    /// The host program's core: its language, its case files and their meta nodes.
    /// </summary>
    public interface IEngineCore
    {
        /// <summary>The host's language.</summary>
        string Language { get; }

        /// <summary>Opens a case file; false when it can't be opened.</summary>
        bool OpenXryCaseFile(IEngineXryCaseFile xryCaseFile);

        /// <summary>Closes the open case file.</summary>
        void CloseXryCaseFile();

        /// <summary>The nodes, of those given, that the host lets a Project VIC check read.</summary>
        List<IEngineMetaNode> GetNodesForProjectVICCheck(List<IEngineMetaNode> listMetaNodes);

        /// <summary>The MD5 of a node's media, as hex.</summary>
        string GetMD5HashValue(IEngineMetaNode metaNode);

        /// <summary>Marks a node as found in a Project VIC database.</summary>
        bool MarkFoundVICMedia(IEngineMetaNode metaNode, int? mediaCategory, string mediaDatabaseRegion, List<string> mediaListOfTags, string dbType, string dbSource);
    }

    /// <summary>
    /// A node of a case file.
    /// </summary>
    public interface IEngineMetaNode
    {
        /// <summary>The node's file in the case.</summary>
        string FileId { get; }
    }

    /// <summary>
    /// A case file of the host; the engine hands it back to the host.
    /// </summary>
    public interface IEngineXryCaseFile
    {
    }
}
