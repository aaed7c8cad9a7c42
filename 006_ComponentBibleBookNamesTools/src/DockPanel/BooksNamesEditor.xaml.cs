/*
 * Runs a modal window for editing, book by book, a text list of alternative names. A combo box
 * lists the books of the leading translation, and a text box shows the names stored for the
 * selected book in a BookNameVersions collection. The entry for each book number is created empty
 * on first use. Switching books writes the text box into the previous book's entry, marks the
 * editor as changed, and loads the new book's text. OK stores the visible text and saves
 * everything. Closing with unsaved changes asks whether to save, discard or stay open.
 */
using System;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using Source.BibleData;
using Source.BibleBookNamesData;

namespace Component.BibleBookNamesTools.DockPanel
{
    public partial class BooksNamesEditor : Window
    {
        /// <summary>
        /// True once a book's text has been stored in memory but not yet saved; it decides whether
        /// closing prompts.
        /// </summary>
        private bool _valuesChanged = false;
        /// <summary>
        /// Holds one NameVersionList per book number; it is created in the Loaded handler, so
        /// handlers that run earlier would find it null.
        /// </summary>
        private BookNameVersions _bookNameVersions;

        public BooksNamesEditor()
        {
            InitializeComponent();

            Title = Properties.Resources.TitleBooksNamesEditor;

            this.Closing += new System.ComponentModel.CancelEventHandler(BooksNamesEditor_Closing);
            this.Loaded += new RoutedEventHandler(BooksNamesEditor_Loaded);
        }

        private void BooksNamesEditor_Loaded(object sender, RoutedEventArgs e)
        {
            _bookNameVersions = new BookNameVersions();

            BibleInfo bibleInfo = BibleInfo.GetLeadingTranslation();
            // With no leading translation the combo box stays empty, and the handlers that depend
            // on a selected book do nothing.
            if (bibleInfo != null) { cmbBooks.ItemsSource = bibleInfo.BibleBooks; }

            _valuesChanged = false;
        }

        private void BooksNamesEditor_Closing(object sender, CancelEventArgs e)
        {
            // Setting Cancel to true keeps the window open; that happens only when the user picks
            // Cancel in the prompt.
            e.Cancel = AskToSaveChanges();
        }

        /// <summary>Asks the user if changes made should be saved.</summary>
        /// <returns>True if the cancel button is pressed, false otherwise.</returns>
        private bool AskToSaveChanges()
        {
            // With nothing changed the window closes without asking.
            if (_valuesChanged)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show(
                    this,
                    Properties.Resources.AskToSaveCurrentChanges,
                    Properties.Resources.SaveChangesText,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes
                );

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        if (cmbBooks.SelectedItem != null)
                        {
                            // Put in to false to avoid triggering this again
                            _valuesChanged = false;
                            BibleBook bibleBook = cmbBooks.SelectedItem as BibleBook;
                            // Finds the entry for the selected book's number, or creates an empty
                            // one, so the visible text is saved together with the other entries.
                            NameVersionList nameVersionList = _bookNameVersions.NameVersions.FirstOrDefault(bv => bv.BookNumber == bibleBook.Code.Book);
                            if (nameVersionList == null)
                            {
                                nameVersionList = new NameVersionList(bibleBook.Code.Book.Value, "");
                                _bookNameVersions.NameVersions.Add(nameVersionList);
                            }
                            nameVersionList.VersionListString = txtBookNameVersions.Text.Trim();
                            SaveCurrentChanges();
                        }
                            break;

                    case MessageBoxResult.No:
                        _valuesChanged = false;
                        break;

                    // Cancel, or any other result such as dismissing the box, returns true and
                    // blocks the close.
                    case MessageBoxResult.Cancel:
                    default:
                        return true;
                }
            }
            return false;
        }

        private void SaveCurrentChanges()
        {
            // Saving every stored entry is left entirely to BookNameVersions.
            _bookNameVersions.SaveSaveBookNameVersions();
        }

        private void cmbBooks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // At this point the text box still shows the previously selected book's text, so it is
            // stored before the block below replaces it.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                BibleBook bibleBook = e.RemovedItems[0] as BibleBook;
                NameVersionList nameVersionList = _bookNameVersions.NameVersions.FirstOrDefault(bv => bv.BookNumber == bibleBook.Code.Book);
                if (nameVersionList == null)
                {
                    // A book seen for the first time gets an entry with an empty name list.
                    nameVersionList = new NameVersionList(bibleBook.Code.Book.Value, "");
                    _bookNameVersions.NameVersions.Add(nameVersionList);
                }
                nameVersionList.VersionListString = txtBookNameVersions.Text.Trim();
                _valuesChanged = true;
            }
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // SelectedItem already holds the newly added book when this event fires.
                BibleBook bibleBook = cmbBooks.SelectedItem as BibleBook;
                NameVersionList nameVersionList = _bookNameVersions.NameVersions.FirstOrDefault(bv => bv.BookNumber == bibleBook.Code.Book);
                if (nameVersionList == null)
                {
                    nameVersionList = new NameVersionList(bibleBook.Code.Book.Value, "");
                    _bookNameVersions.NameVersions.Add(nameVersionList);
                }
                // Loading text into the box does not set _valuesChanged; an empty entry shows as
                // an empty box.
                txtBookNameVersions.Text = nameVersionList.VersionListString;
            }
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Repeats the store step from the selection handler, because the current book's text
            // is only written to its entry when the book is switched away from.
            if (cmbBooks.SelectedItem != null)
            {
                BibleBook bibleBook = cmbBooks.SelectedItem as BibleBook;
                NameVersionList nameVersionList = _bookNameVersions.NameVersions.FirstOrDefault(bv => bv.BookNumber == bibleBook.Code.Book);
                if (nameVersionList == null)
                {
                    nameVersionList = new NameVersionList(bibleBook.Code.Book.Value, "");
                    _bookNameVersions.NameVersions.Add(nameVersionList);
                }
                nameVersionList.VersionListString = txtBookNameVersions.Text.Trim();
            }

            SaveCurrentChanges();
            // The flag is cleared before Close so that the Closing handler does not prompt about
            // changes that were just saved.
            _valuesChanged = false;
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closing, which may still ask to save or cancel the close.
            Close();
        }
    }
}
