/*
 * Drives the monitor's main window. It builds the view model and the window, binds their commands
 * and events to handlers here, and reacts to the DataManager singleton's device, map and mesh
 * events. Device and mesh updates flow through OnDeviceUpdated and OnMeshUpdated into
 * AfterDeviceStatusUpdated, which refreshes the selected node's property panes and sets a flag
 * that a background loop polls to redraw mesh lines. Floor maps are added, imported, removed and
 * saved here, and devices dragged from the searched list onto the current map raise the device's
 * RetainCount. Window layout and options are restored from ProgramSettings in the constructor and
 * written back when the window closes.
 */
using Garlatix.MeshMonitor.Properties;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// Holds all presenter state for one main window; the constructor creates the view model and
	/// the window, and ShowWindow then shows it and starts the line watcher.
	/// </summary>
	public class MainWindowPresenter
	{
		/// <summary>
		/// Tracks a drag from the device list: DragStart sets ListToMap, DragMoved acts only in
		/// that state, and DragEnd resets it to None.
		/// </summary>
		public enum DraggingStatus
		{
			None,
			ListToMap,
			OnMap
		}

		/// <summary>
		/// Upper bound on floor maps, checked by AddFloorMap and by Import before a new map is
		/// added; an import that overwrites a map of the same name is not counted against it.
		/// </summary>
		private const int MaxFloorNum = 8;

		/// <summary>
		/// Upper bound on nodes per floor map, checked in Drop; a drop onto a map that already has
		/// 32 nodes shows a message and adds nothing.
		/// </summary>
		private const int MaxDeviceNum = 32;

		/// <summary>
		/// Watcher sleep step in milliseconds; with WatcherWorkTime at 1000, the redraw check runs
		/// once every ten steps.
		/// </summary>
		private const int WatcherInterval = 100;

		private const int WatcherWorkTime = 1000;

		private const double TreeViewItemHeight = 22.0;

		/// <summary>
		/// Shared DataManager singleton that raises the device, map and mesh events and carries out
		/// the service requests.
		/// </summary>
		private DataManager _manager;

		private MainWindow _window;

		private MainWindowModel _viewModel;

		private AboutDialog _aboutDialog;

		private LicenseDialogPresenter _licenseDialog;

		private Device _draggingDevice;

		private DeviceImage _draggingDeviceImage;

		private DeviceImageAdorner _draggingAdorner;

		private UIElement _dragsourceUIElement;

		private Point _dragStartMousePoint;

		private DraggingStatus _draggingStatus;

		private OptionDialogPresenter _optionDialog;

		/// <summary>
		/// Option values captured before the option dialog opens and refreshed after each accepted
		/// change, so SettingChanged can tell which values differ.
		/// </summary>
		private ProgramSettings.SettingData.OptionSettingData _oldSetting;

		/// <summary>
		/// Set by AfterDeviceStatusUpdated and cleared by the watcher through SetMeshUpdatedStatus;
		/// true means the mesh lines need redrawing.
		/// </summary>
		private bool _isMeshUpdated;

		/// <summary>
		/// True while a watcher task is running; StartWatcher returns early while it is set.
		/// </summary>
		private bool _isWatcherWorking;

		/// <summary>
		/// Polled by the watcher loop on each step; StopWatcher sets it when the window closes.
		/// </summary>
		private bool _watcherStop;

		/// <summary>
		/// True while a route filter change is being confirmed or applied; the watcher skips line
		/// redraws during that time.
		/// </summary>
		private bool _isSetFilterDoing;

		/// <summary>
		/// Placeholder text shown in the property panes for values that are missing, and for some
		/// that are zero.
		/// </summary>
		private static string InvalidValueText = "---";

		public MainWindow Window => _window;

		public MainWindowPresenter()
		{
			_dragStartMousePoint = new Point(-1.0, -1.0);
			// The view model is built first because InitializeWindow passes it to the MainWindow
			// constructor.
			InitializeViewModel();
			InitializeWindow();
			_manager = DataManager.Instance;
			// From here on, the manager's events feed OnDeviceUpdated, OnMapInfoUpdated and
			// OnMeshUpdated.
			_manager.DeviceUpdated += OnDeviceUpdated;
			_manager.MapInfoListUpdated += OnMapInfoUpdated;
			_manager.MeshUpdated += OnMeshUpdated;
			// Settings are applied only after the window exists, because LoadSettings reads
			// MinWidth and writes the window's size and position.
			LoadSettings();
		}

		/// <summary>
		/// Binds every command and event the view model exposes to handlers in this presenter, and
		/// seeds pane visibility, the brightness mask and the color bar from ProgramSettings.
		/// </summary>
		private void InitializeViewModel()
		{
			_viewModel = new MainWindowModel();
			// The map and node context commands and their Tree variants share the same handlers
			// and can-execute checks, so both menus behave the same.
			_viewModel.MapContextClicked = new RelayCommand(OnTreeMapContextClicked, CanTreeMapContextClick);
			_viewModel.NodeContextClicked = new RelayCommand(OnTreeNodeContextClicked, CanTreeNodeContextClick);
			_viewModel.DeviceContextMenuCommand = new RelayCommand(OnDeviceContextMenuClick, CanDeviceContextMenuClick);
			_viewModel.TreeMapContextClicked = new RelayCommand(OnTreeMapContextClicked, CanTreeMapContextClick);
			_viewModel.TreeNodeContextClicked = new RelayCommand(OnTreeNodeContextClicked, CanTreeNodeContextClick);
			_viewModel.MenuSelected = new RelayCommand(OnMenuItemClicked, CanMenuItemClick);
			_viewModel.ScaleMenuClicked = new RelayCommand(OnScaleMenuClicked);
			_viewModel.ToolBarButtonClicked = new RelayCommand(OnToolBarButtonClicked, CanToolBarButtonClick);
			_viewModel.FloorMapButtonClicked = new RelayCommand(OnFloorMapButtonClicked, CanFloorMapButtonClick);
			_viewModel.ReloadButtonClicked = new RelayCommand(OnReloadButtonClicked, CanReloadButtonClick);
			_viewModel.FloorMapSelectedChanged += OnFloorMapSelectedChanged;
			_viewModel.DeviceListRowClicked += OnDeviceListRowClicked;
			_viewModel.FloorMapClicked += OnFloorMapClicked;
			_viewModel.ViewerCloseButtonClicked = new RelayCommand(OnViewerCloseButtonClicked);
			// Mouse and touch moves and releases go to the same handlers, which check for
			// TouchEventArgs wherever they read a position.
			_viewModel.MouseMove += OnPreviewMouseMove;
			_viewModel.TouchMove += OnPreviewMouseMove;
			_viewModel.MouseLeftButtonUp += OnMouseLeftButtonUp;
			_viewModel.TouchUp += OnMouseLeftButtonUp;
			_viewModel.LoopDetectedEvent += OnLoopDetected;
			_viewModel.FilterChangeRequest += OnFilterChangeRequest;
			_viewModel.IsRssiEnabled = ProgramSettings.MainWindowShowRssi;
			_viewModel.IsSearchedListEnabled = ProgramSettings.MainWindowShowList;
			_viewModel.IsDevicePropertyEnabled = ProgramSettings.MainWindowShowProperty;
			_viewModel.MaskSetting = new MaskSetting(ProgramSettings.OptionUseBrightness, ProgramSettings.OptionBrightness);
			_viewModel.ShowColorBar = ProgramSettings.OptionShowColorBar;
		}

		/// <summary>
		/// Creates the window and hooks its events. Closing saves settings, and Closed, which
		/// follows it, stops the watcher and saves the maps.
		/// </summary>
		private void InitializeWindow()
		{
			_window = new MainWindow(_viewModel);
			_window.Closed += OnWindowClosed;
			_window.ConnectInfoSelectionChanged += OnConnectionInfoSelectedChanged;
			_window.RouteInfoSelectionChanged += OnRouteInfoSelectedChanged;
			_window.NodeSelectionChangeRequest += OnNodeSelectionChangeRequest;
			_window.Closing += delegate
			{
				SaveSettings();
			}
			;
			// Maps are loaded on Loaded, when FindChild in SelectMap can reach the window's tree
			// view. The maximized state is also restored here rather than in LoadSettings.
			_window.Loaded += delegate
			{
				_window.WindowState = ProgramSettings.IsMainWindowMaximize ? WindowState.Maximized : WindowState.Normal;
				LoadMapInfo();
			}
			;
		}

		/// <summary>
		/// Restores pane sizes, window bounds and the device list sort from ProgramSettings. Any
		/// size saved as 0 or less falls back to a computed default.
		/// </summary>
		private void LoadSettings()
		{
			// Defaults are derived from the window's minimum width. 8 is a splitter allowance, 220
			// the property pane and 505 the floor map. With MinWidth 1000, for example,
			// floorMapOuterWidth = 1000 - 228 = 772 for the outer map area, and searchListWidth =
			// 772 - 513 = 259 for the device list.
			double splitterWidth = 8.0;
			double devicePropertyWidth = 220.0;
			double floorMapWidth = 505.0;
			double floorMapOuterWidth = _window.MinWidth - (devicePropertyWidth + splitterWidth);
			double searchListWidth = floorMapOuterWidth - (floorMapWidth + splitterWidth);
			// A saved size is used only when it is positive. Every size is a star length, so the
			// grid treats the sizes as proportions; with no saved floor list height, 150 is used.
			_viewModel.FloorListHeight = new GridLength((ProgramSettings.MainWindowFloorListHeight > 0.0) ? ProgramSettings.MainWindowFloorListHeight : 150.0, GridUnitType.Star);
			_viewModel.DevicePropertyHeight = new GridLength((ProgramSettings.MainWindowDeviceInfoHeight > 0.0) ? ProgramSettings.MainWindowDeviceInfoHeight : 300.0, GridUnitType.Star);
			_viewModel.DevicePropertyWidth = new GridLength((ProgramSettings.MainWindowDeviceInfoWidth > 0.0) ? ProgramSettings.MainWindowDeviceInfoWidth : devicePropertyWidth, GridUnitType.Star);
			_viewModel.FloorMapOuterWidth = new GridLength((ProgramSettings.MainWindowFloorMapOuterWidth > 0.0) ? ProgramSettings.MainWindowFloorMapOuterWidth : floorMapOuterWidth, GridUnitType.Star);
			_viewModel.FloorMapWidth = new GridLength((ProgramSettings.MainWindowFloorMapWidth > 0.0) ? ProgramSettings.MainWindowFloorMapWidth : floorMapWidth, GridUnitType.Star);
			_viewModel.SearchListWidth = new GridLength((ProgramSettings.MainWindowDeviceListWidth > 0.0) ? ProgramSettings.MainWindowDeviceListWidth : searchListWidth, GridUnitType.Star);
			// A width and height of 0 both mean no window bounds were saved, so the window opens
			// at its minimum size with its own startup location.
			if (ProgramSettings.MainWindowWidth == 0.0 && ProgramSettings.MainWindowHeight == 0.0)
			{
				_window.Height = _window.MinHeight;
				_window.Width = _window.MinWidth;
			}
			else
			{
				_window.WindowStartupLocation = WindowStartupLocation.Manual;
				_window.Left = ProgramSettings.MainWindowLeft;
				_window.Top = ProgramSettings.MainWindowTop;
				_window.Width = ProgramSettings.MainWindowWidth;
				_window.Height = ProgramSettings.MainWindowHeight;
			}
			// If the saved top-left corner is not strictly inside some screen's working area, the
			// window is centered instead. Because the comparisons are strict, a window at Left 0
			// and Top 0 on a screen whose working area starts at 0,0 is also centered.
			System.Windows.Forms.Screen[] allScreens = System.Windows.Forms.Screen.AllScreens;
			if (allScreens != null && !allScreens.Any((System.Windows.Forms.Screen screen) => screen.WorkingArea.X < _window.Left && screen.WorkingArea.Width + screen.WorkingArea.X > _window.Left && screen.WorkingArea.Y < _window.Top && screen.WorkingArea.Height + screen.WorkingArea.Y > _window.Top))
			{
				_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
			// A negative saved column means no sort was stored, and the view model's sort is left
			// unchanged.
			if (ProgramSettings.DeviceListSortColumn >= 0)
			{
				_viewModel.SearchListSortColumn = ProgramSettings.DeviceListSortColumn;
				_viewModel.SearchListSortDirection = ProgramSettings.DeviceListSortDirection;
			}
		}

		/// <summary>
		/// Called from the window's Closing handler. It first pushes each map to MapDataManager and
		/// re-registers devices, then copies the window bounds, pane sizes, sort and column widths
		/// into ProgramSettings and saves them.
		/// </summary>
		private void SaveSettings()
		{
			UpdateMapDevices();
			ProgramSettings.MainWindowLeft = _window.Left;
			ProgramSettings.MainWindowTop = _window.Top;
			ProgramSettings.MainWindowWidth = _window.Width;
			ProgramSettings.MainWindowHeight = _window.Height;
			ProgramSettings.MainWindowShowRssi = _viewModel.IsRssiEnabled;
			ProgramSettings.MainWindowShowList = _viewModel.IsSearchedListEnabled;
			ProgramSettings.MainWindowShowProperty = _viewModel.IsDevicePropertyEnabled;
			ProgramSettings.MainWindowDeviceInfoWidth = _viewModel.DevicePropertyWidth.Value;
			ProgramSettings.MainWindowDeviceInfoHeight = _viewModel.DevicePropertyHeight.Value;
			ProgramSettings.MainWindowFloorListHeight = _viewModel.FloorListHeight.Value;
			ProgramSettings.MainWindowFloorMapOuterWidth = _viewModel.FloorMapOuterWidth.Value;
			ProgramSettings.MainWindowFloorMapWidth = _viewModel.FloorMapWidth.Value;
			ProgramSettings.MainWindowDeviceListWidth = _viewModel.SearchListWidth.Value;
			ProgramSettings.DeviceListSortColumn = _viewModel.SearchListSortColumn;
			// A null direction leaves the previously saved direction in place.
			if (_viewModel.SearchListSortDirection.HasValue)
			{
				ProgramSettings.DeviceListSortDirection = _viewModel.SearchListSortDirection.Value;
			}
			ProgramSettings.DeviceListColumnWidthList = _viewModel.SearchListColumns.Select((DataGridColumn column) => column.Width.DisplayValue).ToArray();
			// IndexOf returns -1 when CurrentMap is not in the list; LoadMapInfo later treats any
			// out-of-range index as 0.
			ProgramSettings.MainWindowMapIndex = ((_viewModel.CurrentMap != null) ? _viewModel.MapInfoList.IndexOf(_viewModel.CurrentMap) : 0);
			ProgramSettings.IsMainWindowMaximize = _window.WindowState == WindowState.Maximized;
			ProgramSettings.Save();
		}

		/// <summary>
		/// Background loop that redraws mesh lines at most once per second. It wakes every 100 ms,
		/// so a stop request is seen within about 100 ms, but lines are only rebuilt on every tenth
		/// tick (elapsed reaching 1000). _isWatcherWorking stops a second loop from starting while one
		/// is running.
		/// </summary>
		private void StartWatcher()
		{
			if (!_isWatcherWorking)
			{
				_isWatcherWorking = true;
				_watcherStop = false;
				// Task.Run places the loop on a thread-pool thread, so UpdateLines is called off
				// the UI thread.
				Task.Run(delegate
				{
					int elapsed = 0;
					while (true)
					{
						if (_watcherStop)
						{
							break;
						}
						if (elapsed >= WatcherWorkTime)
						{
							elapsed = 0;
							if (_isMeshUpdated && !_isSetFilterDoing)
							{
								// The flag is cleared before UpdateLines, so an update arriving
								// during the redraw sets it again and triggers one more pass.
								SetMeshUpdatedStatus(isUpdated: false);
								_viewModel.UpdateLines();
							}
						}
						Thread.Sleep(WatcherInterval);
						elapsed += WatcherInterval;
					}
					// This flag is cleared only after the loop sees _watcherStop, so a
					// StartWatcher call made between StopWatcher and that moment does nothing.
					_isWatcherWorking = false;
				});
			}
		}

		/// <summary>
		/// Only requests a stop; the loop exits at its next check, within one 100 ms step.
		/// </summary>
		private void StopWatcher()
		{
			_watcherStop = true;
		}

		/// <summary>
		/// Starts a fresh device search before the window appears, then starts the line watcher.
		/// </summary>
		public void ShowWindow()
		{
			OnReloadButtonClicked(null);
			Window.Show();
			StartWatcher();
		}

		private bool CheckCloseWindow()
		{
			return true;
		}

		/// <summary>
		/// Runs after Closing has saved the settings. The watcher is stopped and the map list is
		/// written through the manager.
		/// </summary>
		private void OnWindowClosed(object sender, EventArgs e)
		{
			StopWatcher();
			SaveMapInfo();
		}

		/// <summary>
		/// A connection row is matched to a node by the node's WLAN address. Any other data type,
		/// no current map or no match passes null, which clears the endpoint.
		/// </summary>
		private void OnConnectionInfoSelectedChanged(object sender, object data)
		{
			Node node = ((data is DeviceConnectInfo info) ? _viewModel.CurrentMap?.NodeList.FirstOrDefault((Node n) => StringHelper.IsSameValue(n.WlanEthernetAddress, info.Address)) : null);
			_viewModel.SetEndpointNode(node, MainWindowModel.SetEndpointRoot.FromConnect);
		}

		/// <summary>
		/// Uses the same lookup as for connection rows, keyed by the route target's WLAN address
		/// and tagged as coming from the route pane.
		/// </summary>
		private void OnRouteInfoSelectedChanged(object sender, object data)
		{
			Node node = ((data is DeviceRouteInfo info) ? _viewModel.CurrentMap?.NodeList.FirstOrDefault((Node n) => StringHelper.IsSameValue(n.WlanEthernetAddress, info.Address)) : null);
			_viewModel.SetEndpointNode(node, MainWindowModel.SetEndpointRoot.FromRoute);
		}

		/// <summary>
		/// Here nodes are matched by Ethernet address. The endpoint is looked up only when the
		/// selected node was found, and the panes are then rebuilt for the new selection.
		/// </summary>
		private void OnNodeSelectionChangeRequest(object sender, NodeSelectionChangeEventArgs e)
		{
			ObservableCollection<Node> nodeList = _viewModel.CurrentMap?.NodeList;
			if (nodeList != null)
			{
				Node selectedNode = nodeList.FirstOrDefault((Node n) => StringHelper.IsSameValue(n.EthernetAddress, e.SelectedNodeAddr));
				Node endpointNode = ((selectedNode == null) ? null : nodeList.FirstOrDefault((Node n) => StringHelper.IsSameValue(n.EthernetAddress, e.EndpointNodeAddr)));
				_viewModel.SelectedNode = selectedNode;
				_viewModel.SetEndpointNode(endpointNode, MainWindowModel.SetEndpointRoot.Others);
				ReloadDeviceInfo(rebuild: true);
			}
		}

		private void ShowServiceErrorMessage()
		{
			MessageBox.Show(_window, Garlatix.MeshMonitor.Properties.Resources.Message_ServiceError, App.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		/// <summary>
		/// Synchronized locks this instance, the same lock ReloadDeviceInfo takes, so the watcher's
		/// clear and the UI's set never run during a pane reload.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void SetMeshUpdatedStatus(bool isUpdated)
		{
			_isMeshUpdated = isUpdated;
		}

		/// <summary>
		/// Writes every map keyed by its name. Map names must be unique, because ToDictionary
		/// throws on a duplicate key.
		/// </summary>
		private void SaveMapInfo()
		{
			Dictionary<string, MapInfo> collection = _viewModel.MapInfoList.ToList().ToDictionary((MapInfo map) => map.Name);
			_manager.SaveMap(collection);
		}

		/// <summary>
		/// Selects the map at index by marking its tree item selected. Nothing happens if the tree
		/// or the scroll viewer is not found, or if the container for that index has not been
		/// generated.
		/// </summary>
		private void SelectMap(int index)
		{
			TreeView treeView = _window.FindChild<TreeView>("MapInfoTree");
			ScrollViewer scrollViewer = _window.FindChild<ScrollViewer>("FloorTreeScroll");
			if (treeView != null && scrollViewer != null)
			{
				if (treeView.ItemContainerGenerator.ContainerFromIndex(index) is TreeViewItem treeViewItem)
				{
					treeViewItem.IsSelected = true;
				}
			}
		}

		/// <summary>
		/// Fills the view model's map list from the manager, expanding every map, then selects the
		/// saved map; a saved index of 5 with three maps, for example, selects map 0. With no maps,
		/// nothing is selected.
		/// </summary>
		private void LoadMapInfo()
		{
			List<MapInfo> mapInfoList = _manager.MapInfoList;
			if (mapInfoList != null && mapInfoList.Count > 0)
			{
				foreach (MapInfo item in mapInfoList)
				{
					item.IsExpanded = true;
					_viewModel.MapInfoList.Add(item);
				}
				int mainWindowMapIndex = ProgramSettings.MainWindowMapIndex;
				if (mainWindowMapIndex >= mapInfoList.Count || mainWindowMapIndex < 0)
				{
					mainWindowMapIndex = 0;
				}
				SelectMap(mainWindowMapIndex);
			}
		}

		/// <summary>
		/// Imports a map from an XML file the user picks. The dialog starts in the last used folder
		/// if it still exists, and on the desktop otherwise.
		/// </summary>
		private void Import()
		{
			using System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
			openFileDialog.Filter = Garlatix.MeshMonitor.Properties.Resources.Filter_xml;
			openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			if (!string.IsNullOrEmpty(ProgramSettings.MainWindowCurrentDirectory) && Directory.Exists(ProgramSettings.MainWindowCurrentDirectory))
			{
				openFileDialog.InitialDirectory = ProgramSettings.MainWindowCurrentDirectory;
			}
			if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			// The chosen folder is remembered for both import and export, whether or not the
			// import succeeds.
			ProgramSettings.MainWindowCurrentDirectory = Path.GetDirectoryName(openFileDialog.FileName);
			MapInfo mapInfo = _manager.Import(openFileDialog.FileName);
			if (mapInfo != null)
			{
				// A map whose name already exists replaces the stored one once the user agrees; it
				// does not count against MaxFloorNum and its image file is not moved.
				if (_manager.MapList.ContainsKey(mapInfo.Name))
				{
					if (MessageBox.Show(_window, string.Format(Garlatix.MeshMonitor.Properties.Resources.Import_CheckOverWrite, mapInfo.Name), App.Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
					{
						return;
					}
					_manager.UpdateMapInfo(mapInfo);
				}
				else
				{
					if (_viewModel.MapInfoList.Count >= MaxFloorNum)
					{
						MessageBox.Show(Garlatix.MeshMonitor.Properties.Resources.Message_MaxFloor, App.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
						return;
					}
					string extension = Path.GetExtension(mapInfo.FilePath);
					// The image file is renamed after the map id, keeping its extension. The check
					// covers an extension given with or without a leading dot, and a file without
					// one keeps none. For example, id 3 with ".png" gives "3.png".
					string fileName = ((extension.Length == 0 || extension[0] == '.') ? $"{mapInfo.MapId}{extension}" : $"{mapInfo.MapId}.{extension}");
					// The image is moved into the DataManager data folder under APPDATA, and the
					// map's FilePath points to the new location before the map is added and saved.
					string filePath = $"{Environment.GetEnvironmentVariable("APPDATA")}\\{DataManager.DataDir}\\{fileName}";
					File.Move(mapInfo.FilePath, filePath);
					mapInfo.FilePath = filePath;
					_manager.AddMapInfo(mapInfo);
					SaveMapInfo();
				}
				// The map is selected by its position in the manager's list after the add or
				// update.
				int index = _manager.MapInfoList.IndexOf(mapInfo);
				SelectMap(index);
			}
		}

		/// <summary>
		/// Exports the current map to an XML file and shows a message if the export fails; with no
		/// current map, or if the dialog is cancelled, nothing happens.
		/// </summary>
		private void Export()
		{
			if (_viewModel.CurrentMap == null)
			{
				return;
			}
			using System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.Filter = Garlatix.MeshMonitor.Properties.Resources.Filter_xml;
			saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			if (!string.IsNullOrEmpty(ProgramSettings.MainWindowCurrentDirectory) && Directory.Exists(ProgramSettings.MainWindowCurrentDirectory))
			{
				saveFileDialog.InitialDirectory = ProgramSettings.MainWindowCurrentDirectory;
			}
			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ProgramSettings.MainWindowCurrentDirectory = Path.GetDirectoryName(saveFileDialog.FileName);
				Dictionary<string, MapInfo> dictionary = new Dictionary<string, MapInfo>();
				dictionary.Add(_viewModel.CurrentMap.Name, _viewModel.CurrentMap);
				if (!_manager.Export(_viewModel.CurrentMap, saveFileDialog.FileName))
				{
					MessageBox.Show(_window, Garlatix.MeshMonitor.Properties.Resources.Message_ExportFailed, App.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		/// <summary>
		/// The floor map dialog does the adding. On OK the maps are saved, the node selection is
		/// cleared and the last map in the manager's list is selected.
		/// </summary>
		private void AddFloorMap()
		{
			if (_viewModel.MapInfoList.Count >= MaxFloorNum)
			{
				MessageBox.Show(Garlatix.MeshMonitor.Properties.Resources.Message_MaxFloor, App.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			FloorMapAddDialogPresenter floorMapAddDialogPresenter = new FloorMapAddDialogPresenter();
			if (floorMapAddDialogPresenter.ShowDialog(_window) == System.Windows.Forms.DialogResult.OK)
			{
				SaveMapInfo();
				_viewModel.SelectedNode = null;
				SelectMap(_manager.MapInfoList.Count - 1);
			}
		}

		/// <summary>
		/// Edits the current map in the same dialog. On OK the maps are saved and the floor image
		/// is read again from the map's current FilePath.
		/// </summary>
		private void EditFloorMap()
		{
			if (_viewModel.CurrentMap == null)
			{
				return;
			}
			FloorMapAddDialogPresenter floorMapAddDialogPresenter = new FloorMapAddDialogPresenter(_viewModel.CurrentMap);
			if (floorMapAddDialogPresenter.ShowDialog(_window) == System.Windows.Forms.DialogResult.OK)
			{
				SaveMapInfo();
				ReloadMapImage();
			}
		}

		/// <summary>
		/// Removes a map after the user confirms. Cancel or a null map does nothing, and so does a
		/// map the manager returns a negative index for.
		/// </summary>
		private void RemoveFloorMap(MapInfo map)
		{
			if (map != null && MessageBox.Show(_window, Garlatix.MeshMonitor.Properties.Resources.Message_RemoveFloorMap, App.Title, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.Cancel)
			{
				int mapIndex = _manager.GetIndex(map);
				if (mapIndex >= 0)
				{
					// Nodes are removed from last to first because each removal shrinks NodeList;
					// each removal also drops the device image and lowers the device's
					// RetainCount. RemoveFloorMapNode acts only on nodes of CurrentMap, and the
					// callers pass CurrentMap.
					for (int nodeIndex = map.NodeList.Count - 1; nodeIndex >= 0; nodeIndex--)
					{
						RemoveFloorMapNode(map.NodeList[nodeIndex]);
					}
					_manager.RemoveMapInfo(_viewModel.CurrentMap);
					SaveMapInfo();
					// After a removal the previous map is selected, or the first when the removed
					// map was first: removing index 2 of four selects index 1, and removing index
					// 0 selects the map now at 0. With no maps left, the selection and the current
					// map are cleared.
					if (_viewModel.MapInfoList.Count <= 0)
					{
						_viewModel.SelectedNode = null;
						SetCurrentMapInfo(null);
					}
					else
					{
						if (mapIndex > 0)
						{
							mapIndex--;
						}
						SelectMap(mapIndex);
					}
				}
			}
		}

		/// <summary>
		/// Takes a node off the current map and removes its device image; the RetainCount decrement
		/// pairs with the increment in Drop. A node that is not on the current map, or one
		/// RemoveNode refuses, leaves everything unchanged.
		/// </summary>
		private void RemoveFloorMapNode(Node node)
		{
			if (_viewModel.CurrentMap != null && _viewModel.CurrentMap.NodeList.Contains(node) && _viewModel.CurrentMap.RemoveNode(node))
			{
				DeviceImage deviceImage = _viewModel.DeviceImages.FirstOrDefault((DeviceImage img) => img.Node.Equals(node));
				if (deviceImage != null)
				{
					_viewModel.DeviceImages.Remove(deviceImage);
				}
				node.Device.RetainCount--;
			}
		}

		/// <summary>
		/// Begins a list-to-map drag on the first pointer move after a row click. In filtering mode
		/// it returns before any state changes, so each later move calls it again and it returns
		/// again until the button is released.
		/// </summary>
		private void DragStart(object sender, InputEventArgs e)
		{
			if (_viewModel.IsFilteringMode)
			{
				return;
			}
			_draggingStatus = DraggingStatus.ListToMap;
			if (sender is Grid grid)
			{
				// The No cursor shows until DragMoved finds the pointer over the map canvas. The
				// adorner draws a device image on the drag source grid's adorner layer and follows
				// the pointer.
				Mouse.OverrideCursor = Cursors.No;
				Point adornerPoint = GetAdornerPoint(grid, e);
				_draggingDeviceImage = new DeviceImage(new Node(_draggingDevice));
				_dragsourceUIElement = grid;
				_draggingAdorner = new DeviceImageAdorner(_dragsourceUIElement, _draggingDeviceImage);
				_draggingAdorner.LeftOffset = adornerPoint.X;
				_draggingAdorner.TopOffset = adornerPoint.Y;
				AdornerLayer.GetAdornerLayer(_dragsourceUIElement).Add(_draggingAdorner);
			}
		}

		/// <summary>
		/// Returns the pointer position relative to element, shifted by DeviceImage.ImagePoint so
		/// the image's reference point sits under the pointer. If ImagePoint were (16,16), a
		/// pointer at (100,80) would give (84,64).
		/// </summary>
		private Point GetAdornerPoint(IInputElement element, InputEventArgs e)
		{
			Point location = ((e is TouchEventArgs touchEventArgs) ? touchEventArgs.GetTouchPoint(element).Position : Mouse.GetPosition(element));
			location.X -= DeviceImage.ImagePoint.X;
			location.Y -= DeviceImage.ImagePoint.Y;
			return location;
		}

		/// <summary>
		/// Moves the adorner with the pointer and marks the event handled; it acts only while
		/// dragging from the list.
		/// </summary>
		private void DragMoved(object sender, InputEventArgs e)
		{
			if (_draggingStatus != DraggingStatus.ListToMap || !(sender is Grid grid))
			{
				return;
			}
			Point adornerPoint = GetAdornerPoint(grid, e);
			e.Handled = true;
			_draggingAdorner.LeftOffset = adornerPoint.X;
			_draggingAdorner.TopOffset = adornerPoint.Y;
			Canvas canvas = grid.FindChild<Canvas>("MapCanvas");
			if (canvas == null)
			{
				return;
			}
			// The position is read again relative to MapCanvas for the hit test. A hit means the
			// pointer is over canvas content, so the normal cursor is restored.
			adornerPoint = Mouse.GetPosition(canvas);
			if (VisualTreeHelper.HitTest(canvas, adornerPoint) != null)
			{
				Mouse.OverrideCursor = null;
				return;
			}
			Mouse.OverrideCursor = Cursors.No;
		}

		/// <summary>
		/// Places the dragged device on the current map at the adorner's position. A drop is
		/// ignored with no drag or no current map, refused with a message at MaxDeviceNum nodes,
		/// and ignored when the map already contains an equal node.
		/// </summary>
		private void Drop(object sender, InputEventArgs e)
		{
			Canvas canvas = (Canvas)sender;
			if (_draggingDevice == null || _draggingDeviceImage == null || _viewModel.CurrentMap == null)
			{
				return;
			}
			Node node = new Node(_draggingDevice);
			node.Parent = _viewModel.CurrentMap.Name;
			if (_viewModel.CurrentMap.NodeList.Count >= MaxDeviceNum)
			{
				MessageBox.Show(Garlatix.MeshMonitor.Properties.Resources.Message_MaxDevice, App.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (_viewModel.CurrentMap.NodeList.Contains(node))
			{
				return;
			}
			// The adorner offsets become canvas coordinates by subtracting the canvas origin in
			// window coordinates: with a left offset of 400 and a canvas origin at X 250, PosX is
			// 150. Both values are truncated to int before the subtraction.
			Point canvasOrigin = canvas.TranslatePoint(new Point(0.0, 0.0), _window);
			node.PosX = (int)_draggingAdorner.LeftOffset - (int)canvasOrigin.X;
			node.PosY = (int)_draggingAdorner.TopOffset - (int)canvasOrigin.Y;
			_viewModel.CurrentMap.AddNode(node);
			_viewModel.DeviceImages.Add(new DeviceImage(node));
			_viewModel.CurrentMap.SetSelectedNode(node);
			_viewModel.CurrentMap.IsExpanded = true;
			// RetainCount counts the device's placements, and UpdateMapDevices re-registers only
			// devices whose count is above zero. Dropping also switches the view into edit mode.
			_draggingDevice.RetainCount++;
			_viewModel.IsEditMode = true;
		}

		/// <summary>
		/// Resets all drag state and the cursor. OnMouseLeftButtonUp calls it on every release,
		/// whether or not a drop happened, so a row click without a drag is also forgotten.
		/// </summary>
		private void DragEnd()
		{
			_dragStartMousePoint.X = -1.0;
			_dragStartMousePoint.Y = -1.0;
			if (_draggingDevice != null)
			{
				_draggingDevice = null;
			}
			if (_draggingDeviceImage != null)
			{
				_draggingDeviceImage = null;
			}
			if (_draggingAdorner != null)
			{
				AdornerLayer.GetAdornerLayer(_draggingAdorner.AdornedElement).Remove(_draggingAdorner);
				_draggingAdorner = null;
			}
			Mouse.OverrideCursor = null;
			_draggingStatus = DraggingStatus.None;
		}

		/// <summary>
		/// A node allows device settings only outside edit and filtering modes, and only when it is
		/// selected, is a found MeshDevice that is not EmbStation, and has mesh info.
		/// </summary>
		private bool CanDeviceSetting(Node node)
		{
			if (!_viewModel.IsEditMode && !_viewModel.IsFilteringMode && node != null && node.IsSelected && node.Device is MeshDevice meshDevice && meshDevice.Type != DeviceModeType.EmbStation && meshDevice.DeviceStatus == DeviceStatus.DeviceFound)
			{
				return meshDevice.MeshInfo != null;
			}
			return false;
		}

		/// <summary>
		/// Uses the same gate as CanDeviceSetting, except that the device's CanRouteRefresh decides
		/// the result.
		/// </summary>
		private bool CanDeviceRouteRefresh(Node node)
		{
			if (!_viewModel.IsEditMode && !_viewModel.IsFilteringMode && node != null && node.IsSelected && node.Device is MeshDevice meshDevice && meshDevice.Type != DeviceModeType.EmbStation && meshDevice.DeviceStatus == DeviceStatus.DeviceFound)
			{
				return meshDevice.CanRouteRefresh;
			}
			return false;
		}

		/// <summary>
		/// An endpoint can be set outside edit mode when another node is selected that is found and
		/// not EmbStation, and the target is a found MeshDevice that is not EmbStation. A node
		/// cannot be its own endpoint.
		/// </summary>
		private bool CanSetEndpoint(Node node)
		{
			Node selectedNode = _viewModel.SelectedNode;
			if (!_viewModel.IsEditMode && selectedNode != null && !selectedNode.Equals(node) && selectedNode.Type != DeviceModeType.EmbStation && selectedNode.DeviceStatus == DeviceStatus.DeviceFound && node != null && node.Device is MeshDevice meshDevice && meshDevice.Type != DeviceModeType.EmbStation)
			{
				return meshDevice.DeviceStatus == DeviceStatus.DeviceFound;
			}
			return false;
		}

		/// <summary>
		/// Refresh needs a current map with at least one node, and the reload button must not be
		/// locked by a pending reload.
		/// </summary>
		private bool CanNodeRefresh()
		{
			if (_viewModel.CurrentMap != null && _viewModel.CurrentMap.NodeList != null && _viewModel.CurrentMap.NodeList.Count > 0)
			{
				return _viewModel.ToolBarReloadButtonEnabled;
			}
			return false;
		}

		/// <summary>
		/// The root UI is disabled while the dialog is open and is enabled again only when the
		/// dialog raises SettingCompleteEvent.
		/// </summary>
		private void ShowDeviceSetting(Node node)
		{
			if (node.Device is MeshDevice meshDevice && CanDeviceSetting(node))
			{
				DeviceSettingDialogPresenter deviceSettingDialogPresenter = new DeviceSettingDialogPresenter(meshDevice, _window);
				deviceSettingDialogPresenter.SettingCompleteEvent += settingPresenter_SettingCompleteEvent;
				_viewModel.RootEnable = false;
				deviceSettingDialogPresenter.ShowDialog();
			}
		}

		private void settingPresenter_SettingCompleteEvent(object sender, EventArgs e)
		{
			_viewModel.RootEnable = true;
		}

		/// <summary>
		/// The RSSI toggle is written to ProgramSettings before the history dialog opens, so the
		/// stored value matches the main window.
		/// </summary>
		private void ShowTroubleShoot()
		{
			ProgramSettings.MainWindowShowRssi = _viewModel.IsRssiEnabled;
			TroubleShootMainPresenter troubleShootMainPresenter = new TroubleShootMainPresenter(_viewModel.CurrentMap, _window);
			troubleShootMainPresenter.ShowDialog();
		}

		/// <summary>
		/// Asks for confirmation first; No, or a null device, opens nothing.
		/// </summary>
		private void ShowRouteRefresh(Device device)
		{
			if (device != null && MessageBox.Show(_window, Garlatix.MeshMonitor.Properties.Resources.Message_RouteRefresh, App.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				RouteRefreshDialogPresenter routeRefreshDialogPresenter = new RouteRefreshDialogPresenter(device, _window);
				routeRefreshDialogPresenter.ShowDialog();
			}
		}

		/// <summary>
		/// Returns true only when the filter dialog closes with OK.
		/// </summary>
		private bool ShowRouteFilter(Node sourceNode, Node targetNode, bool isFiltering)
		{
			SetFilterDialogPresenter setFilterDialogPresenter = new SetFilterDialogPresenter(sourceNode, targetNode, isFiltering, _window);
			setFilterDialogPresenter.ShowDialog();
			if (setFilterDialogPresenter.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The option dialog is created once and reused, so its SettingChanged handler is attached
		/// only once. The handler compares against _oldSetting, which is refreshed here before each
		/// showing.
		/// </summary>
		private void ShowOption()
		{
			_oldSetting = new ProgramSettings.SettingData.OptionSettingData
			{
				IntervalTime = ProgramSettings.OptionIntervalTime,
				UseBrightness = ProgramSettings.OptionUseBrightness,
				Brightness = ProgramSettings.OptionBrightness,
				ShowColorBar = ProgramSettings.OptionShowColorBar
			};
			if (_optionDialog == null)
			{
				_optionDialog = new OptionDialogPresenter();
				_optionDialog.SettingChanged += delegate(object s, SettingChangedEventArgs e)
				{
					// A changed interval re-registers every placed and registered device with the
					// service. The first failure shows an error, cancels the change and stops the
					// loop.
					if (_oldSetting.IntervalTime != ProgramSettings.OptionIntervalTime)
					{
						foreach (Device item in _manager.DeviceList.Values.ToList())
						{
							if (item.RetainCount > 0 && item.IsRegistered)
							{
								if (item is MeshDevice && item.MeshTagsIfIndex != 0 && !_manager.RegistMeshRequest(item.EthernetAddressBytes, item.MeshTagsIfIndex))
								{
									ShowServiceErrorMessage();
									e.IsCanceled = true;
									break;
								}
								if (item is WdsDevice && !_manager.RegistAmcMeshRequest(item.EthernetAddressBytes, byte.MaxValue))
								{
									ShowServiceErrorMessage();
									e.IsCanceled = true;
									break;
								}
							}
						}
					}
					if (!e.IsCanceled)
					{
						// A new MaskSetting is made when brightness use is toggled, or when it
						// stays on and its value changes. While brightness stays off, a change of
						// value, say from 50 to 70, does nothing.
						if (_oldSetting.UseBrightness != ProgramSettings.OptionUseBrightness || (ProgramSettings.OptionUseBrightness && _oldSetting.Brightness != ProgramSettings.OptionBrightness))
						{
							_viewModel.MaskSetting = new MaskSetting(ProgramSettings.OptionUseBrightness, ProgramSettings.OptionBrightness);
						}
						if (_oldSetting.ShowColorBar != ProgramSettings.OptionShowColorBar)
						{
							_viewModel.ShowColorBar = ProgramSettings.OptionShowColorBar;
						}
						// The snapshot is refreshed only for accepted changes, so a cancelled
						// interval change is compared again the next time the dialog saves.
						_oldSetting = new ProgramSettings.SettingData.OptionSettingData
						{
							IntervalTime = ProgramSettings.OptionIntervalTime,
							UseBrightness = ProgramSettings.OptionUseBrightness,
							Brightness = ProgramSettings.OptionBrightness,
							ShowColorBar = ProgramSettings.OptionShowColorBar
						};
					}
				};
			}
			_optionDialog.ShowDialog(_window);
		}

		/// <summary>
		/// The license dialog presenter is created on first use and reused after that.
		/// </summary>
		private void ShowLicense()
		{
			if (_licenseDialog == null)
			{
				_licenseDialog = new LicenseDialogPresenter();
			}
			_licenseDialog.ShowDialog(_window);
		}

		/// <summary>
		/// A device that is no longer found leaves the searched list, and if it was the endpoint on
		/// the current map, the endpoint is cleared. Found devices are added or replaced.
		/// </summary>
		private void UpdateSearchedList(Device device)
		{
			if (device.DeviceStatus != DeviceStatus.DeviceFound)
			{
				RemoveSearchedListDevice(device);
				if (_viewModel.CurrentMap != null && _viewModel.EndpointNode != null && string.Compare(device.EthernetAddress, _viewModel.EndpointNode.EthernetAddress) == 0)
				{
					_viewModel.SetEndpointNode(null, MainWindowModel.SetEndpointRoot.Others);
				}
			}
			else
			{
				UpdateSearchedListDevice(device);
			}
			_viewModel.ReloadControls();
		}

		/// <summary>
		/// Under CollectionLock, an equal device already in the list is replaced at its index, so
		/// its row keeps its position; otherwise the device is appended. A null list is skipped.
		/// </summary>
		private void UpdateSearchedListDevice(Device device)
		{
			if (_viewModel.DeviceList == null)
			{
				return;
			}
			lock (_viewModel.CollectionLock)
			{
				int index = _viewModel.DeviceList.IndexOf(device);
				if (index >= 0)
				{
					_viewModel.DeviceList[index] = device;
					return;
				}
				_viewModel.DeviceList.Add(device);
			}
		}

		/// <summary>
		/// Removes the equal device under CollectionLock; a device that is not in the list is
		/// ignored.
		/// </summary>
		private void RemoveSearchedListDevice(Device device)
		{
			lock (_viewModel.CollectionLock)
			{
				int index = _viewModel.DeviceList.IndexOf(device);
				if (index >= 0)
				{
					_viewModel.DeviceList.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Pushes every map in the view model to MapDataManager, then re-registers placed devices:
		/// mesh devices with a non-zero tag interface index, and WDS devices with byte.MaxValue as
		/// the second argument. The first service failure shows one error and stops the loop.
		/// </summary>
		private void UpdateMapDevices()
		{
			MapDataManager mapDataManager = MapDataManager.Instance;
			foreach (MapInfo mapInfo in _viewModel.MapInfoList)
			{
				mapDataManager.UpdateMapInfo(mapInfo);
			}
			foreach (Device item in _manager.DeviceList.Values.ToList())
			{
				if (item.RetainCount > 0 && item.IsRegistered)
				{
					if (item is MeshDevice && item.MeshTagsIfIndex != 0 && !_manager.RegistMeshRequest(item.EthernetAddressBytes, item.MeshTagsIfIndex))
					{
						ShowServiceErrorMessage();
						break;
					}
					if (item is WdsDevice && !_manager.RegistAmcMeshRequest(item.EthernetAddressBytes, byte.MaxValue))
					{
						ShowServiceErrorMessage();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Asks the service for fresh mesh status of every found node on the current map that the
		/// manager still lists. The reload button stays disabled for two seconds after any request
		/// is sent.
		/// </summary>
		private void ReloadMeshStatus()
		{
			if (_viewModel.CurrentMap == null || _viewModel.CurrentMap.NodeList.Count <= 0)
			{
				return;
			}
			// Disabling first keeps a second click from starting another round; every exit path
			// below enables the button again.
			_viewModel.ToolBarReloadButtonEnabled = false;
			List<Node> nodes = _viewModel.CurrentMap.NodeList.ToList();
			Dictionary<string, Device> deviceList = _manager.DeviceList;
			bool anyRequestSent = false;
			foreach (Node node in nodes)
			{
				if (deviceList.ContainsKey(node.Device.EthernetAddress) && node.DeviceStatus == DeviceStatus.DeviceFound)
				{
					if (node.Device is MeshDevice)
					{
						// A failing request stops the round at that node, after the requests for
						// earlier nodes were already sent, shows an error and enables the button
						// again at once.
						if (!_manager.UpdateMeshStatus(node.Device.EthernetAddress))
						{
							ShowServiceErrorMessage();
							_viewModel.ToolBarReloadButtonEnabled = true;
							return;
						}
					}
					else if (node.Device is WdsDevice && !_manager.UpdateAmcMeshStatus(node.Device.EthernetAddress))
					{
						ShowServiceErrorMessage();
						_viewModel.ToolBarReloadButtonEnabled = true;
						return;
					}
					anyRequestSent = true;
				}
			}
			if (anyRequestSent)
			{
				// The delay runs on a pool thread and the button is enabled again on the
				// dispatcher. InvalidateRequerySuggested makes the command system query CanExecute
				// again, so bound controls pick up the change.
				ThreadPool.QueueUserWorkItem(delegate
				{
					Thread.Sleep(2000);
					_window.Dispatcher.BeginInvoke(new Action(delegate
					{
						_viewModel.ToolBarReloadButtonEnabled = true;
						CommandManager.InvalidateRequerySuggested();
					}));
				});
			}
			else
			{
				_viewModel.ToolBarReloadButtonEnabled = true;
			}
		}

		/// <summary>
		/// Keeps IsSelected_Map true only on CurrentMap; when CurrentMap is null, every map ends up
		/// unselected.
		/// </summary>
		private void ReloadFloorMapSelectedStatus()
		{
			foreach (MapInfo mapInfo in _viewModel.MapInfoList)
			{
				if (_viewModel.CurrentMap != mapInfo)
				{
					mapInfo.IsSelected_Map = false;
				}
			}
			if (_viewModel.CurrentMap != null)
			{
				_viewModel.CurrentMap.IsSelected_Map = true;
			}
		}

		/// <summary>
		/// Switches the displayed map. Setting the same map again returns early, so images and
		/// lines are not rebuilt.
		/// </summary>
		private void SetCurrentMapInfo(MapInfo mapInfo)
		{
			if (_viewModel.CurrentMap == mapInfo)
			{
				return;
			}
			// Lines, image and device images are cleared before the new map is set, so nothing of
			// the old map stays drawn when the new one is null.
			_viewModel.CurrentMap = null;
			_viewModel.MapLines = null;
			_viewModel.MapImageSource = null;
			_viewModel.DeviceImages.Clear();
			_viewModel.CurrentMap = mapInfo;
			// Scale is stored as a factor and shown as a rounded percentage: a scale of 1.25 gives
			// 125, and no map gives 100.
			_viewModel.ScaleValue = ((mapInfo != null) ? ((int)Math.Round(_viewModel.CurrentMap.Scale * 100.0)) : 100);
			if (mapInfo != null)
			{
				ReloadFloorMapSelectedStatus();
				// A new DeviceImage is made for each node, and the collection is replaced rather
				// than filled.
				List<DeviceImage> deviceImages = mapInfo.NodeList.Select((Node node) => new DeviceImage(node)).ToList();
				_viewModel.DeviceImages = new ObservableCollection<DeviceImage>(deviceImages);
				_viewModel.UpdateLines();
			}
			ReloadMapImage();
		}

		/// <summary>
		/// Loads the current map's image into a WriteableBitmap; with no current map, the image
		/// source becomes null.
		/// </summary>
		private void ReloadMapImage()
		{
			WriteableBitmap image = null;
			if (_viewModel.CurrentMap != null)
			{
				ImageControl.ReadImage(_viewModel.CurrentMap.FilePath, ref image);
			}
			_viewModel.MapImageSource = image;
		}

		/// <summary>
		/// Fills the basic property pane for node. With an empty list, for example after rebuild
		/// clears it, the rows are created in a fixed order; otherwise existing rows are matched by
		/// DeviceInfoType and only their values change. A null node clears the pane.
		/// </summary>
		private void ReloadBasicInfo(Node node, List<Node> nodeList, bool rebuild)
		{
			if (node == null || rebuild)
			{
				_viewModel.BasicInfoList.Clear();
			}
			if (node == null)
			{
				return;
			}
			// Without DeviceInfo, the device name is empty and the host name falls back to the
			// node name, or to empty text.
			DeviceInfo deviceInfo = node.Device.DeviceInfo;
			DeviceInfoDetailItem deviceNameItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_DeviceName);
			deviceNameItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.System_DeviceName;
			deviceNameItem.Value = ((deviceInfo != null) ? deviceInfo.InfoMac.ProductName : "");
			DeviceInfoDetailItem hostNameItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_HostName);
			hostNameItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.System_HostName;
			hostNameItem.Value = ((deviceInfo != null) ? deviceInfo.InfoMac.HostName : ((node.Name != null) ? node.Name : ""));
			DeviceInfoDetailItem ipAddressItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_IPAddr);
			ipAddressItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.System_IPAddr;
			ipAddressItem.Value = node.Device.IpAddress;
			DeviceInfoDetailItem ethernetAddressItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_EtherAddr);
			ethernetAddressItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.System_EthernetAddr;
			ethernetAddressItem.Value = node.EthernetAddress;
			DeviceInfoDetailItem wlanAddressItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_WlanAddr);
			wlanAddressItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.System_WlanAddr;
			wlanAddressItem.Value = node.WlanEthernetAddress;
			DeviceInfoDetailItem rootApTitleItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_RootAP_Title);
			rootApTitleItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.System_RootAPInfo;
			rootApTitleItem.Value = string.Empty;
			DeviceInfoNameItem deviceInfoNameItem = new DeviceInfoNameItem(DeviceInfoType.Sys_RootAP);
			deviceInfoNameItem.ItemName = "  " + Garlatix.MeshMonitor.Properties.Resources.System_Device;
			deviceInfoNameItem.Value = InvalidValueText;
			DeviceInfoDetailItem hopCountItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_HopCount);
			hopCountItem.ItemName = "  " + Garlatix.MeshMonitor.Properties.Resources.System_HopCount;
			hopCountItem.Value = InvalidValueText;
			// The root AP and hop count rows apply only to WDS repeaters. They start as
			// placeholders and stay that way when the root address is missing or all zero, or the
			// hop count is missing or 0.
			if (node.Device is WdsDevice wdsDevice && node.Type == DeviceModeType.Repeater)
			{
				byte[] zeroAddress = new byte[6];
				byte[] rootAddress = wdsDevice.RootAPInfo?.RootAddress;
				if (rootAddress != null && !rootAddress.SequenceEqual(zeroAddress))
				{
					// The root address bytes become upper-case hex pairs joined by colons, so 0A
					// 0B 0C 0D 0E 0F gives 0A:0B:0C:0D:0E:0F, which is compared with node Ethernet
					// addresses in nodeList. An address that is not on the map shows the unknown
					// host text.
					string address = string.Join(":", rootAddress.Select((byte b) => b.ToString("X2")));
					Node rootNode = nodeList.FirstOrDefault((Node n) => string.Compare(n.EthernetAddress, address) == 0);
					string hostName = ((rootNode != null) ? rootNode.Device.HostName : Garlatix.MeshMonitor.Properties.Resources.TroubleShoot_UnknownHost);
					deviceInfoNameItem.HostName = hostName;
					deviceInfoNameItem.Address = address;
				}
				byte? hopCount = wdsDevice.RootAPInfo?.HopCount;
				if (hopCount.HasValue && hopCount != 0)
				{
					hopCountItem.Value = hopCount.ToString();
				}
			}
			string version = null;
			if (deviceInfo != null)
			{
				version = deviceInfo.InfoMac.VersionString;
				if (string.IsNullOrEmpty(version) && deviceInfo.InfoMac.Version.HasValue)
				{
					byte[] bytes = BitConverter.GetBytes(deviceInfo.InfoMac.Version.Value);
					for (int index = bytes.Count() - 1; index >= 0; index--)
					{
						version += bytes[index];
						if (index <= 0)
						{
							continue;
						}
						if (index == 1 && bytes[0] == byte.MaxValue)
						{
							break;
						}
						version += ".";
					}
				}
			}
			if (version == null)
			{
				version = "";
			}
			DeviceInfoDetailItem versionItem = new DeviceInfoDetailItem(DeviceInfoType.Sys_Version);
			versionItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.System_Version;
			versionItem.Value = version;
			// On the update path, rows are looked up by type, so rows missing from the list stay
			// missing. The three root AP rows are the exception: they are added or removed as the
			// AMC node's repeater role changes.
			if (_viewModel.BasicInfoList != null && _viewModel.BasicInfoList.Count > 0)
			{
				Dictionary<DeviceInfoType, DeviceInfoDetailItem> dictionary = (from info in _viewModel.BasicInfoList
					select info).ToDictionary((DeviceInfoDetailItem info) => info.Type);
				if (dictionary.ContainsKey(deviceNameItem.Type))
				{
					dictionary[deviceNameItem.Type].Value = deviceNameItem.Value;
				}
				if (dictionary.ContainsKey(hostNameItem.Type))
				{
					dictionary[hostNameItem.Type].Value = hostNameItem.Value;
				}
				if (dictionary.ContainsKey(ipAddressItem.Type))
				{
					dictionary[ipAddressItem.Type].Value = ipAddressItem.Value;
				}
				if (dictionary.ContainsKey(ethernetAddressItem.Type))
				{
					dictionary[ethernetAddressItem.Type].Value = ethernetAddressItem.Value;
				}
				// The WLAN row's presence and update follow the view model's SelectedNode, which
				// ReloadDeviceInfo passes in as node.
				if (_viewModel.SelectedNode.IsMeshDevice && dictionary.ContainsKey(wlanAddressItem.Type))
				{
					dictionary[wlanAddressItem.Type].Value = wlanAddressItem.Value;
				}
				if (dictionary.ContainsKey(versionItem.Type))
				{
					dictionary[versionItem.Type].Value = versionItem.Value;
				}
				if (node.IsAmcMeshDevice)
				{
					if (node.Type == DeviceModeType.Repeater)
					{
						if (!dictionary.ContainsKey(rootApTitleItem.Type))
						{
							_viewModel.BasicInfoList.Add(rootApTitleItem);
						}
						if (dictionary.ContainsKey(deviceInfoNameItem.Type))
						{
							// The root AP's host name and address are kept with the row, which
							// UpdateDeviceInfoHostName matches by address.
							DeviceInfoNameItem shownNameItem = (DeviceInfoNameItem)dictionary[deviceInfoNameItem.Type];
							shownNameItem.HostName = deviceInfoNameItem.HostName;
							shownNameItem.Address = deviceInfoNameItem.Address;
							shownNameItem.Value = deviceInfoNameItem.Value;
						}
						else
						{
							_viewModel.BasicInfoList.Add(deviceInfoNameItem);
						}
						if (dictionary.ContainsKey(hopCountItem.Type))
						{
							dictionary[hopCountItem.Type].Value = hopCountItem.Value;
						}
						else
						{
							_viewModel.BasicInfoList.Add(hopCountItem);
						}
					}
					else
					{
						if (dictionary.ContainsKey(rootApTitleItem.Type))
						{
							_viewModel.BasicInfoList.Remove(dictionary[rootApTitleItem.Type]);
						}
						if (dictionary.ContainsKey(deviceInfoNameItem.Type))
						{
							_viewModel.BasicInfoList.Remove(dictionary[deviceInfoNameItem.Type]);
						}
						if (dictionary.ContainsKey(hopCountItem.Type))
						{
							_viewModel.BasicInfoList.Remove(dictionary[hopCountItem.Type]);
						}
					}
				}
				return;
			}
			// On the build path, the list is cleared again and filled in display order.
			_viewModel.BasicInfoList.Clear();
			_viewModel.BasicInfoList.Add(deviceNameItem);
			_viewModel.BasicInfoList.Add(hostNameItem);
			_viewModel.BasicInfoList.Add(ipAddressItem);
			_viewModel.BasicInfoList.Add(ethernetAddressItem);
			if (_viewModel.SelectedNode.IsMeshDevice)
			{
				_viewModel.BasicInfoList.Add(wlanAddressItem);
			}
			_viewModel.BasicInfoList.Add(versionItem);
			if (node.IsAmcMeshDevice && node.Type == DeviceModeType.Repeater)
			{
				_viewModel.BasicInfoList.Add(rootApTitleItem);
				_viewModel.BasicInfoList.Add(deviceInfoNameItem);
				_viewModel.BasicInfoList.Add(hopCountItem);
			}
		}

		/// <summary>
		/// Fills the connection pane from the MeshDevice's connection list; no list, or an
		/// EmbStation node, clears the pane. With rebuild false, rows whose address has left the
		/// list are dropped, the remaining rows are updated in place and new addresses are
		/// appended, so existing row objects are kept.
		/// </summary>
		private void ReloadConnectionInfo(Node node, bool rebuild, Dictionary<string, Node> meshMap)
		{
			IList<LanderexMeshConnection> connections = (node.Device as MeshDevice)?.MeshConnect?.ConnectionList;
			if (connections == null || node.Type == DeviceModeType.EmbStation)
			{
				_viewModel.ConnectInfoList.Clear();
				return;
			}
			if (rebuild)
			{
				_viewModel.ConnectInfoList.Clear();
			}
			else
			{
				// Iterating backwards keeps RemoveAt from shifting rows that have not been checked
				// yet.
				for (int index = _viewModel.ConnectInfoList.Count - 1; index >= 0; index--)
				{
					string address = _viewModel.ConnectInfoList[index].Address;
					if (connections.ToList().Find((LanderexMeshConnection info) => string.Compare(info.Address.ToMacAddressString(), address) == 0) == null)
					{
						_viewModel.ConnectInfoList.RemoveAt(index);
					}
				}
			}
			foreach (LanderexMeshConnection item in connections)
			{
				string hostName = Garlatix.MeshMonitor.Properties.Resources.TroubleShoot_UnknownHost;
				string macAddressString = item.Address.ToMacAddressString();
				// The peer's host name comes from meshMap when the link address is a key there;
				// otherwise the unknown host text is shown.
				if (meshMap.ContainsKey(macAddressString))
				{
					hostName = meshMap[macAddressString].Device.HostName;
				}
				DeviceInfoDetailItem rssiItem = new DeviceInfoDetailItem(DeviceInfoType.Con_Rssi);
				rssiItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RSSI;
				// An RSSI or metric of 0 is shown as the placeholder, the same as a missing one,
				// while rates and packet sizes show 0 as a number.
				rssiItem.Value = ((item.Rssi.HasValue && item.Rssi.Value != 0) ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_RSSI_Format, item.Rssi) : InvalidValueText);
				DeviceInfoDetailItem metricsItem = new DeviceInfoDetailItem(DeviceInfoType.Con_Metrics);
				metricsItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_Metrics;
				metricsItem.Value = ((item.Metrics.HasValue && item.Metrics.Value != 0) ? $"{item.Metrics.Value}" : InvalidValueText);
				DeviceInfoDetailItem filterItem = new DeviceInfoDetailItem(DeviceInfoType.Con_Filter);
				filterItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_Filter;
				filterItem.Value = string.Format("{0}", (item.IsFiltered == true) ? Garlatix.MeshMonitor.Properties.Resources.Connection_FilterEnable : Garlatix.MeshMonitor.Properties.Resources.Connection_FilterDisable);
				DeviceInfoDetailItem txRateItem = new DeviceInfoDetailItem(DeviceInfoType.Con_TxRate);
				txRateItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_TxRate;
				txRateItem.Value = (item.TxRate.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Rate_Format, item.TxRate) : InvalidValueText);
				DeviceInfoDetailItem txPacketItem = new DeviceInfoDetailItem(DeviceInfoType.Con_TxPacket);
				txPacketItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_TxPacket;
				txPacketItem.Value = (item.TxPacketSize.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Packet_Format, item.TxPacketSize) : InvalidValueText);
				DeviceInfoDetailItem rxRateItem = new DeviceInfoDetailItem(DeviceInfoType.Con_RxRate);
				rxRateItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RxRate;
				rxRateItem.Value = (item.RxRate.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Rate_Format, item.RxRate) : InvalidValueText);
				DeviceInfoDetailItem rxPacketItem = new DeviceInfoDetailItem(DeviceInfoType.Con_RxPacket);
				rxPacketItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RxPacket;
				rxPacketItem.Value = (item.RxPacketSize.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Packet_Format, item.RxPacketSize) : InvalidValueText);
				Dictionary<DeviceInfoType, DeviceInfoDetailItem> dictionary = null;
				if (_viewModel.ConnectInfoList.Count > 0)
				{
					DeviceConnectInfo deviceConnectInfo = _viewModel.ConnectInfoList.ToList().Find((DeviceConnectInfo info) => info.Address == macAddressString);
					if (deviceConnectInfo != null)
					{
						deviceConnectInfo.HostName = hostName;
						dictionary = (from info in deviceConnectInfo.List
							select info).ToDictionary((DeviceInfoDetailItem info) => info.Type);
					}
				}
				if (dictionary != null && dictionary.Count > 0)
				{
					if (dictionary.ContainsKey(rssiItem.Type))
					{
						dictionary[rssiItem.Type].Value = rssiItem.Value;
					}
					if (dictionary.ContainsKey(metricsItem.Type))
					{
						dictionary[metricsItem.Type].Value = metricsItem.Value;
					}
					if (dictionary.ContainsKey(filterItem.Type))
					{
						dictionary[filterItem.Type].Value = filterItem.Value;
					}
					if (dictionary.ContainsKey(txRateItem.Type))
					{
						dictionary[txRateItem.Type].Value = txRateItem.Value;
					}
					if (dictionary.ContainsKey(txPacketItem.Type))
					{
						dictionary[txPacketItem.Type].Value = txPacketItem.Value;
					}
					if (dictionary.ContainsKey(rxRateItem.Type))
					{
						dictionary[rxRateItem.Type].Value = rxRateItem.Value;
					}
					if (dictionary.ContainsKey(rxPacketItem.Type))
					{
						dictionary[rxPacketItem.Type].Value = rxPacketItem.Value;
					}
					continue;
				}
				DeviceConnectInfo newConnectInfo = new DeviceConnectInfo(macAddressString);
				newConnectInfo.HostName = hostName;
				newConnectInfo.IsExpand = true;
				newConnectInfo.List.Add(rssiItem);
				// Metrics and filter rows are added only for mesh devices, so a later update finds
				// only the rows that exist.
				if (node.IsMeshDevice)
				{
					newConnectInfo.List.Add(metricsItem);
					newConnectInfo.List.Add(filterItem);
				}
				newConnectInfo.List.Add(txRateItem);
				newConnectInfo.List.Add(txPacketItem);
				newConnectInfo.List.Add(rxRateItem);
				newConnectInfo.List.Add(rxPacketItem);
				_viewModel.ConnectInfoList.Add(newConnectInfo);
			}
		}

		/// <summary>
		/// Uses the same update scheme as ReloadConnectionInfo, applied to the route list and keyed
		/// by each route's target address.
		/// </summary>
		private void ReloadRouteInfo(Node node, bool rebuild, Dictionary<string, Node> meshMap)
		{
			IList<LanderexMeshRouteInfo> routes = (node?.Device as MeshDevice)?.MeshRoute?.RouteList;
			if (routes == null || node.Type == DeviceModeType.EmbStation)
			{
				_viewModel.RouteInfoList.Clear();
				return;
			}
			if (rebuild)
			{
				_viewModel.RouteInfoList.Clear();
			}
			else
			{
				for (int index = _viewModel.RouteInfoList.Count - 1; index >= 0; index--)
				{
					string address = _viewModel.RouteInfoList[index].Address;
					if (routes.ToList().Find((LanderexMeshRouteInfo info) => string.Compare(info.TargetAddress.ToMacAddressString(), address) == 0) == null)
					{
						_viewModel.RouteInfoList.RemoveAt(index);
					}
				}
			}
			foreach (LanderexMeshRouteInfo item in routes)
			{
				string hostName = Garlatix.MeshMonitor.Properties.Resources.TroubleShoot_UnknownHost;
				string macAddressString = item.TargetAddress.ToMacAddressString();
				if (meshMap.ContainsKey(macAddressString))
				{
					hostName = meshMap[macAddressString].Device.HostName;
				}
				DeviceInfoDetailItem metricsItem = new DeviceInfoDetailItem(DeviceInfoType.Rou_Metrics);
				metricsItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Route_Metrics;
				metricsItem.Value = ((item.Metrics.HasValue && item.Metrics.Value != 0) ? $"{item.Metrics}" : InvalidValueText);
				DeviceInfoDetailItem hopCountItem = new DeviceInfoDetailItem(DeviceInfoType.Rou_HopCount);
				hopCountItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Route_HopCount;
				// A missing hop count is shown as 0, and a missing via address as empty text.
				hopCountItem.Value = $"{((item.HopCount.HasValue) ? item.HopCount : ((byte?)0))}";
				DeviceInfoDetailItem viaAddressItem = new DeviceInfoDetailItem(DeviceInfoType.Rou_ViaAddr);
				viaAddressItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Route_ViaAddress;
				viaAddressItem.Value = $"{((item.ViaAddress == null) ? "" : string.Join(":", from b in item.ViaAddress
					select b.ToString("X2")))}";
				Dictionary<DeviceInfoType, DeviceInfoDetailItem> dictionary = null;
				if (_viewModel.RouteInfoList.Count > 0)
				{
					DeviceRouteInfo deviceRouteInfo = _viewModel.RouteInfoList.ToList().Find((DeviceRouteInfo info) => info.Address == macAddressString);
					if (deviceRouteInfo != null)
					{
						deviceRouteInfo.HostName = hostName;
						dictionary = (from info in deviceRouteInfo.List
							select info).ToDictionary((DeviceInfoDetailItem info) => info.Type);
					}
				}
				if (dictionary != null && dictionary.Count > 0)
				{
					if (dictionary.ContainsKey(viaAddressItem.Type))
					{
						dictionary[viaAddressItem.Type].Value = viaAddressItem.Value;
					}
					if (dictionary.ContainsKey(metricsItem.Type))
					{
						dictionary[metricsItem.Type].Value = metricsItem.Value;
					}
					if (dictionary.ContainsKey(hopCountItem.Type))
					{
						dictionary[hopCountItem.Type].Value = hopCountItem.Value;
					}
					continue;
				}
				DeviceRouteInfo newRouteInfo = new DeviceRouteInfo(macAddressString);
				newRouteInfo.HostName = hostName;
				newRouteInfo.IsExpand = true;
				newRouteInfo.List.Add(viaAddressItem);
				newRouteInfo.List.Add(metricsItem);
				newRouteInfo.List.Add(hopCountItem);
				_viewModel.RouteInfoList.Add(newRouteInfo);
			}
		}

		/// <summary>
		/// Shows a WDS repeater's upstream links on the 2.4 and 5 bands as one device entry holding
		/// one band entry per link. An all-zero link address counts as none; a non-repeater, or a
		/// repeater with neither address, gets an empty list.
		/// </summary>
		private void ReloadAmcMeshConnectionInfo(Node node, Dictionary<string, Node> meshMap, bool rebuild)
		{
			WdsDevice wdsDevice = node.Device as WdsDevice;
			string address24 = wdsDevice?.AMCMeshConnect_24?.Address.ToMacAddressString();
			string address5 = wdsDevice?.AMCMeshConnect_5?.Address.ToMacAddressString();
			string zeroAddress = "00:00:00:00:00:00";
			if (string.Compare(address24, zeroAddress) == 0)
			{
				address24 = null;
			}
			if (string.Compare(address5, zeroAddress) == 0)
			{
				address5 = null;
			}
			if (node.Type != DeviceModeType.Repeater || (string.IsNullOrEmpty(address24) && string.IsNullOrEmpty(address5)))
			{
				_viewModel.AmcMeshConnectInfoList = new List<AmcMeshConnectInfo_Level1>();
				return;
			}
			// With rebuild false, the existing entries are copied and a device entry matching
			// either band address is reused. Otherwise the list is reset to one new entry named as
			// an unknown host.
			List<AmcMeshConnectInfo_Level1> list = new List<AmcMeshConnectInfo_Level1>();
			if (!rebuild)
			{
				list = new List<AmcMeshConnectInfo_Level1>(_viewModel.AmcMeshConnectInfoList);
			}
			AmcMeshConnectInfo_Level1 deviceLevel = list.FirstOrDefault((AmcMeshConnectInfo_Level1 d) => (!string.IsNullOrEmpty(address24) && string.Compare(d.Address24, address24) == 0) || (!string.IsNullOrEmpty(address5) && string.Compare(d.Address5, address5) == 0));
			if (deviceLevel == null)
			{
				if (list.Count > 0)
				{
					list.Clear();
				}
				deviceLevel = new AmcMeshConnectInfo_Level1(Garlatix.MeshMonitor.Properties.Resources.TroubleShoot_UnknownHost);
				deviceLevel.IsExpand = true;
				deviceLevel.Address24 = address24;
				deviceLevel.Address5 = address5;
				list.Add(deviceLevel);
			}
			// Adds or updates one band entry under deviceLevel. A null link removes that band's
			// entry, and a link address found in meshMap renames the device entry.
			void ReloadAmcMeshConnectionInfoStatus(LanderexTagNetMeshAmcConnection info, AmcMeshBandType type)
			{
				AmcMeshConnectInfo_Level2 bandLevel = deviceLevel.List.FirstOrDefault((AmcMeshConnectInfo_Level2 level) => level.BandType == type);
				if (info == null)
				{
					if (bandLevel != null)
					{
						deviceLevel.List.Remove(bandLevel);
					}
					return;
				}
				string address = info.Address.ToMacAddressString();
				if (meshMap.ContainsKey(address))
				{
					deviceLevel.HostName = meshMap[address].Device.HostName;
				}
				DeviceInfoDetailItem addressItem = new DeviceInfoDetailItem(DeviceInfoType.Con_Address);
				addressItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_Address;
				addressItem.Value = info.Address.ToMacAddressString();
				DeviceInfoDetailItem rssiItem = new DeviceInfoDetailItem(DeviceInfoType.Con_Rssi);
				rssiItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RSSI;
				rssiItem.Value = (info.Rssi.HasValue && info.Rssi.Value != 0) ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_RSSI_Format, info.Rssi) : InvalidValueText;
				DeviceInfoDetailItem txRateItem = new DeviceInfoDetailItem(DeviceInfoType.Con_TxRate);
				txRateItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_TxRate;
				txRateItem.Value = (info.TxRate.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Rate_Format, info.TxRate) : InvalidValueText);
				DeviceInfoDetailItem txPacketItem = new DeviceInfoDetailItem(DeviceInfoType.Con_TxPacket);
				txPacketItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_TxPacket;
				txPacketItem.Value = (info.TxPacketSize.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Packet_Format, info.TxPacketSize) : InvalidValueText);
				DeviceInfoDetailItem rxRateItem = new DeviceInfoDetailItem(DeviceInfoType.Con_RxRate);
				rxRateItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RxRate;
				rxRateItem.Value = (info.RxRate.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Rate_Format, info.RxRate) : InvalidValueText);
				DeviceInfoDetailItem rxPacketItem = new DeviceInfoDetailItem(DeviceInfoType.Con_RxPacket);
				rxPacketItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RxPacket;
				rxPacketItem.Value = (info.RxPacketSize.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Packet_Format, info.RxPacketSize) : InvalidValueText);
				if (bandLevel == null)
				{
					bandLevel = new AmcMeshConnectInfo_Level2(type);
					bandLevel.IsExpand = true;
					// The 2.4 band entry is inserted first and the 5 band entry appended, so 2.4
					// is listed above 5 whatever order the calls come in.
					if (bandLevel.BandType == AmcMeshBandType.Band24)
					{
						deviceLevel.List.Insert(0, bandLevel);
					}
					else
					{
						deviceLevel.List.Add(bandLevel);
					}
					bandLevel.List.Add(addressItem);
					bandLevel.List.Add(rssiItem);
					bandLevel.List.Add(txRateItem);
					bandLevel.List.Add(txPacketItem);
					bandLevel.List.Add(rxRateItem);
					bandLevel.List.Add(rxPacketItem);
					return;
				}
				// Existing band entries were created with all six rows, so each type is indexed
				// directly.
				Dictionary<DeviceInfoType, DeviceInfoDetailItem> dictionary = bandLevel.List.ToDictionary((DeviceInfoDetailItem status) => status.Type);
				dictionary[addressItem.Type].Value = addressItem.Value;
				dictionary[rssiItem.Type].Value = rssiItem.Value;
				dictionary[txRateItem.Type].Value = txRateItem.Value;
				dictionary[txPacketItem.Type].Value = txPacketItem.Value;
				dictionary[rxRateItem.Type].Value = rxRateItem.Value;
				dictionary[rxPacketItem.Type].Value = rxPacketItem.Value;
			}
			if (!string.IsNullOrEmpty(address24))
			{
				ReloadAmcMeshConnectionInfoStatus(wdsDevice.AMCMeshConnect_24, AmcMeshBandType.Band24);
			}
			if (!string.IsNullOrEmpty(address5))
			{
				ReloadAmcMeshConnectionInfoStatus(wdsDevice.AMCMeshConnect_5, AmcMeshBandType.Band5);
			}
			// A new list object is assigned on every path, so the view model property receives a
			// new reference each time.
			_viewModel.AmcMeshConnectInfoList = list;
		}

		/// <summary>
		/// Shows the children connected to a WDS device, grouped by band and then by child address;
		/// a device that is not WDS gets an empty list.
		/// </summary>
		private void ReloadAmcMeshChildrenInfo(Node node, Dictionary<string, Node> meshMap, bool rebuild)
		{
			WdsDevice wdsDevice = node.Device as WdsDevice;
			if (wdsDevice == null)
			{
				_viewModel.AmcMeshChildrenList = new List<AmcMeshChildrenInfo_Level1>();
				return;
			}
			List<AmcMeshChildrenInfo_Level1> newList = new List<AmcMeshChildrenInfo_Level1>();
			// The local function reads newList when it is called, so it updates the copy made
			// below when rebuild is false. A band with no children loses its entry, and children
			// that are no longer reported are removed from an existing entry.
			void AddDeviceLevel(LanderexTagNetMeshAmcChildren info, AmcMeshBandType type)
			{
				AmcMeshChildrenInfo_Level1 deviceLevel = newList.FirstOrDefault((AmcMeshChildrenInfo_Level1 n) => n.BandType == type);
				if (info == null || info.Children.Count == 0)
				{
					if (deviceLevel != null)
					{
						newList.Remove(deviceLevel);
					}
					return;
				}
				if (deviceLevel == null)
				{
					deviceLevel = new AmcMeshChildrenInfo_Level1(type);
					deviceLevel.IsExpand = true;
					if (deviceLevel.BandType == AmcMeshBandType.Band24)
					{
						newList.Insert(0, deviceLevel);
					}
					else
					{
						newList.Add(deviceLevel);
					}
				}
				else
				{
					foreach (AmcMeshChildrenInfo_Level2 device in deviceLevel.List.ToList())
					{
						if (info.Children.FirstOrDefault((LanderexAmcMeshChildConnection i) => string.Compare(i.Address.ToMacAddressString(), device.Address) == 0) == null)
						{
							deviceLevel.List.Remove(device);
						}
					}
				}
				foreach (LanderexAmcMeshChildConnection child in info.Children)
				{
					string address = child.Address.ToMacAddressString();
					string hostName = Garlatix.MeshMonitor.Properties.Resources.TroubleShoot_UnknownHost;
					if (meshMap.ContainsKey(address))
					{
						hostName = meshMap[address].Device.HostName;
					}
					DeviceInfoDetailItem rssiItem = new DeviceInfoDetailItem(DeviceInfoType.Con_Rssi);
					rssiItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RSSI;
					rssiItem.Value = (child.Rssi.HasValue && child.Rssi.Value != 0) ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_RSSI_Format, child.Rssi) : InvalidValueText;
					DeviceInfoDetailItem txRateItem = new DeviceInfoDetailItem(DeviceInfoType.Con_TxRate);
					txRateItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_TxRate;
					txRateItem.Value = (child.TxRate.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Rate_Format, child.TxRate) : InvalidValueText);
					DeviceInfoDetailItem txPacketItem = new DeviceInfoDetailItem(DeviceInfoType.Con_TxPacket);
					txPacketItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_TxPacket;
					txPacketItem.Value = (child.TxPacketSize.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Packet_Format, child.TxPacketSize) : InvalidValueText);
					DeviceInfoDetailItem rxRateItem = new DeviceInfoDetailItem(DeviceInfoType.Con_RxRate);
					rxRateItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RxRate;
					rxRateItem.Value = (child.RxRate.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Rate_Format, child.RxRate) : InvalidValueText);
					DeviceInfoDetailItem rxPacketItem = new DeviceInfoDetailItem(DeviceInfoType.Con_RxPacket);
					rxPacketItem.ItemName = Garlatix.MeshMonitor.Properties.Resources.Connection_RxPacket;
					rxPacketItem.Value = (child.RxPacketSize.HasValue ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Connection_Packet_Format, child.RxPacketSize) : InvalidValueText);
					// Child entries are matched by address. New entries get all five rows,
					// existing ones have their values replaced, and the host name is refreshed
					// either way.
					AmcMeshChildrenInfo_Level2 device = deviceLevel.List.FirstOrDefault((AmcMeshChildrenInfo_Level2 bt) => string.Compare(bt.Address, address) == 0);
					if (device == null)
					{
						device = new AmcMeshChildrenInfo_Level2(address);
						device.IsExpand = true;
						deviceLevel.List.Add(device);
						device.List.Add(rssiItem);
						device.List.Add(txRateItem);
						device.List.Add(txPacketItem);
						device.List.Add(rxRateItem);
						device.List.Add(rxPacketItem);
					}
					else
					{
						Dictionary<DeviceInfoType, DeviceInfoDetailItem> dictionary = device.List.ToDictionary((DeviceInfoDetailItem status) => status.Type);
						dictionary[rssiItem.Type].Value = rssiItem.Value;
						dictionary[txRateItem.Type].Value = txRateItem.Value;
						dictionary[txPacketItem.Type].Value = txPacketItem.Value;
						dictionary[rxRateItem.Type].Value = rxRateItem.Value;
						dictionary[rxPacketItem.Type].Value = rxPacketItem.Value;
					}
					device.HostName = hostName;
				}
			}
			// The copy must be taken before the two calls, because they search and edit newList.
			if (!rebuild)
			{
				newList = new List<AmcMeshChildrenInfo_Level1>(_viewModel.AmcMeshChildrenList);
			}
			AddDeviceLevel(wdsDevice.AmcMeshChildren_24, AmcMeshBandType.Band24);
			AddDeviceLevel(wdsDevice.AmcMeshChildren_5, AmcMeshBandType.Band5);
			_viewModel.AmcMeshChildrenList = newList;
		}

		/// <summary>
		/// If the updated device is the selected node, its panes are updated in place; otherwise
		/// only the host names that refer to it are refreshed. Either way the mesh lines are
		/// flagged for the watcher's next redraw, about a second later at most.
		/// </summary>
		private void AfterDeviceStatusUpdated(string ethernetAddress)
		{
			Node selectedNode = _viewModel.SelectedNode;
			if (selectedNode != null)
			{
				if (string.Compare(selectedNode.EthernetAddress, ethernetAddress) == 0)
				{
					ReloadDeviceInfo(rebuild: false);
				}
				else
				{
					UpdateDeviceInfoHostName(ethernetAddress);
				}
			}
			SetMeshUpdatedStatus(isUpdated: true);
		}

		/// <summary>
		/// Synchronized because it runs both from UI selection changes and from device update
		/// callbacks. The panes' lists are written under the view model's CollectionLock.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void ReloadDeviceInfo(bool rebuild)
		{
			lock (_viewModel.CollectionLock)
			{
				Node selectedNode = _viewModel.SelectedNode;
				// With no map or no selection, every pane is emptied and the AMC lists are
				// replaced with empty ones.
				if (_viewModel.CurrentMap == null || selectedNode == null)
				{
					_viewModel.BasicInfoList.Clear();
					_viewModel.ConnectInfoList.Clear();
					_viewModel.RouteInfoList.Clear();
					_viewModel.AmcMeshConnectInfoList = new List<AmcMeshConnectInfo_Level1>();
					_viewModel.AmcMeshChildrenList = new List<AmcMeshChildrenInfo_Level1>();
					return;
				}
				List<Node> nodes = _viewModel.CurrentMap.NodeList.ToList();
				// meshMap is built once and shared by all the panes, so host names resolve the
				// same way in each.
				Dictionary<string, Node> meshMap = LineCreater.GetMeshMap(nodes, false);
				ReloadBasicInfo(selectedNode, nodes, rebuild);
				ReloadConnectionInfo(selectedNode, rebuild, meshMap);
				ReloadRouteInfo(selectedNode, rebuild, meshMap);
				ReloadAmcMeshConnectionInfo(selectedNode, meshMap, rebuild);
				ReloadAmcMeshChildrenInfo(selectedNode, meshMap, rebuild);
			}
		}

		/// <summary>
		/// Refreshes the host names shown for another device in the selected node's panes. Only
		/// found devices on the current map count, and SelectedNode is read without a null check,
		/// so callers must make sure a node is selected.
		/// </summary>
		private void UpdateDeviceInfoHostName(string ethernetAddress)
		{
			Node node = _viewModel?.CurrentMap?.NodeList?.FirstOrDefault((Node n) => string.Compare(n.EthernetAddress, ethernetAddress) == 0);
			if (node == null || node.DeviceStatus != DeviceStatus.DeviceFound)
			{
				return;
			}
			Node selectedNode = _viewModel.SelectedNode;
			if (selectedNode.Device is MeshDevice)
			{
				if (node.Device is MeshDevice meshDevice)
				{
					// Mesh connection and route rows are keyed by WLAN address, so the updated
					// device is matched by its WlanAddress.
					DeviceConnectInfo deviceConnectInfo = _viewModel.ConnectInfoList.FirstOrDefault((DeviceConnectInfo info) => string.Compare(info.Address, meshDevice.WlanAddress) == 0);
					if (deviceConnectInfo != null)
					{
						deviceConnectInfo.HostName = meshDevice.HostName;
					}
					DeviceRouteInfo deviceRouteInfo = _viewModel.RouteInfoList.FirstOrDefault((DeviceRouteInfo info) => string.Compare(info.Address, meshDevice.WlanAddress) == 0);
					if (deviceRouteInfo != null)
					{
						deviceRouteInfo.HostName = meshDevice.HostName;
					}
				}
			}
			if (!(selectedNode.Device is WdsDevice))
			{
				return;
			}
			if (node.Device is WdsDevice wdsDevice)
			{
				if (wdsDevice.Type == DeviceModeType.RootAP)
				{
					// The root AP row is matched by Ethernet address, the upstream entry by the
					// device's VAP AP addresses, and child entries by its VAP STA address for the
					// entry's band.
					DeviceInfoNameItem rootApItem = _viewModel.BasicInfoList.FirstOrDefault((DeviceInfoDetailItem info) => info.Type == DeviceInfoType.Sys_RootAP) as DeviceInfoNameItem;
					if (rootApItem != null && string.Compare(rootApItem.Address, wdsDevice.EthernetAddress) == 0)
					{
						rootApItem.HostName = wdsDevice.HostName;
					}
				}
				AmcMeshConnectInfo_Level1 deviceLevel = _viewModel.AmcMeshConnectInfoList.FirstOrDefault((AmcMeshConnectInfo_Level1 info) => string.Compare(info.Address24, wdsDevice.VapAp24Address) == 0 || string.Compare(info.Address5, wdsDevice.VapAp5Address) == 0);
				if (deviceLevel != null)
				{
					deviceLevel.HostName = wdsDevice.HostName;
				}
				foreach (AmcMeshChildrenInfo_Level1 bandLevel in _viewModel.AmcMeshChildrenList)
				{
					AmcMeshChildrenInfo_Level2 child = bandLevel.List.FirstOrDefault((AmcMeshChildrenInfo_Level2 info) => (bandLevel.BandType == AmcMeshBandType.Band24 && string.Compare(info.Address, wdsDevice.VapSta24Address) == 0) || (bandLevel.BandType == AmcMeshBandType.Band5 && string.Compare(info.Address, wdsDevice.VapSta5Address) == 0));
					if (child != null)
					{
						child.HostName = wdsDevice.HostName;
					}
				}
			}
		}

		/// <summary>
		/// A click on empty map space clears the selection and the endpoint.
		/// </summary>
		private void OnFloorMapClicked(object sender, EventArgs e)
		{
			if (_viewModel.CurrentMap != null)
			{
				_viewModel.SelectedNode = null;
				_viewModel.SetEndpointNode(null, MainWindowModel.SetEndpointRoot.Others);
			}
		}

		/// <summary>
		/// Mirrors the manager's map list into the view model, replacing its contents.
		/// </summary>
		private void OnMapInfoUpdated(object sender, EventArgs e)
		{
			_viewModel.MapInfoList.Clear();
			foreach (MapInfo mapInfo in _manager.MapInfoList)
			{
				_viewModel.MapInfoList.Add(mapInfo);
			}
		}

		/// <summary>
		/// Device events update the searched list first, then the panes and the line flag.
		/// </summary>
		private void OnDeviceUpdated(Device device)
		{
			UpdateSearchedList(device);
			AfterDeviceStatusUpdated(device.EthernetAddress);
		}

		/// <summary>
		/// The raw address becomes upper-case, colon-separated hex, such as 0A:0B:0C:0D:0E:0F,
		/// before it is compared with node addresses.
		/// </summary>
		private void OnMeshUpdated(byte[] ethAddr)
		{
			string ethernetAddress = string.Join(":", ethAddr.Select((byte b) => b.ToString("X2")));
			AfterDeviceStatusUpdated(ethernetAddress);
		}

		/// <summary>
		/// Menu commands carry a string parameter naming the action; unknown strings do nothing.
		/// </summary>
		private void OnMenuItemClicked(object param)
		{
			switch (param?.ToString())
			{
			case "Import":
				Import();
				break;
			case "Export":
				Export();
				break;
			case "Reload":
				ReloadMeshStatus();
				break;
			case "Close":
				if (CheckCloseWindow())
				{
					_window.Close();
				}
				break;
			case "AddFloor":
				AddFloorMap();
				break;
			case "EditFloor":
				EditFloorMap();
				break;
			case "DeleteFloor":
				if (_viewModel.CurrentMap != null)
				{
					RemoveFloorMap(_viewModel.CurrentMap);
				}
				break;
			case "DeleteDevice":
				// The selection is cleared after the removal even when the node was not removed.
				RemoveFloorMapNode(_viewModel.SelectedNode);
				_viewModel.SelectedNode = null;
				break;
			case "ZoomUp":
				_window.ZoomUp();
				break;
			case "ZoomDown":
				_window.ZoomDown();
				break;
			case "DeviceSetting":
				if (_viewModel.SelectedNode != null)
				{
					ShowDeviceSetting(_viewModel.SelectedNode);
				}
				break;
			case "RouteRefresh":
				if (_viewModel.SelectedNode != null)
				{
					ShowRouteRefresh(_viewModel.SelectedNode.Device);
				}
				break;
			case "History":
				ShowTroubleShoot();
				break;
			case "Option":
				ShowOption();
				break;
			case "About":
				if (_aboutDialog == null)
				{
					_aboutDialog = new AboutDialog(_window);
					_aboutDialog.Owner = _window;
				}
				_aboutDialog.ShowDialog();
				break;
			case "License":
				ShowLicense();
				break;
			case "Web":
				// Opens the URL from the resources through the shell.
				Process.Start(Garlatix.MeshMonitor.Properties.Resources.Web_URL);
				break;
			}
		}

		/// <summary>
		/// Enables menu items by name; any name not listed, such as Close, ZoomUp or About, is
		/// always enabled. Most editing items are blocked in filtering mode, and floor changes are
		/// also blocked in edit mode.
		/// </summary>
		private bool CanMenuItemClick(object param)
		{
			switch (param?.ToString())
			{
			case "Import":
				if (!_viewModel.IsFilteringMode && !_viewModel.IsEditMode)
				{
					return true;
				}
				break;
			case "Export":
				if (_viewModel.CurrentMap != null && !_viewModel.IsFilteringMode && !_viewModel.IsEditMode)
				{
					return true;
				}
				break;
			case "Reload":
				return _viewModel.CurrentMap != null && _viewModel.CurrentMap.NodeList != null && _viewModel.CurrentMap.NodeList.Count > 0 && _viewModel.ToolBarReloadButtonEnabled;
			case "AddFloor":
				if (!_viewModel.IsFilteringMode && !_viewModel.IsEditMode)
				{
					return true;
				}
				break;
			case "EditFloor":
				if (_viewModel.CurrentMap != null && !_viewModel.IsFilteringMode && !_viewModel.IsEditMode)
				{
					return true;
				}
				break;
			case "DeleteFloor":
				if (_viewModel.CurrentMap != null && !_viewModel.IsFilteringMode && !_viewModel.IsEditMode)
				{
					return true;
				}
				break;
			case "DeviceMove":
				if (_viewModel.CurrentMap != null && !_viewModel.IsFilteringMode)
				{
					return true;
				}
				break;
			case "DeleteDevice":
				// Removing a device needs edit mode and a selection, outside filtering mode.
				if (!_viewModel.IsFilteringMode && _viewModel.SelectedNode != null && _viewModel.IsEditMode)
				{
					return true;
				}
				break;
			case "DeviceSetting":
				return CanDeviceSetting(_viewModel.SelectedNode);
			case "RouteFilter":
				if (_viewModel.CurrentMap != null && _viewModel.CurrentMap.NodeList != null && _viewModel.CurrentMap.NodeList.Count > 0 && !_viewModel.IsEditMode)
				{
					return true;
				}
				break;
			case "FilterSet":
				return _viewModel.IsFilteringMode;
			case "RouteRefresh":
				return CanDeviceRouteRefresh(_viewModel.SelectedNode);
			case "History":
				if (!_viewModel.IsFilteringMode && !_viewModel.IsEditMode && _viewModel.CurrentMap != null)
				{
					return true;
				}
				break;
			case "Option":
				if (!_viewModel.IsFilteringMode)
				{
					return true;
				}
				break;
			default:
				return true;
			}
			return false;
		}

		/// <summary>
		/// The parameter is a percentage: a numeric value such as 150 sets ScaleValue to 150 and
		/// leaves fit mode, and any other value is ignored.
		/// </summary>
		private void OnScaleMenuClicked(object param)
		{
			string s = param?.ToString();
			if (s != null)
			{
				int result = 0;
				if (int.TryParse(s, out result))
				{
					_viewModel.ScaleValue = result;
					_viewModel.IsFitMode = false;
				}
			}
		}

		/// <summary>
		/// Toolbar commands mirror the menu; DeviceMove runs UpdateMapDevices only when edit mode
		/// is off at the time of the click.
		/// </summary>
		private void OnToolBarButtonClicked(object param)
		{
			switch (param?.ToString())
			{
			case "Reload":
				ReloadMeshStatus();
				break;
			case "DeviceSetting":
				if (_viewModel.SelectedNode != null)
				{
					ShowDeviceSetting(_viewModel.SelectedNode);
				}
				break;
			case "RouteRefresh":
				if (_viewModel.SelectedNode != null)
				{
					ShowRouteRefresh(_viewModel.SelectedNode.Device);
				}
				break;
			case "History":
				ShowTroubleShoot();
				break;
			case "Option":
				ShowOption();
				break;
			case "DeviceMove":
				if (!_viewModel.IsEditMode)
				{
					UpdateMapDevices();
				}
				break;
			}
		}

		/// <summary>
		/// Unlisted toolbar names are always enabled; Reload also needs the button not to be locked
		/// by a pending reload.
		/// </summary>
		private bool CanToolBarButtonClick(object param)
		{
			switch (param?.ToString())
			{
			case "Reload":
				if (_viewModel.ToolBarReloadButtonEnabled && _viewModel.CurrentMap != null && _viewModel.CurrentMap.NodeList != null && _viewModel.CurrentMap.NodeList.Count > 0)
				{
					return true;
				}
				break;
			case "DeviceMove":
				if (!_viewModel.IsFilteringMode && _viewModel.CurrentMap != null)
				{
					return true;
				}
				break;
			case "DeviceSetting":
				return CanDeviceSetting(_viewModel.SelectedNode);
			case "RouteRefresh":
				return CanDeviceRouteRefresh(_viewModel.SelectedNode);
			case "RouteFilter":
				if (!_viewModel.IsEditMode && _viewModel.CurrentMap != null && _viewModel.CurrentMap.NodeList != null && _viewModel.CurrentMap.NodeList.Count > 0)
				{
					return true;
				}
				break;
			case "SetRouteFilter":
				if (!_viewModel.IsEditMode && _viewModel.CurrentMap != null)
				{
					return true;
				}
				break;
			case "History":
				if (!_viewModel.IsFilteringMode && !_viewModel.IsEditMode && _viewModel.CurrentMap != null)
				{
					return true;
				}
				break;
			default:
				return true;
			}
			return false;
		}

		/// <summary>
		/// Floor map panel buttons; the remove actions check for a current map or a selection
		/// before acting.
		/// </summary>
		private void OnFloorMapButtonClicked(object param)
		{
			switch (param?.ToString())
			{
			case "Add":
				AddFloorMap();
				break;
			case "Edit":
				EditFloorMap();
				break;
			case "Remove":
				if (_viewModel.CurrentMap != null)
				{
					RemoveFloorMap(_viewModel.CurrentMap);
				}
				break;
			case "RemoveDevice":
				if (_viewModel.SelectedNode != null)
				{
					RemoveFloorMapNode(_viewModel.SelectedNode);
				}
				break;
			}
		}

		/// <summary>
		/// RemoveDevice needs edit mode and a selection; the other floor actions are blocked in
		/// edit and filtering modes.
		/// </summary>
		private bool CanFloorMapButtonClick(object param)
		{
			switch (param?.ToString())
			{
			case "Add":
				if (!_viewModel.IsEditMode)
				{
					return !_viewModel.IsFilteringMode;
				}
				break;
			case "Edit":
				if (!_viewModel.IsEditMode && !_viewModel.IsFilteringMode)
				{
					return _viewModel.CurrentMap != null;
				}
				break;
			case "Remove":
				if (!_viewModel.IsEditMode && !_viewModel.IsFilteringMode)
				{
					return _viewModel.CurrentMap != null;
				}
				break;
			case "RemoveDevice":
				if (_viewModel.IsEditMode)
				{
					return _viewModel.SelectedNode != null;
				}
				return false;
			default:
				return true;
			}
			return false;
		}

		/// <summary>
		/// Context menu of a map in the tree; Refresh reloads the mesh status for the current map.
		/// </summary>
		private void OnTreeMapContextClicked(object param)
		{
			switch (param?.ToString())
			{
			case "AddFloor":
				AddFloorMap();
				break;
			case "EditFloor":
				if (_viewModel.CurrentMap != null)
				{
					EditFloorMap();
				}
				break;
			case "RemoveFloor":
				if (_viewModel.CurrentMap != null)
				{
					RemoveFloorMap(_viewModel.CurrentMap);
				}
				break;
			case "History":
				if (_viewModel.CurrentMap != null)
				{
					ShowTroubleShoot();
				}
				break;
			case "Import":
				Import();
				break;
			case "Export":
				Export();
				break;
			case "Refresh":
				ReloadMeshStatus();
				break;
			}
		}

		/// <summary>
		/// Everything except Refresh is blocked in edit and filtering modes, and Refresh follows
		/// CanNodeRefresh.
		/// </summary>
		private bool CanTreeMapContextClick(object param)
		{
			switch (param?.ToString())
			{
			case "AddFloor":
				return !_viewModel.IsEditMode && !_viewModel.IsFilteringMode;
			case "EditFloor":
				return !_viewModel.IsEditMode && !_viewModel.IsFilteringMode && _viewModel.CurrentMap != null;
			case "RemoveFloor":
				return !_viewModel.IsEditMode && !_viewModel.IsFilteringMode && _viewModel.CurrentMap != null;
			case "History":
				return !_viewModel.IsEditMode && !_viewModel.IsFilteringMode && _viewModel.CurrentMap != null;
			case "Import":
				return !_viewModel.IsEditMode && !_viewModel.IsFilteringMode;
			case "Export":
				return !_viewModel.IsEditMode && !_viewModel.IsFilteringMode && _viewModel.CurrentMap != null;
			case "Refresh":
				return CanNodeRefresh();
			default:
				return true;
			}
		}

		/// <summary>
		/// Context menu of a node in the tree; every action except Refresh needs a selected node.
		/// </summary>
		private void OnTreeNodeContextClicked(object param)
		{
			switch (param?.ToString())
			{
			case "DeviceSetting":
				if (_viewModel.SelectedNode != null)
				{
					ShowDeviceSetting(_viewModel.SelectedNode);
				}
				break;
			case "RouteRefresh":
				if (_viewModel.SelectedNode != null)
				{
					ShowRouteRefresh(_viewModel.SelectedNode.Device);
				}
				break;
			case "RemoveDevice":
				if (_viewModel.SelectedNode != null)
				{
					RemoveFloorMapNode(_viewModel.SelectedNode);
				}
				break;
			case "Refresh":
				ReloadMeshStatus();
				break;
			}
		}

		private bool CanTreeNodeContextClick(object param)
		{
			switch (param?.ToString())
			{
			case "DeviceSetting":
				return CanDeviceSetting(_viewModel.SelectedNode);
			case "RouteRefresh":
				return CanDeviceRouteRefresh(_viewModel.SelectedNode);
			case "RemoveDevice":
				if (_viewModel.IsEditMode)
				{
					return _viewModel.SelectedNode != null;
				}
				break;
			case "Refresh":
				return CanNodeRefresh();
			default:
				return true;
			}
			return false;
		}

		/// <summary>
		/// The parameter must be a two-element array holding the menu kind and the DeviceImage the
		/// menu was opened on; anything else is ignored. Actions apply to that image's node, which
		/// need not be the selected one.
		/// </summary>
		private void OnDeviceContextMenuClick(object param)
		{
			if (!(param is object[] source) || source.Count() != 2 || !(source[0] is DeviceContextMenu deviceContextMenu) || !(source[1] is DeviceImage deviceImage))
			{
				return;
			}
			switch (deviceContextMenu)
			{
			case DeviceContextMenu.Setting:
				ShowDeviceSetting(deviceImage.Node);
				break;
			case DeviceContextMenu.RouteRefresh:
				ShowRouteRefresh(deviceImage.Node.Device);
				break;
			case DeviceContextMenu.Endpoint:
				_viewModel.SetEndpointNode(deviceImage.Node, MainWindowModel.SetEndpointRoot.Others);
				break;
			case DeviceContextMenu.Remove:
				RemoveFloorMapNode(deviceImage.Node);
				break;
			case DeviceContextMenu.Refresh:
				ReloadMeshStatus();
				break;
			}
		}

		/// <summary>
		/// Uses the same array check, and a malformed parameter disables the item. Remove needs
		/// edit mode and the image's node to be selected.
		/// </summary>
		private bool CanDeviceContextMenuClick(object param)
		{
			if (!(param is object[] source) || source.Count() != 2 || !(source[0] is DeviceContextMenu deviceContextMenu) || !(source[1] is DeviceImage deviceImage))
			{
				return false;
			}
			return deviceContextMenu switch
			{
				DeviceContextMenu.Setting => CanDeviceSetting(deviceImage.Node), 
				DeviceContextMenu.RouteRefresh => CanDeviceRouteRefresh(deviceImage.Node), 
				DeviceContextMenu.Endpoint => CanSetEndpoint(deviceImage.Node), 
				DeviceContextMenu.Remove => _viewModel.IsEditMode && deviceImage.Node.IsSelected, 
				DeviceContextMenu.Refresh => CanNodeRefresh(), 
				_ => false, 
			};
		}

		/// <summary>
		/// Hides the searched list or the property pane; these flags are saved when the window
		/// closes.
		/// </summary>
		private void OnViewerCloseButtonClicked(object param)
		{
			switch (param?.ToString())
			{
			case "SearchedList":
				_viewModel.IsSearchedListEnabled = false;
				break;
			case "DeviceInfo":
				_viewModel.IsDevicePropertyEnabled = false;
				break;
			}
		}

		/// <summary>
		/// Clears the searched list under CollectionLock and asks the manager for a new device
		/// list; in this class, rows are added only through OnDeviceUpdated. The reload button
		/// stays disabled for two seconds, or is enabled again at once if the request fails.
		/// </summary>
		private void OnReloadButtonClicked(object param)
		{
			_viewModel.SearchListReloadButtonEnabled = false;
			lock (_viewModel.CollectionLock)
			{
				_viewModel.DeviceList.Clear();
			}
			if (!_manager.UpdateDeviceList())
			{
				ShowServiceErrorMessage();
				_viewModel.SearchListReloadButtonEnabled = true;
				return;
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				Thread.Sleep(2000);
				_window.Dispatcher.BeginInvoke(new Action(delegate
				{
					_viewModel.SearchListReloadButtonEnabled = true;
					CommandManager.InvalidateRequerySuggested();
				}));
			});
		}

		private bool CanReloadButtonClick(object param)
		{
			return _viewModel.SearchListReloadButtonEnabled;
		}

		/// <summary>
		/// The map is switched first, which rebuilds its images; then the node selection and a
		/// cleared endpoint are set before the panes are rebuilt.
		/// </summary>
		private void OnFloorMapSelectedChanged(object sender, TreeViewSelectedChangedEventArgs e)
		{
			SetCurrentMapInfo(e.MapInfo);
			_viewModel.SelectedNode = e.Node;
			_viewModel.SetEndpointNode(null, MainWindowModel.SetEndpointRoot.Others);
			ReloadDeviceInfo(rebuild: true);
		}

		private void OnLoopDetected(object sender, LoopDetectedEventArgs e)
		{
			foreach (KeyValuePair<string, Node> target in e.TargetList)
			{
				_manager.UpdateMeshStatus(target.Value.Device.EthernetAddress);
			}
		}

		/// <summary>
		/// A row click only records the device. The drag starts on the next pointer move, and
		/// DragEnd forgets the device on release.
		/// </summary>
		private void OnDeviceListRowClicked(object sender, DeviceSelectedEventArgs e)
		{
			_draggingDevice = e.Device;
		}

		/// <summary>
		/// While a device is recorded, the first move starts the drag and creates the adorner, and
		/// later moves only update it.
		/// </summary>
		private void OnPreviewMouseMove(object sender, InputEventArgs e)
		{
			if (_draggingDevice == null)
			{
				return;
			}
			if (_draggingAdorner == null)
			{
				DragStart(sender, e);
			}
			else
			{
				DragMoved(sender, e);
			}
		}

		/// <summary>
		/// Finds the element under the release point in window coordinates and drops on it if it is
		/// a Canvas or lies inside one, then ends the drag in every case.
		/// </summary>
		private void OnMouseLeftButtonUp(object sender, InputEventArgs e)
		{
			Point location = ((e is TouchEventArgs touchEventArgs) ? touchEventArgs.GetTouchPoint(_window).Position : ((MouseButtonEventArgs)e).GetPosition(_window));
			Visual visual = _window.InputHitTest(location) as Visual;
			Canvas canvas = ((visual is Canvas) ? (visual as Canvas) : visual.GetVisualParent<Canvas>());
			if (canvas != null)
			{
				Drop(canvas, e);
			}
			DragEnd();
		}

		/// <summary>
		/// Handles a filter icon toggle between two nodes. The filter is found in either direction,
		/// so source and target may be swapped in the request. isFiltering is read as the requested
		/// state: true asks to set the filter and false to clear it, and each refusal flips
		/// IsFiltered back.
		/// </summary>
		private void OnFilterChangeRequest(object sender, FilterChangeRequestEventArgs e)
		{
			FilterIconInfo filterIconInfo = _viewModel.FilterList?.FirstOrDefault((FilterIconInfo filter) => (StringHelper.IsSameValue(filter.SourceDeviceAddress, e.SourceAddress) && StringHelper.IsSameValue(filter.TargetDeviceAddress, e.TargetAddress)) || (StringHelper.IsSameValue(filter.SourceDeviceAddress, e.TargetAddress) && StringHelper.IsSameValue(filter.TargetDeviceAddress, e.SourceAddress)));
			if (filterIconInfo == null)
			{
				return;
			}
			Node sourceNode = filterIconInfo.SourceNode;
			Node targetNode = filterIconInfo.TargetNode;
			bool isFiltering = filterIconInfo.IsFiltered;
			if (!(sourceNode?.Device is MeshDevice sourceDevice) || !(targetNode?.Device is MeshDevice targetDevice))
			{
				return;
			}
			// The watcher skips line redraws from here until the request ends, and every exit path
			// below clears the flag.
			_isSetFilterDoing = true;
			Node unsupportedNode = null;
			// The source is checked first, so when neither device supports route filters, only the
			// source is named.
			if (!sourceDevice.CanRouteFilter)
			{
				unsupportedNode = sourceNode;
			}
			else if (!targetDevice.CanRouteFilter)
			{
				unsupportedNode = targetNode;
			}
			if (unsupportedNode != null)
			{
				MessageBox.Show(string.Format(Garlatix.MeshMonitor.Properties.Resources.Message_RouteFilterNotSupport, unsupportedNode.Name), App.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				filterIconInfo.IsFiltered = !filterIconInfo.IsFiltered;
				_isSetFilterDoing = false;
				return;
			}
			string message = (isFiltering ? string.Format(Garlatix.MeshMonitor.Properties.Resources.Message_SetRouteFilter, sourceNode.Name, targetNode.Name) : string.Format(Garlatix.MeshMonitor.Properties.Resources.Message_ClearRouteFilter, sourceNode.Name, targetNode.Name));
			if (MessageBox.Show(message, App.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
			{
				filterIconInfo.IsFiltered = !filterIconInfo.IsFiltered;
				_isSetFilterDoing = false;
			}
			else
			{
				// The dialog opens through BeginInvoke, after the current handler returns. Success
				// reloads the mesh status, failure flips the icon back, and the flag is cleared
				// only after the dialog closes.
				_window.Dispatcher.BeginInvoke(new Action(delegate
				{
					if (ShowRouteFilter(sourceNode, targetNode, isFiltering))
					{
						ReloadMeshStatus();
					}
					else
					{
						filterIconInfo.IsFiltered = !filterIconInfo.IsFiltered;
					}
					_isSetFilterDoing = false;
				}));
			}
		}
	}
}
