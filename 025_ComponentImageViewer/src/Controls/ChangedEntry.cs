/*
 * Pairs an entry string with its explanation text; both start as null.
 */
namespace Component.ImageViewer.Controls
{
    internal class ChangedEntry
    {
        public string Entry { get; set; }
        public string EntryExplanation { get; set; }
    }
}
