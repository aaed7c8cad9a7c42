/*
 * Stores and reads Bible text kept in SQL Server Compact database files with the .btx extension,
 * using four tables: ResourceInfo, BibleBook, BookGroup and BibleVerse. Each verse is stored as
 * one or more BibleVerse rows, one per TextPart. The readers rebuild VerseText objects by ordering
 * rows by Book, Chapter, Verse and Sequence, and they start a new VerseText whenever the verse
 * number changes; the writers number the parts of a verse with Sequence from 0 so that this order
 * survives a round trip. FindAvailableBibles and ReadBibleInfo discover and load bible headers,
 * upgrading or deleting files they cannot read, while SaveBibleInformation creates a missing
 * database through CreateNewDatabase before rewriting the header tables. The class holds no state;
 * database access goes through connection strings built from file paths by
 * SqlCeDataManagerSupport.CreateConnectionString.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;
using Source.BibleBookNamesData;
using Source.BibleData.Properties;
using Bible.Common.Data;
using Bible.Data.Common;

namespace Source.BibleData.Resource
{
    /// <summary>
    /// Bible source functions
    /// </summary>
    static class BibleManager
    {
        /// <summary>
        /// Reads Bible chapter.
        /// </summary>
        /// <param name="bible">The bible.</param>
        /// <param name="chapterCode">The chapter code</param>
        /// <returns>Ordered verse listing</returns>
        internal static Collection<VerseText> ReadChapter(
            BibleInfo bible,
            VerseNumber chapterCode)
        {
            // A missing bible or chapter code returns null, and so does any failed read. A chapter
            // with no rows gives an empty collection instead, so callers can tell "nothing there"
            // apart from "could not read".
            if (chapterCode == null || bible == null)
            {
                return null;
            }

            string bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(bible.SourcePath);
            Collection<VerseText> verseTexts = new Collection<VerseText>();
            // Only Book and Chapter are filtered here. The ordering keeps every part of a verse on
            // consecutive rows in Sequence order, and the grouping loop below depends on that.
            string commandString = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence" +
                    " FROM BibleVerse WHERE Book=@Book AND Chapter=@Chapter " +
                        " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    SqlCeCommand command = new SqlCeCommand(commandString, connection);
                    // The parameter names must match the @Book and @Chapter placeholders in the
                    // query text.
                    command.AddSqlParameter("@Book", chapterCode.Book);
                    command.AddSqlParameter("@Chapter", chapterCode.Chapter);

                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        VerseText current = null;
                        // lastNumber starts as a parameterless VerseNumber and afterwards holds
                        // the number of the verse being filled; current is the VerseText that
                        // receives the parts.
                        VerseNumber lastNumber = new VerseNumber();
                        while (reader.Read())
                        {
                            VerseNumber currentNumber = new VerseNumber(
                                reader.GetInt32("Book"),
                                reader.GetInt32("Chapter"),
                                reader.GetInt32("Verse"));

                            // Rows arrive grouped by verse, so a change of number starts a new
                            // VerseText. Example: rows for 1:1:1 with Sequence 0 and 1, then 1:1:2
                            // with Sequence 0, give two VerseTexts; the first holds two parts and
                            // the second holds one.
                            if (lastNumber != currentNumber)
                            {
                                current = new VerseText(bible, currentNumber);
                                verseTexts.Add(current);
                                lastNumber = currentNumber;
                            }

                            // The TextType column holds the integer value of TextPartType and is
                            // cast back to the enum. Sequence is selected, but only its effect on
                            // ordering is used.
                            TextPart textPart = new TextPart(
                                reader.GetString("VerseText"),
                                (TextPartType)reader.GetInt32("TextType"));

                            current.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                // Any exception is swallowed and reported as null, from opening the file through
                // reading a column, and verses already collected are discarded with it.
                return null;
            }

            return verseTexts;
        }

        /// <summary>
        /// Reads Bible verse.
        /// </summary>
        /// <param name="bible">The bible.</param>
        /// <param name="verseCode">The verse code</param>
        /// <returns>Indicated verse</returns>
        internal static VerseText ReadVerse(
            BibleInfo bible,
            VerseNumber verseCode)
        {
            // Returns null for missing arguments and on any exception. It also returns null when
            // no row matches, because verseText is only created from the first row read.
            if (verseCode == null || bible == null)
            {
                return null;
            }

            string bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(bible.SourcePath);
            VerseText verseText = null;
            // All three parts of the number are filtered, so every row belongs to one verse and no
            // grouping by number change is needed; the ordering still puts the parts in Sequence
            // order.
            string commandString = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence" +
                    " FROM BibleVerse WHERE Book=@Book AND Chapter=@Chapter AND Verse=@Verse " +
                        " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    SqlCeCommand command = new SqlCeCommand(commandString, connection);
                    command.AddSqlParameter("@Book", verseCode.Book);
                    command.AddSqlParameter("@Chapter", verseCode.Chapter);
                    command.AddSqlParameter("@Verse", verseCode.Verse);

                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The VerseText takes its number from the first row, and later rows
                            // only append their parts.
                            if (verseText == null)
                            {
                                VerseNumber currentNumber = new VerseNumber(
                                    reader.GetInt32("Book"),
                                    reader.GetInt32("Chapter"),
                                    reader.GetInt32("Verse"));

                                verseText = new VerseText(bible, currentNumber);
                            }

                            TextPart textPart = new TextPart(
                                reader.GetString("VerseText"),
                                (TextPartType)reader.GetInt32("TextType"));

                            verseText.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                // As in ReadChapter, failures are hidden and reported as null, which is the same
                // value used for a verse that does not exist.
                return null;
            }

            return verseText;
        }

        /// <summary>
        /// Reads Bible passage.
        /// </summary>
        /// <param name="bible">The bible.</param>
        /// <param name="textRange">The passage</param>
        /// <returns>Ordered verse listing</returns>
        internal static Collection<VerseText> ReadVerseRange(
            BibleInfo bible,
            VerseRange textRange)
        {
            // Null arguments return null. Otherwise the result is an empty collection when nothing
            // matches, or null when an exception occurs.
            if (textRange == null || bible == null)
            {
                return null;
            }

            string bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(bible.SourcePath);
            Collection<VerseText> verseTexts = new Collection<VerseText>();
            string commandString = string.Empty;

            // Three query shapes: across chapters the verse bounds are applied in code below;
            // within one chapter with an end verse both verse bounds go to SQL; within one chapter
            // without an end verse only the lower verse bound is used, so the rest of the chapter
            // is read. Across books the chapter bounds are opened too and applied in code.
            bool acrossBooks = textRange.VerseFrom.Book != textRange.VerseTo.Book;
            // Different books also count as crossing chapters, so every range that spans books
            // uses the first query shape.
            bool acrossChapters = acrossBooks || textRange.VerseFrom.Chapter != textRange.VerseTo.Chapter;
            if (acrossChapters)
            {
                // Example: 1:2:5 to 1:3:4 reads book 1, chapters 2 to 3; the loop below skips 2:1
                // to 2:4 and stops at 3:5. No verse parameters are added for this shape, because
                // its query text has no verse placeholders.
                commandString = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence" +
                    " FROM BibleVerse WHERE Book>=@BookFrom AND Chapter>=@ChapterFrom" +
                    " AND Book<=@BookTo AND Chapter<=@ChapterTo" +
                    " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            }
            else if (textRange.VerseTo.Verse != null)
            {
                // Both verse bounds are applied in SQL here; for example, 1:2:5 to 1:2:9 reads
                // exactly verses 5 to 9 of chapter 2.
                commandString = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence" +
                    " FROM BibleVerse WHERE Book>=@BookFrom AND Chapter>=@ChapterFrom AND Verse>=@VerseFrom" +
                    " AND Book<=@BookTo AND Chapter<=@ChapterTo AND Verse<=@VerseTo" +
                    " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            }
            else
            {
                // With no end verse, the range runs from the start verse to the last verse of the
                // chapter; for example, 1:2:5 to 1:2 reads verse 5 onward.
                commandString = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence" +
                    " FROM BibleVerse WHERE Book>=@BookFrom AND Chapter>=@ChapterFrom AND Verse>=@VerseFrom" +
                    " AND Book<=@BookTo AND Chapter<=@ChapterTo" +
                    " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            }

            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    SqlCeCommand command = new SqlCeCommand(commandString, connection);
                    command.AddSqlParameter("@BookFrom", textRange.VerseFrom.Book);
                    // For a range spanning books, the chapter bounds become 1 and Int32.MaxValue,
                    // so SQL limits only by book and returns every chapter of the books in
                    // between; the exact start and end are then cut in the reading loop.
                    command.AddSqlParameter("@ChapterFrom", acrossBooks ? 1 : textRange.VerseFrom.Chapter);
                    command.AddSqlParameter("@BookTo", textRange.VerseTo.Book);
                    command.AddSqlParameter("@ChapterTo", acrossBooks ? Int32.MaxValue : textRange.VerseTo.Chapter);

                    // Verse parameters are added only for single-chapter ranges, which matches the
                    // placeholders of the two query shapes that use them.
                    if (!acrossChapters)
                    {
                        // A start without a verse begins at verse 1, so a whole-chapter start such
                        // as 1:2 reads from 1:2:1.
                        command.AddSqlParameter("@VerseFrom", textRange.VerseFrom.Verse == null ? 1 : textRange.VerseFrom.Verse);

                        // @VerseTo exists only when the end has a verse, which is exactly when the
                        // second query shape was chosen.
                        if (textRange.VerseTo.Verse != null)
                        {
                            command.AddSqlParameter("@VerseTo", textRange.VerseTo.Verse);
                        }
                    }

                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        VerseText current = null;
                        VerseNumber lastNumber = new VerseNumber();
                        while (reader.Read())
                        {
                            VerseNumber currentNumber = new VerseNumber(
                                    reader.GetInt32("Book"),
                                    reader.GetInt32("Chapter"),
                                    reader.GetInt32("Verse"));

                            if (acrossChapters)
                            {
                                // we'll check the verse part of VerseNumber parts
                                // SqlDataProvider should have already checked the book, chapter
                                if (currentNumber < textRange.VerseFrom)
                                {
                                    // Rows before the start verse are skipped one by one using
                                    // VerseNumber's ordering. They occur in the first chapter of
                                    // the range, or in earlier chapters of the first book when the
                                    // range spans books and the chapter bound was opened to 1.
                                    continue;
                                }

                                if (currentNumber > textRange.VerseTo)
                                {
                                    // Because rows are sorted, the first row past the end verse
                                    // means no later row can be in range, so reading stops instead
                                    // of walking through the rest of the fetched rows.
                                    break;
                                }
                            }

                            // Grouping works as in ReadChapter: consecutive rows with one number
                            // become one VerseText, with its parts in Sequence order.
                            if (lastNumber != currentNumber)
                            {
                                current = new VerseText(bible, currentNumber);
                                verseTexts.Add(current);
                                lastNumber = currentNumber;
                            }

                            TextPart textPart = new TextPart(
                                reader.GetString("VerseText"),
                                (TextPartType)reader.GetInt32("TextType"));

                            current.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                return null;
            }

            return verseTexts;
        }

        /// <summary>
        /// Collects, across the whole bible, only the parts of the given TextPartType, so each
        /// returned VerseText holds just those parts and none of its verse's other parts. Returns
        /// null for a null bible or on any exception, and an empty collection when no part has that
        /// type.
        /// </summary>
        internal static Collection<VerseText> GetTextPartsByType(
            BibleInfo bible,
            TextPartType textPartType)
        {
            if (bible == null)
            {
                return null;
            }

            string bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(bible.SourcePath);
            Collection<VerseText> verseTexts = new Collection<VerseText>();
            string commandString = "SELECT VerseText, Book, Chapter, Verse, TextType, Sequence" +
                    " FROM BibleVerse WHERE TextType=@TextType" +
                    " ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC";
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    SqlCeCommand command = new SqlCeCommand(commandString, connection);
                    // The enum is stored as its integer value, so it is passed as Int32 to compare
                    // against the TextType column.
                    command.AddSqlParameter("@TextType", (Int32)textPartType);

                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        VerseText current = null;
                        VerseNumber lastNumber = new VerseNumber();
                        while (reader.Read())
                        {
                            VerseNumber currentNumber = new VerseNumber(
                                    reader.GetInt32("Book"),
                                    reader.GetInt32("Chapter"),
                                    reader.GetInt32("Verse"));

                            // Rows of one verse stay adjacent because ordering is by verse first,
                            // so grouping by number change works even though only some parts are
                            // read.
                            if (lastNumber != currentNumber)
                            {
                                current = new VerseText(bible, currentNumber);
                                verseTexts.Add(current);
                                lastNumber = currentNumber;
                            }

                            TextPart textPart = new TextPart(
                                reader.GetString("VerseText"),
                                (TextPartType)reader.GetInt32("TextType"));

                            current.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }
            }
            catch
            {
                return null;
            }

            return verseTexts;
        }

        /// <summary>
        /// Search bible for searchString.
        /// </summary>
        /// <param name="searchParameters">Search parameters.</param>
        /// <returns>Verses that match to search string.</returns>
        internal static Collection<VerseText> Search(
            BibleSearchParameters searchParameters)
        {
            // searchParameters must carry a bible and a search string. Errors while querying or
            // matching are thrown as SourceReadingException rather than returned as null as in the
            // other readers.
            string bibleSourcePath = searchParameters.TheBible.SourcePath;
            string searchString = searchParameters.FindWhat;

            bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(bibleSourcePath);
            Collection<VerseText> verseTexts = new Collection<VerseText>();

            //// Remove unnecessary search string items
            searchString = searchString.Replace("*", "");
            // Wildcards are removed before the SQL step, so the LIKE patterns look for the bare
            // text. The wildcards are honoured only by the regular expression built later from the
            // unmodified FindWhat.
            searchString = searchString.Replace("%", "");
            // ParseString splits the cleaned search string into phrases, and each non-empty phrase
            // becomes one LIKE condition.
            string[] searchStringPhrases = CsvOperation.ParseString(searchString);

            try
            {
                using (SqlCeConnection connection =
                    new SqlCeConnection(bibleSourcePath))
                {
                    // The command starts without text or connection; both are set just before
                    // execution, once the full query is assembled.
                    SqlCeCommand searchCommand = new SqlCeCommand();
                    StringBuilder cmd = new StringBuilder(
                        "SELECT VerseText, TextType, Sequence, Book, Chapter, Verse" +
                        " FROM BibleVerse WHERE (");

                    // counter numbers every parameter, phrases and book bounds alike, so
                    // placeholders run @0, @1, @2 with no gaps or clashes.
                    Int32 counter = 0;
                    foreach (string searcPhrase in searchStringPhrases)
                    {
                        if (!string.IsNullOrEmpty(searcPhrase.Trim()))
                        {
                            // Example: the phrases "grace" and "peace" give (VerseText LIKE @0 OR
                            // VerseText LIKE @1) with the values %grace% and %peace%, so each
                            // phrase matches anywhere inside a text part.
                            cmd.AppendFormat("VerseText LIKE @{0} OR ", counter);
                            // Phrases are trimmed and wrapped in % for a substring match, unless
                            // they already hold a %, in which case they are passed as given.
                            searchCommand.AddSqlParameter("@" + counter, (searcPhrase.Contains('%') ? searcPhrase : string.Format("%{0}%", searcPhrase.Trim())));
                            counter++;
                        }
                    }

                    if (counter > 0)
                    {
                        // Removes the four-character " OR " left by the last phrase and closes the
                        // group opened after WHERE.
                        cmd.Length -= 4;
                        cmd.Append(")");
                    }

                    // Search limits use only the Book part of From and To; chapter and verse
                    // values in these bounds do not narrow the result.
                    if (searchParameters.From != null)
                    {
                        // Book bounds continue the numbering after the phrases. With two phrases,
                        // From becomes @2 and To becomes @3, or To becomes @2 when From is null.
                        cmd.AppendFormat(" AND Book >= @{0}", counter);
                        searchCommand.AddSqlParameter("@" + counter, searchParameters.From.Book);
                        counter++;
                    }

                    if (searchParameters.To != null)
                    {
                        cmd.AppendFormat(" AND Book <= @{0}", counter);
                        searchCommand.AddSqlParameter("@" + counter, searchParameters.To.Book);
                        counter++;
                    }

                    cmd.Append(" ");

                    // Note (reference) parts are left out of search results; the type value is an enum
                    // constant formatted into the text, not user input.
                    cmd.AppendFormat("AND TextType <> {0} ORDER BY Book ASC, Chapter ASC, Verse ASC, Sequence ASC",
                        ((Int32)TextPartType.Note));

                    // Connection and text are attached only now, after every parameter has been
                    // added to the same command.
                    searchCommand.Connection = connection;
                    searchCommand.CommandText = cmd.ToString();
                    connection.Open();

                    using (SqlCeDataReader reader = searchCommand.ExecuteReader())
                    {
                        // Candidate rows are grouped into VerseTexts as in the other readers.
                        // Because the WHERE clause filtered rows, each VerseText holds only the
                        // parts that passed the LIKE test, not the whole verse.
                        VerseText current = null;
                        VerseNumber lastNumber = new VerseNumber();
                        while (reader.Read())
                        {
                            VerseNumber currentNumber = new VerseNumber(
                                    reader.GetInt32("Book"),
                                    reader.GetInt32("Chapter"),
                                    reader.GetInt32("Verse"));

                            if (lastNumber != currentNumber)
                            {
                                current = new VerseText(searchParameters.TheBible, currentNumber);
                                verseTexts.Add(current);
                                lastNumber = currentNumber;
                            }

                            TextPart textPart = new TextPart(
                                reader.GetString("VerseText"),
                                (TextPartType)reader.GetInt32("TextType"));

                            current.TextParts.Add(textPart);
                        }
                    }

                    connection.Close();
                }

                // Second pass: the SQL LIKE gives candidate rows, and this regex keeps only verses
                // where a phrase appears as a whole word. "*" and "%" from the original search
                // string match any run of ASCII letters and digits, e.g. "lov*" gives
                // \b(lov[a-zA-Z0-9]*)\b.
                // Empty phrases (from extra spaces) are skipped as in the SQL step; an empty
                // alternative would match everywhere and turn the whole-word rule off.
                string[] searchStringOnlyPhrases = CsvOperation.ParseString(searchParameters.FindWhat).Where(p => p.Trim().Length > 0).ToArray();
                string fullText = string.Join("|", searchStringOnlyPhrases);
                fullText = @"\b(" + fullText + @")\b";
                fullText = fullText.Replace("*", "[a-zA-Z0-9]*");
                fullText = fullText.Replace("%", "[a-zA-Z0-9]*");
                Regex regEx = new Regex(
                    fullText,
                    searchParameters.CaseSensitiveSearch ? RegexOptions.None : RegexOptions.IgnoreCase);

                // The expression is tested against each candidate's Text. Candidates whose
                // substring hit is not a whole word are dropped here; for example, "graceful" for
                // the phrase "grace" fails because no word boundary follows "grace".
                ParallelQuery<VerseText> matchingTexts = (from v in verseTexts
                                                          where regEx.IsMatch(v.Text)
                                                          select v).AsParallel();

                // Matches are copied into a new collection, which replaces the candidate list as
                // the method's result.
                Collection<VerseText> matchedVerseTexts = new Collection<VerseText>();
                foreach (VerseText matchingText in matchingTexts)
                {
                    matchedVerseTexts.Add(matchingText);
                }

                verseTexts = matchedVerseTexts;
            }
            catch (Exception ex)
            {
                // Any failure, whether a SQL error or an invalid pattern rejected by the Regex
                // constructor, is wrapped with the original as the inner exception.
                throw new SourceReadingException("Bible search error", ex);
            }

            return verseTexts;
        }

        /// <summary>
        /// Adds the bible verse.
        /// </summary>
        /// <param name="sourcePath">Source path</param>
        /// <param name="verseNumber">Verse code for inserted verse</param>
        /// <param name="text">Verse text</param>
        internal static void AddBibleVerse(
            string sourcePath,
            VerseNumber verseNumber,
            string text)
        {
            // Writes the whole text as a single part with TextType 0 and Sequence 0. Running it
            // twice for the same number adds a second row, because BibleVerse has no key.
            sourcePath = SqlCeDataManagerSupport.CreateConnectionString(
                            sourcePath);

            Collection<SqlCeParameter> parameters = new Collection<SqlCeParameter>();

            string commandString = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse)" +
                " VALUES ( @1, @2, @3, @4, @5, @6)";
            // The NText parameter size is taken from text.Length.
            parameters.Add(new SqlCeParameter("@1", System.Data.SqlDbType.NText, text.Length) { Value = text });
            parameters.Add(new SqlCeParameter("@2", System.Data.SqlDbType.Int, 4) { Value = 0 });
            parameters.Add(new SqlCeParameter("@3", System.Data.SqlDbType.Int, 4) { Value = 0 });
            // The number parts are passed as Int32 to match the int columns of BibleVerse.
            parameters.Add(new SqlCeParameter("@4", verseNumber.Book) { DbType = System.Data.DbType.Int32 });
            parameters.Add(new SqlCeParameter("@5", verseNumber.Chapter) { DbType = System.Data.DbType.Int32 });
            parameters.Add(new SqlCeParameter("@6", verseNumber.Verse) { DbType = System.Data.DbType.Int32 });

            // Connection handling and execution are left to RunNonQuerySQL.
            SqlCeDataManagerSupport.RunNonQuerySQL(sourcePath, commandString, parameters);
        }

        /// <summary>
        /// Inserts every part of every verse as separate rows, sending all parameter sets with one
        /// shared INSERT to RunNonQuerySQLs. Sequence restarts at 0 for each verse, so a verse with
        /// three parts gets rows with Sequence 0, 1 and 2 in the order of its TextParts. Existing
        /// rows for the same verses are left in place.
        /// </summary>
        internal static void AddBibleVerses(
            string sourcePath,
            Collection<VerseText> verseTexts)
        {
            string commandString = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse)" +
                " VALUES ( @1, @2, @3, @4, @5, @6)";

            Collection<Collection<SqlCeParameter>> commands = new Collection<Collection<SqlCeParameter>>();

            sourcePath = SqlCeDataManagerSupport.CreateConnectionString(
                            sourcePath);

            foreach (VerseText verseText in verseTexts)
            {
                // Reset for each verse, so Sequence is the part's position within its own verse,
                // which is what the readers order by.
                int counter = 0;
                foreach (TextPart textPart in verseText.TextParts)
                {
                    Collection<SqlCeParameter> parameters = new Collection<SqlCeParameter>();
                    parameters.Add(new SqlCeParameter("@1", System.Data.SqlDbType.NText, textPart.Text.Length) { Value = textPart.Text });
                    parameters.Add(new SqlCeParameter("@2", System.Data.SqlDbType.Int, 4) { Value = (int)textPart.TextType });
                    parameters.Add(new SqlCeParameter("@3", System.Data.SqlDbType.Int, 4) { Value = counter });
                    parameters.Add(new SqlCeParameter("@4", verseText.Location.Book) { DbType = System.Data.DbType.Int32 });
                    parameters.Add(new SqlCeParameter("@5", verseText.Location.Chapter) { DbType = System.Data.DbType.Int32 });
                    parameters.Add(new SqlCeParameter("@6", verseText.Location.Verse) { DbType = System.Data.DbType.Int32 });
                    // Each part gets its own parameter collection, and none of them is executed
                    // until both loops have finished.
                    commands.Add(parameters);

                    counter++;
                }
            }

            SqlCeDataManagerSupport.RunNonQuerySQLs(sourcePath, commandString, commands);
        }

        /// <summary>
        /// Performs the same single-part insert as the VerseNumber overload, with the number parsed
        /// from verseCode by the VerseNumber constructor.
        /// </summary>
        internal static void AddBibleVerse(
            string sourcePath,
            string verseCode,
            string text)
        {
            sourcePath = SqlCeDataManagerSupport.CreateConnectionString(
                            sourcePath);

            VerseNumber verseNumber = new VerseNumber(verseCode);

            string commandString = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse)" +
                " VALUES ( @1, @2, @3, @4, @5, @6)";

            Collection<SqlCeParameter> parameters = new Collection<SqlCeParameter>();
            parameters.Add(new SqlCeParameter("@1", System.Data.SqlDbType.NText, text.Length) { Value = text });
            parameters.Add(new SqlCeParameter("@2", System.Data.SqlDbType.Int, 4) { Value = 0 });
            parameters.Add(new SqlCeParameter("@3", System.Data.SqlDbType.Int, 4) { Value = 0 });
            parameters.Add(new SqlCeParameter("@4", verseNumber.Book) { DbType = System.Data.DbType.Int32 });
            parameters.Add(new SqlCeParameter("@5", verseNumber.Chapter) { DbType = System.Data.DbType.Int32 });
            parameters.Add(new SqlCeParameter("@6", verseNumber.Verse) { DbType = System.Data.DbType.Int32 });

            SqlCeDataManagerSupport.RunNonQuerySQL(
                    sourcePath,
                    commandString,
                    parameters);
        }

        /// <summary>
        /// Inserts each part of verseText with its own TextType and its position as Sequence. Each
        /// part is written by its own RunNonQuerySQL call, and nothing in this method groups those
        /// calls into one transaction.
        /// </summary>
        internal static void AddBibleVerse(string sourcePath, VerseText verseText)
        {
            string sourcePath2 = SqlCeDataManagerSupport.CreateConnectionString(
                                   sourcePath);

            string commandString = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse)" +
                    " VALUES ( @1, @2, @3, @4, @5, @6)";

            Int32 sequence = 0;
            foreach (TextPart textPart in verseText.TextParts)
            {
                Collection<SqlCeParameter> parameters = new Collection<SqlCeParameter>();

                parameters.Add(new SqlCeParameter("@1", System.Data.SqlDbType.NText, textPart.Text.Length) { Value = textPart.Text });
                parameters.Add(new SqlCeParameter("@2", System.Data.SqlDbType.Int, 4) { Value = (int)textPart.TextType });
                parameters.Add(new SqlCeParameter("@3", System.Data.SqlDbType.Int, 4) { Value = sequence });
                parameters.Add(new SqlCeParameter("@4", verseText.Location.Book) { DbType = System.Data.DbType.Int32 });
                parameters.Add(new SqlCeParameter("@5", verseText.Location.Chapter) { DbType = System.Data.DbType.Int32 });
                parameters.Add(new SqlCeParameter("@6", verseText.Location.Verse) { DbType = System.Data.DbType.Int32 });

                sequence++;

                SqlCeDataManagerSupport.RunNonQuerySQL(
                    sourcePath2,
                    commandString,
                    parameters);
            }
        }

        /// <summary>
        /// Deletes the verse.
        /// </summary>
        /// <param name="sourcePath">Source path</param>
        /// <param name="verseNumber">The Verse number</param>
        internal static void DeleteVerse(
           string sourcePath,
           VerseNumber verseNumber)
        {
            // All three parts of the number must be set. A book or a chapter alone is rejected
            // rather than deleting a whole book or chapter.
            if (verseNumber == null)
            {
                throw new ArgumentNullException("verseNumber");
            }

            if (verseNumber.Book == null || verseNumber.Chapter == null || verseNumber.Verse == null)
            {
                throw new ArgumentException(Source.BibleData.Properties.Resources.VerseNotDefinedError);
            }

            string sourcePath2 = SqlCeDataManagerSupport.CreateConnectionString(
                                   sourcePath);

            // Removes every row of the verse, meaning all its parts whatever their Sequence or
            // TextType.
            using (TransactionScope transactionScope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(sourcePath2))
                {
                    string commandString = "DELETE BibleVerse WHERE Book=@1 AND Chapter=@2 AND Verse=@3";

                    SqlCeCommand command = new SqlCeCommand(commandString, connection);
                    command.AddSqlParameter("@1", verseNumber.Book);
                    command.AddSqlParameter("@2", verseNumber.Chapter);
                    command.AddSqlParameter("@3", verseNumber.Verse);

                    connection.Open();
                    command.ExecuteNonQuery();

                    // Complete is reached only after the delete succeeded; if ExecuteNonQuery
                    // throws, the scope is disposed without it.
                    transactionScope.Complete();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Updates the bible verse.
        /// </summary>
        /// <param name="sourcePath">Source path</param>
        /// <param name="verseText">The Bible Verse Text</param>
        internal static void UpdateBibleVerse(
            string sourcePath,
            VerseText verseText)
        {
            // Only verseText and its Location are checked; the Book, Chapter and Verse values of
            // Location are used as they are.
            if (verseText == null)
            {
                throw new ArgumentNullException("verseText");
            }

            if (verseText.Location == null)
            {
                throw new ArgumentNullException("verseText", "Location");
            }

            string sourcePath2 = SqlCeDataManagerSupport.CreateConnectionString(
                                   sourcePath);

            // Replaces the verse by deleting all its rows and inserting its current parts, with
            // both steps on one connection inside one TransactionScope.
            using (TransactionScope transactionScope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(sourcePath2))
                {
                    string commandString = "DELETE BibleVerse WHERE Book=@1 AND Chapter=@2 AND Verse=@3";

                    SqlCeCommand command = new SqlCeCommand(commandString, connection);
                    command.AddSqlParameter("@1", verseText.Location.Book);
                    command.AddSqlParameter("@2", verseText.Location.Chapter);
                    command.AddSqlParameter("@3", verseText.Location.Verse);

                    connection.Open();
                    command.ExecuteNonQuery();

                    // The same command object is reused. Its parameter collection is cleared for
                    // each part, because otherwise the delete's @1 to @3 and the previous part's
                    // values would remain alongside the new ones.
                    command.CommandText = "INSERT INTO BibleVerse (VerseText,TextType,Sequence,Book,Chapter,Verse)" +
                        " VALUES ( @1, @2, @3, @4, @5, @6)";

                    // Sequence is renumbered from 0 in list order, so reordering TextParts before
                    // the call changes the stored order. A verse with no parts ends up deleted.
                    int sequence = 0;
                    foreach (TextPart textPart in verseText.TextParts)
                    {
                        command.Parameters.Clear();

                        command.AddSqlParameter("@1", textPart.Text);
                        command.AddSqlParameter("@2", (int)textPart.TextType);
                        command.AddSqlParameter("@3", sequence);
                        command.AddSqlParameter("@4", verseText.Location.Book);
                        command.AddSqlParameter("@5", verseText.Location.Chapter);
                        command.AddSqlParameter("@6", verseText.Location.Verse);

                        sequence++;

                        command.ExecuteNonQuery();
                    }

                    transactionScope.Complete();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Finds all available bibles from indicated paths.
        /// </summary>
        /// <param name="searchPaths">Search paths to search.</param>
        /// <returns>List of available Bibles</returns>
        internal static Collection<BibleInfo> FindAvailableBibles(Collection<string> searchPaths)
        {
            // Stays null when searchPaths is null or none of its directories exist. Once any
            // directory exists, the result is a collection, which may be empty.
            Collection<BibleInfo> bibles = null;

            if (searchPaths != null)
            {
                foreach (string path in searchPaths)
                {
                    DirectoryInfo directory = new DirectoryInfo(path);
                    if (directory.Exists)
                    {
                        // Searches the directory and all its subdirectories for .btx files.
                        FileInfo[] files = directory.GetFiles("*.btx", SearchOption.AllDirectories);
                        // Headers are read in parallel. ReadBibleInfo returns null for files
                        // without a ResourceInfo row and for files it deleted, and those are
                        // dropped. Within one directory, results are ordered by Language and then
                        // Title, and directories are appended in the order of searchPaths.
                        var parallelResults =
                                from f in files.AsParallel()
                                let x = ReadBibleInfo(f.FullName)
                                where x != null
                                orderby x.Language, x.Title
                                select x;

                        if (bibles == null)
                        {
                            bibles = new Collection<BibleInfo>();
                        }

                        // Enumerating parallelResults is what runs the reads; the sorted order is
                        // kept while adding.
                        foreach (var biblename in parallelResults)
                        {
                            if (biblename != null)
                            {
                                bibles.Add(biblename);
                            }
                        }
                    }
                }
            }

            return bibles;
        }

        /// <summary>
        /// Saves all bible information.
        /// </summary>
        /// <param name="bible">The new bible data to save.</param>
        internal static void SaveBibleInformation(BibleInfo bible)
        {
            if (bible == null)
            {
                throw new ArgumentNullException("bible");
            }

            // Creates the database file and its folder when missing, so this call can start a new
            // bible source; a null or empty SourcePath throws ArgumentNullException.
            string bibleSourcePath = CheckDbExistAndCreateConnectionString(
                                            bible.SourcePath, true);

            using (TransactionScope transactionScope = new TransactionScope())
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    Collection<SqlCeParameter> sqlCeParameters = new Collection<SqlCeParameter>();
                    SqlCeCommand command = new SqlCeCommand();
                    command.Connection = connection;
                    connection.Open();

                    // Only the header tables are cleared and rewritten. BibleVerse rows are
                    // untouched, so verse text survives a header update.
                    command.CommandText = "DELETE ResourceInfo";
                    command.ExecuteNonQuery();
                    command.CommandText = "DELETE BibleBook";
                    command.ExecuteNonQuery();
                    command.CommandText = "DELETE BookGroup";
                    command.ExecuteNonQuery();
                    command.Parameters.AddRange(sqlCeParameters.ToArray());

                    // After the delete above, ResourceInfo ends up with exactly this one row,
                    // which ReadBibleInfo reads back.
                    command.CommandText = "INSERT INTO ResourceInfo (Title, Code, VerseName, ChapterName, PsalmName" +
                            ", Language, NumberingType, BibleInfoText, Copyright, AlternativeFontName, Version, ExProperties)" +
                            " VALUES ( @Title, @Code, @VerseName, @ChapterName, @PsalmName" +
                            ", @Language, @NumberingType, @BibleInfoText, @Copyright, @AlternativeFontName, @Version, @ExProperties)";

                    command.Parameters.Clear();
                    command.AddSqlParameter("@Title", bible.Title);
                    command.AddSqlParameter("@Code", bible.Code);
                    command.AddSqlParameter("@VerseName", bible.VerseName);
                    command.AddSqlParameter("@ChapterName", bible.ChapterName);
                    command.AddSqlParameter("@PsalmName", bible.PsalmName);
                    command.AddSqlParameter("@Language", bible.Language);
                    command.AddSqlParameter("@NumberingType", (int)bible.NumberingType);
                    command.AddSqlParameter("@BibleInfoText", bible.BibleInfoText);
                    command.AddSqlParameter("@Copyright", bible.Copyright);
                    command.AddSqlParameter("@AlternativeFontName", bible.AlternativeFontName);
                    command.AddSqlParameter("@Version", bible.Version);
                    command.AddSqlParameter("@ExProperties", bible.ExtendedProperties);

                    command.ExecuteNonQuery();

                    command.CommandText = "INSERT INTO BibleBook (BookCode, ShortName, BookInfoText, FullName, GroupTypeName)" +
                            " VALUES ( @BookCode, @ShortName, @BookInfoText, @FullName, @GroupTypeName)";

                    foreach (BibleBook book in bible.BibleBooks)
                    {
                        command.Parameters.Clear();
                        // Book.Value requires each book to have a book number. BookCode, ShortName
                        // and FullName are unique in BibleBook, so a duplicate makes the insert
                        // throw and Complete is never reached.
                        command.AddSqlParameter("@BookCode", book.Code.Book.Value);
                        command.AddSqlParameter("@ShortName", book.ShortName);
                        command.AddSqlParameter("@BookInfoText", book.BookInfoText);
                        command.AddSqlParameter("@FullName", book.FullName);
                        command.AddSqlParameter("@GroupTypeName", book.GroupTypeName);
                        command.ExecuteNonQuery();
                    }

                    command.CommandText = "INSERT INTO BookGroup (Name, TypeName)" +
                        " VALUES ( @Name, @TypeName)";

                    // TypeName is unique in BookGroup, so duplicate group types also make the save
                    // throw.
                    foreach (BibleBookGroup bg in bible.BibleBookGroups)
                    {
                        command.Parameters.Clear();
                        command.AddSqlParameter("@Name", bg.Name);
                        command.AddSqlParameter("@TypeName", bg.TypeName);
                        command.ExecuteNonQuery();
                    }
                }

                // Complete runs only after the connection block finished without error; any
                // exception skips it, and disposing the scope then does not commit.
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Reads the bible information.
        /// </summary>
        /// <param name="bibleDbPath">The Bible Sourcepath.</param>
        /// <returns>Bible source info</returns>
        private static BibleInfo ReadBibleInfo(string bibleDbPath, bool upgradeIfOld = true)
        {
            // Loads the header of one .btx file plus its book groups and books. It returns null
            // when the file has no ResourceInfo row or was deleted as unreadable. upgradeIfOld
            // allows one upgrade and retry, and the retry passes false, so the recursion stops
            // after a single attempt.
            string bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(
                                        bibleDbPath);

            BibleInfo bible = null;
            string commandString = "SELECT Title, Code, VerseName, ChapterName, PsalmName, Language" +
                    ", NumberingType, BibleInfoText, Copyright, AlternativeFontName, Version, ExProperties FROM ResourceInfo";
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    SqlCeCommand command = new SqlCeCommand(commandString, connection);

                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        // Only the first ResourceInfo row is read.
                        if (reader.Read())
                        {
                            bible = new BibleInfo(bibleDbPath);
                            bible.Title = reader.GetString("Title");
                            bible.Code = reader.GetString("Code");
                            bible.VerseName = reader.GetString("VerseName");
                            bible.ChapterName = reader.GetString("ChapterName");
                            bible.PsalmName = reader.GetString("PsalmName");
                            // NumberingType is a smallint column, hence GetInt16 before the enum
                            // cast.
                            bible.NumberingType = (NumberingType)reader.GetInt16("NumberingType");
                            bible.BibleInfoText = reader.GetString("BibleInfoText");
                            bible.AlternativeFontName = reader.GetString("AlternativeFontName");
                            bible.Copyright = reader.GetString("Copyright");
                            bible.Language = reader.GetString("Language");
                            bible.Version = reader.GetVersion("Version");
                            // ExProperties is stored as one string and parsed into the
                            // ExtendedProperties object.
                            bible.ExtendedProperties.ParsePropertyString(reader.GetString("ExProperties"));

                            // Groups and books are read through their own connections to the same
                            // file while this connection is still open.
                            bible.BibleBookGroups = ReadBookGroups(bibleDbPath);
                            // Each book gets a back reference to this bible.
                            bible.BibleBooks = ReadBibleBooks(bibleDbPath, bible);
                        }
                    }

                    connection.Close();
                }
            }
            catch (SqlCeInvalidDatabaseFormatException)
            {
                // The format exception is handled here, ahead of the general SqlCeException
                // branch. The first time, the file is upgraded in place and read again. If the
                // file is still rejected on the retry, it is deleted and treated as absent.
                if (upgradeIfOld)
                {
                    SqlCeDataManagerSupport.UpgradeDatabase(bibleDbPath);
                    return ReadBibleInfo(bibleDbPath, false);
                }
                else
                {
                    File.Delete(bibleDbPath);
                    return null;
                }
            }
            catch (SqlCeException ex)
            {
                Int32 errorCode = ex.ErrorCode;
                // For this one error code, the file is deleted and skipped, and any other SQL CE
                // error is rethrown wrapped. Exceptions that are not SqlCeException pass through
                // unchanged, including SourceReadingException from ReadBookGroups or
                // ReadBibleBooks.
                if (errorCode == -2147467259)
                {
                    File.Delete(bibleDbPath);
                    return null;
                }
                else
                {
                    throw new SourceReadingException("Could not read Bible source.", ex);
                }
            }

            return bible;
        }

        /// <summary>
        /// Reads the bible books.
        /// </summary>
        /// <param name="bibleDbPath">The Bible Sourcepath.</param>
        /// <param name="bible">The bible.</param>
        /// <returns>Bible source info</returns>
        private static Collection<BibleBook> ReadBibleBooks(string bibleDbPath, BibleInfo bible)
        {
            string bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(
                                        bibleDbPath);

            Collection<BibleBook> bibleBooks = new Collection<BibleBook>();
            // ChapterCount is taken as the highest Chapter number of the book in BibleVerse. The
            // join drops books with no verse rows, so a book saved without any text is not listed.
            string commandString = "SELECT BookCode, ShortName, BookInfoText, FullName, GroupTypeName, Cptrs.ChapterCount " +
                    "FROM BibleBook, (SELECT Book, MAX(Chapter) AS ChapterCount FROM BibleVerse GROUP BY Book) Cptrs " +
                    "WHERE cptrs.Book = BibleBook.BookCode";
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    SqlCeCommand command = new SqlCeCommand(commandString, connection);

                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            BibleBook bibleBook = new BibleBook();
                            bibleBook.ShortName = reader.GetString("ShortName");
                            bibleBook.FullName = reader.GetString("FullName");
                            bibleBook.BookInfoText = reader.GetString("BookInfoText");
                            bibleBook.GroupTypeName = reader.GetString("GroupTypeName");
                            // The book code becomes a VerseNumber holding only the book part,
                            // which SaveBibleInformation writes back through Code.Book.
                            bibleBook.Code = new VerseNumber(reader.GetInt32("BookCode"));

                            bibleBook.ChapterCount = reader.GetInt32("ChapterCount");
                            bibleBook.Bible = bible;
                            bibleBooks.Add(bibleBook);
                        }
                    }

                    connection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                // Only SQL CE errors are wrapped; the message comes from the project resources.
                throw new SourceReadingException(Source.BibleData.Properties.Resources.CouldNotReadBibleBooksListError, ex);
            }

            return bibleBooks;
        }

        /// <summary>
        /// Reads the book groups.
        /// </summary>
        /// <param name="bibleDbPath">The Bible Sourcepath.</param>
        /// <returns>Book groups in Bible</returns>
        private static Collection<BibleBookGroup> ReadBookGroups(string bibleDbPath)
        {
            // Reads every BookGroup row in table order with no sorting; SQL CE errors are wrapped
            // in SourceReadingException.
            string bibleSourcePath = SqlCeDataManagerSupport.CreateConnectionString(
                                        bibleDbPath);

            Collection<BibleBookGroup> bibleBookGroups = new Collection<BibleBookGroup>();
            string commandString = "SELECT Name, TypeName FROM BookGroup";
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(bibleSourcePath))
                {
                    SqlCeCommand command = new SqlCeCommand(commandString, connection);

                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            BibleBookGroup bibleBookGroup = new BibleBookGroup(
                                                            reader.GetString("Name"),
                                                            reader.GetString("TypeName"));

                            bibleBookGroups.Add(bibleBookGroup);
                        }
                    }

                    connection.Close();
                }
            }
            catch (SqlCeException ex)
            {
                throw new SourceReadingException(Source.BibleData.Properties.Resources.CouldNotReadBibleBookGroupsError, ex);
            }

            return bibleBookGroups;
        }

        /// <summary>
        /// Checks the db exist and create connection string.
        /// </summary>
        /// <param name="sourcePath">Source path</param>
        /// <param name="createIfNotExist">if set to <c>true</c> [create if not exist].</param>
        /// <returns>Connection string</returns>
        private static string CheckDbExistAndCreateConnectionString(
            string sourcePath,
            bool createIfNotExist = false)
        {
            // A missing or empty path is rejected before any file check.
            if (string.IsNullOrEmpty(sourcePath))
            {
                throw new ArgumentNullException("sourcePath");
            }

            // An existing file is neither checked nor altered. Without createIfNotExist, a missing
            // file still yields a connection string, and the problem is left for whoever opens the
            // connection.
            if (!File.Exists(sourcePath))
            {
                if (createIfNotExist)
                {
                    // The folder is created first, because the engine writes the new file into it.
                    Directory.CreateDirectory(Path.GetDirectoryName(sourcePath));
                    CreateNewDatabase(SqlCeDataManagerSupport.CreateConnectionString(
                                        sourcePath));
                }
            }

            return SqlCeDataManagerSupport.CreateConnectionString(
                                        sourcePath);
        }

        /// <summary>
        /// Creates the new database.
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        /// <exception cref="SourceReadingException"><c>SourceReadingException</c>.</exception>
        private static void CreateNewDatabase(string connectionString)
        {
            // CreateDatabase makes an empty file at the location in the connection string. It runs
            // outside the try below, so its own errors are not wrapped.
            SqlCeEngine engine = new SqlCeEngine(connectionString);
            engine.CreateDatabase();

            // The scripts run in list order, tables before constraints, because each ALTER needs
            // its table to exist.
            Collection<string> bibleCreateCommands = new Collection<string>();
            bibleCreateCommands.Add("CREATE TABLE [BibleBook] \r\n(\r\n  [BookCode] int  NOT NULL  \r\n" +
            ", [ShortName] nvarchar(500) NOT NULL  \r\n, [FullName] nvarchar(255) NOT NULL\r\n, [BookInfoText] ntext NULL" +
            "\r\n, [GroupTypeName] nvarchar(50) NULL  \r\n);");

            bibleCreateCommands.Add("CREATE TABLE [ResourceInfo] \r\n(\r\n  [Title] nvarchar(255) NOT NULL  \r\n" +
            ", [Code] nvarchar(20) NULL  \r\n, [VerseName] nvarchar(150) NULL  \r\n, [ChapterName] nvarchar(150) NULL  \r\n, [PsalmName] nvarchar(150) NULL   \r\n" +
            ", [NumberingType] smallint  NULL  \r\n, [BibleInfoText] ntext NULL \r\n" +
            ", [AlternativeFontName] nvarchar(255)\r\n\r\n" +
            ", [Copyright] nvarchar(4000) NULL  \r\n, [Language] nvarchar(20) NULL\r\n, [Version] nvarchar(24) NULL  \r\n, [ExProperties] nvarchar(4000) NULL   \r\n, [ResType] nvarchar(50) NOT NULL DEFAULT 'Bible'\r\n);");

            // BibleVerse has no key or unique constraint, so one verse number can have any number
            // of part rows; Sequence orders them, and TextType defaults to 0.
            bibleCreateCommands.Add("CREATE TABLE [BibleVerse] \r\n(\r\n  [Book] int  NOT NULL  \r\n" +
            ", [Chapter] int  NOT NULL  \r\n, [Verse] int  NOT NULL  \r\n, [VerseText] nvarchar(4000) NULL  \r\n" +
            ", [Sequence] int NOT NULL  \r\n, [TextType] int NOT NULL DEFAULT 0 \r\n);");

            bibleCreateCommands.Add("CREATE TABLE [BookGroup] \r\n(\r\n  [Name] nvarchar(255) NOT NULL  \r\n" +
            ", [TypeName] nvarchar(50) NOT NULL  \r\n);");

            // BibleBook rows must differ in BookCode, ShortName and FullName, and BookGroup rows
            // must differ in TypeName.
            bibleCreateCommands.Add("ALTER TABLE [BibleBook] ADD CONSTRAINT [PK_BibleBook] PRIMARY KEY ([BookCode]);");
            bibleCreateCommands.Add("ALTER TABLE [BibleBook] ADD CONSTRAINT [UQ__BibleBook__000000000000007C] UNIQUE NONCLUSTERED ([BookCode]);");
            bibleCreateCommands.Add("ALTER TABLE [BibleBook] ADD CONSTRAINT [UQ__BibleBook__0000000000000081] UNIQUE NONCLUSTERED ([ShortName]);");
            bibleCreateCommands.Add("ALTER TABLE [BibleBook] ADD CONSTRAINT [UQ__BibleBook__0000000000000086] UNIQUE NONCLUSTERED ([FullName]);");
            bibleCreateCommands.Add("ALTER TABLE [BookGroup] ADD CONSTRAINT [UQ__BookGroup__0000000000000093] UNIQUE NONCLUSTERED ([TypeName]);");

            try
            {
                // Errors from any script are wrapped; in that case the file created above remains
                // on disk.
                SqlCeDataManagerSupport.RunNonQuerySQL(connectionString, bibleCreateCommands);
            }
            catch (Exception ex)
            {
                throw new SourceReadingException("Bible source creation error", ex);
            }
        }

        /// <summary>
        /// Deletes a bible file either by full path or by a bare name searched in folders. With no
        /// search paths and a rooted name, that exact file is deleted. With search paths, every
        /// file named name plus .btx in each existing folder or any of its subfolders is deleted.
        /// With no search paths and a relative name, nothing happens.
        /// </summary>
        internal static void DeleteSourceFile(
            Collection<string> searchPaths,
            string name)
        {
            if (searchPaths == null && Path.IsPathRooted(name))
            {
                try
                {
                    // Any failure to delete is swallowed, and the method returns without
                    // searching.
                    File.Delete(name);
                }
                catch
                {
                }

                return;
            }

            if (searchPaths != null)
            {
                foreach (string path in searchPaths)
                {
                    DirectoryInfo directory = new DirectoryInfo(path);
                    if (directory.Exists)
                    {
                        FileInfo[] files = directory.GetFiles(
                                string.Format("{0}.btx", name),
                                SearchOption.AllDirectories);

                        foreach (FileInfo file in files)
                        {
                            // GetFiles pattern matching can return more than the exact name, for
                            // example longer extensions that start with .btx, so the name is
                            // compared again, ignoring case.
                            if (Path.GetFileName(file.FullName).Equals(
                                            string.Format("{0}.btx", name),
                                            StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    // A file that cannot be deleted is skipped, and the loop
                                    // continues with the rest.
                                    File.Delete(file.FullName);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
