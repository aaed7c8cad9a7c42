/*
 * Delivers search results from the code that runs a search to the views subscribed to the static
 * Results event. Handlers are added and removed with compare-and-swap loops, so concurrent
 * subscribers do not overwrite one another. The Send methods call the handlers synchronously on
 * the caller's thread and return nothing. The second overload builds its arguments object only
 * when a handler exists.
 */
using System;

namespace Bible.Common.Actions
{
    public static class MessengerSearchResults
    {
        private static SearchResultsEventHandler _searchResultsEventHandler;


        public static event SearchResultsEventHandler Results
        {
            add
            {
                SearchResultsEventHandler searchResultsEventHandler;
                SearchResultsEventHandler resultsEventHandler = _searchResultsEventHandler;
                // searchResultsEventHandler is the snapshot the new list was built from. The loop
                // repeats until CompareExchange finds that same snapshot still stored, which means
                // no other thread changed the field in between.
                do
                {
                    searchResultsEventHandler = resultsEventHandler;
                    SearchResultsEventHandler value2 =
                        (SearchResultsEventHandler)Delegate.Combine(searchResultsEventHandler, value);
                    resultsEventHandler =
                        System.Threading.Interlocked.CompareExchange(ref _searchResultsEventHandler, value2,
                                                              searchResultsEventHandler);
                } while (resultsEventHandler != searchResultsEventHandler);
            }

            remove
            {
                SearchResultsEventHandler searchResultsEventHandler;
                SearchResultsEventHandler resultsEventHandler = _searchResultsEventHandler;
                do
                {
                    searchResultsEventHandler = resultsEventHandler;
                    // Delegate.Remove drops the last occurrence of value; removing a handler that
                    // was never added leaves the list unchanged.
                    SearchResultsEventHandler value2 =
                        (SearchResultsEventHandler)Delegate.Remove(searchResultsEventHandler, value);
                    resultsEventHandler =
                        System.Threading.Interlocked.CompareExchange<SearchResultsEventHandler>(ref _searchResultsEventHandler, value2,
                                                              searchResultsEventHandler);
                } while (resultsEventHandler != searchResultsEventHandler);
            }
        }


        public static bool MessageReceiverExist
        {
            get { return _searchResultsEventHandler != null; }
        }


        public static void SendSearchResults(object sender, SearchResultsEventArgs e)
        {
            if (_searchResultsEventHandler != null)
                _searchResultsEventHandler(sender, e);
        }


        /// <summary>
        /// pageToDisplayOn, phrase and searchIn are passed to the receivers unchanged.
        /// </summary>
        public static void SendSearchResults(object sender, SearchResult searchResults, int pageToDisplayOn, string phrase,
                                             object searchIn)
        {
            if (_searchResultsEventHandler != null)
                _searchResultsEventHandler(sender,
                                           new SearchResultsEventArgs(searchResults, pageToDisplayOn, phrase, searchIn));
        }
    }
}
