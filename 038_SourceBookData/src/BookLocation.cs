/*
 * Identifies a place in a book as a book code plus an optional chapter number and paragraph
 * number, parsed from or rendered to a separator-delimited code such as "abc|2|5". Both
 * constructors resolve the book through BookInfo.GetBookByShortName and keep the numbers only when
 * a book is found. The resolved book drives chapter lookup and the readable title text, while
 * equality, hashing and ordering compare only the code and the two numbers. ToString builds
 * LocationCode on its first call and caches it.
 */
using System;
using System.Collections.Generic;

namespace Source.BookData
{
    public class BookLocation : IComparable
    {
        public const char SEPARATOR = '|';

        /// <summary>
        /// Resolved book, or null when the code matched no known book; IsValid, GetBookChapter and
        /// GetReadableLocation all depend on it.
        /// </summary>
        private BookInfo BookInfo { get; set; }

        public BookLocation(string locationCode)
        {
            int chapterIndex = -1;
            int paragraphIndex = -1;
            string bookShortName = string.Empty;
            // Example: "abc|2|5" splits into three parts, giving book "abc", chapter 2 and
            // paragraph 5. A part that fails to parse leaves that number null, and four or more
            // parts match no case, so the book name stays empty.
            string[] parts = locationCode.Split(SEPARATOR);
            switch (parts.Length)
            {
                case 1:
                    bookShortName = parts[0];
                    break;
                case 2:
                    bookShortName = parts[0];
                    if (Int32.TryParse(parts[1], out chapterIndex))
                        ChapterNumber = chapterIndex;
                    break;
                case 3:
                    bookShortName = parts[0];
                    if (Int32.TryParse(parts[1], out chapterIndex))
                        ChapterNumber = chapterIndex;
                    if (Int32.TryParse(parts[2], out paragraphIndex))
                        ParagraphNumber = paragraphIndex;
                    break;
            }
            BookInfo = BookInfo.GetBookByShortName(bookShortName);
            // When the book is unknown the parsed numbers are cleared and BookCode stays null, so
            // the location is not valid.
            if (BookInfo != null)
                BookCode = bookShortName;
            else
            {
                ChapterNumber = null;
                ParagraphNumber = null;
            }
        }

        /// <summary>
        /// With an unknown book code nothing is stored, so BookCode and both numbers stay null.
        /// </summary>
        public BookLocation(string bookCode, int? chapterNumber = null, int? paragraphNumber = null)
        {
            BookInfo = BookInfo.GetBookByShortName(bookCode);
            if (BookInfo != null)
            {
                BookCode = bookCode;
                ChapterNumber = chapterNumber;
                ParagraphNumber = paragraphNumber;
            }
        }

        /// <summary>
        /// Neither constructor sets this; ToString fills it in on its first call.
        /// </summary>
        public string LocationCode { get; set; }

        public string BookCode { get; set; }

        public int? ChapterNumber { get; set; }

        public int? ParagraphNumber { get; set; }

        public BookInfo GetBookInfo()
        {
            return BookInfo;
        }

        public BookChapter GetBookChapter()
        {
            if (ChapterNumber != null && BookInfo != null)
            {
                // ChapterNumber is used directly as a zero-based index into Chapters; a number
                // equal to or past Count yields null.
                if (BookInfo.Chapters.Count > ChapterNumber)
                {
                    return GetBookInfo().Chapters[ChapterNumber.GetValueOrDefault()];
                }
            }
            return null;
        }

        public bool IsValid()
        {
            if (BookInfo != null)
            {
                // A location is valid only when its book resolved and it has a chapter number; the
                // paragraph is optional.
                return ChapterNumber != null;
            }
            return false;
        }

        public string GetReadableLocation(bool withParagraphNumber = false)
        {
            // Example: book title "T", chapter title "C" and paragraph 3 give "T; C, (3)" when
            // withParagraphNumber is true, and "T; C" otherwise.
            var readableLocation = "";
            if (BookInfo != null)
            {
                readableLocation = BookInfo.Title;
            }
            var chapter = GetBookChapter();
            if (chapter != null)
            {
                readableLocation += "; " + GetBookChapter().Title;
            }
            if (withParagraphNumber)
            {
                if (ParagraphNumber != null)
                {
                    readableLocation += String.Format(", ({0})", ParagraphNumber);
                }
            }
            return readableLocation;
        }

        public override string ToString()
        {
            // The code is built only while LocationCode is empty, so later changes to BookCode or
            // the numbers are not reflected. With no BookCode it returns the stored LocationCode,
            // which may be null.
            if (String.IsNullOrEmpty(LocationCode) && !String.IsNullOrEmpty(BookCode))
            {
                LocationCode = BookCode;
                if (ChapterNumber != null)
                {
                    // Book "abc" with chapter 2 and paragraph 5 yields "abc|2|5".
                    LocationCode += String.Format("{0}{1}", SEPARATOR, ChapterNumber);
                }
                if (ParagraphNumber != null)
                {
                    LocationCode += String.Format("{0}{1}", SEPARATOR, ParagraphNumber);
                }
            }
            return LocationCode;
        }

