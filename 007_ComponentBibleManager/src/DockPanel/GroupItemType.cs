namespace Component.BibleManager.DockPanel
{
    /// <summary>
    /// What a layout node stands for. Stored by name in Component.BibleManager.xml.
    /// </summary>
    public enum GroupItemType
    {
        Group,
        BibleBook,
        Chapter
    }
}
