namespace Component.BibleTools.Import
{
    public interface IImportProcessor
    {
        event ImportFinishedEventHandler ImportFinished;
        event ImportStepEventHandler ImportStep;

        /// <summary>
        /// Imports the Bible file at filePath into a new Bibles\&lt;Code&gt;.btx.
        /// </summary>
        void ProcessFile(string filePath);
    }
}
