/*
 * Shows the current bible's books as a tree of chapter nodes bound to BibleNodes, laid out in one
 * of three ways: a flat list, testament or bible-defined groups, or a custom layout from the
 * ExplorerConfiguration. Setting CurrentBible, calling SetExplorerConfiguration, picking a menu
 * item or closing the layout editor with OK all rebuild the tree through
 * ShowBibleBooksWithConfiguredGroupping. That method queues the work on the dispatcher and uses a
 * ManualResetEvent to hold back a new rebuild while one is running. Double-clicking a chapter
 * raises ShowBibleItem, and SelectNode expands the tree to a given chapter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bible.Common;
using Component.BibleManager.Commands;
using Component.BibleManager.Data;
using Component.BibleManager.Events;
using Component.BibleManager.Forms;
using Component.BibleManager.Properties;
using Source.BibleData;

namespace Component.BibleManager.DockPanel
{
    /// <summary>
    /// Interaction logic for BibleBooksExplorer.xaml
    /// </summary>
    public partial class BibleBooksExplorer
    {
        /// <summary>
        /// Stays null until SetExplorerConfiguration runs. Custom groups, the group menu and the
        /// layout editor all check it before use.
        /// </summary>
        private ExplorerConfiguration _explorerConfiguration;

        /// <summary>
        /// Raised only for a double-clicked chapter node, carrying its book and chapter
        /// VerseNumber.
        /// </summary>
        public event ShowBibleBooksEventHandler ShowBibleItem;

        /// <summary>
        /// This same instance is the tree's ItemsSource. Rebuilds clear and refill it rather than
        /// replacing it, so the binding stays intact.
        /// </summary>
        private ObservableCollection<BibleNode> BibleNodes { get; set; }

        /// <summary>
        /// Returns null while no bible is set. Every builder checks this before adding books.
        /// </summary>
        private Collection<BibleBook> BibleBooks
        {
            get
            {
                if (_currentBible != null)
                {
                    return _currentBible.BibleBooks;
                }

                return null;
            }
        }

        private BibleInfo _currentBible;
        /// <summary>
        /// Assigning a bible rebuilds the tree with the configured grouping. With no configuration
        /// it passes "", which the switch treats as the flat view.
        /// </summary>
        internal BibleInfo CurrentBible
        {
            get
            {
                return _currentBible;
            }
            set
            {
                _currentBible = value;

                if (_explorerConfiguration != null)
                {
                    ShowBibleBooksWithConfiguredGroupping(_explorerConfiguration.GroupNameToShow);
                }
                else
                {
                    ShowBibleBooksWithConfiguredGroupping("");
                }
            }
        }

        /// <summary>
        /// Created signaled. A rebuild resets it while it runs and sets it again when it finishes,
        /// so callers of ShowBibleBooksWithConfiguredGroupping can wait for the previous build.
        /// </summary>
        System.Threading.ManualResetEvent _bookShowingThread = new ManualResetEvent(true);

        /// <summary>
        /// Stored as Tags on the two built-in menu items. CheckMenuItemForGroupName compares those
        /// Tags with the requested group name.
        /// </summary>
        private const string NOGROUPS = "NOGROUPS";
        private const string DEFAULTGROUPS = "DEFAULTGROUPS";

        /// <summary>
        /// One image per node kind, shared by every section, book and chapter node.
        /// </summary>
        private BitmapImage _bibleSection;
        private BitmapImage _bibleBook;
        private BitmapImage _bibleChapter;

        public BibleBooksExplorer()
        {
            InitializeComponent();

            _btnMenuHideGroups.Tag = NOGROUPS;
            _btnMenuDefaultGroups.Tag = DEFAULTGROUPS;

            BibleNodes = new ObservableCollection<BibleNode>();

            _tvBibleBooks.ItemsSource = BibleNodes;

            _bibleSection = CommonFunctions.GetImage(Properties.Resources.Folder16);
            _bibleBook = CommonFunctions.GetImage(Properties.Resources.Book16);
            _bibleChapter = CommonFunctions.GetImage(Properties.Resources.Text16);
        }

        #region Additional functions
        /// <summary>
        /// The work runs on the dispatcher, so callers need not be on the UI thread. A null verse
        /// does nothing.
        /// </summary>
        internal void SelectNode(VerseNumber verseNumber)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (verseNumber != null)
                {
                    ExpandParentItems(verseNumber, _tvBibleBooks.ItemsSource as IEnumerable<BibleNode>);

                    _tvBibleBooks.BringIntoView();
                }
            }));
        }

        /// <summary>
        /// Searches depth-first and stops at the first node whose VerseCode IsTheSameChapter
        /// accepts, selecting and expanding it. As the true result comes back up the recursion,
        /// each ancestor is expanded too. For example, with a match at group &gt; book &gt; chapter
        /// 3, the chapter node is selected and expanded, then the book node and the group node are
        /// expanded.
        /// </summary>
        private bool ExpandParentItems(VerseNumber node, IEnumerable<BibleNode> currentCollectiBranch)
        {
            if (node != null && currentCollectiBranch != null)
            {
                foreach (BibleNode treeItem in currentCollectiBranch)
                {
                    if (node.IsTheSameChapter(treeItem.VerseCode))
                    {
                        treeItem.IsSelected = true;
                        treeItem.IsExpanded = true;
                        return true;
                    }

                    if (ExpandParentItems(node, treeItem.Children))
                    {
                        treeItem.IsExpanded = true;
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// ExpandAllTreeViewItems opens only the descendants, so each root node is expanded
        /// separately afterwards.
        /// </summary>
        private void _btnOpenAll_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < _tvBibleBooks.Items.Count; i++)
            {
                BibleNode tvi = _tvBibleBooks.Items[i] as BibleNode;
                if (tvi != null)
                {
                    ExpandAllTreeViewItems(tvi, true);
                    tvi.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Mirrors the open-all handler: collapses every descendant and then each root node.
        /// </summary>
        private void _btnCloseAll_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < _tvBibleBooks.Items.Count; i++)
            {
                BibleNode tvi = _tvBibleBooks.Items[i] as BibleNode;
                if (tvi != null)
                {
                    ExpandAllTreeViewItems(tvi, false);
                    tvi.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Only nodes whose VerseCode is a chapter raise the event. The book is found by book
        /// number, and FirstOrDefault yields null when no book matches.
        /// </summary>
        private void _tvBibleBooks_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ShowBibleItem != null && _tvBibleBooks.SelectedItem != null)
            {
                BibleNode selectedNode = _tvBibleBooks.SelectedItem as BibleNode;
                if (selectedNode != null && selectedNode.VerseCode != null && selectedNode.VerseCode.IsChapter() && ShowBibleItem != null)
                {
                    var book = BibleBooks.FirstOrDefault(b => b.Code.Book.Value == selectedNode.VerseCode.Book.Value);
                    ShowBibleItem(this, new ShowBibleBooksEventArgs(book, selectedNode.VerseCode));
                }
            }
        }

        /// <summary>
        /// Waits up to 10 seconds for a running rebuild. The result of WaitOne is ignored, so after
        /// a timeout the new rebuild is queued anyway.
        /// </summary>
        private void ShowBibleBooksWithConfiguredGroupping(string groupName)
        {
            _bookShowingThread.WaitOne(10000);

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate ()
            {
                try
                {
                    // Cleared while the tree is built. The finally block sets it again, so an
                    // exception still releases waiting callers.
                    _bookShowingThread.Reset();

                    switch (groupName)
                    {
                        case null:
                        case "":
                        case NOGROUPS:
                            ShowBibleBooksNoGrouping();
                            CheckMenuItemForGroupName(NOGROUPS);
                            break;
                        case DEFAULTGROUPS:
                            AddGrouppedNodes();
                            CheckMenuItemForGroupName(DEFAULTGROUPS);
                            break;
                        // A custom name must match a configured GroupName exactly. If none
                        // matches, the flat view is shown and checked instead. With no
                        // configuration, or with an empty group list, nothing is rebuilt and the
                        // current nodes stay.
                        default:
                            if (_explorerConfiguration != null && _explorerConfiguration.BibleManagerGroups.Count > 0)
                            {
                                CustomGroupInformation groupInformation = _explorerConfiguration.BibleManagerGroups.FirstOrDefault(g => g.GroupName.Equals(groupName));
                                if (groupInformation == null)
                                {
                                    ShowBibleBooksNoGrouping();
                                    CheckMenuItemForGroupName(NOGROUPS);
                                }
                                else
                                {
                                    BibleNodes.Clear();
                                    
                                    AddGroupsAndItems(groupInformation.BibleManagerGroups, BibleNodes);

                                    CheckMenuItemForGroupName(groupName);
                                }
                            }
                            break;
                    }

                    // With an empty tree, the open-all and close-all buttons have nothing to act
                    // on, so they are disabled.
                    if (BibleNodes.Count == 0)
                    {
                        _btnCloseAll.IsEnabled = false;
                        _btnOpenAll.IsEnabled = false;
                    }
                    else
                    {
                        _btnCloseAll.IsEnabled = true;
                        _btnOpenAll.IsEnabled = true;
                    }
                }
                finally
                {
                    _bookShowingThread.Set();
                }
            }));
        }

        /// <summary>
        /// One book node per book, in the bible's own order, with no folders.
        /// </summary>
        private void ShowBibleBooksNoGrouping()
        {
            BibleNodes.Clear();

            if (BibleBooks != null)
            {
                foreach (BibleBook bibleBook in BibleBooks)
                {
                    AddBookToNode(BibleNodes, bibleBook, bibleBook.ChapterCount);
                }
            }
        }

        /// <summary>
        /// Builds the built-in grouping. A book whose GroupTypeName is empty lands in no folder.
        /// </summary>
        private void AddGrouppedNodes()
        {
            BibleNodes.Clear();

            if (BibleBooks != null)
            {
                // When the bible defines groups, each group becomes a folder of the books whose
                // GroupTypeName equals its TypeName. Folders left empty are not added.
                if (_currentBible.BibleBookGroups != null && _currentBible.BibleBookGroups.Count > 0)
                {
                    // Using new group type grouping
                    foreach (BibleBookGroup group in _currentBible.BibleBookGroups)
                    {
                        BibleNode folderSection = new BibleNode(null, group.Name, _bibleSection);
                        var filteredBooks = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName) 
                                                                && b.GroupTypeName.Equals(group.TypeName));

                        foreach (BibleBook book in filteredBooks)
                        {
                            AddBookToNode(folderSection.Children, book, book.ChapterCount);
                        }

                        // If there are any items in the group then we add it to the tree
                        if(folderSection.Children != null && folderSection.Children.Count > 0)
                        {
                            BibleNodes.Add(folderSection);
                        }
                    }
                }
                else 
                {
                    // using old group type without group definitings
                    if (!string.IsNullOrEmpty(_currentBible.OldTestamentName))
                    {
                        BibleNode folderSection = new BibleNode(null, _currentBible.OldTestamentName, _bibleSection);
                        BibleNodes.Add(folderSection);

                        var filteredBooks = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName) 
                                                                && b.GroupTypeName.Equals(BibleBookGroup.OldTestamentGroupTypeName));

                        foreach (BibleBook book in filteredBooks)
                        {
                            AddBookToNode(folderSection.Children, book, book.ChapterCount);
                        }
                    }

                    if (!string.IsNullOrEmpty(_currentBible.NewTestamentName))
                    {
                        BibleNode folderSection = new BibleNode(null, _currentBible.NewTestamentName, _bibleSection);
                        BibleNodes.Add(folderSection);

                        var filteredBooks = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName)
                                                                && b.GroupTypeName.Equals(BibleBookGroup.NewTestamentGroupTypeName));

                        foreach (BibleBook book in filteredBooks)
                        {
                            AddBookToNode(folderSection.Children, book, book.ChapterCount);
                        }
                    }

                    if (!string.IsNullOrEmpty(_currentBible.ApocryphaName))
                    {
                        BibleNode folderSection = new BibleNode(null, _currentBible.ApocryphaName, _bibleSection);
                        BibleNodes.Add(folderSection);
                        var filteredBooks = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName)
                                                                && b.GroupTypeName.Equals(BibleBookGroup.ApocryphaGroupTypeName));
                        foreach (BibleBook book in filteredBooks)
                        {
                            AddBookToNode(folderSection.Children, book, book.ChapterCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks every menu item and checks the ones whose Tag equals groupName, skipping
        /// separators and other non-MenuItem entries. When an item matches, the name is stored in
        /// the configuration as the grouping to show next time.
        /// </summary>
        private void CheckMenuItemForGroupName(string groupName)
        {
            foreach (var item in _groupSelectContextMenu.Items)
            {
                // Make the cast into a menu item
                MenuItem mi = item as MenuItem;
                if (mi != null)
                {
                    mi.IsChecked = false;
                    if ((mi.Tag != null) && (mi.Tag.Equals(groupName)))
                    {
                        mi.IsChecked = true;

                        if (_explorerConfiguration != null)
                        {
                            _explorerConfiguration.GroupNameToShow = groupName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a book node with one child per chapter, numbered 1 to chapterCount, each with a
        /// chapter-only VerseNumber (verse null). For example, chapterCount 3 gives labels
        /// "&lt;ChapterName&gt; 1" to "&lt;ChapterName&gt; 3". A book with zero chapters is not
        /// added.
        /// </summary>
        private void AddBookToNode(ObservableCollection<BibleNode> groupNodes, BibleBook bibleBook, int chapterCount)
        {
            BibleNode bibleBookNode = new BibleNode(bibleBook, _bibleBook);

            for (var i = 0; i < chapterCount; i++)
            {
                VerseNumber verseCodeChapter = new VerseNumber(bibleBook.Code.Book, i + 1, null);

                BibleNode bibleChapterNode;
                // Book code 19 uses the bible's PsalmName label instead of ChapterName.
                if (bibleBook.Code.Book == 19)
                {
                    bibleChapterNode = new BibleNode(verseCodeChapter, string.Format("{0} {1}", bibleBook.Bible.PsalmName, i + 1), _bibleChapter);
                }
                else
                {
                    bibleChapterNode = new BibleNode(verseCodeChapter, string.Format("{0} {1}", bibleBook.Bible.ChapterName, i + 1), _bibleChapter);
                }

                bibleBookNode.Children.Add(bibleChapterNode);
            }

            if(bibleBookNode.Children.Count > 0)
            {
                groupNodes.Add(bibleBookNode);
            }
        }

        /// <summary>
        /// Walks a custom layout recursively. A Group item becomes a folder that is kept only if
        /// something was added under it, so empty nested folders are dropped from the bottom up. A
        /// BibleBook item is matched when the book's Code.ToString() equals Value, and an unmatched
        /// book is skipped. Chapter items add nothing.
        /// </summary>
        private void AddGroupsAndItems(Collection<Group> groups, ObservableCollection<BibleNode> treeNodeCollection)
        {
            if (BibleBooks != null)
            {
                foreach (var group in groups)
                {
                    switch (group.GroupItemType)
                    {
                        case GroupItemType.Group:
                            BibleNode folderSection = new BibleNode(null, GetNameForParameter(group.Value), _bibleSection);
                            AddGroupsAndItems(group.SubItems, folderSection.Children);
                            if (folderSection.Children.Count > 0)
                            {
                                treeNodeCollection.Add(folderSection);
                            }
                            break;
                        case GroupItemType.BibleBook:
                            BibleBook book = BibleBooks.FirstOrDefault(b => b.Code.ToString().Equals(group.Value));
                            if (book != null)
                            {
                                AddBookToNode(treeNodeCollection, book, book.ChapterCount);
                            }
                            break;
                        case GroupItemType.Chapter:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches case-insensitively, so "$nt" returns the bible's NewTestamentName. Any other
        /// value is used as the folder name unchanged.
        /// </summary>
        private string GetNameForParameter(string param)
        {
            switch (param.ToUpper())
            {
                case "$OT":
                    return _currentBible.OldTestamentName;
                case "$NT":
                    return _currentBible.NewTestamentName;
                case "$AP":
                    return _currentBible.ApocryphaName;
            }

            return param;
        }

        /// <summary>
        /// Rebuilds the dynamic part of the group menu each time it opens. The loop runs backwards
        /// so removals don't shift the indices still to be removed.
        /// </summary>
        private void _btnShowGroups_Click(object sender, RoutedEventArgs e)
        {
            int startIndex = _groupSelectContextMenu.Items.Count;

            // Removes indices 2 to Count-3, keeping the first two and the last two static items.
            // For example, with 7 items it removes 4, 3 and 2, leaving 4, and with 4 items it
            // removes nothing.
            for (int i = startIndex - 3; i >= 2; i--)
            {
                _groupSelectContextMenu.Items.RemoveAt(i);
            }

            var cultureName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            var bookGroups = _explorerConfiguration == null ? null : _explorerConfiguration.BibleManagerGroups.Where(g => string.IsNullOrEmpty(g.LanguageFilter) || g.LanguageFilter.Equals(cultureName));

            // Count() enumerates the culture filter. The matching layouts are inserted from index
            // 2, after a new separator, each tagged with its GroupName and checked if it is the
            // grouping being shown.
            if (bookGroups != null && bookGroups.Count() > 0)
            {
                int offset = 2;
                Separator sep = new Separator();
                _groupSelectContextMenu.Items.Insert(offset, sep);
                offset++;

                MenuItem mi;
                foreach (CustomGroupInformation group in bookGroups)
                {
                    mi = new MenuItem();
                    mi.Header = group.GroupName;
                    mi.Tag = group.GroupName;
                    mi.IsChecked = group.GroupName.Equals(_explorerConfiguration.GroupNameToShow);
                    mi.Click += GroupSelection_Click;

                    _groupSelectContextMenu.Items.Insert(offset, mi);
                    offset++;
                }
            }

            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = sender as Button;
            (sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Scrolls the selected tree item into view.
        /// </summary>
        private void _tvBibleBooks_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            if (tvi != null)
            {
                tvi.BringIntoView();
            }
        }

        /// <summary>
        /// The Tag holds the chosen grouping's name. Clicks are ignored while no configuration is
        /// set.
        /// </summary>
        private void GroupSelection_Click(object sender, RoutedEventArgs e)
        {
            Control cont = sender as Control;
            if (_explorerConfiguration != null && cont.Tag is string)
            {
                ShowBibleBooksWithConfiguredGroupping(cont.Tag as string);
            }
        }

        /// <summary>
        /// The editor gets the configuration's group collection and the current bible. Only an OK
        /// result, true with a value, triggers a rebuild with the grouping currently configured.
        /// </summary>
        private void EditBookLayout_Click(object sender, RoutedEventArgs e)
        {
            if (_explorerConfiguration == null)
            {
                return;
            }

            BookLayoutEditor blEditor = new BookLayoutEditor();
            blEditor.Owner = Window.GetWindow(this);
            blEditor.CustomGroups = _explorerConfiguration.BibleManagerGroups;
            blEditor.Bible = _currentBible;

            var res = blEditor.ShowDialog();
            if (res.GetValueOrDefault() && res.HasValue)
            {
                ShowBibleBooksWithConfiguredGroupping(_explorerConfiguration.GroupNameToShow);
            }
        }

        /// <summary>
        /// Both fields are set directly instead of through the CurrentBible setter, so only one
        /// rebuild is queued, using the configured grouping name.
        /// </summary>
        internal void SetExplorerConfiguration(ExplorerConfiguration explorerConfiguration, BibleInfo bibleInfo)
        {
            _explorerConfiguration = explorerConfiguration;
            _currentBible = bibleInfo;

            ShowBibleBooksWithConfiguredGroupping(explorerConfiguration.GroupNameToShow);
        }

        /// <summary>
        /// Recurses depth-first and sets IsExpanded on every descendant, but not on the node passed
        /// in.
        /// </summary>
        private void ExpandAllTreeViewItems(BibleNode treeViewItem, bool expand)
        {
            for (var i = 0; i < treeViewItem.Children.Count; i++)
            {
                var childItem = treeViewItem.Children[i];
                ExpandAllTreeViewItems(childItem, expand);
                childItem.IsExpanded = expand;
            }
        }
    }
}
