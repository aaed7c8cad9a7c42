/*
 * A settings page where the user picks a font for each kind of Bible text and sees the result on a
 * sample chapter. It keeps two DisplayConfiguration objects: the saved one and a working deep copy
 * that the font buttons edit. Apply and Accept deep-copy the working object into the saved one and
 * raise DisplayConfigurationChanged with it, while Cancel changes nothing. ShowPreview rebuilds
 * the whole preview from BibleViewExample.xml on every call, using only the working copy's fonts.
 * Without the constructor that takes a configuration there is no working copy, and the preview
 * stays empty.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Bible.Module.Common;
using Bible.Common;
using Bible.Module.Common.Plugin.Configuration;
using Component.BibleView.Configuration;
using Bible.Controls;
using Bible.Controls.FontDialog;
using Component.BibleView.Properties;
using Source.BibleData;

namespace Component.BibleView.Controls
{
    /// <summary>
    /// Interaction logic for BibleViewConfig.xaml
    /// </summary>
    public partial class BibleViewConfig : UserControl, IConfigurationPage
    {
        /// <summary>
        /// Raised only by SaveConfiguration, after the saved object has been replaced; its
        /// arguments carry that new saved object.
        /// </summary>
        internal event DisplayConfigurationChangedEventHandler DisplayConfigurationChanged;

        #region IConfigurationPage Members

        /// <summary>
        /// The title, button name, help text and image all come from the component's resources, for
        /// the configuration host to show.
        /// </summary>
        public string ConfigurationTitle
        {
            get { return Properties.Resources.ViewConfigurationTitle; }
        }

        public string ShortcutButtonName
        {
            get { return Properties.Resources.ViewConfigurationShortcutButtonName; }
        }

        public string HelpInformation
        {
            get { return Properties.Resources.ViewConfigurationHelpInformation; }
        }

        public ImageSource HelpImage
        {
            get { return CommonFunctions.GetImage(Properties.Resources.View_Clone32); }
        }

        #endregion

        /// <summary>
        /// The saved configuration; after SaveConfiguration it holds a copy of the working copy.
        /// </summary>
        private DisplayConfiguration _displayConfiguration;
        /// <summary>
        /// Setting this replaces only the saved object and then redraws the preview. The preview
        /// still draws from the working copy, which is not reset from the new value.
        /// </summary>
        public DisplayConfiguration DisplayConfiguration
        {
            get
            {
                return _displayConfiguration;
            }
            set
            {
                _displayConfiguration = value;
                ShowPreview();
            }
        }

        /// <summary>
        /// This is the non-active (unsaved) configuration that are use for viewing/changing...
        /// </summary>
        private DisplayConfiguration _tempDisplayConfiguration;

        public BibleViewConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters. When the property is set, the working copy is still null, so that
        /// ShowPreview returns at once; the deep copy is made next, and the second ShowPreview
        /// draws it. A null argument fails at DeepCopy.
        /// </summary>
        public BibleViewConfig(DisplayConfiguration displayConfiguration)
            : this()
        {
            DisplayConfiguration = displayConfiguration;
            _tempDisplayConfiguration = displayConfiguration.DeepCopy();
            ShowPreview();
        }

        /// <summary>
        /// Nothing is undone here: edits made to the working copy since the last save stay in it.
        /// </summary>
        public void ConfigurationCancelled()
        {
        }

        /// <summary>
        /// Accept and Apply do the same thing: save, then redraw the preview.
        /// </summary>
        public void ConfigurationAccept()
        {
            SaveConfiguration();
            ShowPreview();
        }

        public void ConfigurationApply()
        {
            SaveConfiguration();
            ShowPreview();
        }

        private void SaveConfiguration()
        {
            // Copies the working object, so later font changes do not change the saved
            // configuration.
            _displayConfiguration = _tempDisplayConfiguration.DeepCopy();

            // A delegate with no subscribers is null, so this check stops a save without listeners
            // from throwing.
            if (DisplayConfigurationChanged != null)
                DisplayConfigurationChanged(this, new DisplayConfigurationChangedEventArgs(_displayConfiguration));
        }

        public void ShowPreview()
        {
            // Returns without drawing until the configuration constructor has made the working
            // copy.
            if (_tempDisplayConfiguration == null)
                return;
            // Clear preview
            _rtfRowView.Document.Blocks.Clear();
            // The file is loaded again on every redraw; if it is missing, XElement.Load throws.
            string _exampleFile = Path.Combine(CommonFunctions.GetApplicationRootFolder(), "BibleViewExample.xml");

            XElement doc = XElement.Load(_exampleFile);
            // Element searches the children of the loaded root, so the file's root must wrap a
            // Chapter element. That element must carry name and translation attributes, or .Value
            // throws.
            XElement root = doc.Element("Chapter");
            string chapterName = root.Attribute("name").Value;
            string translation = root.Attribute("translation").Value;

            // Add chapter header
            Paragraph chapterHeader = new Paragraph();
            // The bottom margin of 10 separates the heading from the first verse number.
            chapterHeader.Margin = new Thickness(2, 2, 2, 10);
            chapterHeader.Inlines.Add(PrepareRun(chapterName, _tempDisplayConfiguration.HeaderFont));

            _rtfRowView.Document.Blocks.Add(chapterHeader);

            XElement versesEle = root.Element("Verses");

            var listElements = from r in versesEle.Elements("Verse") select r;

            foreach (XElement r in listElements)
            {
                bool isSelected = false;
                if (r.Attribute("isSelected") != null)
                    isSelected = r.Attribute("isSelected").Value.Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;

                var textParts = from t in r.Elements("TextPart") select t;

                bool isFirst = true;
                Paragraph p = null;
                // Every Verse needs a number attribute and every TextPart a type attribute, or
                // .Value throws.
                string number = r.Attribute("number").Value;
                foreach (XElement t in textParts)
                {
                    string textPartType = t.Attribute("type").Value;
                    // An empty type keeps the enum's zero value. A non-empty type must match a
                    // member name exactly, since Enum.Parse here is case-sensitive and throws on
                    // any other text.
                    TextPartType type = 0;
                    if (!String.IsNullOrEmpty(textPartType))
                    {
                        type = (TextPartType)Enum.Parse(typeof(TextPartType), textPartType);
                    }

                    // The first part that is neither a title nor extra info opens the verse: it
                    // adds the number paragraph and starts p with the translation label, and later
                    // text parts append to p. Titles and extra info become separate blocks at
                    // once, but p is added only after the loop. So parts [MidTextTitle, Text] give
                    // title, number, verse, and parts [Text, ExtraInfoText] give number, extra
                    // info, verse.
                    if (type != TextPartType.MidTextTitle && type != TextPartType.ExtraInfoText)
                    {
                        if (isFirst) // Add number/Translation
                        {
                            Paragraph nu = new Paragraph();
                            // The top margin of 12 spaces each verse number away from the block
                            // above it.
                            nu.Margin = new Thickness(1, 12, 1, 1);
                            nu.Padding = new Thickness(0);
                            nu.Inlines.Add(PrepareRun(String.Format("{0}", number), _tempDisplayConfiguration.NumberingFont));
                            _rtfRowView.Document.Blocks.Add(nu);

                            p = new Paragraph();
                            p.Margin = new Thickness(1);
                            p.Padding = new Thickness(1);
                            // The tab separates the translation label from the verse text that
                            // follows in the same paragraph.
                            p.Inlines.Add(PrepareRun(translation + "\t", _tempDisplayConfiguration.TranslationFont));
                            isFirst = false;
                        }
                    }

                    switch (type)
                    {
                        case TextPartType.MidTextTitle:
                            Paragraph heading = CreateMidTileParagraph(t.Value);
                            _rtfRowView.Document.Blocks.Add(heading);
                            break;
                        case TextPartType.ExtraInfoText:
                            Paragraph paraInfo = CreateExtraInfoParagraph(t.Value);
                            _rtfRowView.Document.Blocks.Add(paraInfo);
                            break;
                        // Quote parts are drawn in JesusWordFont and keep that font even in a
                        // selected verse.
                        case TextPartType.Quote:
                            p.Inlines.Add(PrepareRun(t.Value, _tempDisplayConfiguration.JesusWordFont));
                            break;
                        default:
                            // All other parts use SelectedVerseFont when the verse is marked as
                            // selected, and TextFont otherwise.
                            if (isSelected)
                                p.Inlines.Add(PrepareRun(t.Value, _tempDisplayConfiguration.SelectedVerseFont));
                            else
                                p.Inlines.Add(PrepareRun(t.Value, _tempDisplayConfiguration.TextFont));
                            break;
                    }
                }

                // p stays null for a verse made only of titles and extra info, so that verse gets
                // no number and no verse paragraph.
                if (p != null)
                    _rtfRowView.Document.Blocks.Add(p);
            }
        }

        /// <summary>
        /// Prepare Mid-Text Title
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private Paragraph CreateMidTileParagraph(string text)
        {
            // The left padding of 20 indents mid-text titles compared with extra info, whose left
            // padding is 1.
            return new Paragraph()
            {
                Padding = new Thickness(20, 1, 2, 1),
                Inlines = { PrepareRun(text, _tempDisplayConfiguration.MidTextTitleFont) }
            };
        }

        /// <summary>
        /// Prepare ExtraInfo
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private Paragraph CreateExtraInfoParagraph(string text)
        {
            return new Paragraph()
            {
                Padding = new Thickness(1, 1, 2, 1),
                Inlines = { PrepareRun(text, _tempDisplayConfiguration.ExtraInfoFont) }
            };
        }

        /// <summary>
        /// Prepare FontFamily etc.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontDef"></param>
        /// <returns></returns>
        private Run PrepareRun(string text, ExFont fontDef)
        {
            // Each font property is applied only when it has a value. An unset property, or a null
            // fontDef, leaves the Run inheriting that setting from the document.
            Run res = new Run(text);

            if (fontDef != null && !string.IsNullOrEmpty(fontDef.FontName))
                res.FontFamily = new FontFamily(fontDef.FontName);

            if (fontDef != null && fontDef.BacgroundColour.HasValue)
                res.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);

            if (fontDef != null && fontDef.FontColour.HasValue)
                res.Foreground = new SolidColorBrush(fontDef.FontColour.Value);

            if (fontDef != null && fontDef.FontSize.HasValue)
                res.FontSize = fontDef.FontSize.Value;

            if (fontDef != null && fontDef.FontWeightValue.HasValue)
                res.FontWeight = fontDef.FontWeightValue.Value;

            if (fontDef != null && fontDef.FontStyle.HasValue)
                res.FontStyle = fontDef.FontStyle.Value;

            return res;
        }

        /// <summary>
        /// Example: chapter 3, verse 16 and separator ":" give "3:16" followed by two spaces.
        /// </summary>
        private string MakeNumbering(int chapter, int verse, string separator)
        {
            return string.Format("{0}{1}{2}  ", chapter, separator, verse);
        }

        /// <summary>
        /// Each font button is routed by its Name, which must match one of these cases; an
        /// unmatched name edits nothing but still redraws. Only the working copy changes, so
        /// nothing reaches the saved configuration until Apply or Accept.
        /// </summary>
        private void ChangeFont_Click(object sender, RoutedEventArgs e)
        {
            // The handler must only be attached to Buttons, because b.Name is read directly.
            Button b = sender as Button;

            FontChooser fc;

            switch (b.Name)
            {
                case "ButtonTextFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.TextFont);

                   // ShowDialog returns a nullable bool, so comparing it to true treats both false
                   // and null as cancel, which leaves the font untouched.
                   if (fc.ShowDialog() == true)
                    {
                        // A null font is first replaced by an empty ExFont, so GetFontDialogValues
                        // always gets an object to fill.
                        if (_tempDisplayConfiguration.TextFont == null)
                            _tempDisplayConfiguration.TextFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.TextFont, fc);
                    }
                    break;

                case "ButtonExtraInfoFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.ExtraInfoFont);

                    if (fc.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ExtraInfoFont == null)
                            _tempDisplayConfiguration.ExtraInfoFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.ExtraInfoFont, fc);
                    }
                    break;

                case "ButtonHeaderFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.HeaderFont);

                    if (fc.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.HeaderFont == null)
                            _tempDisplayConfiguration.HeaderFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.HeaderFont, fc);
                    }
                    break;

                case "ButtonNumberingFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.NumberingFont);

                    if (fc.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.NumberingFont == null)
                            _tempDisplayConfiguration.NumberingFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.NumberingFont, fc);
                    }
                    break;

                case "ButtonVersionFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.TranslationFont);

                    if (fc.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.TranslationFont == null)
                            _tempDisplayConfiguration.TranslationFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.TranslationFont, fc);
                    }
                    break;

                case "ButtonSelectionFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.SelectedVerseFont);

                    if (fc.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.SelectedVerseFont == null)
                            _tempDisplayConfiguration.SelectedVerseFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.SelectedVerseFont, fc);
                    }
                    break;

                case "ButtonJesusWordsFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.JesusWordFont);

                    if (fc.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.JesusWordFont == null)
                            _tempDisplayConfiguration.JesusWordFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.JesusWordFont, fc);
                    }
                    break;

                case "ButtonMidTextTitleFont":
                    fc = SetValuesForFontDialog(_tempDisplayConfiguration.MidTextTitleFont);

                    if (fc.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.MidTextTitleFont == null)
                            _tempDisplayConfiguration.MidTextTitleFont = new ExFont();

                        GetFontDialogValues(_tempDisplayConfiguration.MidTextTitleFont, fc);
                    }
                    break;
            }
            // Redraws after every click, whether or not the dialog was accepted.
            ShowPreview();
        }

        /// <summary>
        /// Overwrites size, family name, weight, colour and style. The background colour is not
        /// touched, so any value already held there survives the edit.
        /// </summary>
        private void GetFontDialogValues(ExFont exFont, FontChooser fontDialog)
        {
            exFont.FontSize = fontDialog.SelectedFontSize;
            // Source gives the family name string, which PrepareRun later turns back into a
            // FontFamily.
            exFont.FontName = fontDialog.SelectedFontFamily.Source;
            exFont.FontWeightValue = fontDialog.SelectedFontWeight;
            exFont.FontColour = fontDialog.SelectedColor;
            exFont.FontStyle = fontDialog.SelectedFontStyle;
        }

        /// <summary>
        /// Builds a dialog pre-filled from exFont. Only values that are set are copied in, so a
        /// null exFont or unset values leave the dialog's own defaults.
        /// </summary>
        private FontChooser SetValuesForFontDialog(ExFont exFont)
        {
            FontChooser fi = new FontChooser();
            // Making the hosting window the owner keeps the dialog above that window while it is
            // shown.
            fi.Owner = Window.GetWindow(this);

            if (exFont != null)
            {
                if (exFont.FontSize.HasValue)
                    fi.SelectedFontSize = exFont.FontSize.Value;

                if (!string.IsNullOrEmpty(exFont.FontName))
                    fi.SelectedFontFamily = new FontFamily(exFont.FontName);

                if (exFont.FontWeightValue.HasValue)
                    fi.SelectedFontWeight = exFont.FontWeightValue.Value;

                if (exFont.FontColour.HasValue)
                    fi.SelectedColor = exFont.FontColour.Value;

                if (exFont.FontStyle.HasValue)
                    fi.SelectedFontStyle = exFont.FontStyle.Value;
            }

            return fi;
        }
    }

    /// <summary>
    /// Pairs an entry string with an explanation string; it has no behaviour of its own.
    /// </summary>
    internal class ChangedEntry
    {
        public string Entry { get; set; }
        public string EntryExplanation { get; set; }
    }
}
