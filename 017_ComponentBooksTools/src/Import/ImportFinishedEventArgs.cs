/*
 * Completion data for an import: the default constructor means success with no message, while the
 * other carries message text and an error flag.
 */
namespace Component.BooksTools.Import
{
    public class ImportFinishedEventArgs
    {
        public string Message { get; private set; }
        public bool IsError { get; private set; }

        public ImportFinishedEventArgs()
            : this(null, false)
        {
        }

        public ImportFinishedEventArgs(string message, bool isError)
            : base()
        {
            Message = message;
            IsError = isError;
        }
    }
}
