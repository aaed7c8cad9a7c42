/*
 * Carries one progress report: an optional message line, a percentage the window applies only up
 * to 100, and an error flag.
 */
namespace Component.BibleTools.Import
{
    public class ImportStepEventArgs
    {
        public string Message { get; private set; }
        public double ProgressPercentage { get; private set; }
        public bool IsError { get; private set; }

        public ImportStepEventArgs() { }
        public ImportStepEventArgs(string message, double progressPercentage, bool isError)
        {
            Message = message;
            ProgressPercentage = progressPercentage;
            IsError = isError;
        }
    }
}
