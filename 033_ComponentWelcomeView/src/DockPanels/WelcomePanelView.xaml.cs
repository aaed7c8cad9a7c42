#region Using Derectives

using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Threading;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;

using Component.WelcomeView.Data;

using Source.BibleData;

#endregion

namespace Component.WelcomeView.DockPanels
    {
    /// <summary>
    /// Interaction logic for WelcomePanelView.xaml
    /// </summary>
    public partial class WelcomePanelView
        {
        public WelcomePanelView()
            {
            InitializeComponent();

            // Queued at background priority so the database read and verse lookup run after
            // construction, not inside it.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
            GetWelcomeText();
            }));
            }

        /// <summary>
        /// A hyperlink containing a welcome verse has been clicked on.
        /// This should launch the bible text view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlVerseText_Click(object sender, RoutedEventArgs e)
            {
            Hyperlink hLink = sender as Hyperlink;

            // Tag holds the VerseRangeCollection set by GetWelcomeText. Before a verse is loaded
            // it is null and the click does nothing.
            if (hLink != null && hLink.Tag != null)
                {
                BibleInfo currentBible = BibleInfo.GetLeadingTranslation();
                if (currentBible != null)
                    {
                    VerseRangeCollection textRanges = (hLink.Tag as VerseRangeCollection);
                    // The first range's starting verse positions the document, while the whole
                    // collection is passed along with it.
                    if (textRanges != null && textRanges.Count > 0)
                        {
                        // Topic is the leading translation's title, a comma and a space, then the
                        // ranges.
                        string topic = currentBible.Title + ", " + textRanges.ToString(false);
                        
                        MessengerInfoMessage.SendMessage(Component.WelcomeView.Properties.Resources.ModuleName, string.Format(Component.WelcomeView.Properties.Resources.OpenMessageText, topic), MessageType.info);
                        MessengerOpenDocument.Open(Component.WelcomeView.Properties.Resources.ModuleName, new OpenBibleDocumentEventArgs(textRanges[0].VerseFrom,
                            Component.WelcomeView.Properties.Resources.ModuleName, DocumentType.Bible, topic, CommonFunctions.GetImage(Component.WelcomeView.Properties.Resources.WelcomeView16),
                            null, textRanges, null));
                        }
                    }
                }
            }

        /// <summary>
        /// Event handler for when the moving to the next text screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnNext_Click(object sender, RoutedEventArgs e)
            {
            GetWelcomeText();
            }

        /// <summary>
        /// The hanlder for when the Don't show at startup has been checked or unchecked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _chkDoNotShowAnyMore_Checked(object sender, RoutedEventArgs e)
            {
            // The box says "don't show": a ticked box raises false, an unchecked or indeterminate
            // one true.
            if (ShowAtStartup != null)
                ShowAtStartup(_chkDoNotShowAnyMore.IsChecked != true);
            }

        /// <summary>
        /// For navigating to the home page of the software when the user clicks on the
        /// URL link in the welcome page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlSoftwarePage_RequestNavigate(object sender, RequestNavigateEventArgs e)
            {
            // Hands the URI to the system shell, which opens it with the default handler.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            }

        /// <summary>
        /// The event for when the "Don't show at startup" has changed.
        /// </summary>
        public delegate void ShowAtStartupHandler(bool show);
        public event ShowAtStartupHandler ShowAtStartup;



        /// <summary>
        /// Obtains the next welcome text from the source database and updates the view.
        /// </summary>
        private void GetWelcomeText()
            {
            // Each call moves to the next least recently used entry, because the fetch updates
            // LastUsed.
            WelcomeText welcomeText = WelcomeTextManager.GetRandomWelcomeTextLocation();

            // "ChapterVerseSeparator" is read without a key check, so it must exist whenever
            // "SelectedBibles" does.
            if (welcomeText != null && SettingsBucket.DataBucket.ContainsKey("SelectedBibles"))
                {
                Collection<BibleInfo> selectedTranslations = (Collection<BibleInfo>)SettingsBucket.DataBucket["SelectedBibles"];
                string cvSepearator = (string)SettingsBucket.DataBucket["ChapterVerseSeparator"];

                // With no selected translation the previous text stays on screen. Clearing happens
                // only when nothing was fetched or the key is absent.
                if (selectedTranslations.Count > 0)
                    {
                    
                    // Create welcome text
                    StringBuilder sb = new StringBuilder();
                    // Each verse is followed by a space, and one line break ends the text.
                    foreach (VerseText verseText in welcomeText.TextRange.GetVersesInRange())
                        {
                        sb.Append(verseText.Text);
                        sb.Append(" ");
                        }
                    sb.AppendLine();
                    txtWordForToday.Text = sb.ToString();

                    // Create verse link.
                    hlVerseText.Inlines.Clear();
                    // Book names come from the first selected translation.
                    hlVerseText.Inlines.Add(new Run(welcomeText.TextRange.ToString(selectedTranslations[0].BibleBooks, false, cvSepearator)));
                    hlVerseText.Tag = welcomeText.TextRange;
                    }
                }
            else
                {
                txtWordForToday.Text = "";
                hlVerseText.Inlines.Clear();
                }
            }
        }
    }
