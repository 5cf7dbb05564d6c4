using XECEEL2Shared.Interfaces.Importer;

namespace XECIEL2ImporterShared.Classes.Importer
{
    /// <summary>
    /// What an import action did.
    /// </summary>
    public class ImportActionResult : IImportActionResult
    {
        /// <inheritdoc />
        public int NumberOfMediaStored { get; set; }

        /// <inheritdoc />
        public int NumberOfNodesChecked { get; set; }

        /// <inheritdoc />
        public int NumberOfNodesMarked { get; set; }
    }
}
