/*
 * Represents one chapter of a book, with a title and subtitle that raise change notifications, a
 * cached location and lazily loaded text items. TextItems reads the sections through BookManager
 * on first access and caches them, and SaveChapterInformation writes the chapter through
 * BookManager and then drops that cache. ParentBook must be set before ResourceLocation or
 * ToString is used, because the location is built from its Code.
 */
using Source.BookData.Data;
using System;
using System.ComponentModel;

namespace Source.BookData
{
    public class BookChapter : INotifyPropertyChanged, IComparable, IBookLocalizable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ChapterTextCollection _textItems = null;

        private BookLocation _bookChapterLocation = null;

        public BookChapter()
        {

        }

        public BookChapter(Guid id) : this()
        {
            this.Id = id;
        }

        public BookInfo ParentBook { get; internal set; }

        #region Properties

        public Guid Id { get; internal set; }


        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // Only Title and Subtitle raise PropertyChanged; the other settable properties
                // change without notification.
                OnPropertyChanged("Title");
            }
        }



        private string _subTitle;
        public string Subtitle
        {
            get { return _subTitle; }
            set
            {
                _subTitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        public string ChapterSummary { get; set; }


        public string ChapterAuthors { get; set; }


        public int StartingPageNo { get; set; }



        public int SequenceNo { get; internal set; }



        public BookLocation ResourceLocation 
        {
            get
            {
                if (_bookChapterLocation == null)
                {
                    // Built once from ParentBook.Code and SequenceNo and then cached, so a later
                    // change to SequenceNo is not reflected; ParentBook must be non-null at this
                    // point.
                    _bookChapterLocation = new BookLocation(ParentBook.Code, this.SequenceNo);
                }
                return _bookChapterLocation;
            }
        }

        public ChapterTextCollection TextItems
        {
            get
            {
                if(_textItems == null)
                {
                    _textItems = this.ReadChapterItems();
                }

                return _textItems;
            }
        }
        #endregion

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private ChapterTextCollection ReadChapterItems()
        {
            return BookManager.ReadChapterSections(this);
        }

        public void SaveChapterInformation()
        {
            BookManager.SaveBookChapter(this);
            // Clearing the cache makes the next TextItems access reload the sections from
            // BookManager.
            this._textItems = null;
        }

        public int CompareTo(object obj)
        {
           // Orders chapters by SequenceNo alone; obj must be a BookChapter or the cast throws.
           return this.SequenceNo.CompareTo(((BookChapter) obj ).SequenceNo);
        }

        public override string ToString()
        {
            return this.ResourceLocation.GetReadableLocation();
        }
    }
}
