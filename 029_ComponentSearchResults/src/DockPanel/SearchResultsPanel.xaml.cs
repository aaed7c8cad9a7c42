/*
 * Shows search results in a tab control, where each tab holds a ListView for one result page, and
 * lets the user open a hit as a document. PanelCount and AdjustPanelCount grow or shrink the tab
 * list at its end. ShowSearchResults is queued on the dispatcher, fills the tab for
 * e.PageToDisplayOn with a sorted, grouped GridView, and keeps the SearchResult in the list's Tag.
 * Double-click and the context menu's Open item both go through OpenSelectedItem, which reads that
 * Tag for the highlighting pattern. The context menu is rebuilt on each opening with commands
 * other modules supply.
 */
namespace Component.SearchResults.DockPanel
{
	using Bible.Common;
	using Bible.Common.Actions;
	using Bible.Controls;
	using Source.BibleData;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Threading;

	/// <summary>
	/// Interaction logic for SearchResultsPanel.xaml
	/// </summary>
	public partial class SearchResultsPanel : UserControl, IValueConverter
    {
        #region Public properties
        public int PanelCount
        {
            get { return _panelCount; }
            // The setter resizes the tabs at once. Storing the current count again changes
            // nothing, because AdjustPanelCount acts only on a difference.
            set
            {
                _panelCount = value;
                AdjustPanelCount(_panelCount);
            }
        }
        #endregion

		#region Private variable and constant declarations
		private int _panelCount = 1;
		#endregion

