/*
 * Keeps book chapters and chapter texts in observable collections that link each added item to the
 * book or chapter owning the collection, and carries the inputs for a text search across books.
 */
#region

using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using Bible.Common;

#endregion

namespace Source.BookData
{
    #region BookChapterCollection

    public class BookChapterCollection : ObservableCollection<BookChapter>
    {
        public BookChapterCollection(BookInfo parent)
        {
            _parent = parent;
        }

        private BookInfo _parent;

        /// <summary>
        /// ParentBook is set before the base add, so the item is already linked when change
        /// notifications fire. Because this hides Add rather than overriding it, calls made through
        /// a base-typed reference skip the linking.
        /// </summary>
        public new void Add(BookChapter item)
        {
            item.ParentBook = _parent;
            base.Add(item);
        }
    }

    #endregion BookChapterCollection

    #region ChapterTextCollection

    public class ChapterTextCollection : ObservableCollection<ChapterText>
    {
        public ChapterTextCollection(BookChapter parent)
        {
            _parent = parent;
        }

        private BookChapter _parent;

        /// <summary>
        /// Links ParentChapter in the same way, with the same limit for base-typed calls.
        /// </summary>
        public new void Add(ChapterText item)
        {
            item.ParentChapter = _parent;
            base.Add(item);
        }
    }

    #endregion

    public class BookSearchParameters
    {
        public BookSearchParameters()
        {

        }

        #region Constructors

        /// <summary>
        /// Stores the three search inputs exactly as given, nulls included.
        /// </summary>
        public BookSearchParameters(Collection<BookInfo> booksToSearch, string findWhat, bool caseSensitiveSearch)
            : this()
        {
            BooksToSearch = booksToSearch;
            FindWhat = findWhat;
            CaseSensitiveSearch = caseSensitiveSearch;
        }

        #endregion

        #region Public properties

        public Collection<BookInfo> BooksToSearch { get; set; }
        public string FindWhat { get; set; }
        public bool CaseSensitiveSearch { get; set; }

        #endregion

    }

}
