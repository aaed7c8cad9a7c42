using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Bible.Common.Actions;
using Bible.Common.Data;
using Component.BibleSections.Events;
using Component.BibleSections.Properties;
using Source.BibleData;

namespace Component.BibleSections.DockPanels
{
	/// <summary>
	/// Interaction logic for SectionList.xaml
	/// </summary>
	public partial class SectionList : IValueConverter
	{
		#region Internal events

		/// <summary>
		/// Occurs when [show bible verse].
		/// </summary>
		internal event ShowBibleVerseEventHandler ShowBibleVerse;

		#endregion

		private ListView _resultPanel;

		/// <summary>
		/// Starts signalled so the first queued refresh does not block. GetBibleSections and
		/// GetSelectedBibles reset it while they rebuild and set it again afterwards. Each waits at
		/// most 10 seconds for the other, then goes ahead anyway.
		/// </summary>
		private ManualResetEvent resetEvent = new ManualResetEvent(true);

		#region ListView creation

		/// <summary>
		/// Creates the list view.
		/// </summary>
		private void CreateListView()
		{
			try
			{
				// If any step throws, only an error message is sent, and _resultPanel may stay
				// null or lack some columns.
				_resultPanel = new ListView();
				_resultPanel.MouseDoubleClick += new MouseButtonEventHandler(_resultPanel_MouseDoubleClick);
				SectionListPanel.Children.Add(_resultPanel);
				GridView gridView = new GridView();
				gridView.Columns.Add(new GridViewColumn
				{
					Header = Properties.Resources.ColumnHeaderText,
					DisplayMemberBinding = new Binding("TextTitle")
				});
				gridView.Columns.Add(new GridViewColumn
				{
					Header = Properties.Resources.ColumnHeaderLocation,
					DisplayMemberBinding = new Binding("Location") { Converter = this }
				});
				_resultPanel.View = gridView;
				_resultPanel.GroupStyle.Add((GroupStyle)this.Resources["ListGridStyle"]);
			}
			catch (Exception)
			{
				MessengerInfoMessage.SendMessage(this, "Error creating Bible sections list", MessageType.error);
			}
		}
		#endregion

		#region Private properties

		/// <summary>
		/// Gets the bible books.
		/// </summary>
		/// <value>
		/// The bible books.
		/// </value>
		private Collection<BibleBook> BibleBooks
		{
			get
			{
				if (CurrentBible != null)
				{
					return CurrentBible.BibleBooks;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the current bible.
		/// </summary>
		/// <value>
		/// The current bible.
		/// </value>
		private BibleInfo CurrentBible { get; set; }

		#endregion

		#region Internal methods


		/// <summary>
		/// Gets the bible sections.
		/// </summary>
		internal void GetBibleSections()
		{
			// Queued at background priority, so it runs after pending higher-priority dispatcher
			// work such as input and layout.
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
				{
					if (SelectedBibles.SelectedItem != null)
					{
						resetEvent.WaitOne(10000);
						resetEvent.Reset();
						CurrentBible = SelectedBibles.SelectedItem as BibleInfo;
						Collection<VerseText> sections = CurrentBible.GetTextPartsByType(TextPartType.MidTextTitle);
						CollectionView cv = CollectionViewSource.GetDefaultView(sections) as CollectionView;
						_resultPanel.ItemsSource = cv;
						if (cv != null)
						{
							// Groups appear in the order their first item is met, so sorting by
							// Location also orders the book groups.
							cv.SortDescriptions.Add(new SortDescription("Location", ListSortDirection.Ascending));
							// The group key is the int book number. Passing this as converter
							// names each group with the book's full name, which the header
							// template shows through Name.
							cv.GroupDescriptions.Add(new PropertyGroupDescription("Location.Book", this));
						}
						resetEvent.Set();
					}
				}));
		}

		#endregion

		#region Converter

		/// <summary>
		/// Serves two callers: VerseNumber values from the Location column and int book numbers
		/// from the grouping. Any other value gives an empty string.
		/// </summary>
		public object Convert(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			string result = string.Empty;
			if (value is VerseNumber)
			{
				VerseNumber vn = value as VerseNumber;
				if (vn != null)
				{
					result = vn.ToString(true);
				}
			}
			else if(value is int)
			{
				var bookIndex =(int) value;
				BibleBook book = BibleBooks == null ? null : BibleBooks.FirstOrDefault(b => b.Code != null && b.Code.Book == bookIndex);
				if(book != null)
				{
					// The book is found by its number, since a translation may lack some books.
					result = book.FullName;
				}
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			// Used one-way only; nothing is converted back.
			return null;
		}

		#endregion

		#region UI Events

		/// <summary>
		/// Handles the MouseDoubleClick event of the _resultPanel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void _resultPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (_resultPanel.SelectedItem != null)
			{
				VerseText verseText = _resultPanel.SelectedItem as VerseText;
				if (verseText != null)
				{
					if (ShowBibleVerse != null && BibleBooks.Count > 0)
					{
						// The section's own book, found by its number rather than by its place in the list.
						BibleBook book = BibleBooks.FirstOrDefault(b => b.Code != null && b.Code.Book == verseText.Location.Book);
						ShowBibleVerse(this, new ShowBibleVerseEventArgs(book, verseText, CurrentBible, null));

					}
				}
			}
		}

		#endregion

		#region Events implementation
		private void SelectedBibles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			GetBibleSections();
		}

		internal void SettingsBucketBucket_SettingsBucketChanged(object sender,
			SettingsBucketChangedEvantArgs e)
		{
			// A changed chapter/verse separator only rebuilds the sections, so the references are
			// formatted again.
			if (e.Key == "SelectedBibles")
			{
				GetSelectedBibles();
			}
			if (e.Key == "ChapterVerseSeparator")
			{
				GetBibleSections();
			}
		}
		#endregion

		#region Internal methods


		/// <summary>
		///     Does the get selected bible.
		/// </summary>
		internal void GetSelectedBibles()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				try
				{
					resetEvent.WaitOne(10000);
					resetEvent.Reset();
					// Cleared first so no earlier bible list stays in place when the new list is
					// null or empty.
					SelectedBibles.ItemsSource = null;
					Collection<BibleInfo> bibles = BibleInfo.GetSelectedBibles();
					if (bibles != null && bibles.Count > 0)
					{
						SelectedBibles.ItemsSource = bibles;
					}
					else
					{
						// With no bibles, the section list is emptied as well.
						_resultPanel.ItemsSource = null;
					}
				}
				finally
				{
					// Set in finally so an exception while loading does not make the next refresh
					// wait the full 10 seconds.
					resetEvent.Set();
				}
			}));
		}

		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="SectionList"/> class.
		/// </summary>
		public SectionList()
		{
			InitializeComponent();
			// The list view is built before subscribing and loading, because both of those paths
			// set _resultPanel.ItemsSource.
			CreateListView();
			SettingsBucket.DataBucket.SettingsBucketChanged += SettingsBucketBucket_SettingsBucketChanged;
			GetSelectedBibles();
		}
		#endregion
	}
}
