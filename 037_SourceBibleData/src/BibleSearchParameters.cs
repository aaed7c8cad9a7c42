/*
 * Holds the inputs of a Bible text search: the Bible to search, the text to find, the verse range
 * from From to To, and whether case matters.
 */
using System.Linq;
namespace Source.BibleData
{
    public class BibleSearchParameters
    {
        #region Public Members
        public BibleInfo TheBible { get; set; }
        public string FindWhat { get; set; }
        public VerseNumber From { get; set; }
        public VerseNumber To { get; set; }
        public bool CaseSensitiveSearch { get; set; }
        #endregion
        #region Constructors
        public BibleSearchParameters()
        {
        }

        /// <summary>
        /// Copies each argument as given, with no null or range check.
        /// </summary>
        public BibleSearchParameters(BibleInfo theBible, string findWhat, VerseNumber from, VerseNumber to, bool caseSensitiveSearch)
            : this()
        {
            this.TheBible = theBible;
            this.FindWhat = findWhat;
            this.From = from;
            this.To = to;
            this.CaseSensitiveSearch = caseSensitiveSearch;
        }
        #endregion
    }
}
