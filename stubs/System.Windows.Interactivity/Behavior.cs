// Stand-in for the Blend SDK library System.Windows.Interactivity, which is not served here: just
// the Behavior<T> members that BubbleScrollEvent uses.
using System.Windows;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A behaviour attached to one element of type T.
    /// </summary>
    public abstract class Behavior<T> where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        /// <summary>
        /// Attaches the behaviour to element and calls OnAttached.
        /// </summary>
        public void Attach(T element)
        {
            AssociatedObject = element;
            OnAttached();
        }

        /// <summary>
        /// Calls OnDetaching, then lets the element go.
        /// </summary>
        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
