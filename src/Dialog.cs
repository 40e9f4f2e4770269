/*
 * Window subclass for dialogs: it takes the system menu-bar brush as its background, stays out of
 * the taskbar, and removes its title-bar icon once the HWND exists. The ClosingMode attached
 * property lets a close request hide the window instead of closing it, and the new Close method
 * bypasses that so the dialog really closes. When ControlBoxes is None at load, a message hook
 * swallows Alt+F4.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Garlatix
{
    /// <summary>
    /// Dialog window with title bar icons
    /// </summary>
    public class Dialog : Window
    {
        /// <summary>
        /// Alt+F4 arrives as a system key-down message whose wParam is the F4 virtual key.
        /// </summary>
        private static readonly int WM_SYSKEYDOWN = 0x0104;
        private static readonly int VK_F4 = 0x73;

        /// <summary>
        /// The default is Close, so the dialog closes normally unless Cancel is set.
        /// </summary>
        public static readonly DependencyProperty ClosingModeProperty =
            DependencyProperty.RegisterAttached("ClosingMode", typeof(DialogClosingMode), typeof(Dialog), new PropertyMetadata(DialogClosingMode.Close));

        public static void SetClosingMode(DependencyObject dp, DialogClosingMode value)
        {
            dp.SetValue(ClosingModeProperty, value);
        }

        public static DialogClosingMode GetClosingMode(DependencyObject dp)
        {
            return (DialogClosingMode)dp.GetValue(ClosingModeProperty);
        }

        private bool _closed;

        public Dialog()
        {
            // The background is resolved from the system menu-bar brush resource key.
            var res = new DynamicResourceExtension(SystemColors.MenuBarBrushKey);

            this.SetValue(BackgroundProperty, res.ProvideValue(new ValueProvider()));

            ShowInTaskbar = false;
            Closing += OnClosing;

            Loaded +=
                (o, e) =>
                {
                    // The hook is added only when ControlBoxes is exactly None at load time; a
                    // later change to ControlBoxes does not add or remove it.
                    if (CaptionBoxesHelper.GetControlBoxes(this) == ControlBoxes.None)
                    {
                        var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                        source.AddHook(WndProc);
                    }
                };
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // This runs once the HWND exists and before the window is shown, so the ex-style
            // change takes effect without a visible flicker. The base call raises
            // SourceInitialized.
            base.OnSourceInitialized(e);
            CaptionBoxesHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Close uses new, not override, so only calls made through a Dialog-typed reference set
        /// _closed. A call made through a Window reference still goes through OnClosing and may be
        /// turned into Hide.
        /// </summary>
        public new void Close()
        {
            _closed = true;
            Closing -= OnClosing;
            base.Close();
        }

        /// <summary>
        /// In Cancel mode every close request that does not come from Dialog.Close is cancelled and
        /// the window is only hidden, so the same instance can be shown again.
        /// </summary>
        protected virtual void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_closed)
            {
                return;
            }

            if (GetClosingMode(this) == DialogClosingMode.Cancel)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                // Marking the message handled stops default processing, so Alt+F4 does not close
                // the window.
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
