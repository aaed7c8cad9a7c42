/*
 * Provides a search panel where the user picks from the available books, all ticked at the start,
 * types a phrase and runs a book search on the base class's background worker. SearchClicked
 * records the phrase in a short history with the newest entry first. It then builds parameters
 * from the phrase box, the case checkbox and the ticked books, and starts the worker, or cancels
 * the worker if it is already busy. DoWork turns each matching chapter text into a result item and
 * adds a highlight pattern. RunWorkerCompleted shows a summary message and passes the results on
 * to other controls.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Controls;
using Component.BookSearch.Properties;
using Source.BookData;

namespace Component.BookSearch.Controls
{
    /// <summary>Interaction logic for BookSearchCtrl.xaml</summary>
    public partial class BookSearchCtrl : BaseSearchControl
    {
        /// <summary>
        /// Caps the history. UpdateSearchHistory trims the list to MaxHistoryItems - 1 before
        /// inserting, so the list holds at most 10 phrases.
        /// </summary>
        private const int MaxHistoryItems = 10;

        /// <summary>
        /// Bound as the phrase combo box's ItemsSource, so inserts and removals show up in the
        /// dropdown without rebinding.
        /// </summary>
        private ObservableCollection<string> _historySearchPhrases;

        public BookSearchCtrl()
        {
            InitializeComponent();

            TabText = Properties.Resources.BookSearchControlTabName;
            Position = 0;

            _historySearchPhrases = new ObservableCollection<string>();
            _cbSearchParam.ItemsSource = _historySearchPhrases;

            // Wraps each available book with a selection flag that starts as true, so every book
            // is searched by default. GetSelectedBooks later reads these same wrappers back
            // through ItemsSource.
            Collection<ExBookInfo> exBookInfos = new Collection<ExBookInfo>();
            Collection<BookInfo> booksAv = BookInfo.FindAvailableBooks();
            foreach (BookInfo bookInfo in booksAv)
                exBookInfos.Add(new ExBookInfo(bookInfo));
            cmbBooks.ItemsSource = exBookInfos;
        }

        #region Overriden. Event handlers

        //Search Now clicked
        public override void SearchClicked()
        {
            //Make sure we're not busy
            if (BackgroundSearchWorker.IsBusy == false)
            {
                //Update search history
                UpdateSearchHistory();

                //Put together the search params
                BookSearchParameters searchParams = null;
                // When the phrase box is empty, no parameter object is built and the worker is
                // started with a null argument.
                if (string.IsNullOrEmpty(_cbSearchParam.Text) == false)
                {
                    searchParams = new BookSearchParameters();

                    searchParams.CaseSensitiveSearch = _chkCaseSensitive.IsChecked.Value;
                    
                    Collection<BookInfo> books = GetSelectedBooks();

                    searchParams.BooksToSearch = books;

                    searchParams.FindWhat = _cbSearchParam.Text;
                }

                //Kick off the background search
                BackgroundSearchWorker.RunWorkerAsync(searchParams);
            }
            else
                BackgroundSearchWorker.CancelAsync();

            // Runs in both branches, after the worker has been started or a cancel has been
            // requested.
            base.SearchClicked();
        }

        /// <summary>
        /// Gets the selected in GUI books
        /// </summary>
        private Collection<BookInfo> GetSelectedBooks()
        {
            Collection<BookInfo> books = new Collection<BookInfo>();

            // The cast depends on the constructor having assigned a Collection<ExBookInfo> as
            // ItemsSource.
            Collection<ExBookInfo> bookSelected = cmbBooks.ItemsSource as Collection<ExBookInfo>;
            foreach (ExBookInfo selBook in bookSelected)
            {
                if (selBook.IsSelected)
                    books.Add(selBook.BookInfo);
            }

            return books;
        }

        public override void CancelClicked()
        {
            // CancelAsync only requests cancellation. The worker still ends through
            // RunWorkerCompleted.
            BackgroundSearchWorker.CancelAsync();
            base.CancelClicked();
        }

        #region Background worker overrides

        //The overriden DoWork method
        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            BookSearchParameters rp = e.Argument as BookSearchParameters;

            //Perform the search
            SearchResult searchResult = new SearchResult();

            // Any exception from the search or from building the items is swallowed. It is
            // reported only through IsResultSuccess = false, and a result object is still handed
            // back.
            try
            {
                Collection<ChapterText> fRes = BookInfo.Search(rp);
                foreach (ChapterText chapterText in fRes)
                {
                    // Each chapter text becomes one item. The book title is its group, the chapter
                    // title its location and the chapter text its short info.
                    searchResult.SearchResults.Add(new SearchResultItem
                    {
                        SourceDocument = chapterText.ParentChapter.ParentBook,
                        Language = chapterText.ParentChapter.ParentBook.Language,
                        ItemType = DocumentType.Book,
                        ResultLocation = chapterText.ResourceLocation,
                        LocationDescription = chapterText.ParentChapter.Title,
                        ShortTextInfo = chapterText.Text,
                        GroupName = chapterText.ParentChapter.ParentBook.Title
                    });
                }

                // The highlight pattern is built from the raw phrase, not from the matches found.
                searchResult.RegExSelectFoundWords = PrepareSelectRegEx(rp.FindWhat);
                searchResult.IsSearchCaseSensitive = rp.CaseSensitiveSearch;

                searchResult.IsResultSuccess = true;
            }
            catch
            {
                searchResult.IsResultSuccess = false;
            }

            // Set before calling the base DoWork, so the base sees the filled result.
            e.Result = searchResult;

            base.DoWork(sender, e);
        }

        //The overriden ProgressChanged method
        protected override void ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            base.ProgressChanged(sender, e);
        }

        //The overriden RunWorkerCompleted method
        protected override void RunWorkerCompleted(Object sender,
                                                   RunWorkerCompletedEventArgs e)
        {
            base.RunWorkerCompleted(sender, e);

            //Let the search page know that the search completed
            string strResult;

            // With a result, the count and the phrase fill FoundResultsInfoText. For example, 3
            // items for "grace" give the arguments "3" and "grace". A failed search still has a
            // result object, so it reports a count of 0.
            if (e.Result != null)
            {
                strResult = string.Format(Properties.Resources.FoundResultsInfoText,
                                            ((SearchResult)e.Result).SearchResults.Count.ToString(),
                                            _cbSearchParam.Text);
            }
            else
                strResult = Properties.Resources.NoSearchResultsInfoText;

            // After the message, the results are broadcast with the phrase box text and the book
            // selection as they stand at completion, which may differ from what was searched.
            DisplayMessage(strResult);

            // Pass search results to interested controls.
            MessengerSearchResults.SendSearchResults(this, (SearchResult)e.Result, GetSearchResultPanelIndex(),
                _cbSearchParam.Text, GetSelectedBooks());
        }

        #region Search helpers

        /// <summary>
        /// Update the search history
        /// </summary>
        private void UpdateSearchHistory()
        {
            if (string.IsNullOrEmpty(_cbSearchParam.Text) == false)
            {
                // Moves an older duplicate to the top. For example, history [a, b, c] and a search
                // for "b" becomes [a, c] and then, after the insert, [b, a, c]. A phrase that is
                // already first is left in place.
                if ((_historySearchPhrases.Count > 0) &&
                     (_cbSearchParam.Text.Equals(_historySearchPhrases[0]) == false) &&
                     (_historySearchPhrases.Contains(_cbSearchParam.Text) == true))
                    _historySearchPhrases.Remove(_cbSearchParam.Text);

                //Make sure to trim the history to maximum the items specified by 'MaxHistoryItems'
                while (_historySearchPhrases.Count >= MaxHistoryItems)
                    _historySearchPhrases.RemoveAt(_historySearchPhrases.Count - 1);

                //Insert the current one at the top
                if ((_historySearchPhrases.Count == 0) ||
                    ((_historySearchPhrases.Count > 0) && (_cbSearchParam.Text.Equals(_historySearchPhrases[0]) == false)))
                {
                    // Inserted only when the phrase is not already first, so repeating the same
                    // search adds no duplicate.
                    _historySearchPhrases.Insert(0, _cbSearchParam.Text);

                    _cbSearchParam.SelectedItem = _cbSearchParam.Text;
                }
            }
        }

        /// <summary>
        /// Prepare the highlight regex
        /// </summary>
        private static string PrepareSelectRegEx(string findWhat)
        {
            // Spaces become regex alternation, so each word is highlighted on its own. For
            // example, "lov* god" becomes "lov[\w\d]*|god". Other regex metacharacters pass
            // through unchanged.
            findWhat = findWhat.Replace(" ", "|");

            // "*" and "%" match any run of word characters. "?" and "_" match at most one word
            // character followed by at most one digit.
            findWhat = findWhat.Replace(@"*", @"[\w\d]*");
            findWhat = findWhat.Replace(@"%", @"[\w\d]*");
            findWhat = findWhat.Replace(@"?", @"\w?\d?");
            findWhat = findWhat.Replace(@"_", @"\w?\d?");

            return findWhat;
        }

        #endregion

        #endregion

        #endregion
    }

    /// <summary>
    /// Pairs a book with a checkbox-style selection flag for the book list. GetSelectedBooks
    /// returns only the books whose flag is set.
    /// </summary>
    public class ExBookInfo
    {
        public bool IsSelected { get; set; }
        public BookInfo BookInfo { get; set; }

        public ExBookInfo()
        {
            IsSelected = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so wrapped books start out selected.
        /// </summary>
        public ExBookInfo(BookInfo bookInfo) : this()
        {
            BookInfo = bookInfo;
        }
    }
}
