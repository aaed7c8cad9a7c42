using System.Collections.ObjectModel;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using Source.BibleData;

namespace Component.BibleManager.Forms
{
    public class TranslationSelectionMainModel : IDropTarget
    {
        public ObservableCollection<BibleInfo> SelectedBibles { get; set; }
        public ObservableCollection<BibleInfo> AvailableBibles { get; set; }

        public TranslationSelectionMainModel()
        {
            SelectedBibles = new ObservableCollection<BibleInfo>();
            AvailableBibles = new ObservableCollection<BibleInfo>();
        }

        /// <summary>
        /// Every hover offers a move with an insertion marker, whichever list is under the pointer.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects = DragDropEffects.Move;
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // Both the source and target lists must be ObservableCollection<BibleInfo>. The item
            // is inserted into the target before it is removed from the source; within one list an
            // insert at or above the item moves the item one place down.
            var bibleItem = (BibleInfo) dropInfo.Data;
            var source = (ObservableCollection<BibleInfo>) dropInfo.DragInfo.SourceCollection;
            int sourceIndex = source.IndexOf(bibleItem);

            ((ObservableCollection<BibleInfo>) dropInfo.TargetCollection).Insert(dropInfo.InsertIndex, bibleItem);
            source.RemoveAt(source == dropInfo.TargetCollection && sourceIndex >= dropInfo.InsertIndex ? sourceIndex + 1 : sourceIndex);
        }
    }
}
