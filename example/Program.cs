/*
 * Runs one pass over the import engine from the command line and prints each call's return code
 * and any error. It starts the engine, picks the Project VIC profile of a region, creates a
 * database, imports hashsets into it, shows and relabels it, checks a case folder against it,
 * lists the marks, and deletes the file. Check is used for synchronous calls. Run is used for
 * actions that go through a manuscript and are polled until they end. Error text comes from the
 * engine's latest-error state, so it is read right after the call that failed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Interfaces.Importer;
using XryHost;
using ZALBEDEX.API.Classes;

namespace ZALBEDEX.Example
{
    /// <summary>
    /// Does the host program's part, with the XryHost stand-in: starts the engine, chooses the profile of a region,
    /// creates a database, imports hashsets into it, reads and relabels it, matches a case folder against it and
    /// deletes it.
    /// </summary>
    public static class Program
    {
        private const IMPORT_TYPE VIC = IMPORT_TYPE.PROJECT_VIC;
        /// <summary>
        /// Every call in this program goes through this one engine instance, so the current profile
        /// and the latest error persist from one call to the next.
        /// </summary>
        private static readonly IImportEngine _engine = ImportEngine.Instance;

        public static int Main(string[] args)
        {
            // Arguments are, in order: the database path, the region, the case folder, and then at
            // least one hashset path.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: DATABASE REGION CASE_FOLDER HASHSET...");
                return 2;
            }

            string database = args[0];
            // The core is kept in a local because the marks from the match are read from
            // core.Marks after the action.
            XryHostCore core = new XryHostCore();

            if (!Check("Init", _engine.Init(new XryHostApplicationLog(Console.Out), core)))
                return 1;

            Check("GetSupportedProfiles", _engine.GetSupportedProfiles(VIC, out var profiles));
            profiles.ForEach(p => Console.WriteLine($"  profile {p.Id}: {p.Name}, region {p.Region}"));
            // The region argument must name a profile of this import type; otherwise the program
            // exits with 1 before any database exists.
            if (!Check("GetProfile", _engine.GetProfile(VIC, args[1], out IImportProfile profile)))
                return 1;

            Check("SetCurrentProfile", _engine.SetCurrentProfile(VIC, profile.Id));
            // The type "Reference" and source "Example" given here are the current values that
            // ChangeType and ChangeSource later expect to replace.
            if (!Check("CreateDatabase", _engine.CreateDatabase(VIC, database, profile.Id, "Reference", "Example")))
                return 1;

            // Every argument from the fourth on is treated as a hashset file.
            Run("ImportAction (hashsets)", t => t.SetDataForImportProjectVICHashsets(database, profile, args.Skip(3).ToList()));
            // The result is read even when Run stopped early, so the count shows whatever the
            // engine holds.
            _engine.GetResult(out IImportActionResult result);
            Console.WriteLine($"  media stored: {result.NumberOfMediaStored}");
            PrintDatabaseInfo(database);

            // Type and source change only where the stored value equals the current one given, so
            // the second PrintDatabaseInfo shows whether that held.
            Check("ChangeType", _engine.ChangeType(VIC, database, "Reference", "Reviewed"));
            Check("ChangeSource", _engine.ChangeSource(VIC, database, "Example", "Example lab"));
            PrintDatabaseInfo(database);

            XryHostCaseFile caseFile = new XryHostCaseFile(args[2]);
            Run("ImportAction (match)", t => t.SetDataForCheckAgainstProjectVICDatabase(database, profile, caseFile, caseFile.MetaNodes));
            _engine.GetResult(out result);
            Console.WriteLine($"  nodes checked: {result.NumberOfNodesChecked}, marked: {result.NumberOfNodesMarked}");
            foreach (XryHostMark mark in core.Marks)
            {
                // A mark without a category is looked up as -1, and item?.Name leaves the name
                // empty when no item comes back.
                _engine.GetProfileItem(VIC, mark.Region, mark.Category ?? -1, out IImportProfileItem item);
                Console.WriteLine($"  marked {mark.FileId}: category {mark.Category} ({item?.Name}), region {mark.Region}, " +
                                  $"tags [{string.Join(", ", mark.Tags)}], type {mark.Type}, source {mark.Source}");
            }

            Check("DeleteDatabase", _engine.DeleteDatabase(VIC, database));
            // Reports whether the file still exists after the delete.
            Console.WriteLine($"  database file left: {File.Exists(database)}");
            return 0;
        }

        /// <summary>
        /// Prints the return code; on anything but IEL_OK it also prints the engine's latest error
        /// and returns false.
        /// </summary>
        private static bool Check(string call, IEL_RETURN ret)
        {
            Console.WriteLine($"{call}: {ret}");
            if (ret == IEL_RETURN.IEL_OK)
                return true;

            PrintLatestError();
            return false;
        }

        private static void PrintLatestError()
        {
            _engine.GetLatestError(out IEL_RETURN errorCode, out string errorMessage);
            Console.WriteLine($"  error {errorCode}: {errorMessage}");
        }

        /// <summary>
        /// Builds a manuscript with a single task, lets setData fill that task, and starts the
        /// action. It then polls every 10 ms until the status leaves waiting or running, or until a
        /// minute has passed.
        /// </summary>
        private static void Run(string call, Action<IImportManuscriptTask> setData)
        {
            _engine.CreateManuscript(out IImportManuscript manuscript);
            manuscript.AddExportTask(VIC, out IImportManuscriptTask task);
            setData(task);
            if (!Check(call, _engine.ImportAction(manuscript)))
                return;

            Stopwatch stopwatch = Stopwatch.StartNew();
            IEL_STATUS status;
            string line = "";
            do
            {
                Thread.Sleep(10);
                status = _engine.GetActionProgress(out int progress, out string work);
                // The left side reads the old text before the assignment replaces it, so a line is
                // printed only when progress, work or status has changed.
                if (line != (line = $"  progress {progress}% {work} ({status})"))
                    Console.WriteLine(line);
            }
            while (status is IEL_STATUS.ELIMPORTIEL2_WAITING or IEL_STATUS.ELIMPORTIEL2_RUNNING && stopwatch.Elapsed < TimeSpan.FromMinutes(1));

            // A timeout, like any other status than success, prints the latest error.
            if (status != IEL_STATUS.IEL_STATUS_SUCCESS)
                PrintLatestError();
        }

        private static void PrintDatabaseInfo(string database)
        {
            if (!Check("GetDatabaseInfo", _engine.GetDatabaseInfo(VIC, database, out IDatabaseInfo info, true, true)))
                return;

            Console.WriteLine($"  profile {info.ImportProfileId}, region {info.Region}, type {info.Type}, source {info.Source}, total {info.TotalNumber}");
            info.Content.ForEach(m => Console.WriteLine($"  media {m.MD5}: category {m.Category}, tags [{string.Join(", ", m.Tags)}]"));
        }
    }
}
