/*
 * One hit within a SearchResult: where it was found, a short text excerpt, its group and language,
 * a rank value and the kind of document it came from.
 */
namespace Bible.Common.Actions
{
    public class SearchResultItem
    {
        public object SourceDocument { get; set; }
        public string Language { get; set; }
        public string LocationDescription { get; set; }
        public string GroupName { get; set; }
        public string ShortTextInfo { get; set; }
        public double Rank { get; set; }
        public object ResultLocation { get; set; }
        public DocumentType ItemType { get; set; }
    }
}
