/*
 * Signature for the handler called when an import ends, carrying its result.
 */
namespace Component.BookCommentary.Creator.DockPanel
    {
    public delegate void ImportFinishedEventHandler(object sender, ImportFinishedEventArgs e);
    }
