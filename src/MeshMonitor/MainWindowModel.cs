/*
 * Holds the state the main window binds to: the open map and its image, zoom, selected and
 * end-point nodes, panel sizes, commands, and the device, connection, route and detail lists.
 * Changes to the map selection, end point, zoom, filtering or edit mode lead into UpdateLines.
 * UpdateLines asks LineCreater for connection and route lines, RSSI labels and filter icons, and
 * publishes them as new MapLines, RssiList and FilterList values. A zoom change also rescales
 * every DeviceImage position and the map's Scale before the stored percentage is replaced. The
 * device grid's sort is kept as a column index and a direction, and ResetSortInfo turns these into
 * column arrows and one SortDescription on DeviceListSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Garlatix.MeshMonitor
{
	public class MainWindowModel : ViewModel
	{
		#region

		/// <summary>
		/// Re-entry guard for SetEndpointNode: while it is true, further calls return at once.
		/// </summary>
		private bool _settingEndPoint = false;
		private MapInfo _currentMap = null;
		private WriteableBitmap _mapImageSource = null;
		/// <summary>
		/// Zoom as a percentage, so 100 draws the map at its natural size and 150 at one and a half
		/// times.
		/// </summary>
		private int _scaleValue = 100;
		private Node _selectedNode = null;
		private Node _endPointNode = null;
		private MapLines _mapLines = null;
		private MaskSetting _maskSetting;

		// 制御用変数
		private bool _isSearchedListEnabled = false;
		private bool _isDevicePropertyEnabled = false;
		private bool _searchListButtonEnabled = false;
		private bool _toolBarReloadButtonEnabled = false;
		private bool _isFilteringMode = false;
		private bool _isEditMode = false;
		private bool _isRssiEnabled = false;
		private bool _showColorBar = false;
		private bool _isFitMode = false;
		private bool _rootEnable = false;
		private string _statusText_Node;
		private string _statusText_HostName;
		private string _statusText_Ether;
		/// <summary>
		/// A value of -1, or a null _sortDirection, means the grid is unsorted; ResetSortInfo
		/// checks both.
		/// </summary>
		private int _sortColumn = -1;
		private ListSortDirection? _sortDirection = null;
		private ObservableCollection<DataGridColumn> _columns;
		private GridLength _searchListWidth;
		private GridLength _devicePropertyWidth;
		private GridLength _devicePropertyHeight;
		private GridLength _floorListHeight;
		private GridLength _floorMapOuterWidth;
		private GridLength _floorMapWidth;
		private ObservableCollection<DeviceImage> _deviceImages;
		private List<AmcMeshConnectInfo_Level1> _amcMeshConnectInfoList;
		private List<AmcMeshChildrenInfo_Level1> _amcMeshChildrenList;
		private List<RSSIInfo> _rssiList;
		private List<FilterIconInfo> _filterList;

		/// <summary>
		/// The lock that the bound DeviceList, ConnectInfoList, RouteInfoList and BasicInfoList
		/// share with their writers.
		/// </summary>
		public readonly object CollectionLock = new object();

		// 各グリッドの UI操作用
		public MapLines MapLines { get { return _mapLines; } set { SetValue(ref _mapLines, value); } }
		public List<RSSIInfo> RssiList { get { return this._rssiList; } set { SetValue(ref _rssiList, value); } }
		public List<FilterIconInfo> FilterList { get { return this._filterList; } set { SetValue(ref _filterList, value); } }

		#endregion

		#region Event members

		public ICommand MapContextClicked { get; set; }
		public ICommand NodeContextClicked { get; set; }
		public ICommand DeviceContextMenuCommand { get; set; }
		public EventHandler<EventArgs> CanvasScaleChanged { get; set; }
		public EventHandler<EventArgs> EditModeEnded { get; set; }

		#endregion

		#region Commands

		public ICommand MenuSelected { get; set; }
		public ICommand ScaleMenuClicked { get; set; }
		public ICommand ToolBarButtonClicked { get; set; }
		public ICommand TreeMapContextClicked { get; set; }
		public ICommand TreeNodeContextClicked { get; set; }

		// ツールバー
		public ICommand FileOpenButton { get; set; }
		public ICommand FileAddButton { get; set; }
		public ICommand FileSaveButton { get; set; }
		public ICommand SearchButton { get; set; }
		public ICommand SelectButton { get; set; }
		public ICommand DeviceModeChangeButton { get; set; }
		public ICommand RootEditButton { get; set; }
		public ICommand FilterEditButton { get; set; }
		public ICommand DeviceConfigButton { get; set; }
		public ICommand FixDeviceButton { get; set; }

		// フロアマップ
		public ICommand MapChangeButton { get; set; }
		public ICommand FloorMapButtonClicked { get; set; }
		public ICommand ReloadButtonClicked { get; set; }

		// 右側のパネル
		public ICommand ViewerCloseButtonClicked { get; set; }

		// 右クリックからのコマンド
		public ICommand DeviceImageContext_Setting { get; set; }
		public ICommand DeviceImageContext_RouteRefresh { get; set; }
		public ICommand DeviceImageContext_EndPoint { get; set; }
		public ICommand DeviceImageContext_RemoveDevice { get; set; }
		public ICommand DeviceImageContext_Refresh { get; set; }

		#endregion

		#region UI Event members

		/// <summary>
		/// Map Tree が選択した処理
		/// </summary>
		public EventHandler<TreeViewSelectedChangedEventArgs> FloorMapSelectedChanged { get; set; }

		/// <summary>
		/// デバイス一覧がクリックした時に発生するイベント
		/// </summary>
		public EventHandler<DeviceSelectedEventArgs> DeviceListRowClicked { get; set; }

		public EventHandler<EventArgs> FloorMapClicked { get; set; }
		public EventHandler<EventArgs> FilterModeChanged { get; set; }
		public MouseEventHandler MouseMove { get; set; }
		public EventHandler<TouchEventArgs> TouchMove { get; set; }
		public MouseButtonEventHandler MouseLeftButtonUp { get; set; }
		public EventHandler<TouchEventArgs> TouchUp { get; set; }
		public EventHandler<CustomSliderValueChangedEventArgs> MapScaleChanged { get; set; }
		public EventHandler MapScaleFitModeChanged { get; set; }

		#endregion

		#region Public members

		/// <summary>
		/// ノードが選択されたときに発生するイベント
		/// </summary>
		public EventHandler<EventArgs> SelectedNodeChanged { get; set; }

		/// <summary>
		/// エンドポイントが変更されたときに発生するイベント
		/// </summary>
		public EventHandler<EventArgs> EndPointNodeChanged { get; set; }

		/// <summary>
		/// ループ接続を検出すると発生するイベント
		/// </summary>
		public EventHandler<LoopDetectedEventArgs> LoopDetectedEvent { get; set; }

		public EventHandler<FilterChangeRequestEventArgs> FilterChangeRequest { get; set; }

		public EventHandler<FilterChangeRequestEventArgs> NodeSelectionChangeRequest { get; set; }

		/// <summary>
		/// ウィンドウのタイトル名
		/// </summary>
		public string MainTitle
		{
			get
			{
				// With no map open the plain application title is shown; otherwise the map name is
				// formatted into the title resource.
				if (_currentMap == null)
					return App.Title;
				else
					return String.Format(Garlatix.MeshMonitor.Properties.Resources.Title_MainWindow, _currentMap.Name);
			}
		}

		/// <summary>
		/// 選択している右側タブアイテム
		/// </summary>
		public int TabControlSelectedIndex
		{
			get;
			set;
		}

		#region Control properties

		public bool RootEnable
		{
			get
			{
				return _rootEnable;
			}
			set
			{
				SetValue(ref _rootEnable, value);
			}
		}

		public GridLength FloorMapOuterWidth
		{
			get
			{
				return this._floorMapOuterWidth;
			}
			set
			{
				SetValue(ref this._floorMapOuterWidth, value);
			}
		}

		public GridLength FloorMapWidth
		{
			get
			{
				return this._floorMapWidth;
			}
			set
			{
				SetValue(ref this._floorMapWidth, value);
			}
		}

		public GridLength SearchListWidth
		{
			get
			{
				return this._searchListWidth;
			}
			set
			{
				SetValue(ref this._searchListWidth, value);
			}
		}

		public GridLength DevicePropertyWidth
		{
			get
			{
				return this._devicePropertyWidth;
			}
			set
			{
				SetValue(ref this._devicePropertyWidth, value);
			}
		}

		/// <summary>
		/// フロアリスト 部分の Height
		/// </summary>
		public GridLength FloorListHeight
		{
			get
			{
				return this._floorListHeight;
			}
			set
			{
				SetValue(ref this._floorListHeight, value);
			}
		}

		/// <summary>
		/// デバイスプロパティビューの Height
		/// </summary>
		public GridLength DevicePropertyHeight
		{
			get
			{
				return this._devicePropertyHeight;
			}
			set
			{
				SetValue(ref this._devicePropertyHeight, value);
			}
		}

		public int SearchListSortColumn
		{
			get
			{
				return _sortColumn;
			}
			set
			{
				// The new index is stored before ResetSortInfo runs, because that method reads the
				// field rather than the value.
				SetValue(ref _sortColumn, value);
				ResetSortInfo();
			}
		}

		public ListSortDirection? SearchListSortDirection
		{
			get
			{
				return _sortDirection;
			}
			set
			{
				SetValue(ref _sortDirection, value);
				ResetSortInfo();
			}
		}

		public ObservableCollection<DataGridColumn> SearchListColumns
		{
			get
			{
				return _columns;
			}
			set
			{
				// Saved widths are applied only when a different collection instance arrives, not
				// when the same one is assigned again.
				if (_columns != value)
				{
					_columns = value;
					SetColumnWidth();
				}
			}
		}

		public ObservableCollection<Device> DeviceList { get; set; }

		public CollectionViewSource DeviceListSource { get; set; }

		public ObservableCollection<MapInfo> MapInfoList { get; set; }

		/// <summary>
		/// 現在選択しているマップ
		/// </summary>
		public MapInfo CurrentMap
		{
			get
			{
				return _currentMap;
			}
			set
			{
				if (_currentMap != value)
				{
					_currentMap = value;
					// A newly chosen map starts outside fit mode, and MainTitle is raised too
					// because its text is derived from the current map.
					IsFitMode = false;
					OnPropertyChanged("CurrentMap");
					OnPropertyChanged("MainTitle");
				}
			}
		}

		/// <summary>
		/// 表示している地図画像
		/// </summary>
		public WriteableBitmap MapImageSource
		{
			get
			{
				return this._mapImageSource;
			}
			set
			{
				// The image size feeds MapWidth and MapHeight, so both are re-announced only when
				// the bitmap actually changes.
				if (SetValue(ref this._mapImageSource, value))
				{
					OnPropertyChanged("MapWidth");
					OnPropertyChanged("MapHeight");
				}
			}
		}

		/// <summary>
		/// 表示している地図画像の Width
		/// </summary>
		public double MapWidth
		{
			get
			{
				// The scaled width is truncated to a whole number: an 801-pixel image at 50 gives
				// 400.5, returned as 400.
				return MapImageSource != null ? (int)(MapImageSource.Width * (ScaleValue / 100D)) : 0;
			}
		}

		/// <summary>
		/// 表示している地図画像の Height
		/// </summary>
		public double MapHeight
		{
			get
			{
				return MapImageSource != null ? (int)(MapImageSource.Height * (ScaleValue / 100D)) : 0;
			}
		}

		/// <summary>
		/// 現在選択しているノード
		/// </summary>
		public Node SelectedNode
		{
			get
			{
				return this._selectedNode;
			}
			set
			{
				// Only a real change is pushed to the map and triggers a rebuild of the lines,
				// which depend on the selected node.
				if (SetValue(ref this._selectedNode, value))
				{
					if (CurrentMap != null)
						CurrentMap.SetSelectedNode(value);
					this.UpdateLines();
				}
			}
		}

		/// <summary>
		/// エンドポイント
		/// </summary>
		public Node EndpointNode
		{
			get
			{
				return this._endPointNode;
			}
			set
			{
				// As with SelectedNode, the map is told first so that UpdateLines sees the new end
				// point.
				if (SetValue(ref this._endPointNode, value))
				{
					if (CurrentMap != null)
						CurrentMap.SetEndpointNode(value);
					this.UpdateLines();
				}
			}
		}

		/// <summary>
		/// マスク設定
		/// </summary>
		public MaskSetting MaskSetting
		{
			get
			{
				return _maskSetting;
			}
			set
			{
				SetValue(ref _maskSetting, value);
			}
		}

		/// <summary>
		/// 拡大率
		/// </summary>
		public int ScaleValue
		{
			get
			{
				return _scaleValue;
			}
			set
			{
				if (this._scaleValue != value)
				{
					// This must run before _scaleValue is overwritten, because the old percentage
					// is needed to find the ratio. For example, going from 100 to 200 moves an
					// image at (50, 30) to (100, 60).
					UpdateDevicePosition(DeviceImages, value, this._scaleValue);

					// The map keeps the scale as a factor rather than a percentage, so 150 becomes
					// 1.5.
					if (CurrentMap != null)
						CurrentMap.Scale = value / 100D;

					SetValue(ref this._scaleValue, value);
					OnPropertyChanged("MapWidth");
					OnPropertyChanged("MapHeight");
					this.UpdateLines();
				}
			}
		}

		/// <summary>
		/// 検索結果 エクスパンダーが開いているかのフラグ
		/// </summary>
		public bool IsSearchedListEnabled
		{
			get
			{
				return _isSearchedListEnabled;
			}
			set
			{
				SetValue(ref this._isSearchedListEnabled, value);
			}
		}

		/// <summary>
		/// デバイス設定 エクスパンダーが開いているかのフラグ
		/// </summary>
		public bool IsDevicePropertyEnabled
		{
			get
			{
				return _isDevicePropertyEnabled;
			}
			set
			{
				SetValue(ref this._isDevicePropertyEnabled, value);
			}
		}

		/// <summary>
		/// RSSI値を表示するか
		/// </summary>
		public bool IsRssiEnabled
		{
			get
			{
				return _isRssiEnabled;
			}
			set
			{
				SetValue(ref this._isRssiEnabled, value);
			}
		}

		/// <summary>
		/// リロードボタンの有効化
		/// </summary>
		public bool SearchListReloadButtonEnabled
		{
			get
			{
				return _searchListButtonEnabled;
			}
			set
			{
				SetValue(ref _searchListButtonEnabled, value);
			}
		}

		/// <summary>
		/// ツールバー リロードボタンの有効化
		/// </summary>
		public bool ToolBarReloadButtonEnabled
		{
			get
			{
				return _toolBarReloadButtonEnabled;
			}
			set
			{
				SetValue(ref this._toolBarReloadButtonEnabled, value);
			}
		}

		/// <summary>
		/// エディットモードの制御
		/// </summary>
		public bool IsEditMode
		{
			get
			{
				return _isEditMode;
			}
			set
			{
				// Lines are rebuilt only on entering edit mode; leaving it does nothing here.
				if (SetValue(ref this._isEditMode, value))
				{
					if (value)
						UpdateLines();
				}
			}
		}

		/// <summary>
		/// フィルタリングモードの制御
		/// </summary>
		public bool IsFilteringMode
		{
			get
			{
				return _isFilteringMode;
			}
			set
			{
				// The lines are rebuilt on every assignment, even when the value is unchanged,
				// because the filter state decides which connection lines and icons are made.
				SetValue(ref this._isFilteringMode, value);
				UpdateLines();
			}
		}

		/// <summary>
		/// 拡大表示モード
		/// </summary>
		public bool IsFitMode
		{
			get
			{
				return _isFitMode;
			}
			set
			{
				SetValue(ref this._isFitMode, value);
			}
		}

		public bool ShowColorBar
		{
			get
			{
				return _showColorBar;
			}
			set
			{
				SetValue(ref this._showColorBar, value);
			}
		}

		/// <summary>
		/// ステータスバーの先頭 二番目に来る文字列
		/// </summary>
		public string StatusText_Node
		{
			get
			{
				return _statusText_Node;
			}
			set
			{
				SetValue(ref this._statusText_Node, value);
			}
		}

		/// <summary>
		/// ステータスバーの先頭結末に来る文字列
		/// </summary>
		public string StatusText_HostName
		{
			get
			{
				return _statusText_HostName;
			}
			set
			{
				SetValue(ref this._statusText_HostName, value);
			}
		}

		public string StatusText_Ether
		{
			get
			{
				return _statusText_Ether;
			}
			set
			{
				SetValue(ref this._statusText_Ether, value);
			}
		}

		public ObservableCollection<DeviceImage> DeviceImages
		{
			get
			{
				return _deviceImages;
			}
			set
			{
				SetValue(ref _deviceImages, value);
			}
		}

		public ObservableCollection<DeviceConnectInfo> ConnectInfoList
		{
			get;
			set;
		}

		public ObservableCollection<DeviceRouteInfo> RouteInfoList
		{
			get;
			set;
		}

		public ObservableCollection<DeviceInfoDetailItem> BasicInfoList
		{
			get;
			set;
		}

		public List<AmcMeshConnectInfo_Level1> AmcMeshConnectInfoList
		{
			get
			{
				return _amcMeshConnectInfoList;
			}
			set
			{
				SetValue(ref this._amcMeshConnectInfoList, value);
			}
		}

		public List<AmcMeshChildrenInfo_Level1> AmcMeshChildrenList
		{
			get
			{
				return _amcMeshChildrenList;
			}
			set
			{
				SetValue(ref this._amcMeshChildrenList, value);
			}
		}

		#endregion
		#endregion

		#region Constructer

		public MainWindowModel()
		{
			DeviceList = new ObservableCollection<Device>();
			DeviceImages = new ObservableCollection<DeviceImage>();
			MapInfoList = new ObservableCollection<MapInfo>();
			ConnectInfoList = new ObservableCollection<DeviceConnectInfo>();
			RouteInfoList = new ObservableCollection<DeviceRouteInfo>();
			BasicInfoList = new ObservableCollection<DeviceInfoDetailItem>();
			AmcMeshConnectInfoList = new List<AmcMeshConnectInfo_Level1>();
			AmcMeshChildrenList = new List<AmcMeshChildrenInfo_Level1>();

			// The collections share CollectionLock, which their writers hold, so that they can be
			// changed from worker threads while they are bound to the UI.
			BindingOperations.EnableCollectionSynchronization(DeviceList, CollectionLock);
			BindingOperations.EnableCollectionSynchronization(ConnectInfoList, CollectionLock);
			BindingOperations.EnableCollectionSynchronization(RouteInfoList, CollectionLock);
			BindingOperations.EnableCollectionSynchronization(BasicInfoList, CollectionLock);

			// These go through the property setters. Setting IsFilteringMode calls UpdateLines
			// while no map is open, which leaves MapLines, RssiList and FilterList holding empty
			// content instead of null.
			SearchListReloadButtonEnabled = true;
			ToolBarReloadButtonEnabled = true;
			RootEnable = true;
			IsRssiEnabled = true;
			IsFilteringMode = false;

			// The fields are set directly so that the sort setters, and their ResetSortInfo calls,
			// do not run during construction.
			_sortColumn = -1;
			_sortDirection = null;

			// Sorting is applied to this view of DeviceList, not to the collection itself, so item
			// order in DeviceList is never changed by sorting.
			DeviceListSource = new CollectionViewSource();
			DeviceListSource.Source = DeviceList;
		}

		#endregion

		#region Event methods

		/// <summary>
		/// Scales each image position by newScale/oldScale, keeping icons fixed relative to the map
		/// image when the zoom changes. A null collection is ignored.
		/// </summary>
		public static void UpdateDevicePosition(ObservableCollection<DeviceImage> images, int newScale, int oldScale)
		{
			if (images == null)
				return;

			double newMag = newScale / 100D;
			double oldMag = oldScale / 100D;

			foreach (var img in images)
			{
				// 画像のものを置き換える
				Point position = img.Position;
				position.X *= newMag / oldMag;
				position.Y *= newMag / oldMag;
				img.Position = position;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// ライン情報だけ更新する
		/// </summary>
		public void UpdateLines()
		{
			// The node list is copied so that the lines are built from a snapshot. With no current
			// map, it stays null and every output stays empty.
			var nodeList = CurrentMap?.NodeList.ToList();

			// ラインの生成
			List<LineInfo> allConnectList = new List<LineInfo>();
			List<LineInfo> allRouteList = new List<LineInfo>();
			List<LineInfo> selectedConnectLine = new List<LineInfo>();
			List<LineInfo> selectedRouteLine = new List<LineInfo>();
			List<RSSIInfo> rssiList = new List<RSSIInfo>();
			List<FilterIconInfo> filterInfoList = new List<FilterIconInfo>();
			if (nodeList != null)
			{
				// 全体ライン集合
				allConnectList = LineCreater.CreateAllConnectLines(nodeList);
				allRouteList = LineCreater.CreateAllRouteLines(nodeList, allConnectList);

				// Filter icons are computed only in filtering mode; otherwise the empty list is
				// kept.
				filterInfoList = IsFilteringMode ? LineCreater.CreateFilterInfoList(nodeList, allConnectList) : filterInfoList;

				// ノードが選択されているとき
				if (SelectedNode != null)
				{
					// For a mesh device, the route from the selected node toward the end point is
					// traced. Any nodes that LineCreater adds to loopNodes are reported through
					// LoopDetectedEvent before the connection lines are picked from that route.
					if (SelectedNode.IsMeshDevice)
					{
						var loopNodes = new Dictionary<string, Node>();
						selectedRouteLine = LineCreater.CreateRouteLines(nodeList, allConnectList, SelectedNode, EndpointNode, loopNodes);
						if (loopNodes.Count > 0)
							LoopDetectedEvent?.Invoke(this, new LoopDetectedEventArgs(loopNodes));
						selectedConnectLine = LineCreater.CreateSelectedConnectLines(allConnectList, selectedRouteLine, SelectedNode, EndpointNode);

						// The filter icons are narrowed to those on the selected route. In
						// non-filtering mode this starts from an empty list.
						filterInfoList = LineCreater.CreateSelectedFilterList(filterInfoList, selectedRouteLine, SelectedNode, EndpointNode);
					}
					else
					{
						// A selected non-mesh device shows only the WDS connection lines and no
						// route lines.
						selectedConnectLine = allConnectList.Where(l => l is WDSLine).ToList();
					}

					rssiList = LineCreater.CreateRssiList(nodeList, SelectedNode, EndpointNode);
				}
				else
				{
					// With nothing selected, every route line is shown. The connection lines are
					// either the filtered set or just the WDS lines, depending on filtering mode.
					selectedConnectLine = IsFilteringMode ? LineCreater.FilteringConnectLines(allConnectList) : allConnectList.Where(l => l is WDSLine).ToList();
					selectedRouteLine = allRouteList;
				}
			}

			// New objects are assigned rather than the old ones being changed in place, so each
			// rebuild produces one change notification per property.
			this.MapLines = new MapLines(selectedConnectLine, selectedRouteLine);
			this.RssiList = rssiList;
			this.FilterList = filterInfoList;
		}


		/// <summary>
		/// Names the list that started an end-point change, so that SetEndpointNode leaves that
		/// list's own selection alone.
		/// </summary>
		public enum SetEndpointRoot
		{
			FromConnect = 0,
			FromRoute = 1,
			Others = 2,
		}

		/// <summary>
		/// エンドポイントを設定し、必要なデータを更新する
		/// </summary>
		public void SetEndpointNode(Node node, SetEndpointRoot setRoot)
		{
			// A call made while another is still running returns without doing anything. This
			// stops a loop if changing EndpointNode or an item's IsSelected leads back here.
			if (_settingEndPoint)
				return;

			_settingEndPoint = true;
			EndpointNode = node;

			if (ConnectInfoList != null && RouteInfoList != null)
			{
				foreach (var cInfo in ConnectInfoList)
				{
					var isEqual = EndpointNode != null && StringHelper.IsSameValue(cInfo.Address, EndpointNode.WlanEthernetAddress);
					cInfo.IsHighLighting = isEqual;
					// Every connection row matching the end point's WLAN Ethernet address is
					// highlighted. Its IsSelected is rewritten only when the change did not come
					// from the connection list, so that list's own selection is not overridden. A
					// null node clears both flags.
					if (setRoot != SetEndpointRoot.FromConnect)
						cInfo.IsSelected = isEqual;
				}
				foreach (var rInfo in RouteInfoList)
				{
					var isEqual = EndpointNode != null && StringHelper.IsSameValue(rInfo.Address, EndpointNode.WlanEthernetAddress);
					rInfo.IsHighLighting = isEqual;
					// The same rule applies to the route list: its IsSelected is left untouched
					// when the change started there.
					if (setRoot != SetEndpointRoot.FromRoute)
						rInfo.IsSelected = isEqual;
				}
			}

			_settingEndPoint = false;
		}

		/// <summary>
		/// Copies saved column widths in order onto the grid columns, but only when the saved array
		/// has exactly one entry per column. Otherwise the current widths stay as they are.
		/// </summary>
		public void SetColumnWidth()
		{
			if (ProgramSettings.DeviceListColumnWidthList != null && ProgramSettings.DeviceListColumnWidthList.Length == this._columns.Count)
			{
				var widths = ProgramSettings.DeviceListColumnWidthList;
				for (int i = 0; i < this._columns.Count; i++)
				{
					this._columns[i].Width = widths[i];
				}
			}
		}

		/// <summary>
		/// Makes the grid match _sortColumn and _sortDirection. For example, column 2 with
		/// Ascending gives column 2 an ascending arrow and a single SortDescription on that
		/// column's SortMemberPath.
		/// </summary>
		public void ResetSortInfo()
		{
			var view = this.DeviceListSource;

			// A missing column or direction clears every column's arrow and all SortDescriptions,
			// but only when the columns are known.
			if (_sortColumn < 0 || !_sortDirection.HasValue)
			{
				if (_columns != null)
				{
					foreach (var column in _columns)
					{
						column.SortDirection = null;
					}
					view.SortDescriptions.Clear();
				}
				return;
			}

			// An index beyond the current column count is ignored, leaving the previous sort in
			// place.
			if (_columns != null && _columns.Count > _sortColumn)
			{
				_columns[_sortColumn].SortDirection = _sortDirection;
				view.SortDescriptions.Clear();
				view.SortDescriptions.Add(new SortDescription(_columns[_sortColumn].SortMemberPath, _sortDirection.Value));
			}
		}

		public void ReloadControls()
		{
			OnPropertyChanged("");
		}

		/// <summary>
		/// Handles a DataGrid sorting request by recording the column and the direction it will
		/// move to. Columns without a SortMemberPath are ignored.
		/// </summary>
		public void SearchListSorting(object sender, DataGridSortingEventArgs e)
		{
			var path = e.Column.SortMemberPath;
			var direction = e.Column.SortDirection;

			if (path == null)
				return;

			// The column's index in _columns is stored, as ResetSortInfo reads it, so a reordered
			// column keeps its sort.
			_sortColumn = _columns.IndexOf(e.Column);

			// The direction follows the column's current arrow: none or Descending becomes
			// Ascending, and Ascending becomes Descending.
			if (direction != null)
			{
				switch (direction.Value)
				{
					case ListSortDirection.Descending:
						_sortDirection = ListSortDirection.Ascending;
						break;
					case ListSortDirection.Ascending:
						_sortDirection = ListSortDirection.Descending;
						break;
				}
			}
			else
			{
				_sortDirection = ListSortDirection.Ascending;
			}
		}

		#endregion
	}

	/// <summary>
	/// Carries the SetEndPointSource value given at construction; it is read-only afterwards.
	/// </summary>
	public class EndPointChangedEventArgs : EventArgs
	{
		private SetEndPointSource _source;
		public SetEndPointSource Source { get { return _source; } }

		public EndPointChangedEventArgs(SetEndPointSource source)
		{
			_source = source;
		}
	}

	/// <summary>
	/// Carries the nodes that UpdateLines found in a loop. It holds the same dictionary instance
	/// the caller passed in.
	/// </summary>
	public class LoopDetectedEventArgs : EventArgs
	{
		Dictionary<string, Node> _targetList;

		/// <summary>
		/// ループした端末のリスト
		/// </summary>
		public Dictionary<string, Node> TargetList { get { return _targetList; } }

		public LoopDetectedEventArgs(Dictionary<string, Node> targetList)
		{
			this._targetList = targetList;
		}
	}
}
