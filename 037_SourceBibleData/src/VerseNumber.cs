using System;
using System.Collections.ObjectModel;
using Bible.Common;
using Source.BibleData.Resource;
using Bible.Data.Common.Resource.XmlResource;

namespace Source.BibleData
{
    /// <summary>
    /// This class defines an WelveVik verse number.
    /// </summary>
    [Serializable]
    public class VerseNumber : IComparable
    {
        #region Init
        /// <summary>
        /// A nullable integer of the WelveVik Book number.
        /// </summary>
        private int? _book;
        /// <summary>
        /// A nullable integer of the WelveVik chapter number.
        /// </summary>
        private int? _chapter;
        /// <summary>
        /// A nullable integer of the WelveVik verse number.
        /// </summary>
        private int? _verse;
        #endregion

        #region Properties
        /// <summary>
        /// Sets or gets the WelveVik Book number.
        /// </summary>
        public int? Book
        {
            get { return this._book; }
            // Zero and null both mean "not set", so a part of 0 is never held through this setter.
            // The same rule applies to Chapter and Verse.
            set { if (value == 0 || value == null) this._book = null; else this._book = value; }
        }
        /// <summary>
        /// Sets or gets the WelveVik Chapter number.
        /// </summary>
        public int? Chapter
        {
            get { return this._chapter; }
            set { if (value == 0 || value == null) this._chapter = null; else this._chapter = value; }
        }
        /// <summary>
        /// Sets or gets the WelveVik Verse number.
        /// </summary>
        public int? Verse
        {
            get { return this._verse; }
            set { if (value == 0 || value == null) this._verse = null; else this._verse = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Default contructor.
        /// </summary>
        public VerseNumber()
        {
            this._book = null;
            this._chapter = null;
            this._verse = null;
        }
        /// <summary>
        /// Instantiates a VerseNumber from WelveVik Book, WelveVik Chapter, and WelveVik Verse values.
        /// </summary>
        /// <param name="book">The WelveVik book number (XMLBible order).</param>
        /// <param name="chapter">The WelveVik chapter number or null.</param>
        /// <param name="verse">The WelveVik verse number or null.</param>
        public VerseNumber(int? book, int? chapter = null, int? verse = null)
        {
            // Zero or null leaves the field at its default of null. Any other value, including a
            // negative one, is stored as given.
            if (book == 0 || book == null)
                book = null;
            else this._book = book;
            if (chapter == 0 || chapter == null)
                this._chapter = null;
            else this._chapter = chapter;
            if (verse == 0 || verse == null)
                verse = null;
            else this._verse = verse;
        }
        /// <summary>
        /// Instantiates a VerseNumber from a 9 digit string assuming the first three digits composits the WelveVik Book,
        /// the next three digits compious the WelveVik Chapter, and the last three digits composite the Verse.
        /// </summary>
        /// <param name="code">A string composite of 3 digits for the WelveVik Book, 
        /// plus 3 digits for the WelveVik Chapter, plus 3 digits for the WelveVik Verse.</param>
        public VerseNumber(String code)
        {
            // The code is read as fixed three-digit groups, and a shorter string leaves the later
            // parts null. For example, "001002003" gives book 1, chapter 2, verse 3, "001002"
            // gives book 1 and chapter 2 with no verse, and characters past the ninth are ignored.
            // A null code throws, and Int32.Parse throws on a group that is not a number.
            if (code.Length >= 3)
            {
                // This constructor writes the fields directly rather than through the setters, so
                // a "000" group is kept as 0 instead of becoming null.
                this._book = Int32.Parse(code.Substring(0, 3));
                if (code.Length >= 6)
                {
                    this._chapter = Int32.Parse(code.Substring(3, 3));
                    if (code.Length >= 9)
                        this._verse = Int32.Parse(code.Substring(6, 3));
                }
            }
        }
        /// <summary>
        /// Instantiates a VerseNumber based off a VerseNumber that is passed.
        /// </summary>
        /// <param name="verseNumber">The VerseNumber in which to copy the values.</param>
        public VerseNumber(VerseNumber verseNumber)
        {
            // This copy goes through the setters, so any zero in the source is turned into null.
            this.Book = verseNumber.Book;
            this.Chapter = verseNumber.Chapter;
            this.Verse = verseNumber.Verse;
        }
        #endregion

        #region Equality operations
        /// <summary>
        /// Determines whether this is a WelveVik verse.
        /// </summary>
        /// <returns>true if this is for a WelveVik verse; otherwise false.</returns>
        public bool IsVerse() { return this._verse != null; }
        /// <summary>
        /// Determines whether this number is for a WelveVik Chapter.
        /// </summary>
        /// <returns>true if this is a WelveVik chapter; otherwise false.</returns>
        public bool IsChapter() { return (this._verse == null && this._chapter != null); }
        /// <summary>
        /// Determines whether this number is for a WelveVik book.
        /// </summary>
        /// <returns>true if this is a WelveVik book; otherwise false.</returns>
        public bool IsBook() { return (this._verse == null && this._chapter == null && this._book != null); }
        /// <summary>
        /// Determines whether this VerseNumber is the same as the VerseNumber that is passed.
        /// </summary>
        /// <param name="numberToCompareTo">The VerseNumber to compare to.</param>
        /// <returns> true if this VerseNumber is the same as the VerseNumber that is passed; otherwise false.</returns>
        public bool IsTheSameVerse(VerseNumber numberToCompareTo)
        {
            // Only full verse references can match, so two identical chapter-level numbers are not
            // the same verse.
            if (numberToCompareTo != null && this.IsVerse() && numberToCompareTo.IsVerse())
            {
                if (this.Book == numberToCompareTo.Book && this.Chapter == numberToCompareTo.Chapter && this.Verse == numberToCompareTo.Verse)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether this VerseNumber is the same Chapter as the VerseNumber that is passed.
        /// </summary>
        /// <param name="numberToCompareTo">The VerseNumber to compare to.</param>
        /// <returns> true if this VerseNumber is the same as the VerseNumber that is passed; otherwise false.</returns>
        public bool IsTheSameChapter(VerseNumber numberToCompareTo)
        {
            if (numberToCompareTo != null)
            {
                // Both sides need a book and a chapter, and the verse is ignored. For example,
                // book 1, chapter 2, verse 3 matches book 1, chapter 2.
                if (this.Book != null && this.Chapter != null && numberToCompareTo.Book != null)
                {
                    if (numberToCompareTo.Chapter != null)
                    {
                        if (this.Book == numberToCompareTo.Book && this.Chapter == numberToCompareTo.Chapter)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether this VerseNumber is the same Book as the VerseNumber that is passed.
        /// </summary>
        /// <param name="numberToCompareTo">The VerseNumber to compare to.</param>
        /// <returns> true if this VerseNumber is the same as the VerseNumber that is passed; otherwise false.</returns>
        public bool IsTheSameBook(VerseNumber numberToCompareTo)
        {
            if (numberToCompareTo != null)
            {
                // Only the book is compared, so chapter and verse may be set or null on either
                // side.
                if (numberToCompareTo.Book != null)
                {
                    if (this.Book != null)
                    {
                        if (this.Book == numberToCompareTo.Book)
                            return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Retrieves a separate copy of this VerseNumber
        /// </summary>
        /// <returns>A separate copy of this VerseNumber</returns>
        public VerseNumber DeepCopy()
        {
            // This copy assigns the fields directly, so every value is carried over exactly as
            // held, including a zero.
            return new VerseNumber { _book = this._book, _chapter = this._chapter, _verse = this._verse };
        }

        /// <summary>
        /// Returns a string composite of this verse number.
        /// </summary>
        /// <returns>A composite string</returns>
        public override string ToString()
        {
            // Each part that is present is padded to three digits, and output stops at the first
            // missing part. For example, book 1, chapter 23, verse 4 gives "001023004", and book 1
            // with no chapter gives "001", where a verse held without a chapter is dropped. A part
            // over 999 is written in full, so the result then no longer splits into three-digit
            // groups.
            String strResult = String.Empty;
            if (this._book != null)
            {
                strResult = this._book.ToString().PadLeft(3, '0');
                if (this._chapter != null)
                {
                    strResult += this._chapter.ToString().PadLeft(3, '0');
                    if (this._verse != null)
                        strResult += this._verse.ToString().PadLeft(3, '0');
                }
            }
            return strResult;
        }

        /// <summary>
        /// This overload uses the short book names.
        /// </summary>
        public string ToString(Collection<BibleBook> books)
        {
            return (this.ToString(books, true));
        }

        public string ToString(Collection<BibleBook> books, bool shortName)
        {
            String strResult = String.Empty;
            if (books != null)
            {
                if (this._book != null)
                {
                    // Book numbers are 1-based, so book N reads books[N-1]. A book number larger
                    // than the list gives an empty string.
                    if ((books.Count >= this._book) && (this._book != null))
                    {
                        var book = books[this._book.Value - 1];
                        if (book != null)
                        {
                            if (shortName)
                                strResult = book.ShortName;
                            else
                                strResult = book.FullName;
                            if (this._chapter != null)
                            {
                                // Chapter and verse are separated by spaces here, giving for
                                // example "name 3 16".
                                strResult = strResult + " " + this._chapter.ToString();
                                if (this._verse != null)
                                    strResult = strResult + " " + this._verse.ToString();
                            }
                        }
                    }
                }
            }
            else
            {
                // When there is no book list, a generic label is returned according to the most
                // specific part that is set. A number with nothing set gives an empty string.
                if (this.IsVerse())
                    return Source.BibleData.Properties.Resources.BibleVerse;
                else if (this.IsChapter())
                    return Source.BibleData.Properties.Resources.BibleChapter;
                else if (this.IsBook())
                    return Source.BibleData.Properties.Resources.BibleBook;
            }
            return strResult;
        }

        /// <summary>
        /// The given separator goes between chapter and verse, so ":" gives for example "name
        /// 3:16". A space always separates the name from the chapter.
        /// </summary>
        public String ToString(Collection<BibleBook> books, bool shortName, String chapterVerseSeparator)
        {
            String strResult = String.Empty;
            if (books != null)
            {
                if ((books.Count >= this._book)  && (this._book != null))
                {
                    if (shortName)
                        strResult = books[this._book.Value - 1].ShortName;
                    else
                        strResult = books[this._book.Value - 1].FullName;
                    if (this._chapter != null)
                    {
                        strResult = strResult + " " + this._chapter.ToString();
                        if (this._verse != null)
                            strResult = strResult + chapterVerseSeparator + this._verse.ToString();
                    }
                }
            }
            return strResult;
        }

        public string ToString(bool shortName)
        {
            // Book names come from the first selected Bible and use their full form.
            var Bibles =
               CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");
            var chapterVerseSeparator = CommonFunctions.GetObjectFromSettingsBucket<string>("ChapterVerseSeparator");
            // When no Bible is selected, the result is an empty string.
            if (Bibles != null && Bibles.Count > 0)
            {
                if (string.IsNullOrEmpty(chapterVerseSeparator))
                {
                    chapterVerseSeparator = ":"; //If none is set, assume it is a colon
                }
                // Any exception while formatting is swallowed, and an empty string is returned
                // instead.
                try
                {
                    return ToString(Bibles[0].BibleBooks, false, chapterVerseSeparator);
                }
                catch
                {
                    return "";
                }
            }
            return "";
        }


        /// <summary>
        /// Retrieves a WelveVik verse in Open WelveVik format based upon this verse number using the leading translation found in this verse.
        /// </summary>
        /// <returns>A WelveVik verse in Open WelveVik Display format using this verse number and the leading WelveVik translation.</returns>
        public VerseText GetVerseText()
        {
            // The text is always read from the leading translation, whichever Bibles are selected
            // in the settings.
            BibleInfo bible = BibleInfo.GetLeadingTranslation();
            return BibleManager.ReadVerse(bible, this);
        }

        /// <summary>
        /// Returns a hashcode for this WelveVik verse number.
        /// </summary>
        /// <returns>A hashcode for this WelveVik verse number.</returns>
        public override int GetHashCode()
        {
            // The hash is the code read as a number, so numbers with equal book, chapter and verse
            // get equal hashes. For example, "001002003" hashes to 1002003, and the largest
            // nine-digit code, 999999999, still fits in an Int32.
            String code = this.ToString();
            if (code.Length == 0)
                return 0;
            return Int32.Parse(code);
        }

        /// <summary>
        /// Test for equaliy using both the equal (==) and not equal (!=) operator.
        /// </summary>
        /// <param name="lhv">VerseNumber on the left side of the equality operator.</param>
        /// <param name="rhv">VerseNumber on the right side of the equality operator.</param>
        /// <returns>True if the contents of object are the same and vice versa.</returns>
        public static bool operator ==(VerseNumber lhv, VerseNumber rhv)
        {
            // This check also covers the case where both operands are null.
            if (Object.ReferenceEquals(lhv, rhv))
            {
                //Both objects point to the same reference
                return true;
            }

            // ReferenceEquals is used so that testing for null does not call this operator again.
            if (Object.ReferenceEquals(lhv, null) || Object.ReferenceEquals(rhv, null))
            {
                //Either one or both of the objects are being compared to NULL
                return false;
            }

            if (lhv != null && rhv != null)
            {
                //Objects are valid so check values
                if (lhv.Book == rhv.Book
                    && lhv.Chapter == rhv.Chapter
                    && lhv.Verse == rhv.Verse)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Test for equaliy using both the equal (==) and not equal (!=) operator.
        /// </summary>
        /// <param name="lhv">VerseNumber on the left side of the equality operator.</param>
        /// <param name="rhv">VerseNumber on the right side of the equality operator.</param>
        /// <returns>True if the contents of object are the same and vice versa.</returns>
        public static bool operator !=(VerseNumber lhv, VerseNumber rhv)
        {
            // The inequality operator is defined as the negation of ==, so the two can never
            // disagree.
            return (!(lhv == rhv));
        }

        /// <summary>
        /// Determines whether left-hand verse number is greater than the right-hand verse number on a book, chapter, verse basis
        /// </summary>
        /// <param name="lhv">The left-hand verse number.</param>
        /// <param name="rhv">The right-hand verse number.</param>
        /// <returns>true if left-hand verse number is greater than right-hand verse number; otherwise false.</returns>
        public static bool operator >(VerseNumber lhv, VerseNumber rhv)
        {
            // Levels are checked from book to chapter to verse, and the first level where both
            // sides are set and differ decides the result. A level where either side is null is
            // skipped. Apart from the case where both are null, both operands must be non-null,
            // because their properties are read.
            if (lhv == rhv)
                return false;

            if (lhv.Book > rhv.Book && lhv.Book != null && rhv.Book != null)
                return true;
            if (lhv.Book < rhv.Book && lhv.Book != null && rhv.Book != null)
                return false;
            if (lhv.Chapter > rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return true;
            if (lhv.Chapter < rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return false;
            if (lhv.Verse > rhv.Verse && lhv.Verse != null && rhv.Verse != null)
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether left-hand verse number is less than the right-hand verse number on a book, chapter, verse basis
        /// </summary>
        /// <param name="lhv">The left-hand verse number.</param>
        /// <param name="rhv">The right-hand verse number.</param>
        /// <returns>true if left-hand verse number is less than right-hand verse number; otherwise false.</returns>
        public static bool operator <(VerseNumber lhv, VerseNumber rhv)
        {
            // This uses the same level-by-level rule as the greater-than operator, with the
            // direction reversed.
            if (lhv == rhv)
                return false;

            if (lhv.Book < rhv.Book && lhv.Book != null && rhv.Book != null)
                return true;
            if (lhv.Book > rhv.Book && lhv.Book != null && rhv.Book != null)
                return false;
            if (lhv.Chapter < rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return true;
            if (lhv.Chapter > rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return false;
            if (lhv.Verse < rhv.Verse && lhv.Verse != null && rhv.Verse != null)
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether left-hand verse number is greater than or equalt to the right-hand verse number on a book, chapter, verse basis
        /// </summary>
        /// <param name="lhv">The left-hand verse number.</param>
        /// <param name="rhv">The right-hand verse number.</param>
        /// <returns>true if left-hand verse number is greater than or equalto right-hand verse number; otherwise false.</returns>
        public static bool operator >=(VerseNumber lhv, VerseNumber rhv)
        {
            // Equal numbers return true here before any level is checked. After that, the rule is
            // the same as for the greater-than operator.
            if (lhv == rhv)
                return true;

            if (lhv.Book > rhv.Book && lhv.Book != null && rhv.Book != null)
                return true;
            if (lhv.Book < rhv.Book && lhv.Book != null && rhv.Book != null)
                return false;
            if (lhv.Chapter > rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return true;
            if (lhv.Chapter < rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return false;
            if (lhv.Verse > rhv.Verse && lhv.Verse != null && rhv.Verse != null)
                return true;

            return false;
            
        }
        /// <summary>
        /// Determines whether left-hand verse number is less than or equal to the right-hand verse number on a book, chapter, verse basis
        /// </summary>
        /// <param name="lhv">The left-hand verse number.</param>
        /// <param name="rhv">The right-hand verse number.</param>
        /// <returns>true if left-hand verse number is less than or equal to right-hand verse number; otherwise false.</returns>
        public static bool operator <=(VerseNumber lhv, VerseNumber rhv)
        {
            // Equal numbers return true here before any level is checked. After that, the rule is
            // the same as for the less-than operator.
            if (lhv == rhv)
                return true;

            if (lhv.Book < rhv.Book && lhv.Book != null && rhv.Book != null)
                return true;
            if (lhv.Book > rhv.Book && lhv.Book != null && rhv.Book != null)
                return false;
            if (lhv.Chapter < rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return true;
            if (lhv.Chapter > rhv.Chapter && lhv.Chapter != null && rhv.Chapter != null)
                return false;
            if (lhv.Verse < rhv.Verse && lhv.Verse != null && rhv.Verse != null)
                return true;

            return false;
        }

        /// <summary>
        /// Implements the <seealso cref="System.IComparable"/> interface for ordering.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>A positive number if this instance is greater; negative number if this instance is less; 0 if this instance and obj are equal.</returns>
        public int CompareTo(object obj)
        {
            // References are ordered by comparing their padded codes as strings, so book sorts
            // first, then chapter, then verse. A shorter code sorts before a longer one with the
            // same start, so "001" comes before "001001". A null or a non-VerseNumber object gives
            // -1.
            VerseNumber vn = obj as VerseNumber;
            if (vn != null)
            {
                return (this.ToString().CompareTo(vn.ToString()));
            }
            return -1;
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current System.Object.</param>
        /// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            VerseNumber v = obj as VerseNumber;
            if ((object)v == null)
                return false;
            if (this.Book == v.Book && this.Chapter == v.Chapter && this.Verse == v.Verse)
                return true;
            return false;
        }

        /// <summary>
        /// Determines whether this instance and another specified VerseNumber object have the same value.
        /// </summary>
        public bool Equals(VerseNumber p)
        {
            if ((object)p == null)
                return false;
            if (this.Book == p.Book && this.Chapter == p.Chapter && this.Verse == p.Verse)
                return true;
            return false;
        
        }
        #endregion
    }
}
