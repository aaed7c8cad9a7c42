/*
 * Handles drag-and-drop for a layout editor that holds two collections of BibleNode: a tree whose
 * top level is BibleNodes, and a list, BibleBooksList. As the drop target, DragOver picks the
 * adorner and allows Move. It shows Highlight when the drop goes into a group node with no
 * VerseCode, and Insert otherwise. Drop then moves the dragged node or nodes. It inserts them into
 * the target collection or into a group's Children, and removes them from the drag source
 * collection. Every drop that lands on the list ends by calling SortBibleBooksItems, so the list's
 * final order comes from that sort, not from the insert position.
 */
using Component.BibleManager.Data;
using Component.BibleManager.DockPanel;
using GongSolutions.Wpf.DragDrop;
using Source.BibleData;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Component.BibleManager.Forms
{
    public class LayoutEditorMainModel : IDropTarget
    {
        /// <summary>
        /// Top-level nodes of the tree; DragOver offers the Highlight (drop-into-group) effect only
        /// while this holds at least one node.
        /// </summary>
        public ObservableCollection<BibleNode> BibleNodes { get; set; }
        /// <summary>
        /// Contents of the list side; Drop compares it by reference with the drag source collection
        /// to tell a reorder inside the list from a move into it.
        /// </summary>
        public ObservableCollection<BibleNode> BibleBooksList { get; set; }

        public LayoutEditorMainModel()
        {
            BibleNodes = new ObservableCollection<BibleNode>();
            BibleBooksList = new ObservableCollection<BibleNode>();
        }

        //신약/구약 오름차로 정렬 
        public void SortBibleBooksItems()
        {
            BibleBooksList.BubbleSort();
        }

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Highlight means the dragged node or nodes will become children of the hovered item;
            // a target node with a null VerseCode is treated as a group that can take children,
            // and a null TargetItem means empty space.
            if (dropInfo.Data is BibleNode || dropInfo.Data is IEnumerable<BibleNode>)
            {
                if ((dropInfo.TargetItem is BibleNode && ((BibleNode)dropInfo.TargetItem).VerseCode == null)
                    || dropInfo.TargetItem == null)
                {
                    if (BibleNodes.Count > 0 &&
                        dropInfo.VisualTargetItem is TreeViewItem)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                        dropInfo.Effects = DragDropEffects.Move;
                        return;
                    }
                }
            }

            //우측 리스트(신약/구약 리스트)
            if (dropInfo.Data is BibleNode && dropInfo.TargetItem is BibleNode
                && dropInfo.VisualTargetItem is ListBoxItem)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
                return;
            }

            // Every other case also ends with the Insert adorner and Move, so DragOver never
            // refuses a drop.
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects = DragDropEffects.Move;
        }
        
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // TreeView에 드랍 하는 경우
            if (dropInfo.VisualTargetItem is TreeViewItem || dropInfo.VisualTarget is TreeView)
            {
                // A non-null target with no VerseCode is a group node: dropped items are appended
                // to its Children instead of being placed at InsertIndex.
                if (dropInfo.TargetItem != null &&
                    ((BibleNode)dropInfo.TargetItem).VerseCode == null)
                {
                    // 상위 Node에 놓는 경우
                    var p = dropInfo.TargetItem as BibleNode;

                    // 하나의 Node인 경우
                    var singleB = dropInfo.Data as BibleNode;
                    if (singleB != null)
                    {
                        // Dropping a group onto itself is ignored, so a node never becomes its own
                        // child.
                        if (singleB == p)
                            return;
                        p.Children.Add(singleB);
                        ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(singleB);
                        return;
                    }

                    // 여러 Node 인 경우
                    var com = dropInfo.Data as IEnumerable<BibleNode>;
                    if (com == null)
                        return;
                    foreach (var pitem in com)
                    {
                        p.Children.Add(pitem);
                        ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(pitem);
                    }
                }
                else
                {
                    // 상위 Node 트리뷰에 놓는 경우
                    // 하나의 Node인 경우
                    var singleB = dropInfo.Data as BibleNode;

                    if (singleB != null)
                    {
                        // IndexOf gives -1 when the node comes from another collection, which
                        // sends it down the remove-then-insert path. When moving down within one
                        // collection, inserting first matters: InsertIndex counts positions before
                        // the removal, and Remove then drops the first occurrence, which is the
                        // original at sourceIndex. Example: source 1, InsertIndex 4: insert at 4,
                        // remove at 1, and the node ends at 3, just above the item that was at 4.
                        var sourceIndex = ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).IndexOf(singleB);
                        if (sourceIndex < dropInfo.InsertIndex)
                        {
                            ((ObservableCollection<BibleNode>)dropInfo.TargetCollection).Insert(dropInfo.InsertIndex, singleB);

                            // Remove items from the source collection.
                            ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(singleB);
                        }
                        else
                        {

                            ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(singleB);

                            ((ObservableCollection<BibleNode>)dropInfo.TargetCollection).Insert(dropInfo.InsertIndex, singleB);
                        }
                        return;
                    }

                    // 여러 Node 인 경우
                    var com = dropInfo.Data as IEnumerable<BibleNode>;
                    // Items are sorted by VerseCode first. Each one is then inserted at the same
                    // InsertIndex, capped at the list's end, pushing the ones placed before it further down.
                    com = com.OrderBy(i => i.VerseCode);
                    foreach (var pitem in com)
                    {
                        ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(pitem);
                        var targetList = (ObservableCollection<BibleNode>)dropInfo.TargetCollection;
                        // After earlier removals the target may be shorter than InsertIndex, so
                        // the index is capped at Count to keep Insert in range. Example: a target
                        // of 5 with InsertIndex 5 drops to 4 once the first item is removed from
                        // that same list, so that item goes in at 4.
                        targetList.Insert(System.Math.Min(dropInfo.InsertIndex, targetList.Count), pitem);
                    }
                }
            }

            // 성경 리스트에 놓는 경우
            else if (dropInfo.VisualTargetItem is ListBoxItem || dropInfo.VisualTarget is ListBox)
            {
                // 하나의 Node 인 경우
                var singleB = dropInfo.Data as BibleNode;

                // 다른 리스트에서 SELECTED LIST로 가는 경우
                if (BibleBooksList != dropInfo.DragInfo.SourceCollection)
                {
                    // A single node is wrapped in a one-element array so both drag kinds share the
                    // loop; each is inserted at the same InsertIndex, and their order is then set
                    // by the sort at the end.
                    foreach (var pitem in singleB != null ? new[] { singleB } : (dropInfo.Data as IEnumerable<BibleNode>).ToArray())
                    {
                        BibleBooksList.Insert(dropInfo.InsertIndex, pitem);

                        // Remove items from the source collection.
                        ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(pitem);
                    }
                }
                else
                {
                    if (singleB != null)
                    {
                        var sourceIndex = ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).IndexOf(singleB);
                        // Same ordering rule as the tree. When moving down, insert before removing
                        // so that InsertIndex still counts the original positions. When moving up,
                        // Move shifts the item directly.
                        if (sourceIndex < dropInfo.InsertIndex)
                        {
                            ((ObservableCollection<BibleNode>)dropInfo.TargetCollection).Insert(dropInfo.InsertIndex, singleB);

                            // Remove items from the source collection.
                            ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(singleB);
                        }
                        else
                        {
                            ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Move(sourceIndex, dropInfo.InsertIndex);
                        }
                    }

                    else
                    {
                        // 여러 Node 인 경우
                        var com = dropInfo.Data as IEnumerable<BibleNode>;
                        com = com.OrderBy(i => i.VerseCode);

                        // index advances only for items that sat at or after InsertIndex, so those
                        // go in one after another in VerseCode order starting at InsertIndex,
                        // while items from above are each inserted at InsertIndex itself.
                        int index = dropInfo.InsertIndex;
                        foreach (var pitem in com)
                        {
                            var sourceIndex = ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).IndexOf(pitem);
                            if (sourceIndex < dropInfo.InsertIndex)
                            {
                                ((ObservableCollection<BibleNode>)dropInfo.TargetCollection).Insert(dropInfo.InsertIndex, pitem);
                                // Remove items from the source collection.
                                ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(pitem);
                            }
                            else
                            {
                                // Remove items from the source collection.
                                ((ObservableCollection<BibleNode>)dropInfo.DragInfo.SourceCollection).Remove(pitem);
                                ((ObservableCollection<BibleNode>)dropInfo.TargetCollection).Insert(index++, pitem);
                            }
                        }
                    }
                }
                //정렬 
                SortBibleBooksItems();
            }
        }
    }
}
