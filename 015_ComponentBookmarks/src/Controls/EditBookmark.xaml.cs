/*
 * Lets the user edit the name and comment of a bookmark in a dialog. The caller assigns Bookmark
 * before the window loads, and the Loaded handler fills the fields from it. Confirming writes the
 * text fields back into that same object, or into a new Text bookmark when none was given, and
 * sets DialogResult to true. Cancelling closes without writing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Component.Bookmarks.Data;
using Source.BibleData;
using Source.BookData;

namespace Component.Bookmarks.Controls
{
    /// <summary>
    /// Interaction logic for EditBookmark.xaml
    /// </summary>
    public partial class EditBookmark : Window
    {
        #region Properties

        /// <summary>
        /// Get- and set the Bookmark
        /// </summary>
        public Bookmark Bookmark
        {
            get;
            set;
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Standard constructor
        /// </summary>
        public EditBookmark()
        {
            InitializeComponent();
            this.Title = Bookmarks.Properties.Resources.TitleBookmark;
            // Filling the fields waits until Loaded, so a Bookmark assigned after construction but
            // before the dialog is shown is still displayed.
            this.Loaded += new RoutedEventHandler(EditBookmark_Loaded);
        }

        /// <summary>
        /// Eventhandler: Edit_Bookmark_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EditBookmark_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Bookmark != null)
            {
                _txtBookmarkTitle.Text = this.Bookmark.Name;
                _txtBookmarkComment.Text = this.Bookmark.Text;
                // Only Bible and book locations get a readable label; any other type, or an empty
                // Location, leaves the label as the markup defines it.
                switch (this.Bookmark.Type)
                {
                    case BookmarkType.BibleLocation:
                        if (!String.IsNullOrEmpty(this.Bookmark.Location))
                        {
                            VerseRangeCollection location = new VerseRangeCollection(this.Bookmark.Location);
                            _bookmarkLocation.Content = location.ToString(false);
                        }
                        break;
                    case BookmarkType.BookLocation:
                        if (!String.IsNullOrEmpty(this.Bookmark.Location))
                        {
                            BookLocation location = new BookLocation(this.Bookmark.Location);
                            _bookmarkLocation.Content = location.GetReadableLocation(true);
                        }
                        break;
                }
            }
        }

        #endregion Constructor

        #region Eventhandlers

        /// <summary>
        /// Click-eventhandler: Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is not set here, so ShowDialog returns false and the Bookmark is left
            // unchanged.
            this.Close();
        }

        /// <summary>
        /// Click-eventhandler: CreateBookmark
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnCreateBookmark_Click(object sender, RoutedEventArgs e)
        {
            // With no bookmark supplied, a new one is created with no location and no id set, so
            // the caller must read it back from the Bookmark property.
            if (this.Bookmark == null)
            {
                this.Bookmark = new Bookmark();
                this.Bookmark.Type = BookmarkType.Text;
            }
            this.Bookmark.Name = _txtBookmarkTitle.Text;
            this.Bookmark.Text = _txtBookmarkComment.Text;
            // The edits are already applied to the caller's object, so a caller that passed in a
            // Bookmark sees the new values before it saves them.
            this.DialogResult = true;

            this.Close();
        }

        #endregion Eventhandlers
    }
}
