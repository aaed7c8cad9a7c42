/*
 * Immutable payload of MessengerSearchResults: the results of one search, the phrase searched for,
 * the source that was searched and the page on which to show the results.
 */
namespace Bible.Common.Actions
{
    public class SearchResultsEventArgs
    {
        #region Private fields

        readonly int _pageToDisplayOn;
        readonly string _phrase;
        readonly object _searchedSource;
        readonly SearchResult _searchResults;

        #endregion

        #region Public properties

        public SearchResult SearchResults
        {
            get { return _searchResults; }
        }


        public int PageToDisplayOn
        {
            get { return _pageToDisplayOn; }
        }


        public string Phrase
        {
            get { return _phrase; }
        }


        public object SearchedSource
        {
            get { return _searchedSource; }
        }

        #endregion

        /// <summary>
        /// Leaves SearchResults and the other references null and PageToDisplayOn at zero, so
        /// receivers must handle a null result set.
        /// </summary>
        public SearchResultsEventArgs()
        {
            _searchResults = null;
        }


        public SearchResultsEventArgs(SearchResult searchResult, int pageToDisplayOn, string phrase, object searchedSource)
        {
            _searchedSource = searchedSource;
            _searchResults = searchResult;
            _pageToDisplayOn = pageToDisplayOn;
            _phrase = phrase;
        }
    }
}
