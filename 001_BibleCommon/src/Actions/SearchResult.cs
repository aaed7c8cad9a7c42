/*
 * Holds the items found by one search together with how it was run: case sensitivity, a pattern
 * for highlighting matches and a success flag.
 */
using System.Collections.ObjectModel;

namespace Bible.Common.Actions
{
    public class SearchResult
    {
        public string RegExSelectFoundWords { get; set; }

        public bool IsSearchCaseSensitive { get; set; }

        public bool IsResultSuccess { get; set; }

        /// <summary>
        /// The collection with the search results
        /// </summary>
        public Collection<SearchResultItem> SearchResults { get; set; }


        /// <summary>
        /// Starts with an empty, non-null list so producers can add items directly.
        /// </summary>
        public SearchResult()
        {
            SearchResults = new Collection<SearchResultItem>();
        }
    }
}
