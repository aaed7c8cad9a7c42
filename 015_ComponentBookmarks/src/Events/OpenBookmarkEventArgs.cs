using Component.Bookmarks.Data;

namespace Component.Bookmarks.Events
{
    /// <summary>
    /// Carries the bookmark chosen for opening; it is set once in the constructor.
    /// </summary>
    internal class OpenBookmarkEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets the bookmark item.
        /// </summary>
        /// <value>
        /// The bookmark item.
        /// </value>
        public Bookmark BookmarkItem { get; private set; }

        public OpenBookmarkEventArgs(Bookmark bookmark)
        {
            this.BookmarkItem = bookmark;
        }
    }
}
