/*
 * Lets the user move Bible translations between a list of available ones and a list of selected
 * ones, and reorder the selected ones. The two public properties read from and fill a model object
 * that becomes the DataContext when the control loads. The list views work on their ItemsSource
 * collections, cast to ObservableCollection<BibleInfo>. The add and remove buttons and
 * double-clicks on either list all go through MoveSelection. After each move, each reorder and
 * each selection change in the selected list, the up and down buttons are enabled or disabled
 * based on where the selected item sits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Source.BibleData;

namespace Component.BibleManager.Forms
{
    public partial class TranslationSelection : UserControl
    {
        /// <summary>
        /// Created in the constructor so the properties work before the control loads; it becomes
        /// the DataContext only in UserControl_Loaded.
        /// </summary>
        private TranslationSelectionMainModel _mainTranslationSelectionModel;

        /// <summary>
        /// The getter returns a new snapshot collection, so changing the result does not change the
        /// model. The setter appends each item to the model's list rather than replacing it, so
        /// assigning twice keeps both sets.
        /// </summary>
        public Collection<BibleInfo> AvailableBibles
        {
            get
            {
                Collection<BibleInfo> bibs = new Collection<BibleInfo>();
                foreach (BibleInfo bi in this._mainTranslationSelectionModel.AvailableBibles)
                    bibs.Add(bi);
                return bibs;
            }
            set
            {
                foreach (BibleInfo bi in value)
                    this._mainTranslationSelectionModel.AvailableBibles.Add(bi);
            }
        }

        /// <summary>
        /// Uses the same snapshot-and-append behaviour as AvailableBibles, for the chosen
        /// translations in their current order.
        /// </summary>
        public Collection<BibleInfo> SelectedBibles
        {
            get
            {
                Collection<BibleInfo> bibs = new Collection<BibleInfo>();
                foreach (BibleInfo bi in this._mainTranslationSelectionModel.SelectedBibles)
                    bibs.Add(bi);
                return bibs;
            }
            set
            {
                foreach (BibleInfo bi in value)
                    this._mainTranslationSelectionModel.SelectedBibles.Add(bi);
            }
        }

        public TranslationSelection():base()
        {
            InitializeComponent();
            this._mainTranslationSelectionModel = new TranslationSelectionMainModel();
        }

        private void _btnAddTranslation_Click(object sender, RoutedEventArgs e)
        {
            MoveSelection(this._lstAllTranslations, this._lstSelectedTranslations);
        }

        private void _btnRemoveTranslation_Click(object sender, RoutedEventArgs e)
        {
            MoveSelection(this._lstSelectedTranslations, this._lstAllTranslations);
        }

        private void _lstAllTranslations_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MoveSelection(this._lstAllTranslations, this._lstSelectedTranslations);
        }

        private void _lstSelectedTranslations_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MoveSelection(this._lstSelectedTranslations, this._lstAllTranslations);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Binding is attached only here, so items added through the properties before loading
            // appear once the control is loaded.
            DataContext = this._mainTranslationSelectionModel;
        }

        private void _lstAllTranslations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._lstAllTranslations.SelectedItem != null)
            {
                BibleInfo bibleInfo = this._lstAllTranslations.SelectedItem as BibleInfo;
                this._txtShortBibleInfo.Text = bibleInfo.Copyright;
            }
        }

        private void _lstSelectedTranslations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._lstSelectedTranslations.SelectedItem != null)
            {
                BibleInfo bibleInfo = this._lstSelectedTranslations.SelectedItem as BibleInfo;
                this._txtShortBibleInfo.Text = bibleInfo.Copyright;
            }
            // Only this list's selection refreshes the up and down buttons, since only the
            // selected list can be reordered.
            UpdateSelectedTranslationPlacemenetButtons();
        }

        private void _btnMoveSelectionUp_Click(object sender, RoutedEventArgs e)
        {
            if (this._lstSelectedTranslations.SelectedItem != null)
            {
                BibleInfo bible = this._lstSelectedTranslations.SelectedItem as BibleInfo;
                ObservableCollection<BibleInfo> sel = this._lstSelectedTranslations.ItemsSource as ObservableCollection<BibleInfo>;
                if (bible != null && sel != null)
                {
                    // An item at index 0 is already at the top and stays put; for example, index 2
                    // of 4 moves to index 1.
                    int selBibleIndex = sel.IndexOf(bible);
                    if (selBibleIndex > 0)
                        sel.Move(selBibleIndex, selBibleIndex - 1);
                }
            }
            UpdateSelectedTranslationPlacemenetButtons();
        }

        private void _btnMovSelectioneDown_Click(object sender, RoutedEventArgs e)
        {
            if (this._lstSelectedTranslations.SelectedItem != null)
            {
                BibleInfo bible = this._lstSelectedTranslations.SelectedItem as BibleInfo;
                ObservableCollection<BibleInfo> sel = this._lstSelectedTranslations.ItemsSource as ObservableCollection<BibleInfo>;
                if (bible != null && sel != null)
                {
                    // The last index cannot move further down; with 3 items, index 2 stays put and
                    // index 1 moves to 2.
                    int selBibleIndex = sel.IndexOf(bible);
                    if (selBibleIndex < sel.Count - 1)
                        sel.Move(selBibleIndex, selBibleIndex + 1);
                }
            }
            UpdateSelectedTranslationPlacemenetButtons();
        }

        /// <summary>
        /// Both buttons start disabled and are turned on only when the selected item has a
        /// neighbour in that direction, so with zero or one item both stay off. For example, with 3
        /// items, index 0 enables only Down, index 2 enables only Up, and index 1 enables both.
        /// </summary>
        private void UpdateSelectedTranslationPlacemenetButtons()
        {
            this._btnMoveSelectionUp.IsEnabled = false;
            this._btnMovSelectioneDown.IsEnabled = false;
            if (this._lstSelectedTranslations.SelectedItem != null && this._lstSelectedTranslations.SelectedItem is BibleInfo)
            {
                ObservableCollection<BibleInfo> sel = this._lstSelectedTranslations.ItemsSource as ObservableCollection<BibleInfo>;
                if (sel != null && sel.Count > 1)
                {
                    int selCount = sel.Count;
                    int selBibleIndex = sel.IndexOf(this._lstSelectedTranslations.SelectedItem as BibleInfo);
                    if (selBibleIndex < selCount - 1 && selCount > 1)
                        this._btnMovSelectioneDown.IsEnabled = true;
                    if (selBibleIndex > 0 && selCount > 1)
                        this._btnMoveSelectionUp.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Does nothing when the source has no BibleInfo selected. The item is added to the
        /// destination before being removed from the source, so it lands at the end of the
        /// destination list.
        /// </summary>
        private void MoveSelection(ListView source, ListView destination)
        {
            BibleInfo bible = source.SelectedItem as BibleInfo;
            if (bible != null)
            {
                (destination.ItemsSource as ObservableCollection<BibleInfo>).Add(bible);
                (source.ItemsSource as ObservableCollection<BibleInfo>).Remove(bible);
            }
            // Runs even when nothing moved, so the buttons always match the current state of the
            // selected list.
            UpdateSelectedTranslationPlacemenetButtons();
        }
    }
}
