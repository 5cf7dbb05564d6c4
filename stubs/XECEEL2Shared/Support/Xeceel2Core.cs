// Small replacement of the maker's shared library XECEEL2Shared: the core wrapper that hands each call on to the host.
using System.Collections.Generic;
using System.Linq;
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.Support.Core.Classes;
using XECEEL2Shared.Support.Enums;
using XECEEL2Shared.Support.Log;

namespace XECEEL2Shared.Support.Enums
{
    /// <summary>What a core call answers.</summary>
    public enum XECEEL2_CORE_STATUS
    {
        CORE_OK,
        CORE_ERROR
    }
}

namespace XECEEL2Shared.Support.Core.Interfaces
{
    /// <summary>
    /// The host's core, as the engine and its importers see it.
    /// </summary>
    public interface IXeceel2Core
    {
        /// <summary>The host's language.</summary>
        string Language { get; }

        /// <summary>Opens a case file; none is no error.</summary>
        XECEEL2_CORE_STATUS OpenXryCaseFile(IEngineXryCaseFile xryCaseFile);

        /// <summary>Closes the open case file.</summary>
        XECEEL2_CORE_STATUS CloseXryCaseFile();

        /// <summary>The MD5 of a node's media, as hex.</summary>
        string GetMD5HashValue(IXeceel2MetaNode metaNode);

        /// <summary>Marks a node as found in a Project VIC database.</summary>
        bool MarkFoundVICMedia(IXeceel2MetaNode metaNode, int? mediaCategory, string mediaDatabaseRegion, List<string> mediaListOfTags, string dbType, string dbSource);

        /// <summary>The nodes, of those given, that the host lets a Project VIC check read.</summary>
        List<Xeceel2MetaNode> GetNodesForProjectVICCheck(List<Xeceel2MetaNode> listMetaNodes);
    }

    /// <summary>
    /// A node of a case file.
    /// </summary>
    public interface IXeceel2MetaNode
    {
        /// <summary>The node's file in the case.</summary>
        string FileId { get; }

        /// <summary>The host's node.</summary>
        IEngineMetaNode EngineMetaNode { get; }
    }
}

namespace XECEEL2Shared.Support.Core.Classes
{
    using XECEEL2Shared.Support.Core.Interfaces;

    /// <summary>
    /// Hands each call on to the host's core.
    /// </summary>
    public class Xeceel2Core : IXeceel2Core
    {
        private readonly IEngineCore _engineCore;
        private readonly Xeceel2ApplicationLog _applicationLog;

        /// <summary>Wraps the host's core.</summary>
        public Xeceel2Core(IEngineCore engineCore, Xeceel2ApplicationLog applicationLog)
        {
            _engineCore = engineCore;
            _applicationLog = applicationLog;
        }

        /// <inheritdoc />
        public string Language => _engineCore?.Language;

        /// <inheritdoc />
        public XECEEL2_CORE_STATUS OpenXryCaseFile(IEngineXryCaseFile xryCaseFile)
        {
            if (xryCaseFile == null || _engineCore.OpenXryCaseFile(xryCaseFile))
                return XECEEL2_CORE_STATUS.CORE_OK;

            _applicationLog?.Log("The host could not open the case file", Xeceel2ApplicationLog.SEVERITY.WARNING);
            return XECEEL2_CORE_STATUS.CORE_ERROR;
        }

        /// <inheritdoc />
        public XECEEL2_CORE_STATUS CloseXryCaseFile()
        {
            _engineCore.CloseXryCaseFile();
            return XECEEL2_CORE_STATUS.CORE_OK;
        }

        /// <inheritdoc />
        public string GetMD5HashValue(IXeceel2MetaNode metaNode) => _engineCore.GetMD5HashValue(metaNode.EngineMetaNode);

        /// <inheritdoc />
        public bool MarkFoundVICMedia(IXeceel2MetaNode metaNode, int? mediaCategory, string mediaDatabaseRegion, List<string> mediaListOfTags, string dbType, string dbSource)
        {
            return _engineCore.MarkFoundVICMedia(metaNode.EngineMetaNode, mediaCategory, mediaDatabaseRegion, mediaListOfTags, dbType, dbSource);
        }

        /// <inheritdoc />
        public List<Xeceel2MetaNode> GetNodesForProjectVICCheck(List<Xeceel2MetaNode> listMetaNodes)
        {
            return _engineCore.GetNodesForProjectVICCheck(listMetaNodes.Select(n => n.EngineMetaNode).ToList())
                              .Select(n => new Xeceel2MetaNode(n.FileId, n))
                              .ToList();
        }
    }

    /// <summary>
    /// A node of a case file, with the host's node.
    /// </summary>
    public class Xeceel2MetaNode : IXeceel2MetaNode
    {
        /// <summary>A node and its file.</summary>
        public Xeceel2MetaNode(string fileId, IEngineMetaNode engineMetaNode)
        {
            FileId = fileId;
            EngineMetaNode = engineMetaNode;
        }

        /// <inheritdoc />
        public string FileId { get; }

        /// <inheritdoc />
        public IEngineMetaNode EngineMetaNode { get; }
    }
}
