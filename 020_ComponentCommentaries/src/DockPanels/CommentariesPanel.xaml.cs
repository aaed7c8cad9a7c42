/*
 * Shows, in a rich text box, the entries of the commentary chosen in a combo box for the verse the
 * user is on. ShowCommentFor accepts only VerseNumber documents whose text differs from the
 * current one and queues them. A short-lived thread posts a background dispatcher job that drains
 * the queue and renders only the newest request through GetCommentaryFor. Rendering builds
 * paragraphs for each comment, rewrites digit codes into readable verse ranges, and turns book
 * codes into hyperlinks whose tooltip and click use the BookLocation kept in their Tag. A new
 * commentary selection re-renders the current verse, and a change in available resources reloads
 * the combo box.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Common.Resource;
using Bible.Controls;
using Source.BibleData;
using Source.BookData;
using Source.CommentaryData;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Component.Commentaries.Properties;

namespace Component.Commentaries.DockPanels
{
    /// <summary>
    /// Interaction logic for CommentariesPanel.xaml
    /// </summary>
    public partial class CommentariesPanel : UserControl
    {
        /// <summary>
        /// Matches one or more groups of 6 to 9 digits, each followed by any run of ';', '-' or ','
        /// characters, so "123456-1234567;" is one match; PrepareBibleTexts trims the trailing
        /// separators before parsing.
        /// </summary>
        private static Regex _bibleCodeSearchRegEx = new Regex(@"([0-9]{6,9}[;\-,]*){1,}", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Matches 2 to 25 letters, digits or hyphens, then '|', then digits and further '|'
        /// characters, for example "ab-1|12|3"; BookLocation decides whether a match is a valid
        /// code.
        /// </summary>
        private static Regex _bookCodeSearchRegEx = new Regex(@"[a-zA-Z0-9-]{2,25}\|([0-9|]+){1,2}", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        /// <summary>
        /// Filled by QueueShowingCommentaryFor and emptied on the dispatcher thread by the job that
        /// ProcessTask posts.
        /// </summary>
        private SyncQueue<object> _requestQueue = new SyncQueue<object>();
        /// <summary>
        /// Replaced only when it is null or has finished, so a running thread is not doubled.
        /// </summary>
        private Thread _newThread;

        public CommentariesPanel()
        {
            this.InitializeComponent();
            this.GetCommentaries();
            CommentaryInfo.AvailableResourcesChanged += (e) => this.GetCommentaries();
        }

        private void GetCommentaries()
        {
            // Posted at Background priority, so the combo box is filled on the panel's dispatcher
            // thread after pending UI work, whatever thread raised AvailableResourcesChanged.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
            new Action(delegate
            {
                var dictionaries = CommentaryInfo.FindAvailableCommentaries();
                if (dictionaries == null)
                {
                    this.cmbAvailableDictionaries.ItemsSource = dictionaries;
                    return;
                }
                this.cmbAvailableDictionaries.ItemsSource = dictionaries.OrderBy(c => c.Title);
            }));
        }

        internal void ShowCommentFor(object document, bool isActive)
        {
            // A document passes only when nothing is stored yet, or when both are present and
            // their ToString texts differ; re-sending the same verse, or a null while one is
            // shown, is ignored.
            if (this.DocumentToShowCommentFor == null || ((document == null && this.DocumentToShowCommentFor != null) == false && document.ToString().Equals(this.DocumentToShowCommentFor.ToString()) == false))
            {
                if (document != this.DocumentToShowCommentFor)
                {
                    // Other document types leave both the panel and DocumentToShowCommentFor
                    // unchanged.
                    if (document is VerseNumber)
                    {
                        this.DocumentToShowCommentFor = document;
                        QueueShowingCommentaryFor(document);
                    }
                }
            }
        }

        private void QueueShowingCommentaryFor(object document)
        {
            // Without a selected commentary nothing is queued; choosing one later calls this again
            // with DocumentToShowCommentFor.
            if (document != null && this.cmbAvailableDictionaries.SelectedItem != null)
            {
                MessengerInfoMessage.SendMessage(Properties.Resources.ModuleName, string.Format("Add comment: {0}", document), MessageType.info);
                this._requestQueue.Enqueue(document);
                if (this._newThread == null || this._newThread.IsAlive == false)
                {
                    ThreadStart start = new ThreadStart(ProcessTask);
                    this._newThread = new Thread(start);
                    this._newThread.Start();
                }
            }
        }

        public void ProcessTask()
        {
            // The thread only posts this job; draining and rendering run on the panel's dispatcher
            // thread, where the WPF controls may be touched.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                while (this._requestQueue.Count > 0)
                {
                    object documentToShowCommentFor = null;
                    // Every queued document but the last is discarded, so several quick verse
                    // changes give one render of the newest; the outer loop checks the queue again
                    // after rendering.
                    while (this._requestQueue.Count > 0)
                    {
                        documentToShowCommentFor = this._requestQueue.Dequeue(-1);
                    }
                    if (documentToShowCommentFor != null)
                    {
                        MessengerInfoMessage.SendMessage(Properties.Resources.ModuleName, string.Format("Open comment: {0}", documentToShowCommentFor), MessageType.info);
                        GetCommentaryFor(documentToShowCommentFor);
                    }
                }
            }));
        }

        private void GetCommentaryFor(object document)
        {
            // Without both a document and a selected commentary the old text is cleared and
            // nothing is rendered.
            if (document != null && this.cmbAvailableDictionaries.SelectedItem != null)
            {
                CommentaryInfo commentaryInfo = this.cmbAvailableDictionaries.SelectedItem as CommentaryInfo;
                var selectedBibles = (Collection<BibleInfo>)SettingsBucket.DataBucket["SelectedBibles"];
                var chapterVerseSeparator = (string)SettingsBucket.DataBucket["ChapterVerseSeparator"];

                VerseNumber verseNumber = document as VerseNumber;

                // The location caption keeps its previous text unless the document is a verse and
                // at least one Bible is selected.
                if (verseNumber != null && SettingsBucket.DataBucket.ContainsKey("SelectedBibles") && selectedBibles.Count > 0)
                {
                    this.txtCommentLocation.Text = verseNumber.ToString(false);
                }

                this.rtfComment.Document.Blocks.Clear();
                // Lets the hyperlinks added below respond to clicks inside the rich text box.
                this.rtfComment.IsDocumentEnabled = true;

                Collection<Comment> comments = commentaryInfo.GetCommentFor(document as VerseNumber);
                // Times paragraph building and both link passes; the milliseconds are only logged.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                foreach (var comment in comments)
                {
                    this.rtfComment.Document.Blocks.AddRange(this.PrepareCommentSecion(comment));
                }
                // Book codes are replaced only after every comment is in the document, because the
                // search runs over the whole document text.
                ApplyBookReferenceLinks();
                this.rtfComment.ApplyBibleReferenceLinks();
                sw.Stop();
                MessengerInfoMessage.SendMessage(Properties.Resources.ModuleName, string.Format("Commentary {0} formatted in {1}.", commentaryInfo, sw.ElapsedMilliseconds), MessageType.info);
            }
            else
            {
                this.rtfComment.Document.Blocks.Clear();
            }
        }

        /// <summary>
        /// Builds the blocks for one comment: a bold location heading with a margin of 20 above it,
        /// an optional bold title, then one paragraph per line of comment text.
        /// </summary>
        private Collection<Paragraph> PrepareCommentSecion(Comment comment)
        {
            var paragraphs = new Collection<Paragraph>();
            Paragraph commentLocationPar = new Paragraph();
            commentLocationPar.Margin = new Thickness(0, 20, 0, 0);
            Run commentLocation = new Run(comment.Location.ToString(true));
            commentLocation.FontWeight = FontWeights.Bold;
            // Enlarges the heading font by 2 percent, so a size of 12 becomes 12.24.
            commentLocation.FontSize *= 1.02;
            commentLocationPar.Inlines.Add(commentLocation);
            paragraphs.Add(commentLocationPar);

            // Comment Title Paragraph
            if (string.IsNullOrEmpty(comment.CommentTitle) == false)
            {
                Paragraph titlePar = new Paragraph();
                titlePar.Margin = new Thickness(0, 0, 0, 0);
                Run title = new Run(comment.CommentTitle);
                title.FontWeight = FontWeights.Bold;
                titlePar.Inlines.Add(title);
                paragraphs.Add(titlePar);
            }

            // Comment Text Paragraphs
            string[] commentTextParagraphs = comment.CommentText.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var commentTextParagraph in commentTextParagraphs)
            {
                var paragraph = this.PrepareBibleTexts(commentTextParagraph);
                Paragraph p = new Paragraph();
                p.Margin = new Thickness(0, 7, 0, 0);
                Run text = new Run(paragraph);
                p.Inlines.Add(text);
                paragraphs.Add(p);
            }

            return paragraphs;
        }

        /// <summary>
        /// Changes the Bible codes to the readable text.
        /// </summary>
        /// <param name="paragraph"></param>
        /// <returns></returns>
        private string PrepareBibleTexts(string paragraph)
        {
            // Matches are found on the unchanged input, and each is replaced at its own place in
            // a copy, last first, so the places of the earlier ones stay valid.
            String modifiedParagraph = paragraph;
            MatchCollection matches = _bibleCodeSearchRegEx.Matches(paragraph);

            foreach (Match match in matches.Cast<Match>().Reverse())
            {
                string matchValue = match.Value;
                matchValue = matchValue.Trim();
                // For a match "123456;" the parsed text is "123456"; the removal below uses this
                // shorter length, so the ';' stays in the paragraph after the readable range.
                matchValue = matchValue.TrimEnd(';', ',', '-');
                VerseRangeCollection vr = new VerseRangeCollection(matchValue);
                if (null != vr)
                {
                    modifiedParagraph = modifiedParagraph.Remove(match.Index, matchValue.Length).Insert(match.Index, vr.ToString(true));
                }
            }
            return modifiedParagraph;
        }

        private void ApplyBookReferenceLinks()
        {
            this.rtfComment.CaretPosition = this.rtfComment.Document.ContentStart;
            int searchStart = 0;
            while (true)
            {
                // The text is read again on every pass because each replacement changes its length
                // and shifts the offsets of later codes.
                string content = this.rtfComment.GetText();
                if (content == null || searchStart > content.Length)
                {
                    return;
                }
                Match m = _bookCodeSearchRegEx.Match(content, searchStart);
                if (m.Success == false)
                {
                    return;
                }
                // A new translator is built each pass so offsets map against the document as it is
                // after the latest replacement.
                TextPointerTranslator translator = new TextPointerTranslator(this.rtfComment.Document);
                TextPointer codeStart = translator.GetTextPointer(m.Index, false);
                TextPointer codeEnd = translator.GetTextPointer(m.Index + m.Value.Length, false);
                string foundCode = m.Value;
                int nextSearchStart = m.Index + m.Value.Length;

                if (codeStart != null && codeEnd != null)
                {
                    BookLocation bl = new BookLocation(foundCode);
                    if (bl.IsValid())
                    {
                        TextRange tr = new TextRange(codeStart, codeEnd);
                        if (tr.IsEmpty == false)
                        {
                            try
                            {
                                // The code is swapped for its readable location, and the hyperlink
                                // then wraps the range now holding that text.
                                tr.Text = bl.GetReadableLocation(false);
                                Hyperlink h = new Hyperlink(tr.Start, tr.End);
                                h.Tag = bl;
                                h.Click += new RoutedEventHandler(this.hyperlink_Click);
                                var tip = new ToolTip();
                                // Tooltip content is filled in only when the tip opens, by
                                // tip_Opened.
                                tip.Opened += new RoutedEventHandler(this.tip_Opened);
                                tip.Tag = bl;
                                h.ToolTip = tip;
                                // searchStart is left unchanged, so the search repeats over the
                                // updated text from the same offset.
                                continue;
                            }
                            catch
                            {
                                // A replacement that throws is skipped and the search moves past
                                // the code.
                                searchStart = nextSearchStart;
                                continue;
                            }
                        }
                    }
                }
                searchStart = nextSearchStart;
            }
        }

        /// <summary>
        /// Maps a character offset and length in the document text to a TextRange, using the same
        /// translation as ApplyBookReferenceLinks.
        /// </summary>
        private TextRange GetTextSelection(int start, int lenght)
        {
            TextPointerTranslator translator = new TextPointerTranslator(this.rtfComment.Document);
            TextPointer startSelection = translator.GetTextPointer(start, false);
            TextPointer endSelection = translator.GetTextPointer(start + lenght, false);
            TextRange textRange = new TextRange(startSelection, endSelection);
            return textRange;
        }

        private void cmbAvailableDictionaries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmbAvailableDictionaries.SelectedItem != null)
            {
                CommentaryInfo commentaryInfo = this.cmbAvailableDictionaries.SelectedItem as CommentaryInfo;
                MessengerInfoMessage.SendMessage(Properties.Resources.ModuleName, string.Format(Properties.Resources.SelectedCommentaryMessage, commentaryInfo.Title), MessageType.info);
                // Re-renders the current verse with the new commentary; when no verse has been
                // accepted yet, the queue call does nothing.
                QueueShowingCommentaryFor(this.DocumentToShowCommentFor);
            }
        }

        private void tip_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            ToolTip tip = sender as ToolTip;

            if (tip != null)
            {
                BookLocation value = tip.Tag as BookLocation;
                if (value != null)
                {
                    if (value.IsValid())
                    {
                        // Falls back to the full readable location when the chapter has no
                        // summary.
                        tip.Content = value.GetBookChapter().ChapterSummary ?? value.GetReadableLocation(true);
                    }
                }
            }
        }

        private void hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hyperlink h = sender as Hyperlink;

            if (h != null)
            {
                if (h.Tag != null)
                {
                    BookLocation location = h.Tag as BookLocation;
                    if (location != null && location.IsValid())
                    {
                        var title = location.GetReadableLocation(true);
                        MessengerInfoMessage.SendMessage(Properties.Resources.ModuleName, string.Format("Open {0}", title), MessageType.info);
                        // Opens the linked book as a Book document, titled with the full readable
                        // location and positioned at the location's paragraph number.
                        MessengerOpenDocument.Open(this, new OpenBookDocumentEventArgs(location, Properties.Resources.ModuleName, DocumentType.Book, title, CommonFunctions.GetImage(Properties.Resources.Commentaries16), null, null, location.ParagraphNumber));
                    }
                }
            }
        }

        /// <summary>
        /// Last document accepted by ShowCommentFor; compared by its ToString text and re-queued
        /// when the commentary selection changes.
        /// </summary>
        public object DocumentToShowCommentFor { get; set; }
    }
}
