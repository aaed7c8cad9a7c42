/*
 * Pairs two settable strings, an entry and its explanation.
 */
namespace Component.BookView.Controls
{
    class ChangedEntry
    {
        public string Entry { get; set; }
        public string EntryExplanation { get; set; }
    }
}
