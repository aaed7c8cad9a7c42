/*
 * Carries what a view needs to draw one location: a chapter per translation, the verse, the ranges
 * to select and a regular-expression text selection with its case flag.
 */
using System.Collections.ObjectModel;
using Source.BibleData;

namespace Component.BibleView.Objects
{
    public class ViewDisplayArguments
    {
        public VerseRangeCollection VersesToSelect { get; set; }

        public VerseNumber VerseNumber { get; set; }

        public Collection<Chapter> ChaptersInTranslations { get; set; }

        public string RegExTextSelection { get; set; }

        public bool RegExSelectionCaseSensitive { get; set; }

        public ViewDisplayArguments()
        {
            VersesToSelect = new VerseRangeCollection();
            ChaptersInTranslations = new Collection<Chapter>();
        }

        public ViewDisplayArguments(Collection<Chapter> chaptersInTranslations, VerseNumber verseNumber, VerseRangeCollection versesToSelect)
            : this()
        {
            ChaptersInTranslations = chaptersInTranslations;
            VerseNumber = verseNumber;
            VersesToSelect = versesToSelect;
        }
    }
}
