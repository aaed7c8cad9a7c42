/*
 * Window for editing book details, chapter details and the ordered list of text sections in a
 * chapter. Edited book or chapter objects are collected in _changedObjects, and nothing is written
 * until SaveCurrentChanges calls UpdateBookInfo or SaveChapterInformation on each of them. The
 * text and selection handlers report edits through AddChangedObject. The _initialising flag stops
 * that recording while the window itself is filling or resetting controls. AskToSaveChanges asks
 * the user about pending edits when the book selection changes and when the window closes. The
 * section buttons find their ChapterText through the button's Tag and change the collection bound
 * to LbChapterTexts in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Source.BookData;
using Bible.Common;
using Bible.Common.Actions;
using Component.BooksTools.Properties;

namespace Component.BooksTools.DockPanel
{
    /// <summary>
    /// Interaction logic for BooksEditor.xaml
    /// </summary>
    public partial class BooksEditor : Window
    {
        #region Private variables

        /// <summary>
        /// True only while this class is changing controls itself. AddChangedObject ignores calls
        /// made during that time, so events raised by those changes are not recorded as user edits.
        /// </summary>
        private bool _initialising = false;

        /// <summary>
        /// Book or chapter objects with pending edits, each held once because of the Contains check
        /// in AddChangedObject. At save time, entries that are neither BookChapter nor BookInfo are
        /// skipped.
        /// </summary>
        private Collection<object> _changedObjects = null;
        /// <summary>
        /// Read by AskToSaveChanges and emptied together with _changedObjects.
        /// </summary>
        private Collection<object> _removedObjects = null;

        #endregion


        #region Constructor

        public BooksEditor()
        {
            InitializeComponent();

            this.Title = Properties.Resources.TitleBooksEditor;

            this.Closing += new System.ComponentModel.CancelEventHandler(BooksEditor_Closing);
            this.Loaded += new RoutedEventHandler(BooksEditor_Loaded);

            // Both lists are created in the constructor, so the Closing handler can read their
            // counts even if Loaded never ran.
            _changedObjects = new Collection<object>();
            _removedObjects = new Collection<object>();
        }

        #endregion


        #region Private methods

        private void BooksEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting ItemsSource below can raise selection events. With the flag set, handlers
            // such as cmbLanguages_SelectionChanged do not mark the book as changed.
            _initialising = true;

            // When the result is null, the book list stays empty. Otherwise books are shown sorted
            // by Language, then Title.
            Collection<BookInfo> bookInfos = BookInfo.FindAvailableBooks();
            if (bookInfos != null)
            {
                cmbBooks.ItemsSource = from b in bookInfos orderby b.Language, b.Title select b;
            }

            // Only neutral cultures are listed, meaning languages without a region, sorted by
            // English name.
            System.Globalization.CultureInfo[] languages = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.NeutralCultures);
            cmbLanguages.ItemsSource = from l in languages orderby l.EnglishName select l;

            _initialising = false;
        }

        private void BooksEditor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // AskToSaveChanges returns true only when the user picks Cancel, and that keeps the
            // window open.
            e.Cancel = AskToSaveChanges();
        }

        /// <summary>
        /// The button's Tag carries the section to delete. Removing it marks the section's parent
        /// chapter as changed.
        /// </summary>
        private void BtnDeleteVerseType_Click(object sender, RoutedEventArgs e)
        {
            Button curButton = sender as Button;

            if ((curButton != null) && (curButton.Tag != null))
            {
                ChapterTextCollection chapterTexts = LbChapterTexts.ItemsSource as ChapterTextCollection;
                if (chapterTexts != null)
                {
                    ChapterText curText = curButton.Tag as ChapterText;
                    chapterTexts.Remove(curText);

                    AddChangedObject(curText.ParentChapter);
                }
            }
        }

        /// <summary>
        /// Example with 4 sections: the one at index 2 is removed and reinserted at index 1. A
        /// section already at index 0 fails the index &gt; 0 test and stays where it is.
        /// </summary>
        private void BtnVerseTypeMoveUp_Click(object sender, RoutedEventArgs e)
        {
            Button curButton = sender as Button;

            if ((curButton != null) && (curButton.Tag != null))
            {
                ChapterTextCollection chapterTexts = LbChapterTexts.ItemsSource as ChapterTextCollection;
                if (chapterTexts != null)
                {
                    ChapterText curText = curButton.Tag as ChapterText;
                    int index = chapterTexts.IndexOf(curText);

                    if ((index > 0) && (chapterTexts.Count > 1))
                    {
                        chapterTexts.Remove(curText);
                        chapterTexts.Insert(index - 1, curText);

                        AddChangedObject(curText.ParentChapter);
                    }
                }
            }
        }

        /// <summary>
        /// Example with 3 sections: the one at index 1 is reinserted at index 2. The last section,
        /// at index 2, fails index &lt; Count - 1 and does not move.
        /// </summary>
        private void BtnVerseTypeMoveDown_Click(object sender, RoutedEventArgs e)
        {
            Button curButton = sender as Button;

            if ((curButton != null) && (curButton.Tag != null))
            {
                ChapterTextCollection chapterTexts = LbChapterTexts.ItemsSource as ChapterTextCollection;
                if (chapterTexts != null)
                {
                    ChapterText curText = curButton.Tag as ChapterText;
                    int index = chapterTexts.IndexOf(curText);

                    if ((index < chapterTexts.Count - 1) && (chapterTexts.Count > 1))
                    {
                        chapterTexts.Remove(curText);
                        chapterTexts.Insert(index + 1, curText);

                        AddChangedObject(curText.ParentChapter);
                    }
                }
            }
        }

        /// <summary>
        /// Prompts only when edits are pending, with Yes as the default. Yes saves, No discards the
        /// tracked edits, and Cancel or any other result returns true so the caller can stop. It
        /// returns false when there was nothing to ask about.
        /// </summary>
        private bool AskToSaveChanges()
        {
            if ((_changedObjects.Count > 0) || (_removedObjects.Count > 0))
            {
                switch (MessageBox.Show(this, Properties.Resources.AskToSaveCurrentChanges, Properties.Resources.SaveChangesText, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes))
                {
                    case MessageBoxResult.Yes:
                        // With no book selected, Yes saves nothing and leaves both lists as they
                        // are, so the question comes up again on the next check.
                        if (cmbBooks.SelectedItem != null)
                        {
                            SaveCurrentChanges();
                        }
                        break;
                    case MessageBoxResult.No:
                        _changedObjects.Clear();
                        _removedObjects.Clear();
                        break;
                    case MessageBoxResult.Cancel:
                    default:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Records an edit. For a chapter, it first removes that chapter's own ChapterText entries
        /// from both lists, so the chapter entry replaces them. The object is then added only if it
        /// is not already listed.
        /// </summary>
        private void AddChangedObject(object changedObject)
        {
            if (_initialising == true) return;

            BookChapter curChapter = changedObject as BookChapter;
            if (curChapter != null)
            {
                foreach (ChapterText textItem in curChapter.TextItems)
                {
                    // Collection.Remove deletes only the first match, so the loop repeats until
                    // every copy is gone.
                    while (_changedObjects.Contains(textItem) == true)
                    {
                        _changedObjects.Remove(textItem);
                    }

                    while (_removedObjects.Contains(textItem) == true)
                    {
                        _removedObjects.Remove(textItem);
                    }
                }
            }

            if (_changedObjects.Contains(changedObject) == false)
            {
                _changedObjects.Add(changedObject);
            }
        }

        /// <summary>
        /// Saves each tracked object according to its type, then empties both lists so the window
        /// no longer counts them as pending. If a save throws, the clear is not reached and every
        /// entry stays in the lists.
        /// </summary>
        private void SaveCurrentChanges()
        {
            foreach (object curChangedObject in _changedObjects)
            {
                BookChapter chapterInfo = curChangedObject as BookChapter;
                if (chapterInfo != null)
                {
                    chapterInfo.SaveChapterInformation();
                }

                BookInfo bookInfo = curChangedObject as BookInfo;
                if (bookInfo != null)
                {
                    bookInfo.UpdateBookInfo();
                }
            }

            _changedObjects.Clear();
            _removedObjects.Clear();
        }

        #endregion


        #region Events
        /// <summary>
        /// The add-section button is disabled with the flag set, then the user is asked about
        /// pending edits. The return value is not used here, so choosing Cancel leaves the newly
        /// selected book in place and the edits still tracked.
        /// </summary>
        private void cmbBooks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _initialising = true;
            ButtonAddChapterSection.IsEnabled = false;
            _initialising = false;

            AskToSaveChanges();
        }

        /// <summary>
        /// New sections can be added only when the selected chapter is a BookChapter. The is test
        /// also returns false for null.
        /// </summary>
        private void cmbChapters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((cmbChapters.SelectedItem != null) && (cmbChapters.SelectedItem is BookChapter))
            {
                ButtonAddChapterSection.IsEnabled = true;
            }
            else
            {
                ButtonAddChapterSection.IsEnabled = false;
            }
        }

        /// <summary>
        /// Saves first, so the Closing handler finds both lists empty and closes without asking.
        /// </summary>
        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            SaveCurrentChanges();
            this.Close();
        }

        /// <summary>
        /// Close raises Closing, which asks about any pending edits and can cancel the close.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BookInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.AddChangedObject(this.cmbBooks.SelectedItem);
        }

        private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.AddChangedObject(this.cmbBooks.SelectedItem);
        }

        private void ChapterInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.AddChangedObject(this.cmbChapters.SelectedItem);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.AddChangedObject(this.cmbChapters.SelectedItem);
        }

        /// <summary>
        /// Because the chapter is passed to AddChangedObject, any entries for its individual texts
        /// are removed from the tracking lists.
        /// </summary>
        private void ButtonAddChapterSection_Click(object sender, RoutedEventArgs e)
        {
            ChapterTextCollection chapterTexts = LbChapterTexts.ItemsSource as ChapterTextCollection;
            if (chapterTexts != null)
            {
                // New sections start with type ParagraphText and are added at the end of the chapter's
                // list.
                chapterTexts.Add(new ChapterText() { Type = BookTextType.ParagraphText });
                this.AddChangedObject(this.cmbChapters.SelectedItem);
            }
        }
        #endregion
    }
}
