/*
 * Runs one mesh route refresh for a device behind a modal dialog. The presenter opens a TCP
 * socket, shows the dialog, and on the TcpConnected notification sends the refresh command. A
 * Control reply from the same MAC address, or the watch timer running out, ends the run through
 * Finished, which reports the result and closes the dialog. IsRunning on the view model is the
 * shared state: it is set once the connect starts, and clearing it turns any later reply or tick
 * into a no-op. Socket events and timer ticks can arrive off the UI thread, so dialog and socket
 * work is dispatched back when needed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Garlatix.Landerex;

namespace Garlatix.MeshMonitor
{
    public class RouteRefreshDialogModel : ViewModel
    {
        bool _isRunning;

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            
            set
            {
                // Raises PropertyChanged only when the value actually changes, so setting the same
                // value again triggers no binding update.
                if (_isRunning != value)
                {
                    _isRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        /// <summary>
        /// The presenter assigns OKButton a command that sets DialogResult to true and closes the
        /// dialog.
        /// </summary>
        public ICommand OKButton { get; set; }
        public ICommand CancelButton { get; set; }

        public RouteRefreshDialogModel()
        {
            _isRunning = false;
        }
    }

    class RouteRefreshDialogPresenter
    {
        private RouteRefreshDialog _dialog;
        private RouteRefreshDialogModel _viewModel;

        private TCPManager _tcpManager;
        private System.Windows.Window _owner;
        private Device _device;

        /// <summary>
        /// Created on the first TimerStart and disposed by ShowDialog after the dialog closes;
        /// TimerStop only pauses it.
        /// </summary>
        private System.Threading.Timer _watchTimer = null;
        private int _elapsedTime;

        public RouteRefreshDialogPresenter()
        {
            //ViewModelの作成
            _viewModel = new RouteRefreshDialogModel();
            _viewModel.OKButton = new RelayCommand((o) =>
            {
                _dialog.DialogResult = true;
                _dialog.Close();
            });

            //Viewの作成
            _dialog = new RouteRefreshDialog(_viewModel);
            _dialog.Title = Properties.Resources.Title_RouteRefresh;
        }

        public RouteRefreshDialogPresenter(Device device, System.Windows.Window owner)
            : this()
        {
            _device = device;
            _owner = owner;
        }

        public void ShowDialog()
        {
            _dialog.Owner = _owner;
            // TCP接続
            if(!Connect())
            {
                // Connect has already shown a failure message and started no timer, so the dialog
                // is not shown.
                return;
            }
      
            // Blocks until the dialog closes, either through the OK button or through Finished
            // after a result.
            _dialog.ShowDialog();

            // A run still going when the dialog closes ends with it: a late tick or reply finishes
            // nothing, the timer is released and the socket closed.
            _viewModel.IsRunning = false;
            // Non-null here because a successful Connect always calls TimerStart.
            _watchTimer.Dispose();
            _watchTimer = null;
            DisConnect();
            
             _dialog = null;
        }
        //ダイアログを閉じる
        private void CloseDialog()
        {
            // Closing must run on the UI thread; from a timer or socket thread the close is queued
            // on the owner's dispatcher and runs later.
            if(System.Windows.Application.Current.Dispatcher.CheckAccess() == true)
            {
                _dialog.Close();
            }else
            {
                _owner.Dispatcher.BeginInvoke( (Action)( () => _dialog.Close() ));
            }
        }

        public void WatchTimerCallBack(object stateInfo)
        {
            
                // The first tick fires at once (due time 0), so with CheckInterval 1000 and
                // Timeout 5000 the fifth tick, about 4000 after start, reaches 5000 and reports a
                // timeout failure.
                _elapsedTime += TCPManager.CheckInterval;

                if (TCPManager.Timeout <= _elapsedTime)
                {
                    TimerStop();
                    Finished(true, false);
                }
        }
        private void TimerStart()
        {
            if (_watchTimer == null)
            {
                _watchTimer = new System.Threading.Timer(WatchTimerCallBack);
            }

            _elapsedTime = 0;
            // Each start resets the count, so SendRouteRefresh calling this again gives the reply
            // its own full Timeout after the connection phase.
            _watchTimer.Change(0, TCPManager.CheckInterval);
        }

        private void TimerStop()
        {
            if (_watchTimer == null)
            {
                return;
            }

            // This pauses the timer without disposing it, so TimerStart can resume it. ShowDialog
            // disposes it when the dialog closes.
            _watchTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        /// <summary>
        /// Steps run in this order: disconnect, clear IsRunning, show the result box, then close.
        /// The dialog closes only after the user dismisses the box. Only the first result of a run
        /// is reported: once IsRunning is cleared, a later reply or tick returns at once.
        /// </summary>
        private void Finished(bool isFailed, bool isCompleted)
        {
            if (!_viewModel.IsRunning)
            {
                return;
            }

            DisConnect();

            _viewModel.IsRunning = false;


            // Every call in this class sets exactly one flag, so the null branch of GetTextString
            // is never reached here.
            var text = GetTextString(isFailed, isCompleted);

            var iconType = MessageBoxImage.Asterisk;


            if (isFailed)
            {
                iconType = MessageBoxImage.Hand;
            }
            

            // From a timer or socket thread, Invoke blocks that thread until the user dismisses
            // the box, so CloseDialog runs only afterwards.
            if(_dialog.Dispatcher.CheckAccess())
            {
                MessageBox.Show(_dialog, text, App.Title, MessageBoxButton.OK, iconType);
            }
            else
            {
                _dialog.Dispatcher.Invoke(() => {
                    MessageBox.Show(_dialog, text, App.Title, MessageBoxButton.OK, iconType);
                });
            }
            // ダイアログを閉じる
            CloseDialog();
        }

         private string GetTextString(bool isFailed, bool isCompleted)
        {
            
            if (isFailed)
            {
                return Properties.Resources.Message_RouteRefreshFailed;
            }
            else if (isCompleted)
            {
                return Properties.Resources.Message_RouteRefreshComplete;
            }
            else
            {
                return null;
            }
        }

        private bool Connect()
        {
            //Socketが開いてたら閉じる
            if ((_tcpManager != null) && (_tcpManager.Socket != null))
            {
                DisConnect();
            }

            //Socket作成
            _tcpManager = new TCPManager(_device);
            if (_tcpManager.CreateSocket())
            {

                _tcpManager.Socket.Received += SocketReceived;
                _tcpManager.Socket.Notificated += SocketNotificated;

                // 接続開始(非同期)
                if (_tcpManager.Connect())
                {
                    TimerStart();

                    _viewModel.IsRunning = true;
                    return true;
                }
            }
            MessageBox.Show(Properties.Resources.Message_ConnectionFailed, App.Title, MessageBoxButton.OK, MessageBoxImage.Hand);

            return false;


        }
        private void DisConnect()
        {
            if ((_tcpManager != null) && (_tcpManager.Socket != null))
            {
                _Disconnect();
            }
        }

        private void _Disconnect()
        {
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                _tcpManager.Disconnect();
            }
            else
            {
                _owner.Dispatcher.BeginInvoke((Action)(() => _tcpManager.Disconnect()));
            }
        }


        /// <summary>
        /// 更新を開始
        /// </summary>
        private void SendRouteRefresh()
        {
            IPAddressV4 ipAddr = IPAddressV4.Parse(_device.IpAddress);
            LanderexWrapper wrapper = LanderexWrapper.InstanceEx;

            //メッシュ情報がないなら途中でやめる
            if(_device.MeshInfo == null)
            {
                // Without mesh information there is no interface index to send, so the run ends at
                // once as a failure.
                Finished(true, false);
                return;
            }


            TimerStart();

            // Sent over the same socket; the outcome arrives as a Control response in
            // SocketReceived, or the timer started above reports a timeout.
            wrapper.MeshRefresh(_tcpManager.Socket, ipAddr.Address, _device.MeshInfo.TagsId.TagsIfIndex, LanderexDefines.CommandOption.None);

        }


        /// <summary>
        /// レスポンスを受信した場合の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SocketReceived(object sender, LanderexReceiveEventArgs args)
        {

            //制御コマンドのレスポンス以外は無視する
            if (args.Command != LanderexDefines.Command.Control)
            {
                return;
            }


            //レスポンスを解析


            LanderexResponseData resp = args.Response;

            //MACアドレスがこちらと異なるなら終了
            var receivedMacAddress = string.Join(":", resp.HostId.Select(id => id.ToString("X2")).ToArray());

            // HostId bytes are joined as two-digit uppercase hex with colons, e.g.
            // 00:1A:2B:3C:4D:5E, and compared case-sensitively with EthernetAddress; a reply from
            // another device is ignored and the timer keeps running.
            if(string.Compare(_device.EthernetAddress, receivedMacAddress) != 0)
            {
                return;
            }

            // Stopped before Finished so a timeout tick cannot also try to report this run.
            TimerStop();

            if(resp.ControlResponse.ResponseCode == LanderexDefines.ResponseErrorCode.Success)
            {
                Finished(false, true);
            }else
            {
                Finished(true, false);
            }
            
        }

        /// <summary>
        /// SXSMPからの通知を受信するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">通知データ格納クラス</param>
        private void SocketNotificated(object sender, Garlatix.Landerex.LanderexLibraryEventArgs args)
        {
            switch (args.EventCode)
            {

                case LanderexDefines.EventCode.TcpConnected:

                    System.Console.WriteLine("TCP connected");

                    // Stops the connection-phase timer. SendRouteRefresh starts it again.
                    TimerStop();

                    SendRouteRefresh();

                    break;

                case LanderexDefines.EventCode.TcpDisconnected:
                    // Disconnect and timeout are only logged; if a run is still active, the watch
                    // timer is what eventually ends it as a failure.
                    System.Console.WriteLine("TCP disconnected");
                    break;

                case LanderexDefines.EventCode.TcpTimeout:
                    System.Console.WriteLine("TCP timeout");
                    break;


            }



        }

    }
}
