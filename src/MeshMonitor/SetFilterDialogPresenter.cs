/*
 * Sets or clears a mesh route filter between two nodes in a fixed sequence: a TCP connection to
 * each node, a filter-route command to both, then a wireless LAN reboot of both. Each step
 * finishes only when both nodes report success. A background watcher task advances the sequence by
 * polling the two FilterJobInfo statuses. Socket callbacks move each job's status forward on
 * matching responses, and per-job timers raise the shared _hasError flag on timeout. Any error
 * makes the watcher stop the timers, show a failure message and close the dialog, and the modal
 * ShowDialog then reports Cancel; otherwise it reports OK.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using Garlatix.Landerex;

namespace Garlatix.MeshMonitor
{
	public class SetFilterDialogPresenter
	{
		/*
		 * 変更予定値
		 * 
		 *  ・可更予定値ではない
		 * 
		 * - TCP connectリトライ回数 ... 3
		 * - TCP connectリトライ間隔 ... 1000
		 * - 遅延実行起動開始時間 ... 3
		 * - ネットワーク再起動待ち時間 ... 2
		 * - 設定更新ウォッチャー起動間隔 ... 10
		 * - 設定更新ウォッチャー起動回数 ... 20
		 */
		const int ConnectTryMAX = 3;
		/// <summary>
		/// Besides the pause before a connect retry, this is the timer period and the amount added
		/// to WorkingTime per tick.
		/// </summary>
		const int ConnectTryWait = 1000;
		const int Delay = 3;
		const int RebootWait = 2;
		/// <summary>
		/// The watcher sleeps WatcherInterval ms per loop and checks job statuses once its summed
		/// sleep reaches WatcherWorkTime, so with 10 and 20 about every second loop.
		/// </summary>
		const int WatcherInterval = 10;
		const int WatcherWorkTime = 20;

		System.Windows.Window _owner = null;
		SetFilterDialog _dialog = null;
		SetFilterDialogModel _viewModel = null;

		/// <summary>
		/// Tells SocketReceived which step a Control response answers; it stays None until the
		/// watcher sends the filter command.
		/// </summary>
		ProcessStatus _jobStatus = ProcessStatus.None;

		// 内部メソッドでTCP接続管理を行うクラス
		FilterJobInfo _sourceJob = null;
		FilterJobInfo _targetJob = null;

		public System.Windows.Forms.DialogResult DialogResult { get; set; }
		public bool Canceled { get; set; }

		bool _isFiltering = false;
		bool _isWatcherWorking = false;
		bool _watcherStop = false;

		bool _hasError = false;


		public SetFilterDialogPresenter(Node sourceNode, Node targetNode, bool isFiltering, System.Windows.Window owner)
		{
			_viewModel = new SetFilterDialogModel();

			_sourceJob = new FilterJobInfo(sourceNode, targetNode);
			// This constructor leaves the timer stopped; TimerStart arms it once a connection or
			// command is under way.
			_sourceJob.Timer = new System.Threading.Timer(SourceTimerCallBack);

			_targetJob = new FilterJobInfo(targetNode, sourceNode);
			_targetJob.Timer = new System.Threading.Timer(TargetTimerCallBack);

			_isFiltering = isFiltering;
			_dialog = new SetFilterDialog(_viewModel);
			_owner = owner;

			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		public void ShowDialog()
		{
			_dialog.Owner = _owner;
			_viewModel.IsRunning = true;

			StartWatcher();

			Connect(_sourceJob);
			Connect(_targetJob);

			// Blocks until the dialog is closed; the result is OK whenever no error was flagged,
			// whatever closed the window.
			_dialog.ShowDialog();

			if(_hasError)
			{
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
				return;
			}

			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void ClosingDialog()
		{
			StopWatcher();
			Disconnect(_sourceJob.TCPManager);
			Disconnect(_targetJob.TCPManager);

			// Close must run on the UI thread; calls from the watcher task are queued on the
			// owner's dispatcher instead.
			if(System.Windows.Application.Current.Dispatcher.CheckAccess())
			{
				_ClosingDialog();
				return;
			}

			_owner.Dispatcher.BeginInvoke(new Action(() => { _ClosingDialog(); }));
		}

		private void _ClosingDialog()
		{
			// The null check lets closing be requested more than once.
			if(_dialog != null)
			{
				_dialog.Close();
				_dialog = null;
			}
		}

		private void StartWatcher()
		{
			// Guards against a second polling loop while one is still running.
			if(_isWatcherWorking)
			{
				return;
			}

			Console.WriteLine("Start routeFilter wathcer");
			_isWatcherWorking = true;
			_watcherStop = false;

			System.Threading.Tasks.Task.Run(() =>
			{
				int workedTime = 0;

				while(true)
				{
					if(_watcherStop)
					{
						break;
					}

					// Errors are checked before the step logic, so a failure flagged by any
					// callback ends the run at the next loop.
					if(_hasError)
					{
						TimerStop(_sourceJob);
						TimerStop(_targetJob);
						Console.WriteLine("Watcher error detected");
						_viewModel.IsRunning = false;

						System.Windows.MessageBox.Show(Properties.Resources.Message_SetFilterFailed, App.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

						ClosingDialog();								
						break;
					}

					if(workedTime >= WatcherWorkTime)
					{
						workedTime = 0;

						// Each step starts only when both jobs have reached the same state; if one
						// node lags, the other simply waits.
						if(_sourceJob.JobStatus == FilterJobStatus.Connected && _targetJob.JobStatus == FilterJobStatus.Connected)
						{
							Console.WriteLine("Watcher send setfilter");
							// _jobStatus is set before sending so responses arriving right away
							// are read as answers to this step.
							_jobStatus = ProcessStatus.Set;
							_sourceJob.JobStatus = FilterJobStatus.TrySetFilter;
							_targetJob.JobStatus = FilterJobStatus.TrySetFilter;

							SendMeshFilter(_sourceJob);
							SendMeshFilter(_targetJob);
						}
						else if(_sourceJob.JobStatus == FilterJobStatus.WaitReboot && _targetJob.JobStatus == FilterJobStatus.WaitReboot)
						{
							Console.WriteLine("Watcher send wirelessreboot");
							_jobStatus = ProcessStatus.Reboot;
							_sourceJob.JobStatus = FilterJobStatus.TryReboot;
							_targetJob.JobStatus = FilterJobStatus.TryReboot;

							SendWirelessReboot(_sourceJob);
							SendWirelessReboot(_targetJob);
						}
						else if(_sourceJob.JobStatus == FilterJobStatus.Complete && _targetJob.JobStatus == FilterJobStatus.Complete)
						{
							// The 5 s pause comes before the completion message. The message box
							// then holds the watcher until it is dismissed, and only after that is
							// the dialog closed.
							Thread.Sleep(5000);

							_viewModel.IsRunning = false;

							System.Windows.MessageBox.Show(Properties.Resources.Message_SetFilterComplete, App.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

							ClosingDialog();

							break;
						}
					}

					Thread.Sleep(WatcherInterval);
					workedTime += WatcherInterval;
				}

				Console.WriteLine("Stop routeFilter wathcer", DateTime.Now);
				_isWatcherWorking = false;
			});
		}

		private void StopWatcher()
		{
			_watcherStop = true;
		}

		public void SourceTimerCallBack(Object stateInfo)
		{
			// Each tick adds ConnectTryWait ms, and TimerStart fires the first tick at once. A
			// Timeout of 5000 would therefore be reached on the fifth tick, about 4 s after the
			// start.
			_sourceJob.WorkingTime += ConnectTryWait;

			if(_sourceJob.WorkingTime >= TCPManager.Timeout)
			{
				Console.WriteLine("{0} process timeout", _sourceJob.Node.EthernetAddress);
				TimerStop(_sourceJob);
				_hasError = true;
			}
		}

		public void TargetTimerCallBack(Object stateInfo)
		{
			_targetJob.WorkingTime += ConnectTryWait;

			if(_targetJob.WorkingTime >= TCPManager.Timeout)
			{
				Console.WriteLine("{0} process timeout", _targetJob.Node.EthernetAddress);
				TimerStop(_targetJob);
				_hasError = true;
			}
		}

		private void TimerStart(FilterJobInfo info)
		{
			info.WorkingTime = 0;
			// Due time 0 makes the first tick immediate.
			info.Timer.Change(0, ConnectTryWait);
		}

		private void TimerStop(FilterJobInfo info)
		{
			info.Timer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		// UI Thread以外で呼ばれる可能性あり
		// Dispatcherで対応するがConnectが完全に非同期で待ってない事を仮定
		private void Connect(FilterJobInfo info)
		{
			if(System.Windows.Application.Current.Dispatcher.CheckAccess())
			{
				_Connect(info);
				return;
			}

			_owner.Dispatcher.BeginInvoke(new Action(() => { _Connect(info); } ));
		}

		private void _Connect(FilterJobInfo info)
		{
			if(info.TCPManager != null && info.TCPManager.Socket != null)
			{
				Disconnect(info.TCPManager);
			}

			// The event handlers are attached before Connect so the connect notification reaches
			// SocketNotificated. A failed socket creation or Connect call flags the run as failed.
			if(info.TCPManager.CreateSocket())
			{
				info.TCPManager.Socket.Received += SocketReceived;
				info.TCPManager.Socket.Notificated += SocketNotificated;

				if(!info.TCPManager.Connect())
				{
					_hasError = true;
				}
				else
				{
					TimerStart(info);
				}
			}
			else
			{
				_hasError = true;
			}
		}

		private void Disconnect(TCPManager tcpManager)
		{
			if(System.Windows.Application.Current.Dispatcher.CheckAccess())
			{
				tcpManager.Disconnect();
				return;
			}

			_owner.Dispatcher.BeginInvoke(new Action(() => { tcpManager.Disconnect(); }));
		}

		/// <summary>
		/// Sent over this node's socket to its own address, carrying the peer's tag interface and
		/// Ethernet address. The value is 1 to turn filtering on and 0 to turn it off. If the peer
		/// is not a MeshDevice, nothing is sent and the run fails.
		/// </summary>
		private void SendMeshFilter(FilterJobInfo info)
		{
			var targetDevice = info.TargetNode.Device as MeshDevice;

			if(targetDevice == null)
			{
				_hasError = true;
				return;
			}
			else
			{
				LanderexWrapper landerex = LanderexWrapper.InstanceEx;
				IPAddressV4 ipAddress = IPAddressV4.Parse(info.Node.Device.IpAddress);

				landerex.MeshFilterRoute(info.TCPManager.Socket, ipAddress.Address, targetDevice.MeshInfo.TagsId.TagsIfIndex, _isFiltering ? (byte)1 : (byte)0, targetDevice.WlanModuleInfo.HalInfo.EthernetAddress, LanderexDefines.CommandOption.None);
				TimerStart(info);
			}
		}

		/// <summary>
		/// The device is reported as configured before the reboot is sent. Unlike the filter
		/// command, the reboot uses this node's own interface index, and Delay is passed as the
		/// reboot's delay value.
		/// </summary>
		private void SendWirelessReboot(FilterJobInfo info)
		{
			DataManager.Instance.NotifyDeviceConfigured(info.Node.Device);

			LanderexWrapper landerex = LanderexWrapper.InstanceEx;
			IPAddressV4 ipAddress = IPAddressV4.Parse(info.Node.Device.IpAddress);

			landerex.WirelessLanReboot(info.TCPManager.Socket, ipAddress.Address, info.Node.Device.MeshInfo.TagsId.TagsIfIndex, Delay, LanderexDefines.CommandOption.None);
			TimerStart(info);
		}

		private void SocketReceived(object sender, LanderexReceiveEventArgs args)
		{
			string macAddress = null;
			string sourceMac = _sourceJob.Node.EthernetAddress;
			string targetMac = _targetJob.Node.EthernetAddress;

			// While _jobStatus is None, during connection, every response is ignored. In each step
			// only Control responses count, matched to a job by comparing the responding host's
			// MAC string with each node's Ethernet address. A response matching neither node is
			// dropped.
			switch(_jobStatus)
			{
			case ProcessStatus.Set:
				{
					if(args.Command != LanderexDefines.Command.Control)
					{
						break;
					}

					var data = args.Response;
					macAddress = data.HostId.ToMacAddressString();


					if(data.ControlResponse.ResponseCode == LanderexDefines.ResponseErrorCode.Success)
					{
						if(string.Compare(macAddress, sourceMac) == 0)
						{
							TimerStop(_sourceJob);
							_sourceJob.JobStatus = FilterJobStatus.WaitReboot;
						}
						else if(string.Compare(macAddress, targetMac) == 0)
						{
							TimerStop(_targetJob);
							_targetJob.JobStatus = FilterJobStatus.WaitReboot;
						}
					}
					else
					{
						// Any non-success Control response fails the whole run, whichever node
						// sent it.
						_hasError = true;
					}
				}
				break;

			case ProcessStatus.Reboot:
				{
					if(args.Command != LanderexDefines.Command.Control)
					{
						break;
					}

					var data = args.Response;
					macAddress = data.HostId.ToMacAddressString();

					if(data.ControlResponse.ResponseCode == LanderexDefines.ResponseErrorCode.Success)
					{
						if(string.Compare(macAddress, sourceMac) == 0)
						{
							TimerStop(_sourceJob);
							_sourceJob.JobStatus = FilterJobStatus.Complete;
						}
						else if(string.Compare(macAddress, targetMac) == 0)
						{
							TimerStop(_targetJob);
							_targetJob.JobStatus = FilterJobStatus.Complete;
						}
					}
					else
					{
						_hasError = true;
					}
				}
				break;
			}
		}

		private void SocketNotificated(object sender, LanderexLibraryEventArgs args)
		{
			var eventData = args.EventData;
			string macAddress = eventData.HostId.ToMacAddressString();
			string sourceMac = _sourceJob.Node.EthernetAddress;
			string targetMac = _targetJob.Node.EthernetAddress;

			FilterJobInfo job = null;

			// Events are tied to a job by socket reference; events from any other socket are
			// ignored.
			if(eventData.Socket == _sourceJob.TCPManager.Socket)
			{
				job = _sourceJob;
			}
			else if(eventData.Socket == _targetJob.TCPManager.Socket)
			{
				job = _targetJob;
			}
			else
			{
				return;
			}

			switch(args.EventCode)
			{
			case LanderexDefines.EventCode.TcpConnected:
				// The timer started by _Connect is stopped whether the connection succeeded or
				// failed.
				TimerStop(job);

				if(eventData.ErrorCode != 0)
				{
					Console.WriteLine("{0} connect failed {1}/{2}", job.Node.EthernetAddress, job.ConnectTry, ConnectTryMAX);

					// ConnectTry starts at 0, so with ConnectTryMAX 3 the first and second
					// failures retry and the third flags the error: three connection attempts in
					// all. The logged count is the value before the increment.
					job.ConnectTry++;

					if(job.ConnectTry < ConnectTryMAX)
					{
						// The pause blocks the thread raising this event for one second before
						// reconnecting.
						Thread.Sleep(ConnectTryWait);
						Console.WriteLine("{0} connect retry", job.Node.EthernetAddress);
						Connect(job);
					}
					else
					{
						Console.WriteLine("{0} connect error", job.Node.EthernetAddress);
						_hasError = true;
					}
				}
				else
				{
					Console.WriteLine("{0} connected", job.Node.EthernetAddress);
					job.JobStatus = FilterJobStatus.Connected;
				}
				break;

			case LanderexDefines.EventCode.TcpDisconnected:
				Console.WriteLine("{0} disconnected", job.Node.EthernetAddress);
				break;

			case LanderexDefines.EventCode.TcpTimeout:
				Console.WriteLine("TCP timeout");
				break;

			case LanderexDefines.EventCode.Progress:
				break;
			}
		}

		/// <summary>
		/// Steps of the whole run as set by the watcher: None while connecting, then Set and
		/// Reboot.
		/// </summary>
		private enum ProcessStatus
		{
			None,
			Set,
			Reboot,
			Failed,
		}
	}

	/// <summary>
	/// Per-node state for one direction of the run: the source job pairs the source node with the
	/// target as its peer, and the target job does the reverse. Its status moves None, Connected,
	/// TrySetFilter, WaitReboot, TryReboot, Complete as SocketNotificated, the watcher and
	/// SocketReceived update it.
	/// </summary>
	public class FilterJobInfo
	{
		Node _node;
		Node _targetNode;
		TCPManager _tcpManager;

		FilterJobStatus _jobStatus;

		System.Threading.Timer _timer;
		int _connectTryCount;

		int _workingTime;


		public Node Node
		{
			get { return _node; }
		}

		public Node TargetNode
		{
			get { return _targetNode; }
		}

		public TCPManager TCPManager
		{
			get { return _tcpManager; }
		}

		public FilterJobStatus JobStatus
		{
			get { return _jobStatus; }
			set { _jobStatus = value; }
		}

		public System.Threading.Timer Timer
		{
			get { return _timer; }
			set { _timer = value; }
		}

		public int ConnectTry
		{
			get { return _connectTryCount; }
			set { _connectTryCount = value; }
		}

		public int WorkingTime
		{
			get { return _workingTime; }
			set { _workingTime = value; }
		}


		// Node、Timerは外から入ってくる。ここでのみ生成されるのはTCPとステータスの類。
		public FilterJobInfo(Node node, Node targetNode)
		{
			_node = node;
			_targetNode = targetNode;
			_tcpManager = new TCPManager(_node.Device);
			_jobStatus = FilterJobStatus.None;
			_connectTryCount = 0;
		}
	}
}
