/*
 * Provides the Project VIC hash database. Each database is one SQLite file holding a single
 * DatabaseInfo row and a Media table keyed by MD5. The create, delete, read and relabel calls each
 * open and dispose their own connection. An import action instead works on _connection, which Open
 * keeps across calls, together with _task and _result. DoImportAction either stores the media of
 * VICS JSON hashsets in one transaction or checks each meta node's MD5 against the Media table and
 * marks hits. Close rolls back a transaction left open by a cancelled import and then releases the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using XECEEL2Shared.API.Import.Enums;
using XECEEL2Shared.API.Import.Interfaces;
using XECEEL2Shared.Interfaces.Importer;
using XECEEL2Shared.Support.Core.Interfaces;
using XECIEL2ImporterShared.Classes.Importer;
using XECIEL2ImporterShared.Classes.Importer.Profiles;
using XECIEL2ImporterShared.Interfaces.Executor;
using XECIEL2ImporterShared.Interfaces.Importer;

namespace ProjectVICImporter
{
    /// <summary>
    /// The Project VIC importer: a hash database in one SQLite file, the import of VICS JSON hashsets into it,
    /// and the match of a case's media against it.
    /// </summary>
    [Export(typeof(IImporter2))]
    [ExportMetadata("Type", IMPORT_TYPE.PROJECT_VIC)]
    public class ProjectVICDatabaseImporter : IImporter2
    {
        #region Properties
        /// <inheritdoc />
        public IMPORT_TYPE ImporterType => IMPORT_TYPE.PROJECT_VIC;

        /// <inheritdoc />
        public IImportActionResult Result => _result;
        #endregion

        #region Import Actions
        /// <inheritdoc />
        public void Init(IImportExecutorTask importExecutorTask, bool clearResult)
        {
            // With clearResult false the counts of the previous action are kept; DoImportAction
            // still resets them.
            _task = importExecutorTask;
            if (clearResult)
                _result = new ImportActionResult();
        }

        /// <inheritdoc />
        public void Open()
        {
            // Closing first means a repeated Open rolls back and releases the previous connection
            // instead of replacing it.
            Close();
            // ReadWrite mode does not create a file, so a missing database makes Open throw
            // instead of yielding an empty one.
            _connection = OpenConnection(_task.ImportData.DatabaseFilePath, SqliteOpenMode.ReadWrite);
        }

        /// <inheritdoc />
        public void Close()
        {
            // The transaction is disposed, and so rolled back, before the connection it belongs
            // to.
            Abort();
            _connection?.Dispose();
            _connection = null;
        }

        /// <inheritdoc />
        public void Abort()
        {
            //Disposing a transaction that is not committed rolls it back
            _transaction?.Dispose();
            _transaction = null;
        }

        /// <inheritdoc />
        public bool DoImportAction(IImportExecutorTask importExecutorTask, ImportUpdateProgressCallback updateProgressCallback, ImportCheckCancellationCallback checkCancellationCallback, ImportEngineProfiles importProfiles)
        {
            _task = importExecutorTask;
            _result = new ImportActionResult();

            //Open again when the executor's Open failed, so that its error ends the import
            if (_connection == null)
                Open();

            // Every action other than the hashset import is handled as a match against the
            // database.
            return importExecutorTask.ImportAction == IMPORT_ACTION.PROJECT_VIC_IMPORT_HASHSET
                ? ImportHashsets(updateProgressCallback, checkCancellationCallback)
                : MatchAgainstDatabase(updateProgressCallback, checkCancellationCallback);
        }
        #endregion

        #region Database
        /// <inheritdoc />
        public void CreateDatabase(string databaseFilePath, ImportProfile importProfile, string databaseType, string databaseSource)
        {
            using SqliteConnection connection = OpenConnection(databaseFilePath, SqliteOpenMode.ReadWriteCreate);
            // Neither CREATE TABLE uses IF NOT EXISTS, so this throws on a file that already holds
            // these tables. The MD5 primary key keeps one row per hash.
            Execute(connection,
                "CREATE TABLE DatabaseInfo (ImportProfileId TEXT, Region TEXT, Type TEXT, Source TEXT);" +
                "CREATE TABLE Media (MD5 TEXT PRIMARY KEY, Category INTEGER NOT NULL, Tags TEXT NOT NULL);" +
                "INSERT INTO DatabaseInfo VALUES ($profileId, $region, $type, $source);",
                ("$profileId", importProfile.Id), ("$region", importProfile.Region), ("$type", databaseType), ("$source", databaseSource));
        }

        /// <inheritdoc />
        public void DeleteDatabase(string databaseFilePath)
        {
            File.Delete(databaseFilePath);
        }

        /// <inheritdoc />
        public void GetDatabaseInfo(string databaseFilePath, ImportEngineProfiles importProfiles, ref IDatabaseInfo databaseInfo, bool getTotalNumber, bool getContent)
        {
            using SqliteConnection connection = OpenConnection(databaseFilePath, SqliteOpenMode.ReadWrite);
            databaseInfo = ReadDatabaseInfo(connection, getTotalNumber, getContent);
        }

        /// <inheritdoc />
        public void ChangeType(string databaseFilePath, string currentType, string newType)
        {
            using SqliteConnection connection = OpenConnection(databaseFilePath, SqliteOpenMode.ReadWrite);
            // IS matches NULL to NULL, which = would not. A current type that does not match
            // changes no row and raises no error.
            Execute(connection, "UPDATE DatabaseInfo SET Type = $new WHERE Type IS $current", ("$current", currentType), ("$new", newType));
        }

        /// <inheritdoc />
        public void ChangeSource(string databaseFilePath, string currentSource, string newSource)
        {
            using SqliteConnection connection = OpenConnection(databaseFilePath, SqliteOpenMode.ReadWrite);
            Execute(connection, "UPDATE DatabaseInfo SET Source = $new WHERE Source IS $current", ("$current", currentSource), ("$new", newSource));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs in two phases: reading the files fills 0–49 % of the progress and storing the media
        /// fills 50–99 %. A cancelled import returns true and commits nothing.
        /// </summary>
        private bool ImportHashsets(ImportUpdateProgressCallback updateProgressCallback, ImportCheckCancellationCallback checkCancellationCallback)
        {
            List<string> listHashsetFilePaths = _task.ImportData.ListHashsetFilePaths;
            List<DatabaseMedia> listMedia = new List<DatabaseMedia>();
            for (int i = 0; i < listHashsetFilePaths.Count; i++)
            {
                if (checkCancellationCallback())
                    return true;

                // With 3 files the reported values are 0*50/3 = 0, 50/3 = 16 and 100/3 = 33.
                updateProgressCallback(i * 50 / listHashsetFilePaths.Count, "Reading " + Path.GetFileName(listHashsetFilePaths[i]));
                // All hashsets are parsed before anything is written, so a file that fails to
                // parse ends the import with the database untouched.
                listMedia.AddRange(ReadHashset(listHashsetFilePaths[i]));
            }

            //One transaction: a cancelled import leaves the database as it was (Close rolls it back)
            _transaction = _connection.BeginTransaction();
            for (int i = 0; i < listMedia.Count; i++)
            {
                if (checkCancellationCallback())
                    return true;

                // With 4 media the values are 50, 62, 75 and 87 after integer division.
                updateProgressCallback(50 + i * 50 / listMedia.Count, "Storing " + listMedia[i].MD5);
                // A hash listed in several hashsets is replaced by the last one read. The count
                // below includes such replacements, so it can exceed the number of rows.
                Execute(_connection, "INSERT OR REPLACE INTO Media (MD5, Category, Tags) VALUES ($md5, $category, $tags)",
                    ("$md5", listMedia[i].MD5), ("$category", listMedia[i].Category), ("$tags", JsonSerializer.Serialize(listMedia[i].Tags)));
                _result.NumberOfMediaStored++;
            }

            // Clearing the field after the commit leaves Close nothing to roll back.
            _transaction.Commit();
            _transaction = null;
            return false;
        }

        /// <summary>
        /// MD5 is upper-cased here and at lookup, so hashes match regardless of case. Tags that are
        /// missing or not an array become an empty list. A missing MD5 or Category throws.
        /// </summary>
        private static List<DatabaseMedia> ReadHashset(string hashsetFilePath)
        {
            try
            {
                //VICS JSON (Project VIC data model 2.0): the media are in the "value" array
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(hashsetFilePath));
                return document.RootElement.GetProperty("value").EnumerateArray()
                    .Select(m => new DatabaseMedia(
                        m.GetProperty("MD5").GetString().ToUpperInvariant(),
                        m.GetProperty("Category").GetInt32(),
                        m.TryGetProperty("Tags", out JsonElement tags) && tags.ValueKind == JsonValueKind.Array
                            ? tags.EnumerateArray().Select(t => t.GetString()).ToList()
                            : new List<string>()))
                    .ToList();
            }
            catch (Exception ex)
            {
                //The engine's import log names the file from here
                ex.Data["fileName"] = hashsetFilePath;
                // A bare throw keeps the original stack trace, and the exception now carries the
                // file name.
                throw;
            }
        }

        private bool MatchAgainstDatabase(ImportUpdateProgressCallback updateProgressCallback, ImportCheckCancellationCallback checkCancellationCallback)
        {
            IImportExecutorData importData = _task.ImportData;
            // Region, type and source are read once and passed with every mark.
            DatabaseInfo databaseInfo = ReadDatabaseInfo(_connection, false, false);
            // The nodes are copied to a list so that Count and indexing stay fixed during the
            // loop.
            List<IXeceel2MetaNode> listMetaNodes = importData.ListMetaNodes.ToList();
            for (int i = 0; i < listMetaNodes.Count; i++)
            {
                if (checkCancellationCallback())
                    return true;

                // With 8 nodes the progress goes 0, 12, 25 … 87.
                updateProgressCallback(i * 100 / listMetaNodes.Count, "Checking " + listMetaNodes[i].FileId);
                // Because MD5 is the primary key this yields at most one row, and null when the
                // hash is unknown.
                IDatabaseMedia media = ReadMedia(_connection, "WHERE MD5 = $md5", importData.GetMD5HashValue(listMetaNodes[i]).ToUpperInvariant()).FirstOrDefault();
                // Every node checked is counted, found or not.
                _result.NumberOfNodesChecked++;

                // MarkFoundVICMedia runs only for media whose category counts as a hit, and a node
                // is counted as marked only when that call returns true.
                if (media != null && _task.ListCategoriesCountAsHit.Contains(media.Category) &&
                    importData.MarkFoundVICMedia(listMetaNodes[i], media.Category, databaseInfo.Region, media.Tags, databaseInfo.Type, databaseInfo.Source))
                    _result.NumberOfNodesMarked++;
            }

            return false;
        }

        /// <summary>
        /// Only the first DatabaseInfo row is read; with none, the four strings stay null.
        /// TotalNumber stays 0 and Content stays empty unless requested.
        /// </summary>
        private static DatabaseInfo ReadDatabaseInfo(SqliteConnection connection, bool getTotalNumber, bool getContent)
        {
            DatabaseInfo databaseInfo = new DatabaseInfo();
            using (SqliteCommand command = CreateCommand(connection, "SELECT ImportProfileId, Region, Type, Source FROM DatabaseInfo"))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // A NULL column comes back as DBNull, which the as cast turns into null.
                    databaseInfo.ImportProfileId = reader.GetValue(0) as string;
                    databaseInfo.Region = reader.GetValue(1) as string;
                    databaseInfo.Type = reader.GetValue(2) as string;
                    databaseInfo.Source = reader.GetValue(3) as string;
                }
            }

            if (getTotalNumber)
            {
                using SqliteCommand command = CreateCommand(connection, "SELECT COUNT(*) FROM Media");
                // SQLite returns COUNT(*) as a 64-bit integer, which is why the cast is to long.
                databaseInfo.TotalNumber = (long)command.ExecuteScalar();
            }

            if (getContent)
                databaseInfo.Content = ReadMedia(connection, "", null);

            return databaseInfo;
        }

        /// <summary>
        /// The where text is appended verbatim, so any placeholder it uses must be $md5.
        /// </summary>
        private static List<IDatabaseMedia> ReadMedia(SqliteConnection connection, string where, string md5)
        {
            List<IDatabaseMedia> listMedia = new List<IDatabaseMedia>();
            using SqliteCommand command = CreateCommand(connection, "SELECT MD5, Category, Tags FROM Media " + where + " ORDER BY MD5", ("$md5", md5));
            using SqliteDataReader reader = command.ExecuteReader();
            while (reader.Read())
                listMedia.Add(new DatabaseMedia(reader.GetString(0), reader.GetInt32(1), JsonSerializer.Deserialize<List<string>>(reader.GetString(2))));

            return listMedia;
        }

        private static SqliteConnection OpenConnection(string databaseFilePath, SqliteOpenMode mode)
        {
            //Only CreateDatabase makes a file; no pooling, so that a closed database leaves no handle open
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databaseFilePath, Mode = mode, Pooling = false }.ToString());
            connection.Open();
            return connection;
        }

        private static void Execute(SqliteConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using SqliteCommand command = CreateCommand(connection, sql, parameters);
            command.ExecuteNonQuery();
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach ((string name, object value) in parameters)
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);

            return command;
        }
        #endregion

        #region Private Fields
        private IImportExecutorTask _task;
        /// <summary>
        /// Starts non-null so that Result has a value before any Init.
        /// </summary>
        private ImportActionResult _result = new ImportActionResult();
        private SqliteConnection _connection;
        /// <summary>
        /// Set only while the import's storing phase runs; otherwise null.
        /// </summary>
        private SqliteTransaction _transaction;
        #endregion
    }

    /// <summary>
    /// What a Project VIC database holds.
    /// </summary>
    public class DatabaseInfo : IDatabaseInfo
    {
        /// <inheritdoc />
        public string ImportProfileId { get; set; }

        /// <inheritdoc />
        public string Region { get; set; }

        /// <inheritdoc />
        public string Type { get; set; }

        /// <inheritdoc />
        public string Source { get; set; }

        /// <inheritdoc />
        public long TotalNumber { get; set; }

        /// <inheritdoc />
        public List<IDatabaseMedia> Content { get; set; } = new List<IDatabaseMedia>();
    }

    /// <summary>
    /// A media of a Project VIC database.
    /// </summary>
    public record DatabaseMedia(string MD5, int Category, List<string> Tags) : IDatabaseMedia;
}
