using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Support.Log;

namespace XECIEL2ImporterShared.Classes.Importer.Profiles
{
    /// <summary>
    /// The import profiles, read from the data file beside the assembly, and the current profile of each import type.
    /// </summary>
    public class ImportEngineProfiles
    {
        #region Constructor
        /// <summary>
        /// Profiles that log to the application log given.
        /// </summary>
        public ImportEngineProfiles(Xeceel2ApplicationLog applicationLog)
        {
            _applicationLog = applicationLog;
            _listProfiles = new List<ImportProfile>();
            _dictCurrentProfiles = new Dictionary<IMPORT_TYPE, ImportProfile>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the profiles from the data file.
        /// </summary>
        public void Load()
        {
            string filePath = Path.Combine(Path.GetDirectoryName(typeof(ImportEngineProfiles).Assembly.Location), PROFILES_FILE_NAME);
            JsonSerializerOptions options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

            _listProfiles = JsonSerializer.Deserialize<List<ImportProfile>>(File.ReadAllText(filePath), options);
            _applicationLog?.Log($"{_listProfiles.Count} import profiles loaded from {filePath}");
        }

        /// <summary>
        /// The profiles of an import type.
        /// </summary>
        public List<IImportProfile> GetSupported(IMPORT_TYPE importType)
        {
            return _listProfiles.Where(p => p.ImportType == importType).Cast<IImportProfile>().ToList();
        }

        /// <summary>
        /// The profile of a region, or null.
        /// </summary>
        public ImportProfile GetForRegion(IMPORT_TYPE importType, string region)
        {
            return _listProfiles.FirstOrDefault(p => p.ImportType == importType && p.Region == region);
        }

        /// <summary>
        /// The item of a category in the profile of a region, or null.
        /// </summary>
        public ImportProfileItem GetProfileItem(IMPORT_TYPE importType, string region, int category)
        {
            return GetForRegion(importType, region)?.Items.FirstOrDefault(i => i.Category == category);
        }

        /// <summary>
        /// Makes a profile current; an unknown one changes nothing.
        /// </summary>
        public void SetCurrent(IMPORT_TYPE importType, string importProfileId, string region)
        {
            ImportProfile importProfile = Find(importType, importProfileId, region);
            if (importProfile != null)
                _dictCurrentProfiles[importType] = importProfile;
        }

        /// <summary>
        /// The profile of the id given, or the current one when no id is given; null when there is none.
        /// </summary>
        public ImportProfile GetCurrent(IMPORT_TYPE importType, string importProfileId, string region)
        {
            if (importProfileId != null)
                return Find(importType, importProfileId, region);

            return _dictCurrentProfiles.TryGetValue(importType, out ImportProfile importProfile) ? importProfile : null;
        }

        /// <summary>
        /// The categories that count as a hit in the profile given, or in the current one when none is given.
        /// </summary>
        public List<int> GetListOfCategoriesCountAsHit(IMPORT_TYPE importType, IImportProfile importProfile)
        {
            ImportProfile profile = GetCurrent(importType, importProfile?.Id, importProfile?.Region);
            return profile?.Items.Where(i => i.CountAsHit).Select(i => i.Category).ToList() ?? new List<int>();
        }
        #endregion

        #region Private Methods
        private ImportProfile Find(IMPORT_TYPE importType, string importProfileId, string region)
        {
            return _listProfiles.FirstOrDefault(p => p.ImportType == importType && p.Id == importProfileId && (region == null || p.Region == region));
        }
        #endregion

        #region Private Fields
        private const string PROFILES_FILE_NAME = "ImportEngineProfiles.json";
        private readonly Xeceel2ApplicationLog _applicationLog;
        private readonly Dictionary<IMPORT_TYPE, ImportProfile> _dictCurrentProfiles;
        private List<ImportProfile> _listProfiles;
        #endregion
    }

    /// <summary>
    /// An import profile: the categories of a region for an import type.
    /// </summary>
    public class ImportProfile : IImportProfile
    {
        /// <inheritdoc />
        public string Id { get; init; }

        /// <inheritdoc />
        public string Name { get; init; }

        /// <inheritdoc />
        public string Region { get; init; }

        /// <inheritdoc />
        public IMPORT_TYPE ImportType { get; init; }

        /// <summary>The profile's categories.</summary>
        public List<ImportProfileItem> Items { get; init; } = new List<ImportProfileItem>();
    }

    /// <summary>
    /// A category of an import profile.
    /// </summary>
    public class ImportProfileItem : IImportProfileItem
    {
        /// <inheritdoc />
        public int Category { get; init; }

        /// <inheritdoc />
        public string Name { get; init; }

        /// <inheritdoc />
        public bool CountAsHit { get; init; }
    }
}
