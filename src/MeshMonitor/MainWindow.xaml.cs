using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// The main window: the view of MainWindowModel. It raises the model's callbacks that only
    /// the window's controls can raise; MainWindowPresenter handles them.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowModel _viewModel;

        /// <summary>
        /// The newly selected item of the connection tree (a DeviceConnectInfo or anything else)
        /// </summary>
        public event EventHandler<object> ConnectInfoSelectionChanged;

        /// <summary>
        /// The newly selected item of the route tree (a DeviceRouteInfo or anything else)
        /// </summary>
        public event EventHandler<object> RouteInfoSelectionChanged;

        /// <summary>
        /// A click on the map asks to select a node (an empty address selects none)
        /// </summary>
        public event EventHandler<NodeSelectionChangeEventArgs> NodeSelectionChangeRequest;

        public MainWindow(MainWindowModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            // The model applies the saved column widths and sort to these columns and saves them.
            viewModel.SearchListColumns = DeviceListGrid.Columns;
            DeviceListGrid.Sorting += viewModel.SearchListSorting;
        }

        public void ZoomUp()
        {
            ZoomSlider.ZoomUp();
        }

        public void ZoomDown()
        {
            ZoomSlider.ZoomDown();
        }

        /// <summary>
        /// A map item gives (map, null), a node item (its map, node). A selection that is only
        /// cleared (its item was removed) is not passed on, so the current map stays.
        /// </summary>
        private void MapInfoTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is MapInfo map)
            {
                _viewModel.FloorMapSelectedChanged?.Invoke(this, new TreeViewSelectedChangedEventArgs(map, null));
            }
            else if (e.NewValue is Node node)
            {
                // By reference: the same device may be placed on more than one map.
                MapInfo owner = _viewModel.MapInfoList.FirstOrDefault(m => m.NodeList.Any(n => ReferenceEquals(n, node)));
                _viewModel.FloorMapSelectedChanged?.Invoke(this, new TreeViewSelectedChangedEventArgs(owner, node));
            }
        }

        /// <summary>
        /// A right click selects the item first, so its menu acts on it. Handled, so the map item
        /// above a node item does not take the selection back.
        /// </summary>
        private void MapInfoTreeItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeViewItem item)
            {
                item.IsSelected = true;
                e.Handled = true;
            }
        }

        private void DeviceListRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridRow row && row.Item is Device device)
            {
                _viewModel.DeviceListRowClicked?.Invoke(sender, new DeviceSelectedEventArgs(device));
            }
        }

        private void RootGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            _viewModel.MouseMove?.Invoke(sender, e);
        }

        private void RootGrid_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            _viewModel.TouchMove?.Invoke(sender, e);
        }

        private void RootGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _viewModel.MouseLeftButtonUp?.Invoke(sender, e);
        }

        private void RootGrid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            _viewModel.TouchUp?.Invoke(sender, e);
        }

        private void MapView_FilterChangeRequest(object sender, RoutedEventArgs e)
        {
            if (e is FilterChangeRequestEventArgs args)
            {
                _viewModel.FilterChangeRequest?.Invoke(sender, args);
            }
        }

        private void MapView_NodeSelectionChangeRequest(object sender, RoutedEventArgs e)
        {
            if (e is NodeSelectionChangeEventArgs args)
            {
                NodeSelectionChangeRequest?.Invoke(this, args);
            }
        }

        private void MapView_ScaleChangeRequest(object sender, RoutedEventArgs e)
        {
            if (e is ScaleChangeRequestEventArgs args)
            {
                if (args.ZoomUp)
                {
                    ZoomUp();
                }
                else
                {
                    ZoomDown();
                }
            }
        }

        private void ConnectInfoTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ConnectInfoSelectionChanged?.Invoke(this, e.NewValue);
        }

        private void RouteInfoTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            RouteInfoSelectionChanged?.Invoke(this, e.NewValue);
        }
    }
}
