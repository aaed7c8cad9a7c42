/*
 * Edits the comments attached to Bible verses in a chosen commentary, in a modal window. The user
 * picks a commentary, then a book, chapter and verse from the first Bible listed in the settings,
 * and the verse's comments load into the tbComments grid. Changes stay in memory until saved.
 * SaveCurrentChangeToSaveLater copies the shown comments into _modifiedComments, deletions go to
 * _commentsToDelete, and focused edits of title, code or language set _commentaryInfoChanged.
 * SaveCurrentChanges writes all of this to a commentary when the user confirms on a commentary
 * switch or on close, or presses OK. While _isChangingCommentary is set, collecting and the
 * commentary selection handler are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Collections.ObjectModel;

using Source.CommentaryData;
using Source.BibleData;
using ToolProperties = Component.CommentaryTools.Properties;
using Bible.Common.Data;

namespace Component.CommentaryTools.DockPanel
{
    /// <summary>
    /// Interaction logic for CommentaryEditor.xaml
    /// </summary>
    public partial class CommentaryEditor : Window
    {
        /// <summary>
        /// Supplies the book list and the chapter name; it stays null if the settings hold no
        /// selected Bibles, and then no book can be picked.
        /// </summary>
        private BibleInfo _leadingBible;
        /// <summary>
        /// While true, SaveCurrentChangeToSaveLater and cmbCommentaries_SelectionChanged return at
        /// once.
        /// </summary>
        private bool _isChangingCommentary;
        private bool _commentaryInfoChanged;
        /// <summary>
        /// Pending updates, holding at most one entry per CommentId; a newer copy replaces the
        /// older one.
        /// </summary>
        private Collection<Comment> _modifiedComments;
        /// <summary>
        /// Pending deletions, applied before updates when saving.
        /// </summary>
        private Collection<Comment> _commentsToDelete;

        public CommentaryEditor()
        {
            InitializeComponent();
            // Closing runs on every close, including the one triggered from _btnOK_Click.
            Closing += CommentaryEditor_Closing;
            Title = ToolProperties.Resources.TitleCommentaryEditor;
            _modifiedComments = new Collection<Comment>();
            _commentsToDelete = new Collection<Comment>();
            Loaded += CommentaryEditor_Loaded;
        }

        private void CommentaryEditor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every comment still on screen counts as modified, so having any comments shown is
            // enough to trigger the prompt below.
            SaveCurrentChangeToSaveLater();
            if (_modifiedComments != null && _modifiedComments.Count > 0 || 
                _commentsToDelete != null && _commentsToDelete.Count > 0 ||
                _commentaryInfoChanged)
            {
                MessageBoxResult boxResult = MessageBox.Show(
                    this,
                    ToolProperties.Resources.AskToSaveCurrentChanges,
                    ToolProperties.Resources.SaveChangesText,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes);

                // Yes saves to the selected commentary, No closes without saving, and Cancel keeps
                // the window open with the pending changes intact.
                switch (boxResult)
                {
                    case MessageBoxResult.Yes:
                        if (cmbCommentaries.SelectedItem != null)
                        {
                            CommentaryInfo currentCommentary = cmbCommentaries.SelectedItem as CommentaryInfo;
                            SaveCurrentChanges(currentCommentary);
                        }
                        break;
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                }
                _isChangingCommentary = false;
            }
        }

        private void CommentaryEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Set around the ItemsSource assignment so a selection event raised by it neither
            // collects nor prompts.
            _isChangingCommentary = true;
            // A copy: saving the info clears the shared list, which must not empty the combo.
            Collection<CommentaryInfo> commentaries = new Collection<CommentaryInfo>(CommentaryInfo.FindAvailableCommentaries().ToList());
            cmbCommentaries.ItemsSource = commentaries;
            _isChangingCommentary = false;
            // Neutral cultures are sorted by English name, so "English" comes before "French".
            CultureInfo[] cInfo = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            cmbLanguages.ItemsSource = cInfo.OrderBy<CultureInfo, string>(l => l.EnglishName);

            // The book combo is filled only when at least one Bible is selected in settings;
            // otherwise no verse can be chosen and no comments are ever read.
            if (SettingsBucket.DataBucket.ContainsKey("SelectedBibles"))
            {
                Collection<BibleInfo> bibles = SettingsBucket.DataBucket["SelectedBibles"] as Collection<BibleInfo>;
                if (bibles.Count > 0)
                {
                    _leadingBible = bibles[0];
                    cmbBook.ItemsSource = _leadingBible.BibleBooks;
                }
            }
       }

        #region Event handler

        // Handles saving current changes before changing to next commentary
        private void cmbCommentaries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isChangingCommentary)
                return;
            // Collects the shown comments before deciding whether anything is pending for the
            // commentary being left.
            SaveCurrentChangeToSaveLater();
            if (_modifiedComments != null && _modifiedComments.Count > 0 || 
                _commentsToDelete != null && _commentsToDelete.Count > 0 ||
                _commentaryInfoChanged)
            {
                MessageBoxResult boxResult = MessageBox.Show(
                    this,
                    ToolProperties.Resources.AskToSaveCurrentChanges,
                    ToolProperties.Resources.SaveChangesText,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes);

                switch (boxResult)
                {
                    case MessageBoxResult.Yes:
                        // RemovedItems holds the commentary being left, which owns the pending
                        // changes, whereas SelectedItem already points to the new one.
                        CommentaryInfo currentCommentary = e.RemovedItems.Count > 0 ? e.RemovedItems[0] as CommentaryInfo : null;
                        SaveCurrentChanges(currentCommentary);
                        break;
                    case MessageBoxResult.No:
                        // Discards the pending changes so they are not written into the newly
                        // chosen commentary.
                        _modifiedComments.Clear();
                        _commentsToDelete.Clear();
                        _commentaryInfoChanged = false;
                        break;
                }
            }
            // The same verse is then reloaded from the newly selected commentary.
            if (cmbCommentaries.SelectedItem != null)
            {
                _isChangingCommentary = true;
                tbComments.ItemsSource = null;
                _isChangingCommentary = false;
                ReadNewComments();
            }
        }

        /// <summary>
        /// Writes in a fixed order: commentary info, then deletions by CommentId (null entries and
        /// empty ids are skipped), then updates, and each list is cleared after its pass. With a
        /// null commentary nothing is written and the pending lists stay.
        /// </summary>
        private void SaveCurrentChanges(CommentaryInfo currentCommentary) 
        {
            if (currentCommentary != null)
            {
                if ((_commentsToDelete != null && _commentsToDelete.Count > 0) ||
                     (_modifiedComments != null && _modifiedComments.Count > 0) || 
                     _commentaryInfoChanged)
                {
                    currentCommentary.SaveCommentaryInfo();
                    if (_commentsToDelete.Count > 0)
                    {
                        foreach (Comment singleComment in _commentsToDelete)
                        {
                            if (singleComment != null && singleComment.CommentId != Guid.Empty)
                            {
                                currentCommentary.DeleteComment(singleComment.CommentId);
                            }
                        }
                        _commentsToDelete.Clear();
                    }
                    if (_modifiedComments.Count > 0)
                    {
                        foreach (Comment singleComment in _modifiedComments)
                        {
                            currentCommentary.UpdateComment(singleComment);
                        }
                        _modifiedComments.Clear();
                    }
                    _isChangingCommentary = false;
                    _commentaryInfoChanged = false;
                }
            }
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Collects the shown comments first so edits made in the grid are part of the save.
            SaveCurrentChangeToSaveLater();
            if (cmbCommentaries.SelectedItem != null)
            {
                CommentaryInfo currentCommentary = cmbCommentaries.SelectedItem as CommentaryInfo;
                SaveCurrentChanges(currentCommentary);
            }
            // Close raises Closing; the flag stops it from taking the shown comments again, so no
            // second prompt appears for what was just saved.
            _isChangingCommentary = true;
            Close();
            _isChangingCommentary = false;
        }

        /// <summary>
        /// Collects the shown comments and closes; the Closing handler then prompts if anything is
        /// still pending.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            SaveCurrentChangeToSaveLater();
            Close();
        }

        /// <summary>
        /// Resets chapter and verse, then lists one entry per chapter; e.g. ChapterCount 3 gives
        /// "&lt;ChapterName&gt; 1" through "&lt;ChapterName&gt; 3".
        /// </summary>
        private void cmbBook_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmbChapter.IsEnabled = false;
            cmbChapter.ItemsSource = null;
            cmbVerse.IsEnabled = false;
            cmbVerse.ItemsSource = null;
            if (cmbBook.SelectedItem != null)
            {
                Collection<string> chaptersFrom = new Collection<string>();
                BibleBook book = cmbBook.SelectedItem as BibleBook;
                if (book != null)
                {
                    for (int i = 0; i < book.ChapterCount; i++)
                    {
                        chaptersFrom.Add(string.Format("{0} {1}", _leadingBible.ChapterName, i+1));
                    }
                }
                cmbChapter.ItemsSource = chaptersFrom;
                cmbChapter.IsEnabled = true;
            }
        }

        private void cmbChapter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmbVerse.ItemsSource = null;
            cmbVerse.IsEnabled = false;
            if (cmbChapter.SelectedItem != null)
            {
                BibleBook book = cmbBook.SelectedItem as BibleBook;
                // SelectedIndex is zero-based while chapters start at 1, so index 0 reads chapter
                // 1.
                Collection<VerseText> verseInfos = book.ReadChapterVerses(cmbChapter.SelectedIndex + 1);
                // If no verses come back, the verse combo stays disabled.
                if (verseInfos != null)
                {
                    cmbVerse.ItemsSource = verseInfos;
                    cmbVerse.IsEnabled = true;
                }
            }
        }

        private void cmbVerse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Collects the comments of the verse being left before the grid is refilled for the
            // new one.
            SaveCurrentChangeToSaveLater();
            ReadNewComments();
        }

        private void DeleteComment_Click(object sender, RoutedEventArgs e)
        {
            if (tbComments.SelectedItem != null)
            {
                // The comment is queued for deletion and removed from the grid's collection.
                // ItemsSource is reset to null and back because Collection<T> raises no change
                // notifications.
                _commentsToDelete.Add(tbComments.SelectedItem as Comment);
                // refresh datatable
                Collection<Comment> collection = tbComments.ItemsSource as Collection<Comment>;
                collection.Remove(tbComments.SelectedItem as Comment);
                tbComments.ItemsSource = null;
                tbComments.ItemsSource = collection;
                SetStateOfCommentButtons(collection);
            }
        }

        private void CommentaryInfoChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit to the title or code text marks the commentary info for saving. The text
            // the bindings set for another chosen commentary is no edit.
            _commentaryInfoChanged |= ((Control)sender).IsKeyboardFocusWithin;
        }

        /// <summary>
        /// Same rule as CommentaryInfoChanged: only a selection made while the combo has keyboard
        /// focus counts as an edit.
        /// </summary>
        private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _commentaryInfoChanged |= ((Control)sender).IsKeyboardFocusWithin;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Every comment in the grid is queued, edited or not. An older copy with the same
        /// CommentId is removed first: with A queued and the grid showing A and B, the list ends as
        /// the new A followed by B.
        /// </summary>
        private void SaveCurrentChangeToSaveLater()
        {
            if (_isChangingCommentary)
                return;
			if (tbComments.ItemsSource != null)
			{
				Collection<Comment> singleComments = tbComments.ItemsSource as Collection<Comment>;
				foreach (Comment singleComment in singleComments)
				{
					Comment modifiedComment = _modifiedComments.FirstOrDefault<Comment>(c => c.CommentId == singleComment.CommentId);
					if (modifiedComment != null)
					{
						_modifiedComments.Remove(modifiedComment);
					}
					_modifiedComments.Add(singleComment);
				}
			}
        }

        // Reads the comments from the file, places it in the data grid view
        private void ReadNewComments()
        {
            // Cleared first so the grid stays empty when no verse or commentary is selected.
            tbComments.ItemsSource = null;
            if (cmbVerse.SelectedItem != null && cmbCommentaries.SelectedItem != null)
            {
                // Read comments from file
                VerseNumber verseNumber = ((VerseText)cmbVerse.SelectedItem).Location;
                CommentaryInfo selectedCommentaryInfo = cmbCommentaries.SelectedItem as CommentaryInfo;
                Collection<Comment> newComments = selectedCommentaryInfo.GetCommentFor(verseNumber);
                // Check if I should overrule some comments with changes/deletes from memory when swiching between commentaries
                for (int i = 0; i < newComments.Count; i++)
                {
                    Comment alreadyChangedComment =
                        _modifiedComments.FirstOrDefault(c => c.CommentId == newComments[i].CommentId);
                    Comment alreadyChangedCommentToDelete =
                        _commentsToDelete.FirstOrDefault(c => c.CommentId == newComments[i].CommentId);
                    // A pending edit replaces the comment read from the file unless the same id is
                    // pending deletion, in which case the file's copy is shown. For example, if
                    // the file gives A and B and B has a pending edit, the grid shows A and the
                    // edited B.
                    if (alreadyChangedComment != null && alreadyChangedCommentToDelete == null)
                    {
                        newComments.RemoveAt(i);
                        newComments.Insert(i, alreadyChangedComment);
                    }
                }
                tbComments.ItemsSource = newComments;
                SetStateOfCommentButtons(newComments);
                // The first row is preselected when any comments exist.
                if (newComments.Count > 0)
                {
					tbComments.SelectedIndex = 0;
                }
            }
        }
        
        private void SetStateOfCommentButtons(Collection<Comment> newComments) 
        {
            // The delete button is enabled only when the grid has comments, and null counts as
            // empty.
            btnDeleteComment.IsEnabled = newComments != null && newComments.Count > 0;
        }
        #endregion
    }
}
