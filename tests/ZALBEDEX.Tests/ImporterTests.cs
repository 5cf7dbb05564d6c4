/*
 * Each test gets a fresh temp folder with a Project VIC database created for region "US", type
 * "Hashes" and source "Lab", and Dispose deletes it. Import builds a one-task manuscript and
 * starts it. WaitForImport polls progress until the action leaves waiting or running, or until 30
 * seconds pass. WriteHashset writes the JSON hashsets that imports read. The tests check database
 * contents, error codes and messages, the marks recorded on the fixture's XryHostCore, and
 * cancellation, all through the singleton engine shared by the collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using Xunit;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Interfaces.Importer;
using XryHost;
using ZALBEDEX.API.Classes;

namespace ZALBEDEX.Tests
{
    /// <summary>
    /// The database, import, match and cancel calls through the engine, with the Project VIC importer that it finds in
    /// its importers folder.
    /// </summary>
    [Collection("Engine")]
    public class ImporterTests : IDisposable
    {
        private const IMPORT_TYPE VIC = IMPORT_TYPE.PROJECT_VIC;
        private readonly EngineFixture _fixture;
        private readonly IImportEngine _engine = ImportEngine.Instance;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and database
        /// path.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "zalbedex-" + Guid.NewGuid());
        private readonly string _database;
        private readonly IImportProfile _profile;

        public ImporterTests(EngineFixture fixture)
        {
            _fixture = fixture;
            Directory.CreateDirectory(_folder);
            _database = Path.Combine(_folder, "vic.db");
            _engine.GetProfile(VIC, "US", out _profile);
            // Every test starts from this database; if creation fails, the test fails in its
            // constructor.
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.CreateDatabase(VIC, _database, "ProjectVIC", "Hashes", "Lab"));
        }

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void CreatedDatabaseReadsBackAndAnExistingPathOrUnknownProfileIsRefused()
        {
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.GetDatabaseInfo(VIC, _database, out IDatabaseInfo info));
            Assert.Equal(("ProjectVIC", "US", "Hashes", "Lab"), (info.ImportProfileId, info.Region, info.Type, info.Source));

            Assert.Equal(IEL_RETURN.IEL_DATABASE_ALREADY_EXISTS, _engine.CreateDatabase(VIC, _database, "ProjectVIC", "x", "y"));
            // A fresh path with the unknown profile id "Nope" is refused.
            Assert.Equal(IEL_RETURN.IEL_INVALID_PROFILE, _engine.CreateDatabase(VIC, Path.Combine(_folder, "other.db"), "Nope", "x", "y"));
        }

        [Fact]
        public void MissingDatabaseIsAnErrorAndNoFileIsMade()
        {
            string missing = Path.Combine(_folder, "missing.db");

            Assert.Equal(IEL_RETURN.IEL_CALLSTACK_ERROR, _engine.GetDatabaseInfo(VIC, missing, out _));
            _engine.GetLatestError(out _, out string message);
            Assert.Contains("unable to open database file", message);
            // This shows that asking for info on a missing path does not create the database file.
            Assert.False(File.Exists(missing));
        }

        [Fact]
        public void TypeAndSourceChangeOnlyFromTheirCurrentValue()
        {
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.ChangeType(VIC, _database, "Hashes", "Seized"));
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.ChangeSource(VIC, _database, "Lab", "Field"));
            // The old value "Hashes" no longer matches the current "Seized", yet the call returns
            // IEL_OK; the read below shows the type stays "Seized".
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.ChangeType(VIC, _database, "Hashes", "Stale"));

            _engine.GetDatabaseInfo(VIC, _database, out IDatabaseInfo info);
            Assert.Equal(("Seized", "Field"), (info.Type, info.Source));
        }

        [Fact]
        public void DeleteRemovesTheDatabase()
        {
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.DeleteDatabase(VIC, _database));
            Assert.False(File.Exists(_database));
        }

        [Fact]
        public void HashsetsAreImportedTheLaterReplacingTheEarlierAndTheEngineTakesNewCalls()
        {
            string first = WriteHashset("first.json", ("aa11", 1), ("bb22", 0));
            // "aa11" and "AA11" differ only in case. The result holds three uppercase MD5s with
            // category 2 for AA11, so the later file replaces the earlier entry. Its tag stays
            // "tag-aa11" because WriteHashset lowercases the MD5 for tags.
            string second = WriteHashset("second.json", ("AA11", 2), ("cc33", 3));

            Assert.Equal(IEL_RETURN.IEL_OK, Import(t => t.SetDataForImportProjectVICHashsets(_database, _profile, new() { first, second })));
            Assert.Equal(IEL_STATUS.IEL_STATUS_SUCCESS, WaitForImport(out int progress));
            Assert.Equal(100, progress);
            _engine.GetResult(out IImportActionResult result);
            // Four entries were read, two from each file, although only three distinct MD5s remain
            // stored.
            Assert.Equal(4, result.NumberOfMediaStored);

            Assert.Equal(IEL_RETURN.IEL_OK, _engine.GetDatabaseInfo(VIC, _database, out IDatabaseInfo info, true, true));
            Assert.Equal(3, info.TotalNumber);
            // The sequence is compared in order: AA11, BB22, CC33.
            Assert.Equal(new[] { "AA11:2:tag-aa11", "BB22:0:tag-bb22", "CC33:3:tag-cc33" },
                         info.Content.Select(m => $"{m.MD5}:{m.Category}:{string.Join(",", m.Tags)}"));
        }

        [Fact]
        public void ImportFailsOnAnEmptyManuscriptATaskWithNoDataAndAMissingHashset()
        {
            _engine.CreateManuscript(out IImportManuscript manuscript);
            manuscript.AddExportTask(VIC, out IImportManuscriptTask task);
            Assert.Equal(IEL_RETURN.IEL_OK, manuscript.RemoveExportTask(task.Id));
            Assert.Equal(IEL_RETURN.IEL_EMPTY_MANUSCRIPT, _engine.ImportAction(manuscript));
            manuscript.AddExportTask(VIC, out _);
            Assert.Equal(IEL_RETURN.IEL_OK, manuscript.RemoveExportTask(VIC));
            // Removing the task by its Id, or by its import type, leaves an empty manuscript.
            // ImportAction refuses that at once instead of starting an action.
            Assert.Equal(IEL_RETURN.IEL_EMPTY_MANUSCRIPT, _engine.ImportAction(manuscript));

            // A task with no data is accepted at start and fails only while the action runs.
            Assert.Equal(IEL_RETURN.IEL_OK, Import(t => { }));
            Assert.Equal(IEL_STATUS.ELIMPORTIEL2_FAILED, WaitForImport(out _));

            string missing = Path.Combine(_folder, "missing.json");
            Import(t => t.SetDataForImportProjectVICHashsets(_database, _profile, new() { missing }));
            Assert.Equal(IEL_STATUS.ELIMPORTIEL2_FAILED, WaitForImport(out _));
            _engine.GetLatestError(out IEL_RETURN code, out string message);
            Assert.Equal(IEL_RETURN.IEL_ERROR_DURING_IMPORT, code);
            Assert.Contains(missing, message);
        }

        [Fact]
        public void MatchMarksOnlyTheNodesWhoseCategoryCountsAsAHit()
        {
            string caseFolder = Directory.CreateDirectory(Path.Combine(_folder, "case")).FullName;
            // File.WriteAllText writes UTF-8 without a BOM, so the bytes XryHostCore hashes match
            // the Md5 helper's UTF-8 hash of the same text.
            File.WriteAllText(Path.Combine(caseFolder, "abuse.jpg"), "abuse");
            File.WriteAllText(Path.Combine(caseFolder, "holiday.jpg"), "holiday");
            File.WriteAllText(Path.Combine(caseFolder, "unknown.jpg"), "unknown");
            // "unknown" is absent; "holiday" is stored with category 0, which the test name says
            // does not count as a hit.
            string hashset = WriteHashset("case.json", (Md5("abuse"), 1), (Md5("holiday"), 0));
            Import(t => t.SetDataForImportProjectVICHashsets(_database, _profile, new() { hashset }));
            WaitForImport(out _);
            // Marks pile up on the Core shared by the collection, so earlier imports' marks are
            // cleared first.
            _fixture.Core.Marks.Clear();

            XryHostCaseFile caseFile = new XryHostCaseFile(caseFolder);
            Import(t => t.SetDataForCheckAgainstProjectVICDatabase(_database, _profile, caseFile, caseFile.MetaNodes));
            Assert.Equal(IEL_STATUS.IEL_STATUS_SUCCESS, WaitForImport(out _));

            XryHostMark mark = Assert.Single(_fixture.Core.Marks);
            // Region comes from the profile; type and source come from the database.
            Assert.Equal(("abuse.jpg", 1, "US", "Hashes", "Lab"), (mark.FileId, mark.Category, mark.Region, mark.Type, mark.Source));
            Assert.Equal(new[] { "tag-" + Md5("abuse").ToLowerInvariant() }, mark.Tags);
            _engine.GetResult(out IImportActionResult result);
            // All three nodes are checked, but only abuse.jpg is marked.
            Assert.Equal((3, 1), (result.NumberOfNodesChecked, result.NumberOfNodesMarked));
        }

        [Fact]
        public void CancelEndsTheImportAbortedAndLeavesTheDatabaseUnchanged()
        {
            string hashset = WriteHashset("cancel.json", ("aa11", 1), ("bb22", 2));

            Import(t => t.SetDataForImportProjectVICHashsets(_database, _profile, new() { hashset }));
            // Cancel is called straight after the start, without waiting for progress.
            Assert.Equal(IEL_RETURN.IEL_OK, _engine.CancelAction());

            Assert.Equal(IEL_STATUS.ELIMPORTIEL2_ABORTED, WaitForImport(out _));
            _engine.GetDatabaseInfo(VIC, _database, out IDatabaseInfo info, true);
            // A count of 0 means neither hash was stored.
            Assert.Equal(0, info.TotalNumber);
        }

        [Fact]
        public void ProgressBeforeAnyImportIsUnknown()
        {
            // Read in the fixture because any import run by another test would change this status.
            Assert.Equal(IEL_STATUS.IELS_UNKNOWN, _fixture.StatusBeforeAnyImport);
            Assert.Equal(IEL_RETURN.IEL_ACTION_NOT_PRESENT, _fixture.ErrorBeforeAnyImport);
        }

        /// <summary>
        /// The returned code only tells whether the action started; the outcome is read by
        /// WaitForImport. The AddExportTask result is not checked.
        /// </summary>
        private IEL_RETURN Import(Action<IImportManuscriptTask> setData)
        {
            _engine.CreateManuscript(out IImportManuscript manuscript);
            manuscript.AddExportTask(VIC, out IImportManuscriptTask task);
            setData(task);
            return _engine.ImportAction(manuscript);
        }

        private IEL_STATUS WaitForImport(out int progress)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            IEL_STATUS status;
            // On timeout the last waiting or running status is returned, so the caller's assert
            // fails instead of hanging. Thread.Yield lets other threads run between polls.
            while ((status = _engine.GetActionProgress(out progress, out _)) is IEL_STATUS.ELIMPORTIEL2_WAITING or IEL_STATUS.ELIMPORTIEL2_RUNNING &&
                   stopwatch.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Yield();

            return status;
        }

        private string WriteHashset(string fileName, params (string MD5, int Category)[] media)
        {
            string filePath = Path.Combine(_folder, fileName);
            // For ("aa11", 1) this writes
            // {"value":[{"MD5":"aa11","Category":1,"Tags":["tag-aa11"]}]}, keeping the property
            // names as declared.
            var value = media.Select(m => new { m.MD5, m.Category, Tags = new[] { "tag-" + m.MD5.ToLowerInvariant() } });
            File.WriteAllText(filePath, JsonSerializer.Serialize(new { value }));
            return filePath;
        }

        /// <summary>
        /// Uppercase hex, the same form XryHostCore.GetMD5HashValue produces.
        /// </summary>
        private static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
