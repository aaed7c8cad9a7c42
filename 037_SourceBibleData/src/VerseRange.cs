/*
 * Holds a start and end VerseNumber and works with them in three ways: it fetches the covered
 * verse texts from the leading translation, tests whether a verse lies between the ends, and
 * formats the range as text. The formatting overloads build on each other. ToString(bool) reads
 * the selected bibles and the separator from the settings bucket and hands the first bible's book
 * list to the three-argument overload. That overload writes the start reference, then only the
 * parts of the end that differ from it. A missing end, or ends that compare equal, is written as a
 * single verse.
 */
#pragma warning disable 1591

using System;
using System.Collections.ObjectModel;

namespace Source.BibleData
{
    [Serializable]
    public class VerseRange
    {
        public VerseNumber VerseFrom { get; set; }
        public VerseNumber VerseTo { get; set; }

        public VerseRange()
        {
        }

        public VerseRange(VerseNumber singleVerse)
        {
            // Both ends point to one object, so the formatting code here and in
            // VerseRangeCollection treats the range as one verse.
            VerseFrom = VerseTo = singleVerse;
        }

        public VerseRange(string from, string to)
        {
            VerseFrom = new VerseNumber(from);
            VerseTo = new VerseNumber(to);
        }

        public VerseRange(VerseNumber from, VerseNumber to)
        {
            VerseFrom = from;
            VerseTo = to;
        }

        public Collection<VerseText> GetVersesInRange()
        {
            // Returns null when no leading translation exists, so callers such as
            // VerseRangeCollection.GetVersesInRange must check for it.
            var lead = BibleInfo.GetLeadingTranslation();
            if (lead != null)
            {
                var result = lead.ReadBibleText(this);
                return result;
            }
            return null;
        }

        public bool IsVerseWithinRange(VerseNumber currentNumber)
        {
            // A range with only one end set matches just the verse at that end.
            if (VerseFrom != null && VerseTo == null && currentNumber == VerseFrom)
            {
                return true;
            }

            if (VerseFrom == null && VerseTo != null && currentNumber == VerseTo)
            {
                return true;
            }

            // In every other case the result rests on VerseNumber's comparison operators and
            // includes both ends.
            if (currentNumber >= VerseFrom && currentNumber <= VerseTo)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            // A null start gives an empty start part, and "-end" is appended only when an end
            // exists and differs from the start, as in "a-b".
            var res = VerseFrom != null ? VerseFrom.ToString() : "";
            if (VerseFrom != VerseTo && VerseTo != null)
            {
                res += "-" + VerseTo.ToString();
            }
            return res;
        }

        public string ToString(bool shortName)
        {
            // Falls back to ':' when no separator is stored. Returns an empty string when no
            // bibles are selected or when formatting throws.
            var bible = Bible.Common.CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");
            var separator = Bible.Common.CommonFunctions.GetObjectFromSettingsBucket<string>("ChapterVerseSeparator");
            if (bible != null && bible.Count > 0)
            {
                if (string.IsNullOrEmpty(separator))
                {
                    separator = ":";
                }

                // Any exception from formatting is swallowed here, so the caller gets an empty
                // string.
                try
                {
                    return ToString(bible[0].BibleBooks, shortName, separator);
                }
                catch
                {
                }
            }

            return "";
        }

        public string ToString(Collection<BibleBook> books, bool shortName, string chapterVerseSeparator)
        {
            // A single reference, or a range with no end, is formatted by VerseNumber itself.
            if (VerseFrom == VerseTo || VerseTo == null)
            {
                return VerseFrom != null ? VerseFrom.ToString(books, shortName, chapterVerseSeparator) : "";
            }
            var result = string.Empty;

            // Book is a 1-based index into books, hence the -1. A null book, or a book number
            // above the list count, leaves the result empty.
            if (books != null && books.Count >= VerseFrom.Book && VerseFrom.Book != null)
            {
                if (shortName)
                {
                    result = books[VerseFrom.Book.Value - 1].ShortName;
                }
                else
                {
                    result = books[VerseFrom.Book.Value - 1].FullName;
                }

                if (VerseFrom.Chapter != null)
                {
                    result += " " + VerseFrom.Chapter.ToString();
                    if (VerseFrom.Verse != null)
                    {
                        result += chapterVerseSeparator + VerseFrom.Verse.ToString();
                    }
                }

                // The end part drops whatever matches the start: the same book is left out, the
                // same chapter in the same book is left out, and the same verse in the same
                // chapter is left out.
                result += " - ";
                // Example: from book 1 3:16 to book 1 3:18 gives "<name> 3:16 - 18". The end
                // shares the book, so no name is written, and it shares the chapter, so newChapter
                // is false and only the differing verse is added.
                if (books != null && books.Count >= VerseTo.Book && VerseTo.Book != null)
                {
                    if (VerseFrom.Book != VerseTo.Book)
                    {
                        if (shortName)
                        {
                            result += books[VerseTo.Book.Value - 1].ShortName;
                        }
                        else
                        {
                            result += books[VerseTo.Book.Value - 1].FullName;
                        }
                    }

                    if (VerseTo.Chapter != null)
                    {
                        var newChapter = VerseFrom.Book != VerseTo.Book || VerseFrom.Chapter != VerseTo.Chapter;
                        if (newChapter)
                        {
                            // The chapter is added when the book or chapter changes, followed by
                            // the separator when an end verse exists; otherwise only the end verse.
                            result += " " + VerseTo.Chapter.ToString();
                            if (VerseTo.Verse != null)
                            {
                                result += chapterVerseSeparator;
                            }
                        }
                        if (VerseTo.Verse != null)
                        {
                            // Within the same book and chapter, the end verse is written only if
                            // it differs from the start verse.
                            if (newChapter || VerseFrom.Verse != VerseTo.Verse)
                            {
                                result += VerseTo.Verse.ToString();
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
