// Stand-in for the GongSolutions.Wpf.DragDrop contracts, written from this program's callers: the
// drop handler interface and what it is told about a drag and its drop position.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Implemented by the view model that handles the drops on an element (its DataContext).
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public interface IDragInfo
    {
        /// <summary>
        /// The ItemsSource of the items control the dragged item was taken from.
        /// </summary>
        IEnumerable SourceCollection { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        object TargetItem { get; }
        UIElement VisualTarget { get; }
        UIElement VisualTargetItem { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
        int InsertIndex { get; }
        IEnumerable TargetCollection { get; }
        IDragInfo DragInfo { get; }
    }

    /// <summary>
    /// The kinds of drop marker a handler can ask for. The stand-in keeps the choice and draws none.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Insert
        {
            get { return typeof(InsertAdorner); }
        }

        public static Type Highlight
        {
            get { return typeof(HighlightAdorner); }
        }

        private sealed class InsertAdorner
        {
        }

        private sealed class HighlightAdorner
        {
        }
    }

    internal class DragInfo : IDragInfo
    {
        public object Data { get; set; }
        public IEnumerable SourceCollection { get; set; }
        public UIElement Source { get; set; }
        public Point StartPosition { get; set; }
    }

    internal class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public object TargetItem { get; set; }
        public UIElement VisualTarget { get; set; }
        public UIElement VisualTargetItem { get; set; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; }
        public int InsertIndex { get; set; }
        public IEnumerable TargetCollection { get; set; }
        public IDragInfo DragInfo { get; set; }
    }
}
