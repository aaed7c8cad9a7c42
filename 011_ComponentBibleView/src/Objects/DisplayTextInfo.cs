/*
 * Holds the chapters shown across translations, the selected verse ranges and the text to
 * highlight; only the chapter collection starts as an empty collection, the others start null.
 */
using System.ComponentModel;
using Source.BibleData;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace Component.BibleView.Objects
{
    public class DisplayTextInfo
    {
        public Collection<Chapter> ChaptersInTranslations { get; set; }

        public Collection<VerseRange> SelectedVerses { get; set; }

        public string TextToHilight { get; set; }

        public DisplayTextInfo()
        {
            ChaptersInTranslations = new Collection<Chapter>();
        }
    }
}
