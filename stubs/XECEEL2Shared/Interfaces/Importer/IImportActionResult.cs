// Small replacement of the maker's shared library XECEEL2Shared: the outcome of an import.
namespace XECEEL2Shared.Interfaces.Importer
{
    /// <summary>
    /// What an import did.
    /// </summary>
    public interface IImportActionResult
    {
        /// <summary>Media stored by a hashset import.</summary>
        int NumberOfMediaStored { get; }

        /// <summary>Nodes checked by a match.</summary>
        int NumberOfNodesChecked { get; }

        /// <summary>Nodes marked in the host by a match.</summary>
        int NumberOfNodesMarked { get; }
    }
}
