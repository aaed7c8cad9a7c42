/*
 * Two one-way WPF value converters turn a verse range collection or a single verse number into
 * display text. They take the Bible from the book selected in a ComboBox passed as the converter
 * parameter. Both return null when the parameter is not a ComboBox, when no BibleBook is selected,
 * or when the value has another type. ConvertBack always throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

using Source.BibleData;

namespace Component.CommentaryTools.DockPanel
{
    public class VerseRangeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                ComboBox booksComboBox = parameter as ComboBox;
                if (booksComboBox != null)
                {
                    BibleBook currentBook = booksComboBox.SelectedItem as BibleBook;
                    VerseRangeCollection verseRange = value as VerseRangeCollection;

                    if (currentBook != null && verseRange != null)
                    {
                        // The selected book's Bible supplies the book list that is passed to
                        // ToString.
                        return verseRange.ToString(currentBook.Bible.BibleBooks, true, "");
                    }
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class VerseCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                ComboBox booksComboBox = parameter as ComboBox;
                if (booksComboBox != null)
                {
                    BibleBook currentBook = booksComboBox.SelectedItem as BibleBook;
                    VerseNumber verse = value as VerseNumber;
                    if (currentBook != null && verse != null)
                    {
                        // If VerseName is "Verse" and verse.Verse is 5, the text is "Verse 5"; the
                        // chapter is not included.
                        return string.Format("{0} {1}", currentBook.Bible.VerseName, verse.Verse);
                    }
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
