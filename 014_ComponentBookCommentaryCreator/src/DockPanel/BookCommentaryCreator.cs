/*
 * Builds a commentary from book text by finding Bible references in it. ProcessFile saves a new
 * commentary record, then walks each selected book, its chapters and each chapter's text items,
 * matching references with a regex. Each match is parsed into verse ranges and stored as a comment
 * whose text points back to the book, chapter and item it came from. Progress goes out through
 * ImportStep once per chapter, and the result through ImportFinished. Everything runs on the
 * calling thread.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Source.BibleData;
using Source.BookData;
using Source.CommentaryData;

#endregion Using Directives

namespace Component.BookCommentary.Creator.DockPanel
{
    public class BookCommentaryCreator : IImportProcessor
    {
        #region Events

        public event ImportFinishedEventHandler ImportFinished;
        public event ImportStepEventHandler ImportStep;

        #endregion Events

        public void ProcessFile(Collection<BookInfo> selectedBooks, string comentaryTitle, string language)
        {
            try
            {
                // create commentary
                CommentaryInfo commentaryInfo = new CommentaryInfo
                {
                    Title = comentaryTitle,
                    Code = "GBKCM",
                    Language = language
                };
                // The commentary is saved before any comment is added; if a later step fails,
                // nothing here undoes that save or the comments already added.
                commentaryInfo.SaveCommentaryInfo();

                // One extra step is kept for finishing, so chapter progress stays below 100: with
                // 3 books the divisor is 4 and chapters report 25, 50 and 75 percent. With no
                // books, no step is sent and the empty commentary is still saved.
                double books = (double)selectedBooks.Count() + 1; // 1 for finished

                // create comments
                double bookParts = 0.0;
                foreach (var book in selectedBooks)
                    {
                    // Counted per book, so every chapter of the same book reports the same
                    // percentage.
                    bookParts += 1;
                    foreach (var chapter in book.Chapters)
                        {

                        if (ImportStep != null)
                            {
                            ImportStep(this, new ImportStepEventArgs(String.Format("{0}, {1}", book.Title, chapter.Title), ((bookParts / books) * 100.0), false));
                            }

                        // Position of the text item in the chapter. It grows for every item, even
                        // one with no match, so BookLocation points back to the right item.
                        int i = 0;
                        foreach (var chapterText in chapter.TextItems)
                            {
                            MatchCollection locationCollection = _bibleLocationSearchRegEx.Matches(chapterText.Text);

                            // Reset for each text item, so a continuation never borrows a book
                            // name from an earlier item.
                            string previousLoaction = "";
                            int endOfLastAdd = 0;
                            foreach (Match entryLocationMatch in locationCollection)
                                {
                                if (!entryLocationMatch.Value.Contains("\r") && !entryLocationMatch.Value.Contains("\n"))
                                    {
                                    var bibleText = entryLocationMatch.Value;
                                    // A match that starts exactly where the previous one ended is
                                    // adjacent text. With the prefix "Rev " taken from "Rev 2:8",
                                    // an adjacent "; 12" becomes "Rev  12".
                                    if (endOfLastAdd == entryLocationMatch.Index)
                                        {
                                        // could be just a continuation
                                        if (bibleText.StartsWith(";"))
                                            {
                                            bibleText = bibleText.Substring(1).Trim();
                                            bibleText = previousLoaction + " " + bibleText;
                                            }
                                        // else ; 19, 101:1  where ";" was already stripped off
                                        }
                                    else
                                        {
                                        // remember the book part ahead of the first number
                                        var index = bibleText.IndexOfAny("123456789".ToCharArray(), 2);
                                        // the first number
                                        if (index != -1)
                                            {
                                            // The search starts at index 2 so a leading numeral
                                            // stays in the prefix: "1 Cor 3:4" gives "1 Cor ".
                                            // Digit 0 is not searched for, and when no digit is
                                            // found the older prefix is kept.
                                            previousLoaction = bibleText.Substring(0, index);
                                            }
                                        }
                                    // Also updated for adjacent matches, so a chain such as "; 12;
                                    // 14" keeps joining onto the same prefix.
                                    endOfLastAdd = entryLocationMatch.Index + entryLocationMatch.Value.Length;
                                    // parse it out so we have a real verseContainer to use
                                    VerseRangeCollection verses = BibleInfo.ParseTypedVerseText(bibleText); // have to be able to handle Rev 2:8-3:1; 12

                                    // Text that parses to no verses adds no comment.
                                    if (verses != null && verses.Count > 0)
                                        {
                                        // The comment text is the location string of the source
                                        // item, built from book code, chapter sequence number and
                                        // item index, not the matched text.
                                        Comment comment = new Comment
                                        {
                                            CommentText = new BookLocation(book.Code, chapter.SequenceNo, i).ToString(),
                                            Location = verses
                                        };

                                        commentaryInfo.AddComment(comment);
                                        }
                                    }
                                }
                            i++;
                            }
                        }

                    }

                if (ImportFinished != null)
                    {
                    // Finished
                    ImportFinished(this, new ImportFinishedEventArgs(null, false));
                    }
                }
            catch (Exception ex)
                {
                if (ImportFinished != null)
                    {
                    ImportFinished(this, new ImportFinishedEventArgs("Import failed, " + ex.Message, true));
                    }
                else
                    {
                    // With no listener for ImportFinished the failure can't be reported, so it is
                    // rethrown with its stack.
                    throw;
                    }
                }
        }

        /// <summary>
        /// Static and compiled, so all instances share it. A match starts with any character except
        /// a line break, "(", "]", "." or space. It may then run through Roman-numeral letters,
        /// digits 0-6 and word characters, and then needs whitespace, a digit and a run of digits,
        /// spaces, ".", ":", "," or "-".
        /// </summary>
        private static Regex _bibleLocationSearchRegEx =
            new Regex(@"[^\r\n(\]. ][IViv0-6 ]*[\w.]*[\t ]+[0-9][\d .:,-]*", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
    }
}
