using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Garlatix.Landerex.ServiceController;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// TroubleShoot 画面 (マップの機器の履歴の再生) の Presenter
	/// </summary>
	public class TroubleShootMainPresenter
	{
		private readonly MapInfo _map;
		private readonly TroubleShootMainModel _model;
		private readonly TroubleShootMain _view;
		private readonly DispatcherTimer _timer;

		private TroubleShootHistory _history;
		/// <summary>
		/// マップのレイアウトを保存した時刻 (古い順)
		/// </summary>
		private IList<DateTime> _revisions = new List<DateTime>();
		/// <summary>
		/// 表示中のレイアウトの保存時刻
		/// </summary>
		private DateTime? _layoutTime;

		public TroubleShootMainPresenter(MapInfo map, Window owner)
		{
			_map = map;
			_model = new TroubleShootMainModel();
			// The scale is set while no device image exists (an old scale of 0 would divide by
			// zero), and the lists exist before a map or a selection is set.
			_model.ScaleValue = (int)Math.Round(map.Scale * 100);
			_model.HistoryList = new List<DeviceHistory>();
			_model.DeviceLogs = new List<DeviceLog>();
			_model.ErrorMarkerList = new List<ErrorMarker>();
			_model.IsRssiEnabled = ProgramSettings.MainWindowShowRssi;
			_model.MaskSetting = new MaskSetting(ProgramSettings.OptionUseBrightness, ProgramSettings.OptionBrightness);
			_model.ShowColorBar = ProgramSettings.OptionShowColorBar;
			// Playback steps one poll of the devices at a time.
			_model.SliderChange = ProgramSettings.OptionIntervalTime;
			var start = DateTime.Now.AddHours(-1);
			_model.SelectedDate = start.Date;
			_model.HourSelectedIndex = start.Hour;
			_model.MinuteSelectedIndex = start.Minute;
			_model.SecondSelectedIndex = start.Second;
			_model.ButtonCommand = new RelayCommand(OnButtonClicked);
			_model.DeviceContextMenuCommand = new RelayCommand(OnDeviceContextMenuClicked);
			_model.DeviceImageContext_EndPoint = _model.DeviceContextMenuCommand;
			_model.DevicePropertyWidth = ProgramSettings.TroubleTreeViewWidth > 0 ? new GridLength(ProgramSettings.TroubleTreeViewWidth) : new GridLength(320);

			_view = new TroubleShootMain(map.Name)
			{
				Owner = owner,
				DataContext = _model,
			};
			if (ProgramSettings.TroubleDialogWidth > 0 && ProgramSettings.TroubleDialogHeight > 0)
			{
				_view.Width = ProgramSettings.TroubleDialogWidth;
				_view.Height = ProgramSettings.TroubleDialogHeight;
			}
			_view.TreeViewSelectedChanged += (s, e) => SelectNodes(e, false);
			_view.NodeSelectionChangeRequest += (s, e) => SelectNodes(e, true);
			_view.TimeSliderValueChanged += (s, e) => ShowState();
			_view.ShowErrorRequest += (s, e) => MoveTo(e.Time);
			_view.Closed += OnClosed;

			_timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
			_timer.Tick += OnTimerTick;
		}

		public void ShowDialog()
		{
			_view.ShowDialog();
		}

		/// <summary>
		/// 再生中の時刻
		/// </summary>
		private DateTime CurrentTime
		{
			get { return _model.StartTime.Value.AddSeconds(_model.SliderValue); }
		}

		private void OnButtonClicked(object param)
		{
			switch (param as string)
			{
				case "Show":
					Load();
					break;
				case "Play":
					if (_history != null)
					{
						_model.IsRunning = true;
						_timer.Start();
					}
					break;
				case "Stop":
					Stop();
					break;
				case "PrevError":
					if (_history != null)
					{
						var previous = _model.ErrorMarkerList.LastOrDefault(m => SliderPosition(m.Time) < _model.SliderValue);
						if (previous != null)
						{
							MoveTo(previous.Time);
						}
					}
					break;
				case "NextError":
					if (_history != null)
					{
						var next = _model.ErrorMarkerList.FirstOrDefault(m => SliderPosition(m.Time) > _model.SliderValue);
						if (next != null)
						{
							MoveTo(next.Time);
						}
					}
					break;
			}
		}

		/// <summary>
		/// The map's context menu sets the end point.
		/// </summary>
		private void OnDeviceContextMenuClicked(object param)
		{
			if (param is object[] source && source.Length == 2 && source[0] is DeviceContextMenu menu && menu == DeviceContextMenu.Endpoint && source[1] is DeviceImage image)
			{
				_model.SetEndpointNode(image.Node, true);
			}
		}

		/// <summary>
		/// Selects the node of the device and the end point the addresses name: a device by its
		/// Ethernet address, an end point by its WLAN address or a WDS interface's address.
		/// </summary>
		private void SelectNodes(NodeSelectionChangeEventArgs e, bool logSelectionChange)
		{
			var nodes = _model.Map?.NodeList;
			var selected = nodes?.FirstOrDefault(n => StringHelper.IsSameValue(n.EthernetAddress, e.SelectedNodeAddr));
			var endpoint = (selected == null) ? null : nodes.FirstOrDefault(n => IsNodeAddress(n, e.EndpointNodeAddr));
			_model.SetSelectedNode(selected, logSelectionChange);
			_model.SetEndpointNode(endpoint, logSelectionChange);
		}

		private static bool IsNodeAddress(Node node, string address)
		{
			if (node.Device is WdsDevice wds)
			{
				return new[] { wds.VapAp24Address, wds.VapAp5Address, wds.VapSta24Address, wds.VapSta5Address }.Any(a => StringHelper.IsSameValue(a, address));
			}
			return StringHelper.IsSameValue(node.WlanEthernetAddress, address);
		}

		/// <summary>
		/// Loads the map's layouts and its devices' history from the chosen time until now, with the
		/// progress dialog, and shows the first moment.
		/// </summary>
		private void Load()
		{
			Stop();
			_revisions = MapDataManager.Instance.GetHistories(_map);
			if (_revisions == null || _revisions.Count == 0)
			{
				MessageBox.Show(_view, Properties.Resources.TroubleShoot_NoHistoryMsg, App.Title, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}
			var from = _model.SelectedDate.Date + new TimeSpan(_model.HourSelectedIndex, _model.MinuteSelectedIndex, _model.SecondSelectedIndex);
			var to = DateTime.Now;
			// Every device placed on the map in the period: the layout at its start and each later one.
			var nodes = _revisions.Where(r => r > from && r <= to).Concat(new[] { from })
				.Select(time => MapDataManager.Instance.GetMapInfo(_map, time))
				.Where(map => map != null)
				.SelectMany(map => map.NodeList)
				.ToList();

			TroubleShootHistory history = null;
			var progress = new ProgressDialog(Properties.Resources.Title_HistoryProgress, Properties.Resources.TroubleShoot_ProgressMsg) { Owner = _view };
			Task.Run(() => history = TroubleShootHistory.Load(new ServiceControllerClient(), nodes, from, to))
				.ContinueWith(task => _view.Dispatcher.BeginInvoke(new Action(progress.Close)));
			progress.ShowDialog();
			if (history == null)
			{
				MessageBox.Show(_view, Properties.Resources.Message_ServiceError, App.Title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			_history = history;
			_layoutTime = null;
			_model.StartTime = from;
			_model.EndTime = to;
			_model.SliderMax = (int)(to - from).TotalSeconds;
			_model.ErrorMarkerList = history.CreateErrorMarkers();
			_model.SliderValue = 0;
			ShowState();
		}

		/// <summary>
		/// Shows the map at the slider's time: the layout saved last before it, each device in its
		/// last recorded state, the lines and the device tree.
		/// </summary>
		private void ShowState()
		{
			if (_history == null)
			{
				return;
			}
			var time = CurrentTime;
			_model.TimeText = time.ToString("G");

			var selected = _model.SelectedNode?.EthernetAddress;
			var endpoint = _model.EndpointNode?.EthernetAddress;
			var layoutTime = _revisions.LastOrDefault(r => r <= time);
			if (layoutTime == default(DateTime))
			{
				layoutTime = _revisions.First();
			}
			if (layoutTime != _layoutTime)
			{
				var map = MapDataManager.Instance.GetMapInfo(_map, layoutTime);
				if (map == null)
				{
					return;
				}
				_layoutTime = layoutTime;
				_model.SetSelectedNode(null, false);
				_model.SetEndpointNode(null, false);
				_model.Map = map;
				_model.MapImageSource = MapDataManager.Instance.LoadMapImage(map.MapImageId);
				_model.DeviceImages = new ObservableCollection<DeviceImage>(map.NodeList.Select(node => new DeviceImage(node)));
				// The layout holds positions at the map's scale, with which the window opened; the
				// window may have been zoomed since.
				MainWindowModel.UpdateDevicePosition(_model.DeviceImages, _model.ScaleValue, (int)Math.Round(_map.Scale * 100));
			}

			var nodes = _model.Map.NodeList.ToList();
			_model.HistoryList = _history.GetHistories(nodes, time);
			_model.DeviceLogs = TroubleShootHistory.CreateDeviceLogs(nodes, _model.HistoryList);
			_model.SetSelectedNode(nodes.FirstOrDefault(n => n.EthernetAddress == selected), false);
			_model.SetEndpointNode(nodes.FirstOrDefault(n => n.EthernetAddress == endpoint), false);
			_model.UpdateLines();
			foreach (var image in _model.DeviceImages)
			{
				image.ReloadControls();
			}
		}

		private void MoveTo(DateTime time)
		{
			if (_model.StartTime.HasValue)
			{
				_model.SliderValue = SliderPosition(time);
			}
		}

		/// <summary>
		/// The slider position that shows the state including a reading at time: readings carry
		/// fractions of a second, so it rounds up to the next whole second.
		/// </summary>
		private int SliderPosition(DateTime time)
		{
			return Math.Max(0, Math.Min(_model.SliderMax, (int)Math.Ceiling((time - _model.StartTime.Value).TotalSeconds)));
		}

		/// <summary>
		/// Playback: the slider advances a step (twice at x2) each second, up to its end.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			var next = _model.SliderValue + _model.SliderChange * (_model.PlaySpeed + 1);
			if (next >= _model.SliderMax)
			{
				next = _model.SliderMax;
				Stop();
			}
			_model.SliderValue = next;
		}

		private void Stop()
		{
			_timer.Stop();
			_model.IsRunning = false;
		}

		private void OnClosed(object sender, EventArgs e)
		{
			Stop();
			_model.ReleaseSelectedNodes();
			ProgramSettings.TroubleDialogWidth = _view.ActualWidth;
			ProgramSettings.TroubleDialogHeight = _view.ActualHeight;
			ProgramSettings.TroubleTreeViewWidth = _model.DevicePropertyWidth.Value;
		}
	}
}
