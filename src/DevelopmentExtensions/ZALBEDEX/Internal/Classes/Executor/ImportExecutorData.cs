/*
 * Adapts a manuscript task's data into the view the importer uses. Engine meta nodes are converted
 * into Xeceel2MetaNode objects up front, and the case-file, hashing and media-marking calls are
 * forwarded to the shared Xeceel2Core. The executor opens the case file before the importer runs
 * and closes it afterwards. For a database match, GetNodesForImportAction replaces the node list
 * with the list the core returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XECEEL2Shared.API.Engine.Interfaces;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Support.Core.Classes;
using XECEEL2Shared.Support.Core.Interfaces;
using XECEEL2Shared.Support.Enums;
using ZALBEDEX.Internal.Classes.Engine;
using XECIEL2ImporterShared.Interfaces.Executor;

namespace ZALBEDEX.Internal.Classes.Executor
{
    internal class ImportExecutorData : IImportExecutorData
    {
        private readonly IXeceel2Core _xeceel2Core;
        private readonly IImportManuscriptTaskData _importManuscriptTaskData;
        /// <summary>
        /// Not readonly because GetNodesForImportAction replaces it.
        /// </summary>
        private List<Xeceel2MetaNode> _listMetaNodes;

        internal ImportExecutorData(IImportManuscriptTaskData importManuscriptTaskData, ImportEngineCore importEngineCore)
        {
            _importManuscriptTaskData = importManuscriptTaskData;
            _xeceel2Core = importEngineCore.Xeceel2Core;

            _listMetaNodes = GetNodes(importManuscriptTaskData?.ListEngineMetaNodes);
        }

        /// <summary>
        /// Each engine node is wrapped together with its FileId. Null or empty input gives an empty
        /// list, and an exception during conversion also yields an empty list rather than a partial
        /// one.
        /// </summary>
        private List<Xeceel2MetaNode> GetNodes(List<IEngineMetaNode> listEngineMetaNodes)
        {
            try
            {
                List<Xeceel2MetaNode> returnList = new List<Xeceel2MetaNode>();

                if (listEngineMetaNodes == null || listEngineMetaNodes.Count <= 0)
                    return returnList;


                returnList.AddRange(listEngineMetaNodes.Select(emn => new Xeceel2MetaNode(emn.FileId, emn)));

                return returnList;

            }
            catch (Exception)
            {
                return new List<Xeceel2MetaNode>();
            }
        }

        public IMPORT_ACTION ImportAction => _importManuscriptTaskData.ImportAction;

        public string DatabaseFilePath => _importManuscriptTaskData.DatabaseFilePath;

        public IImportProfile ImportProfile => _importManuscriptTaskData.ImportProfile;

        public List<string> ListHashsetFilePaths => _importManuscriptTaskData.ListHashsetFilePaths;

        public IEngineXryCaseFile XryCaseFile => _importManuscriptTaskData.XryCaseFile;


        public IEnumerable<IXeceel2MetaNode> ListMetaNodes => _listMetaNodes;

        /// <summary>
        /// Counts the current list, so after GetNodesForImportAction it reflects the replaced list.
        /// </summary>
        public long NoOfMetaNodes => _listMetaNodes?.Count ?? 0;

        public XECEEL2_CORE_STATUS OpenXryCaseFile()
        {
            return _xeceel2Core.OpenXryCaseFile(XryCaseFile);
        }

        public XECEEL2_CORE_STATUS CloseXryCaseFile()
        {
            return _xeceel2Core.CloseXryCaseFile();
        }

        public string GetMD5HashValue(IXeceel2MetaNode metaNode)
        {
            return _xeceel2Core.GetMD5HashValue(metaNode);
        }

        public bool MarkFoundVICMedia(IXeceel2MetaNode xMetaNode, int? mediaCategory, string mediaDatabaseRegion,
            List<string> mediaListOfTags, string dbType, string dbSource)
        {
            return _xeceel2Core.MarkFoundVICMedia(xMetaNode, mediaCategory, mediaDatabaseRegion, mediaListOfTags,
                dbType, dbSource);
        }

        /// <summary>
        /// The executor calls this right after opening the case file. Every other action keeps the
        /// converted list unchanged.
        /// </summary>
        public void GetNodesForImportAction()
        {
            //Only do this for project VIC check
            if (ImportAction != IMPORT_ACTION.PROJECT_VIC_MATCH_AGAINST_DATABASE)
                return;

            _listMetaNodes = _xeceel2Core.GetNodesForProjectVICCheck(_listMetaNodes);
        }
    }
}
