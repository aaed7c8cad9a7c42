namespace Component.Bookmarks.Data
{
    /// <summary>
    /// The kind of a node in the bookmark tree.
    /// </summary>
    public enum BookmarkNodeType
    {
        Bookmark,
        Group
    }
}
