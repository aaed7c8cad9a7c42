/*
 * Pairs a search phrase with its results; the graph window uses the phrase as the series title and
 * groups the results into points.
 */
using Bible.Common.Actions;
using System.Collections.ObjectModel;

namespace BibleWPF.Controls
{
    public class SearchResultSeriesItem
    {
        public string Phrase { get; set; }

        public Collection<SearchResultItem> SearchResults { get; set; }

        public SearchResultSeriesItem(string phrase, Collection<SearchResultItem> searchResults)
        {
            Phrase = phrase;
            SearchResults = searchResults;
        }
    }
}
