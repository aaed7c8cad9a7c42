/*
 * Contract for importers that process one book file and report progress and completion through
 * events.
 */
namespace Component.BooksTools.Import
{
    public interface IImportProcessor
    {
        event ImportFinishedEventHandler ImportFinished;
        event ImportStepEventHandler ImportStep;

        void ProcessFile(string filePath, string bookTitle, string author);
    }
}
