/*
 * Runs one device settings session from start to end. It opens a TCP link to a mesh device, signs
 * in, and reads the device's current configuration into the view model. It then shows the settings
 * dialog and hands the resulting set request to a progress presenter. Control moves through socket
 * events rather than return values: TcpConnected starts the sign-in, the sign-in reply starts one
 * Get (two for mobile devices), and the final Get reply opens the dialog on the owner's
 * dispatcher. _currentProcess tells SocketReceived which reply it is waiting for, and one watch
 * timer is restarted before each request and stopped when the matching reply arrives.
 */
using System;
using System.Threading;
using System.Windows;
using System.Collections.Generic;
using Garlatix.Landerex;
using System.Linq;

namespace Garlatix.MeshMonitor
{
    internal class DeviceSettingDialogPresenter
    {
        /// <summary>
        /// Raised from ClosingDialog when the session ends, whether settings were sent, cancelled,
        /// or the connection failed.
        /// </summary>
        public event EventHandler<EventArgs> SettingCompleteEvent;

        /// <summary>
        /// Which reply SocketReceived currently accepts. None means no sign-in has been sent yet,
        /// which also makes ClosingDialog skip the sign-out.
        /// </summary>
        enum ProcessType
        {
            None,
            Auth,
            Get,
        }

        const string _defaultPassword = "";
        /// <summary>
        /// Values of _tryCount. The first sign-in uses the default password, the second reuses the
        /// remembered one, and any later attempt asks the user.
        /// </summary>
        const int FirstTry = 1;
        const int SecondTry = 2;

        Window _owner;
        DeviceSettingDialog _dialog;
        DeviceSettingDialogModel _viewModel;
        LanderexSetRequest _request;
        TCPManager _tcpManager;
        MeshDevice _device;
        ProcessType _currentProcess;
        Timer _watchTimer;
        /// <summary>
        /// Milliseconds counted by the watch timer since the last TimerStart; see
        /// WatchTimerCallBack.
        /// </summary>
        int _elapsedTime;
        /// <summary>
        /// Modal progress window shown while connecting and reading. It is created lazily and set
        /// back to null once closed.
        /// </summary>
        ProgressDialog _progressDialog = null;
        int _tryCount;
        string _currentPassword;

        /// <summary>
        /// Static, so all presenters share it: the last non-empty password that signed in
        /// successfully, which is offered on the second try of later sessions as well.
        /// </summary>
        static string _usedPassword = "";

        /* mobile */
        bool _isMobileFirstEnd = false;
        /// <summary>
        /// Profile info from the first mobile Get. _isMobileFirstEnd is set after that first reply
        /// so that the first-reply branch runs only once.
        /// </summary>
        LanderexTagNetMeshProfileInfo _profileInfo = null;

