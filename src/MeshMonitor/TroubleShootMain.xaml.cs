/*
 * Troubleshooting dialog for one floor map that passes its tree, map and slider input on to
 * listeners through its public events rather than acting on it itself. Tree selection walks from
 * the chosen container up to the root to collect an endpoint address and a selected-node address.
 * Map selection and zoom requests clear the tree selection or step the zoom slider. The converters
 * below feed the XAML bindings with icons, flattened child lists, widths, error-marker offsets and
 * highlight brushes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Garlatix.MeshMonitor
{
    public partial class TroubleShootMain : Dialog
    {
        private const int Change_1min = 1;
        private const int Change_5min = 300;
        private const int Change_10min = 600;

        /// <summary>
        /// Raised from MapControl_NodeSelectionChangeRequest with the map's own arguments passed
        /// through unchanged.
        /// </summary>
        public System.EventHandler<NodeSelectionChangeEventArgs> NodeSelectionChangeRequest;
        /// <summary>
        /// Raised on every tree selection change, and also with both addresses null when a click on
        /// the tree clears the selection.
        /// </summary>
        public System.EventHandler<NodeSelectionChangeEventArgs> TreeViewSelectedChanged;
        /// <summary>
        /// Raised with null event arguments, so handlers must read slider state from the dialog
        /// itself.
        /// </summary>
        public System.EventHandler<EventArgs> TimeSliderValueChanged;

        public TroubleShootMain(string floorMapName)
        {
            InitializeComponent();
            // The floor map name is passed as the only format argument of the resource title
            // string.
            Title = string.Format(Properties.Resources.Title_TroubleShoot, floorMapName);
        }

        #region Public Events
        /// <summary>
        /// Invoked when an error marker is clicked, carrying the DateTime that the marker image
        /// holds in its Tag.
        /// </summary>
        public System.EventHandler<ErrorMarkerClickedEventArgs> ShowErrorRequest { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Clears the current selection if the item implements ISelectable, then reports a null
        /// selection to subscribers.
        /// </summary>
        private void TreeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DeviceLogTree.SelectedItem is ISelectable selectedItem)
            {
                selectedItem.IsSelected = false;
            }
            // TreeViewItemがリストの枠外でクリックが行われる場合があるので、開いてるリストの選択解除は明示的に呼ぶ
            TreeViewItemSelected(this, null);
        }

        /// <summary>
        /// Clicks are ignored unless the sender is an Image whose Tag is a DateTime, so markers
        /// without a timestamp raise nothing.
        /// </summary>
        private void ErrorMarker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            if (image != null && image.Tag != null && image.Tag is DateTime)
            {
                DateTime timeStamp = (DateTime)image.Tag;
                ShowErrorRequest?.Invoke(sender, new ErrorMarkerClickedEventArgs(timeStamp));
            }
        }

        /// <summary>
        /// Selects the item under the pointer on right click; marking the event handled stops
        /// ancestor items that receive the bubbling event from taking the selection.
        /// </summary>
        private void TreeViewItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeViewItem item)
            {
                item.IsSelected = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds a NodeSelectionChangeEventArgs from the selected item and its ancestors and
        /// raises TreeViewSelectedChanged with it.
        /// </summary>
        private void TreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            string endptlog = null;
            string selectedlog = null;

            // e is null only when called from TreeView_MouseDown, in which case both addresses
            // stay null.
            if (e != null)
            {
                TreeViewItem item = e.OriginalSource as TreeViewItem;
                // TreeView上で選択された場合、ItemsControlFormItemContainerを呼び出すと親要素のTreeViewItemに切り替わる
                // e.OriginalSourceでTreeViewItemを取得することによって制御する
                TreeViewItem parentItem = ItemsControl.ItemsControlFromItemContainer(item) as TreeViewItem;

                object dataContext = item.DataContext;
                // EP/SelectedNode判断用の情報を取得して、親要素へ
                while (true)
                {
                    // The loop runs up to the root and each match overwrites the earlier one, so
                    // for any kind the outermost ancestor wins. Example: selecting a DeviceLog
                    // under a TargetDeviceInfo sets endptlog on the first pass and selectedlog on
                    // the second, then stops.
                    if (dataContext is TargetDeviceInfo targetDeviceInfo)
                    {
                        selectedlog = targetDeviceInfo.EthernetAddress;
                    }
                    else if (dataContext is AmcMeshChildrenInfo amcMeshChildren)
                    {
                        selectedlog = amcMeshChildren.EthernetAddress;
                    }
                    else if (dataContext is DeviceLog endptLog)
                    {
                        endptlog = endptLog.EthernetAddress;
                    }
                    // The top-level item's container is the TreeView, not a TreeViewItem, so
                    // parentItem becomes null there and the walk ends after that item has been
                    // examined.
                    if (parentItem == null)
                    {
                        break;
                    }
                    item = parentItem;
                    parentItem = ItemsControl.ItemsControlFromItemContainer(item) as TreeViewItem;
                    dataContext = item.DataContext;
                }
            }

            // SelectNodeの通知先となる処理
            TreeViewSelectedChanged?.Invoke(this, new NodeSelectionChangeEventArgs(endptlog, selectedlog));
        }

        private void SliderValueChanged(object sender, EventArgs e)
        {
            TimeSliderValueChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Marking the request handled stops the surrounding scroll viewer from scrolling to an
        /// item when it is selected or focused.
        /// </summary>
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Forwards map zoom requests to the zoom slider one step at a time; other argument types
        /// are ignored.
        /// </summary>
        private void MapControl_ScaleChangeRequest(object sender, RoutedEventArgs e)
        {
            if (e is ScaleChangeRequestEventArgs args)
            {
                if (args.ZoomUp)
                {
                    ZoomSlider.ZoomUp();
                }
                else
                {
                    ZoomSlider.ZoomDown();
                }
            }
        }

        private void MapControl_NodeSelectionChangeRequest(object sender, RoutedEventArgs e)
        {
            if (e is NodeSelectionChangeEventArgs args)
            {
                // A null or empty address means the map deselected its node, so the tree's
                // selection is cleared to match before the request is forwarded.
                if (string.IsNullOrEmpty(args.SelectedNodeAddr))
                {
                    if (DeviceLogTree.SelectedItem is ISelectable selectedItem)
                    {
                        selectedItem.IsSelected = false;
                    }
                }
                NodeSelectionChangeRequest?.Invoke(this, args);
            }
        }

        /// <summary>
        /// Up and Down move the selection among siblings inside the same parent item.
        /// </summary>
        private void TreeViewItem_KeyDown(object sender,KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // イベント送信元が子要素の時に親要素を参照できなくなる場所が1箇所だけあるので、先に確認する
                TreeViewItem node = sender as TreeViewItem;
                if (node == null)
                {
                    return;
                }
                TreeViewItem parentNode = node.GetVisualParent<TreeViewItem>();
                if (parentNode == null)
                {
                    return;
                }
                // Items with no TreeViewItem two levels up return without setting Handled, so the
                // TreeView's default arrow-key behavior applies to them.
                if(parentNode.GetVisualParent<TreeViewItem>() == null)
                {
                    return;
                }
                ItemContainerGenerator generator = parentNode.ItemContainerGenerator;
                // Example: at index 2, Up selects index 1 and Down selects index 3. At index 0, Up
                // does nothing.
                int index = generator.IndexFromContainer(node);
                if (index > 0 && e.Key == Key.Up)
                {
                    // 上矢印が押されていたら1つ前の要素にコントロールを移す
                    if (generator.ContainerFromIndex(index - 1) is TreeViewItem previouseNode)
                    {
                        previouseNode.IsSelected = true;
                    }
                }
                else if (e.Key == Key.Down)
                {
                    // 下矢印が押されていたら次の要素にコントロールを移す
                    if (generator.ContainerFromIndex(index + 1) is TreeViewItem nextNode)
                    {
                        nextNode.IsSelected = true;
                    }
                }
                // Handled is set even when nothing moved, so at these levels the arrow keys never
                // leave the sibling group.
                e.Handled = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// デバイスログ選択時イベント引数
    /// </summary>
    public class DeviceLogSelectedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only wrapper that exposes the selected DeviceLog to event handlers.
        /// </summary>
        DeviceLog _log;

        public DeviceLogSelectedChangedEventArgs(DeviceLog log)
        {
            _log = log;
        }

        public DeviceLog DeviceLog
        {
            get { return _log; }
        }
    }

    /// <summary>
    /// デバイスログ選択時イベント引数
    /// </summary>
    public class TargetDeviceLogSelectedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only wrapper that exposes the selected TargetDeviceInfo to event handlers.
        /// </summary>
        TargetDeviceInfo _log;

        public TargetDeviceLogSelectedChangedEventArgs(TargetDeviceInfo log)
        {
            _log = log;
        }

        public TargetDeviceInfo TargetDeviceLog
        {
            get { return _log; }
        }
    }

    /// <summary>
    /// Expects exactly three values: mode type, device status and log status. Any mismatch in count
    /// or type returns null, which leaves the bound image empty.
    /// </summary>
    public class DeviceLogIconConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() != 3)
            {
                return null;
            }
            if (!(values[0] is DeviceModeType modeType))
            {
                return null;
            }
            if (!(values[1] is DeviceStatus status))
            {
                return null;
            }
            if (!(values[2] is DeviceLogStatus selected))
            {
                return null;
            }
            string modeTypeName = FloorListIconConverter.GetModeTypeName(modeType);
            string running;
            // Only DeviceFound and DeviceError have their own names; every other status uses the
            // Unknown icon.
            switch (status)
            {
                case DeviceStatus.DeviceFound:
                    running = "Running";
                    break;
                case DeviceStatus.DeviceError:
                    running = "NotFound";
                    break;
                default:
                    running = "Unknown";
                    break;
            }
            // Only Selected_DeviceLog gets the selected variant. Example: a found device selected
            // this way resolves to "<mode>_Running_List_Select.png", and Selected_TargetDeviceLog
            // gets the plain icon.
            string isSelect = selected == DeviceLogStatus.Selected_DeviceLog ? "_Select" : "";
            return FloorListIconConverter.GetNodeIcon($"{modeTypeName}_{running}_List{isSelect}.png");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Flattens the bound values into one list for use as a child item source, keeping their order.
    /// It drops nulls and the listed group types that have no children, so empty groups do not
    /// appear.
    /// </summary>
    public class DeviceLogTemplateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<object> list = new List<object>();

            foreach (var value in values)
            {
                if (value != null)
                {
                    if (value is ConnectLog && ((ConnectLog)value).Children.Count == 0)
                    {
                        continue;
                    }
                    if (value is RouteLog && ((RouteLog)value).Children.Count == 0)
                    {
                        continue;
                    }
                    if (value is StationLog && ((StationLog)value).Children.Count == 0)
                    {
                        continue;
                    }
                    if (value is AmcMeshRootLog && ((AmcMeshRootLog)value).Children.Count == 0)
                    {
                        continue;
                    }
                    if (value is AmcMeshConnectionBandLevel && ((AmcMeshConnectionBandLevel)value).Children.Count == 0)
                    {
                        continue;
                    }
                    if (value is AmcMeshChildrenBandLevel && ((AmcMeshChildrenBandLevel)value).Children.Count == 0)
                    {
                        continue;
                    }
                    // Sequences of TargetDeviceInfo are expanded so that each endpoint becomes its
                    // own list entry. An empty sequence adds nothing, and the sequence object
                    // itself is never added.
                    if (value is IEnumerable<TargetDeviceInfo>)
                    {
                        if(((IEnumerable<TargetDeviceInfo>)value).Count()!=0)
                        {
                            foreach (TargetDeviceInfo deviceLogEndPoint in (IEnumerable<TargetDeviceInfo>)value)
                            {
                                list.Add(deviceLogEndPoint);
                            }
                        }
                        continue;
                    }
                    list.Add(value);
                }
            }

            return list;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DeviceLogListMaxWidthConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns the panel width (second value) minus the numeric converter parameter. Example: a
        /// panel of 400 with parameter "120" gives 280.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double width = (double)values[0];
            double panelWidth = (double)values[1];
            double removeWidth = 0;
            // If the parameter does not parse, removeWidth stays 0 and the full panel width is
            // returned.
            double.TryParse(parameter.ToString(), out removeWidth);
            return panelWidth - removeWidth;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary> エラーアイコン表示位置調整コンバーター </summary>
    public class ErrorIconPositionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the time between the log start and an error into a horizontal offset on the
        /// slider track. Any missing or mistyped value gives 0.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double retval = 0.0;
            if (values.Count() != 5)
            {
                return retval;
            }
            if (!(values[0] is DateTime errorTime))
            {
                return retval;
            }
            if (!(values[1] is DateTime logTime))
            {
                return retval;
            }
            if (!(values[2] is double margin))
            {
                return retval;
            }
            if (!(values[3] is double moveWidth))
            {
                return retval;
            }
            if (!(values[4] is int sliderMaximum))
            {
                return retval;
            }

            TimeSpan diff = errorTime - logTime;
            // エラーアイコン位置＝（移動可能範囲幅/タイマースライダー最大値）×経過秒数ーマージン/2
            double timeMoveWidth = (moveWidth  / sliderMaximum) * diff.TotalSeconds;
            // Example: a move width of 600, a slider maximum of 300 and an error 90 s after the
            // log time give 2 × 90 = 180. Subtracting half of a 16 margin gives 172. Errors
            // earlier than the log time give negative offsets.
            retval = timeMoveWidth - margin / 2;

            return retval;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
             throw new NotSupportedException();
        }
    }

    public class DeviceLogBorderConverter : IMultiValueConverter
    {
        /// <summary>
        /// Brushes are static, so every binding that uses this converter shares the same instances.
        /// </summary>
        private static Brush DefaultBrush = new SolidColorBrush(Colors.Transparent);
        private static Brush SelectedBrush = new SolidColorBrush(Colors.SkyBlue);
        private static Brush SelectedNodeBrush = new SolidColorBrush(Color.FromRgb(46, 234, 6));
        private static Brush EndpointNodeBrush = new SolidColorBrush(Color.FromRgb(255, 165, 88));
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() != 2)
            {
                return DefaultBrush;
            }
            if (!(values[0] is DeviceLogStatus logStatus))
            {
                return DefaultBrush;
            }
            if (!(values[1] is bool isSelected))
            {
                return DefaultBrush;
            }
            // The two selection statuses take precedence over the tree's own selected flag, so a
            // highlighted node keeps its color even while selected.
            switch (logStatus)
            {
                case DeviceLogStatus.Selected_DeviceLog:
                    return SelectedNodeBrush;
                case DeviceLogStatus.Selected_TargetDeviceLog:
                    return EndpointNodeBrush;
            }
            // Sky blue marks an ordinary selection only when the log status is neither selection
            // kind.
            if (isSelected)
            {
                return SelectedBrush;
            }
            return DefaultBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Single-value counterpart of DeviceLogBorderConverter that uses lighter fills for the same
    /// two statuses and transparent for everything else, including non-status values.
    /// </summary>
    public class DeviceLogBackgroundConverter : IValueConverter
    {
        private static Brush DefaultBrush = new SolidColorBrush(Colors.Transparent);
        private static Brush SelectedNodeBrush = new SolidColorBrush(Color.FromRgb(155, 252, 135));
        private static Brush EndpointNodeBrush = new SolidColorBrush(Color.FromRgb(255, 208, 160));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is DeviceLogStatus logStatus))
            {
                return DefaultBrush;
            }
            switch (logStatus)
            {
                case DeviceLogStatus.Selected_DeviceLog:
                    return SelectedNodeBrush;
                case DeviceLogStatus.Selected_TargetDeviceLog:
                    return EndpointNodeBrush;
                default:
                    return DefaultBrush;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
