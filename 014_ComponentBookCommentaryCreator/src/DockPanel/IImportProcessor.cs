/*
 * Contract the dialog uses to run an import: ProcessFile works through the given books, with
 * progress sent through ImportStep and the result through ImportFinished.
 */
#region Using Directives

using System.Collections.ObjectModel;
using Source.BookData;

#endregion Using Directives

namespace Component.BookCommentary.Creator.DockPanel
{
    public interface IImportProcessor
    {
        event ImportFinishedEventHandler ImportFinished;
        event ImportStepEventHandler ImportStep;
        void ProcessFile(Collection<BookInfo> selectedBooks, string comentaryTitle, string language);
    }
}
