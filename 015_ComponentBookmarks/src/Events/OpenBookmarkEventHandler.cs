namespace Component.Bookmarks.Events
{
    /// <summary>
    /// Raised by the bookmark panel when a bookmark is to be opened.
    /// </summary>
    internal delegate void OpenBookmarkEventHandler(object sender, OpenBookmarkEventArgs e);
}
