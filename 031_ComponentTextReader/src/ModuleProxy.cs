using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Controls;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.TextReader.Properties;
using Source.BibleData;
using Speech = System.Speech;

namespace Component.TextReader
{
    /// <summary>
    /// This plug-in speaks verses or text through one shared SpeechSynthesizer. It adds
    /// context-menu commands to read a document or to stop reading.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
    {
        #region Fields (4)

        /// <summary>
        /// Created in Initialize. The menu handlers assume Initialize has already run.
        /// </summary>
        private Speech.Synthesis.SpeechSynthesizer _synthesizer;
        private System.Collections.ObjectModel.ReadOnlyCollection<Speech.Synthesis.InstalledVoice> _systemSpeachVoices;
        private event EventHandler<PanelCreationEventArgs> _DockPanelShowHide;
        private ExtendCommandEventArgs _documentToBeEdited;

        #endregion Fields

        #region Events (1)

        // Occurs when [_ dock panel show hide].
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide
        {
            add { _DockPanelShowHide += value; }
            remove { _DockPanelShowHide -= value; }
        }

        #endregion Events

        #region Properties (8)

        // Gets the name of the _module.
        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        // Gets the _module version.
        public string ModuleVersion
        {
            get
            {
                return GetType().Assembly.GetName().Version.ToString();
            }

        }

        // Get the author of the _module.
        public string Author
        {
            get { return Resources.ModuleAuthor; }
        }

        // Gets the description.
        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        // Gets the image of the _module.
        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Resources.Speak16); }
        }

        // Gets the big image of the _module.
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Speak32); }
        }

        // Gets the load sequence of the _module.
        public int LoadSequence
        {
            get { return 2000; }
        }

        // Gets the panel buttons.
        public override System.Collections.ObjectModel.Collection<CommandToolItem> PanelShowingButtons
        {
            get { return null; }
        }

        #endregion Properties

        #region Constructors (1)

        // Initializes a new instance of the <see cref="ModuleProxy"/> class.
        public ModuleProxy()
        {
        }

        #endregion Constructors

        #region Methods (14)

        // Public Methods (5) 

        public void Initialize(PluginInitData initData)
        {
            // This subscription is what adds the read and stop commands to context menus. Without
            // it the module offers nothing.
            MessengerExtendCommand.Results += new ExtendCommandEventHandler(MessengerExtendCommand_Results);

            _synthesizer = new Speech.Synthesis.SpeechSynthesizer();
            // The installed voices are read once, here. Later menu requests check the document
            // language against this list only.
            _systemSpeachVoices = _synthesizer.GetInstalledVoices();

            _synthesizer.StateChanged += new EventHandler<Speech.Synthesis.StateChangedEventArgs>(synthesizer_StateChanged);
            _synthesizer.SpeakStarted += new EventHandler<Speech.Synthesis.SpeakStartedEventArgs>(synthesizer_SpeakStarted);
            _synthesizer.SpeakProgress += new EventHandler<Speech.Synthesis.SpeakProgressEventArgs>(synthesizer_SpeakProgress);
            _synthesizer.SpeakCompleted += new EventHandler<Speech.Synthesis.SpeakCompletedEventArgs>(synthesizer_SpeakCompleted);
        }

        // Initializeds this instance.
        public void Initialized()
        {
            
        }



        // Closings this instance.
        public void Closing()
        {
        }

        // Requests the show panels.
        public override void RequestShowPanels()
        {
        }

        // Panelses the visibility change.
        // <param name="control">The control.</param>
        // <param name="panelName">Name of the panel.</param>
        // <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public override void PanelsVisibilityChange(System.Windows.Controls.Control control, string panelName, bool isVisible)
        {
        }

        // Private Methods (9) 

        // Gets the bible text.
        // <returns></returns>
        private string GetBibleTextToRead()
        {
            // The result stays empty when the source is not a BibleInfo, the document type is not
            // recognised, or no verse text was found.
            string bText = string.Empty;

            // DocumentSource must be a BibleInfo for any verse text to be read.
            BibleInfo info = _documentToBeEdited.DocumentSource as BibleInfo;

            if (info != null)
            {
                VerseNumber number = _documentToBeEdited.Document as VerseNumber;

                if (number != null)
                {
                    VerseText text = info.ReadBibleText(number);

                    if (text != null)
                    {
                        bText = text.Text;
                    }
                }
                else
                {
                    VerseRange range = _documentToBeEdited.Document as VerseRange;
                    System.Collections.ObjectModel.Collection<VerseText> textCollection = null;

                    if (range != null)
                    {
                        textCollection = info.ReadBibleText(range);
                    }
                    else
                    {
                        VerseRangeCollection rangeCollection = _documentToBeEdited.Document as VerseRangeCollection;

                        if (rangeCollection != null)
                        {
                            textCollection = info.ReadBibleText(rangeCollection);
                        }
                    }

                    // A null or empty collection leaves the result empty, and no separator is
                    // added.
                    if (textCollection != null && textCollection.Count > 0)
                    {
                        foreach (VerseText text in textCollection)
                        {
                            // A space is appended after each verse so neighbouring verses do not
                            // run together. For example, "In the beginning..." and "And the
                            // earth..." become "In the beginning... And the earth... ".
                            bText += text.Text + " ";
                        }
                    }
                }
            }

            return bText;
        }

        // Reads the text.
        // <param name="textToAdd">The text to add.</param>
        // <param name="language">The language of the text.</param>
        private void ReadText(string textToAdd, string language)
        {
            // SpeakAsync queues behind any prompt already playing. Cancelling first means a new
            // read replaces the current speech instead of waiting for it to finish.
            _synthesizer.SpeakAsyncCancelAll();

            // The voice is the first enabled one of the text's language, as offered in the menu.
            foreach (Speech.Synthesis.InstalledVoice installedVoice in _systemSpeachVoices)
            {
                if (installedVoice.Enabled && installedVoice.VoiceInfo.Culture.Name.StartsWith(language, StringComparison.OrdinalIgnoreCase))
                {
                    _synthesizer.SelectVoice(installedVoice.VoiceInfo.Name);
                    break;
                }
            }

            _synthesizer.SpeakAsync(textToAdd);
        }

        // Handles the Click event of the menuItemStopRead control.
        // <param name="sender">The source of the event.</param>
        // <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void menuItemStopRead_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling every queued prompt stops the current speech and anything waiting behind
            // it.
            _synthesizer.SpeakAsyncCancelAll();
        }

        // Handles the Click event of the menuItemRead control.
        // <param name="sender">The source of the event.</param>
        // <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void menuItemRead_Click(object sender, RoutedEventArgs e)
        {
            string textToAdd = string.Empty;

            // Selected text takes priority over the document. The document itself is read only
            // when nothing is selected.
            if (!string.IsNullOrEmpty(_documentToBeEdited.Text))
            {
                textToAdd = _documentToBeEdited.Text;
            }
            else if (_documentToBeEdited.Document is VerseNumber || _documentToBeEdited.Document is VerseRange || _documentToBeEdited.Document is VerseRangeCollection)
            {
                textToAdd = GetBibleTextToRead();
            }
            else if (_documentToBeEdited.Document is string)
            {
                textToAdd = (string)_documentToBeEdited.Document;
            }

            // Trim removes the trailing space that GetBibleTextToRead leaves after the last verse.
            // If nothing matched, an empty string is passed on.
            ReadText(textToAdd.Trim(), _documentToBeEdited.DocumentLanguage);
        }

        // Handles the Results event of the MessengerExtendCommand control.
        // <param name="senderName">Name of the sender.</param>
        // <param name="e">The <see cref="Bible.Common.Actions.ExtendCommandEventArgs"/> instance containing the event data.</param>
        private void MessengerExtendCommand_Results(string senderName, ExtendCommandEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.DocumentLanguage))
            {
                bool voiceEnabled = false;

                foreach (Speech.Synthesis.InstalledVoice installedVoice in _systemSpeachVoices)
                {
                    if (installedVoice.Enabled)
                    {
                        // A culture name matches when it begins with the document language, so a
                        // neutral code such as "en" matches "en-US" and "en-GB". Only enabled
                        // voices count, and one match is enough to offer the read command.
                        if (installedVoice.VoiceInfo.Culture.Name.StartsWith(e.DocumentLanguage, StringComparison.OrdinalIgnoreCase)
                            || installedVoice.VoiceInfo.Culture.Name.Equals(e.DocumentLanguage, StringComparison.OrdinalIgnoreCase))
                        {
                            voiceEnabled = true;
                        }
                    }
                }

                System.Collections.ObjectModel.Collection<object> menuItemCollection = new System.Collections.ObjectModel.Collection<object>();

                // Only the Menu command type is extended. Verse-based documents also need a
                // BibleInfo source to read from, while a string document is read as it is.
                if (voiceEnabled && e.CommandTypeToExtend == CommandToExtendType.Menu && e.Document != null)
                {
                    if (((e.Document is VerseNumber || e.Document is VerseRange || e.Document is VerseRangeCollection) && e.DocumentSource is BibleInfo) || e.Document is string)
                    {
                        // The event args are kept so that menuItemRead_Click can use them later.
                        // Each offer replaces the previous one, so a click always reads the
                        // document from the most recent menu request.
                        _documentToBeEdited = e;

                        System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
                        menuItem.Click += new RoutedEventHandler(menuItemRead_Click);

                        // The CommandReadText header is used when there is selected text, and the
                        // CommandRead header otherwise. Both insert the document title at {0}.
                        if (!string.IsNullOrEmpty(e.Text))
                        {
                            menuItem.Header = string.Format( Resources.CommandReadText, e.DocumentTitle );
                        }
                        else
                        {
                            menuItem.Header = string.Format( Resources.CommandRead, e.DocumentTitle );
                        }

                        AutoGreyableImage icon = new AutoGreyableImage();
                        icon.Source = CommonFunctions.GetImage(Resources.Speak16);
                        menuItem.Icon = icon;
                        menuItemCollection.Add(menuItem);
                    }
                }

                // The stop command does not depend on the voice or document checks above. It is
                // still only offered when the document has a language, because it sits inside that
                // check.
                if (_synthesizer.State == Speech.Synthesis.SynthesizerState.Speaking)
                {
                    System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
                    menuItem.Click += new RoutedEventHandler(menuItemStopRead_Click);
                    menuItem.Header = Resources.StopReading;
                    AutoGreyableImage icon = new AutoGreyableImage();
                    icon.Source = CommonFunctions.GetImage(Resources.Stop16);
                    menuItem.Icon = icon;
                    menuItemCollection.Add(menuItem);
                }

                // Commands are added only when at least one item was built, so the menu receives
                // no empty set.
                if (menuItemCollection.Count > 0)
                {
                    e.AddCommands(menuItemCollection);
                }
            }
        }

        // Occurs when [synthesizer_ state changed].
        // <param name="sender">The sender.</param>
        // <param name="e">The <see cref="System.Speech.Synthesis.StateChangedEventArgs"/> instance containing the event data.</param>
        private void synthesizer_StateChanged(object sender, Speech.Synthesis.StateChangedEventArgs e)
        {
        }

        // Occurs when [synthesizer_ speak started].
        // <param name="sender">The sender.</param>
        // <param name="e">The <see cref="System.Speech.Synthesis.SpeakStartedEventArgs"/> instance containing the event data.</param>
        private void synthesizer_SpeakStarted(object sender, Speech.Synthesis.SpeakStartedEventArgs e)
        {
        }

        // Occurs when [synthesizer_ speak progress].
        // <param name="sender">The sender.</param>
        // <param name="e">The <see cref="System.Speech.Synthesis.SpeakProgressEventArgs"/> instance containing the event data.</param>
        private void synthesizer_SpeakProgress(object sender, Speech.Synthesis.SpeakProgressEventArgs e)
        {
        }

        // Occurs when [synthesizer_ speak completed].
        // <param name="sender">The sender.</param>
        // <param name="e">The <see cref="System.Speech.Synthesis.SpeakCompletedEventArgs"/> instance containing the event data.</param>
        private void synthesizer_SpeakCompleted(object sender, Speech.Synthesis.SpeakCompletedEventArgs e)
        {
        }

        #endregion Methods
    }
}
