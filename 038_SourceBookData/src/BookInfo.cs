/*
 * Describes one book resource. Its static members keep a shared cache of the books found in the
 * Books folder under the application root. Storage work goes to BookManager: saving book info or
 * chapters, loading chapters lazily through Chapters, searching, and deleting files. Saving,
 * updating or deleting a book file ends in NotifyNumberOfAvailableResourcesChanged, which empties
 * the cache and raises the static AvailableResourcesChanged event, so the next FindAvailableBooks
 * call rescans the folder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Bible.Common;
using Bible.Common.Resource;
using Bible.Data.Common;
using Source.BookData.Data;

namespace Source.BookData
{
    public class BookInfo : INotifyPropertyChanged, IStudyResource
    {
        /// <summary>
        /// Folder name under the application root that holds book files; saving, scanning, deleting
        /// and ResourceUpdateHandler all combine it with
        /// CommonFunctions.GetApplicationRootFolder().
        /// </summary>
        internal const string GLOBALBOOKSFOLDER = "Books";
        /// <summary>
        /// Static, so subscribers hear about changes to any book; it is raised only from
        /// NotifyNumberOfAvailableResourcesChanged.
        /// </summary>
        public static event AvailableResourcesChangedEventHandler AvailableResourcesChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by all instances; it starts empty so the first FindAvailableBooks call scans, and
        /// every change notification empties it again.
        /// </summary>
        private static Collection<BookInfo> _cahedBookList = new Collection<BookInfo>();
        BookChapterCollection _chapters;
        string _title;

        /// <summary>
        /// Only Title raises PropertyChanged; setting the other properties notifies nobody.
        /// </summary>
        public string Title { get { return _title; } set { _title = value; OnPropertyChanged("Title"); } }
        public string Subtitle { get; set; }
        public string Code { get; set; }
        public Version Version { get; set; }
        public string Language { get; set; }
        public string Authors { get; set; }
        public string Publisher { get; set; }
        public string PublishedDate { get; set; }
        public string Copyright { get; set; }
        public string Type { get; set; }
        public string DisplayPath { get; set; }
        public ExtendedPropertyCollection ExtendedProperties { get; private set; }
        /// <summary>
        /// Loads on first read and keeps the result, since nothing here sets _chapters back to
        /// null.
        /// </summary>
        public BookChapterCollection Chapters { get { if (_chapters == null) GetAllChapters();  return _chapters; }}
        public string SourcePath { get; private set; }

        public BookInfo()
        {
            Type = "Book";
            Version = new Version(1, 0, 0, 0);
            ExtendedProperties = new ExtendedPropertyCollection();
        }

        public BookInfo(string sourcePath) : this()
        {
            SourcePath = sourcePath;
        }

        public void SaveBookInfo()
        {
            var addNew = false;
            // A book without a path is treated as new: it gets root\Books\<Code>.bk (Code "ABC"
            // gives ...\Books\ABC.bk), and the event reports ResourceAdded instead of
            // ResourceChanged.
            if (string.IsNullOrEmpty(SourcePath))
            {
                SourcePath = System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), 
                                             GLOBALBOOKSFOLDER, Code + ".bk");
                addNew = true;
            }
            BookManager.SaveBookInfo(this);
            NotifyNumberOfAvailableResourcesChanged(addNew ? ResourceChangeType.ResourceAdded : ResourceChangeType.ResourceChanged, this);
        }

        /// <summary>
        /// Unlike SaveBookInfo, this assigns no path and always reports ResourceChanged.
        /// </summary>
        public void UpdateBookInfo()
        {
            BookManager.SaveBookInfo(this);
            NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceChanged, this);
        }

        public void DeleteBookChapter(Guid chapterId)
        {
            // Reading Chapters here loads the chapters if needed, so _chapters is set before the
            // next line uses the field directly.
            var chapter = Chapters.FirstOrDefault(c => c.Id.Equals(chapterId));
            _chapters.Remove(chapter);
            BookManager.DeleteBookChapter(SourcePath, chapterId);
        }

        /// <summary>
        /// Both chapter methods make the same BookManager call and raise no notification, so the
        /// book cache is kept.
        /// </summary>
        public static void SaveBookChapter(BookChapter bookChapter)
        {
            BookManager.SaveBookChapter(bookChapter);            
        }

        public static void UpdateBookChapter(BookChapter bookChapter)
        {
            BookManager.SaveBookChapter(bookChapter);
        }

        public static Collection<BookInfo> FindAvailableBooks()
        {
            // An empty cache, whether never filled or cleared by a notification, triggers a scan,
            // so a folder with no books is rescanned on every call.
            if (_cahedBookList == null || _cahedBookList.Count() == 0)
            {
                // Find books only in application home folder
                _cahedBookList = BookManager.FindAvailableBooks(new Collection<string> 
                { 
                    System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), BookInfo.GLOBALBOOKSFOLDER) 
                });
            }
            
            return _cahedBookList;
        }

        public static void DeleteSourceFile(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // For a rooted path, the cached entry is matched on its full SourcePath, ignoring
                // case, and the file is deleted by that path with no folder list. The notification
                // is raised even when no cached book matched, and then carries a null resource.
                if (System.IO.Path.IsPathRooted(name))
                {
                    BookInfo theBook = _cahedBookList.FirstOrDefault(b => b.SourcePath.Equals(name,
                                                StringComparison.CurrentCultureIgnoreCase));
                    BookManager.DeleteSourceFile(null, name);
                    if (theBook != null)
                        _cahedBookList.Remove(theBook);
                    NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, theBook);
                }
                else
                {
                    // For a bare or relative name, only the file name parts are compared, so
                    // "ABC.bk" matches a cached book at ...\Books\ABC.bk.
                    BookInfo theBook = _cahedBookList.FirstOrDefault(b =>
                                System.IO.Path.GetFileName(name).Equals(System.IO.Path.GetFileName(b.SourcePath), 
                                                StringComparison.CurrentCultureIgnoreCase));

                    if (theBook != null)
                    {
                        BookManager.DeleteSourceFile(null, theBook.SourcePath);
                        _cahedBookList.Remove(theBook);
                        NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, theBook);
                    }
                    else
                    {
                        // With no cached match (for example after the cache was cleared), the name
                        // goes to BookManager with the Books folder to resolve it in, and the
                        // event carries no resource.
                        BookManager.DeleteSourceFile(new Collection<string> 
                                    {   System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(),
                                                         GLOBALBOOKSFOLDER) }, name);
                        NotifyNumberOfAvailableResourcesChanged(ResourceChangeType.ResourceRemoved, null);
                    }
                }
            }
        }

        void GetAllChapters()
        { 
            // The collection is created for this book before BookManager.GetAllChapters gets the
            // book, so _chapters is already non-null while that call runs.
            _chapters = new BookChapterCollection(this); 
            BookManager.GetAllChapters(this);
        }

        public static Collection<ChapterText> Search(BookSearchParameters searchParam)
        {
            return BookManager.Search(searchParam);
        }

        public static BookInfo GetBookByShortName(string bookCode)
        {
            // FindAvailableBooks rescans when a change notification has emptied the cache.
            return FindAvailableBooks().FirstOrDefault(b => b.Code.Equals(bookCode, StringComparison.OrdinalIgnoreCase));
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }

        internal static void NotifyNumberOfAvailableResourcesChanged(ResourceChangeType changeType, IStudyResource affecteeObject)
        {
            // Clearing comes first, so a handler that calls FindAvailableBooks finds an empty
            // cache and gets a fresh scan.
            _cahedBookList.Clear();
            if (AvailableResourcesChanged != null)
            {
                AvailableResourcesChanged(new ResourcesChangedEventArgs(changeType, affecteeObject));
            }
        }
    }
}
