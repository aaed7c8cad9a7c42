/*
 * Holds a list of verse ranges with three uses: parsing from and writing to a compact
 * ';'-separated form, formatting a readable reference list, and expansion into verse texts. The
 * readable form groups consecutive ranges. A range in the same book as the previous range's end
 * drops the book name. If it also stays in that chapter, only its verse numbers are written.
 * ToString(bool) reads the selected bibles and the separator from the settings and passes the
 * first bible's books to the three-argument overload. GetVersesInRange joins the verses of each
 * range in list order.
 */
#pragma warning disable 1591

using System;
using System.Collections.ObjectModel;
using System.Text;

namespace Source.BibleData
{
    [Serializable]
    public class VerseRangeCollection : Collection<VerseRange>
    {
        public VerseRangeCollection()
        {
        }

        /// <summary>
        /// Splits on ';' into ranges and each range on '-', so "a-b;c" gives range a-b and the
        /// single verse c, as ToString writes them.
        /// </summary>
        public VerseRangeCollection(string ranges)
        {
            // A null string throws here. A trailing ';' yields an empty part that is still turned
            // into a VerseNumber.
            foreach (var strRange in ranges.Split(';'))
            {
                var ends = strRange.Split('-');
                if (ends.Length == 1)
                {
                    var number = new VerseNumber(ends[0]);
                    Add(new VerseRange(number));
                }
                else
                {
                    // Only the first two '-' pieces are used; any further pieces are ignored.
                    Add(new VerseRange(ends[0], ends[1]));
                }
            }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var range in this)
            {
                // A single verse is written once, otherwise as "from-to", and every range is
                // followed by ';'.
                if (range.VerseFrom == range.VerseTo)
                {
                    builder.AppendFormat("{0};", range.VerseFrom);
                }
                else
                {
                    builder.AppendFormat("{0}-{1};", range.VerseFrom, range.VerseTo);
                }
            }

            // Removes the final ';' after the last range.
            if (builder.Length > 1) builder.Length--;
            return builder.ToString();
        }

        public string ToString(bool shortName)
        {
            // Uses the same settings lookup as VerseRange.ToString(bool). The separator defaults
            // to ':', and missing bibles or any exception give an empty string.
            var bible = Bible.Common.CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");
            var separator = Bible.Common.CommonFunctions.GetObjectFromSettingsBucket<string>("ChapterVerseSeparator");
            if (bible != null && bible.Count > 0)
            {
                if (string.IsNullOrEmpty(separator))
                {
                    separator = ":";
                }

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
            // Zero ranges give an empty string. One range is formatted in full by VerseRange, with
            // the given separator.
            switch (Count)
            {
                case 0:
                    return "";
                case 1:
                    return this[0].ToString(books, shortName, chapterVerseSeparator);
                default:
                    {
                        var builder = new StringBuilder();
                        // Holds the end of the last range written, which decides how much of the
                        // next range can be left out.
                        VerseNumber previousNumber = null;
                        foreach (var range in this)
                        {
                            // The first range, or a range whose start is in another book according
                            // to IsTheSameBook, is written in full by VerseRange and separated
                            // from earlier text by "; ".
                            if (previousNumber == null || !previousNumber.IsTheSameBook(range.VerseFrom))
                            {
                                if (builder.Length > 0)
                                {
                                    builder.Append("; ");
                                }
                                builder.AppendFormat("{0}", range.ToString(books, shortName, chapterVerseSeparator));
                            }
                            else
                            {
                                // Both ends lie in the chapter where the previous range ended, so
                                // only verse numbers follow ", ". A start without a verse appends
                                // nothing here. Example: after a range ending at 3:16, the range
                                // 3:18-20 adds ", 18-20".
                                if (previousNumber.IsTheSameChapter(range.VerseFrom) && previousNumber.IsTheSameChapter(range.VerseTo))
                                {
                                    if (range.VerseFrom.IsVerse() && builder.Length > 0)
                                    {
                                        builder.Append(", ");
                                        if (range.VerseFrom == range.VerseTo)
                                        {
                                            builder.AppendFormat("{0}", range.VerseFrom.Verse);
                                        }
                                        else
                                        {
                                            builder.AppendFormat("{0}-{1}", range.VerseFrom.Verse, range.VerseTo.Verse);
                                        }
                                    }
                                }
                                else
                                {
                                    // Same book but another chapter, so the book name is dropped.
                                    // Chapter and verse are joined with a literal ':' here,
                                    // whatever chapterVerseSeparator is. Example: after 3:16, a
                                    // single verse 4:1 adds "; 4:1".
                                    if (builder.Length > 0)
                                    {
                                        builder.Append("; ");
                                    }
                                    if (range.VerseFrom.IsVerse())
                                    {
                                        if (range.VerseFrom == range.VerseTo)
                                        {
                                            builder.AppendFormat("{0}:{1}", range.VerseFrom.Chapter, range.VerseFrom.Verse);
                                        }
                                        else
                                        {
                                            // The end chapter is repeated only when the range
                                            // crosses chapters, as in "4:1-5:2"; otherwise the
                                            // form is "4:1-3".
                                            if (range.VerseFrom.IsTheSameChapter(range.VerseTo))
                                            {
                                                builder.AppendFormat("{0}:{1}-{2}", range.VerseFrom.Chapter, range.VerseFrom.Verse, range.VerseTo.Verse);
                                            }
                                            else
                                            {
                                                builder.AppendFormat("{0}:{1}-{2}:{3}", range.VerseFrom.Chapter, range.VerseFrom.Verse, range.VerseTo.Chapter, range.VerseTo.Verse);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A range without a verse start writes chapter numbers
                                        // alone, such as "4" or "4-6".
                                        if (range.VerseFrom == range.VerseTo)
                                        {
                                            builder.AppendFormat("{0}", range.VerseFrom.Chapter);
                                        }
                                        else
                                        {
                                            builder.AppendFormat("{0}-{1}", range.VerseFrom.Chapter, range.VerseTo.Chapter);
                                        }
                                    }
                                }
                            }
                            // The end, not the start, is kept, so the next range is compared with
                            // where this one stopped.
                            previousNumber = range.VerseTo;
                        }
                        return builder.ToString();
                    }
            }
        }

        public Collection<VerseText> GetVersesInRange()
        {
            // Ranges whose lookup returns null add nothing, so with no leading translation the
            // result is an empty collection rather than null.
            var result = new Collection<VerseText>();
            foreach (var range in this)
            {
                var rangeResult = range.GetVersesInRange();
                if (rangeResult != null)
                {
                    foreach (var text in rangeResult)
                    {
                        result.Add(text);
                    } 
                }
            }
            return result;
        }
    }
}
