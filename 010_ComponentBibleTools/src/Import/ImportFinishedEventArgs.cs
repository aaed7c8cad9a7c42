/*
 * Carries the final message of an import and whether it failed; both values are set only through
 * the constructor.
 */
namespace Component.BibleTools.Import
{
    public class ImportFinishedEventArgs
    {
        public string Message { get; private set; }
        public bool IsError { get; private set; }

        public ImportFinishedEventArgs() { }
        public ImportFinishedEventArgs(string message, bool isError)
        {
            Message = message;
            IsError = isError;
        }
    }
}