		#region Constructors
		public SearchResultsPanel()
		{
			InitializeComponent();
			// Builds the first tab, so page 1 results have a target before ComponentProxy applies
			// the configured count.
			AdjustPanelCount(_panelCount);
			// we use our own name for the document group so to be able to filter it out when we are looking for documents that is open
			Name = Properties.Resources.ComponentName.Replace(" ", "_");
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// An identity converter used by the location column binding. ConvertBack returns null, so
		/// nothing is written back.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
		#endregion

		#region Public functions
		internal void ShowSearchResults(SearchResultsEventArgs e)
		{
			// Queued at Background priority on the panel's Dispatcher, so the caller returns at
			// once and all UI work runs on the control's thread.
			Dispatcher.BeginInvoke(DispatcherPriority.Background,
			new Action(
			delegate
			{
				// An out-of-range PageToDisplayOn makes the Items indexer throw, and the catch
				// turns that into an error message. For example, page 3 fails while only two tabs
				// exist, and so does page 0.
				try
				{
					// Panel numbers count from 1 (the host and BaseSearchControl), tabs from 0.
					(_tabResults.Items[e.PageToDisplayOn - 1] as TabItem).Header = e.Phrase;
					ListView searchResults = (_tabResults.Items[e.PageToDisplayOn - 1] as TabItem).Content as ListView;
					// Recycling virtualization avoids building a container for every row of a long
					// result list.
					searchResults.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, true);
					searchResults.SetValue(VirtualizingStackPanel.VirtualizationModeProperty, VirtualizationMode.Recycling);
					Bible.Common.Actions.SearchResult searchResult = e.SearchResults;
					if (searchResult != null)
					{
						// Each delivery replaces the list's view with a new two-column GridView.
						// The location column goes through this converter, and the text column
						// comes from ShortTextInfo.
						GridView newView = new GridView();
						newView.Columns.Add(new GridViewColumn() { Header = Properties.Resources.ColumnHeaderLocation, DisplayMemberBinding = new Binding("LocationDescription") { Converter = this } });
						newView.Columns.Add(new GridViewColumn() { Header = Properties.Resources.ColumnHeaderText, DisplayMemberBinding = new Binding("ShortTextInfo") });
						searchResults.View = newView;
						searchResults.GroupStyle.Add(Resources["ListGridStyle"] as GroupStyle);

						// Sorting and grouping are set on the collection's default view, which is
						// the ItemsSource. Rows therefore appear under GroupName headers, ordered
						// by ResultLocation.
						CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(searchResult.SearchResults);
						searchResults.ItemsSource = view;
						// Save the result so the selected text can be marked for the open document when opening a element
						searchResults.Tag = searchResult;
						view.SortDescriptions.Add(new SortDescription("ResultLocation", ListSortDirection.Ascending));
						view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
						MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.DebugMessageSearchResults, e.Phrase, searchResult.SearchResults.Count), MessageType.info);
					}
					else
					{
						// When SearchResults is null, the tab keeps its new header and its
						// previous rows, and an error naming the phrase and page is sent.
						MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.DebugMessageNotAbleToHandleSearchResults, Properties.Resources.ComponentName, e.Phrase, e.PageToDisplayOn), MessageType.error);
					}
				}
				catch (Exception ex)
				{
					MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.DebugMessageErrorDisplayingSearchResults, e.Phrase, ex.Message), MessageType.error);
				}
			}
			));
		}

		/// <summary>
		/// Makes sure we have the number of need panels
		/// </summary>
		/// <param name="newCount">The new count of panels that we need.</param>
		public void AdjustPanelCount(int newCount)
		{
			// Tabs are only appended or removed at the end, so existing tabs keep their indices
			// and contents. Going from 2 to 4 adds tabs headed 3 and 4; going from 4 to 1 removes
			// the last three.
			if (_tabResults.Items.Count < newCount)
			{
				int panelToCreate = newCount - _tabResults.Items.Count;
				for (int panelCounter = 0; panelCounter < panelToCreate; panelCounter++)
				{
					TabItem searchResultsPanel = new TabItem()
					{
						Header = string.Format(Properties.Resources.SearchResultsPanelHeader, (_tabResults.Items.Count + 1))
					};
					searchResultsPanel.Height = double.NaN;
					searchResultsPanel.Width = double.NaN;

					FrameworkElementFactory virtualizingStackPanelFactory = new FrameworkElementFactory(typeof(VirtualizingStackPanel));

					// Now set the Panel as the VisualTree 
					ListView searchResults = new ListView()
					{
						ItemsPanel = new ItemsPanelTemplate(virtualizingStackPanelFactory)
					};

					searchResults.Height = double.NaN;
					searchResults.Width = double.NaN;
					searchResults.MouseDoubleClick += newSearchResult_MouseDoubleClick;
					searchResults.ContextMenuOpening += newSearchResult_ContextMenuOpening;

					// The Open item is entry 0 of the menu. The context-menu handler keeps that
					// entry and drops everything after it.
					ContextMenu contextMenu = new ContextMenu();
					MenuItem openMenuItem = new MenuItem();
					openMenuItem.Header = Properties.Resources.MenuHeaderOpenText;
					openMenuItem.Icon = new AutoGreyableImage()
					{
                        Source = CommonFunctions.GetImage(Properties.Resources.Open16)
					};
					openMenuItem.Click += openMenuItem_Click;
					contextMenu.Items.Add(openMenuItem);
					searchResults.ContextMenu = contextMenu;

					searchResultsPanel.Content = searchResults;
					_tabResults.Items.Add(searchResultsPanel);
				}
			}
			else if (_tabResults.Items.Count > newCount)
			{
				int tabsToRemove = _tabResults.Items.Count - newCount;
				for (int removeCounter = 0; removeCounter < tabsToRemove; removeCounter++)
				{
					_tabResults.Items.RemoveAt(_tabResults.Items.Count - 1);
				}
			}
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Open the selected item
		/// </summary>
		/// <param name="sender"></param>
		private void OpenSelectedItem(object sender)
		{
			// Does nothing unless the argument is a ListView with a SearchResultItem selected and
			// some receiver exists for open-document messages.
			ListView displayedSearchResults = sender as ListView;
			if (displayedSearchResults != null)
			{
				SearchResultItem selectedItem = displayedSearchResults.SelectedItem as SearchResultItem;
				Bible.Common.Actions.SearchResult searchResult = displayedSearchResults.Tag as Bible.Common.Actions.SearchResult;
				if (selectedItem != null && MessengerOpenDocument.MessageReceiverExist)
				{
					// The pattern from the SearchResult kept in Tag lets the opened document
					// highlight the found words. It stays null if the Tag holds no result.
					string regEx = null;
					if (searchResult != null)
					{
						regEx = searchResult.RegExSelectFoundWords;
					}

					MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.OpenFormattedText, selectedItem.LocationDescription), MessageType.info);
					switch (selectedItem.ItemType)
					{
						// A Bible hit opens with a one-verse range built from ResultLocation cast
						// to VerseNumber. Every other type opens as a plain document.
						case DocumentType.Bible:
						// Open document and highligt found text
						VerseRangeCollection ranges = new VerseRangeCollection();
						ranges.Add(new VerseRange((VerseNumber)selectedItem.ResultLocation));
						MessengerOpenDocument.Open(this, new OpenBibleDocumentEventArgs(selectedItem.ResultLocation, Properties.Resources.ComponentName, DocumentType.Bible, selectedItem.LocationDescription, CommonFunctions.GetImage(Properties.Resources.Search_Folder16), null, ranges, regEx));
							break;
						case DocumentType.Comment:
						case DocumentType.Other:
						default:
							// Open document and highligt found text
							MessengerOpenDocument.Open(this, new OpenDocumentEventArgs(selectedItem.ResultLocation, Properties.Resources.ComponentName, selectedItem.ItemType, selectedItem.LocationDescription, CommonFunctions.GetImage(Properties.Resources.Search_Folder16), null, true, regEx));
							break;
					}
				}
			}
		}

		void openMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The sender is the menu item; the list is the menu's placement target.
			OpenSelectedItem(((sender as MenuItem).Parent as ContextMenu).PlacementTarget);
		}

		void newSearchResult_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// The menu is rebuilt each time it opens: entry 0 stays, the previous extensions are
			// removed, and new ones are requested.
			ListView view = sender as ListView;
			if (view != null)
			{
				// We are using the same context menu all the time so create a context menu
				if (view.ContextMenu == null)
				{
					view.ContextMenu = new ContextMenu();
				}

				// Remove old menu extensions
				while ( view.ContextMenu.Items.Count > 1 )
				{
					view.ContextMenu.Items.RemoveAt(view.ContextMenu.Items.Count - 1);
				}

				// For the moment we only handle one row at the time
				ExtendCommandEventArgs extendAaEvent = null;
				// Extensions are requested only for a single selected row. The event goes out
				// under the key "SearchResults", and any ExtensionCommands set on it are then read
				// back.
				if ( view.SelectedItems.Count == 1 )
				{
					SearchResultItem selectedRow = view.SelectedItem as SearchResultItem;
					extendAaEvent = new ExtendCommandEventArgs(selectedRow.ResultLocation, selectedRow.LocationDescription, selectedRow.ShortTextInfo, selectedRow.ItemType, selectedRow.Language, selectedRow.SourceDocument, CommandToExtendType.Menu);
					MessengerExtendCommand.SendExtendCommand("SearchResults", extendAaEvent);
				}

				// Use the extended menu items as provided
				if (extendAaEvent != null && extendAaEvent.ExtensionCommands != null)
				{
					foreach (Collection<object> extensions in extendAaEvent.ExtensionCommands)
					{
						// A separator comes before each extension group whenever the menu already
						// has items, giving for example: Open, separator, group A, separator,
						// group B.
						Separator itemSeparator = new Separator();
						if (view.ContextMenu.Items.Count > 0)
						{
							view.ContextMenu.Items.Add(itemSeparator);
						}
						foreach (object menuItem in extensions)
						{
							view.ContextMenu.Items.Add(menuItem);
						}
					}
				}
			}
		}

		void newSearchResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			OpenSelectedItem(sender);
		}
		#endregion
	}
}
