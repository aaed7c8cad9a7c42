namespace Component.Bookmarks.Data
{
    /// <summary>
    /// What a bookmark points at; stored as int in Bookmark.Type. A bookmark whose document gave
    /// no location keeps the zero value, Text: it carries only its title and comment.
    /// </summary>
    public enum BookmarkType
    {
        Text,
        BibleLocation,
        BookLocation,
        File,
        WebAddress
    }
}
