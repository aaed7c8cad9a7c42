using System;
using System.Collections.ObjectModel;

namespace Source.BibleData
{
    /// <summary>
    /// Represents a named chapter.
    /// </summary>
    [Serializable]
    public class Chapter
    {
        #region Private Fields
        private VerseNumber _code;
        private int _chapterNumber;
        private BibleBook _bibleBook;

        /// <summary>
        /// Stays null until the verses are loaded, and null is the marker that they have not been
        /// read yet.
        /// </summary>
        private Collection<VerseText> _verses;
        #endregion
        #region Properties
        /// <summary>
        /// Code of this chapter (includes chapter number and book name).
        /// </summary>
        public VerseNumber Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        /// <summary>
        /// The number of this chapter.
        /// </summary>
        public int ChapterNumber
        {
            get
            {
                return _chapterNumber;
            }
        }

        /// <summary>
        /// Gets the Bible book, holding this chapter.
        /// </summary>
        public BibleBook BibleBook
        {
            get
            {
                return _bibleBook;
            }
        }

        /// <summary>
        /// Gets the code of the translation to use.
        /// </summary>
        public string TranslationCode
        {
            get
            {
                // Returns null when the chapter has no book or the book has no Bible, for example
                // after the parameterless constructor.
                if (this._bibleBook != null && this._bibleBook.Bible != null)
                {
                    return this._bibleBook.Bible.Code;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the translation name to use.
        /// </summary>
        public string TranslationName
        {
            get
            {
                if (this._bibleBook != null && this._bibleBook.Bible != null)
                {
                    return this._bibleBook.Bible.Title;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the verses in this chapter, loading them first if needed.
        /// </summary>
        public Collection<VerseText> Verses
        {
            // Loads on first access; if there is no book, the read is skipped and null is
            // returned, so callers must handle null.
            get
            {
                if (_verses == null)
                {
                    this.ReadVerses();
                }
                return _verses;
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Creates an uninitialized instance.
        /// </summary>
        public Chapter()
        {
        }

        /// <summary>
        /// Creates a instance with the given data, but not loaded verses.
        /// </summary>
        /// <param name="code">Code of chapter.</param>
        /// <param name="bibleBook">BibleBook of this chapter.</param>
        public Chapter(VerseNumber code, BibleBook bibleBook)
        {
            this._bibleBook = bibleBook;
            this._verses = null;
            this._code = code;
            // Requires code.Chapter to have a value; a code without a chapter throws
            // InvalidOperationException here.
            this._chapterNumber = code.Chapter.Value;
        }

        /// <summary>
        /// Creates a complete initialized chapter.
        /// </summary>
        /// <param name="verses">Collection of all unparsed verses.</param>
        /// <param name="code">Code of chapter.</param>
        /// <param name="bibleBook">Bible book this chapter belongs to.</param>
        public Chapter(Collection<VerseText> verses, VerseNumber code, BibleBook bibleBook)
        {
            this._bibleBook = bibleBook;
            // A null collection here is treated as not loaded, so the verses are read from the
            // book on first access.
            this._verses = verses;
            this._code = code;
            this._chapterNumber = code.Chapter.Value;
        }
        #endregion
        #region Publics Functions

        /// <summary>
        /// Reads all verses from file.
        /// </summary>
        /// <returns>Collection with verses.</returns>
        public Collection<VerseText> ReadVerses()
        {
            // Reads at most once per instance, because later calls see the cached collection; a
            // null result from the book causes another read on the next call.
            if (_verses == null && this.BibleBook != null)
            {
                _verses = this.BibleBook.ReadChapterVerses(this._code);
            }
            return _verses;
        }
        #endregion
    }
}
