/*
 * Keeps each commentary in its own SQL Server Compact file with the .cm extension. Each file holds
 * a ResourceInfo table with one row of metadata, a Comment table of texts and titles, and a
 * CommentLocation table with one verse range per row, linked by CommentId. CommentaryInfo calls
 * these static methods with a file path, and every call opens its own connection; the methods that
 * write run their statements inside a TransactionScope. Reading, saving, querying, adding and
 * deleting each catch SqlCeInvalidDatabaseFormatException, upgrade the file through
 * SqlCeDataManagerSupport and call themselves once more with upgradeIfOld false, so the upgrade is
 * tried only once per call.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.Transactions;
using System.IO;
using Source.BibleData;
using Bible.Common.Resource;
using Bible.Common.Data;
using Bible.Data.Common;

namespace Source.CommentaryData.Resource
{
    /// <summary>
    /// Has no fields and keeps no state between calls; every member is static and works only on the
    /// path or object it is given.
    /// </summary>
    class CommentaryManager
    {
        /// <summary>
        /// Get list of avaialable commnetaries
        /// </summary>
        /// <param name="SearchPaths"></param>
        /// <returns></returns>
        internal static ObservableCollection<CommentaryInfo> GetAvailalbeCommentaries(Collection<String> SearchPaths)
        {
            // A new collection is built on each call, so callers never share the list returned
            // here.
            ObservableCollection<CommentaryInfo> foundCommentaries = new ObservableCollection<CommentaryInfo>();
            // A null list of paths gives an empty collection rather than an exception.
            if (SearchPaths != null)
            {
                foreach (String searchPath in SearchPaths)
                {
                    DirectoryInfo courseFolder = new DirectoryInfo(searchPath);
                    // Missing folders are skipped silently, so an uninstalled or removed
                    // commentary folder just yields no entries.
                    if (courseFolder.Exists)
                    {
                        // Subfolders are searched too, so a .cm file anywhere below a search path
                        // is found.
                        FileInfo[] commentaries = courseFolder.GetFiles("*.cm", SearchOption.AllDirectories);
                        // Each file is read in parallel through PLINQ; without AsOrdered the
                        // results may come back in any order. A SourceReadingException from one
                        // file ends the whole enumeration, since PLINQ wraps it in an
                        // AggregateException.
                        var files = from file in commentaries.AsParallel()
                                    select ReadCommentaryInfo(file.FullName);
                        foreach (CommentaryInfo commentaryInformation in files)
                        {
                            // ReadCommentaryInfo returns null for files it deleted and for files
                            // whose ResourceInfo table has no row, and those are left out.
                            if (commentaryInformation != null)
                            {
                                foundCommentaries.Add(commentaryInformation);
                            }
                        }
                    }
                }
            }
            return foundCommentaries;
        }

        /// <summary>
        /// Get basic information about resource where possible
        /// </summary>
        /// <returns></returns>
        private static CommentaryInfo ReadCommentaryInfo(String filePath, bool upgradeIfOld = true)
        {
            // The path goes straight into the connection string here, while the other methods
            // build theirs through CreateConnectionString.
            string connectionString = "Data source=" + filePath;
            CommentaryInfo commentaryInformation = null;
            string sqlQuery = "SELECT Title,Code, Language, Copyright, Language, Version, ExProperties FROM ResourceInfo";
            try
            {
                using (SqlCeConnection dbConnection = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand ormCommand = new SqlCeCommand(sqlQuery, dbConnection);
                    dbConnection.Open();
                    using (SqlCeDataReader dataObjectReader = ormCommand.ExecuteReader())
                    {
                        // Only the first row of ResourceInfo is read; SaveCommentaryInfo keeps the
                        // table at one row by deleting before it inserts. An empty table leaves
                        // the result null.
                        if (dataObjectReader.Read())
                        {
                            // The path given to the constructor becomes SourcePath, which every
                            // later comment call on this object uses to reach the same file.
                            commentaryInformation = new CommentaryInfo(filePath);
                            commentaryInformation.Title = SqlCeDataManagerSupport.GetString(dataObjectReader, "Title");
                            commentaryInformation.Code = SqlCeDataManagerSupport.GetString(dataObjectReader, "Code");
                            commentaryInformation.Copyright = SqlCeDataManagerSupport.GetString(dataObjectReader, "Copyright");
                            commentaryInformation.Language = SqlCeDataManagerSupport.GetString(dataObjectReader, "Language");
                            commentaryInformation.Version = SqlCeDataManagerSupport.GetVersion(dataObjectReader, "Version");
                            // ExProperties holds the extended properties as one string that the
                            // collection parses back into entries.
                            commentaryInformation.ExtendedProperties.ParsePropertyString(SqlCeDataManagerSupport.GetString(dataObjectReader, "ExProperties"));
                            // Fix data
                            if (commentaryInformation.Language == null)
                            {
                                // A missing language becomes an empty string, so callers can
                                // compare or display it without a null check.
                                commentaryInformation.Language = String.Empty;
                            }
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException ex)
            {
                // On the first attempt the file is upgraded and read again with upgradeIfOld
                // false; if the upgraded file still has a bad format, the second call throws
                // instead of upgrading again.
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(filePath);                    
                    return ReadCommentaryInfo(filePath, false);
                }
                else
                {
                    throw new SourceReadingException(Properties.Resources.CouldNotReadCommentaryInformationError, ex);
                }
            }
            catch (SqlCeException ex)
            {
                Int32 exCode = ex.ErrorCode;
                // Only an error with exactly this code makes the file count as not being a
                // commentary; it is then removed from disk and null is returned so the scan skips
                // it.
                if (exCode == -2147467259)
                {
                    File.Delete(filePath); // not a commentary
                    return null;
                }
                else
                {
                    // Every other engine error is wrapped in SourceReadingException with the
                    // original as inner exception.
                    throw new SourceReadingException(Properties.Resources.CouldNotReadCommentaryInformationError, ex);
                }
            }
            return commentaryInformation;
        }

        /// <summary>
        /// Save commentary information
        /// </summary>
        /// <param name="commentaryInformation"></param>
        /// <returns></returns>
        internal static CommentaryInfo SaveCommentaryInfo(CommentaryInfo commentaryInformation, bool upgradeIfOld = true)
        {
            // The null check comes first because SourcePath is read from the object on the next
            // line.
            if (commentaryInformation == null)
            {
                throw new ArgumentNullException("commentaryInformation");
            }
            // When the file is missing, its folder and a new database with the three tables are
            // created, so the first save of a new commentary needs no separate setup.
            DoesDbExist(commentaryInformation.SourcePath);

            /// Do data insert            
            try
            {
                // Complete is called only after both statements have run; an exception before it
                // disposes the scope without completing it, so the delete and the insert are meant
                // to succeed or fail together.
                using (TransactionScope transaction = new TransactionScope())
                {
                    string connectionString = SqlCeDataManagerSupport.CreateConnectionString(commentaryInformation.SourcePath);
                    using (SqlCeConnection dbConnection = new SqlCeConnection(connectionString))
                    {
                        /// First let's delete all existing info
                        string sqlCommandString = "DELETE ResourceInfo";
                        SqlCeCommand dataCommand = new SqlCeCommand(sqlCommandString, dbConnection);
                        dbConnection.Open();
                        dataCommand.ExecuteNonQuery();
                        dataCommand.CommandText = @"INSERT INTO ResourceInfo (Title, Code, Copyright, Language, Version, ExProperties) VALUES ( @Title, @Code, @Copyright, @Language, @Version,@ExProperties)";
                        // The DELETE used no parameters, so clearing here only makes sure the
                        // INSERT starts with an empty parameter list.
                        dataCommand.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@Title", commentaryInformation.Title);
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@Code", commentaryInformation.Code);
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@Copyright", commentaryInformation.Copyright);
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@Language", commentaryInformation.Language);
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@Version", commentaryInformation.Version);
                        // Description and ResType are not written here; ResType takes its table
                        // default 'Commentary'.
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@ExProperties", commentaryInformation.ExtendedProperties);
                        dataCommand.ExecuteNonQuery();

                        dbConnection.Close();
                        transaction.Complete();
                    }
                    return commentaryInformation;
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                // After one upgrade and retry, a second format failure falls through and the
                // method returns null instead of throwing.
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(commentaryInformation.SourcePath);
                    return SaveCommentaryInfo(commentaryInformation, false);
                }
            }
            // Reached only when the retry after an upgrade has already failed with the same format
            // error.
            return null;
        }

        /// <summary>
        /// Delete source file
        /// </summary>
        /// <param name="name">Could be simple name (no folder) or full path</param>
        internal static void DeleteSourceFile(Collection<string> searchPathes, String name)
        {
            // With no search paths, a rooted name is deleted directly and any failure, such as a
            // locked file, is ignored. A name that is not rooted with null search paths does
            // nothing.
            if ((searchPathes == null) && Path.IsPathRooted(name))
            {
                try
                {
                    File.Delete(name);
                }
                catch { }
            }
            else
            {
                if (searchPathes != null)
                {
                    foreach (string searchPath in searchPathes)
                    {
                        DirectoryInfo commentaryFolder = new DirectoryInfo(searchPath);
                        if (commentaryFolder.Exists)
                        {
                            // The name is turned into a search pattern by adding .cm, for example
                            // "KJVC" becomes "KJVC.cm", and every subfolder is searched.
                            FileInfo[] commentaries = commentaryFolder.GetFiles(String.Format("{0}.cm",name), SearchOption.AllDirectories);
                            foreach (FileInfo fileInfo in commentaries)
                            {
                                // Because the name is used as a pattern, wildcard characters in it
                                // could match other files; this exact, case-insensitive comparison
                                // keeps only files named name plus .cm.
                                if (Path.GetFileName(fileInfo.FullName).Equals(string.Format("{0}.cm",name), StringComparison.OrdinalIgnoreCase))
                                {
                                    try
                                    {
                                        // Delete failures are swallowed, so one locked copy does
                                        // not stop the others from being removed.
                                        File.Delete(fileInfo.FullName);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }
        }
        #region Notes

        /// <summary>
        /// Get comments for concrete verse
        /// </summary>
        /// <param name="commentLocation"></param>
        /// <returns></returns>
        internal static Collection<Comment> GetCommentFor(String sourcePath, VerseNumber commentLocation, bool upgradeIfOld = true)
        {
            // Book and chapter are always bound as parameters; only the verse is optional.
            if (commentLocation == null)
            {
                throw new ArgumentNullException("commentLocation");
            }

            String selectQuery;
            Collection<Comment> comments = new Collection<Comment>();
            String connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            // With a verse, a range matches when its start is at or before the verse and its end
            // at or after it, comparing book, then chapter, then verse. For Book 5, Chapter 3,
            // Verse 7, the range 5:3:2 to 5:4:1 matches, since 2 is at most 7 and chapter 4 is
            // after 3, while 5:3:8 to 5:3:10 does not, since 8 is greater than 7. A null start or
            // end verse counts as covering the whole chapter.
            if (commentLocation.Verse != null)
            {
                selectQuery = @"SELECT cl.FromBook, cl.FromChapter, cl.FromVerse, cl.ToBook, cl.ToChapter, cl.ToVerse, cl.CommentId, c.Text, c.Header " +
                                              @"FROM CommentLocation cl " +
                                              @"JOIN Comment c ON cl.CommentId = c.CommentId " +
                                              @"WHERE (cl.FromBook < @Book OR (cl.FromBook = @Book AND (cl.FromChapter < @Chapter OR " +
                                              @"(cl.FromChapter = @Chapter AND (cl.FromVerse <= @Verse OR cl.FromVerse IS NULL))))) AND " +
                                              @"(cl.ToBook > @Book OR (cl.ToBook = @Book AND (cl.ToChapter > @Chapter OR " +
                                              @"(cl.ToChapter = @Chapter AND (cl.ToVerse >= @Verse OR cl.ToVerse IS NULL))))) " +
                                              @"ORDER BY cl.FromBook, cl.FromChapter, cl.FromVerse, cl.CommentId";
            }
            else
            {
                // Without a verse, only books and chapters are compared, so any range that touches
                // the chapter matches. For Chapter 3 of Book 5, a range 5:2:10 to 5:3:1 matches,
                // as does 5:3:20 to 5:5:4.
                selectQuery = @"SELECT cl.FromBook, cl.FromChapter, cl.FromVerse, cl.ToBook, cl.ToChapter, cl.ToVerse, cl.CommentId, c.Text, c.Header " +
                                              @"FROM CommentLocation cl " +
                                              @"JOIN Comment c ON cl.CommentId = c.CommentId " +
                                              @"WHERE (cl.FromBook < @Book OR (cl.FromBook = @Book AND cl.FromChapter <= @Chapter)) AND " +
                                              @"(cl.ToBook > @Book OR (cl.ToBook = @Book AND cl.ToChapter >= @Chapter)) " +
                                              @"ORDER BY cl.FromBook, cl.FromChapter, cl.FromVerse, cl.CommentId";
            }

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand sqlCommand = new SqlCeCommand(selectQuery, connection);
                    SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@Book", commentLocation.Book);
                    SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@Chapter", commentLocation.Chapter);
                    // The chapter-only query has no @Verse placeholder, so the parameter is added
                    // only when the verse query is used.
                    if (commentLocation.Verse != null)
                    {
                        SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@Verse", commentLocation.Verse);
                    }
                    connection.Open();
                    using (SqlCeDataReader databaseReader = sqlCommand.ExecuteReader())
                    {
                        Comment comment = null;
                        // A new Comment starts at the first row of each CommentId; the rows of one
                        // comment need not be adjacent, as they are ordered by location.
                        while (databaseReader.Read())
                        {
                            Guid newId = SqlCeDataManagerSupport.GetGuid(databaseReader, "CommentId");
                            // A linear search over the comments found so far; one comment can
                            // return several rows when more than one of its ranges holds the
                            // verse.
                            comment = comments.FirstOrDefault(c => c.CommentId == newId);
                            if (comment == null)
                            {
                                comment = new Comment();
                                comment.CommentId = newId;
                                comments.Add(comment);
                                // Text and title come from the first row seen for that comment;
                                // its later rows repeat them through the join and are not read
                                // again.
                                comment.CommentText = SqlCeDataManagerSupport.GetString(databaseReader, "Text");
                                comment.CommentTitle = SqlCeDataManagerSupport.GetString(databaseReader, "Header");
                                comment.Location = new VerseRangeCollection();
                            }

                            VerseNumber verseFrom = new VerseNumber(SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "FromBook"),
                                                                    SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "FromChapter"),
                                                                    SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "FromVerse"));
                            VerseNumber verseTo = new VerseNumber(SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "ToBook"),
                                                                    SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "ToChapter"),
                                                                    SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "ToVerse"));
                            // These matching ranges fill Location only for the moment, since the
                            // loop below replaces each Location with the complete list.
                            comment.Location.Add(new VerseRange(verseFrom, verseTo));
                        }
                    }
                    // The query gives only the ranges that hold the verse. Each comment gets all
                    // its ranges, so an update of a shown comment keeps the others.
                    foreach (Comment foundComment in comments)
                    {
                        // ReadCommentLocation reuses this open connection, so the loop has to run
                        // before Close. For a comment with ranges 1:1 to 1:3 and 2:5 to 2:6, a
                        // query on 1:2 finds only the first, and this step adds the second back.
                        foundComment.Location = ReadCommentLocation(connection, foundComment.CommentId);
                    }
                    connection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                // A second format failure after the upgrade makes the method return null instead
                // of an empty collection.
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(sourcePath);
                    return GetCommentFor(sourcePath, commentLocation, false);
                }
                return null;
            }
            // An empty collection means no comment covers the location.
            return comments;
        }

        /// <summary>
        /// Reads every range of one comment.
        /// </summary>
        private static VerseRangeCollection ReadCommentLocation(SqlCeConnection connection, Guid commentId)
        {
            // Ranges are returned in whatever order the table gives them, since the query has no
            // ORDER BY.
            VerseRangeCollection location = new VerseRangeCollection();
            // Unlike the verse query, this one has no join and no location filter, so every range
            // stored for the comment is read.
            SqlCeCommand sqlCommand = new SqlCeCommand("SELECT FromBook, FromChapter, FromVerse, ToBook, ToChapter, ToVerse FROM CommentLocation WHERE CommentId = @CommentId", connection);
            SqlCeDataManagerSupport.AddSqlParameter(sqlCommand, "@CommentId", commentId);
            using (SqlCeDataReader databaseReader = sqlCommand.ExecuteReader())
            {
                while (databaseReader.Read())
                {
                    location.Add(new VerseRange(new VerseNumber(SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "FromBook"),
                                                                SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "FromChapter"),
                                                                SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "FromVerse")),
                                                new VerseNumber(SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "ToBook"),
                                                                SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "ToChapter"),
                                                                SqlCeDataManagerSupport.GetNullableInt32(databaseReader, "ToVerse"))));
                }
            }
            return location;
        }

        /// <summary>
        /// Add or update comment
        /// </summary>
        /// <param name="comment"></param>
        internal static void AddOrUpdateComment(String sourcePath, Comment comment, bool upgradeIfOld = true)
        {
            // The checks run before any database work, so a comment with no range or no text
            // leaves the file untouched.
            if ((comment.Location == null) || (comment.Location.Count == 0))
            {
                throw new ArgumentException(Properties.Resources.CommentLocationNotDefinedError);
            }
            if (String.IsNullOrEmpty(comment.CommentText))
            {
                throw new ArgumentException(Properties.Resources.CommentTextNotDefinedError);
            }
            try
            {
                string connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
                using (TransactionScope addWordScope = new TransactionScope())
                {
                    using (SqlCeConnection dbConnection = new SqlCeConnection(connectionString))
                    {
                        SqlCeCommand dataCommand = new SqlCeCommand();
                        dataCommand.Connection = dbConnection;
                        dbConnection.Open();
                        
                        // Check if we are updating existing comment
                        if (comment.CommentId == Guid.Empty)
                        {
                            comment.CommentId = Guid.NewGuid();
                        }
                        else
                        {
                            // An update removes the old rows and inserts them again under the same
                            // id, so ranges dropped from Location disappear from the file instead
                            // of lingering.
                            dataCommand.Parameters.Clear(); 
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@1", comment.CommentId);
                            // Locations are removed before the comment row, matching the order
                            // used in DeleteComment.
                            dataCommand.CommandText = "DELETE CommentLocation WHERE CommentId = @1";
                            dataCommand.ExecuteNonQuery();
                            dataCommand.CommandText = "DELETE Comment WHERE CommentId = @1";
                            dataCommand.ExecuteNonQuery();
                        }
                            
                        dataCommand.CommandText = @"INSERT INTO Comment (CommentId, Text, Header) VALUES ( @1, @2, @3)";
                        dataCommand.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@1", comment.CommentId);
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@2", comment.CommentText);
                        // A null or empty title is stored as an empty string.
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@3", String.IsNullOrEmpty(comment.CommentTitle) ? "" : comment.CommentTitle);
                        dataCommand.ExecuteNonQuery();

                        // The command text is set once outside the loop; only the parameters
                        // change for each range, and one row is inserted per range.
                        dataCommand.CommandText = @"INSERT INTO CommentLocation (FromBook, FromChapter, FromVerse, ToBook, ToChapter, ToVerse, CommentId) VALUES ( @1, @2, @3, @4, @5, @6, @7)";
                        foreach (VerseRange verseRange in comment.Location)
                        {
                            dataCommand.Parameters.Clear();
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@1", verseRange.VerseFrom.Book);
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@2", verseRange.VerseFrom.Chapter);
                            // A null verse is passed on as given, which the nullable FromVerse and
                            // ToVerse columns accept and the queries read as a whole-chapter edge.
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@3", verseRange.VerseFrom.Verse);
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@4", verseRange.VerseTo.Book);
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@5", verseRange.VerseTo.Chapter);
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@6", verseRange.VerseTo.Verse);
                            SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@7", comment.CommentId);
                            dataCommand.ExecuteNonQuery();
                        }

                        dbConnection.Close();
                    }
                    // Complete follows every insert; an exception earlier disposes the scope
                    // without completing it.
                    addWordScope.Complete();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(sourcePath);
                    // The retry uses upgradeIfOld false, and a second format failure is caught and
                    // ends the call with no exception and nothing written.
                    AddOrUpdateComment(sourcePath, comment, false);
                }
            }
        }

        /// <summary>
        /// Delete comment
        /// </summary>
        /// <param name="commentId"></param>
        internal static void DeleteComment(String sourcePath, Guid commentId, bool upgradeIfOld = true)
        {
            // Guid.Empty is rejected, since AddOrUpdateComment never stores a comment with that
            // id.
            if (commentId == Guid.Empty)
            {
                throw new ArgumentNullException("commentId");
            }

            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            try
            {
                using (TransactionScope addWordScope = new TransactionScope())
                {
                    using (SqlCeConnection dbConnection = new SqlCeConnection(connectionString))
                    {
                        SqlCeCommand dataCommand = new SqlCeCommand();
                        dataCommand.Connection = dbConnection;
                        dbConnection.Open();
                        dataCommand.Parameters.Clear();
                        SqlCeDataManagerSupport.AddSqlParameter(dataCommand, "@1", commentId);
                        // An id that is not in the file makes both deletes affect no rows, with no
                        // error.
                        dataCommand.CommandText = "DELETE CommentLocation WHERE CommentId = @1";
                        dataCommand.ExecuteNonQuery();
                        dataCommand.CommandText = "DELETE Comment WHERE CommentId = @1";
                        dataCommand.ExecuteNonQuery();

                        dbConnection.Close();
                    }
                    addWordScope.Complete();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(sourcePath);
                    // A second format failure after the upgrade is caught and ends the call
                    // without deleting.
                    DeleteComment(sourcePath, commentId, false);
                }
            }
        }
        #endregion

        #region Internal supporting functions

        /// <summary>
        /// Check if database exists 
        /// </summary>
        private static string DoesDbExist(String sourcePath)
        {
            if (String.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }
            // Only when the file is missing are its folder and a new database created;
            // CreateDirectory does nothing when the folder already exists.
            if (!File.Exists(sourcePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));
                CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(sourcePath));
            }
            return SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
        }

        /// <summary>
        /// Create new commentary database
        /// </summary>
        /// <param name="connectionString">String to use when connecting to database</param>
        private static void CreateNewDatabase(String connectionString)
        {
            // The engine creates an empty database file at the path in the connection string, and
            // the three table scripts are then run on it.
            SqlCeEngine databaseEngine = new SqlCeEngine(connectionString);
            databaseEngine.CreateDatabase();
            Collection<String> sql = new Collection<string>();
            // ResourceInfo has no key and is expected to hold a single row, which
            // SaveCommentaryInfo maintains by deleting before inserting.
            sql.Add(@"CREATE TABLE [ResourceInfo] 
(
  [Title] nvarchar(500) NULL  
, [Code] nvarchar(100) NULL
, [Description] nvarchar(4000) NULL

, [Copyright] nvarchar(4000) NULL  
, [Language] nvarchar(20) NULL
, [Version] nvarchar(24) NULL  
, [ExProperties] nvarchar(4000) NULL    
, [ResType] nvarchar(100) NOT NULL DEFAULT 'Commentary'
);");
            sql.Add(@"CREATE TABLE [Comment] 
(
  [CommentId] uniqueidentifier  NULL  
, [Text] ntext NULL  
, [Header] ntext NULL  
);");
            // Book columns are required while chapter and verse may be null, which the queries in
            // GetCommentFor treat as a range edge that covers the whole chapter.
            sql.Add(@"CREATE TABLE [CommentLocation] 
(
  [CommentId] uniqueidentifier NULL  
, [FromBook] int NOT NULL  
, [FromChapter] int NULL  
, [FromVerse] int NULL  
, [ToBook] int NOT NULL  
, [ToChapter] int NULL  
, [ToVerse] int NULL  
);");

        try
        {
            // The table scripts run through the shared helper with this connection string and the
            // collection of statements.
            SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, sql);
        }
        catch (Exception ex)
        {
            // Any failure while creating the tables is wrapped in SourceReadingException; a
            // failure inside CreateDatabase itself is not wrapped, as it happens before this try.
            throw new SourceReadingException("Commentary source creation error", ex);
        }
    }
    #endregion

    }
}
