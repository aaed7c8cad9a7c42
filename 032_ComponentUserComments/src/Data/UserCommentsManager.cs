/*
 * Keeps user comments in a local SQL Server Compact database file in the user's local settings
 * folder, creating the file and its single UserComment table on first use. Every public method
 * gets its connection string from CreateLocalConnectionString, which calls DoesDbExist, which
 * calls CreateNewDatabase when the file is missing. SaveUserComment replaces the row for a
 * location inside a transaction, GetCommentFor reads one row by location, and GetAllComments reads
 * every row of one type. Location acts as the key, though the table enforces nothing; the
 * delete-then-insert in SaveUserComment keeps it unique. Each call opens and closes its own
 * connection, so the file is the only shared state.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using System.Transactions;

namespace Component.UserComments.Data
{
    public static class UserCommentsManager
    {
        /// <summary>
        /// File name of the database, combined with the user's local settings folder in both
        /// CreateLocalConnectionString and DoesDbExist.
        /// </summary>
        private const string USERCOMMENSFILENAME = "Component.UserComments.xml";
        /// <summary>
        /// Saves the user comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public static void SaveUserComment(UserComment comment)
        {
            if (comment == null) { throw new ArgumentNullException("comment"); }
            string connectionString = CreateLocalConnectionString();

            // The delete and the optional insert run in one ambient transaction that the
            // connection opened inside the scope enlists in; if either command throws, Complete is
            // never reached and disposing the scope leaves neither change committed.
            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    // Removing any existing row first keeps Location unique, because the table has
                    // no key constraint, so every save is a replace.
                    String sql = "DELETE UserComment WHERE Location=@1";
                    SqlCeCommand command = new SqlCeCommand(sql, connection);

                    command.Parameters.AddWithValue("@1", comment.Location);

                    connection.Open();
                    command.ExecuteNonQuery();

                    // Null or empty plain text skips the insert, so saving a blank editor deletes
                    // the stored comment instead of keeping an empty row.
                    if (!String.IsNullOrEmpty(comment.Text))
                    {
                        command.CommandText = "INSERT INTO UserComment (Location, Type, FormattedComment, TextComment) VALUES ( @1, @2, @3, @4)";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@1", comment.Location);
                        // Type must be set whenever Text is non-empty, because its TypeValue is
                        // read here.
                        command.Parameters.AddWithValue("@2", comment.Type.TypeValue);
                        command.Parameters.AddWithValue("@3", comment.FormattedText);
                        command.Parameters.AddWithValue("@4", comment.Text);
                        command.ExecuteNonQuery();
                    }

                    scope.Complete();

                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Gets the comment for.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns></returns>
        public static UserComment GetCommentFor(string location)
        {
            string connectionString = CreateLocalConnectionString();

            string commandSQL = "SELECT Location, Type, FormattedComment, TextComment FROM UserComment WHERE Location=@Location";
            // Any exception from opening the connection, running the query or reading a NULL
            // column with GetString is swallowed and reported as null, the same result as a
            // missing row.
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand command = new SqlCeCommand(commandSQL, connection);
                    command.Parameters.AddWithValue("@Location", location);

                    connection.Open();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        // Only the first matching row is read; SaveUserComment's
                        // delete-then-insert leaves at most one row for each location it writes.
                        if (reader.Read())
                        {
                            UserComment retVal = new UserComment();
                            retVal.Text = reader.GetString(3);
                            // Ordinals follow the SELECT list: 0 Location, 1 Type, 2
                            // FormattedComment, 3 TextComment.
                            retVal.Type = new CommentType(reader.GetInt32(1));
                            retVal.FormattedText = reader.GetString(2);
                            retVal.Location = reader.GetString(0);
                            return retVal;
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Gets all the comments of one type.
        /// </summary>
        /// <param name="commentType">The type of the comments.</param>
        /// <returns></returns>
        public static Collection<UserComment> GetAllComments(CommentType commentType)
        {
            string connectionString = CreateLocalConnectionString();
            Collection<UserComment> comments = new Collection<UserComment>();

            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                // Unlike GetCommentFor, nothing is caught here, so a database error or a NULL
                // column read by GetString reaches the caller; a type with no rows yields an empty
                // collection.
                SqlCeCommand command = new SqlCeCommand("SELECT Location, Type, FormattedComment, TextComment FROM UserComment WHERE Type=@1", connection);
                command.Parameters.AddWithValue("@1", commentType.TypeValue);

                connection.Open();

                using (SqlCeDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        UserComment comment = new UserComment();
                        comment.Location = reader.GetString(0);
                        comment.Type = new CommentType(reader.GetInt32(1));
                        comment.FormattedText = reader.GetString(2);
                        comment.Text = reader.GetString(3);
                        comments.Add(comment);
                    }
                }

                connection.Close();
            }

            return comments;
        }

        /// <summary>
        /// Creates the local connection string.
        /// </summary>
        /// <returns></returns>
        private static string CreateLocalConnectionString()
        {
            // Runs first so that the database file and its table exist before any caller opens a
            // connection; every public method reaches the database through here.
            DoesDbExist();
            return Bible.Common.Data.SqlCeDataManagerSupport.CreateConnectionString(Path.Combine(Bible.Common.CommonFunctions.GetUserLocalSettingsFolder(), USERCOMMENSFILENAME));
        }

        /// <summary>
        /// Checks to see if db file exists in proper location.
        /// If it does not exist, it creates it.
        /// </summary>
        private static string DoesDbExist()
        {
            string sourcePath = Path.Combine(Bible.Common.CommonFunctions.GetUserLocalSettingsFolder(), USERCOMMENSFILENAME);
            if (String.IsNullOrEmpty(sourcePath)) { throw new ArgumentNullException("sourcePath"); }

            // Only a missing file triggers creation; an existing file is used as is, without
            // checking its schema.
            if (!File.Exists(sourcePath))
            {
                CreateNewDatabase(Bible.Common.Data.SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
            }

            return Bible.Common.Data.SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
        }

        /// <summary>
        /// Creates the new database.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        private static void CreateNewDatabase(string connectionString)
        {
            //Create database
            SqlCeEngine en = new SqlCeEngine(connectionString);
            // CreateDatabase writes a new, empty database file at the path named in the connection
            // string; the table is added next.
            en.CreateDatabase();

            #region SQL Create TABLE SQLs
            Collection<string> sqls = new Collection<string>();
            // Location has no primary key or unique index, so uniqueness depends on
            // SaveUserComment deleting before it inserts; Type and both text columns allow NULL.
            sqls.Add("CREATE TABLE [UserComment] \r\n(\r\n  [Location] nvarchar(4000) NOT NULL  \r\n, [Type] int  NULL  \r\n, [FormattedComment] ntext NULL  \r\n, [TextComment] ntext NULL  \r\n);");
            #endregion

            try
            {
                //Do Table Creation
                Bible.Common.Data.SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, sqls);
            }
            catch (Exception e)
            {
                // A failure while creating the table is rethrown wrapped in
                // SourceReadingException, with the original exception kept as the inner exception.
                throw new Bible.Data.Common.SourceReadingException("Bookmarks source creation error", e);
            }
        }
    }
}
