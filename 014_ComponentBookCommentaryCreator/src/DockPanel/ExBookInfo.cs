#region Using Directives

using Source.BookData;

#endregion Using Directives

namespace Component.BookCommentary.Creator.DockPanel
{
/// <summary>
/// Pairs a BookInfo with the checkbox state bound by the list's item template.
/// </summary>
public class ExBookInfo
    {
    public bool IsSelected { get; set; }

    public BookInfo BookInfo { get; set; }

    /// <summary>
    /// Initializes a new instance of the ExBookInfo class.
    /// </summary>
    public ExBookInfo()
        {
        // Defaults to checked, so each book is included unless the user unticks it.
        this.IsSelected = true;
        }

    /// <summary>
    /// Initializes a new instance of the ExBookInfo with book info class.
    /// </summary>
    public ExBookInfo(BookInfo bookInfo) : this()
        {
        BookInfo = bookInfo;
        }
    }
}
