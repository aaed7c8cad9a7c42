/*
 * Event payload pairing a bible book with the verse code to show, plus its handler delegate; only
 * the two-argument constructor sets the properties, otherwise both stay null.
 */
using Source.BibleData;


namespace Component.BibleManager.Events
{
   public class ShowBibleBooksEventArgs
    {
       public BibleBook BibleBookInfo { get; private set; }
       public VerseNumber CurrentCode { get; private set; }
       public ShowBibleBooksEventArgs()
       {
       }

       public ShowBibleBooksEventArgs(BibleBook bibleBookInfo, VerseNumber currentCode) :this()
       {
           this.BibleBookInfo = bibleBookInfo; 
           this.CurrentCode = currentCode;
       }
    }

    #region Event delegates
    public delegate void ShowBibleBooksEventHandler(object sender, ShowBibleBooksEventArgs e);
    #endregion
}
