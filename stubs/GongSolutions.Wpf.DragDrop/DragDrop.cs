// Stand-in for the GongSolutions.Wpf.DragDrop attached properties, written from this program's
// callers: plain WPF drag and drop between items controls. A drop is handed to the drop target's
// DataContext when it implements IDropTarget; that handler moves the items itself.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        private const string DragInfoFormat = "GongSolutions.Wpf.DragDrop.DragInfo";

        /// <summary>
        /// The item pressed on a drag source, until the pointer has moved far enough to start.
        /// </summary>
        private static DragInfo _pendingDrag;

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop),
                new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop),
                new UIPropertyMetadata(false, IsDropTargetChanged));

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            // The preview events are not marked handled, so selection and the element's own mouse
            // handlers still run.
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.DragEnter -= DropTarget_DragOver;
            element.DragOver -= DropTarget_DragOver;
            element.Drop -= DropTarget_Drop;
            if ((bool)e.NewValue)
            {
                element.DragEnter += DropTarget_DragOver;
                element.DragOver += DropTarget_DragOver;
                element.Drop += DropTarget_Drop;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var source = (UIElement)sender;
            _pendingDrag = null;
            FrameworkElement container = FindItemContainer(e.OriginalSource as DependencyObject, source);
            if (container != null)
            {
                ItemsControl owner = ItemsControl.ItemsControlFromItemContainer(container);
                if (owner != null)
                {
                    _pendingDrag = new DragInfo
                    {
                        Data = owner.ItemContainerGenerator.ItemFromContainer(container),
                        SourceCollection = owner.ItemsSource,
                        Source = source,
                        StartPosition = e.GetPosition(source)
                    };
                }
            }
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            DragInfo dragInfo = _pendingDrag;
            if (dragInfo == null || dragInfo.Source != sender)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _pendingDrag = null;
                return;
            }

            Vector moved = e.GetPosition(dragInfo.Source) - dragInfo.StartPosition;
            if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                _pendingDrag = null;
                System.Windows.DragDrop.DoDragDrop(dragInfo.Source, new DataObject(DragInfoFormat, dragInfo), DragDropEffects.Move);
            }
        }

        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            IDropTarget handler;
            DropInfo dropInfo = CreateDropInfo(sender, e, out handler);
            e.Effects = DragDropEffects.None;
            if (dropInfo != null)
            {
                handler.DragOver(dropInfo);
                // Only the effects are passed back; the library also draws the marker named by
                // DropTargetAdorner, which this stub never reads.
                e.Effects = dropInfo.Effects;
            }
            e.Handled = true;
        }

        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            IDropTarget handler;
            DropInfo dropInfo = CreateDropInfo(sender, e, out handler);
            if (dropInfo != null)
            {
                handler.DragOver(dropInfo);
                if (dropInfo.Effects != DragDropEffects.None)
                {
                    handler.Drop(dropInfo);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Null when the drag did not start on a drag source of this library or the target's
        /// DataContext handles no drops.
        /// </summary>
        private static DropInfo CreateDropInfo(object sender, DragEventArgs e, out IDropTarget handler)
        {
            var target = (FrameworkElement)sender;
            // With no IDropTarget DataContext this stub takes no drop, while the library falls
            // back to a handler set on the element or its default handler, which moves the items.
            handler = target.DataContext as IDropTarget;
            DragInfo dragInfo = e.Data.GetDataPresent(DragInfoFormat) ? e.Data.GetData(DragInfoFormat) as DragInfo : null;
            if (handler == null || dragInfo == null)
            {
                return null;
            }

            var dropInfo = new DropInfo
            {
                Data = dragInfo.Data,
                DragInfo = dragInfo,
                VisualTarget = target,
                Effects = DragDropEffects.None
            };

            HitTestResult hit = VisualTreeHelper.HitTest(target, e.GetPosition(target));
            FrameworkElement container = FindItemContainer(hit != null ? hit.VisualHit : null, target);
            ItemsControl owner = container != null ? ItemsControl.ItemsControlFromItemContainer(container) : null;
            if (owner != null)
            {
                dropInfo.VisualTargetItem = container;
                dropInfo.TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);
                dropInfo.TargetCollection = owner.ItemsSource;

                // Below the middle of the item's own row (a tree item's header, not its children)
                // the drop goes after the item.
                var row = container is TreeViewItem
                    ? (((TreeViewItem)container).Template.FindName("PART_Header", container) as FrameworkElement ?? container)
                    : container;
                int index = IndexOf(dropInfo.TargetCollection, dropInfo.TargetItem);
                if (e.GetPosition(row).Y > row.ActualHeight / 2)
                {
                    index++;
                }
                dropInfo.InsertIndex = index;
            }
            else
            {
                var itemsControl = target as ItemsControl;
                dropInfo.TargetCollection = itemsControl != null ? itemsControl.ItemsSource : null;
                dropInfo.InsertIndex = IndexOf(dropInfo.TargetCollection, null);
            }

            return dropInfo;
        }

        /// <summary>
        /// The innermost tree or list item that holds the element, up to (not beyond) the control.
        /// </summary>
        private static FrameworkElement FindItemContainer(DependencyObject element, UIElement stop)
        {
            while (element != null && element != stop)
            {
                if (element is TreeViewItem || element is ListBoxItem)
                {
                    return (FrameworkElement)element;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// The position of the item in the list; the item count when the item is null or absent.
        /// </summary>
        private static int IndexOf(IEnumerable items, object item)
        {
            int index = 0;
            if (items != null)
            {
                foreach (object listed in items)
                {
                    if (item != null && Equals(listed, item))
                    {
                        return index;
                    }
                    index++;
                }
            }
            return index;
        }
    }
}
