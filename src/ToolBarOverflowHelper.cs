/*
 * Provides the GridVisibility attached property for a ToolBar, which shows or hides the overflow
 * grid of the ToolBar's template and changes the main panel border's margin to match. The template
 * parts are looked up by name when the property changes, or from the Loaded event if the toolbar
 * has not loaded yet.
 */
using System.Windows;
using System.Windows.Interop;



namespace Garlatix
{
    public static class ToolBarOverflowHelper
    {
        /// <summary>
        /// The default is Visible, so the overflow grid stays shown until the property is set.
        /// </summary>
        public static readonly DependencyProperty GridVisibilityProperty =
            DependencyProperty.RegisterAttached("GridVisibility", typeof(Visibility), typeof(ToolBarOverflowHelper), new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(VisibilityChanged)));

        public static void SetGridVisibility(System.Windows.Controls.ToolBar o, Visibility vis)
        {
            o.SetValue(GridVisibilityProperty, vis);
        }

        public static Visibility GetGridVisibility(System.Windows.Controls.ToolBar o)
        {
            return (Visibility)o.GetValue(GridVisibilityProperty);
        }
       

        private static void VisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var toolBar = o as System.Windows.Controls.ToolBar;
            if (toolBar == null)
            {
                return;
            }
            var vis = (Visibility)e.NewValue;

            // Template parts only exist once the element is loaded, so the update is deferred
            // until then. Each change made before loading adds another Loaded handler, which
            // applies the property's value at each load, not the value captured here.
            if (!toolBar.IsLoaded)
            {
                toolBar.Loaded +=
                    (sender, ea) =>
                    {
                        updateStyle(GetGridVisibility(toolBar), toolBar);
                    };
            }
            else
            {
                updateStyle(vis, toolBar);
            }
        }

        private static void updateStyle(Visibility vis, System.Windows.Controls.ToolBar toolBar)
        {
            // The parts are found by name in the applied template; a template without a part of
            // that name is skipped without error.
            var grid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (grid != null)
            {
                grid.Visibility = vis;
            }

            var bdr = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (bdr != null)
            {
                // Only Collapsed removes the margin. Visible and Hidden both get a right margin of
                // 11 and a bottom margin of -3, so a Hidden grid still leaves its space.
                if (vis == Visibility.Collapsed)
                {
                    bdr.Margin = new Thickness();
                }
                else
                {
                    bdr.Margin = new Thickness(0, 0, 11, -3);
                }
            }
        }
    }
}
