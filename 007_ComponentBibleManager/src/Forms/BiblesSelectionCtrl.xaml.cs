/*
 * Lets the user pick translations by moving them from an available list to a selected list.
 * Callers set AvailableBibles and SelectedBibles before showing the window. On load, bibles
 * already selected are filtered out of the available list, and both lists are handed to the
 * embedded translationSelectionCtrl. On OK, the control's selection is copied back into
 * SelectedBibles and the window closes with a true DialogResult, so callers should read
 * SelectedBibles only after ShowDialog returns true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Component.BibleManager.Properties;
using Source.BibleData;

namespace Component.BibleManager.Forms
{
    /// <summary>
    ///     Interaction logic for BiblesSelectionCtrl.xaml
    /// </summary>
    public partial class FrmBiblesSelection
    {
        public Collection<BibleInfo> AvailableBibles { get; set; }
        /// <summary>
        /// SelectedBibles must not be null whenever AvailableBibles is set, because it is searched
        /// once for every available bible.
        /// </summary>
        public Collection<BibleInfo> SelectedBibles { get; set; }

        public FrmBiblesSelection()
        {
            InitializeComponent();
            Title = Properties.Resources.SelectTranslationWindowTitle;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var biblesToShow = new Collection<BibleInfo>();

            if( AvailableBibles != null)
            {
                foreach (var bible in AvailableBibles)
                {
                    // A bible counts as already selected only when Code, Title, SourcePath and the
                    // number of books all match. For example, the same code and title loaded from
                    // a different SourcePath still shows as available.
                    BibleInfo foundBible = SelectedBibles.FirstOrDefault(
                        b =>
                            b.Code == bible.Code && b.Title == bible.Title && b.SourcePath == bible.SourcePath &&
                            b.BibleBooks.Count() == bible.BibleBooks.Count());

                    if (foundBible == null)
                    {
                        biblesToShow.Add(bible);
                    }
                }
            }

            // If AvailableBibles is null, the control gets an empty available list but still
            // receives the current selection.
            translationSelectionCtrl.AvailableBibles = biblesToShow;
            translationSelectionCtrl.SelectedBibles = SelectedBibles;
        }

        private void _btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The control's collection replaces the property, so callers receive whatever instance
            // the control holds, not the one they passed in.
            SelectedBibles = translationSelectionCtrl.SelectedBibles;
            
            DialogResult = true;
            Close();
        }
    }
}
