/*
 * Shows bookmark groups and their bookmarks in a tree, and lets the user add, edit and remove
 * groups and bookmarks through modal dialogs. Groups are loaded, and the control subscribes to the
 * extend-command messenger, in a background dispatcher call after construction. When the messenger
 * asks for menu extensions for a document of a bookmarkable type, the control stores that request
 * and returns a submenu with one entry per group. Clicking an entry builds a Bookmark from the
 * stored request and opens the editor to add it to that group. Changes are saved through methods
 * on BookmarkGroup and Bookmark, and successful group creates and removes also update the tree's
 * collection; OpenBookmark is raised for a selected bookmark on double click or the open button.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bible.Common;
using Bible.Common.Actions;
using Component.Bookmarks.Controls;
using Component.Bookmarks.Data;
using Component.Bookmarks.Events;
using Component.Bookmarks.Properties;
using Source.BookData;
using Source.BibleData;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Bible.Controls;

namespace Component.Bookmarks.DockPanels
{
    /// <summary>
    /// Interaction logic for BookmarksControlWPF.xaml
    /// </summary>
    public partial class BookmarksControlWPF : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised only by OpenSelectedItem, carrying the selected Bookmark; nothing is raised while
        /// no handler is attached.
        /// </summary>
        internal event OpenBookmarkEventHandler OpenBookmark;
        /// <summary>
        /// Overwritten by every menu request of an accepted document type, so menuItem_Click builds
        /// its bookmark from the most recent such request.
        /// </summary>
        private ExtendCommandEventArgs _documentToBeBookmarked;
        /// <summary>
        /// Set in the deferred load to the same collection that becomes the tree's ItemsSource; the
        /// other handlers reach it by casting ItemsSource rather than through this field.
        /// </summary>
        private ObservableCollection<BookmarkGroup> _bookmarkGroups;

        internal BookmarksControlWPF()
        {
            InitializeComponent();

            this.KeyUp += new KeyEventHandler(BookmarksControlWPF_KeyUp);

            // Until this background-priority callback runs, ItemsSource is null and no menu
            // requests are handled, so no bookmark submenu is offered in that window.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
              {
                  _bookmarkGroups = BookmarkGroup.GetBookmarkGroups();
                  _treeBookmarks.ItemsSource = _bookmarkGroups;

                  // Subscribed after ItemsSource is assigned, so the Results handler finds the
                  // group collection set when it first runs.
                  MessengerExtendCommand.Results += new ExtendCommandEventHandler(MessengerExtendCommand_Results);
              }));
        }

        /// <summary>
        /// The Delete key acts on the selection the same way as the remove buttons: a group is
        /// tried first, and the return stops a group from also being treated as a bookmark.
        /// </summary>
        private void BookmarksControlWPF_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key== Key.Delete)
            {
                if (_treeBookmarks.SelectedItem != null)
                {
                    BookmarkGroup groupNode= _treeBookmarks.SelectedItem as BookmarkGroup;

                    if(groupNode!= null)
                    {
                        // The group is removed from storage first and then from the bound
                        // collection, so the tree drops it only after the remove call returns
                        // without throwing.
                        groupNode.RemoveBookamrkGroup();
                        ((ObservableCollection<BookmarkGroup>)_treeBookmarks.ItemsSource).Remove(groupNode);
                        return;
                    }

                    Bookmark itemNode = _treeBookmarks.SelectedItem as Bookmark;

                    if (itemNode != null)
                    {
                        // A bookmark is removed only through its own RemoveBookamrk call; this
                        // handler does not touch the parent's Children collection.
                        itemNode.RemoveBookamrk();
                    }
                }
            }

        }

        /// <summary>
        /// Adds a "bookmark into group" submenu to a menu extension request when the document is
        /// not null and its type is one this control can bookmark.
        /// </summary>
        private void MessengerExtendCommand_Results(string senderName, ExtendCommandEventArgs e)
        {
            if (e.CommandTypeToExtend == CommandToExtendType.Menu && e.Document != null)
            {
                if (e.DocumentType == DocumentType.Bible  || e.DocumentType == DocumentType.Text
                       || e.DocumentType == DocumentType.BibleTextRange || e.DocumentType == DocumentType.OtherFile
                    || e.DocumentType == DocumentType.Book || e.DocumentType == DocumentType.Other
                   )
                {
                    this._documentToBeBookmarked = e;

                    ObservableCollection<BookmarkGroup> bookmarkGroups = this._treeBookmarks.ItemsSource as ObservableCollection<BookmarkGroup>;

                    // With no groups loaded, no menu is added, but the request stays stored in the
                    // field above.
                    if (bookmarkGroups != null && bookmarkGroups.Count > 0)
                    {
                        var items = new Collection<object>();

                        // The header is the CommandBookmark resource text, a space, and the
                        // document title.
                        MenuItem topParentMenuItem = new MenuItem { Header = string.Format("{0} {1}", Properties.Resources.CommandBookmark, e.DocumentTitle) };

                        items.Add(topParentMenuItem);

                        foreach (var item in bookmarkGroups)
                        {
                            var menuItem = new MenuItem();
                            menuItem.Click += new RoutedEventHandler(menuItem_Click);
                            menuItem.Header = item.Name;
                            // The Tag carries the group so menuItem_Click knows where to add the
                            // new bookmark.
                            menuItem.Tag = item;

                            // A group with its own image shows a clone of it; a group without one
                            // shows the Bookmarks16 resource image.
                            AutoGreyableImage image = new AutoGreyableImage();

                            if (item.Image != null)
                            {
                                image.Source = item.Image.Clone();
                            }
                            else
                            {
                                image.Source = Bible.Common.CommonFunctions.GetImage(Component.Bookmarks.Properties.Resources.Bookmarks16);
                            }

                            menuItem.Icon = image;

                            topParentMenuItem.Items.Add(menuItem);
                        }

                        // Only the top item goes back to the requester; the groups are its
                        // children.
                        e.AddCommands(items);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the stored request into a new Bookmark, filling Name, Text, Location and Type
        /// according to the document type, then hands it to the add editor for the group in the
        /// clicked item's Tag.
        /// </summary>
        void menuItem_Click(object sender, RoutedEventArgs e)
        {
            var clickedMenuItem = sender as MenuItem;

            Bookmark bookmark = new Bookmark();

            // An empty or null title falls back to the fixed name "New Bookmark".
            if (string.IsNullOrEmpty(this._documentToBeBookmarked.DocumentTitle))
            {
                bookmark.Name = "New Bookmark";
            }
            else
            {
                bookmark.Name = this._documentToBeBookmarked.DocumentTitle;
            }

            // Text is copied only when the request carries some; otherwise the bookmark's own
            // default stays.
            if (!string.IsNullOrEmpty(this._documentToBeBookmarked.Text))
            {
                bookmark.Text = this._documentToBeBookmarked.Text;
            }

            switch (this._documentToBeBookmarked.DocumentType)
            {
                case DocumentType.Bible:
                case DocumentType.BibleTextRange:
                    // Location and Type are set only when the document is a verse number, range or
                    // range collection, stored through its ToString; any other document leaves
                    // both at their defaults.
                    if (this._documentToBeBookmarked.Document is Source.BibleData.VerseNumber
                         || this._documentToBeBookmarked.Document is Source.BibleData.VerseRange
                         || this._documentToBeBookmarked.Document is Source.BibleData.VerseRangeCollection
                        )
                    {
                        bookmark.Location = _documentToBeBookmarked.Document.ToString();
                        bookmark.Type = BookmarkType.BibleLocation;
                    }

                    break;

                case DocumentType.Book:
                    // A localizable book document is stored by its ResourceLocation; a plain
                    // BookLocation by its own ToString.
                    IBookLocalizable bookLocalizable = this._documentToBeBookmarked.Document as Source.BookData.IBookLocalizable;

                    if (bookLocalizable != null)
                    {
                        bookmark.Location = bookLocalizable.ResourceLocation.ToString();
                    }
                    else
                    {
                        BookLocation bookLocation = this._documentToBeBookmarked.Document as BookLocation;

                        if (bookLocation != null)
                        {
                            bookmark.Location = bookLocation.ToString();
                        }
                    }

                    // Type is set to BookLocation even when neither cast succeeds, in which case
                    // Location stays unset.
                    bookmark.Type = BookmarkType.BookLocation;
                    break;

                case DocumentType.Text:
                    // The document's text is used only when the request had no Text of its own.
                    if (string.IsNullOrEmpty(bookmark.Text))
                    {
                        if (this._documentToBeBookmarked.Document != null)
                        {
                            bookmark.Text = this._documentToBeBookmarked.Document.ToString();
                        }
                    }

                    bookmark.Type = BookmarkType.Text;

                    break;

                case DocumentType.FilePath:
                case DocumentType.OtherFile:
                    // The direct cast expects Document to be a string.
                    string path = (string)this._documentToBeBookmarked.Document;

                    // Accepts a path whose ":\" starts at index 1, i.e. a drive-letter path such
                    // as "C:\docs\a.txt"; a path like "\\server\share" gives -1 and leaves
                    // Location and Type unset.
                    if (path.IndexOf(":\\") == 1)
                    {
                        bookmark.Location = this._documentToBeBookmarked.Document.ToString();
                        bookmark.Type = BookmarkType.File;
                    }

                    break;

                case DocumentType.WebAddress:
                    if (this._documentToBeBookmarked.Document is String)
                    {
                        string address = (string)this._documentToBeBookmarked.Document;
                        address = address.TrimStart();

                        if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        {
                            bookmark.Location = this._documentToBeBookmarked.Document.ToString();
                            bookmark.Type = BookmarkType.WebAddress;
                        }
                    }

                    break;

                // These types add nothing beyond the name and text already set.
                case DocumentType.Other:
                    break;
                case DocumentType.Phrase:
                    break;
                case DocumentType.Comment:
                    break;
                case DocumentType.DictionaryEntry:
                    break;
                default:
                    break;
            }

            BookmarkGroup parent = clickedMenuItem.Tag as BookmarkGroup;

            // The editor receives the prefilled bookmark, and it is saved only if the user
            // confirms.
            OpenBookmarkItemEditorToAddBookmark(parent, bookmark);
        }

        /// <summary>
        /// Only a double click made with the left button opens the selected item.
        /// </summary>
        private void _treeBookmarks_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.OpenSelectedItem();
            }
        }

        /// <summary>
        /// Group selection enables group remove, group edit and bookmark add; any other selection
        /// enables only bookmark remove and edit; no selection disables all five.
        /// </summary>
        private void _treeBookmarks_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (_treeBookmarks.SelectedItem != null)
            {
                if (_treeBookmarks.SelectedItem is BookmarkGroup)
                {
                    _tsBookmarkGroupRemove.IsEnabled = true;
                    _tsBookmarkGroupEdit.IsEnabled = true;
                    _tsBookmarItemkAdd.IsEnabled = true;

                    _tsBookmarkItemRemove.IsEnabled = false;
                    _tsBookmarItemkEdit.IsEnabled = false;
                }
                else
                {
                    _tsBookmarkItemRemove.IsEnabled = true;
                    _tsBookmarItemkEdit.IsEnabled = true;

                    _tsBookmarItemkAdd.IsEnabled = false;
                    _tsBookmarkGroupRemove.IsEnabled = false;
                    _tsBookmarkGroupEdit.IsEnabled = false;
                }
            }
            else
            {
                _tsBookmarkGroupRemove.IsEnabled = false;
                _tsBookmarkGroupEdit.IsEnabled = false;
                _tsBookmarkItemRemove.IsEnabled = false;
                _tsBookmarItemkEdit.IsEnabled = false;
                _tsBookmarItemkAdd.IsEnabled = false;
            }
        }

        private void _tsBookmarkGroupRemove_Click(object sender, RoutedEventArgs e)
        {
            if (_treeBookmarks.SelectedItem != null)
            {
                BookmarkGroup groupNode = _treeBookmarks.SelectedItem as BookmarkGroup;

                if (groupNode != null)
                {
                    groupNode.RemoveBookamrkGroup();
                    ((ObservableCollection<BookmarkGroup>)_treeBookmarks.ItemsSource).Remove(groupNode);
                }
            }
        }

        /// <summary>
        /// After a confirmed dialog, the new group is saved first and added to the tree second, so
        /// a failed save shows no unsaved group; the failure is sent to the info messenger and
        /// shown in a message box.
        /// </summary>
        private void _tsBookmarkGroupAdd_Click(object sender, RoutedEventArgs e)
        {
            EditBookmarkGroup editBookmarkGroup = new EditBookmarkGroup();
            editBookmarkGroup.Owner = Window.GetWindow(this);

            var response = editBookmarkGroup.ShowDialog();

            if (response.HasValue && response.Value)
            {
                try
                {
                    editBookmarkGroup.BookmarkGroup.CreateBookmarkGroup();
                    ((ObservableCollection<BookmarkGroup>)_treeBookmarks.ItemsSource).Add((editBookmarkGroup.BookmarkGroup));
                }
                catch (Exception ex)
                {
                    MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName, Properties.Resources.FailedToAddBookmarkGroupMessageText, ex);
                    MessageBox.Show(this.FindWindow(), Properties.Resources.FailedToAddBookmarkGroupMessageText, Properties.Resources.ErrorText);
                }
            }
        }

        private void _tsRefresh_Click(object sender, RoutedEventArgs e)
        {
        }

        private void _tsOpen_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSelectedItem();
        }

        /// <summary>
        /// The dialog edits the selected group object in place, and UpdateBookmarkGroup saves it
        /// only after the user confirms; errors are reported the same way as for adding.
        /// </summary>
        private void _tsBookmarkGroupEdit_Click(object sender, RoutedEventArgs e)
        {
            EditBookmarkGroup editBookmarkGroup = new EditBookmarkGroup();
            editBookmarkGroup.Owner = Window.GetWindow(this);
            editBookmarkGroup.BookmarkGroup = _treeBookmarks.SelectedItem as BookmarkGroup;

            var response = editBookmarkGroup.ShowDialog();

            if (response.HasValue && response.Value)
            {
                try
                {
                    editBookmarkGroup.BookmarkGroup.UpdateBookmarkGroup();
                }
                catch (Exception ex)
                {
                    MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName, Properties.Resources.FailedToUpdateBookmarkGroupMessageText, ex);
                    MessageBox.Show(this.FindWindow(), Properties.Resources.FailedToUpdateBookmarkGroupMessageText, Properties.Resources.ErrorText);
                }
            }
        }

        /// <summary>
        /// Adds a bookmark only when the selection is a BookmarkGroup whose NodeType is Group; the
        /// editor then starts without a prefilled bookmark.
        /// </summary>
        private void _tsBookmarItemkAdd_Click(object sender, RoutedEventArgs e)
        {
            if (_treeBookmarks.SelectedItem != null)
            {
                BookmarkGroup groupNode = _treeBookmarks.SelectedItem as BookmarkGroup;

                if (groupNode != null && groupNode.NodeType == BookmarkNodeType.Group)
                {
                    OpenBookmarkItemEditorToAddBookmark(groupNode, null);
                }
            }
        }

        /// <summary>
        /// Shared by the toolbar add, which passes null, and the group menu click, which passes a
        /// prefilled bookmark.
        /// </summary>
        private void OpenBookmarkItemEditorToAddBookmark(BookmarkGroup bookmarkGroup, Bookmark bookmark)
        {
            EditBookmark editBookmark = new EditBookmark();
            editBookmark.Owner = Window.GetWindow(this);
            editBookmark.Bookmark = bookmark;
            var response = editBookmark.ShowDialog();

            if (response.HasValue && response.Value)
            {
                try
                {
                    // Saving comes before adding to Children, so a save that throws leaves the
                    // tree without the bookmark.
                    bookmarkGroup.CreateNewBookmark(editBookmark.Bookmark);
                    bookmarkGroup.Children.Add(editBookmark.Bookmark);
                }
                catch (Exception ex)
                {
                    MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName, Properties.Resources.FailedToAddBookmarkMessageText, ex);
                    MessageBox.Show(this.FindWindow(), Properties.Resources.FailedToAddBookmarkMessageText, Properties.Resources.ErrorText);
                }
            }
        }

        private void _tsBookmarkItemRemove_Click(object sender, RoutedEventArgs e)
        {
            if (_treeBookmarks.SelectedItem != null)
            {
                Bookmark itemNode = _treeBookmarks.SelectedItem as Bookmark;

                if (itemNode != null)
                {
                    itemNode.RemoveBookamrk();
                }
            }
        }

        /// <summary>
        /// Edits the selected bookmark in place and saves it with Update only when the dialog
        /// returns true.
        /// </summary>
        private void _tsBookmarItemkEdit_Click(object sender, RoutedEventArgs e)
        {
            EditBookmark editBookmark = new EditBookmark();
            editBookmark.Owner = Window.GetWindow(this);
            editBookmark.Bookmark = _treeBookmarks.SelectedItem as Bookmark;
            var response = editBookmark.ShowDialog();

            if (response.HasValue && response.Value)
            {
                try
                {
                    editBookmark.Bookmark.Update();
                }
                catch (Exception ex)
                {
                    MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName, Properties.Resources.FailedToUpdateBookmarkMessageText, ex);
                    MessageBox.Show(this.FindWindow(), Properties.Resources.FailedToUpdateBookmarkMessageText, Properties.Resources.ErrorText);
                }
            }
        }

        /// <summary>
        /// Raises OpenBookmark only when a handler is attached and the selection is a Bookmark; a
        /// selected group is ignored.
        /// </summary>
        private void OpenSelectedItem()
        {
            if (this.OpenBookmark != null)
            {
                if (_treeBookmarks.SelectedItem != null)
                {
                    Bookmark itemNode = _treeBookmarks.SelectedItem as Bookmark;

                    if (itemNode != null)
                    {
                        this.OpenBookmark(this, new OpenBookmarkEventArgs(itemNode));
                    }
                }
            }
        }
    }
}
