// Small replacement of the maker's shared library XECEEL2Shared: the import log's enums.
namespace XECEEL2Shared.API.Engine.Enums
{
    /// <summary>Kind of an import log entry.</summary>
    public enum LOG_TYPE
    {
        Start,
        End,
        Warning,
        Error
    }

    /// <summary>How an import ended, from its log.</summary>
    public enum FINISHED_STATUS
    {
        FINISHED_SUCCESS,
        FINISHED_WARNINGS,
        FINISHED_ERROR
    }
}
