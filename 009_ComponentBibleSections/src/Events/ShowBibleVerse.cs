/*
 * Carries one request to open a verse: its book, the section's verse text, the Bible it belongs to
 * and an optional selected range.
 */
using Source.BibleData;

namespace Component.BibleSections.Events
{
    public class ShowBibleVerseEventArgs
    {
        public BibleBook BibleBookInfo { get; private set; }
        public VerseText VerseText { get; private set; }
        public BibleInfo CurrentBible { get; private set; }
        /// <summary>
        /// May be null; the section list always passes null here, and the receiver then opens the
        /// document without a selection.
        /// </summary>
        public VerseRange SelectedText { get; private set; }
        #region Constructor
        /// <summary>
        /// Leaves all four properties null, since their setters are private.
        /// </summary>
        public ShowBibleVerseEventArgs()
        {

        }

        public ShowBibleVerseEventArgs(BibleBook bibleBookInfo, VerseText verseText, BibleInfo currentBible, VerseRange selectedText)
        {
            BibleBookInfo = bibleBookInfo;
            VerseText = verseText;
            CurrentBible = currentBible;
            SelectedText = selectedText;
        }
        #endregion
    }
    #region Event delegates
    public delegate void ShowBibleVerseEventHandler(object sender, ShowBibleVerseEventArgs e);
    #endregion

}
