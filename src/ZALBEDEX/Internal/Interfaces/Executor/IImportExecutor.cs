/*
 * Internal contract for an import job that callers start or abort and poll for progress, status,
 * current work text and result.
 */
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.Interfaces.Importer;

namespace ZALBEDEX.Internal.Interfaces.Executor {
    internal interface IImportExecutor {
        void Start();

        void Abort();

        int Progress {
            get;
        }

        IEL_STATUS Status {
            get;
        }

        string Work {
            get;
        }

        IImportActionResult Result {
            get;
        }
    }
}
