/*
 * Edits the details of one BibleInfo, which is bound as the DataContext, and offers a language
 * list of neutral cultures sorted by English name. OK saves through SaveBibleInformation and sets
 * DialogResult to true. Close sets it to false without saving.
 */
using System.Linq;
using System.Windows;
using System.Globalization;
using Source.BibleData;

namespace Component.BibleTools.Controls
{
    /// <summary>
    /// Interaction logic for BibleEditor.xaml
    /// </summary>
    public partial class BibleEditor : Window
    {
        public BibleEditor(BibleInfo bible)
        {
            Title = Properties.Resources.BibleEditorTitle;
            InitializeComponent();
            DataContext = bible;

            // Neutral cultures name only a language, with no region, such as English rather than
            // English (United States).
            CultureInfo[] cultures = System.Globalization.CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            cbLanguages.ItemsSource = cultures.OrderBy(l => l.EnglishName);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            BibleInfo info = DataContext as BibleInfo;
            info.SaveBibleInformation();

            DialogResult = true;
            this.Close();
        }
    }
}
