/*
 * Stores each book's alternative names in a local SQL Server Compact file with one BookNames table
 * holding a BookId and a Names string. The full read and the save first ensure the file and table
 * exist, creating them on first use; the single-book read does not. Reading maps each row into a
 * NameVersionList, and saving replaces the whole table with the rows of a BookNameVersions inside
 * one transaction. Database errors are wrapped in SourceReadingException.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using Bible.Common.Data;
using Bible.Data.Common;
using Source.BibleBookNamesData.Properties;
using System.Transactions;
namespace Source.BibleBookNamesData.Data
{
    public static class BookNamesManager
    {
        /// <summary>
        /// Relative path, so the File.Exists check in DoesDbExist resolves it against the process's
        /// current working directory.
        /// </summary>
        internal static string _sourceLocation = "BookNames.sdf";

        /// <summary>
        /// Rows come back in ascending BookId order, and the table has no key, so one book can
        /// appear more than once. When the file has an older format, it is upgraded in place and
        /// read again with upgradeIfOld set to false, so the upgrade is tried at most once.
        /// </summary>
        internal static Collection<NameVersionList> ReadBookNames(bool upgradeIfOld = true)
        {
            string connectionString = DoesDbExist();
            var nameVersions = new Collection<NameVersionList>();

            string query = "SELECT BookId, Names FROM BookNames ORDER BY BookId ASC";
            try
            {
                using (var connection = new SqlCeConnection(connectionString))
                {
                    var command = new SqlCeCommand(query, connection);
                    connection.Open();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var name = new NameVersionList(SqlCeDataManagerSupport.GetInt32(reader, "BookId"),
                                                           SqlCeDataManagerSupport.GetString(reader, "Names"));
                            nameVersions.Add(name);
                        }
                    }
                    connection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(_sourceLocation);
                    return ReadBookNames(false);
                }
            }
            catch (SqlCeException ex)
            {
                throw new SourceReadingException(Resources.CouldNotReadBookChaptersError, ex);
            }

            return nameVersions;
        }

        /// <summary>
        /// Returns every row for the given book, or an empty collection when there is none. Unlike
        /// the full read, it neither creates a missing database file nor tries an upgrade.
        /// </summary>
        internal static Collection<NameVersionList> ReadBookNames(int bookId)
        {
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(_sourceLocation);
            var nameVersions = new Collection<NameVersionList>();

            string query = "SELECT BookId, Names FROM BookNames WHERE BookId = @BookId ORDER BY BookId ASC";
            try
            {
                using (var connection = new SqlCeConnection(connectionString))
                {
                    var command = new SqlCeCommand(query, connection);
                    SqlCeDataManagerSupport.AddSqlParameter(command, "@BookId", bookId);
                    connection.Open();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var name = new NameVersionList(SqlCeDataManagerSupport.GetInt32(reader, "BookId"),
                                                          SqlCeDataManagerSupport.GetString(reader, "Names"));
                            nameVersions.Add(name);
                        }
                    }
                    connection.Close();
                }

                return nameVersions;
            }
            catch (SqlCeException ex)
            {
                throw new SourceReadingException(Resources.CouldNotReadBookChaptersError, ex);
            }
        }

        /// <summary>
        /// Replaces the table's contents: all rows are deleted, then one row is inserted for each
        /// list in NameVersions, with its names joined by semicolons.
        /// </summary>
        internal static void SaveBookNames(BookNameVersions bookNameVersions)
        {
            if (bookNameVersions == null) { throw new ArgumentNullException("bookNameVersions"); }
            // Names that were never read are not saved, so the stored ones stay.
            if (bookNameVersions.NameVersions == null) { return; }

            string connectionString = DoesDbExist();

            // The connection is opened inside the scope, so it enlists in the transaction. If any
            // statement throws before Complete, disposing the scope rolls back the delete and the
            // inserts together, and the earlier rows remain.
            using(var scope = new TransactionScope())
            using (var connection = new SqlCeConnection(connectionString))
            {
                const string reset = "DELETE BookNames";

                var command = new SqlCeCommand(reset, connection);
                connection.Open();
                command.ExecuteNonQuery();

                if (bookNameVersions.NameVersions != null)
                {
                    command.CommandText = "INSERT INTO BookNames (BookId, Names) VALUES ( @BookId, @Names)";

                    foreach (var info in bookNameVersions.NameVersions)
                    {
                        // One command object is reused for every row, so the previous row's
                        // parameters must be removed before this row's are added.
                        command.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@BookId", info.BookNumber);
                        // The joined string goes into an nvarchar(4000) column.
                        SqlCeDataManagerSupport.AddSqlParameter(command, "@Names", info.VersionListString);
                        command.ExecuteNonQuery();
                    }
                }

                scope.Complete();
                connection.Close();
            }
        }

        /// <summary>
        /// Creates the database file with its table when it does not exist yet; an existing file is
        /// used as it stands.
        /// </summary>
        private static string DoesDbExist()
        {
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(_sourceLocation);
            if (!File.Exists(_sourceLocation))
            {
                // CreateDatabase makes an empty file, and the table is created separately below.
                new SqlCeEngine(connectionString).CreateDatabase();
                try
                {
                    SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, new Collection<string>
                    {
                        "CREATE TABLE [BookNames] \r\n(\r\n  [BookId] int  NOT NULL  \r\n, [Names] nvarchar(4000) NULL  \r\n);"
                    });
                }
                catch (Exception ex)
                {
                    throw new SourceReadingException(Resources.CouldNotReadBookChaptersError, ex);
                }
            }
            return connectionString;
        }
    }
}
