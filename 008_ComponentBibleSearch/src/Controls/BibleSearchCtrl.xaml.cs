/*
 * A WPF search tab that searches one of the user's selected Bible translations for a phrase and
 * sends the matching verses to a result panel. The phrase, case sensitivity, translation and an
 * optional book range are read from the controls when Search is clicked, packed into
 * BibleSearchParameters and handed to the inherited background worker. DoWork turns each found
 * verse into a SearchResultItem, and RunWorkerCompleted shows a summary message and forwards the
 * result through MessengerSearchResults. The translation list is rebuilt whenever the
 * "SelectedBibles" setting changes, and the book range combos are refilled from whichever
 * translation is chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Module.Common.Controls;
using Source.BibleData;

namespace Component.BibleSearch.Controls
{
    /// <summary>
    /// Interaction logic for BibleSearchCtrl.xaml
    /// </summary>
    public partial class BibleSearchCtrl : BaseSearchControl
    {
        /// <summary>
        /// UpdateSearchHistory trims down to this count before inserting a new phrase. With 10
        /// phrases stored, a new search removes the oldest and inserts the new one, so there are
        /// still 10 afterwards.
        /// </summary>
        private const int MaxHistoryItems = 10;

        /// <summary>
        /// Assigned only inside UpdateBibles and used as the translation combo's ItemsSource, so a
        /// combo SelectedIndex is also an index into this collection. It stays null until the
        /// queued UpdateBibles work runs.
        /// </summary>
        private Collection<BibleInfo> _selectedBibles;
        /// <summary>
        /// Bound as the items of the phrase combo, with the most recent phrase at index 0.
        /// </summary>
        private ObservableCollection<string> _historySearchPhrases;

        /// <summary>
        /// Initializes a new instance of the <see cref="BibleSearchCtrl"/> class.
        /// </summary>
        public BibleSearchCtrl()
        {
            this.InitializeComponent();

            this.TabText = Properties.Resources.BibleSearchControlTabName;
            this.Position = 0;
            // UpdateBibles only queues its work on the dispatcher, so the translation and book
            // combos are still empty when the constructor returns.
            this.UpdateBibles();

            this._historySearchPhrases = new ObservableCollection<string>();
            this._cbSearchParam.ItemsSource = this._historySearchPhrases;
            SettingsBucket.DataBucket.SettingsBucketChanged +=
                new SettingsBucketChangedHandler(this.DataBucket_SettingsBucketChanged);
        }

        /// <summary>
        /// Handles the SettingsBucketChanged event of the DataBucket control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Bible.Common.Data.SettingsBucketChangedEvantArgs"/> instance containing the event data.</param>
        private void DataBucket_SettingsBucketChanged(
                            object sender, SettingsBucketChangedEvantArgs e)
        {
            // Any other action type is ignored, even when it is for the "SelectedBibles" key.
            if (e.ActionType == SettingsBucketActionType.add ||
                e.ActionType == SettingsBucketActionType.remove ||
                e.ActionType == SettingsBucketActionType.clearAll ||
                e.ActionType == SettingsBucketActionType.change)
            {

                switch (e.Key)
                {
                    case "SelectedBibles":
                        this.UpdateBibles();
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the CmbTranslation control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void _cmbTranslation_SelectionChanged(
                                        object sender, SelectionChangedEventArgs e)
        {
            // Rebinding in UpdateBibles first clears the items, which raises this event with no
            // selected item; this guard skips that case.
            if (this._cmbTranslation.SelectedItem != null)
            {
                // Passing SelectedIndex relies on the combo items being _selectedBibles in the
                // same order.
                this.UpdateBooks(
                    this._cmbTranslation.SelectedIndex, this._selectedBibles);
            }
        }

        /// <summary>
        /// Called by host when Search button gets clickd
        /// </summary>
        public override void SearchClicked()
        {
            // The one Search button toggles: while a search is running, a click asks the worker to
            // cancel instead of starting another search.
            if (!this.BackgroundSearchWorker.IsBusy)
            {
                // This runs before the parameters are read, and it may set the phrase combo's
                // SelectedItem to the typed text.
                this.UpdateSearchHistory();
                BibleSearchParameters parameters = null;

                // An empty phrase leaves parameters null, yet the worker is still started. In
                // DoWork any exception from that null is caught, so the result comes back with
                // IsResultSuccess false.
                if (!string.IsNullOrEmpty(this._cbSearchParam.Text))
                {
                    parameters = new BibleSearchParameters();
                    parameters.CaseSensitiveSearch =
                                        this._chkCaseSensitive.IsChecked.Value;
                    parameters.TheBible =
                                (BibleInfo)this._cmbTranslation.SelectedItem;
                    parameters.FindWhat = this._cbSearchParam.Text;

                    // Index 0 is the first book, so From is left unset when the range starts at
                    // the first book. Otherwise index + 1 goes into VerseNumber; for example the
                    // fifth entry (index 4) gives VerseNumber(5, 1, 1).
                    if (this._cbSearchFrom.SelectedIndex > 0)
                    { // one may want to search only in selected book range
                        parameters.From = new VerseNumber(
                                        this._cbSearchFrom.SelectedIndex + 1, 1, 1);
                    }

                    // To is set only when the last entry is not chosen. It is built the same way
                    // as From, from index + 1 with 1, 1.
                    if (this._cbSearchTo.SelectedIndex < this._cbSearchTo.Items.Count - 1)
                    {
                        parameters.To = new VerseNumber(
                                    this._cbSearchTo.SelectedIndex + 1, 1, 1);
                    }
                }

                this.BackgroundSearchWorker.RunWorkerAsync(parameters);
            }
            else
            {
                this.BackgroundSearchWorker.CancelAsync();
            }

            // The base handler runs after both the start branch and the cancel branch.
            base.SearchClicked();
        }

        /// <summary>
        /// Handles the SearchClicked event of the BaseSearchControl control.
        /// </summary>
        public override void CancelClicked()
        {
            this.BackgroundSearchWorker.CancelAsync();
            base.CancelClicked();
        }

        /// <summary>
        /// DOs the work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            // The `as` cast yields null both for the null argument from an empty phrase and for
            // any argument of another type.
            BibleSearchParameters parameters = e.Argument as BibleSearchParameters;
            SearchResult result = new SearchResult();

            // Any exception inside the try, including a null parameters, is reduced to
            // IsResultSuccess false. The result is still returned, holding whatever items were
            // added before the failure.
            try
            {
                Collection<VerseText> items =
                                BibleInfo.Search(parameters);

                foreach (VerseText vv in items)
                {
                    // Each verse becomes one item. GroupName is the full name of the first book in
                    // the chosen translation whose Code matches the verse's book; books with a
                    // null Code are skipped, and it is null when none match.
                    result.SearchResults.Add(new SearchResultItem()
                    {
                        SourceDocument = vv.Bible,
                        Language = vv.Bible.Language,
                        ItemType = DocumentType.Bible,
                        ResultLocation = vv.Location,
                        LocationDescription = vv.Location.ToString(true),
                        ShortTextInfo = vv.Text,
                        GroupName = parameters.TheBible.BibleBooks.Where(b => b.Code != null && b.Code.Book == vv.Location.Book)
                                            .Select(b => b.FullName).FirstOrDefault(),
                    });
                }


                // This pattern is later used to highlight the found words.
                result.RegExSelectFoundWords = PrepareSelectRegEx(
                                                        parameters.FindWhat);
                result.IsSearchCaseSensitive = parameters.CaseSensitiveSearch;
                result.IsResultSuccess = true;
            }
            catch
            {
                result.IsResultSuccess = false;
            }

            // This override always stores a result, so a failure still reaches RunWorkerCompleted
            // as an object rather than as null.
            e.Result = result;
            base.DoWork(sender, e);
        }

        /// <summary>
        /// Prepares the select reg ex.
        /// </summary>
        /// <param name="findWhat">The find what.</param>
        /// <returns></returns>
        private static string PrepareSelectRegEx(string findWhat)
        {
            // special cases
            findWhat = findWhat.Replace(" ", "|");
            // The space was already turned into an alternation. "*" and "%" then each become a run
            // of word characters, so "lov* god" becomes "lov[\w\d]*|god". None of these outputs
            // contains a character replaced on a later line, so no replacement is expanded twice.
            findWhat = findWhat.Replace("*", @"[\w\d]*");
            findWhat = findWhat.Replace("%", @"[\w\d]*");
            // "?" and "_" become one optional word character followed by one optional digit, so
            // "l?ve" becomes "l\w?\d?ve".
            findWhat = findWhat.Replace("?", @"\w?\d?");
            findWhat = findWhat.Replace("_", @"\w?\d?");

            // Other characters are not escaped, so something like "." or "(" in the phrase keeps
            // its regex meaning.
            return findWhat;
        }

        /// <summary>
        /// Progresses the changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.ProgressChangedEventArgs"/> instance containing the event data.</param>
        protected override void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress is only forwarded to the base class.
            base.ProgressChanged(sender, e);
        }

        /// <summary>
        /// Runs the worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        protected override void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.RunWorkerCompleted(sender, e);
            string displayText = null;

            // Any non-null result takes this branch, including a failed one, whose count is then
            // 0.
            if (e.Result != null)
            {
                displayText = string.Format(
                    Properties.Resources.FoundResultsInfoText,
                    ((SearchResult)e.Result).SearchResults.Count.ToString(),
                    this._cbSearchParam.Text);
            }
            else
            {
                displayText = Properties.Resources.NoSearchResultsInfoText;
            }

            base.DisplayMessage(displayText);

            // The phrase and the translation sent here are read from the controls at completion
            // time, not from the parameters the search was started with.
            MessengerSearchResults.SendSearchResults(
                this,
                (SearchResult)e.Result,
                this.GetSearchResultPanelIndex(),
                this._cbSearchParam.Text,
                (BibleInfo)this._cmbTranslation.SelectedItem);
        }

        /// <summary>
        /// Updates the search history.
        /// </summary>
        private void UpdateSearchHistory()
        {
            // Empty text leaves the history unchanged.
            if (!string.IsNullOrEmpty(this._cbSearchParam.Text))
            {
                // Remove phrase from next item
                if (
                        this._historySearchPhrases.Count > 0 &&
                        !this._cbSearchParam.Text.Equals(this._historySearchPhrases[0]) &&
                        this._historySearchPhrases.Contains(this._cbSearchParam.Text))
                {
                    // An older copy of the phrase is removed here and put back at the front below.
                    // For example, [a, b, c] searched with b becomes [a, c] and then [b, a, c]. A
                    // phrase already at the front is left where it is.
                    this._historySearchPhrases.Remove(this._cbSearchParam.Text);
                }

                // Remove the last item if max allowed count is reached
                while (this._historySearchPhrases.Count >= MaxHistoryItems)
                {
                    // The oldest entries are at the end, so they are removed first.
                    this._historySearchPhrases.RemoveAt(
                                            this._historySearchPhrases.Count - 1);
                }

                // if count is zero or the searh phrase is not the same as first item, 
                // we add it to list
                if (this._historySearchPhrases.Count == 0 ||
                    (
                        this._historySearchPhrases.Count > 0 &&
                        !this._cbSearchParam.Text.Equals(this._historySearchPhrases[0])
                    ))
                {
                    this._historySearchPhrases.Insert(
                                                0, this._cbSearchParam.Text);
                    // Selecting the inserted text keeps the combo showing the phrase that was just
                    // searched.
                    this._cbSearchParam.SelectedItem = this._cbSearchParam.Text;
                }
            }
        }

        /// <summary>
        /// Updates the bibles.
        /// </summary>
        private void UpdateBibles()
        {
            // The rebuild is queued at Background priority, so both the constructor and the
            // settings handler return before it happens.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                () =>
                {
                    // The previous selection is kept so it can be restored after rebinding.
                    object selectedItem = null;
                    if (this._cmbTranslation.SelectedItem != null)
                    {
                        selectedItem = this._cmbTranslation.SelectedItem;
                    }

                    this._selectedBibles = BibleInfo.GetSelectedBibles();
                    // Clearing the binding first makes the combo reload its items even if
                    // GetSelectedBibles returns the same collection instance.
                    this._cmbTranslation.ItemsSource = null;
                    this._cmbTranslation.ItemsSource = this._selectedBibles;

                    if (this._selectedBibles.Count > 0)
                    {
                        // Setting SelectedIndex also raises SelectionChanged, whose handler calls
                        // UpdateBooks, so the books are filled twice here.
                        this._cmbTranslation.SelectedIndex = 0;
                        this.UpdateBooks(0, this._selectedBibles);
                    }

                    if (selectedItem != null)
                    { // restore selected bible item index after rebinding
                        // If the previous object is among the new items, it is selected again, and
                        // SelectionChanged then reloads the books for that translation.
                        this._cmbTranslation.SelectedItem = selectedItem;
                    }
                }));
        }

        /// <summary>
        /// Updates the books.
        /// </summary>
        /// <param name="selectedBible">The selected bible.</param>
        /// <param name="selectedBibles">The selected bibles.</param>
        private void UpdateBooks(int selectedBible, Collection<BibleInfo> selectedBibles)
        {
            int from = 0;
            // -1 marks "no previous To choice", which later falls through to selecting the last
            // book.
            int to = -1;

            if (this._cbSearchFrom.SelectedItem != null)
            {
                from = this._cbSearchFrom.SelectedIndex;
            }

            if (this._cbSearchTo.SelectedItem != null)
            {
                to = this._cbSearchTo.SelectedIndex;
            }

            this._cbSearchFrom.Items.Clear();
            this._cbSearchTo.Items.Clear();

            // This throws when selectedBible is out of range. The callers pass either 0 after
            // checking Count > 0 or the SelectedIndex of a non-null selected item.
            int itemsCount = selectedBibles[selectedBible].BibleBooks.Count;
            for (int i = 0; i < itemsCount; i++)
            {
                this._cbSearchFrom.Items.Add(selectedBibles[selectedBible].BibleBooks[i]);
                this._cbSearchTo.Items.Add(selectedBibles[selectedBible].BibleBooks[i]);
            }

            // A previous From index is kept while it is still valid and otherwise clamped to the
            // last book; for example, index 65 with 39 books becomes 38. With no books, Count - 1
            // is -1 and nothing is selected.
            if (this._cbSearchFrom.Items.Count > from)
            {
                this._cbSearchFrom.SelectedIndex = from;
            }
            else
            {
                this._cbSearchFrom.SelectedIndex =
                                    this._cbSearchFrom.Items.Count - 1;
            }

            // A To of -1 or one past the end selects the last book, which SearchClicked treats as
            // "no upper bound".
            if (this._cbSearchTo.Items.Count > to && to != -1)
            {
                this._cbSearchTo.SelectedIndex = to;
            }
            else
            {
                this._cbSearchTo.SelectedIndex =
                                    this._cbSearchTo.Items.Count - 1;
            }
        }
    }
}
