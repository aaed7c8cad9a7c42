/*
 * Shows dictionaries in a dock panel: one combo box lists the available dictionaries by Title, a
 * second lists the selected dictionary's entries, and the chosen entry's explanation is rebuilt as
 * paragraphs in a rich text box. Picking a dictionary reloads and sorts its entries; picking an
 * entry runs FindEntryExplanation, which raises SearchResult with the dictionary's Code.
 * OpenDictionaryAndSetEntry and ShowDictionaryEntry queue their work on the dispatcher and change
 * the combo selections, so the same handlers produce the display.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using Component.Dictionary.Controls;
using Component.Dictionary.Data;
using Component.Dictionary.Properties;
using Bible.Common;
using System.Collections.ObjectModel;
using Bible.Common.Actions;
using System.Windows.Threading;
using Bible.Controls;
using System.IO.Packaging;
using System.Xaml;
using Source.DictionaryData;

namespace Component.Dictionary.DockPanels
{
    /// <summary>
    /// This class represents a dictionary control WPF
    /// </summary>
    public partial class DictionaryControlWPF : UserControl
    {
        #region Events
        /// <summary>
        /// Occurs when entry is searched
        /// </summary>
        internal event EntrySearchResultHandler SearchResult;
        #endregion // Events

        #region Dictionary Control WPF Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryControlWPF"/> class.
        /// </summary>
        public DictionaryControlWPF() 
        {
            InitializeComponent();

            // The list is filled by a background-priority dispatcher call, so the dictionary combo
            // is still empty when the constructor returns.
            ShowAvailableDictionaries();

            DictionaryInfo.AvailableResourcesChanged += new Bible.Common.Resource.AvailableResourcesChangedEventHandler(DictionaryInfo_AvailableResourcesChanged);
        }
        #endregion // Dictionary Control WPF Constructor

        #region DictionaryControl Methods
        /// <summary>
        /// Called when available resources changed.
        /// </summary>
        /// <param name="e">Managers that were changed.</param>
        private void DictionaryInfo_AvailableResourcesChanged(Bible.Common.Resource.ResourcesChangedEventArgs e)
        {
            ShowAvailableDictionaries();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the SelectionChanged event of the _cmbDictionarys control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void _cmbDictionary_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the dictionary list is cleared, so nothing happens then.
            DictionaryInfo information = (DictionaryInfo)_cmbDictionary.SelectedItem;

            if (information != null)
            {
                MessengerInfoMessage.SendMessage(Properties.Resources.ModuleName, string.Format(Properties.Resources.SelectedDictionaryMessage, information.Title), MessageType.info);

                // If an entry was selected, clearing the source runs the entry SelectionChanged
                // handler, which clears the explanation before the new list arrives.
                _cmbDictionaryEntry.ItemsSource = null;

                Collection<string> entryList = information.ReadAllEntries(false);

                // Dictionaries flagged StrongsConcordance sort by first character, then by the
                // numeric rest: G5, H2, H10, where a plain string sort gives G5, H10, H2. Each
                // such entry must be one character followed by an integer, or int.Parse throws
                // once the combo enumerates the deferred query.
                ParallelQuery<string> sorted = (information.ExtendedProperties.Contains("StrongsConcordance")) ? 
                    entryList.OrderBy(i => i.Substring(0, 1)).ThenBy(i => int.Parse(i.Substring(1))).AsParallel() : 
                    entryList.OrderBy(i => i).AsParallel();

                _cmbDictionaryEntry.ItemsSource = sorted;
                // No entry is selected in the new list yet, so this clears the explanation and
                // disables detaching.
                FindEntryExplanation();
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the _cmbDictionaryEntry control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void _cmbDictionaryEntry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FindEntryExplanation();
        }

        private void ButtonDetachPage_Click(object sender, RoutedEventArgs e)
        {
            // The title is "dictionary Title, entry name" from the two combo texts; the page gets
            // the current RTF as a string, so later changes in this panel do not reach it.
            DictionaryPage p = new DictionaryPage(string.Format("{0}, {1}", _cmbDictionary.Text, _cmbDictionaryEntry.Text), _rtfEntryExplanation.GetRtf());

            // Owned by the panel's window, the page stays above it and closes with it; Show keeps
            // it modeless.
            p.Owner = Window.GetWindow(this);
            p.Show();
        }
        #endregion // Event Handlers

        #region Private Methods
        /// <summary>
        /// Shows available dictionaries.
        /// </summary>
        private void ShowAvailableDictionaries()
        {
            // Background priority lets pending input and rendering run first; errors are caught
            // inside the callback and reported through the messenger.
            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Action(() =>
                    {
                        try
                        {
                            Collection<DictionaryInfo> dictionaries = 
                                DictionaryInfo.FindAvailableDictionaries();

                            if (dictionaries != null)
                                _cmbDictionary.ItemsSource = dictionaries.OrderBy(d => d.Title);
                            else
                                _cmbDictionary.ItemsSource = dictionaries;

                            // With Title as the display member, the combo Text is the Title. Search
                            // results report the selected dictionary's Code instead.
                            _cmbDictionary.DisplayMemberPath = "Title";
                        }
                        catch (Exception ex)
                        {
                            MessengerInfoMessage.SendExceptionMessage(this, ex);
                        }
                    }));
        }

        /// <summary>
        /// With an empty DictionaryName the entry is searched for; otherwise the dictionary whose
        /// Code matches is chosen. Work is queued on the dispatcher, so selections change only
        /// after this method returns.
        /// </summary>
        internal void OpenDictionaryAndSetEntry(DictionaryDocument doc)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Action(() =>
                {
                    if (string.IsNullOrEmpty(doc.DictionaryName))
                    {
                        DictionaryInfo currentDict = _cmbDictionary.SelectedItem as DictionaryInfo;
                        string currentEntry = _cmbDictionaryEntry.SelectedItem as string;

                        // DictionaryName is empty here, so the Code comparison fails for any
                        // non-empty Code and the lookup runs whenever EntryName is set or no
                        // dictionary or entry is selected.
                        if (((!string.IsNullOrEmpty(doc.EntryName)) && (currentDict != null) && (!string.IsNullOrEmpty(currentEntry))
                            && (!currentEntry.Equals(doc.EntryName) || !currentDict.Code.Equals(doc.DictionaryName)))
                            || (currentDict == null) || string.IsNullOrEmpty(currentEntry))
                        {
                            // if not found in current dict, look in rest ones
                            bool foundDictionary = false;
                            // An entry already in the loaded list keeps the current dictionary;
                            // otherwise dictionaries are tried in Title order.
                            if ((currentDict != null) && (_cmbDictionaryEntry.Items.Contains(doc.EntryName)))
                            {
                                foundDictionary = true;
                            }
                            else
                            {
                                string explanation;
                                // check if there is dictionary that contains entry
                                foreach (DictionaryInfo info in _cmbDictionary.Items)
                                {
                                    // Here this matches only a dictionary whose Code is that same
                                    // empty value; the others are checked by reading the
                                    // explanation, and the first non-empty one wins, so an entry
                                    // in the second and fourth dictionaries opens the second.
                                    if (info.Code.Equals(doc.DictionaryName))
                                    {
                                        // Setting SelectedItem raises the dictionary
                                        // SelectionChanged handler, which reloads the entry list;
                                        // the entry is therefore selected only afterwards, below.
                                        _cmbDictionary.SelectedItem = info;
                                        foundDictionary = true;
                                        break;
                                    }
                                    else if (string.IsNullOrEmpty(doc.DictionaryName))
                                    {
                                        // find entry in dictionary
                                        explanation = info.ReadEntryExplanation(doc.EntryName);

                                        if (!string.IsNullOrEmpty(explanation))
                                        {
                                            _cmbDictionary.SelectedItem = info;
                                            foundDictionary = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (foundDictionary)
                            {
                                // Set after the dictionary change so the reloaded list already
                                // holds the name; a name missing from it leaves SelectedItem null.
                                _cmbDictionaryEntry.SelectedItem = doc.EntryName;
                                _cmbDictionaryEntry.Text = doc.EntryName;
                            }
                        }
                    }
                    // dictionary name is not empty, so search for the dictionary by its code
                    else
                    {
                        foreach (DictionaryInfo info in _cmbDictionary.Items)
                        {
                            if (info.Code.Equals(doc.DictionaryName))
                            {
                                // found dictionary
                                if (_cmbDictionary.SelectedItem == null || !((DictionaryInfo)_cmbDictionary.SelectedItem).Code.Equals(info.Code))
                                    _cmbDictionary.SelectedItem = info;

                                // Only Text is set here; the dictionary was switched above only
                                // when none was selected or its Code differs, so an already
                                // matching entry list is not reloaded.
                                _cmbDictionaryEntry.Text = doc.EntryName;
                                break;
                            }
                        }
                    }
                }));
        }

        /// <summary>
        /// Finds the name of the entry explanation in dictionary
        /// </summary>
        private void FindEntryExplanation()
        {
            // EndInit sits in finally so the BeginInit/EndInit pair stays balanced when reading or
            // formatting throws.
            _rtfEntryExplanation.BeginInit();
            _rtfEntryExplanation.IsDocumentEnabled = true;
            try
            {
                string name =
                    (string)_cmbDictionaryEntry.SelectedItem;
                if (!string.IsNullOrEmpty(name))
                {
                    DictionaryInfo information = (DictionaryInfo)_cmbDictionary.SelectedItem;
                    // A null explanation makes the Replace below throw, which the catch reports.
                    string entryExpl = information.ReadEntryExplanation(name);

                    _rtfEntryExplanation.Document.Blocks.Clear();

                    // solve problems with \n breaks
                    entryExpl = entryExpl.Replace("\\n", "\r\n");
                    // The line above turned each literal backslash-n into CRLF; removing every CR
                    // leaves LF as the only break, for converted and original breaks alike.
                    entryExpl = entryExpl.Replace("\r", "");

                    // RemoveEmptyEntries drops blank lines, so consecutive breaks give no empty
                    // paragraph; each row becomes one Paragraph with a plain Run.
                    string[] rows = entryExpl.Split(new char[] { '\n', '\r', }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string row in rows)
                    {
                        Paragraph dictionaryEntry = new Paragraph();
                        dictionaryEntry.Inlines.Add(new Run(row));
                        _rtfEntryExplanation.Document.Blocks.Add(dictionaryEntry);
                    }
                        
                    _rtfEntryExplanation.ApplyBibleReferenceLinks();
                    _rtfEntryExplanation.ApplyStrongsNumbersReferenceLinks();

                    // The button is enabled even for an empty explanation; the event below then
                    // reports EntryFound as false.
                    ButtonDetachPage.IsEnabled = true;

                    //Send message, that entry has been found
                    if (SearchResult != null)
                    {
                        // The dictionary name sent is the selected dictionary's Code.
                        // SendOpenEvent is always true, so each shown entry is broadcast by the
                        // module.
                        SearchResult(this, new EntrySearchResultEventArgs(
                            information.Code,
                            name,
                            !string.IsNullOrEmpty(entryExpl),
		                    /*SendOpenEvent*/true));
                    }

                }
                else
                {
                    // No entry selected: the text is cleared, detaching is disabled and no
                    // SearchResult is raised.
                    _rtfEntryExplanation.Document.Blocks.Clear();
                    ButtonDetachPage.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(this, ex);
            }
            finally
            {
		        _rtfEntryExplanation.EndInit();
            }
        }

        /// <summary>
        /// Shows the name of the dictionary entry
        /// </summary>
        /// <param name="entry">The entry name.</param>
        internal void ShowDictionaryEntry(string entry)
        {
            // Only the combo text is set, after trimming, so "grace " becomes "grace"; no
            // dictionary is chosen here.
            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Action(() =>
                {
                    string entryName = entry.Trim();
                    _cmbDictionaryEntry.Text = entryName;
                }));
        }
        #endregion
    }
}
