/*
 * Edits named categories, each a tree of groups that arranges the books of a translation.
 * Categories come from CustomGroups, which must be set before the window loads; the combo shows
 * only those matching the UI language. Choosing a category turns its Group list into BibleNode
 * trees in MainModel.BibleNodes. Books not placed in the tree stay in MainModel.BibleBooksList.
 * Before the tree is replaced, whether by switching category or translation or pressing OK,
 * ReadGroupConfiguration writes it back into the category's Group collection. Nodes with a null
 * VerseCode are groups; all others are books.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Bible.Common;
using Component.BibleManager.Data;
using Component.BibleManager.DockPanel;
using Component.BibleManager.Properties;
using Source.BibleData;

namespace Component.BibleManager.Forms
{
    /// <summary>
    /// Interaction logic for BookLayoutEditor.xaml
    /// </summary>
    public partial class BookLayoutEditor
    {
        /// <summary>
        /// The icons are loaded once and shared by every node: the folder icon for group nodes, the
        /// book icon for book nodes.
        /// </summary>
        private readonly BitmapImage _bibleSection;
        private readonly BitmapImage _bibleBook;

        public string Layout { set; get; }
        public BibleInfo Bible { set; get; }
        /// <summary>
        /// MainModel is created on load and becomes the DataContext, so the tree and the book list
        /// in the XAML bind to its collections.
        /// </summary>
        LayoutEditorMainModel MainModel { set; get; }

        /// <summary>
        /// Holds every category, including those for other languages. The combo shows only a
        /// filtered view, but adding and removing go to this full collection.
        /// </summary>
        public Collection<CustomGroupInformation> CustomGroups { get; set; }

        public BookLayoutEditor()
        {
            InitializeComponent();
            Title = Properties.Resources.BookLayoutEditorWindowTitle;

            _bibleSection = CommonFunctions.GetImage( Properties.Resources.Folder16 );
            _bibleBook = CommonFunctions.GetImage( Properties.Resources.Book16 );
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainModel = new LayoutEditorMainModel();

            this.DataContext = MainModel;

            // The combo is filled first because EnableOrDisableCategoryButtons reads its selection
            // to decide the button states.
            GetGroupCategories();
            EnableOrDisableCategoryButtons();
            EnableOrDisableGroupButtons();

            var availableBibles = BibleInfo.FindAvailableBibles();

            if( availableBibles != null )
            {
                // Setting SelectedItem raises _cmbBibleBooks_SelectionChanged, which loads the
                // current category's tree for this translation if a category is already selected.
                _cmbBibleBooks.ItemsSource = availableBibles;
                _cmbBibleBooks.SelectedItem = Bible;
            }
        }

        private void _cmbBibleBooks_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The tree still reflects the previous translation, so it is saved into the category
            // before Bible changes. It is then rebuilt so the book list holds the new
            // translation's books.
            var currentConf = GetCurrentCategoryInformation();

            Bible = _cmbBibleBooks.SelectedItem as BibleInfo;

            if( currentConf != null )
            {
                ReadGroupConfiguration( currentConf.BibleManagerGroups, MainModel.BibleNodes );
                UpdateGroupEditorModel(currentConf.BibleManagerGroups);
            }

        }

        #region "Editor commands"

        private void _btnAddNode_Click(object sender, RoutedEventArgs e)
        {
            var nameEditor = new NameEditor { Owner = this, LabelName = Properties.Resources.BookLayoutEditorNewGroupNodeDefaultName};
            BibleNode bibleNode;

            if (nameEditor.ShowDialog() == true)
            {
                // A new group goes under the selected node, or at the root when nothing is
                // selected. Adding is disabled while a book node is selected, so the parent here
                // is a group.
                if( _treeLayoutDesign.SelectedItem != null )
                {
                    bibleNode = _treeLayoutDesign.SelectedItem as BibleNode;
                    bibleNode.Children.Add(new BibleNode(null, nameEditor.LabelName, _bibleSection));
                }
                else
                {
                    MainModel.BibleNodes.Add( new BibleNode( null, nameEditor.LabelName, _bibleSection ) );
                }
            }

            EnableOrDisableGroupButtons();
        }

        private void _btnRemoveNode_Click(object sender, RoutedEventArgs e)
        {
            if( _treeLayoutDesign.SelectedItem != null )
            {
                var bibleNode = _treeLayoutDesign.SelectedItem as BibleNode;

                // Removing a group first moves every book nested anywhere inside it back to the
                // unassigned list. Removing a book puts that book back in the list. The node is
                // then searched out of the whole tree and the list is re-sorted.
                if (bibleNode != null && bibleNode.VerseCode == null)
                {
                    ReturnChildrentBooks(bibleNode);
                }

                if(bibleNode.VerseCode != null)
                {
                    MainModel.BibleBooksList.Add(bibleNode);
                }

                RemoveTreeNode(bibleNode, MainModel.BibleNodes);

                MainModel.SortBibleBooksItems();

                EnableOrDisableGroupButtons();
            }
        }

        private void _btnEditNode_Click(object sender, RoutedEventArgs e)
        {
            if( _treeLayoutDesign.SelectedItem != null )
            {
                var bibleNode = _treeLayoutDesign.SelectedItem as BibleNode;

                if (bibleNode != null)
                {
                    var nameEditor = new NameEditor {Owner = this, LabelName = bibleNode.Name};

                    if (nameEditor.ShowDialog() == true)
                    {
                        bibleNode.Name = nameEditor.LabelName;
                    }
                }    
            }
        }

        private void _btnAddCategory_Click(object sender, RoutedEventArgs e)
        {
            var nameEditor = new NameEditor { Owner = this, LabelName = Properties.Resources.BookLayoutEditorNewCategoryNodeDefaultName };

            if( nameEditor.ShowDialog() == true )  
            {
                // The new category is tagged with the current UI language's two-letter code, so it
                // passes the filter in GetGroupCategories and appears in the combo.
                string cultureName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                CustomGroupInformation newCategory = new CustomGroupInformation()
                {
                    GroupName = nameEditor.LabelName,
                    LanguageFilter = cultureName
                };

                CustomGroups.Add( newCategory );
                // The combo is refilled so the new category appears. Selecting it raises
                // _cmbCustomGroups_SelectionChanged, which saves the old tree into the previous
                // category and loads the new category's empty group list.
                GetGroupCategories();
                _cmbCustomGroups.SelectedItem = newCategory;
                EnableOrDisableCategoryButtons();
                EnableOrDisableGroupButtons();
            }
        }

        private void _btnRemoveCategory_Click(object sender, RoutedEventArgs e)
        {
            var currentConf = GetCurrentCategoryInformation();

            if( currentConf != null )
            {
                // The category is removed from the full collection, and the combo is then refilled
                // from it.
                CustomGroups.Remove( currentConf );

                GetGroupCategories();
                EnableOrDisableCategoryButtons();
                EnableOrDisableGroupButtons();
            }
        }

        private void _btnEditCategory_Click(object sender, RoutedEventArgs e)
        {
            var currentConf = GetCurrentCategoryInformation();

            if( currentConf != null )
            {
                var nameEditor = new NameEditor { Owner = this, LabelName = currentConf.GroupName };

                if( nameEditor.ShowDialog() == true )
                {
                    currentConf.GroupName = nameEditor.LabelName;
                }
            }
        }

        #endregion

        private void _cmbCustomGroups_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // RemovedItems holds the category that was shown until now. Its layout is still in the
            // tree, so it must be read back before the incoming category's groups replace the tree
            // below.
            if( e.RemovedItems.Count > 0 )
            {
                var groupInformation = e.RemovedItems[0] as CustomGroupInformation;

                if (groupInformation != null)
                {
                    ReadGroupConfiguration(groupInformation.BibleManagerGroups, MainModel.BibleNodes);
                }
            }

            if( e.AddedItems.Count > 0 )
            {
                var groupInformation = e.AddedItems[0] as CustomGroupInformation;

                if( groupInformation != null )
                {
                    UpdateGroupEditorModel( groupInformation.BibleManagerGroups );
                }
            }
        }

        private void _treeLayoutDesign_MouseUp(object sender, MouseButtonEventArgs e)
        {
            EnableOrDisableGroupButtons();
        }

        /// <summary>
        /// The selection also moves by keyboard, so the button state is refreshed with it.
        /// </summary>
        private void _treeLayoutDesign_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            EnableOrDisableGroupButtons();
        }

        /// <summary>
        /// Only the visible category needs saving here, because each other category was saved when
        /// the user switched away from it.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var currentConf = GetCurrentCategoryInformation();

            if( currentConf != null )
            {
                ReadGroupConfiguration( currentConf.BibleManagerGroups, MainModel.BibleNodes );
            }

            DialogResult = true;
            Close();
        }

        #region "Handle current selected category"

        private void GetGroupCategories()
        {
            string cultureName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            // Groups with an empty LanguageFilter show in every language. For example, under a
            // German UI ("de"), groups tagged "de" or untagged are listed and groups tagged "en"
            // are hidden. The query is lazy and is evaluated when the combo binds to it.
            var filteredGroups = CustomGroups.Where( g => string.IsNullOrEmpty( g.LanguageFilter ) || g.LanguageFilter.Equals( cultureName ) );

            if( filteredGroups != null )
            {
                _cmbCustomGroups.ItemsSource = filteredGroups;
            }
        }

        #endregion

        #region "Enable or Disable buttons"

        /// <summary>
        /// No selection enables only Add, which adds at the root. A selected book enables only
        /// Remove. A selected group enables all three buttons. A selection that is not a BibleNode
        /// enables only Add.
        /// </summary>
        private void EnableOrDisableGroupButtons()
        {
            _btnAddNode.IsEnabled = true;
            _btnRemoveNode.IsEnabled = true;
            _btnEditNode.IsEnabled = true;

            if( _treeLayoutDesign.SelectedItem != null )
            {
                var bibleNode = _treeLayoutDesign.SelectedItem as BibleNode;

                if( bibleNode == null )
                {
                    _btnRemoveNode.IsEnabled = false;
                    _btnEditNode.IsEnabled = false;
                }
                else
                {
                    if( bibleNode.VerseCode != null )
                    {
                        _btnAddNode.IsEnabled = false;
                        _btnEditNode.IsEnabled = false;
                    }
                }
            }
            else
            {
                _btnRemoveNode.IsEnabled = false;
                _btnEditNode.IsEnabled = false;
            }
        }

        private void EnableOrDisableCategoryButtons()
        {
            _btnRemoveCategory.IsEnabled = true;
            _btnEditCategory.IsEnabled = true;

            var currentConf = GetCurrentCategoryInformation();

            if( currentConf == null )
            {
                _btnRemoveCategory.IsEnabled = false;
                _btnEditCategory.IsEnabled = false;
            }
        }

        #endregion

        #region "Tree handling functions"

        /// <summary>
        /// Depth-first search: returns true when tvi was found and removed directly from this
        /// collection. Otherwise it recurses into each node's children, stopping the loop at the
        /// first child collection that reports success.
        /// </summary>
        private bool RemoveTreeNode(BibleNode tvi, ObservableCollection<BibleNode> observableCollection)
        {
            if (observableCollection.Contains(tvi))
            {
                observableCollection.Remove(tvi);
                return true;
            }

            for (int idx = observableCollection.Count - 1; idx >= 0; idx--)
            {
                if (RemoveTreeNode(tvi, observableCollection[idx].Children))
                    break; // removed the item successful from a child collection
            }

            return false;
        }

        /// <summary>
        /// Moves the child books of a group back to the BibleBooksList
        /// </summary>
        private void ReturnChildrentBooks(BibleNode tvi)
        {
            // Iterates backwards because removing a child shifts the indexes after it. Nested
            // groups are not moved; only their books are pulled out, and the emptied groups go
            // away with the removed parent.
            for( int idx = tvi.Children.Count - 1; idx >= 0; idx-- )
            {
                if(tvi.Children[idx].VerseCode != null)
                {
                    MainModel.BibleBooksList.Add(tvi.Children[idx]);
                    tvi.Children.Remove(tvi.Children[idx]);
                }
                else
                {
                    ReturnChildrentBooks(tvi.Children[idx]);
                }
            }
        }

        /// <summary>
        /// This function will update the items to be used inside the tree view
        /// </summary>
        private void UpdateGroupEditorModel(Collection<Group> groupToEdit)
        {
            // Every book of the current translation starts as an unassigned list node.
            // AddGroupsAndItems then moves the nodes named in the groups into the tree, so
            // whatever remains in BibleBooksList is unplaced.
            MainModel.BibleNodes.Clear();
            MainModel.BibleBooksList.Clear();

            if( Bible != null && Bible.BibleBooks != null)
            {
                foreach (BibleBook item in Bible.BibleBooks)
                {
                    MainModel.BibleBooksList.Add(new BibleNode(item, _bibleBook));
                }
            }

            AddGroupsAndItems(groupToEdit, MainModel.BibleNodes, MainModel.BibleBooksList);
        }

        #endregion

        #region "Read group configuration methods"

        private CustomGroupInformation GetCurrentCategoryInformation()
        {
            CustomGroupInformation selCategory = null;

            if( _cmbCustomGroups.SelectedValue != null )
            {
                // Returns null when nothing is selected or when the selected value is not a
                // CustomGroupInformation; callers use null to skip saving and to disable buttons.
                selCategory = _cmbCustomGroups.SelectedValue as CustomGroupInformation;
            }

            return selCategory;
        }

        /// <summary>
        /// Read from the tree configuration and update the data model of the tool
        /// </summary>
        private void ReadGroupConfiguration(Collection<Group> collectionOfGroups, ObservableCollection<BibleNode> treeNodeCollection)
        {
            // The saved collection is rebuilt from scratch. Group nodes become Group entries whose
            // SubItems are filled recursively, and book nodes are stored as their VerseCode text.
            // Nodes whose VerseCode is not a book are not written.
            collectionOfGroups.Clear();

            foreach (BibleNode item in treeNodeCollection)
            {
                if (item.VerseCode == null)
                {
                    var newGroup = new Group(item.Name, GroupItemType.Group);
                    collectionOfGroups.Add(newGroup);

                    ReadGroupConfiguration(newGroup.SubItems, item.Children);
                }
                else if (item.VerseCode.IsBook())
                {
                    var bibleBookItem = new Group(item.VerseCode.ToString(), GroupItemType.BibleBook);
                    collectionOfGroups.Add(bibleBookItem);
                }
            }
        }

        private void AddGroupsAndItems(Collection<Group> groups, ObservableCollection<BibleNode> treeNodeCollection, ObservableCollection<BibleNode> nodeList)
        {
            // The target collection is cleared on every call, including the recursive calls for
            // each group's children.
            treeNodeCollection.Clear();

            foreach (var item in groups)
            {
                switch (item.GroupItemType)
                {
                    case GroupItemType.Group:
                        var groupItem = new BibleNode(null, item.Value, _bibleSection);
                        treeNodeCollection.Add(groupItem);
                        AddGroupsAndItems(item.SubItems, groupItem.Children, nodeList);
                        break;

                    case GroupItemType.BibleBook:
                        // Books are looked up by the same VerseCode text that
                        // ReadGroupConfiguration stores. A matching node is moved out of nodeList,
                        // so each book of the translation is placed at most once.
                        var foundNode = nodeList.FirstOrDefault(b => b.VerseCode.ToString().Equals(item.Value));

                        if (foundNode != null)
                        {
                            treeNodeCollection.Add(foundNode);
                            nodeList.Remove(foundNode);
                        }
                        else
                        {
                            // When the current translation has no such book, or the book was
                            // already placed earlier, a placeholder node is built from the stored
                            // code. The entry then stays visible in the tree.
                            var foundBook = new BibleNode( new VerseNumber( item.Value ), string.Format(Properties.Resources.BookLayoutEditorBookCodeText, item.Value), _bibleBook);
                            treeNodeCollection.Add( foundBook );
                        }
                        break;

                    // Chapter entries get no tree node, so they are absent after a rebuild and are
                    // not written back when the tree is next saved.
                    case GroupItemType.Chapter:
                        break;
                }
            }
        }
        #endregion
    }
}
