// Small replacement of the maker's shared library XECEEL2Shared: the import API's enums.
namespace XECEEL2Shared.API.Import.Enums
{
    /// <summary>What an import engine call answers.</summary>
    public enum IEL_RETURN
    {
        IEL_OK = 0,
        IEL_UNITIALIZED_ENGINE,
        IEL_CALLSTACK_ERROR,
        IEL_EMPTY_MANUSCRIPT,
        IEL_INVALID_IMPORTER,
        IEL_INVALID_PROFILE,
        IEL_IMPORT_IN_PROGRESS,
        IEL_DATABASE_ALREADY_EXISTS,
        IEL_ACTION_NOT_PRESENT,
        IEL_PROCESS_NOT_STARTED,
        IEL_ERROR_NO_EXPORTER_DATA_DEFINED,
        IEL_ERROR_NO_IMPORTER_TASK_DEFINED,
        IEL_ERROR_IMPORT_ENGINE_NOT_INITIALIZED,
        IEL_ERROR_IMPORT_PROFILE_NOT_FOUND,
        IEL_ERROR_DATABASE_ALREADY_EXIST,
        IEL_ERROR_NO_NODES_INPUTTED,
        IEL_ERROR_NO_IMAGES_INPUTTED,
        IEL_ERROR_DURING_IMPORT,
        IEL_ERROR_IMPORTER_DATA_FILE_DOES_NOT_EXIST,
        IEL_ERROR_NO_IMPORT_RUNNING,
        IEL_ERROR_NO_IMPORTER_INITIALIED,
        IEL_ERROR_ANOTHER_IMPORT_ALREADY_RUNNING,
        ELIMPORTIEL2_ERROR,
        ELIMPORTIEL2_ERROR_TASK_API_ERROR
    }

    /// <summary>The state of an import; an end state has several names.</summary>
    public enum IEL_STATUS
    {
        IELS_UNKNOWN,
        IELS_UNITIALIZED_ENGINE,
        ELIMPORTIEL2_WAITING,
        ELIMPORTIEL2_RUNNING,
        IELS_INFO_SUCCESS,
        IELS_INFO_COMPLETED,
        IELS_INFO_FAILURE,
        IELS_INFO_ABORTED,
        IELS_INFO_CANCELLED,
        IEL_STATUS_SUCCESS = IELS_INFO_SUCCESS,
        IEL_STATUS_WARNING = IELS_INFO_COMPLETED,
        IEL_STATUS_ERROR = IELS_INFO_FAILURE,
        ELIMPORTIEL2_FAILED = IELS_INFO_FAILURE,
        ELIMPORTIEL2_ABORTED = IELS_INFO_ABORTED
    }

    /// <summary>The kinds of import.</summary>
    public enum IMPORT_TYPE
    {
        NOT_DEFINED,
        PROJECT_VIC
    }

    /// <summary>What an import task does.</summary>
    public enum IMPORT_ACTION
    {
        NOT_DEFINED,
        PROJECT_VIC_IMPORT_HASHSET,
        PROJECT_VIC_MATCH_AGAINST_DATABASE
    }
}
