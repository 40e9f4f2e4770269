/*
 * Drives one apply-settings exchange with a device over an existing socket, and shows a modal
 * progress dialog until it ends. ShowDialog subscribes to the socket, sends a Set request and
 * blocks in the dialog. A matching Set reply triggers a Reboot request; a matching reboot reply,
 * an error code, or 90 seconds of silence in a step ends the run through Finished. The step field,
 * watch timer and elapsed counter are shared by the UI thread, socket callbacks and timer
 * callbacks. ShowDialog unsubscribes and disposes the timer once the dialog closes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;

using Garlatix.Landerex;

namespace Garlatix.MeshMonitor {
  public class DeviceSettingProgressDialogPresenter {
    /// <summary>
    /// Decides which reply SocketReceived accepts. Replies for any other command are ignored.
    /// </summary>
    private enum ProcessType {
      None,
      Set,
      Reboot,
    }

    private Window _owner;
    private DeviceSettingProgressDialog _dialog;
    private DeviceSettingProgressDialogModel _viewModel;
    private Device _device;
    private LanderexSocket _socket;
    private LanderexSetRequest _request;
    private ProcessType _processType;

    private Timer _watchTimer;
    /// <summary>
    /// Milliseconds counted by the watch timer since the current step started; each TimerStart
    /// resets it.
    /// </summary>
    private int _elapsedTime;

    #region コンストラクタ

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public DeviceSettingProgressDialogPresenter(Device device) {
      _viewModel = new DeviceSettingProgressDialogModel();
      // OK closes the dialog with a true DialogResult, which ShowDialog receives but does not
      // return.
      _viewModel.OKButton = new RelayCommand((o) => {
        _dialog.DialogResult = true;
        _dialog.Close();
      });
      _dialog = new DeviceSettingProgressDialog(_viewModel);

      string deviceName = string.Format("{0} ({1})", device.HostName, device.EthernetAddress);
      // Replaces the default title set by the dialog's constructor with one naming the host and
      // its Ethernet address.
      _dialog.Title = string.Format(Properties.Resources.Title_DeviceSettingDialog, deviceName);
    }

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public DeviceSettingProgressDialogPresenter(Device device, LanderexSocket socket, LanderexSetRequest request)
      : this(device) {
      // ShowDialog needs the device, socket and request stored here; the one-argument constructor
      // leaves them unset.
      _device = device;
      _socket = socket;
      _request = request;
    }

    #endregion

    /// <summary>
    /// ダイアログを表示して設定メッセージを送信し、処理の完了まで待機します。
    /// </summary>
    public void ShowDialog(Window owner) {
      _owner = owner;
      _dialog.Owner = _owner;
      _viewModel.IsRunning = true;

      // 受信イベント登録
      _socket.Received += SocketReceived;
      // Handlers are attached before the Set command goes out, so a quick reply is not missed.
      _socket.Notificated += SocketNotificated;

      // Setコマンド送信
      SendSetCommand();

      // ダイアログ表示
      bool? result = _dialog.ShowDialog();

      // ダイアログ非表示
      _dialog = null;
      // A reply or a tick that comes after the dialog has closed finishes nothing, and the timer
      // is released with the dialog.
      _processType = ProcessType.None;
      _watchTimer.Dispose();

      // 受信イベント登録解除
      _socket.Received -= SocketReceived;
      _socket.Notificated -= SocketNotificated;
    }

    /// <summary>
    /// ダイアログを閉じます。
    /// </summary>
    private void CloseDialog() {
      // Finished can run on a timer or socket thread. Off the UI thread, the close is queued on
      // the owner's dispatcher instead of called directly.
      if (Application.Current.Dispatcher.CheckAccess()) {
        _dialog.Close();
      }
      else {
        _owner.Dispatcher.BeginInvoke(new Action(
          () => {
            // The dialog may have closed, through OK, before this queued close runs.
            _dialog?.Close();
          }
        ));
      }
    }

    /// <summary>
    /// タイマーが満了した時のコールバックメソッド
    /// </summary>
    public void WatchTimerCallBack(Object stateInfo) {
      // Each tick adds 1000 ms. Because TimerStart fires the first tick at once, the 90th tick,
      // about 89 seconds after the step began, brings the count to 90000 and fails the run.
      _elapsedTime += TCPManager.CheckInterval;
      if (_elapsedTime >= TCPManager.Timeout) {
        TimerStop();
        // 失敗の結果を送る
        Finished(true, false);
      }
    }

    /// <summary>
    /// 監視タイマー開始
    /// </summary>
    private void TimerStart() {
      // The timer is created once and reused for the Reboot step. Each start resets the count, so
      // every step gets a full timeout window.
      if (_watchTimer == null) {
        _watchTimer = new Timer(WatchTimerCallBack);
      }
      _elapsedTime = 0;
      // A due time of 0 makes the first callback run immediately, then every CheckInterval.
      _watchTimer.Change(0, TCPManager.CheckInterval);
    }

    /// <summary>
    /// 監視タイマー停止
    /// </summary>
    private void TimerStop() {
      // Infinite (-1) for both values pauses the timer without disposing it, so TimerStart can
      // reuse it. ShowDialog disposes it when the dialog closes.
      _watchTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// 処理完了の結果を報告する
    /// </summary>
    private void Finished(bool isFailed, bool isCompleted) {
      // Only the first result is reported. Clearing the step makes SocketReceived ignore a reply
      // that arrives while the message box is open, and a second timeout tick returns here.
      if (_processType == ProcessType.None) {
        return;
      }
      _processType = ProcessType.None;
      _viewModel.IsRunning = false;
      // A failure gives the failed message with an error icon; a completion gives the complete
      // message with an information icon.
      string result = GetTextString(isFailed, isCompleted);
      var type = MessageBoxImage.Information;
      if (isFailed) {
        type = MessageBoxImage.Error;
      }
      MessageBox.Show(result, App.Title, MessageBoxButton.OK, type);

      CloseDialog();
    }

    private string GetTextString(bool isFailed, bool isCompleted) {
      if (isFailed) {
        return Properties.Resources.Message_SettingFailed;
      }
      else if (isCompleted) {
        return Properties.Resources.Message_SettingComplete;
      }
      return null;
    }

    #region SxSMPコマンド送信

    /// <summary>
    /// Setコマンドを送信します。
    /// </summary>
    private void SendSetCommand() {
      var wrapper = LanderexWrapper.InstanceEx;
      var addr = IPAddressV4.Parse(_device.IpAddress);
      // The step is set before the timer starts and the request goes out, so a reply or tick that
      // arrives at once is already judged against the Set step.
      _processType = ProcessType.Set;

      TimerStart();
      // Encryption is always requested. EncWithHost is added only when device info is known and
      // has bit 0x10 set in its properties.
      var option = LanderexDefines.CommandOption.Encrypted;
      if ((_device.DeviceInfo != null) && ((_device.DeviceInfo.Properties & 0x10) > 0)) {
        option |= LanderexDefines.CommandOption.EncWithHost;
      }
      wrapper.SetCommand(_socket, addr.Address, _device.EthernetAddressBytes,
                         LanderexDefines.SetMode.Change, _request, option);
    }

    /// <summary>
    /// Rebootコマンドを送信します。
    /// </summary>
    private void SendRebootCommand() {
      var wrapper = LanderexWrapper.InstanceEx;
      var addr = IPAddressV4.Parse(_device.IpAddress);
      // Switching the step to Reboot makes SocketReceived ignore further Set replies and wait for
      // a Control reply.
      _processType = ProcessType.Reboot;

      TimerStart();
      wrapper.RebootCommand(_socket, addr.Address, 1,
                            LanderexDefines.CommandOption.Encrypted);
    }

    private void SocketReceived(object sender, LanderexReceiveEventArgs args) {
      if (_processType == ProcessType.Set) {
        if (args.Command != LanderexDefines.Command.Set) {
          return;
        }

        LanderexResponseData response = args.Response;

        // EthernetAddressを比較する
        string macaddress = string.Join(":", response.HostId.Select(id => id.ToString("X2")).ToArray());
        if (string.Compare(_device.EthernetAddress, macaddress) == 0) {
          // The timer is stopped before either outcome, so this step's timeout cannot also report
          // a result.
          TimerStop();

          if (response.SetResponse.ResponseCode == LanderexDefines.ResponseErrorCode.Success) {
            // The configuration is reported as applied as soon as the Set succeeds, before the
            // reboot is confirmed.
            DataManager.Instance.NotifyDeviceConfigured(_device);
            SendRebootCommand();
          }
          else {
            // 設定失敗を表示する
            Finished(true, false);
          }
        }
      }
      else if (_processType == ProcessType.Reboot) {
        // The reboot reply arrives under the Control command, not a separate Reboot command.
        if (args.Command != LanderexDefines.Command.Control) {
          return;
        }

        LanderexResponseData response = args.Response;

        // EthernetAddressを比較する
        string macaddress = string.Join(":", response.HostId.Select(id => id.ToString("X2")).ToArray());
        if (string.Compare(_device.EthernetAddress, macaddress) == 0) {
          TimerStop();

          if (response.ControlResponse.ResponseCode == LanderexDefines.ResponseErrorCode.Success) {
            Finished(false, true);
          }
          else {
            // 設定失敗を表示する
            Finished(true, false);
          }
        }
      }
    }

    private void SocketNotificated(object sender, LanderexLibraryEventArgs args) {
      switch (args.EventCode) {
        case LanderexDefines.EventCode.Progress:
          break;
        case LanderexDefines.EventCode.TcpConnected:
          break;
        case LanderexDefines.EventCode.TcpDisconnected:
          break;
        case LanderexDefines.EventCode.TcpTimeout:
          break;
      }
    }

    #endregion

  }
}
