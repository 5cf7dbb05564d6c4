// Stands in for the host program: its engine core, with a folder as the case file and each file in it as a meta node.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using XECEEL2Shared.API.Engine.Interfaces;

namespace XryHost
{
    /// <summary>
    /// The host's engine core over folders as case files; it records the marks it is asked to make.
    /// </summary>
    public class XryHostCore : IEngineCore
    {
        private XryHostCaseFile _openCaseFile;

        /// <summary>The marks made, in order.</summary>
        public List<XryHostMark> Marks { get; } = new List<XryHostMark>();

        /// <inheritdoc />
        public string Language => "en";

        /// <inheritdoc />
        public bool OpenXryCaseFile(IEngineXryCaseFile xryCaseFile)
        {
            _openCaseFile = xryCaseFile as XryHostCaseFile;
            return _openCaseFile != null && Directory.Exists(_openCaseFile.FolderPath);
        }

        /// <inheritdoc />
        public void CloseXryCaseFile() => _openCaseFile = null;

        /// <inheritdoc />
        public List<IEngineMetaNode> GetNodesForProjectVICCheck(List<IEngineMetaNode> listMetaNodes)
        {
            return listMetaNodes.Where(n => _openCaseFile != null && File.Exists(GetFilePath(n))).ToList();
        }

        /// <inheritdoc />
        public string GetMD5HashValue(IEngineMetaNode metaNode)
        {
            return System.Convert.ToHexString(MD5.HashData(File.ReadAllBytes(GetFilePath(metaNode))));
        }

        /// <inheritdoc />
        public bool MarkFoundVICMedia(IEngineMetaNode metaNode, int? mediaCategory, string mediaDatabaseRegion, List<string> mediaListOfTags, string dbType, string dbSource)
        {
            lock (Marks)
                Marks.Add(new XryHostMark(metaNode.FileId, mediaCategory, mediaDatabaseRegion, mediaListOfTags, dbType, dbSource));
            return true;
        }

        private string GetFilePath(IEngineMetaNode metaNode) => Path.Combine(_openCaseFile.FolderPath, metaNode.FileId);
    }

    /// <summary>
    /// A case file: a folder, whose files are its meta nodes.
    /// </summary>
    public class XryHostCaseFile : IEngineXryCaseFile
    {
        /// <summary>The case file of a folder.</summary>
        public XryHostCaseFile(string folderPath)
        {
            FolderPath = folderPath;
            MetaNodes = Directory.GetFiles(folderPath).OrderBy(f => f).Select(f => (IEngineMetaNode)new XryHostMetaNode(Path.GetFileName(f))).ToList();
        }

        /// <summary>The folder.</summary>
        public string FolderPath { get; }

        /// <summary>A node for each file of the folder.</summary>
        public List<IEngineMetaNode> MetaNodes { get; }
    }

    /// <summary>
    /// A meta node: a file of the case folder.
    /// </summary>
    public record XryHostMetaNode(string FileId) : IEngineMetaNode;

    /// <summary>
    /// A node marked as found in a Project VIC database.
    /// </summary>
    public record XryHostMark(string FileId, int? Category, string Region, List<string> Tags, string Type, string Source);
}