        public static bool operator ==(BookLocation lhv, BookLocation rhv)
        {
            // The reference checks come first, so null compared with null is true and null
            // compared with a location is false, without any member being read.
            if (ReferenceEquals(lhv, rhv))
            {
                return true;
            }
            if (ReferenceEquals(lhv, null) || ReferenceEquals(rhv, null))
            {
                return false;
            }

            if(lhv != null && rhv != null)
            {
                if(lhv.BookCode == rhv.BookCode)
                {
                    // Lifted == on nullable ints treats two nulls as equal, so a missing chapter
                    // matches only another missing chapter.
                    if (lhv.ChapterNumber == rhv.ChapterNumber && lhv.ChapterNumber.HasValue == rhv.ChapterNumber.HasValue)
                    {
                        if (lhv.ParagraphNumber == rhv.ParagraphNumber && lhv.ParagraphNumber.HasValue == rhv.ParagraphNumber.HasValue)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool operator !=(BookLocation lhv, BookLocation rhv)
        {
            return !(lhv == rhv);
        }

        public static bool operator >(BookLocation lhv, BookLocation rhv)
        {
            if (lhv == rhv)
                return false;

            // Locations in different books are ordered by string comparison of their codes alone;
            // the left BookCode must be non-null here.
            if (!lhv.BookCode.Equals(rhv.BookCode))
            {
                return lhv.BookCode.CompareTo(rhv.BookCode) > 0;
            }
            // Chapters decide the order only when both have a value; otherwise the comparison
            // falls through to the paragraphs.
            if (lhv.ChapterNumber > rhv.ChapterNumber && (lhv.ChapterNumber.HasValue && rhv.ChapterNumber.HasValue))
            {
                return true;
            }
            if (lhv.ChapterNumber < rhv.ChapterNumber && (lhv.ChapterNumber.HasValue && rhv.ChapterNumber.HasValue))
            {
                return false;
            }
            if(lhv.ParagraphNumber > rhv.ParagraphNumber && (lhv.ParagraphNumber.HasValue && rhv.ParagraphNumber.HasValue))
            {
                return true;
            }
            return lhv.ParagraphNumber < rhv.ParagraphNumber && (lhv.ParagraphNumber.HasValue && rhv.ParagraphNumber.HasValue) ? false : false;
        }

        public static bool operator <(BookLocation lhv, BookLocation rhv)
        {
            if (lhv == rhv)
                return false;

            if (!lhv.BookCode.Equals(rhv.BookCode))
            {
                return lhv.BookCode.CompareTo(rhv.BookCode) < 0;
            }
            if (lhv.ChapterNumber < rhv.ChapterNumber && (lhv.ChapterNumber.HasValue && rhv.ChapterNumber.HasValue))
            {
                return true;
            }
            if (lhv.ChapterNumber > rhv.ChapterNumber && (lhv.ChapterNumber.HasValue && rhv.ChapterNumber.HasValue))
            {
                return false;
            }
            if (lhv.ParagraphNumber < rhv.ParagraphNumber && (lhv.ParagraphNumber.HasValue && rhv.ParagraphNumber.HasValue))
            {
                return true;
            }
            return lhv.ParagraphNumber > rhv.ParagraphNumber && (lhv.ParagraphNumber.HasValue && rhv.ParagraphNumber.HasValue) ? false : false;
        }

        public static bool operator >=(BookLocation lhv, BookLocation rhv)
        {
            // The >= and <= operators add the equality case to the strict operators.
            if (lhv == rhv)
                return true;

            return lhv > rhv;
        }

        public static bool operator <=(BookLocation lhv, BookLocation rhv)
        {
            if (lhv == rhv)
                return true;

            return lhv < rhv;
        }

        public int CompareTo(object obj)
        {
            // Starts at -1, so a null or non-BookLocation argument sorts this location first.
            int locationResult = -1;
            
            BookLocation location = obj as BookLocation;

            if(location != null)
            {
                locationResult = BookCode.CompareTo(location.BookCode);
                if(locationResult == 0)
                {
                    // Uses the chapter difference, e.g. chapter 4 against chapter 2 gives 2; both
                    // locations need a chapter number or Value throws.
                    locationResult = ChapterNumber.Value - location.ChapterNumber.Value;

                    if(locationResult == 0)
                    {
                        // Paragraphs break a tie only when both locations have one; otherwise
                        // locations in the same chapter compare as 0.
                        if(ParagraphNumber.HasValue)
                        {
                            if(location.ParagraphNumber.HasValue)
                            {
                                locationResult = ParagraphNumber.Value - location.ParagraphNumber.Value;
                            }
                        }
                    }
                }
            }

            return locationResult;
        }

        public override bool Equals(object obj)
        {
            var target = obj as BookLocation;
            // Repeats the same three-field comparison as operator ==, so Equals and == agree.
            if (target == null)
                return false;
            
            if(!ReferenceEquals(target, null))
            {
                if (BookCode == target.BookCode)
                {
                    if (ChapterNumber == target.ChapterNumber && ChapterNumber.HasValue == target.ChapterNumber.HasValue)
                    {
                        if (ParagraphNumber == target.ParagraphNumber && ParagraphNumber.HasValue == target.ParagraphNumber.HasValue)
                        {
                            return true;
                        }
                    }
                }

            }
            else
            {
                return false;
            }

            return false;
        }

        public bool Equals(BookLocation location)
        {
            // Typed overload, chosen when the argument is statically a BookLocation, so no cast is
            // needed.
            if (!ReferenceEquals(location, null))
            {
                if (BookCode == location.BookCode)
                {
                    if (ChapterNumber == location.ChapterNumber && ChapterNumber.HasValue == location.ChapterNumber.HasValue)
                    {
                        if (ParagraphNumber == location.ParagraphNumber && ParagraphNumber.HasValue == location.ParagraphNumber.HasValue)
                        {
                            return true;
                        }
                    }
                }

            }
            else
            {
                return false;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares. A null nullable hashes to 0, and
            // shifting the paragraph hash makes swapped chapter and paragraph values tend to hash
            // differently.
            return (BookCode == null ? 0 : BookCode.GetHashCode()) ^ ChapterNumber.GetHashCode() ^ (ParagraphNumber.GetHashCode() << 16);
        }
    }
}
