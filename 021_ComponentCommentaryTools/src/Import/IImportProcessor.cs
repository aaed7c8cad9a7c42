namespace Component.CommentaryTools.Import
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// IImportProcessor interface, describes how text file import processor should look like
    /// </summary>
    public interface IImportProcessor
    {        
        /// <summary>
        /// ProcessFile method to import text file commentary
        /// </summary>
        /// <param name="filePath">Text file path</param>
        /// <param name="grouppedNumbering">Is commentary grouped by book</param>
        void ProcessFile(string filePath, bool grouppedNumbering);

        /// <summary>
        /// Event to handle import steps
        /// </summary>
        event ImportStepEventHandler ImportStep;
        
        /// <summary>
        /// Event to identify import finish
        /// </summary>
        event ImportFinishedEventHandler ImportFinished;        
    }
}
