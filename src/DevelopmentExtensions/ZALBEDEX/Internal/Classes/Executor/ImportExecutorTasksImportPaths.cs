/*
 * Supplies the import name, which stays at the default "Import" because nothing here changes it
 * after construction.
 */
namespace ZALBEDEX.Internal.Classes.Executor
{
    internal class ImportExecutorTasksImportPaths
    {
        private const string DEFAULT_IMPORT_NAME = "Import";
        
        internal ImportExecutorTasksImportPaths()
        {
            ImportName = DEFAULT_IMPORT_NAME;
        }

        internal string ImportName { get; private set; }


        internal void Initialize()
        {

        }
    }
}
