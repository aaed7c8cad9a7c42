/*
 * Provides a configuration page where the user restyles the book view's kinds of text through font
 * dialogs and sees the result in a live preview. It keeps two configurations: the saved one, which
 * is reported to listeners, and a working copy that all font edits and preview renders use. Apply
 * and Accept turn the working copy into a new saved copy and raise DisplayConfigurationChanged
 * with it. The preview is rebuilt from an example XML file when the page becomes visible, after a
 * font button is clicked and after a save. Only the constructor that takes a configuration creates
 * the working copy, and until it exists the preview draws nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Bible.Common;
using Bible.Module.Common;
using Bible.Module.Common.Plugin.Configuration;
using System.IO;
using Bible.Controls.FontDialog;
using Component.BookView.Configuration;

namespace Component.BookView.Controls
{
    /// <summary>
    /// Interaction logic for BookViewConfig.xaml
    /// </summary>
    public partial class BookViewConfig : UserControl, IConfigurationPage
    {
        /// <summary>
        /// Raised after each save with the newly copied saved configuration; nothing is raised when
        /// no handler is attached.
        /// </summary>
        internal event DisplayConfigurationChangedEventHandler DisplayConfigurationChanged;

        /// <summary>
        /// Saved configuration: at first the very instance passed to the constructor, then replaced
        /// by a fresh deep copy on every save.
        /// </summary>
        private DisplayConfiguration _displayConfiguration;
        /// <summary>
        /// Working copy edited by the font buttons and drawn by the preview; it stays null with the
        /// parameterless constructor, which leaves ShowPreview doing nothing.
        /// </summary>
        private DisplayConfiguration _tempDisplayConfiguration;

        private static System.Text.RegularExpressions.Regex _commentMatchingRegEx =
            new System.Text.RegularExpressions.Regex("\"[^\"\\\\]*(?:\\\\.[^\"\\\\]*)*\"", System.Text.RegularExpressions.RegexOptions.Compiled);

        public string ConfigurationTitle
        {
            get
            {
                return Properties.Resources.ViewConfigurationTitle;
            }
        }

        public string ShortcutButtonName
        {
            get
            {
                return Properties.Resources.ViewConfigurationShortcutButtonName;
            }
        }

        public string HelpInformation
        {
            get 
            {
                return Properties.Resources.ViewConfigurationHelpInformation; 
            }
        }

        public ImageSource HelpImage
        {
            get 
            {
                return CommonFunctions.GetImage(Properties.Resources.BookView32);
            }
        }

        /// <summary>
        /// Setting replaces only the saved configuration; the preview redrawn here is built from
        /// the working copy, which this setter leaves untouched.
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

        public BookViewConfig()
        {
            InitializeComponent();

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(BookViewConfig_IsVisibleChanged);
        }

        /// <summary>
        /// Redraws on every change to visible, so the preview shows the current working copy and
        /// example file each time the page is shown.
        /// </summary>
        void BookViewConfig_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(e.Property.Name.Equals("IsVisible") && (bool)e.NewValue)
            {
                ShowPreview();
            }
        }

        /// <summary>
        /// The setter's ShowPreview call returns at once because the working copy is created only
        /// on the next line. The copy is deep, so font edits never modify the caller's instance;
        /// saves replace the saved reference instead.
        /// </summary>
        public BookViewConfig(DisplayConfiguration displayConfiguration) : this()
        {
            DisplayConfiguration = displayConfiguration;
            _tempDisplayConfiguration = displayConfiguration.DeepCopy();
        }

        public void ConfigurationCancelled()
        {
        }

        /// <summary>
        /// Accept and Apply do the same work: save the working copy, then redraw.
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

        /// <summary>
        /// Stores the working copy as the saved configuration and then notifies listeners, in that
        /// order, so handlers receive the new configuration.
        /// </summary>
        private void SaveConfiguration()
        {
            // The saved configuration is a separate copy, so later font edits stay in the working
            // copy until saved again.
            _displayConfiguration = _tempDisplayConfiguration.DeepCopy();

            if (DisplayConfigurationChanged != null)
            {
                DisplayConfigurationChanged(this, new DisplayConfigurationChangedEventArgs(_displayConfiguration));
            }
        }

        /// <summary>
        /// Clears the preview and rebuilds it from BookViewExample.xml in the application root. It
        /// adds one paragraph per Text element under the root's Chapter element, styled by the
        /// working-copy font that its type attribute selects. With no working copy it does nothing
        /// at all; when the file is absent the preview is left empty.
        /// </summary>
        public void ShowPreview()
        {
            if (_tempDisplayConfiguration == null)
                return;
            _rtfRowView.Document.Blocks.Clear();

            string exampleName = System.IO.Path.Combine(
                Bible.Common.CommonFunctions.GetApplicationRootFolder(), @"BookViewExample.xml");
            
            if (!File.Exists(exampleName))
                return;

            System.Xml.Linq.XElement doc = System.Xml.Linq.XElement.Load(exampleName);

            System.Xml.Linq.XElement chapter = doc.Element("Chapter");
            var texts = chapter.Elements("Text");

            foreach (System.Xml.Linq.XElement el in texts)
            {
                var selected = false;
                var type = el.Attribute("type").Value;

                var text = el.Value;

                // The type attribute must name a BookTextType member exactly, matching case, or
                // Enum.Parse throws; for example type="ChapterTitle" selects ChapterTitleFont
                // below.
                Source.BookData.BookTextType actionType = 
                    (Source.BookData.BookTextType)Enum.Parse(typeof(Source.BookData.BookTextType), type);

                Paragraph paragraph = new Paragraph();

                // Each paragraph gets 12 units of space above it and 1 on the other sides.
                paragraph.Margin = new Thickness(1, 12, 1, 1);
                paragraph.Padding = new Thickness(0);

                switch (actionType)
                {
                    case Source.BookData.BookTextType.ChapterFooter:
                        paragraph.Inlines.Add(PrepareRun(el.Value, _tempDisplayConfiguration.ChapterFooterFont));
                        break;
                    case Source.BookData.BookTextType.ChapterHeader:
                        paragraph.Inlines.Add(PrepareRun(el.Value, _tempDisplayConfiguration.ChapterHeaderFont));
                        break;
                    case Source.BookData.BookTextType.ChapterTitle:
                        paragraph.Inlines.Add(PrepareRun(el.Value, _tempDisplayConfiguration.ChapterTitleFont));
                        break;
                    case Source.BookData.BookTextType.InfoText:
                        // InfoText is drawn with the chapter info font.
                        paragraph.Inlines.Add(PrepareRun(el.Value, _tempDisplayConfiguration.ChapterInfoTextFont));
                        break;
                    case Source.BookData.BookTextType.ParagraphTitleLevel1:
                        paragraph.Inlines.Add(PrepareRun(el.Value, _tempDisplayConfiguration.ParagraphTitleLevel1Font));
                        break;
                    case Source.BookData.BookTextType.ParagraphTitleLevel2:
                        paragraph.Inlines.Add(PrepareRun(el.Value, _tempDisplayConfiguration.ParagraphTitleLevel2Font));
                        break;
                    // Paragraph text, and any other parsed type without its own case, uses the
                    // standard font with a space appended to the text.
                    case Source.BookData.BookTextType.ParagraphText:
                    default:
                        if (selected)
                        {
                            paragraph.Inlines.Add(PrepareRun(el.Value + " ", _tempDisplayConfiguration.SelectedTextFont));
                        }
                        else
                        {
                            paragraph.Inlines.Add(PrepareRun(el.Value + " ", _tempDisplayConfiguration.StandardTextFont));
                        }
                        break;
                }
                if (paragraph != null)
                    _rtfRowView.Document.Blocks.Add(paragraph);
            }
        }

         private int FindNumberOfNewLinesBefore(string text, int end)
        {
            int result = 0;
            int k = text.IndexOf('\n');
            while (k != -1 && k < end)
            {
                k = text.IndexOf('\n', k + 1);
                result++;
            }
            return  result;
        }

        /// <summary>
        /// Walks forward from start one symbol position at a time and counts a position when the
        /// symbol behind it is text or nothing lies behind it; element boundaries pass uncounted.
        /// It stops after x counts or at the last position in the content. For x = 0, start is
        /// returned unchanged.
        /// </summary>
        public TextPointer GoToPoint(TextPointer start, int x)
        {
            TextPointer pointer = start;
            int t = 0;

            while (t < x)
            {
                if (pointer.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.Text |
                     pointer.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.None)
                {
                    t += 1;
                }

                if (pointer.GetPositionAtOffset(1, LogicalDirection.Forward) == null)
                {
                    return pointer;
                }

                pointer = pointer.GetPositionAtOffset(1, LogicalDirection.Forward);
            }
            return pointer;
        }

        /// <summary>
        /// Builds a run that carries only the font parts that are set; each null part, or a null
        /// fontDef, leaves that property inherited from the document. For example, a font with only
        /// FontSize 14 changes the size and keeps the inherited family, colour and weight.
        /// </summary>
        private Run PrepareRun(string text, ExFont fontDef)
        {
            Run run = new Run(text);
            
            if (fontDef != null && !string.IsNullOrEmpty(fontDef.FontName))
            {
                run.FontFamily = new FontFamily(fontDef.FontName);
            }
            
            if(fontDef != null && fontDef.FontColour != null)
            {
                run.Foreground = new SolidColorBrush(fontDef.FontColour.Value);
            }
            
            if(fontDef != null && fontDef.BacgroundColour != null)
            {
                run.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);
            }
            
            if(fontDef != null && fontDef.FontSize != null)
            {
                run.FontSize = fontDef.FontSize.Value;
            }
            
            if(fontDef != null && fontDef.FontWeightValue != null)
            {
                run.FontWeight = fontDef.FontWeightValue.Value;
            }
            
            if(fontDef != null && fontDef.FontStyle != null)
            {
                run.FontStyle = fontDef.FontStyle.Value;
            }
            
            return run;
        }

        private string MakeNumbering(int chapter, int verse, string separator)
        {
            return string.Format("{0}{1}{2}  ", chapter, separator, verse);
        }

        /// <summary>
        /// Shared click handler for the font buttons. It picks the working-copy font by the
        /// button's name, opens a font dialog preset from it and writes the choice back only when
        /// the dialog returns true. The sender has to be a Button, since its Name selects the case.
        /// </summary>
        private void ChangeFont_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            // Names must match exactly; a name with no case changes nothing but still redraws the
            // preview.
            switch (button.Name)
            {
                case "ButtonParagraphText":
                    FontChooser fontChosserParagraphText = SetValuesForFontDialog(_tempDisplayConfiguration.StandardTextFont);
                    if (fontChosserParagraphText.ShowDialog() == true)
                    {
                        // Every case below follows this pattern: a null font gets an empty ExFont
                        // only after the user confirms, so cancelling never adds one.
                        if (_tempDisplayConfiguration.StandardTextFont == null)
                        {
                            _tempDisplayConfiguration.StandardTextFont = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.StandardTextFont, fontChosserParagraphText);
                    }
                    break;
                case "ButtonInfoText":
                    FontChooser fontInfoText = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterInfoTextFont);

                    if (fontInfoText.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ChapterInfoTextFont == null)
                        {
                            _tempDisplayConfiguration.ChapterInfoTextFont = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterInfoTextFont, fontInfoText);
                    }
                    break;
                case "ButtonChapterTitle":
                    FontChooser fontChooserMainHeading = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterTitleFont);

                    if (fontChooserMainHeading.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ChapterTitleFont == null)
                        {
                            _tempDisplayConfiguration.ChapterTitleFont = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterTitleFont, fontChooserMainHeading);
                    }
                    break;

                case "ButtonChapterHeader":
                    FontChooser fontChooserChapterHeading = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterHeaderFont);

                    if (fontChooserChapterHeading.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ChapterHeaderFont == null)
                        {
                            _tempDisplayConfiguration.ChapterHeaderFont = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterHeaderFont, fontChooserChapterHeading);
                    }
                    break;
                case "ButtonChapterFooter":
                    FontChooser fontChooserChapterFooter = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterFooterFont);

                    if (fontChooserChapterFooter.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ChapterFooterFont == null)
                        {
                            _tempDisplayConfiguration.ChapterFooterFont = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterFooterFont, fontChooserChapterFooter);
                    }
                    break;
                case "ButtonSelectionFont":
                    FontChooser fontChosserSelected = SetValuesForFontDialog(_tempDisplayConfiguration.SelectedTextFont);

                    if (fontChosserSelected.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.SelectedTextFont == null)
                        {
                            _tempDisplayConfiguration.SelectedTextFont = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.SelectedTextFont, fontChosserSelected);
                    }
                    break;
                case "ButtonParagraphTitleLevel2":
                    FontChooser fontChooserParagraphTitleLevel2 = SetValuesForFontDialog(_tempDisplayConfiguration.ParagraphTitleLevel2Font);

                    if (fontChooserParagraphTitleLevel2.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ParagraphTitleLevel2Font == null)
                        {
                            _tempDisplayConfiguration.ParagraphTitleLevel2Font = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.ParagraphTitleLevel2Font, fontChooserParagraphTitleLevel2);
                    }
                    break;
                case "ButtonParagraphTitleLevel1":
                    FontChooser fontChooserParagraphTitleLevel1 = SetValuesForFontDialog(_tempDisplayConfiguration.ParagraphTitleLevel1Font);

                    if (fontChooserParagraphTitleLevel1.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ParagraphTitleLevel1Font == null)
                        {
                            _tempDisplayConfiguration.ParagraphTitleLevel1Font = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.ParagraphTitleLevel1Font, fontChooserParagraphTitleLevel1);
                    }
                    break;
                case "ButtonQuotedText":
                    FontChooser fontChooserQute = SetValuesForFontDialog(_tempDisplayConfiguration.QuoteFont);

                    if (fontChooserQute.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.QuoteFont == null)
                        {
                            _tempDisplayConfiguration.QuoteFont = new ExFont();
                        }
                        GetFontDialogValues(_tempDisplayConfiguration.QuoteFont, fontChooserQute);
                    }
                    break;
           }

            // Redraws after every click, confirmed or cancelled, so the preview shows the working
            // copy's current state.
            ShowPreview();
        }

        /// <summary>
        /// Overwrites size, family name, weight, colour and style from the dialog. The background
        /// colour is not touched, so any background the font already had survives. The family is
        /// stored by its Source name, which PrepareRun turns back into a FontFamily.
        /// </summary>
        private void GetFontDialogValues(ExFont exFont, FontChooser fontDialog)
        {
            exFont.FontSize = fontDialog.SelectedFontSize;
            exFont.FontName = fontDialog.SelectedFontFamily.Source;
            exFont.FontWeightValue = fontDialog.SelectedFontWeight;
            exFont.FontColour = fontDialog.SelectedColor;
            exFont.FontStyle = fontDialog.SelectedFontStyle;
        }

        /// <summary>
        /// Creates a dialog owned by the window hosting this page and presets it from exFont; parts
        /// that are null or empty, or a null exFont, leave the dialog's own defaults in place.
        /// </summary>
        private FontChooser SetValuesForFontDialog(ExFont exFont)
        {
            FontChooser font = new FontChooser();
            
            font.Owner = Window.GetWindow(this);
            
            if (exFont != null)
            {
                if (exFont.FontSize != null)
                {
                    font.SelectedFontSize = exFont.FontSize.Value;
                }
                if (!String.IsNullOrEmpty(exFont.FontName))
                {
                    font.SelectedFontFamily = new FontFamily(exFont.FontName);
                }
                if (exFont.FontWeightValue != null)
                {
                    font.SelectedFontWeight = exFont.FontWeightValue.Value;
                }
                if (exFont.FontColour != null)
                {
                    font.SelectedColor = exFont.FontColour.Value;
                }
                if (exFont.FontStyle != null)
                {
                    font.SelectedFontStyle = exFont.FontStyle.Value;
                }
            }

            return font;
        }
    }
}
