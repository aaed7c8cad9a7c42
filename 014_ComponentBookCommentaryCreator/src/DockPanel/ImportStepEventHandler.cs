/*
 * Signature for the handler called at each import progress step.
 */
namespace Component.BookCommentary.Creator.DockPanel
    {
    public delegate void ImportStepEventHandler(object sender, ImportStepEventArgs e);
    }
