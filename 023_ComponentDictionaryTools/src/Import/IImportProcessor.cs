namespace Component.DictionaryTools.Import
{
    public interface IImportProcessor
    {
        event ImportFinishedEventHandler ImportFinished;
        event ImportStepEventHandler ImportStep;

        /// <summary>
        /// Imports the .dct file at filePath together with its .idx sibling.
        /// </summary>
        void ProcessFile(string filePath);
    }
}
