/*
 * Shows one book chapter as a flow document in the _rtfBookView rich text box, and acts as a
 * plugin with a toolbar toggle button, a context menu that other modules extend, and Save, SaveAs
 * and Print commands. ShowBookText queues each request and starts a worker thread only when no
 * worker is alive. The worker hands the whole queue to the UI thread through Dispatcher.Invoke,
 * which builds a new document for each request from the location's book info and chapter text
 * items. Each run carries its ChapterText in Tag, so later passes can map text back to its source
 * item: quote formatting is posted at Normal priority, and regex highlighting and the scroll to
 * the located verse at Background priority. The arguments of the last request built stay in
 * _viewDisplayArguments, which refresh, the context menu and the save and print callbacks read.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using Bible.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Bible.Common.Actions;
using Bible.Controls;
using Bible.Controls.RTFtools;
using Bible.Module.Common;
using Bible.Module.Common.Plugin.CommonCommands;
using Component.BookView.Objects;
using Component.BookView.StandardView.Properties;
using Source.BookData;
using Component.BookView.ViewPlugin;
using System.Windows.Threading;
using System.Text.RegularExpressions;


namespace Component.BookView.StandardView
{
    /// <summary>
    /// Interaction logic for BookView.xaml
    /// </summary>
    public partial class BookView : BookViewBase, IPluginInfo, ISupportedCommonCommands
    {
        private const int LINENOWRAPWIDTH = 2000;

        #region IPluginInfo

        /// <summary>
        /// The IPluginInfo members return fixed resource texts and images, and the assembly
        /// version; none of them depends on what the view is showing.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return Properties.Resources.ComponentViewName;
            }
        }

        public string ModuleVersion
        {
            get
            {
                // Reports the version of the assembly that holds this class, in the dotted form
                // that Version.ToString gives, such as 1.0.0.0.
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        public string Author
        {
            get
            {
                return Properties.Resources.ModuleAuthor;
            }
        }

        public string Description
        {
            get
            {
                return Properties.Resources.ModuleDescription;
            }
        }

        public System.Windows.Media.Imaging.BitmapImage ModuleImage
        {
            get
            {
                // GetImage is called on every get, so each read returns the result of a new call
                // rather than a stored image.
                return CommonFunctions.GetImage(Properties.Resources.BookView16);
            }
        }

        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(Properties.Resources.BookView32);
            }
        }

        public int LoadSequence
        {
            get
            {
                return 110;
            }
        }
        #endregion

        /// <summary>
        /// Backing field for ActivatingButton; it stays null until the first get builds the button.
        /// </summary>
        private Bible.Module.Common.Plugin.Commands.CommandToolItem _viewPanelShowHide;
        public override Bible.Module.Common.Plugin.Commands.CommandToolItem ActivatingButton
        {
            get
            {
                // The button is built once, on first access, and then reused, so the host gets the
                // same instance on every later read.
                if (_viewPanelShowHide == null)
                {
                    _viewPanelShowHide = new Bible.Module.Common.Plugin.Commands.CommandToolItem();

                    _viewPanelShowHide.DynamicButtonDescription = new Bible.Module.Common.Plugin.Commands.ToolButtonDefinition();
                    _viewPanelShowHide.DynamicButtonDescription.Width = 50.0;
                    _viewPanelShowHide.DynamicButtonDescription.ImagePosition = Bible.Module.Common.Plugin.Commands.ButtonImagePosition.Top ;
                    _viewPanelShowHide.DynamicButtonDescription.PartVisibility = Bible.Module.Common.Plugin.Commands.ButtonPartVisibility.ImageAndText ;
                    // The button toggles instead of firing once, and it is told apart from other
                    // buttons by the INTERLINEAR_BUTTON_NAME constant declared below.
                    _viewPanelShowHide.DynamicButtonDescription.IsToggleable = true;
                    _viewPanelShowHide.DynamicButtonDescription.Header = Properties.Resources.ButtonViewName;
                    _viewPanelShowHide.ToolTip = Properties.Resources.ButtonViewTooltip;
                    _viewPanelShowHide.DynamicButtonDescription.UniqueName = INTERLINEAR_BUTTON_NAME;

                    _viewPanelShowHide.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
                    // Each image is set up between BeginInit and EndInit, so its Source is
                    // assigned as one initialization step. The small image uses the 16 resource
                    // and the large image uses the 32 resource.
                    _viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
                    _viewPanelShowHide.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.BookView16);
                    _viewPanelShowHide.DynamicButtonDescription.Image.EndInit();

                    _viewPanelShowHide.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.BookView32);
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
                }

                return _viewPanelShowHide;
            }
        }

        private const string INTERLINEAR_BUTTON_NAME = "btnStandardView";

        #region Members

        /// <summary>
        /// Arguments of the last request the build loop took. OnRefreshView, the context menu and
        /// the save and print callbacks read them. The field is null until the first request runs.
        /// </summary>
        private Objects.ViewDisplayArguments _viewDisplayArguments = null;
        /// <summary>
        /// Built lazily by the CommonCommands getter.
        /// </summary>
        private Collection<SupportedCommand> _commonCommands = null;

        #endregion

        /// <summary>
        /// InitializeComponent loads the markup that declares _rtfBookView, which every other
        /// member of the class uses.
        /// </summary>
        public BookView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the view from the stored arguments. Before any request has run they are null,
        /// and ShowBookText ignores the call.
        /// </summary>
        public override void OnRefreshView()
        {
            ShowBookText(_viewDisplayArguments);
        }

        /// <summary>
        /// Scrolls so that the run tagged with the given location sits in the middle of the view.
        /// It first returns to the top, then walks the runs of every paragraph in document order
        /// and stops at the first ChapterText whose ResourceLocation equals the location. When
        /// nothing matches, the view stays at the top.
        /// </summary>
        private void ScrollToverse(BookLocation locationInBook)
        {
            _rtfBookView.ScrollToVerticalOffset(0);

            Int32 paragraphIndex = 0;
            foreach (Block block in _rtfBookView.Document.Blocks)
            {
                paragraphIndex++;
                Paragraph paragraph = block as Paragraph;
                if (paragraph != null)
                {
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        Run run = inline as Run;
                        if (run != null && run.Tag != null && run.Tag is ChapterText)
                        {
                            ChapterText text = run.Tag as ChapterText;
                            if (locationInBook == text.ResourceLocation)
                            {
                                // GetCharacterRect gives the start of the run relative to the
                                // visible area, and adding VerticalOffset turns that into an
                                // offset from the top of the document. Subtracting half of
                                // ActualHeight centers it: a top of 900, an offset of 0 and a
                                // height of 400 scroll to 700.
                                Rect rect = run.ElementStart.GetCharacterRect(LogicalDirection.Forward);
                                Double rectTop = rect.Top + _rtfBookView.VerticalOffset;

                                _rtfBookView.ScrollToVerticalOffset(rectTop - (_rtfBookView.ActualHeight / 2));
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The worker thread that drains _requestQueue. It is null or dead when no drain is
        /// running, and it is checked and replaced only under _workerLock.
        /// </summary>
        private Thread _newThread = null;
        private readonly object _workerLock = new object();
        /// <summary>
        /// Both events start signalled. Each posted formatting pass waits on its own event, resets
        /// it while it runs and sets it again in finally.
        /// </summary>
        private readonly ManualResetEvent _textFormattingSync = new ManualResetEvent(true);
        private readonly ManualResetEvent _textQuoteFormattingSync = new ManualResetEvent(true);

        /// <summary>
        /// Working copy of the current request, read while the document is built. It is set
        /// together with _viewDisplayArguments.
        /// </summary>
        private Objects.ViewDisplayArguments _viewDisplayArgs = null;
        /// <summary>
        /// Requests that wait to be built. ShowBookText fills it from any caller, and the loop in
        /// ProcessTask empties it on the UI thread.
        /// </summary>
        private SyncQueue<Objects.ViewDisplayArguments> _requestQueue = new SyncQueue<Objects.ViewDisplayArguments>();

        /// <summary>
        /// Queues the request and makes sure a worker is running to drain it. A null argument is
        /// dropped before it is queued.
        /// </summary>
        public override void ShowBookText(Objects.ViewDisplayArguments viewDisplayArgs)
        {
            if (viewDisplayArgs == null)
            {
                return;
            }

            // The request is enqueued before the thread check. A worker that is still draining
            // then picks it up in its loop, or its final recheck starts a new worker for it.
            _requestQueue.Enqueue(viewDisplayArgs);

            lock (_workerLock)
            {
                // The lock keeps this check-and-start from interleaving with the worker clearing
                // _newThread, so a second worker is not started while one is draining.
                if (_newThread == null || _newThread.IsAlive == false)
                {
                    ThreadStart ts = new ThreadStart(ProcessTask);
                    _newThread = new Thread(ts);
                    _newThread.Start();
                }
            }
        }

        /// <summary>
        /// Worker body. Dispatcher.Invoke blocks this thread until the UI thread has run the whole
        /// drain loop, so all document work happens on the UI thread, in queue order. Work that a
        /// pass posts to the dispatcher runs only after this Invoke has returned.
        /// </summary>
        public void ProcessTask()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                                    () =>
                                                                     {
                                                                         // The loop drains until the queue is empty, so
                                                                         // requests that arrive while a document is built are
                                                                         // handled in the same Invoke. Each request builds a
                                                                         // complete document, and the last one stays on
                                                                         // screen.
                                                                         while (_requestQueue.Count > 0)
                                                                         {
                                                                             Objects.ViewDisplayArguments viewDisplayArgs = _requestQueue.Dequeue();

                                                                             try
                                                                             {
                                                                                 // Stored before building, so a request whose build
                                                                                 // throws still becomes the one that refresh, the
                                                                                 // context menu and save use.
                                                                                 _viewDisplayArguments = viewDisplayArgs;
                                                                                 _viewDisplayArgs = viewDisplayArgs;
                                                                                 // BeginInit here is matched by EndInit in finally,
                                                                                 // so the control leaves init mode even when building
                                                                                 // throws.
                                                                                 _rtfBookView.BeginInit();
                                                                                 _rtfBookView.Margin = new Thickness(2);
                                                                                 _rtfBookView.ScrollToVerticalOffset(0);
                                                                                 // Each request gets a fresh document. Passes posted
                                                                                 // for earlier requests read _rtfBookView.Document
                                                                                 // only when they run, so they act on whatever
                                                                                 // document is current at that time.
                                                                                 _rtfBookView.Document = new Bible.Controls.RTFtools.EnabledFlowDocument();
                                                                                 _rtfBookView.Document.Blocks.Clear();

                                                                                 // The header is added only when the location is
                                                                                 // present and valid. Its text is the authors and the
                                                                                 // title: authors X and title Y give "X - Y".
                                                                                 if (_viewDisplayArgs.TheBookLocation != null && _viewDisplayArgs.TheBookLocation.IsValid())
                                                                                 {
                                                                                     //Header
                                                                                     Paragraph headerParagraph = new Paragraph();
                                                                                     headerParagraph.Name = "headerParagraph";
                                                                                     headerParagraph.Margin = new Thickness(0, 2, 0, 10);
                                                                                     ChapterText headerText = new ChapterText()
                                                                                     {
                                                                                         Text = String.Format("{0} - {1}", _viewDisplayArgs.TheBookLocation.GetBookInfo().Authors, _viewDisplayArgs.TheBookLocation.GetBookInfo().Title),
                                                                                         Type = BookTextType.ChapterHeader
                                                                                     };
                                                                                     Run headerRun = PrepareRun(headerText.Text, DisplayConfiguration.ChapterHeaderFont);
                                                                                     // Each run keeps its ChapterText in Tag.
                                                                                     // ScrollToverse, the quote pass and the context menu
                                                                                     // use this tag to map a run back to its source item.
                                                                                     headerRun.Tag = headerText;
                                                                                     headerParagraph.Inlines.Add(headerRun);
                                                                                     _rtfBookView.Document.Blocks.Add(headerParagraph);
                                                                                 }

                                                                                 //Title
                                                                                 Paragraph titleParagraph = new Paragraph();
                                                                                 titleParagraph.Name = "titleParagraph";
                                                                                 titleParagraph.Margin = new Thickness(0, 2, 0, 15);
                                                                                 // The chapter title paragraph is added for every
                                                                                 // request, with a wider bottom margin than the
                                                                                 // header.
                                                                                 ChapterText titleText = new ChapterText() { Text = _viewDisplayArgs.TheBookLocation.GetBookChapter().Title, Type = BookTextType.ChapterTitle };
                                                                                 Run titleRun = PrepareRun(titleText.Text, DisplayConfiguration.ChapterTitleFont);
                                                                                 titleRun.Tag = titleText;
                                                                                 titleParagraph.Inlines.Add(titleRun);
                                                                                 _rtfBookView.Document.Blocks.Add(titleParagraph);

                                                                                 Int32 paragraphNumber = 0;
                                                                                 // One paragraph per text item, in chapter order. The
                                                                                 // item type picks the font and, for titles, extra
                                                                                 // padding.
                                                                                 foreach (ChapterText chapterText in _viewDisplayArgs.TheBookLocation.GetBookChapter().TextItems)
                                                                                 {
                                                                                     Paragraph textParagraph = new Paragraph() { Name = "textParagraph" };
                                                                                     textParagraph.Margin = new Thickness(0, 2, 0, 2);
                                                                                     textParagraph.Padding = new Thickness(0, 3, 0, 3);

                                                                                     Run textRun = null;

                                                                                     switch (chapterText.Type)
                                                                                     {
                                                                                         case BookTextType.ChapterFooter:

                                                                                             textRun = PrepareRun(chapterText.Text, DisplayConfiguration.ChapterFooterFont);
                                                                                             break;

                                                                                         case BookTextType.ChapterHeader:

                                                                                             textRun = PrepareRun(chapterText.Text, DisplayConfiguration.ChapterHeaderFont);
                                                                                             break;

                                                                                         case BookTextType.ChapterTitle:

                                                                                             textRun = PrepareRun(chapterText.Text, DisplayConfiguration.ChapterTitleFont);
                                                                                             textParagraph.Padding = new Thickness(0, 10, 0, 10);
                                                                                             break;

                                                                                         case BookTextType.InfoText:

                                                                                             textRun = PrepareRun(chapterText.Text, DisplayConfiguration.ChapterInfoTextFont);
                                                                                             break;

                                                                                         case BookTextType.ParagraphTitleLevel1:

                                                                                             textRun = PrepareRun(chapterText.Text, DisplayConfiguration.ParagraphTitleLevel1Font);
                                                                                             textParagraph.Padding = new Thickness(0, 10, 0, 5);
                                                                                             break;

                                                                                         case BookTextType.ParagraphTitleLevel2:

                                                                                             textRun = PrepareRun(chapterText.Text, DisplayConfiguration.ParagraphTitleLevel2Font);
                                                                                             textParagraph.Padding = new Thickness(0, 7, 0, 5);
                                                                                             break;

                                                                                         // Paragraph text and any type not listed above get a
                                                                                         // trailing space and the standard font. When the
                                                                                         // item's location equals the requested location,
                                                                                         // they get the selected font instead, which marks
                                                                                         // the requested verse.
                                                                                         case BookTextType.ParagraphText:
                                                                                         default:

                                                                                             if (_viewDisplayArgs.TheBookLocation == chapterText.ResourceLocation)
                                                                                             {
                                                                                                 textRun = PrepareRun(chapterText.Text + " ", DisplayConfiguration.SelectedTextFont);
                                                                                             }
                                                                                             else
                                                                                             {
                                                                                                 textRun = PrepareRun(chapterText.Text + " ", DisplayConfiguration.StandardTextFont);
                                                                                             }

                                                                                             paragraphNumber++;

                                                                                             break;
                                                                                     }

                                                                                     if (textRun != null)
                                                                                     {
                                                                                         textRun.Tag = chapterText;
                                                                                         textParagraph.Inlines.Add(textRun);
                                                                                     }

                                                                                     // A paragraph is added for every item. With a valid
                                                                                     // location, 5 items give 8 blocks: the header, the
                                                                                     // title, the 5 items and the footer.
                                                                                     _rtfBookView.Document.Blocks.Add(textParagraph);
                                                                                 }

                                                                                 // This only posts the quote pass. It runs after this
                                                                                 // Invoke returns, so it also sees the footer added
                                                                                 // below, which it leaves unchanged because the
                                                                                 // footer is a ChapterFooter.
                                                                                 ApplyQuoteTextFormatting();

                                                                                 //Footer
                                                                                 if (_viewDisplayArgs.TheBookLocation.IsValid())
                                                                                 {
                                                                                     Paragraph footerParagraph = new Paragraph();
                                                                                     footerParagraph.Margin = new Thickness(0, 10, 0, 10);
                                                                                     ChapterText footerText = new ChapterText() { Text = _viewDisplayArgs.TheBookLocation.GetBookInfo().Copyright, Type = BookTextType.ChapterFooter };
                                                                                     Run footerRun = PrepareRun(footerText.Text, DisplayConfiguration.ChapterFooterFont);
                                                                                     footerRun.Tag = footerText;
                                                                                     footerParagraph.Inlines.Add(footerRun);
                                                                                     _rtfBookView.Document.Blocks.Add(footerParagraph);
                                                                                 }

                                                                                 // Highlighting is posted at Background priority, so
                                                                                 // it runs after the quote pass posted at Normal
                                                                                 // priority. Reference links are applied at once, to
                                                                                 // the document being built.
                                                                                 ApplyTextSelection(_viewDisplayArgs.RegExTextSelection, _viewDisplayArgs.RegExSelectionCaseSensitive);
                                                                                 _rtfBookView.ApplyBibleReferenceLinks();
                                                                             }
                                                                             catch (Exception ex2)
                                                                             {
                                                                                 // An exception from one request is reported through
                                                                                 // the messenger, and the loop moves on to the next
                                                                                 // request.
                                                                                 MessengerInfoMessage.SendExceptionMessage(this, ex2);
                                                                             }
                                                                             finally
                                                                             {
                                                                                 // Scrolling runs even when building failed, and only
                                                                                 // when a paragraph number is set. It is posted at
                                                                                 // Background priority, after the new document has been
                                                                                 // laid out: before that GetCharacterRect gives an
                                                                                 // empty rect and the view would go to the end.
                                                                                 if (_viewDisplayArgs.TheBookLocation != null && _viewDisplayArgs.TheBookLocation.ParagraphNumber != null)
                                                                                 {
                                                                                     // Copied to a local so the posted scroll uses this
                                                                                     // request's location, not the value _viewDisplayArgs
                                                                                     // holds when the scroll runs.
                                                                                     BookLocation scrollLocation = _viewDisplayArgs.TheBookLocation;
                                                                                     this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => ScrollToverse(scrollLocation)));
                                                                                 }

                                                                                 _rtfBookView.EndInit();
                                                                             }
                                                                         }
                                                                     }));

            // Runs after Invoke has returned. A request queued after the loop's last Count check
            // saw this thread still alive, so ShowBookText started no worker for it. This recheck
            // starts one.
            lock (_workerLock)
            {
                _newThread = null;
                if (_requestQueue.Count > 0)
                {
                    _newThread = new Thread(new ThreadStart(ProcessTask));
                    _newThread.Start();
                }
            }
        }

        /// <summary>
        /// Highlights every match of the pattern in the current document, in a pass posted at
        /// Background priority. A null or empty pattern does nothing. Matches get the
        /// SelectionColour background, and only when QuoteFont is also set.
        /// </summary>
        private void ApplyTextSelection(String regExString, Boolean selCaseSensitive)
        {
            if (String.IsNullOrEmpty(regExString) == false)
            {
                Action action = () =>
                                    {
                                        try
                                        {
                                            // Waits at most ten seconds. The result is not
                                            // checked, so the pass goes on either way.
                                            _textFormattingSync.WaitOne(10000);
                                            _textFormattingSync.Reset();
                                            
                                            // The regex is always compiled, and IgnoreCase is
                                            // added unless a case-sensitive match was asked for.
                                            RegexOptions regOps = RegexOptions.Compiled;
                                            
                                            if (selCaseSensitive == false)
                                            {
                                                regOps = regOps | RegexOptions.IgnoreCase;
                                            }
                                            
                                            // An invalid pattern throws here. The finally still
                                            // sets the event, and the exception leaves the posted
                                            // action.
                                            Regex reg = new Regex(regExString, regOps);
                                            RtfFindAndReplaceManager replaceManger = new RtfFindAndReplaceManager(_rtfBookView.Document);
                                            // The loop calls FindNext with the same Regex until it
                                            // returns null, and colours each range it gets back.
                                            TextRange foundRange = replaceManger.FindNext(reg);

                                            while (foundRange != null)
                                            {
                                                if (DisplayConfiguration.QuoteFont != null)
                                                {
                                                    if (DisplayConfiguration.SelectionColour != null)
                                                    {
                                                        foundRange.ApplyPropertyValue(TextElement.BackgroundProperty,
                                                            new SolidColorBrush(DisplayConfiguration.SelectionColour));
                                                    }
                                                }

                                                foundRange = replaceManger.FindNext(reg);
                                            }
                                        }
                                        finally
                                        {
                                            _textFormattingSync.Set();
                                        }
                                    };
                
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
            }
        }

        /// <summary>
        /// Matches an opening straight or low quote and any one character. Then comes text with no
        /// quote or backslash, except backslash escapes, then a closing quote and one more
        /// character. In said "go now" then, the match is "go now" followed by its space. A closing
        /// quote at the very end of the searched text has no character after it, so that pair is
        /// not matched. Paragraph text runs end with the appended space.
        /// </summary>
        private static Regex _quoteMatchingRegEx = new Regex("[\"“„].[^\"“”„\\\\]*(?:\\\\.[^\"“”„\\\\]*)*[\"“”].", RegexOptions.Compiled | RegexOptions.Multiline);
        /// <summary>
        /// Posts a pass at Normal priority that formats every quote match by the type of the run
        /// holding its start. Headers and footers stay unchanged. Titles get only the quote
        /// background, and info text gets the background and the weight. Everything else, including
        /// runs without a tag, gets the full quote font.
        /// </summary>
        private void ApplyQuoteTextFormatting()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                               {
                                   try
                                   {
                                       // The same capped ten-second wait as in the selection pass;
                                       // its result is not checked either.
                                       _textQuoteFormattingSync.WaitOne(10000);
                                       _textQuoteFormattingSync.Reset();

                                       RtfFindAndReplaceManager replaceManger = new RtfFindAndReplaceManager(_rtfBookView.Document);
                                       TextRange foundRange = null;
                                       // A continue inside this do-while jumps to the loop
                                       // condition, which is true for a found range, so the search
                                       // goes on to the next match.
                                       do
                                       {
                                           foundRange = replaceManger.FindNext(_quoteMatchingRegEx);
                                           if (foundRange != null)
                                           {
                                               // Only the run that holds the start of the range
                                               // decides the formatting, even when the match spans
                                               // more runs.
                                               Run run = foundRange.Start.Parent as Run;
                                               if (run != null)
                                               {
                                                   ChapterText chapText = run.Tag as ChapterText;
                                                   if (chapText != null)
                                                   {
                                                       switch (chapText.Type)
                                                       {
                                                           case BookTextType.ChapterHeader:
                                                           case BookTextType.ChapterFooter:
                                                               //Leave text (quote) unchanged
                                                               continue;

                                                           case BookTextType.ChapterTitle:
                                                           case BookTextType.ParagraphTitleLevel1:
                                                           case BookTextType.ParagraphTitleLevel2:
                                                               //Apply background colour
                                                               if (DisplayConfiguration.QuoteFont != null && DisplayConfiguration.QuoteFont.BacgroundColour != null)
                                                               {
                                                                   foundRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(DisplayConfiguration.QuoteFont.BacgroundColour.Value));
                                                               }
                                                               continue;

                                                           case BookTextType.InfoText:
                                                               //Apply background colour and boldness
                                                               if (DisplayConfiguration.QuoteFont != null && DisplayConfiguration.QuoteFont.BacgroundColour != null)
                                                               {
                                                                   foundRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(DisplayConfiguration.QuoteFont.BacgroundColour.Value));
                                                               }
                                                               if (DisplayConfiguration.QuoteFont != null && DisplayConfiguration.QuoteFont.FontWeightValue != null)
                                                               {
                                                                   foundRange.ApplyPropertyValue(TextElement.FontWeightProperty, DisplayConfiguration.QuoteFont.FontWeightValue);
                                                               }
                                                               continue;
                                                       }

                                                       // Types not listed in the switch, such as paragraph
                                                       // text, reach this call and get the full quote font.
                                                       ApplyQuoteFullConfiguration(foundRange);
                                                       continue;
                                                   }

                                                   // A run without a ChapterText tag also gets the full
                                                   // quote font.
                                                   ApplyQuoteFullConfiguration(foundRange);
                                               }
                                               else
                                               {
                                                   // The start of the range is not inside a Run, so the
                                                   // full quote font is applied here as well.
                                                   ApplyQuoteFullConfiguration(foundRange);
                                               }
                                           }
                                       } while (foundRange != null);
                                   }
                                   finally
                                   {
                                       _textQuoteFormattingSync.Set();
                                   }
                               }));
        }

        /// <summary>
        /// Applies each QuoteFont property that is set, one at a time. Nothing changes when
        /// QuoteFont is null.
        /// </summary>
        private void ApplyQuoteFullConfiguration(TextRange textRange)
        {
            if (DisplayConfiguration.QuoteFont != null)
            {
                if (DisplayConfiguration.QuoteFont.FontName != null)
                    textRange.ApplyPropertyValue(TextElement.FontFamilyProperty,
                                                 DisplayConfiguration.QuoteFont.FontName);

                // The weight never drops below what the range already has: existing Bold with a
                // SemiBold quote weight stays Bold. GetPropertyValue gives UnsetValue when the
                // range mixes weights, and then the configured weight is used.
                if (DisplayConfiguration.QuoteFont.FontWeightValue != null)
                {
                    FontWeight b = DisplayConfiguration.QuoteFont.FontWeightValue.Value;
                    object o = textRange.GetPropertyValue(TextElement.FontWeightProperty);
                    if (o.Equals(DependencyProperty.UnsetValue) == false)
                    {
                        b = (FontWeight)o;
                    }
                    textRange.ApplyPropertyValue(TextElement.FontWeightProperty, (b > DisplayConfiguration.QuoteFont.FontWeightValue.Value) ? b : DisplayConfiguration.QuoteFont.FontWeightValue.Value);
                }

                if (DisplayConfiguration.QuoteFont.FontStyle != null)
                    textRange.ApplyPropertyValue(TextElement.FontStyleProperty, DisplayConfiguration.QuoteFont.FontStyle);
                if (DisplayConfiguration.QuoteFont.FontSize != null)
                    textRange.ApplyPropertyValue(TextElement.FontSizeProperty, DisplayConfiguration.QuoteFont.FontSize);
                if (DisplayConfiguration.QuoteFont.BacgroundColour != null)
                    textRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(DisplayConfiguration.QuoteFont.BacgroundColour.Value));
                if (DisplayConfiguration.QuoteFont.FontColour != null)
                    textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(DisplayConfiguration.QuoteFont.FontColour.Value));
            }
        }

        /// <summary>
        /// Counts the newline characters at indexes below end. For "a\nb\nc" and end 3, the
        /// newlines sit at 1 and 3, so the result is 1. Text without newlines gives 0.
        /// </summary>
        private Int32 FindNumberOfNewLinesBefore(string text, int end)
        {
            Int32 newLines = 0;
            Int32 pos = text.IndexOf('\n');
            while (pos != -1 && pos < end)
            {
                pos = text.IndexOf('\n', pos + 1);
                newLines++;
            }

            return newLines;
        }

        /// <summary>
        /// Builds a Run with the text and copies each property of fontDef that is set. A null
        /// fontDef or an unset property leaves the inherited value.
        /// </summary>
        private Run PrepareRun(String text, ExFont fontDef)
        {
            Run textRun = new Run(text);
            textRun.Name = "run";
            // A font name is used only when it is neither null nor empty.
            if (fontDef != null)
                if (fontDef.FontName != null && string.IsNullOrEmpty(fontDef.FontName) == false)
                {
                    textRun.FontFamily = new FontFamily(fontDef.FontName);
                }
            if (fontDef != null)
                if (fontDef.BacgroundColour != null)
                {
                    textRun.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);
                }

            if (fontDef != null)
                if (fontDef.FontColour != null)
                {
                    textRun.Foreground = new SolidColorBrush(fontDef.FontColour.Value);
                }
            if (fontDef != null)
                if (fontDef.FontSize != null)
                {
                    textRun.FontSize = fontDef.FontSize.Value;
                }
            if (fontDef != null)
                if (fontDef.FontWeightValue != null)
                {
                    textRun.FontWeight = fontDef.FontWeightValue.Value;
                }

            if (fontDef != null)
                if (fontDef.FontStyle != null)
                {
                    textRun.FontStyle = fontDef.FontStyle.Value;
                }
            return textRun;
        }

        private void _rtfBookView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only short selections, under 100 characters, are sent as a phrase to look up, with
            // the selected text as both title and content.
            if (this._rtfBookView.Selection.Text.Length < 100)
            {
                // An empty selection has length 0, so it passes the check and is sent as well.
                MessengerOpenDocument.Open(this,
                                           new OpenDocumentEventArgs(this._rtfBookView.Selection.Text,
                                                                     ModuleName,
                                                                     DocumentType.Phrase,
                                                                     this._rtfBookView.Selection.Text,
                                                                     ModuleImage));
            }
        }

        /// <summary>
        /// Rebuilds the extension entries each time the menu opens. It keeps the first three items,
        /// works out the book and text under the caret, asks other modules for commands, and
        /// appends each returned group.
        /// </summary>
        private void _rtfBookView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            //Remove previously appended menu entries
            while (this._rtfBookView.ContextMenu.Items.Count > 3)
            {
                this._rtfBookView.ContextMenu.Items.RemoveAt(this._rtfBookView.ContextMenu.Items.Count - 1);
            }

            //Try to find out what context the right-click-menu was triggered on
            String locationHeadline = null;
            string languageShortId = String.Empty;
            BookInfo bookInfo = null;
            object extensionParameter = null;
            String selectedText = null;
            DocumentType documentType = DocumentType.Book;

            TextSelection currentSelection = this._rtfBookView.Selection;
            // The preferred context is the ChapterText tag on the run holding the caret, when it
            // links to a chapter and a book. The tag itself then becomes the extension parameter.
            if (this._rtfBookView.CaretPosition.Parent != null)
            {
                Run runCurrent = this._rtfBookView.CaretPosition.Parent as Run;
                if (runCurrent != null)
                {
                    ChapterText chapText = runCurrent.Tag as ChapterText;
                    if (chapText != null &&
                        chapText.ParentChapter != null &&
                        chapText.ParentChapter.ParentBook != null)
                    {
                        languageShortId = chapText.ParentChapter.ParentBook.Language;
                        bookInfo = chapText.ParentChapter.ParentBook;
                        extensionParameter = chapText;
                        selectedText = currentSelection.Text;
                    }
                }
            }

            // Fallback when no tagged run was found but text is selected. The current location and
            // its book supply the context.
            if (extensionParameter == null && !String.IsNullOrEmpty(currentSelection.Text))
            {
                //Somehow selected text, e.g. in info text
                bookInfo = this._viewDisplayArguments.TheBookLocation.GetBookInfo();
                languageShortId = bookInfo.Language;
                extensionParameter = this._viewDisplayArguments.TheBookLocation;
                documentType = DocumentType.Book;
                selectedText = currentSelection.Text;
            }

            //Send out the message to get (new) context menu entries
            if (extensionParameter != null)
            {
                // locationHeadline is still null at this point, so the headline comes from the
                // current location whenever arguments exist.
                if (String.IsNullOrEmpty(locationHeadline))
                {
                    if (this._viewDisplayArguments != null)
                    {
                        locationHeadline = _viewDisplayArguments.TheBookLocation.GetReadableLocation(false);
                    }
                }

                var args = new ExtendCommandEventArgs(extensionParameter,
                                                      locationHeadline,
                                                      selectedText,
                                                      documentType,
                                                      languageShortId,
                                                      bookInfo,
                                                      CommandToExtendType.Menu);

                // The same args object is read back after the call, because the receivers add
                // their commands to its ExtensionCommands.
                MessengerExtendCommand.SendExtendCommand("StandardView",
                                                         args);

                if (args.ExtensionCommands != null)
                {
                    // Each returned group gets its own separator in front of it, so two groups add
                    // two separators.
                    foreach (var extensionCommandItem in args.ExtensionCommands)
                    {
                        Separator itemSeperator = new Separator();
                        this._rtfBookView.ContextMenu.Items.Add(itemSeperator);
                        
                        foreach (var item in extensionCommandItem)
                        {
                            this._rtfBookView.ContextMenu.Items.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Built once. Save and SaveAs share one callback, Print has its own, and all three share
        /// the same enable query.
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                if (_commonCommands == null)
                {
                    _commonCommands = new Collection<SupportedCommand>();

                    //Save the book
                    SupportedCommand saveCommand = new SupportedCommand();
                    saveCommand.SupportedCommandType = CommandType.Save;
                    saveCommand.QueryEnableCommmand = QueryEnableCommmand;
                    saveCommand.ExecuteCommand = SaveCallbackFunction;
                    _commonCommands.Add(saveCommand);
                    
                    //SaveAs the book
                    SupportedCommand saveasCommand = new SupportedCommand();
                    saveasCommand.SupportedCommandType = CommandType.SaveAs;
                    saveasCommand.QueryEnableCommmand = QueryEnableCommmand;
                    saveasCommand.ExecuteCommand = SaveCallbackFunction;
                    _commonCommands.Add(saveasCommand);

                    //Print the book
                    SupportedCommand printCommand = new SupportedCommand();
                    printCommand.SupportedCommandType = CommandType.Print;
                    printCommand.QueryEnableCommmand = QueryEnableCommmand;
                    printCommand.ExecuteCommand = PrintCallbackFunction;
                    _commonCommands.Add(printCommand);
                }

                return _commonCommands;
            }
        }

        /// <summary>
        /// The suggested file name is the readable location plus ".rtf", for both Save and SaveAs,
        /// or the control's file name before any text is shown.
        /// </summary>
        private ExecuteCommandResponse SaveCallbackFunction()
        {
            return new ExecuteCommandResponse(true,
                                               this._rtfBookView,
                                               ContentType.RtfControl,
                                               this._viewDisplayArguments == null ? this._rtfBookView.FileName : this._viewDisplayArguments.TheBookLocation.GetReadableLocation(false) + ".rtf");
        }

        /// <summary>
        /// Print suggests the control's file name. Only when that name is empty and a request has
        /// run does it fall back to the readable location, without the ".rtf" that save adds.
        /// </summary>
        private ExecuteCommandResponse PrintCallbackFunction()
        {
            return new ExecuteCommandResponse(true,
                                              this._rtfBookView,
                                              ContentType.RtfControl,
                                              String.IsNullOrEmpty(this._rtfBookView.FileName) && this._viewDisplayArguments != null ? this._viewDisplayArguments.TheBookLocation.GetReadableLocation(false) : this._rtfBookView.FileName);
        }

        /// <summary>
        /// Save, SaveAs and Print follow the control's IsEnabled. Any other command type, or a
        /// missing control, is reported as disabled.
        /// </summary>
        private Boolean QueryEnableCommmand(CommandType type)
        {
            if (this._rtfBookView != null)
            {
                switch (type)
                {
                    case CommandType.Save:
                    case CommandType.SaveAs:
                    case CommandType.Print:
                        return this._rtfBookView.IsEnabled;
                    default:
                        return false;
                }
            }

            return false;
        }
    }
}
