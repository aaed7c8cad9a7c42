/*
 * Reads and writes book files, each a SQL Server Compact database with three tables, through
 * static methods. Every method that touches a database opens its own connection and closes it
 * before returning. Discovery opens every *.bk file below the search paths and builds a BookInfo
 * from its ResourceInfo row. Chapters are then loaded into that BookInfo, and each chapter's texts
 * are read separately on request. Saves go through DoesDbExist first, so writing to a missing path
 * creates the file with empty tables, and each save and each chapter delete runs its statements
 * inside one TransactionScope. Search picks rows with LIKE, keeps those a regex confirms, and
 * attaches each hit to a chapter already loaded in the searched BookInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;
using Bible.Common.Data;
using Bible.Data.Common;
using Source.BookData.Properties;

namespace Source.BookData.Data
{
    /// <summary>
    /// Static data access for book files (*.bk). Each file is a SQL Server Compact database with
    /// ResourceInfo, BookChapter and ChapterText tables. SequenceNo is the 0-based position of a
    /// chapter in its book and of a text in its chapter.
    /// </summary>
    internal static class BookManager
    {
        /// <summary>
        /// Finds *.bk files in each search path and its subfolders and reads their ResourceInfo.
        /// </summary>
        internal static Collection<BookInfo> FindAvailableBooks(Collection<string> searchPaths)
        {
            Collection<BookInfo> foundBooks = new Collection<BookInfo>();
            // A null list gives an empty collection, and a search path whose folder does not exist
            // is skipped without error.
            if (searchPaths != null)
            {
                foreach (string searchPath in searchPaths)
                {
                    DirectoryInfo booksFolder = new DirectoryInfo(searchPath);
                    if (booksFolder.Exists)
                    {
                        // PLINQ reads the files in parallel, so the books arrive in no fixed
                        // order. An exception from ReadBookInfo surfaces as an AggregateException
                        // when the foreach below enumerates the query, and that ends the whole
                        // scan.
                        var books = from file in booksFolder.GetFiles("*.bk", SearchOption.AllDirectories).AsParallel()
                                    select ReadBookInfo(file.FullName);
                        foreach (BookInfo bookInfo in books)
                        {
                            // Null covers files deleted as not a book and files with no
                            // ResourceInfo row.
                            if (bookInfo != null)
                            {
                                foundBooks.Add(bookInfo);
                            }
                        }
                    }
                }
            }
            return foundBooks;
        }

        /// <summary>
        /// Returns a BookInfo filled from the first ResourceInfo row, or null when the table is
        /// empty or the file was removed. Any other SqlCeException becomes a
        /// SourceReadingException, and exceptions of other types pass through unwrapped.
        /// </summary>
        private static BookInfo ReadBookInfo(string filePath)
        {
            BookInfo bookInfo = null;
            string sqlQuery = "SELECT Title, Subtitle, Code, Authors, Publisher, PublishedDate, Copyright, Language, Version, DisplayPath, ExProperties FROM ResourceInfo";
            try
            {
                // The connection is disposed as an exception leaves this using block, before the
                // catch below deletes the file.
                using (SqlCeConnection dbConnection = new SqlCeConnection(SqlCeDataManagerSupport.CreateConnectionString(filePath)))
                {
                    SqlCeCommand ormCommand = new SqlCeCommand(sqlQuery, dbConnection);
                    dbConnection.Open();
                    using (SqlCeDataReader reader = ormCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            bookInfo = new BookInfo(filePath);
                            bookInfo.Title = reader.GetString("Title");
                            bookInfo.Subtitle = reader.GetString("Subtitle");
                            bookInfo.Code = reader.GetString("Code");
                            bookInfo.Authors = reader.GetString("Authors");
                            bookInfo.Publisher = reader.GetString("Publisher");
                            bookInfo.PublishedDate = reader.GetString("PublishedDate");
                            bookInfo.Copyright = reader.GetString("Copyright");
                            // Language is the only column coerced here, so a NULL Language gives
                            // an empty string while the other text columns may stay null.
                            bookInfo.Language = reader.GetString("Language") ?? String.Empty;
                            bookInfo.Version = reader.GetVersion("Version");
                            bookInfo.DisplayPath = reader.GetString("DisplayPath");
                            bookInfo.ExtendedProperties.ParsePropertyString(reader.GetString("ExProperties"));
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                // As for commentaries and dictionaries: only this code means "not a book".
                if (ex.ErrorCode == -2147467259)
                {
                    // Once the file is deleted, a later FindAvailableBooks no longer meets it.
                    File.Delete(filePath);
                    return null;
                }
                throw new SourceReadingException("Book information reading error", ex);
            }
            return bookInfo;
        }

        /// <summary>
        /// Creates the file when missing, then replaces its one ResourceInfo row.
        /// </summary>
        internal static void SaveBookInfo(BookInfo bookInfo)
        {
            if (bookInfo == null)
            {
                throw new ArgumentNullException("bookInfo");
            }
            // This is called before the transaction opens, so a missing file is created with its
            // tables even if the row writes below fail.
            string connectionString = DoesDbExist(bookInfo.SourcePath);

            using (TransactionScope transaction = new TransactionScope())
            {
                using (SqlCeConnection dbConnection = new SqlCeConnection(connectionString))
                {
                    // Deleting every row first keeps the table to the one row that ReadBookInfo
                    // reads. The delete and the insert commit together only when Complete is
                    // reached, and an exception before that rolls both back.
                    SqlCeCommand dataCommand = new SqlCeCommand("DELETE ResourceInfo", dbConnection);
                    dbConnection.Open();
                    dataCommand.ExecuteNonQuery();
                    dataCommand.CommandText = @"INSERT INTO ResourceInfo (Title, Subtitle, Code, Authors, Publisher, PublishedDate, Copyright, Language, Version, DisplayPath, ExProperties) VALUES (@Title, @Subtitle, @Code, @Authors, @Publisher, @PublishedDate, @Copyright, @Language, @Version, @DisplayPath, @ExProperties)";
                    dataCommand.AddSqlParameter("@Title", bookInfo.Title);
                    dataCommand.AddSqlParameter("@Subtitle", bookInfo.Subtitle);
                    dataCommand.AddSqlParameter("@Code", bookInfo.Code);
                    dataCommand.AddSqlParameter("@Authors", bookInfo.Authors);
                    dataCommand.AddSqlParameter("@Publisher", bookInfo.Publisher);
                    dataCommand.AddSqlParameter("@PublishedDate", bookInfo.PublishedDate);
                    dataCommand.AddSqlParameter("@Copyright", bookInfo.Copyright);
                    dataCommand.AddSqlParameter("@Language", bookInfo.Language);
                    dataCommand.AddSqlParameter("@Version", bookInfo.Version);
                    dataCommand.AddSqlParameter("@DisplayPath", bookInfo.DisplayPath);
                    dataCommand.AddSqlParameter("@ExProperties", bookInfo.ExtendedProperties);
                    dataCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
                transaction.Complete();
            }
        }

        /// <summary>
        /// Adds the book's chapters to book.Chapters in SequenceNo order. Their texts load later.
        /// </summary>
        internal static void GetAllChapters(BookInfo book)
        {
            // Chapters are appended to whatever book.Chapters already holds, so the collection
            // should be empty when this is called. Any failure, including a missing file, becomes
            // a SourceReadingException.
            string sqlQuery = "SELECT ChapterId, SequenceNo, Title, Subtitle, Summary, Authors, StartingPageNo FROM BookChapter ORDER BY SequenceNo";
            try
            {
                using (SqlCeConnection dbConnection = new SqlCeConnection(SqlCeDataManagerSupport.CreateConnectionString(book.SourcePath)))
                {
                    SqlCeCommand dataCommand = new SqlCeCommand(sqlQuery, dbConnection);
                    dbConnection.Open();
                    using (SqlCeDataReader reader = dataCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            book.Chapters.Add(new BookChapter(reader.GetGuid("ChapterId"))
                            {
                                SequenceNo = reader.GetInt32("SequenceNo"),
                                Title = reader.GetString("Title"),
                                Subtitle = reader.GetString("Subtitle"),
                                ChapterSummary = reader.GetString("Summary"),
                                ChapterAuthors = reader.GetString("Authors"),
                                StartingPageNo = reader.GetInt32("StartingPageNo")
                            });
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (Exception ex)
            {
                throw new SourceReadingException(Resources.CouldNotReadBookChaptersError, ex);
            }
        }

        /// <summary>
        /// Reads the texts of a chapter in SequenceNo order. A chapter not saved yet (empty Id)
        /// has none.
        /// </summary>
        internal static ChapterTextCollection ReadChapterSections(BookChapter chapter)
        {
            // The collection is bound to the chapter before any row is read, so the early return
            // for an unsaved chapter still gives an empty collection for that chapter.
            ChapterTextCollection chapterTexts = new ChapterTextCollection(chapter);
            if (chapter.Id == Guid.Empty)
            {
                return chapterTexts;
            }

            // Parameter @1 carries the chapter's Guid. An Id with no stored rows gives an empty
            // collection.
            string sqlQuery = "SELECT TextId, SequenceNo, TextType, Text, Data, DataName FROM ChapterText WHERE ChapterId = @1 ORDER BY SequenceNo";
            try
            {
                using (SqlCeConnection dbConnection = new SqlCeConnection(SqlCeDataManagerSupport.CreateConnectionString(chapter.ParentBook.SourcePath)))
                {
                    SqlCeCommand dataCommand = new SqlCeCommand(sqlQuery, dbConnection);
                    dataCommand.AddSqlParameter("@1", chapter.Id);
                    dbConnection.Open();
                    using (SqlCeDataReader reader = dataCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            chapterTexts.Add(ReadChapterText(reader));
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (Exception ex)
            {
                throw new SourceReadingException(Resources.CouldNotReadBookChapterSectionsError, ex);
            }
            return chapterTexts;
        }

        /// <summary>
        /// This reads the columns shared by ReadChapterSections and Search, so both SELECTs must
        /// name TextId, SequenceNo, TextType, Text, Data and DataName. ChapterId is not read here,
        /// and Search reads it separately. The TextType cast accepts any stored int, even one with
        /// no named BookTextType member.
        /// </summary>
        private static ChapterText ReadChapterText(SqlCeDataReader reader)
        {
            return new ChapterText(reader.GetGuid("TextId"))
            {
                SequenceNo = reader.GetInt32("SequenceNo"),
                Type = (BookTextType)reader.GetInt32("TextType"),
                Text = reader.GetString("Text"),
                Data = reader.GetData("Data"),
                DataName = reader.GetString("DataName")
            };
        }

        /// <summary>
        /// Replaces the chapter row and all its text rows. A new chapter or text gets an Id; the
        /// chapter is numbered by its place in the book and the texts by their place in TextItems.
        /// </summary>
        internal static void SaveBookChapter(BookChapter chapter)
        {
            BookInfo book = chapter.ParentBook;
            // Read before a new Id is given: an unsaved chapter keeps the texts added to it.
            ChapterTextCollection chapterTexts = chapter.TextItems;
            // From here on the file exists, created empty if it was missing, before any Id is
            // assigned.
            string connectionString = DoesDbExist(book.SourcePath);
            // A chapter is new when its Id is empty. Its first save gives it a Guid kept in the
            // object, so the next save replaces the same rows.
            if (chapter.Id == Guid.Empty)
            {
                chapter.Id = Guid.NewGuid();
            }
            // SequenceNo follows the in-memory order: with chapters A, B and C, saving C writes 2.
            // Other chapters keep their stored numbers until they are saved themselves, and a
            // chapter missing from book.Chapters gets -1.
            chapter.SequenceNo = book.Chapters.IndexOf(chapter);

            using (TransactionScope transaction = new TransactionScope())
            {
                using (SqlCeConnection dbConnection = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand dataCommand = new SqlCeCommand();
                    dataCommand.Connection = dbConnection;
                    dbConnection.Open();
                    // @1 is added once and serves both deletes and, as ChapterId, the chapter
                    // insert. Deleting first lets one path handle both new and existing chapters.
                    dataCommand.AddSqlParameter("@1", chapter.Id);
                    dataCommand.CommandText = "DELETE ChapterText WHERE ChapterId = @1";
                    dataCommand.ExecuteNonQuery();
                    dataCommand.CommandText = "DELETE BookChapter WHERE ChapterId = @1";
                    dataCommand.ExecuteNonQuery();

                    dataCommand.CommandText = @"INSERT INTO BookChapter (ChapterId, SequenceNo, Title, Subtitle, Summary, Authors, StartingPageNo) VALUES (@1, @2, @3, @4, @5, @6, @7)";
                    dataCommand.AddSqlParameter("@2", chapter.SequenceNo);
                    dataCommand.AddSqlParameter("@3", chapter.Title);
                    dataCommand.AddSqlParameter("@4", chapter.Subtitle);
                    dataCommand.AddSqlParameter("@5", chapter.ChapterSummary);
                    dataCommand.AddSqlParameter("@6", chapter.ChapterAuthors);
                    dataCommand.AddSqlParameter("@7", chapter.StartingPageNo);
                    dataCommand.ExecuteNonQuery();

                    // The names @1 to @7 are reused with new meanings for the text insert. The
                    // loop therefore clears the parameters on each pass, since otherwise the same
                    // names would be added again.
                    dataCommand.CommandText = @"INSERT INTO ChapterText (TextId, ChapterId, SequenceNo, TextType, Text, Data, DataName) VALUES (@1, @2, @3, @4, @5, @6, @7)";
                    for (int i = 0; i < chapterTexts.Count; i++)
                    {
                        ChapterText chapterText = chapterTexts[i];
                        if (chapterText.Id == Guid.Empty)
                        {
                            chapterText.Id = Guid.NewGuid();
                        }
                        // Texts are renumbered 0..n-1 from their collection order, so removals
                        // leave no gaps: texts stored at 0, 2 and 5 are written back as 0, 1 and
                        // 2.
                        chapterText.SequenceNo = i;
                        dataCommand.Parameters.Clear();
                        dataCommand.AddSqlParameter("@1", chapterText.Id);
                        dataCommand.AddSqlParameter("@2", chapter.Id);
                        dataCommand.AddSqlParameter("@3", chapterText.SequenceNo);
                        dataCommand.AddSqlParameter("@4", (int)chapterText.Type);
                        dataCommand.AddSqlParameter("@5", chapterText.Text);
                        dataCommand.AddSqlParameter("@6", chapterText.Data);
                        dataCommand.AddSqlParameter("@7", chapterText.DataName);
                        dataCommand.ExecuteNonQuery();
                    }
                    dbConnection.Close();
                }
                // Only reaching Complete commits the work. An exception in any insert discards the
                // deletes too, so the stored chapter stays as it was.
                transaction.Complete();
            }
        }

        /// <summary>
        /// Deletes the chapter and its texts; the chapters after it move up one place.
        /// </summary>
        internal static void DeleteBookChapter(string sourcePath, Guid chapterId)
        {
            using (TransactionScope transaction = new TransactionScope())
            {
                using (SqlCeConnection dbConnection = new SqlCeConnection(SqlCeDataManagerSupport.CreateConnectionString(sourcePath)))
                {
                    SqlCeCommand dataCommand = new SqlCeCommand();
                    dataCommand.Connection = dbConnection;
                    dbConnection.Open();
                    dataCommand.AddSqlParameter("@1", chapterId);
                    // The shift runs first because its subquery reads the deleted chapter's
                    // SequenceNo. With chapters 0, 1, 2 and 3, deleting chapter 1 turns 2 and 3
                    // into 1 and 2. An unknown Id gives a NULL subquery, which matches no row, and
                    // all three statements then change nothing.
                    dataCommand.CommandText = "UPDATE BookChapter SET SequenceNo = SequenceNo - 1 WHERE SequenceNo > (SELECT SequenceNo FROM BookChapter WHERE ChapterId = @1)";
                    dataCommand.ExecuteNonQuery();
                    dataCommand.CommandText = "DELETE ChapterText WHERE ChapterId = @1";
                    dataCommand.ExecuteNonQuery();
                    dataCommand.CommandText = "DELETE BookChapter WHERE ChapterId = @1";
                    dataCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
                transaction.Complete();
            }
        }

        /// <summary>
        /// Finds the texts holding any of the phrase's words (quoted words stay one phrase).
        /// * and % stand for any run of word characters (as the search panel highlights them), ? and
        /// _ for one character. SQL LIKE picks candidates
        /// ignoring case; a regex then keeps the matches, honouring case when asked. Each result
        /// hangs on the searched book's own chapter object.
        /// </summary>
        internal static Collection<ChapterText> Search(BookSearchParameters searchParameters)
        {
            Collection<ChapterText> foundTexts = new Collection<ChapterText>();
            try
            {
                // A FindWhat with no non-blank words returns an empty collection without opening
                // any book.
                string[] words = CsvOperation.ParseString(searchParameters.FindWhat)
                                             .Select(w => w.Trim()).Where(w => w.Length > 0).ToArray();
                if (words.Length == 0)
                {
                    return foundTexts;
                }

                // Each word becomes one alternative. For example, "lov*" escapes to "lov\*" and
                // becomes "lov[\w\d]*", and "b?d" becomes "b.d". Regex.Escape leaves % and _ as
                // they are, so they are replaced as written.
                string pattern = string.Join("|", words.Select(w => Regex.Escape(w).Replace(@"\*", @"[\w\d]*").Replace("%", @"[\w\d]*")
                                                                                   .Replace(@"\?", ".").Replace("_", ".")));
                Regex regEx = new Regex(pattern, searchParameters.CaseSensitiveSearch ? RegexOptions.None : RegexOptions.IgnoreCase);

                foreach (BookInfo book in searchParameters.BooksToSearch)
                {
                    // A fresh command is built for each book, because its parameters are numbered
                    // @0, @1 and so on for that book's query alone.
                    SqlCeCommand searchCommand = new SqlCeCommand();
                    StringBuilder sql = new StringBuilder("SELECT t.TextId, t.ChapterId, t.SequenceNo, t.TextType, t.Text, t.Data, t.DataName " +
                                                          "FROM ChapterText t JOIN BookChapter c ON t.ChapterId = c.ChapterId WHERE (");
                    for (int i = 0; i < words.Length; i++)
                    {
                        sql.AppendFormat(i == 0 ? "t.Text LIKE @{0}" : " OR t.Text LIKE @{0}", i);
                        // For the words "faith" and "lov*" the filter reads "t.Text LIKE @0 OR
                        // t.Text LIKE @1", with the values "%faith%" and "%lov%%", so each word
                        // may match anywhere in the text.
                        searchCommand.AddSqlParameter("@" + i, "%" + words[i].Replace('*', '%').Replace('?', '_') + "%");
                    }
                    sql.Append(") ORDER BY c.SequenceNo, t.SequenceNo");

                    // Rows that also pass the regex are held here with their ChapterId. They are
                    // attached to chapters only after the connection has closed.
                    var rows = new List<KeyValuePair<Guid, ChapterText>>();
                    using (SqlCeConnection dbConnection = new SqlCeConnection(SqlCeDataManagerSupport.CreateConnectionString(book.SourcePath)))
                    {
                        searchCommand.Connection = dbConnection;
                        searchCommand.CommandText = sql.ToString();
                        dbConnection.Open();
                        using (SqlCeDataReader reader = searchCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ChapterText chapterText = ReadChapterText(reader);
                                // LIKE never matches a NULL Text, so every row that reaches this
                                // point has text for the regex to test.
                                if (regEx.IsMatch(chapterText.Text))
                                {
                                    rows.Add(new KeyValuePair<Guid, ChapterText>(reader.GetGuid("ChapterId"), chapterText));
                                }
                            }
                        }
                        dbConnection.Close();
                    }

                    foreach (var row in rows)
                    {
                        // The chapter comes from book.Chapters, so the chapters must be loaded
                        // first; a chapter not found there leaves ParentChapter null. Results
                        // follow the order of BooksToSearch, then chapter order, then text order.
                        row.Value.ParentChapter = book.Chapters.FirstOrDefault(c => c.Id == row.Key);
                        foundTexts.Add(row.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new SourceReadingException("Book search error", ex);
            }
            return foundTexts;
        }

        /// <summary>
        /// A rooted name with no search paths is deleted directly. Otherwise name is a book code:
        /// name.bk is deleted wherever it is found below the search paths. Failures are ignored.
        /// </summary>
        internal static void DeleteSourceFile(Collection<string> searchPaths, string name)
        {
            // A rooted name is taken as a path only when searchPaths is null. With search paths it
            // is still treated as a code, and a relative name with no search paths deletes
            // nothing.
            if ((searchPaths == null) && Path.IsPathRooted(name))
            {
                try
                {
                    File.Delete(name);
                }
                catch { }
            }
            else if (searchPaths != null)
            {
                string fileName = String.Format("{0}.bk", name);
                foreach (string searchPath in searchPaths)
                {
                    DirectoryInfo booksFolder = new DirectoryInfo(searchPath);
                    if (booksFolder.Exists)
                    {
                        // A * or ? in name would make the pattern match other files, so the
                        // exact-name check keeps only files named name.bk, in any letter case.
                        foreach (FileInfo fileInfo in booksFolder.GetFiles(fileName, SearchOption.AllDirectories))
                        {
                            if (fileInfo.Name.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    File.Delete(fileInfo.FullName);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the file (and its folder) with empty tables when it is missing; returns the
        /// connection string.
        /// </summary>
        private static string DoesDbExist(string sourcePath)
        {
            // A null path and an empty path both throw ArgumentNullException.
            if (String.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }
            string connectionString = SqlCeDataManagerSupport.CreateConnectionString(sourcePath);
            if (!File.Exists(sourcePath))
            {
                // CreateDirectory does nothing when the folder already exists, so here only the
                // missing file has to be made.
                Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));
                CreateNewDatabase(connectionString);
            }
            return connectionString;
        }

        private static void CreateNewDatabase(string connectionString)
        {
            // CreateDatabase runs outside the try below, so its errors reach the caller unwrapped.
            // Only errors from creating the tables become a SourceReadingException.
            SqlCeEngine databaseEngine = new SqlCeEngine(connectionString);
            databaseEngine.CreateDatabase();
            Collection<string> sql = new Collection<string>();
            // This class never reads or writes ResType, so rows inserted by SaveBookInfo take its
            // 'Book' default.
            sql.Add(@"CREATE TABLE [ResourceInfo] 
(
  [Title] nvarchar(500) NULL
, [Subtitle] nvarchar(500) NULL
, [Code] nvarchar(100) NULL
, [Authors] nvarchar(4000) NULL
, [Publisher] nvarchar(500) NULL
, [PublishedDate] nvarchar(100) NULL
, [Copyright] nvarchar(4000) NULL
, [Language] nvarchar(20) NULL
, [Version] nvarchar(24) NULL
, [DisplayPath] nvarchar(500) NULL
, [ExProperties] nvarchar(4000) NULL
, [ResType] nvarchar(100) NOT NULL DEFAULT 'Book'
);");
            // No table declares a key or an index, so each ChapterId and TextId stays on one row
            // only because SaveBookChapter deletes before it inserts.
            sql.Add(@"CREATE TABLE [BookChapter] 
(
  [ChapterId] uniqueidentifier NOT NULL
, [SequenceNo] int NOT NULL
, [Title] nvarchar(500) NULL
, [Subtitle] nvarchar(500) NULL
, [Summary] ntext NULL
, [Authors] nvarchar(4000) NULL
, [StartingPageNo] int NULL
);");
            sql.Add(@"CREATE TABLE [ChapterText] 
(
  [TextId] uniqueidentifier NOT NULL
, [ChapterId] uniqueidentifier NOT NULL
, [SequenceNo] int NOT NULL
, [TextType] int NOT NULL
, [Text] ntext NULL
, [Data] image NULL
, [DataName] nvarchar(500) NULL
);");
            try
            {
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, sql);
            }
            catch (Exception ex)
            {
                throw new SourceReadingException("Book source creation error", ex);
            }
        }
    }
}
