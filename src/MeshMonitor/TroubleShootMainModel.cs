/*
 * Holds the state behind a troubleshooting playback screen: the playback range, seek bar and
 * speed, the map image and its scale, the device icons and logs, and which node is selected along
 * with its endpoint. Any change to the map scale, the selected node or the endpoint node calls
 * UpdateLines, which rebuilds the drawn connection and route lines and the RSSI list from the
 * map's nodes and HistoryList. SetSelectedNode has to run before SetEndpointNode, because the
 * endpoint log is looked up inside the selected log's TargetDeviceLog. ErrorMarker collects, for
 * one point in time, the devices and connections that were lost, grouped by device address.
 * ErrorMarkerClickedEventArgs carries the time of a clicked marker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Linq;
using Garlatix.Landerex;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// TroubleShootで利用するModelクラス
	/// </summary>
	public class TroubleShootMainModel : ViewModel
	{
		#region プロパティ
        /// <summary>
        /// 再生開始時間
        /// </summary>
        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                // SetValue is used here only for its change notification. Other setters in this
                // class use its bool result to decide on follow-up work, but that result is
                // ignored here.
                SetValue<DateTime?>(ref this._startTime, value);
            }
        }
		/// <summary>
        /// 再生終了時間
        /// </summary>
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return this._endTime; }
            set
            {
                SetValue<DateTime?>(ref this._endTime, value);
            }
        }
		/// <summary>
		/// マークエリアの幅
		/// </summary>
		private const double MarkerAreaWidth = 240;
		/// <summary>
		/// Deviceプロパティエリアの幅.
		/// </summary>
		private GridLength _devicePropertyWidth;
		public GridLength DevicePropertyWidth
		{
			get { return _devicePropertyWidth; }
			set { SetValue(ref _devicePropertyWidth, value); }
		}
		/// <summary>
		/// コンテキストメニュー押下時のコマンド。
		/// </summary>
		public ICommand DeviceContextMenuCommand { get; set; }
		/// <summary>
		/// 再生している状態かどうか
		/// </summary>
		private bool _isRunning;
		public bool IsRunning
		{
			get { return _isRunning; }
			set { SetValue(ref _isRunning, value); }
		}
		/// <summary>
		/// シークバー
		/// </summary>
		private int _sliderValue;
		public int SliderValue
		{
			get { return _sliderValue; }
			set { SetValue(ref _sliderValue, value); }
		}
		/// <summary>
		/// 時刻を進める時に、シークバーのどれだけ進めるか
		/// </summary>
		private int _sliderChange;
		public int SliderChange
		{
			get { return _sliderChange; }
			set { SetValue(ref _sliderChange, value); }
		}
		/// <summary>
		/// 再生速度
		/// </summary>
		private int _playSpeed;
		public int PlaySpeed
		{
			get { return _playSpeed; }
			set { SetValue(ref _playSpeed, value); }
		}
		/// <summary>
		/// シークバーの最大値
		/// </summary>
		private int _sliderMax;
		public int SliderMax
		{
			get { return _sliderMax; }
			set { SetValue(ref _sliderMax, value); }
		}
		/// <summary>
		/// 現在の再生時間
		/// </summary>
		private string _timeText;
		public string TimeText
		{
			get { return _timeText; }
			set { SetValue(ref _timeText, value); }
		}
		/// <summary>
		/// マップの情報
		/// </summary>
		private MapInfo _map;
		public MapInfo Map
		{
			get { return _map; }
			// The setter does not compare old and new values, so "Map" is raised on every
			// assignment. It does not call UpdateLines, so the lines reflect a new map only after
			// the next scale or selection change, or an explicit UpdateLines call.
			set { _map = value; OnPropertyChanged("Map"); }
		}
		/// <summary>
		/// 地図の実体
		/// </summary>
		private WriteableBitmap _mapImageSource;
		public WriteableBitmap MapImageSource
		{
			get { return _mapImageSource; }
			set
			{
				// MapWidth and MapHeight are notified only when the bitmap instance actually
				// changes, because both are derived from it.
				if(SetValue(ref _mapImageSource, value))
				{
					OnPropertyChanged("MapWidth");
					OnPropertyChanged("MapHeight");
				}
			}
		}
		/// <summary>
		/// 地図の横幅。Xamlからはこれを見ている。
		/// </summary>
		public double MapWidth
		{
			// ScaleValue is a percentage, and the result is truncated to a whole number. For
			// example, a 801-pixel-wide image at scale 50 gives 801 × 0.5 = 400.5, which becomes
			// 400. With no image, or with the initial ScaleValue of 0, the width is 0.
			get { return MapImageSource != null ? (int)(MapImageSource.Width * (ScaleValue / 100.0)) : 0; }
		}
		/// <summary>
		/// 地図の縦幅。Xamlからはこれを見ている。
		/// </summary>
		public double MapHeight
		{
			get { return MapImageSource != null ? (int)(MapImageSource.Height * (ScaleValue / 100.0)) : 0; }
		}
		/// <summary>
		/// マスクの設定
		/// </summary>
		private MaskSetting _maskSetting;
		public MaskSetting MaskSetting
		{
			get { return _maskSetting; }
			set { SetValue(ref _maskSetting, value); }
		}
		/// <summary>
		/// 地図のスケール
		/// </summary>
		private int _scaleValue;
		public int ScaleValue
		{
			get { return _scaleValue; }
			set
			{
				// 地図を変更する前に、デバイスの位置を直す。
				MainWindowModel.UpdateDevicePosition(this.DeviceImages, value, _scaleValue);
				SetValue(ref _scaleValue, value);
				OnPropertyChanged("MapWidth");
				OnPropertyChanged("MapHeight");
				// Lines are rebuilt on every assignment, including one that repeats the current
				// scale.
				this.UpdateLines();
			}
		}
		/// <summary>
		/// RSSIが照合できるかどうか
		/// </summary>
		private bool _isRssiEnabled;
		public bool IsRssiEnabled
		{
			get { return _isRssiEnabled; }
			set { SetValue(ref _isRssiEnabled, value); }
		}
		/// <summary>
		/// 地図のスケールが画面に収まるように設定するかどうか
		/// </summary>
		private bool _isFitMode;
		public bool IsFitMode
		{
			get { return _isFitMode; }
			set { SetValue(ref _isFitMode, value); }
		}
		/// <summary>
		/// フッタの部分に、色のバーを描画するかどうか。
		/// </summary>
		private bool _showColorBar;
		public bool ShowColorBar
		{
			get { return _showColorBar; }
			set { SetValue(ref _showColorBar, value); }
		}
		/// <summary>
		/// 再生速度が変わった時のイベント
		/// </summary>
		public EventHandler PlaySpeedChanged { get; set; }
		/// <summary>
		/// エラーマーカー
		/// </summary>
		private List<ErrorMarker> _errorMarkerList;
		public List<ErrorMarker> ErrorMarkerList
		{
			get { return _errorMarkerList; }
			set { SetValue(ref _errorMarkerList, value); }
		}
		/// <summary>
		/// ログのリスト
		/// </summary>
		private List<DeviceLog> _deviceLogs;
		public List<DeviceLog> DeviceLogs
		{
			get { return _deviceLogs; }
			set { SetValue(ref _deviceLogs, value); }
		}
		private ObservableCollection<DeviceImage> _deviceImages;
		/// <summary>
		/// デバイスの表示エリア
		/// </summary>
		public ObservableCollection<DeviceImage> DeviceImages
		{
			get { return _deviceImages; }
			set
			{
				// Before the collection is replaced, any open context menu on the outgoing icons
				// is closed. The null check skips this for the first assignment in the
				// constructor. This setter raises "DeviceImages" on every assignment.
				if (_deviceImages != null)
				{
					foreach (DeviceImage image in _deviceImages)
					{
						image.ContextMenu.IsOpen = false;
					}
				}
				_deviceImages = value;
				OnPropertyChanged("DeviceImages");
			}
		}
		/// <summary>
		/// マップスケールが変更された時のイベント
		/// </summary>
		public EventHandler MapScaleFitModeChanged { get; set; }
		/// <summary>
		/// 地図用の線情報
		/// </summary>
		private MapLines _mapLines;
		public MapLines MapLines
		{
			get { return _mapLines; }
			set { SetValue(ref _mapLines, value); }
		}
		/// <summary>
		/// RSSI情報
		/// </summary>
		private List<RSSIInfo> _rssiList;
		public List<RSSIInfo> RssiList
		{
			get { return _rssiList; }
			set { SetValue(ref _rssiList, value); }
		}
		/// <summary>
		/// ナビゲーションラインのリスト
		/// </summary>
		private List<DeviceHistory> _historyList;
		public List<DeviceHistory> HistoryList
		{
			get { return _historyList; }
			set { SetValue(ref _historyList, value); }
		}
		// マークエリアの長さはレイアウト範囲を見て再設定している
		public double ErrorMarkerAreaWidth { get; set; }
		/// <summary>
		/// 選択されているノード。設定すると再描画される。
		/// </summary>
		private Node _selectedNode;
		public Node SelectedNode
		{
			get { return this._selectedNode; }
			// The setter is private, so it is set only through SetSelectedNode. Lines are redrawn
			// only when the node actually changes.
			private set { if (SetValue(ref this._selectedNode, value)) { UpdateLines(); } }
		}
		/// <summary>
		/// Endpointのノード。設定すると再描画される。
		/// </summary>
		private Node _endPointNode;
		public Node EndpointNode
		{
			get { return this._endPointNode; }
			private set { if (SetValue(ref this._endPointNode, value)) { UpdateLines(); } }
		}
		/// <summary>
		/// 選択された時のパケット情報。
		/// このプロパティに設定すれば、選択解除されていたものは解除し、
		/// 新しく選んだものを選択状態に設定する。
		/// </summary>
		private DeviceLog _selectedLog;
		public DeviceLog SelectedLog
		{
			get { return _selectedLog; }
			set
			{
				// The previous log is reset to None before the new one is marked, so at most one
				// log held here carries Selected_DeviceLog. If the same log is assigned again, it
				// ends up Selected. No change notification is raised.
				if (_selectedLog != null)
				{
					_selectedLog.Status = DeviceLogStatus.None;
				}
				_selectedLog = value;
				if (_selectedLog != null)
				{
					_selectedLog.Status = DeviceLogStatus.Selected_DeviceLog;
				}
			}

		}
		/// <summary>
		/// Endpointのログ情報。
		/// このプロパティに設定すれば、選択解除されていたものは解除し、
		/// 新しく選んだものを選択状態に設定する。
		/// </summary>
		private TargetDeviceInfo _endPointLog;
		public TargetDeviceInfo EndpointLog
		{
			get { return _endPointLog; }
			set
			{
				// This works like SelectedLog, but uses Selected_TargetDeviceLog for the newly
				// chosen entry.
				if (_endPointLog != null)
				{
					_endPointLog.Status = DeviceLogStatus.None;
				}
				_endPointLog = value;
				if (_endPointLog != null)
				{
					_endPointLog.Status = DeviceLogStatus.Selected_TargetDeviceLog;
				}
			}
		}
		/// <summary>
		/// ボタン押下時のコマンド
		/// </summary>
		public ICommand ButtonCommand { get; set; }
		/// <summary>
		/// 日時のドレーションプロパティ
		/// </summary>
		private DateTime _selectedDate;
		public DateTime SelectedDate
		{
			get { return this._selectedDate; }
			set { SetValue(ref this._selectedDate, value); }
		}
		/// <summary>
		/// 時間のドレーションプロパティ
		/// </summary>
		private int _hourSelectedIndex;
		public int HourSelectedIndex
		{
			get { return this._hourSelectedIndex; }
			set { SetValue(ref this._hourSelectedIndex, value); }
		}
		/// <summary>
		/// 分のドレーションプロパティ
		/// </summary>
		private int _minuteSelectedIndex;
		public int MinuteSelectedIndex
		{
			get { return this._minuteSelectedIndex; }
			set { SetValue(ref this._minuteSelectedIndex, value); }
		}
		/// <summary>
		/// 秒のドレーションプロパティ
		/// </summary>
		private int _secondSelectedIndex;
		public int SecondSelectedIndex
		{
			get { return this._secondSelectedIndex; }
			set { SetValue(ref this._secondSelectedIndex, value); }
		}
		/// <summary>
		/// Hourのソース
		/// </summary>
		public List<string> HourSource
		{
			get
			{
				// A new list is built on every get. It holds "00" to "23", so the index equals the
				// hour: HourSelectedIndex 7 corresponds to "07".
				List<string> list = new List<string>();
				for (int i = 0; i < 24; i++)
				{
					list.Add(i.ToString("00"));
				}
				return list;
			}
		}
		/// <summary>
		/// 分秒のソースドレーション
		/// </summary>
		public List<string> MinSecSource
		{
			get
			{
				// A new list is built on every get. It holds "00" to "59", so MinuteSelectedIndex
				// and SecondSelectedIndex equal the numeric value.
				List<string> list = new List<string>();
				for (int i = 0; i < 60; i++)
				{
					list.Add(i.ToString("00"));
				}
				return list;
			}
		}
		/// <summary>
		/// 現在選択しているデバイスのEndpointContextが押された状態。
		/// </summary>
		public ICommand DeviceImageContext_EndPoint { get; set; }
		#endregion

		#region コンストラクタ
		public TroubleShootMainModel()
		{
			this.DeviceImages = new ObservableCollection<DeviceImage>();
			this.IsRunning = false;
			this.SliderMax = 100;
			this.SliderValue = 0;
			this.SliderChange = 1;
			// The backing field is written directly, so no change notification is raised for the
			// initial speed.
			this._playSpeed = 0;
			this.ErrorMarkerAreaWidth = MarkerAreaWidth;
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Linesの描画
		/// </summary>
		public void UpdateLines()
		{
			// If Map is null, nodeList stays null and every list below stays empty. MapLines is
			// then built from empty lists, and RssiList is cleared.
			List<Node> nodeList = Map?.NodeList.ToList();
			
			var connectLines = new List<LineInfo>();
			var routeLines = new List<LineInfo>();
			var selectedConnectLines = new List<LineInfo>();
			var selectedRouteLines = new List<LineInfo>();
			var rssiInfoList = new List<RSSIInfo>();

			if (nodeList != null)
			{
				// Connect lines for all nodes are built first, because the route builders take
				// them as input.
				connectLines = LineCreater.CreateTroubleshootAllConnectLines(nodeList, this.HistoryList);
				routeLines = LineCreater.CreateTroubleshootAllRouteLines(nodeList, connectLines, this.HistoryList);
				if (this.SelectedNode != null)
				{
					// For a mesh device, the route runs between the selected node and
					// EndpointNode, which may be null. The selected connect lines are then derived
					// from that route.
					if (this.SelectedNode.IsMeshDevice == true)
					{
						selectedRouteLines = LineCreater.CreateTroubleshootRouteLines(nodeList, connectLines, this.HistoryList, this.SelectedNode, this.EndpointNode);
						selectedConnectLines = LineCreater.CreateSelectedConnectLines(connectLines, selectedRouteLines, this.SelectedNode, this.EndpointNode);
					}
					else
					{
						// For a selected device that is not a mesh device, only WDSLine connect
						// lines are kept, and selectedRouteLines stays empty.
						selectedConnectLines = connectLines.Where(l => l is WDSLine).ToList();
					}
					// An RSSI list is produced only while a node is selected. Otherwise it stays
					// empty.
					rssiInfoList = LineCreater.CreateTroubleShootRssiList(nodeList, this.SelectedNode, this.EndpointNode, this.HistoryList);
				}
				else
				{
					// With nothing selected, the WDS connect lines are shown together with every
					// route line.
					selectedConnectLines = connectLines.Where(l => l is WDSLine).ToList();
					selectedRouteLines = routeLines;
				}
			}
			this.MapLines = new MapLines(selectedConnectLines, selectedRouteLines);
			this.RssiList = rssiInfoList;
		}
		/// <summary>
		/// SelectedNodeの設定
		/// </summary>
		/// <param name="node"></param>
		/// <param name="logSelectionChange">
		/// DeviceLogの選択状態も変更するか。
		/// 地図上のアイコンを選択し、「Show Route」をした時もDeviceLogのIsSelectedを
		/// 変更して良い場合はtrue.
		/// </param>
		public void SetSelectedNode(Node node, bool logSelectionChange)
		{
			// When the node differs, the private setter already calls UpdateLines here, before the
			// icon flags and the log selection below are updated.
			this.SelectedNode = node;
			foreach (var item in this.DeviceImages)
			{
				// Passing a null node clears IsSelected on every icon.
				item.Node.IsSelected = item.Node.Equals(this.SelectedNode);
			}
			// The first log whose EthernetAddress matches the node's address is chosen. DeviceLogs
			// must be non-null whenever node is non-null, because FirstOrDefault throws on a null
			// source. Assigning SelectedLog changes its Status regardless of logSelectionChange.
			// IsSelected is only ever set to true here, never cleared.
			this.SelectedLog = node != null ? this.DeviceLogs.FirstOrDefault(log => StringHelper.IsSameValue(log.EthernetAddress, node.EthernetAddress)) : null;
			if (logSelectionChange && this.SelectedLog != null)
			{
				this.SelectedLog.IsSelected = true;
			}
		}
		/// <summary>
		/// EndpointNodeの設定
		/// </summary>
		/// <param name="node"></param>
		/// <param name="logSelectionChange">
		/// DeviceLogの選択状態も変更するか。
		/// 地図上のアイコンを選択し、「Show Route」をした時もDeviceLogのIsSelectedを
		/// 変更して良い場合はtrue.
		/// </param>
		public void SetEndpointNode(Node node, bool logSelectionChange)
		{
			// When the node differs, UpdateLines runs through the private setter before the
			// endpoint flags and log are updated.
			this.EndpointNode = node;
			foreach (var item in this.DeviceImages)
			{
				item.Node.IsEndpoint = item.Node.Equals(this.EndpointNode);
			}
			// The endpoint log is searched only among the current SelectedLog's TargetDeviceLog
			// entries. It is matched against the node's WlanEthernetAddress, not its
			// EthernetAddress. If SelectedLog is null, EndpointLog becomes null.
			this.EndpointLog = node != null 
				? this.SelectedLog?.TargetDeviceLog.FirstOrDefault(log => StringHelper.IsSameValue(log.EthernetAddress, node.WlanEthernetAddress))
				: null;
			if (this.EndpointLog != null)
			{
				if (logSelectionChange)
				{
                    this.EndpointLog.IsSelected = true;
                }
				// Whenever an endpoint log is found, SelectedLog is expanded, whatever the value
				// of logSelectionChange.
				if (this.SelectedLog != null)
				{
                    this.SelectedLog.IsExpand = true;
                }
            }
		}
        /// <summary>
        /// SelectedNodeとEndpointNodeを解放
        /// </summary>
        public void ReleaseSelectedNodes()
		{
			// The backing fields are written directly. This skips change notification and
			// UpdateLines, and leaves the icons' IsSelected and IsEndpoint flags, SelectedLog and
			// EndpointLog untouched.
			_selectedNode = null;
			_endPointNode = null;
		}
		#endregion
	}


	#region ErrorMarkerクラス
	/// <summary>
	/// エラーマーカーのクラス
	/// </summary>
	public class ErrorMarker : ViewModel
	{
		/// <summary>
		/// 表示する時間
		/// </summary>
		private DateTime _time;
		public DateTime Time
		{
			get { return _time; }
			// Time can be reassigned after construction, and no change notification is raised.
			set { this._time = value; }
		}
		/// <summary>
		/// ロストされたdeviceのリスト
		/// </summary>
		private List<string> _lostDeviceList;
		/// <summary>
		/// There is no setter, but the returned list is the live internal one. Entries come from
		/// AddLostDevice, which accepts duplicates.
		/// </summary>
		public List<string> LostDevices
		{
			get { return _lostDeviceList; }
		}
		/// <summary>
		/// ロストされた接続のリスト
		/// </summary>
		private Dictionary<string, List<LostConnectionInfo>> _lostConnectionMap;
		public Dictionary<string, List<LostConnectionInfo>> LostConnections
		{
			get { return _lostConnectionMap; }
		}
		/// <summary>
		/// ロストされたAMCのCHILD接続のリスト
		/// </summary>
		private Dictionary<string, List<LostAmcMeshChildConnection>> _lostAmcChildrenMap;
		public Dictionary<string, List<LostAmcMeshChildConnection>> LostAmcChildrenMap
		{
			get { return _lostAmcChildrenMap; }
		}
		private Dictionary<string, LostAmcMeshConnection> _lostAmcConnectionMap;
		public Dictionary<string, LostAmcMeshConnection> LostAmcConnectionMap
		{
			get { return _lostAmcConnectionMap; }
		}


		/// <summary>
		/// All four collections are created here, so the getters never return null.
		/// </summary>
		public ErrorMarker(DateTime time)
		{
			this._time = time;
			_lostDeviceList = new List<string>();
			_lostConnectionMap = new Dictionary<string, List<LostConnectionInfo>>();
			_lostAmcConnectionMap = new Dictionary<string, LostAmcMeshConnection>();
			_lostAmcChildrenMap = new Dictionary<string, List<LostAmcMeshChildConnection>>();
		}
		public void AddLostDevice(string deviceAddress)
		{
			this._lostDeviceList.Add(deviceAddress);
		}
		public void AddLostConnection(LostConnectionInfo info)
		{
			// Each DeviceAddress gets its own list on first use, and later entries are appended in
			// the order they are added.
			if (!_lostConnectionMap.ContainsKey(info.DeviceAddress))
			{
				_lostConnectionMap.Add(info.DeviceAddress, new List<LostConnectionInfo>());
			}
			_lostConnectionMap[info.DeviceAddress].Add(info);
		}
		public void AddLostAmcConnection(LostAmcMeshConnection connection)
		{
			// Dictionary.Add throws ArgumentException if a second connection arrives for the same
			// DeviceAddress, so each marker holds at most one AMC connection per device.
			_lostAmcConnectionMap.Add(connection.DeviceAddress, connection);
		}
		public void AddLostAmcMeshChildren(LostAmcMeshChildConnection info)
		{
			// Entries are grouped by DeviceAddress in the same way as AddLostConnection, so
			// several child connections per device are allowed.
			if (!_lostAmcChildrenMap.ContainsKey(info.DeviceAddress))
			{
				_lostAmcChildrenMap.Add(info.DeviceAddress, new List<LostAmcMeshChildConnection>());
			}
			_lostAmcChildrenMap[info.DeviceAddress].Add(info);
		}

		#region インナークラス
		/// <summary>
		/// ロストされた機器の情報
		/// </summary>
		public class LostConnectionInfo
		{
			/// <summary>
			/// This is the key under which the entry is grouped in ErrorMarker.LostConnections.
			/// </summary>
			public string DeviceAddress { get; private set; }
			/// <summary>
			/// ロストされた接続
			/// </summary>
			public LanderexMeshConnection Connection { get; private set; }
			/// <summary>
			/// リスト内でのインデックス
			/// </summary>
			public int ListIndex { get; private set; }

			public LostConnectionInfo(string address, LanderexMeshConnection connection, int index)
			{
				this.DeviceAddress = address;
				this.Connection = connection;
				this.ListIndex = index;
			}
		}
		/// <summary>
		/// AMCのデバイスなどからResendなどで切れた接続
		/// </summary>
		public class LostAmcMeshConnection
		{
			/// <summary>
			/// This is the key used in ErrorMarker.LostAmcConnectionMap. AddLostAmcConnection
			/// rejects a second entry for the same address.
			/// </summary>
			public string DeviceAddress { get; private set; }
			/// <summary>
			/// ロストされた接続 (2.4GHz)
			/// </summary>
			public LanderexTagNetMeshAmcConnection Connection24 { get; private set; }
			/// <summary>
			/// ロストされた接続 (5GHz)
			/// </summary>
			public LanderexTagNetMeshAmcConnection Connection5 { get; private set; }

			public LostAmcMeshConnection(string address, LanderexTagNetMeshAmcConnection connection24, LanderexTagNetMeshAmcConnection connection5)
			{
				this.DeviceAddress = address;
				this.Connection24 = connection24;
				this.Connection5 = connection5;
			}
		}
		/// <summary>
		/// AMCのCHILDリストからResendなどで切れた接続
		/// </summary>
		public class LostAmcMeshChildConnection
		{
			/// <summary>
			/// 無線帯域（2.4GHz / 5GHz）
			/// </summary>
			public AmcMeshBandType BandType { get; private set; }
			/// <summary>
			/// This is the key under which the entry is grouped in ErrorMarker.LostAmcChildrenMap.
			/// </summary>
			public string DeviceAddress { get; private set; }
			/// <summary>
			/// ロストされた接続
			/// </summary>
			public LanderexAmcMeshChildConnection ChildConnection { get; private set; }
			/// <summary>
			/// リスト内でのインデックス
			/// </summary>
			public int ListIndex { get; private set; }

			public LostAmcMeshChildConnection(AmcMeshBandType type, string address, LanderexAmcMeshChildConnection connection, int index)
			{
				this.BandType = type;
				this.DeviceAddress = address;
				this.ChildConnection = connection;
				this.ListIndex = index;
			}
		}
		#endregion
	}
	#endregion

	#region ErrorMarkerが押された時のイベント
	/// <summary>
	/// This carries only the Time of the clicked marker. Time stays settable after construction.
	/// </summary>
	public class ErrorMarkerClickedEventArgs : EventArgs
	{
		/// <summary>
		/// 押されたエラーマーカーの時間。
		/// </summary>
		public DateTime Time { get; set; }

		public ErrorMarkerClickedEventArgs(DateTime time)
		{
			this.Time = time;
		}
	}
	#endregion
}
