/*
 * Hosts a rich-text editor for the comment attached to whichever document is current, saving and
 * loading through UserComment. ShowCommentFor queues the switch on the dispatcher; when the
 * document really changes, it first stores the old text with SaveCurrentComment, then records the
 * new document and loads its comment with GetCommentaryFor. DocumentToShowCommentFor is the shared
 * state: SaveCurrentComment takes the save location and type from it, and a null value means there
 * is nothing to save. A null document saves, clears the location label and disables the editor.
 */
using Bible.Common.Actions;
using Component.UserComments.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Component.UserComments.DockPanels
{
    /// <summary>
    /// Interaction logic for UserCommentsPanel.xaml
    /// </summary>
    public partial class UserCommentsPanel : UserControl
    {
        /// <summary>
        /// The document whose comment is being edited; it must be replaced only after the previous
        /// text is saved, since the save location is derived from it.
        /// </summary>
        public object DocumentToShowCommentFor { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserCommentsPanel"/> class.
        /// </summary>
        public UserCommentsPanel()
        {
            InitializeComponent();

            DisableCommentWindow();
        }

        /// <summary>
        /// Editor background as captured by the latest DisableCommentWindow call, and restored by
        /// EnableCommentWindow.
        /// </summary>
        private Brush defaultBrush;
        /// <summary>
        /// Disables the comment window.
        /// </summary>
        private void DisableCommentWindow()
        {
            defaultBrush = rtfComment.Background;
            rtfComment.Background = System.Windows.Media.Brushes.Silver;
            rtfComment.IsEnabled = false;
        }

        /// <summary>
        /// Enables the comment window.
        /// </summary>
        private void EnableCommentWindow()
        {
            rtfComment.Background = defaultBrush;
            rtfComment.IsEnabled = true;
        }

        /// <summary>
        /// Shows the comment for.
        /// </summary>
        /// <param name="document">The document.</param>
        internal void ShowCommentFor(object document, DocumentType docType, string docName, bool isActive)
        {
            // The work is queued at Background priority on the panel's dispatcher, so callers on
            // other threads may invoke this, and the switch runs after pending higher-priority UI
            // work.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => 
            {
                if (document != null)
                {
                    // With document known to be non-null, this means either no current document or
                    // a current document whose string form differs ignoring case; the null test
                    // short-circuits before DocumentToShowCommentFor.ToString is called, and
                    // reopening the same document leaves the editor text as it is.
                    if (document != null && DocumentToShowCommentFor == null || !document.ToString().Equals(DocumentToShowCommentFor.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        // Saving must come before DocumentToShowCommentFor is replaced, or the old
                        // text would be stored under the new document's location.
                        SaveCurrentComment();

                        DocumentToShowCommentFor = document;
                        GetCommentaryFor(document, docType, docName);
                    }
                }
                else
                {
                    // The current text is saved here, and DocumentToShowCommentFor is cleared so
                    // the next document always reloads.
                    SaveCurrentComment();
                    DocumentToShowCommentFor = null;
                    txtCommentLocation.Text = "";
                    DisableCommentWindow();
                }
            }));
        }

        /// <summary>
        /// Saves the current comment.
        /// </summary>
        internal void SaveCurrentComment()
        {
            if (DocumentToShowCommentFor != null)
            {
                UserComment comment = new UserComment();
                comment.FormattedText = rtfComment.GetRtf();
                comment.Text = rtfComment.GetText();
                // A verse is saved under a location rebuilt from only its book and chapter, so
                // every verse of a chapter shares one comment; any other document becomes a book
                // comment keyed by its own string form.
                if (DocumentToShowCommentFor is Source.BibleData.VerseNumber)
                {
                    comment.Type = CommentType.BibleComment;
                    Source.BibleData.VerseNumber verseLocation = DocumentToShowCommentFor as Source.BibleData.VerseNumber;
                    Source.BibleData.VerseNumber verseNumber = new Source.BibleData.VerseNumber(verseLocation.Book, verseLocation.Chapter);
                    comment.Location = verseNumber.ToString();
                }
                else
                {
                    comment.Type = CommentType.BookComment;
                    comment.Location = DocumentToShowCommentFor.ToString();
                }
                UserComment.SaveUserComment(comment);
            }
        }

        /// <summary>
        /// Gets the commentary for.
        /// </summary>
        /// <param name="document">The document.</param>
        private void GetCommentaryFor(object document, DocumentType docType, string docName)
        {
            // The editor is cleared first, so a location without a stored comment opens empty.
            rtfComment.IsEnabled = true;
            rtfComment.Document.Blocks.Clear();
            if (document != null)
            {
                EnableCommentWindow();
                UserComment comment = null;
                txtCommentLocation.Text = docName;
                if (docType == DocumentType.Bible)
                {
                    Source.BibleData.VerseNumber verseLocation = document as Source.BibleData.VerseNumber;
                    if (verseLocation.IsVerse())
                    {
                        // A verse is looked up by the first six characters of its string form.
                        comment = UserComment.GetCommentFor(verseLocation.ToString().Substring(0, 6));
                    }
                    else if (verseLocation.IsChapter())
                    {
                        comment = UserComment.GetCommentFor(verseLocation.ToString());
                    }
                    else if (verseLocation.IsBook())
                    {
                        // A whole book has no comment: the editor stays cleared and disabled,
                        // which also turns off Save, Save As and Print through
                        // ModuleProxy.QueryEnableCommmand.
                        rtfComment.IsEnabled = false;
                        return;
                    }
                }
                else
                {
                    comment = UserComment.GetCommentFor(document.ToString());
                }

                // When GetCommentFor returns null, because no row exists or the read failed, the
                // editor stays empty; only the rich-text form is loaded.
                if (comment != null)
                {
                    rtfComment.SetRtf(comment.FormattedText);
                }
            }
        }

        /// <summary>
        /// Gets the comment window.
        /// </summary>
        /// <value>The comment window.</value>
        public Bible.Controls.BibleRichTextBox CommentWindow { get { return rtfComment; } }
    }
}
