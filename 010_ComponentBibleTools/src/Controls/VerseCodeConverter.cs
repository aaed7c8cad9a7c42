/*
 * Formats a verse number for display, using the verse label of the Bible currently selected in a
 * ComboBox that is passed as the binding's converter parameter.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

using Source.BibleData;

namespace Component.BibleTools.Controls
{
    public class VerseCodeConverter: System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                if (parameter is ComboBox)
                {
                    var comboxBook = ((ComboBox)parameter);
                    BibleInfo selectedBible = comboxBook.SelectedItem as BibleInfo;
                    VerseNumber verse = value as VerseNumber;

                    if (selectedBible != null && verse != null)
                    {
                        // For example, VerseName "V" and Verse 3 give "V 3". When the parameter is
                        // not a ComboBox, nothing is selected, or the value is not a VerseNumber,
                        // the converter returns null.
                        return string.Format("{0} {1}", selectedBible.VerseName, verse.Verse);
                    }
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way; a two-way binding on this converter throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
