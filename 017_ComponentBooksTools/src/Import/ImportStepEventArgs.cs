/*
 * Progress data for one import step: a message, a percentage and an error flag, all fixed at
 * construction because the setters are private. The default is no message, 0 and no error.
 */
namespace Component.BooksTools.Import
{
    public class ImportStepEventArgs
    {
        public string Message { get; private set; }
        public double ProgressPercentage { get; private set; }
        public bool IsError { get; private set; }

        public ImportStepEventArgs()
            : this(null, 0, false)
        {
        }

        public ImportStepEventArgs(string message, double progressPercentage, bool isError)
            : base()
        {
            this.Message = message;
            this.ProgressPercentage = progressPercentage;
            this.IsError = isError;
        }
    }
}
