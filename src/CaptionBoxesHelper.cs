/*
 * Provides the ControlBoxes attached property for a Window, which removes title-bar buttons and
 * system-menu entries by editing Win32 window styles. A change to the property is applied at once
 * if the window is loaded, and otherwise from its Loaded event, since the style edits work through
 * the window's HWND. updateFlags sets or clears style bits and removes system-menu commands for
 * each ControlBoxes flag. RemoveIcon is a separate call: it reads the same property, switches the
 * dialog-frame extended style and clears the window icons, then forces a frame recalculation so
 * the change shows.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Interop;

using System.Runtime.InteropServices;


namespace Garlatix
{
    /// <summary>
    /// タイトルバーのボックスアイテムを不可視にする
    /// </summary>
    public static class CaptionBoxesHelper
    {
        /// <summary>
        /// These are system-menu command IDs, passed with MF_BYCOMMAND so that RemoveMenu finds
        /// items by command and not by position.
        /// </summary>
        private const int MF_BYCOMMAND = 0x00000000;
        private const int SC_CLOSE = 0xF060;
        private const int SC_MOVE = 0xF010;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_SIZE = 0xF000;
        private const int SC_RESTORE = 0xF120;

        /// <summary>
        /// These are window style bits (GWL_STYLE), an extended style bit (GWL_EXSTYLE), and
        /// SetWindowPos flags.
        /// </summary>
        const UInt32 WS_SYSMENU = 0x80000;
        const UInt32 WS_MINIMIZEBOX = 0x20000;
        const UInt32 WS_MAXIMIZEBOX = 0x10000;
        const UInt32 WS_EX_DLGMODALFRAME = 0x0001;
        const UInt32 SWP_NOSIZE = 0x0001;
        const UInt32 SWP_NOMOVE = 0x0002;
        const UInt32 SWP_NOZORDER = 0x0004;
        const UInt32 SWP_NOACTIVATE = 0x0010;
        const UInt32 SWP_FRAMECHANGED = 0x0020; /* The frame changed: send WM_NCCALCSIZE */
        const uint WM_SETICON = 0x0080;
        const int MF_BYPOSITION = 0x400;
        const int GWL_EXSTYLE = -20;
        const int GWL_STYLE = -16;

        //アイコンが非表示の場合に再描画しないと表示が残ってしまうためのWM(Windows messager)コマンド
        private const int ICON_SMALL = 0;
        /// <summary>
        /// These are the wParam values of WM_SETICON for the small and the large icon.
        /// </summary>
        private const int ICON_BIG = 1;

        #region DllImport
        [DllImport("user32")]
        private static extern UInt32 GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32")]
        private static extern UInt32 SetWindowLong(IntPtr hWnd, int index, UInt32 dwLong);

        [DllImport("user32")]
        static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32")]
        static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32")]
        extern static int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);

        [DllImport("User32")]
        extern static IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("User32")]
        extern static int GetMenuItemCount(IntPtr hMenu);

        #endregion // DllImport

        /// <summary>
        /// The default is ControlBoxes.All, and controlBoxesChanged runs on every change of the
        /// value.
        /// </summary>
        public static readonly DependencyProperty ControlBoxesProperty =
            DependencyProperty.RegisterAttached("ControlBoxes", typeof(ControlBoxes), typeof(CaptionBoxesHelper), new PropertyMetadata(ControlBoxes.All, new PropertyChangedCallback(controlBoxesChanged)));

        public static void SetControlBoxes(DependencyObject dp, ControlBoxes value)
        {
            dp.SetValue(ControlBoxesProperty, value);
        }

        public static ControlBoxes GetControlBoxes(DependencyObject dp)
        {
            return (ControlBoxes)dp.GetValue(ControlBoxesProperty);
        }

        /// <summary>
        /// The property is ignored on anything that is not a Window.
        /// </summary>
        private static void controlBoxesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var window = o as Window;
            if (window == null)
            {
                return;
            }

            var cb = (ControlBoxes)e.NewValue;
            // Each change made before load adds another Loaded handler holding the value it was
            // given; the handlers run in the order they were added, so the last value set is
            // applied last.
            if (!window.IsLoaded)
            {
                window.Loaded +=
                    (sender, ea) =>
                    {
                        updateStyleOfWindow(cb, window);
                    };
            }
            else
            {
                updateStyleOfWindow(cb, window);
            }
        }

        private static void updateStyleOfWindow(ControlBoxes cb, Window window)
        {
            var helper = new WindowInteropHelper(window);
            var hwnd = helper.Handle;

            // This is a read-modify-write of the style, so bits that updateFlags does not touch
            // are kept.
            var style = GetWindowLong(hwnd, GWL_STYLE);
            var newStyle = updateFlags(hwnd, cb, style);
            SetWindowLong(hwnd, GWL_STYLE, newStyle);
        }

        /// <summary>
        /// ウィンドウのタイトルバーのアイコンを消す
        /// </summary>
        /// <param name="window"></param>
        public static void RemoveIcon(Window window)
        {
            // The handle and the ControlBoxes value are read at call time, so this needs a window
            // whose HWND already exists, as in Dialog.OnSourceInitialized.
            var helper = new WindowInteropHelper(window);
            var hwnd = helper.Handle;

            var cb = GetControlBoxes(window);

            var exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            var newExStyle = UpdateFlagsEx(cb, exStyle, hwnd);
            if (exStyle != newExStyle)
            {
                SetWindowLong(hwnd, GWL_EXSTYLE, newExStyle);
            }

            if (exStyle != newExStyle)
            {
                // SWP_FRAMECHANGED makes Windows recalculate and redraw the non-client frame;
                // without it the extended-style change would not show until the next frame update.
                SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0,
                        SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
            }
        }

        private static uint updateFlags(IntPtr hWnd, ControlBoxes cb, uint flags)
        {
            // With bRevert set to false, GetSystemMenu returns the window's own copy of the system
            // menu, which RemoveMenu can edit.
            var hMenu = GetSystemMenu(hWnd, false);

            // For each flag, a present flag sets its style bit, and an absent flag clears the bit
            // and removes the matching menu command. A missing Maximize removes both Maximize and
            // Restore. Resize only removes the Size command and changes no style bit.
            if (cb.HasFlag(ControlBoxes.Minimize))
            {
                flags |= WS_MINIMIZEBOX;
            }
            else
            {
                flags &= ~WS_MINIMIZEBOX;
                RemoveMenu(hMenu, SC_MINIMIZE, MF_BYCOMMAND);
            }

            if (cb.HasFlag(ControlBoxes.Maximize))
            {
                flags |= WS_MAXIMIZEBOX;
            }
            else
            {
                flags &= ~WS_MAXIMIZEBOX;
                RemoveMenu(hMenu, SC_MAXIMIZE, MF_BYCOMMAND);
                RemoveMenu(hMenu, SC_RESTORE, MF_BYCOMMAND);
            }

            if (cb.HasFlag(ControlBoxes.Control))
            {
                flags |= WS_SYSMENU;
            }
            else
            {
                flags &= ~WS_SYSMENU;
                RemoveMenu(hMenu, SC_CLOSE, MF_BYCOMMAND);
            }

            if (!cb.HasFlag(ControlBoxes.Resize))
            {
                RemoveMenu(hMenu, SC_SIZE, MF_BYCOMMAND);
            }

            return flags;
        }

        private static UInt32 UpdateFlagsEx(ControlBoxes cb, UInt32 flags, IntPtr hwnd)
        {
            // With Icon present the dialog-modal frame is cleared. Without it the frame is set and
            // both icons are reset to null, which sends WM_SETICON even when the style is already
            // set.
            if (cb.HasFlag(ControlBoxes.Icon))
            {
                flags &= ~WS_EX_DLGMODALFRAME;
            }
            else
            {
                flags |= WS_EX_DLGMODALFRAME;
                SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_SMALL, IntPtr.Zero);
                SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_BIG, IntPtr.Zero);
            }

            return flags;
        }
    }
}
