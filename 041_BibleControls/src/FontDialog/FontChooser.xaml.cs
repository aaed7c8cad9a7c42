/*
 * A modal font picker: Window_Loaded fills the family, weight, style, size and colour lists from
 * the Selected… properties and only then sets _loaded. It puts the current family or colour at the
 * top of its list when the system list lacks it. After that, each list change copies the
 * selections back into the Selected… properties and redraws the preview. The size lives in the
 * text box, which the size list only fills in. The properties change while the user chooses, so
 * they also hold the last choice when the dialog is cancelled.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bible.Controls.FontDialog
{
    /// <summary>
    /// A modal font dialog: family, weight, style, size and colour. Set the Selected… properties
    /// before ShowDialog; after it returns true they hold the user's choice. A property that is
    /// not set keeps the dialog's default.
    /// </summary>
    public partial class FontChooser : Window
    {
        /// <summary>
        /// A colour as the colour list shows it.
        /// </summary>
        private class NamedColour
        {
            public string Name { get; set; }
            public Color Colour { get; set; }
            /// <summary>
            /// A new brush is made from Colour on every read.
            /// </summary>
            public Brush Brush { get { return new SolidColorBrush(Colour); } }
        }

        /// <summary>
        /// A typed size missing from this list, such as 15, leaves the size list with nothing
        /// selected.
        /// </summary>
        private static readonly double[] _sizes = { 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 26, 28, 32, 36, 48, 72 };

        /// <summary>
        /// Stays false until Window_Loaded has filled every list, so selection and text events
        /// raised while filling neither copy values back nor redraw the preview.
        /// </summary>
        private bool _loaded;

        public FontChooser()
        {
            InitializeComponent();

            SelectedFontFamily = SystemFonts.MessageFontFamily;
            SelectedFontSize = 12;
            SelectedFontWeight = FontWeights.Normal;
            SelectedFontStyle = FontStyles.Normal;
            SelectedColor = Colors.Black;
        }

        public FontFamily SelectedFontFamily { get; set; }
        public double SelectedFontSize { get; set; }
        public FontWeight SelectedFontWeight { get; set; }
        public FontStyle SelectedFontStyle { get; set; }
        public Color SelectedColor { get; set; }

        /// <summary>
        /// Fills the lists and selects the values set before the dialog was shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var families = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
            // Matched by Source ignoring case, so "arial" finds "Arial"; an unknown family is
            // inserted first so it can still be selected.
            FontFamily family = families.FirstOrDefault(f => string.Equals(f.Source, SelectedFontFamily.Source, System.StringComparison.OrdinalIgnoreCase));
            if (family == null)
            {
                family = SelectedFontFamily;
                families.Insert(0, family);
            }
            _familyList.ItemsSource = families;
            _familyList.SelectedItem = family;
            _familyList.ScrollIntoView(family);

            _weightList.ItemsSource = new[] { FontWeights.Thin, FontWeights.ExtraLight, FontWeights.Light, FontWeights.Normal, FontWeights.Medium,
                FontWeights.DemiBold, FontWeights.Bold, FontWeights.ExtraBold, FontWeights.Black, FontWeights.ExtraBlack };
            // FontWeight compares by value, so FontWeights.Regular selects Normal (both 400); a
            // weight outside these ten selects nothing.
            _weightList.SelectedItem = SelectedFontWeight;

            _styleList.ItemsSource = new[] { FontStyles.Normal, FontStyles.Italic, FontStyles.Oblique };
            _styleList.SelectedItem = SelectedFontStyle;

            _sizeList.ItemsSource = _sizes;
            // Setting the text raises SizeText_TextChanged, which selects the matching size in the
            // list; the preview waits for the end of this method.
            _sizeText.Text = SelectedFontSize.ToString(CultureInfo.CurrentCulture);

            var colours = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => new NamedColour { Name = p.Name, Colour = (Color)p.GetValue(null, null) })
                .ToList();
            // Several names share one colour, such as Aqua and Cyan, and the first one listed is
            // selected.
            NamedColour colour = colours.FirstOrDefault(c => c.Colour == SelectedColor);
            if (colour == null)
            {
                // A colour without a name is listed under its hex text, such as #FF123456.
                colour = new NamedColour { Name = SelectedColor.ToString(), Colour = SelectedColor };
                colours.Insert(0, colour);
            }
            _colourList.ItemsSource = colours;
            _colourList.SelectedItem = colour;

            _loaded = true;
            UpdatePreview();
        }

        private void Selection_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Each change re-reads all four lists, not only the sender; a list with no selection
            // keeps its last value.
            if (_loaded)
            {
                if (_familyList.SelectedItem != null)
                    SelectedFontFamily = (FontFamily)_familyList.SelectedItem;
                if (_weightList.SelectedItem != null)
                    SelectedFontWeight = (FontWeight)_weightList.SelectedItem;
                if (_styleList.SelectedItem != null)
                    SelectedFontStyle = (FontStyle)_styleList.SelectedItem;
                if (_colourList.SelectedItem != null)
                    SelectedColor = ((NamedColour)_colourList.SelectedItem).Colour;
                UpdatePreview();
            }
        }

        private void SizeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A size typed in the box that selected this item stays as typed.
            if (_sizeList.SelectedItem != null && (double)_sizeList.SelectedItem != SelectedFontSize)
            {
                // Writing the box raises SizeText_TextChanged, which sets SelectedFontSize; the
                // check above skips the write when the box already gives this size, so typing
                // "12.0" is not replaced by "12".
                _sizeText.Text = ((double)_sizeList.SelectedItem).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Takes a typed size when it is a number above zero; anything else keeps the last size.
        /// </summary>
        private void SizeText_TextChanged(object sender, TextChangedEventArgs e)
        {
            double size;
            // The text is parsed in the current culture, so "10,5" is ten and a half under German
            // settings; empty text, zero and negatives are ignored.
            if (double.TryParse(_sizeText.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out size) && size > 0)
            {
                SelectedFontSize = size;
                // The cast to object lets null, which clears the list selection, share a type with
                // the boxed size.
                _sizeList.SelectedItem = _sizes.Contains(size) ? (object)size : null;
                if (_loaded)
                {
                    UpdatePreview();
                }
            }
        }

        private void UpdatePreview()
        {
            _preview.FontFamily = SelectedFontFamily;
            _preview.FontSize = SelectedFontSize;
            _preview.FontWeight = SelectedFontWeight;
            _preview.FontStyle = SelectedFontStyle;
            _preview.Foreground = new SolidColorBrush(SelectedColor);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
