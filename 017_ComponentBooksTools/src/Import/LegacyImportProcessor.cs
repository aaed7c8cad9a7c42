/*
 * Imports a book described by an INI-style index file into BookInfo and BookChapter objects,
 * reporting progress through the two events. ProcessFile reads the SUBROOT, ART, CHAPTERS and
 * NAMES sections and saves the book record. It then walks chapters 1..n, filling each from its
 * text file through ReadChapterFile before saving it. CreateBookShortName supplies a code when ART
 * gives none. Any exception becomes a failed ImportFinished event, or is rethrown when nobody
 * listens.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Bible.Common;
using Source.BookData;

namespace Component.BooksTools.Import
{
    public class LegacyImportProcessor : IImportProcessor
    {
        /// <summary>
        /// Matches a bracketed run of digits such as "[12]"; ReadChapterFile strips it only when it
        /// opens the line.
        /// </summary>
        Regex paragraphNumberRegEx = new Regex(@"\[[0-9]*\]");

        public event ImportFinishedEventHandler ImportFinished;
        public event ImportStepEventHandler ImportStep;

        public void ProcessFile(string filePath, string bookTitle, string author)
        {
            try
            {
                string directoryPath = Path.GetDirectoryName(filePath);

                var parser = new IniFileParser(filePath);
                Dictionary<string, string> subroot = parser.GetSectionKeysAndValues("SUBROOT");
                Dictionary<string, string> art = parser.GetSectionKeysAndValues("ART");

                // Without a SUBROOT section nothing is imported, yet ImportFinished still reports
                // success with no message.
                if (subroot != null)
                {
                    // An explicit title wins; only a null or empty one falls back to SUBROOT's
                    // TITLE key.
                    if (string.IsNullOrEmpty(bookTitle))
                    {
                        bookTitle = subroot["TITLE"];
                    }

                    BookInfo newBookInfo = new BookInfo();
                    newBookInfo.Authors = author;
                    newBookInfo.Language = "pl";
                    newBookInfo.Title = bookTitle;
                    newBookInfo.Code = art["ABBREV"];
                    if (string.IsNullOrEmpty(newBookInfo.Code))
                    {
                        newBookInfo.Code = CreateBookShortName(bookTitle);
                    }

                    BookInfo.DeleteSourceFile(newBookInfo.Code);

                    newBookInfo.SaveBookInfo();

                    if (ImportStep != null)
                    {
                        ImportStep(this, new ImportStepEventArgs(string.Format("{0} - ({1}); {2}", bookTitle, newBookInfo.Code, newBookInfo.Authors), 0, false));
                    }

                    Dictionary<string, string> chapterList = parser.GetSectionKeysAndValues("CHAPTERS");

                    Dictionary<string, string> chapterNames = parser.GetSectionKeysAndValues("NAMES");

                    // Chapter keys are expected as "1", "2", ... up to the entry count; a number
                    // absent from CHAPTERS is skipped without a step event.
                    for (int i = 1, size = chapterList.Count; i <= size; i++)
                    {
                        string chapterNo = i.ToString();

                        if (chapterList.ContainsKey(chapterNo))
                        {
                            string chapterFile = chapterList[chapterNo];
                            string chapterTitle;

                            // NAMES is optional; without a matching entry the chapter file name
                            // minus its extension becomes the title, e.g. "ch01.txt" gives "ch01".
                            if (chapterNames != null && chapterNames.ContainsKey(chapterNo))
                            {
                                chapterTitle = chapterNames[chapterNo];
                            }
                            else
                            {
                                chapterTitle = Path.GetFileNameWithoutExtension(chapterFile);
                            }

                            var chapter = new BookChapter();
                            newBookInfo.Chapters.Add(chapter);
                            chapter.Title = chapterTitle;

                            ReadChapterFile(chapter, Path.Combine(directoryPath, chapterFile));

                            chapter.SaveChapterInformation();

                            if (ImportStep != null)
                            {
                                // Progress uses integer division before the cast: chapter 1 of 3
                                // gives 33, not 33.33, and the last chapter gives 100.
                                ImportStep(this, new ImportStepEventArgs(chapterTitle, (double)(i * 100 / size), false));
                            }
                        }
                    }
                }

                if (ImportFinished != null)
                {
                    ImportFinished(this, new ImportFinishedEventArgs());
                }
            }
            catch (Exception ex)
            {
                // With a listener the error is reported as a message and swallowed; without one
                // the exception propagates unchanged.
                if (ImportFinished != null)
                {
                    ImportFinished(this, new ImportFinishedEventArgs("Import failed, " + ex.Message, true));
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds an upper-case code from the title: one word keeps its first four characters
        /// ("Genesis" gives "GENE"), two words keep three each ("Old Testament" gives "OLDTES"),
        /// three words keep two each, and four or more keep one each. A double space yields an
        /// empty word that adds nothing but still counts toward the word total.
        /// </summary>
        private string CreateBookShortName(string bookTitle)
        {
            string name = string.Empty;
            string[] words = bookTitle.Split(' ');

            if (words.Length <= 1)
            {
                if (bookTitle.Length > 4)
                {
                    name = bookTitle.Substring(0, 4);
                }
                else
                {
                    name = bookTitle;
                }
            }
            else
            {
                int wordLength = 1;

                if (words.Length == 2)
                {
                    wordLength = 3;
                }

                if (words.Length == 3)
                {
                    wordLength = 2;
                }

                foreach (string w in words)
                {
                    name += w.Substring(0, w.Length > wordLength ? wordLength : w.Length);
                }
            }

            return name.ToUpper();
        }

        /// <summary>
        /// Turns a chapter file into one ParagraphText item per non-blank line after the first
        /// three, which are skipped.
        /// </summary>
        private void ReadChapterFile(BookChapter bookChapter, string chapterFile)
        {
            IEnumerable<string> lines = File.ReadLines(chapterFile);
            string[] lines2 = lines.ToArray();
            int lineNo = 0;

            for (int i = 0; i < lines2.Count(); i++ )
            {
                string line = lines2[i];

                // Doubled apostrophes, doubled commas and the typographic closing and low
                // quotation marks are all normalised to a plain double quote before trimming.
                line = line.Replace("''", @"""");
                line = line.Replace(",,", @"""");
                line = line.Replace(@"”", @"""");
                line = line.Replace(@"„", @"""");

                lineNo++;
                if (lineNo > 3)
                {
                   
                    string processedLine = line.Trim();

                    if(!string.IsNullOrEmpty(processedLine))
                    {
                        Match match = paragraphNumberRegEx.Match(processedLine);

                        // Only a leading tag of at most six characters, i.e. up to four digits,
                        // counts as a paragraph number; Replace then removes every occurrence of
                        // that tag in the line, so "[3] a [3]" becomes "a".
                        if (match.Success && match.Index == 0 && match.Length <= 6)
                        {
                            processedLine = processedLine.Replace(match.Value, "");
                            processedLine = processedLine.Trim();
                        }

                        var chapterText = new ChapterText();
                        chapterText.Text = processedLine;
                        chapterText.Type = BookTextType.ParagraphText;
                        bookChapter.TextItems.Add(chapterText);
                    }
                }
            }
        }
   }
}
