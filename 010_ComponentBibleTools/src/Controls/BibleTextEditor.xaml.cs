/*
 * Window for editing the verse text of one chapter of one translation, chosen through cascading
 * combo boxes: translation, then book, then chapter, then verse, then the verse's text parts. Each
 * selection change first offers to save pending edits, then clears every list below it. Adding,
 * deleting and reordering verses and text parts only change the collections shown on screen; they
 * set _documentChanged, and verses removed from the chapter are queued in _deletedVerses.
 * SaveValue applies the queued deletes and then writes every shown verse back through
 * _editedBible. Closing the window asks Yes/No/Cancel while edits are pending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Source.BibleData;
using Bible.Common.Actions;
using System.ComponentModel;

namespace Component.BibleTools.Controls
{
    /// <summary>
    /// Interaction logic for BibleTextEditor.xaml
    /// </summary>
    public partial class BibleTextEditor : Window
    {
        /// <summary>
        /// Numbers of verses removed from the shown chapter and not yet deleted from the
        /// translation. SaveValue applies them, and every selection change clears them, so
        /// declining to save drops them.
        /// </summary>
        private Collection<VerseNumber> _deletedVerses = new Collection<VerseNumber>();
        /// <summary>
        /// Set by every edit handler, including the ComboBox and TextBox handlers of the parts
        /// list; it is cleared only at the end of SaveValue.
        /// </summary>
        private bool _documentChanged = false;
        /// <summary>
        /// Translation whose chapter is shown; edits are saved into it even while the selection
        /// is changing.
        /// </summary>
        private BibleInfo _editedBible;

        public BibleTextEditor()
        {
            InitializeComponent();
            // Hooking Closing makes every way of closing the window go through the save prompt.
            Closing += new CancelEventHandler(BibleTextEditor_Closing);

            Title = Properties.Resources.BibleTextEditorTitle;
            cmbTranslations.ItemsSource = BibleInfo.FindAvailableBibles();
        }

        private void cmbTranslations_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // This must run before _editedBible is replaced and the lists are cleared, because
            // SaveValue still reads the old translation and the old verse list.
            AskToSaveChanges();
            this._deletedVerses.Clear();
            _editedBible = cmbTranslations.SelectedItem as BibleInfo;

            cmbChapter.IsEnabled = false;
            cmbBook.IsEnabled = false;

            BtnEditBibleDetails.IsEnabled = true;
            cmbBook.ItemsSource = null;
            cmbChapter.ItemsSource = null;
            LbChapterVerses.ItemsSource = null;
            LbVerseParts.ItemsSource = null;

            BtnSaveChanges.IsEnabled = false;
            if (cmbTranslations.SelectedItem != null) {
                // Only the book list is filled here; the chapter list waits for a book selection.
                cmbBook.ItemsSource = (cmbTranslations.SelectedItem as BibleInfo).BibleBooks;
                cmbBook.IsEnabled = true;
            }
        }

        private void cmbBook_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            AskToSaveChanges();
            this._deletedVerses.Clear();

            cmbChapter.IsEnabled = false;
            cmbChapter.ItemsSource = null;
            LbChapterVerses.ItemsSource = null;
            LbVerseParts.ItemsSource = null;

            BtnSaveChanges.IsEnabled = false;
            if (cmbBook.SelectedItem != null && cmbTranslations.SelectedItem != null) {
                Collection<string> chapters = new Collection<string>();

                BibleBook book = cmbBook.SelectedItem as BibleBook;
                if (book != null) {
                    for (int i = 0; i < book.ChapterCount; i++) {
                        // With ChapterName "Chapter" and ChapterCount 3, this lists "Chapter 1" to
                        // "Chapter 3"; because the list is built in order, index i is chapter i +
                        // 1.
                        chapters.Add(string.Format("{0} {1}", (cmbTranslations.SelectedItem as BibleInfo).ChapterName, (i + 1)));
                    }
                }
                cmbChapter.ItemsSource = chapters;
                cmbChapter.IsEnabled = true;
            }

        }

        private void cmbChapter_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            AskToSaveChanges();
            this._deletedVerses.Clear();

            LbChapterVerses.ItemsSource = null;
            LbVerseParts.ItemsSource = null;

            BtnSaveChanges.IsEnabled = false;
            if (cmbChapter.SelectedItem != null) {
                BibleBook book = cmbBook.SelectedItem as BibleBook;
                // SelectedIndex + 1 is the chapter number, matching the labels built in
                // cmbBook_SelectionChanged; a null result leaves the verse list empty.
                Collection<VerseText> verses = book.ReadChapterVerses(cmbChapter.SelectedIndex + 1);
                if (verses != null) {
                    LbChapterVerses.ItemsSource = verses;
                }
            }
        }

        private void LbChapterVerses_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            BtnDeleteVerse.IsEnabled = false;
            LbVerseParts.ItemsSource = null;
            if (LbChapterVerses.SelectedItem != null) {
                LbVerseParts.ItemsSource = (LbChapterVerses.SelectedItem as VerseText).TextParts;
                // Saving is enabled only once a verse has been selected in the current chapter.
                BtnSaveChanges.IsEnabled = true;
            }

            // Only the last verse can be deleted, which keeps the numbers gap-free for
            // BtnAddVerse_Click, since it numbers new verses from the last one. In an empty list
            // both sides are -1 and the button is enabled, but BtnDeleteVerse_Click does nothing
            // without a selection.
            if (LbChapterVerses.SelectedIndex == LbChapterVerses.Items.Count - 1) {
                BtnDeleteVerse.IsEnabled = true;
            }
        }

        private void BtnAddVerse_Click(object sender, RoutedEventArgs e) {
            BtnDeleteVerse.IsEnabled = false;
            LbVerseParts.ItemsSource = null;

            Collection<VerseText> verseCollection = LbChapterVerses.ItemsSource as Collection<VerseText>;
            if (verseCollection != null) {
                // If the last verse is 12, the new verse becomes 13.
                VerseText lastItem = verseCollection.LastOrDefault();
                // The new verse goes into the chapter shown; in a chapter with no verses it is verse 1.
                verseCollection.Add(new VerseText(
                    _editedBible,
                    new VerseNumber(
                        (cmbBook.SelectedItem as BibleBook).Code.Book,
                        cmbChapter.SelectedIndex + 1,
                        lastItem != null ? lastItem.Location.Verse + 1 : 1),
                    ""));

                // Rebinding redraws the list so that the added verse appears.
                LbChapterVerses.ItemsSource = null;
                LbChapterVerses.ItemsSource = verseCollection;
                _documentChanged = true;
            }
        }

        private void BtnAddVerseSection_Click(object sender, RoutedEventArgs e) {
            if (LbChapterVerses.SelectedItem != null) {
                VerseText verse = LbChapterVerses.SelectedItem as VerseText;
                if (verse != null) {
                    // Each new part is empty plain text, appended after the existing parts.
                    verse.TextParts.Add(new TextPart("", TextPartType.Text));
                    LbVerseParts.ItemsSource = null;
                    LbVerseParts.ItemsSource = verse.TextParts;
                    _documentChanged = true;
                }
            }
        }

        private void BtnDeleteVerseType_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            if (button != null && button.Tag != null) {
                if (LbChapterVerses.SelectedItem != null) {
                    VerseText verse = LbChapterVerses.SelectedItem as VerseText;
                    if (verse != null) {
                        // Each row's button carries its TextPart in Tag, so this removes the part
                        // of the clicked row.
                        TextPart part = button.Tag as TextPart;
                        verse.TextParts.Remove(part);
                    }
                    LbVerseParts.ItemsSource = null;
                    LbVerseParts.ItemsSource = verse.TextParts;
                    _documentChanged = true;
                }
            }
        }

        private void BtnVerseTypeMoveUp_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            if (button != null && button.Tag != null) {
                if (LbChapterVerses.SelectedItem != null) {
                    VerseText verse = LbChapterVerses.SelectedItem as VerseText;
                    if (verse != null) {
                        TextPart part = button.Tag as TextPart;
                        int currentIndex = verse.TextParts.IndexOf(part);
                        // The first part cannot move up. A part at index 2 is removed and
                        // reinserted at index 1. The document is marked changed even when nothing
                        // moved.
                        if (currentIndex > 0 && verse.TextParts.Count > 1) {
                            verse.TextParts.Remove(part);
                            verse.TextParts.Insert(currentIndex - 1, part);
                        }
                    }
                    LbVerseParts.ItemsSource = null;
                    LbVerseParts.ItemsSource = verse.TextParts;
                    _documentChanged = true;
                }
            }
        }

        private void BtnVerseTypeMoveDown_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            if (button != null && button.Tag != null) {
                if (LbChapterVerses.SelectedItem != null) {
                    VerseText verse = LbChapterVerses.SelectedItem as VerseText;
                    if (verse != null) {
                        TextPart part = button.Tag as TextPart;
                        int currentIndex = verse.TextParts.IndexOf(part);
                        // The last part cannot move down; otherwise the part trades places with
                        // the one after it.
                        if (currentIndex < verse.TextParts.Count - 1 && verse.TextParts.Count > 1) {
                            verse.TextParts.Remove(part);
                            verse.TextParts.Insert(currentIndex + 1, part);
                        }
                    }
                    LbVerseParts.ItemsSource = null;
                    LbVerseParts.ItemsSource = verse.TextParts;
                    _documentChanged = true;
                }
            }
        }

        private void BtnEditBibleDetails_Click(object sender, RoutedEventArgs e) {
            if (cmbTranslations.SelectedItem != null) {
                BibleInfo bible = cmbTranslations.SelectedItem as BibleInfo;
                Controls.BibleEditor editor = new BibleEditor(bible);
                editor.Owner = this;
                // The details dialog is modal, and the translation list is reloaded whatever its
                // result. Resetting ItemsSource drops the selection, which runs
                // cmbTranslations_SelectionChanged, so the user is offered a save and the lower
                // lists are cleared.
                editor.ShowDialog();
                cmbTranslations.ItemsSource = null;
                cmbTranslations.ItemsSource = BibleInfo.FindAvailableBibles();
            }
        }


        private void BtnDeleteVerse_Click(object sender, RoutedEventArgs e) {
            if (LbChapterVerses.SelectedItem != null) {
                // A copy of the location is queued; the translation itself is changed only in
                // SaveValue.
                _deletedVerses.Add(new VerseNumber((LbChapterVerses.SelectedItem as VerseText).Location));
                Collection<VerseText> verseCollection = LbChapterVerses.ItemsSource as Collection<VerseText>;
                verseCollection.Remove((VerseText)LbChapterVerses.SelectedItem);
                LbChapterVerses.ItemsSource = null;
                LbChapterVerses.ItemsSource = verseCollection;
                BtnDeleteVerse.IsEnabled = false;
                _documentChanged = true;
            }
        }

        /// <summary>
        /// Yes saves and then closes, No closes without saving, and Cancel or dismissing the box
        /// keeps the window open.
        /// </summary>
        private void BibleTextEditor_Closing(object sender, CancelEventArgs e) {
            if (_documentChanged) {
                switch (MessageBox.Show(this, Properties.Resources.AskToSaveBibleTextChanges, Properties.Resources.SaveChangesText,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes)) {
                    case MessageBoxResult.Yes:
                        this.SaveValue();
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                    default:
                        e.Cancel = true;
                        break;
                }
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e) {
            this.SaveValue();
        }

        private void LbVerseParts_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // The Add Section button follows whether the parts list can take focus.
            BtnAddVerseSection.IsEnabled = (bool)e.NewValue;
        }

        /// <summary>
        /// Adding and deleting verses is possible only while the verse list has focus.
        /// </summary>
        private void LbChapterVerses_LostFocus(object sender, RoutedEventArgs e) {
            BtnDeleteVerse.IsEnabled = false;
            BtnAddVerse.IsEnabled = false;
        }

        private void LbChapterVerses_GotFocus(object sender, RoutedEventArgs e) {
            BtnAddVerseSection.IsEnabled = true;
            BtnAddVerse.IsEnabled = true;
        }

        /// <summary>
        /// Raised by a ComboBox of the parts list; any choice there counts as an edit.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            this._documentChanged = true;
        }

        /// <summary>
        /// Raised by a TextBox of the parts list; any typing counts as an edit.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
            this._documentChanged = true;
        }

        private void SaveValue() {
            // Without a translation, book and chapter, nothing is written, but the change flag is
            // still cleared.
            if (cmbBook.SelectedItem != null && cmbChapter.SelectedItem != null && _editedBible != null) {
                BibleInfo bible = _editedBible;
                if (bible != null) {
                    try {
                        // Deletes run before updates: if verse 13 is deleted and a new verse 13
                        // added, the old one is removed first and the new one is then written.
                        foreach (VerseNumber deleteItem in this._deletedVerses) {
                            bible.DeleteVerse(deleteItem);
                        }
                        this._deletedVerses.Clear();

                        Collection<VerseText> verses = LbChapterVerses.ItemsSource as Collection<VerseText>;
                        if (verses != null) {
                            foreach (VerseText item in verses) {
                                bible.UpdateVerse(item);
                            }
                        }
                    } catch (Exception ex) {
                        // A failure is reported through the messenger and the remaining steps are
                        // skipped; if it happens during the deletes, the queue is not cleared.
                        MessengerInfoMessage.SendExceptionMessage(this, ex);
                    }
                }
            }
            // Cleared whether or not anything was written or an exception occurred.
            this._documentChanged = false;
        }

        private void AskToSaveChanges() {
            // Only Yes or No is offered, so the selection change goes ahead either way; answering
            // No leaves _documentChanged set.
            if (_documentChanged && MessageBox.Show(this, Properties.Resources.DoYouWantToSaveChangesText, Properties.Resources.SaveChangesText,
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes) {
                SaveValue();
            }
        }
    }
}
