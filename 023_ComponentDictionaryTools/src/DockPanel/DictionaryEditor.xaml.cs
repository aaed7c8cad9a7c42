/*
 * Provides a modal editor for the text explaining each entry of an installed dictionary, plus its
 * title, code and language. Edited explanations are buffered in _changedEntries and written only
 * when the user confirms: through OK, through Yes on the close prompt, or through Yes when
 * switching dictionaries. _isChangingDictionary suppresses the selection handlers while the code
 * itself changes the selection or reloads entries. Without it, loading a new entry list would
 * record the old entry against the new dictionary.
 */
namespace Component.DictionaryTools.DockPanel
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Collections.ObjectModel;
	using Source.DictionaryData;
	using System.ComponentModel;

	/// <summary>
	/// Interaction logic for DictionaryEditor.xaml
	/// </summary>
	public partial class DictionaryEditor
	{
		/// <summary>
		/// One buffered edit: entry name and the trimmed explanation text.
		/// </summary>
		private class ChangedEntry
		{ 
			public string Entry { get; set; }
			public string EntryExplanation { get; set; }
		}

		/// <summary>
		/// Applied in list order by SaveCurrentChanges; the same entry may appear more than once.
		/// </summary>
		private Collection<ChangedEntry> _changedEntries;
		/// <summary>
		/// True while code changes a combo box's selection or items, so both selection handlers
		/// return early.
		/// </summary>
		private bool _isChangingDictionary;
		/// <summary>
		/// Set by any edit to title, code or language; cleared when the dictionary is saved or
		/// another one is loaded.
		/// </summary>
		private bool _dictionaryInfoChanged;

		public DictionaryEditor()
		{
			this.InitializeComponent();
			this.Title = Properties.Resources.TitleDictionaryEditor;

			this.Closing += this.DictionaryEditor_Closing;

			_changedEntries = new Collection<ChangedEntry>();
			this.Loaded += this.DictionaryEditor_Loaded;
		}

		/// <summary>
		/// Prompts whenever entries or dictionary info are pending. SaveCurrentEntryBeforeExit
		/// always adds the selected entry, so closing through btnClose with an entry selected
		/// always reaches this prompt.
		/// </summary>
		void DictionaryEditor_Closing(object sender, CancelEventArgs e)
		{
			// currently edited entry has its explanation modified
			if ((_changedEntries != null && _changedEntries.Count > 0) || _dictionaryInfoChanged)
			{
				var result = MessageBox.Show(this,
					Properties.Resources.AskToSaveCurrentChanges,
					Properties.Resources.SaveChangesText,
					MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

				switch (result)
				{
					case MessageBoxResult.Yes:
						// With no dictionary selected, Yes falls through to break and the window
						// closes with nothing written.
						if (this.cmbDictionaries.SelectedItem != null)
						{
							this.SaveCurrentEntryBeforeExit();
							var currentDictionary = this.cmbDictionaries.SelectedItem as DictionaryInfo;
							this.SaveCurrentChanges(currentDictionary);
							return; // no point in continuing execution, we have just saved background
						}
						break;
					case MessageBoxResult.No:
						break;
					case MessageBoxResult.None:
					case MessageBoxResult.Cancel:
					// Cancelling the prompt, or getting no answer, keeps the window open.
					default:
						e.Cancel = true;
						break;
				}
			}
		}

		void DictionaryEditor_Loaded(object sender, RoutedEventArgs e)
		{
			// Dictionaries are listed by language, then title; with a null result the list stays
			// empty.
			var dictionaries = DictionaryInfo.FindAvailableDictionaries();
			if (dictionaries != null)
			{
				this.cmbDictionaries.ItemsSource = dictionaries.OrderBy(d => d.Language).ThenBy(d => d.Title);
			}

			var cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
			this.cmbLanguages.ItemsSource = cultures.OrderBy(l => l.EnglishName);
		}

		/// <summary>
		/// Asks about saving every time a previously selected dictionary is left, whether or not
		/// anything was edited.
		/// </summary>
		private void cmbDictionaries_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_isChangingDictionary)
			{
				return;
			}

			if (e.RemovedItems != null && e.RemovedItems.Count > 0)
			{
				var result = MessageBox.Show(this,
					Properties.Resources.AskToSaveCurrentChanges,
					Properties.Resources.SaveChangesText,
					MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

				switch (result)
				{
					case MessageBoxResult.Yes:
						this.SaveCurrentEntryBeforeExit();
						// The buffered edits belong to the dictionary being left, so they are
						// written to the removed item, not to the new selection.
						this.SaveCurrentChanges(e.RemovedItems[0] as DictionaryInfo);
						break;
					case MessageBoxResult.No:
						// No discards buffered entries; the info flag is reset further down.
						_changedEntries.Clear();
						break;
					case MessageBoxResult.None:
					case MessageBoxResult.Cancel:
					default:
						// The previous dictionary is selected again and the entries are not
						// reloaded.
						e.Handled = true;
						_isChangingDictionary = true;
						this.cmbDictionaries.SelectedItem = e.RemovedItems[0];
						_isChangingDictionary = false;
						return;
				}
			}

			// The flag is held while the entry list is replaced; otherwise
			// cmbEntries_SelectionChanged would record the old entry for the new dictionary.
			_isChangingDictionary = true;
			if (this.cmbDictionaries.SelectedItem != null)
			{
				this.txtEntryExplanation.Text = string.Empty;

				var selectedDictionary = this.cmbDictionaries.SelectedItem as DictionaryInfo;
				this.cmbEntries.ItemsSource = selectedDictionary.ReadAllEntries(true);
			}

			_isChangingDictionary = false;
			_dictionaryInfoChanged = false;
		}

		private void SaveCurrentChanges(DictionaryInfo currentDictionary)
		{
			if (currentDictionary != null)
			{
				// Dictionary info is saved on every call, whether or not it changed; a null
				// dictionary leaves the buffer untouched.
				currentDictionary.SaveDictionaryInfo();
				_dictionaryInfoChanged = false;

				if (_changedEntries.Count > 0)
				{
					foreach (var changedEntry in _changedEntries)
					{
						currentDictionary.UpdateDictionaryEntry(changedEntry.Entry, changedEntry.EntryExplanation);
					}
					_changedEntries.Clear();
				}
			}
		}

		/// <summary>
		/// Leaving an entry always buffers its current text, edited or not, and then loads the
		/// newly selected entry's explanation.
		/// </summary>
		private void cmbEntries_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!_isChangingDictionary)
			{
				// save the last entry first
				if (e.RemovedItems != null && e.RemovedItems.Count > 0)
				{
					_changedEntries.Add(new ChangedEntry()
					{
						Entry = (string)e.RemovedItems[0],
						EntryExplanation = this.txtEntryExplanation.Text.Trim()
					});

				}

				if (this.cmbEntries.SelectedItem != null && this.cmbDictionaries.SelectedItem != null)
				{
					var currentDictionary = this.cmbDictionaries.SelectedItem as DictionaryInfo;
					var currentEntryName = (string)this.cmbEntries.SelectedItem;

					this.txtEntryExplanation.Text = currentDictionary.ReadEntryExplanation(currentEntryName);
				}
			}
		}

		/// <summary>
		/// Saving goes through SaveCurrentChanges, so the Closing prompt that Close triggers finds
		/// nothing pending unless no dictionary was selected.
		/// </summary>
		private void _btnOK_Click(object sender, RoutedEventArgs e)
		{
			// need to handle special case when user selects some explanation, modifies it and clicks OK directly
			this.SaveCurrentEntryBeforeExit();
			if (this.cmbDictionaries.SelectedItem != null)
			{
				var currentDictionary = this.cmbDictionaries.SelectedItem as DictionaryInfo;
				this.SaveCurrentChanges(currentDictionary);
			}
			this.Close();
		}

		/// <summary>
		/// Leaves exactly one record for the selected entry, placed last. For example, buffer [A,
		/// B, A] with A selected becomes [B, A], and that last A holds the current text.
		/// </summary>
		private void SaveCurrentEntryBeforeExit()
		{
			ChangedEntry dublicatedEntry;

			// handle duplicated entry
			if (this.cmbEntries.SelectedItem != null)
			{
				var entryName = (string)this.cmbEntries.SelectedItem;
				dublicatedEntry = null;
				// Loops because cmbEntries_SelectionChanged can record the same entry several
				// times.
				while ((dublicatedEntry = _changedEntries.FirstOrDefault(c => c.Entry.Equals(entryName)))
					   != null)
				{
					_changedEntries.Remove(dublicatedEntry);
				}

				_changedEntries.Add(new ChangedEntry()
				{
					Entry = entryName,
					EntryExplanation = this.txtEntryExplanation.Text.Trim()
				});
			}
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.SaveCurrentEntryBeforeExit();
			// Close raises Closing, which decides whether to save the just-buffered entry.
			this.Close();
		}

		/// <summary>
		/// Any edit marks the info as changed, even one that restores the original text.
		/// </summary>
		private void DictionaryInfo_TextChanged(object sender, TextChangedEventArgs e)
		{
			_dictionaryInfoChanged = true;
		}

		private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_dictionaryInfoChanged = true;
		}
	}
}
