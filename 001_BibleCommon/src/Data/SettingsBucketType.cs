/*
 * Names the string keys under which shared settings are stored in and read from SettingsBucket.
 */
namespace Bible.Common.Data
{
    public struct  SettingsBucketType
    {
        public const string SelectedBibles = "SelectedBibles";
        public const string ChapterVerseSeparator = "ChapterVerseSeparator";
        public const string BibleSearchResult = "BibleSearchResult";
        public const string SearchResultPanelCount = "SearchResultPanelCount";
    }
}
