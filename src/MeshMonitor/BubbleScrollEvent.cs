/*
 * Stops the attached element from using mouse-wheel input itself and passes the wheel on to its
 * parent elements. When attached, it handles the element's PreviewMouseWheel, marks it handled so
 * the element's own MouseWheel never fires, and raises a new bubbling MouseWheel event with the
 * same device, timestamp and delta from that element. Detaching removes the handler before the
 * base detach runs.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// バブリングを使用
    /// </summary>
    public sealed class BubbleScrollEvent : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseWheel += new MouseWheelEventHandler(AssociatedObject_PreviewMouseWheel);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }

        /// <summary>
        /// ホイールイベント
        /// </summary>
        void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;

            var eventnew = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventnew.RoutedEvent = UIElement.MouseWheelEvent;

            this.AssociatedObject.RaiseEvent(eventnew);
        }
    }
}