        /// <summary>
        /// Builds the view model and its three commands. OK and Cancel act on _dialog, which exists
        /// only while ShowMyDialog has the window open.
        /// </summary>
        public DeviceSettingDialogPresenter(MeshDevice device)
        {
            _viewModel = new DeviceSettingDialogModel(){ IsMobile = device.IsMobile};

            // Stepper for RefreshInterval, taking "Up" or "Down" as parameter. Any other string
            // does nothing, and an empty parameter still counts as executable.
            _viewModel.NumericUpDown = new RelayCommand(
                (o) =>
                {
                    {
                        var opt = o as string;
                        if (string.IsNullOrEmpty(opt))
                        {
                            return;
                        }

                        switch (opt)
                        {
                            case "Up":
                                _viewModel.RefreshInterval += 1;
                                break;
                            case "Down":
                                _viewModel.RefreshInterval -= 1;
                                break;
                        }
                    }
                },
                (o) =>
                {
                    var opt = o as string;
                    if (string.IsNullOrEmpty(opt))
                    {
                        return true;
                    }

                    // Keeps the stepper inside the bounds read from the device. For example, with
                    // IntervalMin 1 and IntervalMax 60, Up is disabled at 60 and Down at 1.
                    switch (opt)
                    {
                        case "Up":
                            if (_viewModel.RefreshInterval >= _viewModel.IntervalMax)
                            {
                                return false;
                            }
                            break;
                        case "Down":
                            if (_viewModel.RefreshInterval <= _viewModel.IntervalMin)
                            {
                                return false;
                            }
                            break;
                    }
                    return true;
                });

            // Validates, asks for confirmation, builds _request, and closes with DialogResult
            // true; ShowMyDialog reads that result to decide whether to send the request.
            _viewModel.OKButton = new RelayCommand(
                (o) =>
                {
                    // The interval range is checked only when refresh is on. An out-of-range value
                    // shows the warning and keeps the dialog open.
                    if (_viewModel.Refresh)
                    {
                        if (_viewModel.RefreshInterval < _viewModel.IntervalMin ||
                            _viewModel.RefreshInterval > _viewModel.IntervalMax)
                        {
                            MessageBox.Show(
                                _dialog,
                                string.Format(Properties.Resources.Message_InvalidInterval,
                                    _viewModel.IntervalMin, _viewModel.IntervalMax),
                                App.Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            return;
                        }
                    }

                    // Answering No leaves the dialog open with nothing built.
                    if (MessageBox.Show(
                         _dialog,
                         Properties.Resources.SettingDialog_ConfirmMessage,
                         App.Title,
                         MessageBoxButton.YesNo,
                         MessageBoxImage.Question)
                        == MessageBoxResult.No)
                    {
                        return;
                    }

                    // Mobile devices use a different request layout, built from the profile read
                    // during the two-step mobile Get.
                    if (_viewModel.IsMobile)
                    {
                        CreateSetRequestMobile();
                    }
                    else
                    {
                        CreateSetRequest();
                    }
                    _dialog.DialogResult = true;
                    _dialog.Close();
                }
            );
            _viewModel.CancelButton = new RelayCommand((o) =>
            {
                _dialog.DialogResult = false;
                _dialog.Close();
            });
        }

        /// <summary>
        /// _tryCount starts at FirstTry so the first sign-in uses the default password.
        /// </summary>
        public DeviceSettingDialogPresenter(MeshDevice device, Window owner)
            : this(device)
        {
            _currentProcess = ProcessType.None;
            _device = device;
            _request = null;
            _owner = owner;
            _tryCount = FirstTry;
        }

        /// <summary>
        /// Connect returns before the link is up. The modal progress window then waits here while
        /// socket events carry the session forward, until ShowMyDialog or ClosingDialog closes it.
        /// </summary>
        void PreShowDialog()
        {
            if (Connect())
            {
                ShowProgressDialog();
            }
            else
            {
                ClosingDialog();
            }
        }

        public void ShowDialog()
        {
            PreShowDialog();
        }

        /// <summary>
        /// A new progress window is created only when none is held; otherwise the held one is shown
        /// again.
        /// </summary>
        void ShowProgressDialog()
        {
            if (_progressDialog == null)
            {
                _progressDialog = new ProgressDialog(
                    Properties.Resources.Title_DeviceSettingProgress,
                    Properties.Resources.DeviceSetting_ProgressMsg);
                _progressDialog.Owner = _owner;
            }
            _progressDialog.ShowDialog();
        }

        /// <summary>
        /// Can be reached from socket or timer threads. On the UI thread the window closes at once;
        /// otherwise the close is queued on the owner's dispatcher. Clearing the field lets a later
        /// ShowProgressDialog create a fresh window.
        /// </summary>
        void CloseProgressDialog()
        {
            if (_progressDialog == null)
            {
                return;
            }

            if (Application.Current.Dispatcher.CheckAccess())
            {
                _progressDialog.Close();
                _progressDialog = null;
            }
            else
            {
                _owner.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _progressDialog.Close();
                    _progressDialog = null;
                }));
            }
        }

        /// <summary>
        /// Runs on the UI thread after the replies have filled the view model. The progress window
        /// is closed before the settings window opens.
        /// </summary>
        void ShowMyDialog()
        {
            CloseProgressDialog();

            // A new window is built for each call. The already-filled view model becomes its
            // DataContext through the dialog's constructor.
            _dialog = new DeviceSettingDialog(_viewModel);
            _dialog.Owner = _owner;

            // A HostName A and EthernetAddress B give "A (B)", which is inserted into the title
            // resource.
            var deviceName = string.Format("{0} ({1})", _device.HostName, _device.EthernetAddress);
            _dialog.Title = string.Format(Properties.Resources.Title_DeviceSettingDialog, deviceName);
            var isSet = _dialog.ShowDialog();

            // Only an OK result sends the request. It reuses this session's socket, which stays
            // connected until ClosingDialog below.
            if (isSet.HasValue && isSet.Value)
            {
                var progress = new DeviceSettingProgressDialogPresenter(_device, _tcpManager.Socket, _request);
                progress.ShowDialog(_owner);
            }

            ClosingDialog();
        }

        /// <summary>
        /// Common teardown. A sign-out (isSignin false, default password) is sent only if a sign-in
        /// was attempted; then the link and progress window are closed and SettingCompleteEvent is
        /// raised.
        /// </summary>
        void ClosingDialog()
        {
            if (_currentProcess != ProcessType.None)
            {
                SendAuthCommand(_defaultPassword, false);
            }
            DisConnect();
            CloseProgressDialog();
            if (_dialog != null)
            {
                _dialog = null;
            }

            if (SettingCompleteEvent != null)
            {
                SettingCompleteEvent.Invoke(this, new EventArgs());
            }
        }

        #region [socket]
        /// <summary>
        /// Replaces any previous connection. Handlers are attached before connecting so
        /// TcpConnected has a handler when it arrives, and the timer bounds the wait for it. If
        /// creating or connecting the socket fails, an error is shown and false is returned without
        /// starting the timer.
        /// </summary>
        bool Connect()
        {
            if (_tcpManager != null && _tcpManager.Socket != null)
            {
                DisConnect();
            }
            _tcpManager = new TCPManager(_device);
            if (_tcpManager.CreateSocket())
            {
                _tcpManager.Socket.Received += SocketReceived;
                _tcpManager.Socket.Notificated += SocketNotificated;
                if (_tcpManager.Connect())
                {
                    TimerStart();
                    return true;
                }
            }
            MessageBox.Show(_owner,
                            Properties.Resources.Message_ConnectionFailed,
                            App.Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
            return false;
        }

        void DisConnect()
        {
            if (_tcpManager != null && _tcpManager.Socket != null)
            {
                _Disconnect();
            }
        }

        /// <summary>
        /// TCPManager.Disconnect runs on the UI thread, queued through the owner's dispatcher when
        /// called from another thread.
        /// </summary>
        void _Disconnect()
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                _tcpManager.Disconnect();
            }
            else
            {
                _owner.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _tcpManager.Disconnect();
                }));
            }
        }

        /// <summary>
        /// Fires every CheckInterval ms and adds one interval per tick. On reaching Timeout it
        /// stops, detaches the socket handlers so late replies are ignored, and on the UI thread
        /// reports the failure and tears down. The first tick fires immediately and already counts
        /// one interval, so with CheckInterval 500 and Timeout 3000 the timeout is taken on the
        /// sixth tick, about 2.5 s after start.
        /// </summary>
        public void WatchTimerCallBack(object stateInfo)
        {
            _elapsedTime += TCPManager.CheckInterval;
            if (_elapsedTime >= TCPManager.Timeout)
            {
                TimerStop();
                _tcpManager.Socket.Received -= SocketReceived;
                _tcpManager.Socket.Notificated -= SocketNotificated;
                _owner.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _progressDialog.IsIndeterminate = false;
                    MessageBox.Show(_owner,
                        Properties.Resources.Message_ConnectionFailed,
                        App.Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    ClosingDialog();
                }));
            }
        }

        /// <summary>
        /// Each request restarts the count from zero, so Timeout applies to each step separately
        /// rather than to the whole session. The Timer object is created once and reused.
        /// </summary>
        private void TimerStart()
        {
            if (_watchTimer == null)
            {
                _watchTimer = new Timer(WatchTimerCallBack);
            }
            _elapsedTime = 0;
            _watchTimer.Change(0, TCPManager.CheckInterval);
        }

        private void TimerStop()
        {
            _watchTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        #endregion [socket]

        #region [landerex]
        /// <summary>
        /// Writes the dialog values back under the same tag IDs that AnalyzeConfig dispatches on.
        /// The mesh entries go to the device's own mesh interface index.
        /// </summary>
        void CreateSetRequest()
        {
            var datalist = new List<LanderexSetData>();

            var system = new List<LanderexConfigData>();
            var mesh = new List<LanderexConfigData>();

            //system
            system.Add(DeviceSetting.Get_ConfData_HostName(_viewModel.HostName));

            //mesh
            mesh.Add(DeviceSetting.Get_ConfData_AccessPoint((_viewModel.AccessPoint) ? 0x00 : 0x01));
            // Boolean options are inverted on the wire: a checked box is sent as 0x00 and an
            // unchecked one as 0x01. This matches AnalyzeConfig_Mesh, which reads 0 as true.
            mesh.Add(DeviceSetting.Get_ConfData_Refresh((_viewModel.Refresh) ? 0x00 : 0x01));
            mesh.Add(DeviceSetting.Get_ConfData_RefreshType(_viewModel.RefreshType));
            mesh.Add(DeviceSetting.Get_ConfData_RefreshInterval(_viewModel.RefreshInterval));
            mesh.Add(DeviceSetting.Get_ConfData_LoopAvoid((_viewModel.LoopAvoid) ? 0x00 : 0x01));

            datalist.Add(new LanderexSetData(new LanderexTagsId(0x103C01, 0x00), system));
            datalist.Add(new LanderexSetData(new LanderexTagsId(0x30AC01, _device.MeshInfo.TagsId.TagsIfIndex), mesh));

            _request = new LanderexSetRequest(datalist);
        }

        /// <summary>
        /// The name goes under tag 0x308C01, which AnalyzeConfig_Snmp reads back. The refresh
        /// settings are added under 0x30AC02 for the profile's interface only when CurrentIfIndex
        /// is neither 0xFF nor 0x00; otherwise the request carries the name alone.
        /// </summary>
        void CreateSetRequestMobile()
        {
            var datalist = new List<LanderexSetData>();
            var mesh = new List<LanderexConfigData>();
            var meshProfile = new List<LanderexConfigData>();

            mesh.Add(DeviceSetting.Get_ConfData_SystemName(_viewModel.HostName));
            datalist.Add(new LanderexSetData(new LanderexTagsId(0x308C01, 0x00), mesh));

            if (_profileInfo.CurrentIfIndex != 0xFF && _profileInfo.CurrentIfIndex != 0x00)
            {
                meshProfile.Add(DeviceSetting.Get_ConfData_RefreshMobile((_viewModel.Refresh) ? 0x00 : 0x01));
                meshProfile.Add(DeviceSetting.Get_ConfData_RefreshTypeMobile(_viewModel.RefreshType));
                meshProfile.Add(DeviceSetting.Get_ConfData_RefreshIntervalMobile(_viewModel.RefreshInterval));
                datalist.Add(new LanderexSetData(new LanderexTagsId(0x30AC02, _profileInfo.CurrentIfIndex), meshProfile));
            }

            _request = new LanderexSetRequest(datalist);
        }

        /// <summary>
        /// Picks this attempt's password from _tryCount, then counts the attempt and signs in. Each
        /// rejected reply calls back here, so attempts move from the default, to the remembered
        /// password, to asking the user. If the remembered password equals the default, the second
        /// try goes straight to the prompt. Cancelling the prompt (null) ends the session.
        /// </summary>
        void Authentication()
        {
            if (_tryCount == FirstTry)
            {
                _currentPassword = _defaultPassword;
            }
            else if (_tryCount == SecondTry && string.Compare(_usedPassword, _defaultPassword) != 0)
            {
                _currentPassword = _usedPassword;
            }
            else
            {
                var passwordDlg = new PasswordDialogPresenter(_device, _tcpManager.Socket);
                _currentPassword = passwordDlg.ShowDialog(_owner);
                if (_currentPassword == null)
                {
                    ClosingDialog();
                    return;
                }
            }

            _tryCount++;
            SendAuthCommand(_currentPassword, true);
        }

        /// <summary>
        /// Encryption is always requested, and EncWithHost is added when bit 0x10 of the device's
        /// Properties is set. Only sign-in switches to the Auth state and arms the timer; sign-out
        /// is sent without waiting for a reply.
        /// </summary>
        public void SendAuthCommand(string password, bool isSignin)
        {
            var wrapper = LanderexWrapper.InstanceEx;
            var ip = IPAddressV4.Parse(_device.IpAddress);

            var option = LanderexDefines.CommandOption.Encrypted;
            var device = _tcpManager.Device;
            if (device != null && device.DeviceInfo != null && (device.DeviceInfo.Properties & 0x00000010) > 0)
            {
                option |= LanderexDefines.CommandOption.EncWithHost;
            }

            if (isSignin)
            {
                _currentProcess = ProcessType.Auth;
                TimerStart();
            }
            wrapper.RootPasswordAuth(_tcpManager.Socket, ip.Address, isSignin, password, option);
        }

        /// <summary>
        /// Only replies for the current step are handled. Replies with another command, or with a
        /// host ID other than this device's, are ignored and leave the timer running.
        /// </summary>
        void SocketReceived(object sender, LanderexReceiveEventArgs args)
        {
            string hostid = null;
            switch (_currentProcess)
            {
                case ProcessType.Auth:
                    if (args.Command != LanderexDefines.Command.Auth)
                    {
                        break;
                    }

                    var auth = args.Response;
                    // Host ID bytes become uppercase two-digit hex joined by colons; for example,
                    // bytes 0x0A and 0xB1 give "0A:B1". The compare is case-sensitive, so
                    // EthernetAddress must use the same form.
                    hostid = string.Join(":", auth.HostId.Select(id => id.ToString("X2")).ToArray());
                    if (string.Compare(_device.EthernetAddress, hostid) == 0)
                    {
                        TimerStop();
                        if (auth.AuthResponse.ResponseCode == LanderexDefines.ResponseErrorCode.Success)
                        {
                            // Only a non-empty password is remembered for later sessions.
                            if (!string.IsNullOrEmpty(_currentPassword))
                            {
                                _usedPassword = _currentPassword;
                            }

                            if (_device.IsMobile)
                            {
                                SendGetCommandMobile(true);
                            }
                            else
                            {
                                SendGetCommand();
                            }
                        }
                        else
                        {
                            // A rejected password is retried through Authentication on the UI
                            // thread, since that step may open the password prompt.
                            _owner.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Authentication();
                            }));
                        }
                    }
                    break;
                case ProcessType.Get:
                    if (args.Command != LanderexDefines.Command.Get)
                    {
                        break;
                    }

                    var data = args.Response;
                    hostid = string.Join(":", data.HostId.Select(id => id.ToString("X2")).ToArray());
                    if (string.Compare(_device.EthernetAddress, hostid) == 0)
                    {
                        TimerStop();

                        // Mobile devices need two Gets. The first reply supplies the profile info
                        // (its CurrentIfIndex) and the profile config, and then a second Get is
                        // sent for that interface. The second reply falls through to the general
                        // branch below, because _profileInfo is set by then.
                        if (_viewModel.IsMobile && _profileInfo == null)
                        {
                            if (!_isMobileFirstEnd)
                            {
                                LanderexGetData info = data.GetResponse.TagsDataList.FirstOrDefault(tag => tag.TagData is LanderexTagNetMeshProfileInfo);
                                if (info != null)
                                {
                                    _profileInfo = info.TagData as LanderexTagNetMeshProfileInfo;
                                }

                                // This profile config is looked up at interface index 0x00, before
                                // the device's real interface index is known.
                                LanderexGetData conf = data.GetResponse.TagsDataList.FirstOrDefault(tag => tag.TagsId.TagsId == 0x30AC02 && tag.TagsId.TagsIfIndex == 0x00);
                                if (conf != null)
                                {
                                    AnalyzeConfig_MeshProfile(conf);
                                }
                                _isMobileFirstEnd = true;
                                SendGetCommandMobile(false);
                            }
                        }
                        else
                        {
                            // Each tag is parsed on its own. A tag whose data does not fit the
                            // expected cast throws, is written to the console and skipped, so the
                            // remaining tags are still applied.
                            foreach (var d in data.GetResponse.TagsDataList)
                            {
                                try
                                {
                                    if (d.TagData is LanderexTagCommonConfig)
                                    {
                                        AnalyzeConfig(d);
                                    }
                                    if (d.TagData is LanderexTagCommonContext)
                                    {
                                        AnalyzeContext(d);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                            }

                            // The settings window is created on the UI thread, so ShowMyDialog is
                            // queued on the owner's dispatcher.
                            _owner.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowMyDialog();
                            }));
                        }
                    }
                    break;

            }

        }

        /// <summary>
        /// Only TcpConnected is acted on. It ends the connect wait: a non-zero ErrorCode reports
        /// the failure and tears down, while success starts the sign-in sequence. Disconnect,
        /// timeout and progress events are ignored here, leaving stalls to the watch timer.
        /// </summary>
        void SocketNotificated(object sender, LanderexLibraryEventArgs args)
        {
            var eventData = args.EventData;
            switch (args.EventCode)
            {
                case LanderexDefines.EventCode.TcpConnected:
                    TimerStop();
                    if (eventData.ErrorCode != 0)
                    {
                        _owner.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _progressDialog.IsIndeterminate = false;
                            MessageBox.Show(_owner,
                            Properties.Resources.Message_ConnectionFailed,
                            App.Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                            ClosingDialog();
                        }));
                    }
                    else
                    {
                        Authentication();
                    }
                    break;

                case LanderexDefines.EventCode.TcpDisconnected:
                    break;
                case LanderexDefines.EventCode.TcpTimeout:
                    break;
                case LanderexDefines.EventCode.Progress:
                    break;
            }
        }

        /// <summary>
        /// Reads the configuration for the device's mesh interface. The reply is handled by the Get
        /// branch of SocketReceived.
        /// </summary>
        public void SendGetCommand()
        {
            var wrapper = LanderexWrapper.InstanceEx;
            var ip = IPAddressV4.Parse(_device.IpAddress);
            var from = new LanderexDefines.TimeSet();
            var to = new LanderexDefines.TimeSet();

            var request = DeviceSetting.GetRequestData(_device.MeshInfo.TagsId.TagsIfIndex);

            _currentProcess = ProcessType.Get;
            TimerStart();
            wrapper.GetCommand(_tcpManager.Socket, ip.Address, 0x00, from, to, request, LanderexDefines.CommandOption.EncryptRes);
        }


        /// <summary>
        /// The first call asks for the mobile profile info. The second asks for data at
        /// _profileInfo.CurrentIfIndex, so it has to follow a first reply that set _profileInfo.
        /// </summary>
        public void SendGetCommandMobile(bool first)
        {
            var wrapper = LanderexWrapper.InstanceEx;
            var ip = IPAddressV4.Parse(_device.IpAddress);
            var from = new LanderexDefines.TimeSet();
            var to = new LanderexDefines.TimeSet();

            var request = first ? DeviceSetting.GetRequestMobileInfo() : DeviceSetting.GetRequestMobileData(_profileInfo.CurrentIfIndex);

            _currentProcess = ProcessType.Get;
            TimerStart();
            wrapper.GetCommand(_tcpManager.Socket, ip.Address, 0x00, from, to, request, LanderexDefines.CommandOption.EncryptRes);
        }

        /// <summary>
        /// Routes one config tag by its ID and ignores unknown IDs. Tags 0x103C01 and 0x308C01 both
        /// fill HostName, so when a reply carries both, the one processed last wins.
        /// </summary>
        void AnalyzeConfig(LanderexGetData data)
        {
            switch (data.TagsId.TagsId)
            {
                case 0x103C01:
                    AnalyzeConfig_System(data);
                    break;

                case 0x30AC01:
                    AnalyzeConfig_Mesh(data);
                    break;

                case 0x308C01:
                    AnalyzeConfig_Snmp(data);
                    break;
                
                case 0x30AC02:
                    AnalyzeConfig_MeshProfile(data);
                    break;
            }
        }

        void AnalyzeConfig_System(LanderexGetData data)
        {
            var taglist = (LanderexTagCommonConfig)data.TagData;
            foreach (var config in taglist.ConfigList)
            {
                uint id = config.ConfId.ConfId;
                if (id == 0x010101)
                {
                    _viewModel.HostName = DeviceSetting.ByteArraytoString(config.Data);
                }
            }
        }

        void AnalyzeConfig_Snmp(LanderexGetData data)
        {
            LanderexTagCommonConfig taglist = (LanderexTagCommonConfig)data.TagData;
            foreach (LanderexConfigData config in taglist.ConfigList)
            {
                uint confId = config.ConfId.ConfId;
                if (confId == 0x010101)
                {
                    _viewModel.HostName = DeviceSetting.ByteArraytoString(config.Data);
                }
            }
        }

        void AnalyzeConfig_Mesh(LanderexGetData data)
        {
            LanderexTagCommonConfig taglist = (LanderexTagCommonConfig)data.TagData;
            foreach (var config in taglist.ConfigList)
            {
                switch (config.ConfId.ConfId)
                {
                    case 0x010201:
                        // A stored 0 reads as true, mirroring CreateSetRequest, which sends 0x00
                        // for a checked box.
                        _viewModel.AccessPoint = (DeviceSetting.ByteArraytoInt(config.Data) == 0) ? true : false;
                        break;

                    case 0x030201:
                        _viewModel.Refresh = (DeviceSetting.ByteArraytoInt(config.Data) == 0) ? true : false;
                        break;

                    case 0x030301:
                        _viewModel.RefreshType = DeviceSetting.ByteArraytoInt(config.Data);
                        break;

                    case 0x030401:
                        _viewModel.RefreshInterval = DeviceSetting.ByteArraytoInt(config.Data);
                        break;

                    case 0x030501:
                        _viewModel.LoopAvoid = (DeviceSetting.ByteArraytoInt(config.Data) == 0) ? true : false;
                        break;

                }
            }
        }

        /// <summary>
        /// Sets the same refresh fields as AnalyzeConfig_Mesh, without the access point and loop
        /// options. It serves both the mobile first reply and tag 0x30AC02 in the general branch.
        /// </summary>
        void AnalyzeConfig_MeshProfile(LanderexGetData data)
        {
            LanderexTagCommonConfig taglist = (LanderexTagCommonConfig)data.TagData;
            foreach (var config in taglist.ConfigList)
            {
                switch (config.ConfId.ConfId)
                {
                    case 0x030201:
                        _viewModel.Refresh = (DeviceSetting.ByteArraytoInt(config.Data) == 0) ? true : false;
                        break;

                    case 0x030301:
                        _viewModel.RefreshType = DeviceSetting.ByteArraytoInt(config.Data);
                        break;

                    case 0x030401:
                        _viewModel.RefreshInterval = DeviceSetting.ByteArraytoInt(config.Data);
                        break;
                }
            }
        }

        /// <summary>
        /// Context tags carry value ranges rather than values; unknown tag IDs are ignored.
        /// </summary>
        void AnalyzeContext(LanderexGetData data)
        {
            switch (data.TagsId.TagsId)
            {
                case 0x30AA01:
                    AnalyzeContext_Mesh(data);
                    break;

                case 0x30AA02:
                    AnalyzeContext_MeshProfile(data);
                    break;
            }
        }

        /// <summary>
        /// Only the bounds of config 0x030401, the one read into RefreshInterval, are used. They
        /// limit both the stepper and the OK check.
        /// </summary>
        void AnalyzeContext_Mesh(LanderexGetData data)
        {
            LanderexTagCommonContext taglist = (LanderexTagCommonContext)data.TagData;
            foreach (var context in taglist.ContextList)
            {
                uint confId = context.ConfId.ConfId;
                if (confId == 0x030401)
                {
                    if (context.Type == LanderexDefines.ConfigType.Number)
                    {
                        var number = (LanderexNumberContextData)context;
                        _viewModel.IntervalMin = number.MinValue;
                        _viewModel.IntervalMax = number.MaxValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same as AnalyzeContext_Mesh but for the profile tag. Whichever of the two is processed
        /// last sets the bounds.
        /// </summary>
        void AnalyzeContext_MeshProfile(LanderexGetData data)
        {
            LanderexTagCommonContext taglist = (LanderexTagCommonContext)data.TagData;
            foreach (var context in taglist.ContextList)
            {
                uint confId = context.ConfId.ConfId;
                if (confId == 0x030401)
                {
                    if (context.Type == LanderexDefines.ConfigType.Number)
                    {
                        var number = (LanderexNumberContextData)context;
                        _viewModel.IntervalMin = number.MinValue;
                        _viewModel.IntervalMax = number.MaxValue;
                    }
                }
            }
        }
        #endregion [landerex]
    }
}
