/*
 * Shows a dictionary entry in its own window: the constructor sets the title, loads the given RTF
 * into the rich text box and then runs the two reference-link passes over that content.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Bible.Controls;
using Bible.Common.Actions;

namespace Component.Dictionary.Controls
{
    /// <summary>
    /// Interaction logic for DictionaryPage.xaml
    /// </summary>
    public partial class DictionaryPage : Window
    {
        #region DictionaryPage Constructor
        public DictionaryPage(string title, string rtfString)
        {
            InitializeComponent();

            Title = title;

            _rtfEntryExplanation.SetRtf(rtfString);
            _rtfEntryExplanation.IsEnabled = true;
            // IsDocumentEnabled lets embedded elements such as hyperlinks respond to the user.
            _rtfEntryExplanation.IsDocumentEnabled = true;
            _rtfEntryExplanation.ApplyBibleReferenceLinks();
            _rtfEntryExplanation.ApplyStrongsNumbersReferenceLinks();
        }
        #endregion // DictionaryPage Constructor
    }
}
