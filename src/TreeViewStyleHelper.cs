/*
 * Tracks the single TreeViewItem that is innermost under the mouse and exposes this as the
 * read-only attached property IsMouseDirectlyOverItem. Class handlers on the mouse enter and leave
 * events of every TreeViewItem clear the previous item and raise a bubbling UpdateOverItem event
 * from Mouse.DirectlyOver. The first TreeViewItem the event reaches becomes current, and
 * invalidating the property makes its coercion callback return true only for that item. The
 * IsIgnoreSelectColor attached property is only declared here.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;

namespace Garlatix
{
    public static class TreeViewStyleHelper
    {
        /// <summary>
        /// This is a single static field shared by every TreeView in the process: at most one item
        /// is current at a time.
        /// </summary>
        private static TreeViewItem _currentItem = null;

        /// <summary>
        /// The property is never set directly; its value comes only from the coercion callback each
        /// time the property is invalidated.
        /// </summary>
        private static readonly DependencyPropertyKey IsMouseDirectlyOverItemKey =
        DependencyProperty.RegisterAttachedReadOnly(
        "IsMouseDirectlyOverItem",
        typeof(bool),
        typeof(TreeViewStyleHelper),
        new FrameworkPropertyMetadata(
        (PropertyChangedCallback)null,
        new CoerceValueCallback(CalculateIsMouseDirectlyOverItem)));

        public static readonly DependencyProperty IsMouseDirectlyOverItemProperty =
        IsMouseDirectlyOverItemKey.DependencyProperty;

        /// <summary>
        /// The event bubbles, so when it is raised on an inner element it reaches the nearest
        /// TreeViewItem ancestor first.
        /// </summary>
        private static readonly RoutedEvent UpdateOverItemEvent =
        EventManager.RegisterRoutedEvent(
        "UpdateOverItem",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(TreeViewStyleHelper)
        );

        public static bool GetIsMouseDirectlyOverItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMouseDirectlyOverItemProperty);
        }


        public static readonly DependencyProperty IsIgnoreSelectColorProperty =
            DependencyProperty.RegisterAttached("IsIgnoreSelectColor", typeof(bool), typeof(TreeViewStyleHelper), new PropertyMetadata(false));

        public static void SetIsIgnoreSelectColor(TreeViewItem item, bool value)
        {
            item.SetValue(IsIgnoreSelectColorProperty, value);
        }
        public static bool GetIsIgnoreSelectColorProperty(TreeViewItem item)
        {
            return (bool)item.GetValue(IsIgnoreSelectColorProperty);
        }

        /// <summary>
        /// The class handlers are registered only when this static constructor runs, which happens
        /// the first time a member of the class is used. The mouse handlers pass true so they run
        /// even for events already handled.
        /// </summary>
        static TreeViewStyleHelper()
        {
            EventManager.RegisterClassHandler(
                typeof(TreeViewItem), UIElement.MouseEnterEvent, new MouseEventHandler(OnMouseTransition), true);

            EventManager.RegisterClassHandler(
                typeof(TreeViewItem), UIElement.MouseLeaveEvent, new MouseEventHandler(OnMouseTransition), true);

            // This handler does not receive handled events, and OnUpdateOverItem marks the event
            // handled, so only the innermost item claims it.
            EventManager.RegisterClassHandler(
                typeof(TreeViewItem), UpdateOverItemEvent, new RoutedEventHandler(OnUpdateOverItem));
        }

        private static object CalculateIsMouseDirectlyOverItem(DependencyObject item, object value)
        {
            if (item == _currentItem)
            {
                return true;
            }

            return false;
        }

        private static void OnUpdateOverItem(object sender, RoutedEventArgs args)
        {
            _currentItem = sender as TreeViewItem;
            // Invalidating the property reruns the coercion, which now returns true for the new
            // item.
            _currentItem.InvalidateProperty(IsMouseDirectlyOverItemProperty);
            args.Handled = true;
        }

        private static void OnMouseTransition(object sender, MouseEventArgs args)
        {
            lock (IsMouseDirectlyOverItemProperty)
            {
                // The old item is cleared and invalidated first, so its value drops to false
                // before any other item is claimed.
                if (_currentItem != null)
                {
                    TreeViewItem oldItem = _currentItem;
                    _currentItem = null;
                    oldItem.InvalidateProperty(IsMouseDirectlyOverItemProperty);
                }

                // The element under the mouse may be a child inside an item; the bubbling event
                // carries the claim up to its item. When nothing is under the mouse, no item stays
                // current.
                IInputElement overItem = Mouse.DirectlyOver;
                if (overItem != null)
                {
                    var updateOverItem = new RoutedEventArgs(UpdateOverItemEvent);
                    overItem.RaiseEvent(updateOverItem);
                }
            }
        }

    }
}
