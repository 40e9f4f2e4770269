/*
 * Models one network device, keyed by a six-byte Ethernet address, and a MeshDevice subclass for
 * mesh nodes that adds connection, route, station and wireless-module data. Many setters report
 * changes through OnPropertyChanged. Computed values such as MeshID, APMode, IsMobile and Type
 * have no setters, so they are announced from the setters they depend on or through
 * UpdateModeInfo. Equals, GetHashCode and CompareAddress all work on the colon-separated uppercase
 * hex form of the address. Two devices match only when both the runtime type and that string
 * match. MeshDevice derives WlanAddress and WirelessMode each time a different module info object
 * is assigned.
 */
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;


namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// メッシュネットワーク機器情報
    /// </summary>
    public class Device : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by OnPropertyChanged with the property name. It has no subscribers while the
        /// constructors run, so defaults set there reach no listener.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Source for MeshID, APMode and, in MeshDevice, IsMobile. Null means no mesh info has been
        /// stored, and those properties then fall back to null, false or StationInfo.
        /// </summary>
        private LanderexTagNetMeshInfo _meshInfo;

        /// <summary>
        /// While null, Type reports MeshPoint for a MeshDevice, and CanRouteFilter and
        /// CanRouteRefresh return false.
        /// </summary>
        private DeviceInfo _deviceInfo;

        private DeviceStatus _deviceStatus;

        private string _hostname;
        /// <summary>
        /// ホスト名
        /// </summary>
        public string HostName
        {
            get
            {
                return _hostname;
            }
            set
            {
                // The notice is raised only when the value really changes, so assigning the same
                // name again raises nothing.
                if (_hostname != value)
                {
                    _hostname = value;
                    OnPropertyChanged("HostName");
                }
            }
        }

        /// <summary>
        /// IP
        /// 設定の場合はnullになる場合有
        /// </summary>
        public string IpAddress
        {
            // Plain auto-property: assigning it raises no PropertyChanged.
            get;
            set;
        }

        //MAC
        private byte[] ethernetAddr;

        //各種タグの格納場所のIFIndex

        private byte _vapTagsIfIndex;
        private byte _meshTagsIfIndex;
        private byte _halTagsIfIndex;

        private int _retainCount;
        /// <summary>
        /// 残留カウンタ
        /// </summary>
        public int RetainCount
        {
            get
            {
                return _retainCount;
            }
            set
            {
                if (_retainCount != value)
                {
                    _retainCount = value;
                    OnPropertyChanged("RetainCount");
                }
            }
        }


        /// <summary>
        /// DeviceList で表示済みの機器かどうか
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                return _registered;
            }
            set
            {
                // The flag is stored without any change notice, so bindings are not told when it
                // flips.
                if (_registered != value)
                {
                    _registered = value;
                }
            }
        }

        /// <summary>
        /// LanderexTagNetMeshInfo 情報
        /// </summary>
        public LanderexTagNetMeshInfo MeshInfo
        {
            get
            {
                return _meshInfo;
            }
            set
            {
                // No notice is raised for MeshInfo itself. The two values computed from it, APMode
                // and MeshID, are announced instead, on every assignment, even of the same object.
                _meshInfo = value;
                OnPropertyChanged("APMode");
                OnPropertyChanged("MeshID");
            }
        }
        /// <summary>
        /// メッシュID
        /// </summary>

        public virtual string MeshID
        {
            get
            {
                // Returns null rather than failing when no mesh info is stored.
                if (MeshInfo != null)
                {
                    return MeshInfo.MeshId;
                }
                return null;
            }
        }

        /// <summary>
        /// 機器状態
        /// </summary>
        public DeviceStatus DeviceStatus
        {
            get
            {
                return _deviceStatus;
            }
            set
            {
                if (_deviceStatus != value)
                {
                    _deviceStatus = value;
                    OnPropertyChanged("DeviceStatus");
                }
            }
        }

        /// <summary>
        /// MeshAP（リモート情報から読み込んだ） 情報
        /// </summary>
        public bool APMode
        {
            get
            {
                // False until MeshInfo is set; after that it follows IsAccessPoint.
                return (MeshInfo == null ? false : MeshInfo.IsAccessPoint);
            }
        }

        /// <summary>
        /// LanderexTagServiceController 情報
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get
            {
                return _deviceInfo;
            }
            set
            {
                // This compares references only and raises no notice. Type and IsMobile depend on
                // this value, so a caller re-announces them with UpdateModeInfo after a change.
                if(_deviceInfo !=value)
                {
                    _deviceInfo = value;
                }
            }
        }

        /// <summary>
        /// 機器に問い合わせて記載された EthernetAddress(Segmentによって取れない場合が存在する場合もある(ゲストモード))
        /// </summary>
        public string EthernetAddress
        {
            get
            {
                // Each byte becomes two uppercase hex digits joined by colons. For example, bytes
                // 0A 1B FF 00 01 02 give "0A:1B:FF:00:01:02". Equals, GetHashCode and
                // CompareAddress rely on this exact form.
                return String.Join(":", ethernetAddr.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// MAC アドレスのバイト配列 情報
        /// </summary>
        public byte[] EthernetAddressBytes
        {
            get
            {
                // Returns a fresh six-byte copy, so changing the returned array never alters the
                // stored address.
                byte[] toRet = new byte[6];
                Buffer.BlockCopy(ethernetAddr, 0, toRet, 0, 6);
                return toRet;
            }
        }

        /// <summary>
        /// HalTags が配置されている インデックス 情報
        /// </summary>
        public byte HALTagsIfIndex
        {
            get
            {
                return _halTagsIfIndex;
            }
            // The three IfIndex setters store the byte as given and raise no change notice.
            set
            {
                _halTagsIfIndex = value;
            }
        }
        /// <summary>
        /// VAPInfo が配置されている インデックス 情報
        /// </summary>
        public byte VAPTagsIfIndex
        {
            get
            {
                return _vapTagsIfIndex;
            }
            set
            {
                _vapTagsIfIndex = value;
            }
        }
        /// <summary>
        /// MESH Tag群 が配置されている インデックス 情報
        /// </summary>
        public byte MeshTagsIfIndex
        {
            get
            {
                return _meshTagsIfIndex;
            }
            set
            {
                _meshTagsIfIndex = value;
            }
        }

        /// <summary>
        /// 機器モード
        /// </summary>
        public DeviceModeType Type
        {
            get
            {
                // The mode is picked by runtime type first. For a MeshDevice: no DeviceInfo gives
                // MeshPoint; otherwise a mobile device gives EmbStation when StationInfo is set
                // and EmbMeshPoint when it is not; otherwise APMode gives MeshAccessPoint; else
                // MeshPoint. Example: DeviceInfo set, MeshInfo.HasProfile true and StationInfo
                // null give EmbMeshPoint.
                if (this is MeshDevice device)
                {
                    if (device.DeviceInfo == null)
                    {
                        return DeviceModeType.MeshPoint;
                    }
                    else if (device.IsMobile)
                    {
                        if (device.StationInfo != null)
                        {
                            return DeviceModeType.EmbStation;
                        }
                        return DeviceModeType.EmbMeshPoint;
                    }
                    else if (APMode)
                    {
                        return DeviceModeType.MeshAccessPoint;
                    }
                    return DeviceModeType.MeshPoint;
                }
                if (this is WdsDevice wDevice)
                {
                    // A missing AmcMeshInfo counts as not root, so that WdsDevice is reported as
                    // Repeater.
                    if (wDevice.AmcMeshInfo?.IsRootAP ?? false)
                    {
                        return DeviceModeType.RootAP;
                    }
                    return DeviceModeType.Repeater;
                }
                //ModeTypeが不明
                return DeviceModeType.MeshPoint;
            }
        }

        private bool _registered;

        public enum MeshConnectType
        {
            /// <summary>
            /// MeshConnect および、MeshConnect_24 MeshConnect_5無し
            /// </summary>
            MeshConnect = 0, 
            /// <summary>
            /// 2.4GHｚ帯で接続中
            /// </summary>
            MeshConnect_24 = 1,
            /// <summary>
            /// 5GHｚ帯で接続中
            /// </summary>
            MeshConnect_5 = 2,
        }
        
        /// <summary>
        /// privat なデフォルトコンストラクタ
        /// </summary>
        private Device()
        {
            // These assignments go through the setters, but nothing is subscribed yet, so no
            // listener sees them.
            HostName = null;
            RetainCount = 0;
            MeshInfo = null;
            DeviceStatus = DeviceStatus.DeviceLost;
        }

        /// <summary>
        /// byte配列からコンストラクタ
        /// </summary>
        /// <param name="ethAddr"></param>
        public Device(byte[] ethAddr) : this()
        {
            // Only the first six bytes are copied into a private array, so later edits to the
            // caller's array do not affect this device. Buffer.BlockCopy throws ArgumentException
            // when the input is shorter than six bytes.
            ethernetAddr = new byte[6];
            Buffer.BlockCopy(ethAddr, 0, ethernetAddr, 0, 6);


        }

        /// <summary>
        /// 文字列からコンストラクタ
        /// </summary>
        /// <param name="ethAddr"></param>
        public Device(string ethAddr) : this()
        {
                    // Expects six colon-separated hex fields such as "0A:1B:FF:00:01:02". Any
                    // fields after the sixth are ignored.
                    ethernetAddr = new byte[6];
                    string[] eth = ethAddr.Split(':');
            //並列処理にしても速度そこまで変わらない
            Parallel.For(0, 6, i =>
            {
                // Each iteration parses one field into its own slot, so no two iterations write
                // the same element. If there are fewer than six fields, or a field is not a hex
                // byte, the iteration throws, and Parallel.For rethrows that error inside an
                // AggregateException.
                ethernetAddr[i] = Convert.ToByte(eth[i], 16);
            });
        }

        /// <summary>
        /// バイト配列から比較
        /// </summary>
        /// <param name="ethAddr"></param>
        /// <returns></returns>
        public int CompareAddress(byte[] ethAddr)
        {
            // The argument is formatted exactly like EthernetAddress, so 0 means the same address.
            // A seven-byte array produces seven fields and therefore never matches.
            string addr = String.Join(":", ethAddr.Select(b => b.ToString("X2")));
            return string.Compare(EthernetAddress, addr);
        }

        /// <summary>
        /// Equalsオーバライド
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // GetType is compared exactly, so a MeshDevice never equals a plain Device, even when
            // both have the same address.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            if (string.Compare(EthernetAddress, ((Device)obj).EthernetAddress) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// EthernetAddressからHasCodeを作成
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes the same string that Equals compares, so equal devices always get equal hash
            // codes.
            return this.EthernetAddress.GetHashCode();
        }

        /// <summary>
        /// 通知
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no listener is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// IsMobile and Type are computed and have no setters. A caller that changes the data they
        /// read, such as DeviceInfo, MeshInfo or StationInfo, calls this so bindings read both
        /// again.
        /// </summary>
        public void UpdateModeInfo()
        {
            OnPropertyChanged("IsMobile");
            OnPropertyChanged("Type");
        }
    }

    /// <summary>
    /// メッシュ機器情報
    /// </summary>
    public class MeshDevice : Device
    {

        /// <summary>
        /// IsWrongMesh reports true while this, or its ConnectionList, is null.
        /// </summary>
        private LanderexTagNetMeshConnect _meshConnect;

        /// <summary>
        /// IsWrongMesh also reports true while this, or its RouteList, is null.
        /// </summary>
        private LanderexTagNetMeshRoute _meshRoute;

        /// <summary>
        /// Backs StationInfo. When set, it makes a mobile device's Type EmbStation, and it makes
        /// IsMobile true when MeshInfo is absent.
        /// </summary>
        private LanderexTagIfVapInfo _vapInfo;

        private WirelessModuleInfo _wlanModuleInfo;

        /// <summary>
        /// Written only through WirelessMode, which the WlanModuleInfo setter drives.
        /// </summary>
        private DeviceWirelessMode _wirelessMode;

        private string _wlanAddress;


        /// <summary>
        /// LanderexTagNetMeshConnect 情報
        /// </summary>
        public LanderexTagNetMeshConnect MeshConnect
        {
            get
            {
                return _meshConnect;
            }
            set
            {
                // Announced on every assignment, even when the same object is stored again.
                _meshConnect = value;
                OnPropertyChanged("MeshConnect");
            }
        }

        /// <summary>
        /// LanderexTagNetMeshRoute 情報
        /// </summary>
        public LanderexTagNetMeshRoute MeshRoute
        {
            get
            {
                return _meshRoute;
            }
            set
            {
                _meshRoute = value;
                OnPropertyChanged("MeshRoute");
            }
        }

        /// <summary>
        /// StationInfo 情報
        /// </summary>
        public LanderexTagIfVapInfo StationInfo
        {
            get
            {
                return _vapInfo;

            }
            set
            {
                // Changing this alters what IsMobile and Type return, but only StationInfo is
                // announced. Call UpdateModeInfo to refresh those two.
                _vapInfo = value;
                OnPropertyChanged("StationInfo");
            }
        }

        /// <summary>
        /// ホストに接続しているモジュールのアドレス
        /// </summary>
        public string WlanAddress
        {
            get
            {
                return _wlanAddress;
            }
            set
            {
                if (_wlanAddress != value)
                {
                    _wlanAddress = value;
                    OnPropertyChanged("WlanAddress");
                }
            }
        }

        /// <summary>
        /// ホスト接続WirelessModuleInfo 情報
        /// </summary>
        public WirelessModuleInfo WlanModuleInfo
        {
            get
            {
                return _wlanModuleInfo;
            }
            set
            {
                // Nothing below runs when the same module object is assigned again.
                if (_wlanModuleInfo != value)
                {
                    _wlanModuleInfo = value;
                    // When the module has no address, WlanAddress keeps whatever value it had
                    // before.
                    if (_wlanModuleInfo != null && _wlanModuleInfo.HalInfo != null && _wlanModuleInfo.HalInfo.EthernetAddress != null)
                    {
                        // Uses the same colon-separated uppercase hex form as EthernetAddress.
                        WlanAddress = String.Join(":", _wlanModuleInfo.HalInfo.EthernetAddress.Select(b => b.ToString("X2")));
                    }
                    if (_wlanModuleInfo != null && _wlanModuleInfo.HalInfo != null)
                    {
                        LanderexDefines.IEEE80211ModeType mode = _wlanModuleInfo.HalInfo.Mode;
                        LanderexDefines.ChannelWidthType width = _wlanModuleInfo.HalInfo.ChannelWidth;

                        // A mode of 0 is Unknown. After that, ac is tested first. Then a, which
                        // becomes NA when n is also set. Then n alone, as NGB. Anything else is
                        // Legacy. For example, a|n at HT20 gives NA_HT20.
                        if (mode == LanderexDefines.IEEE80211ModeType.Unknown)
                        {
                            WirelessMode = DeviceWirelessMode.Unknown;
                        }
                        else if (mode.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211ac))
                        {
                            // Any channel width other than HT20 gives the HT40 variant, here and
                            // in the two branches below.
                            WirelessMode = width == LanderexDefines.ChannelWidthType.HT20 ? DeviceWirelessMode.AC_HT20 : DeviceWirelessMode.AC_HT40;
                        }
                        else if (mode.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211a))
                        {
                            if (mode.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211n))
                            {
                                WirelessMode = width == LanderexDefines.ChannelWidthType.HT20 ? DeviceWirelessMode.NA_HT20 : DeviceWirelessMode.NA_HT40;
                            }
                            else
                            {
                                WirelessMode = DeviceWirelessMode.A;
                            }
                        }
                        else if (mode.HasFlag(LanderexDefines.IEEE80211ModeType.IEEE80211n))
                        {
                            WirelessMode = width == LanderexDefines.ChannelWidthType.HT20 ? DeviceWirelessMode.NGB_HT20 : DeviceWirelessMode.NGB_HT40;
                        }
                        else
                        {
                            WirelessMode = DeviceWirelessMode.Legacy;
                        }
                    }
                    else
                    {
                        // A null module, or one without HalInfo, resets the mode to Unknown.
                        WirelessMode = DeviceWirelessMode.Unknown;
                    }
                }
            }
        }

        /// <summary>
        /// WI-FI帯域
        /// </summary>
        public DeviceWirelessMode WirelessMode
        {
            get
            {
                return _wirelessMode;
            }
            set
            {
                if (_wirelessMode != value)
                {
                    _wirelessMode = value;
                    OnPropertyChanged("WirelessMode");
                }
            }
        }
        /// <summary>
        /// ルートフィルター対応 ServiceControllerから取得
        /// </summary>
        public bool CanRouteFilter
        {
            get
            {
                if(DeviceInfo == null)
                {
                    return false;
                }
                // True when DeviceInfo.Properties has the 0x0400 bit set. CanRouteRefresh below
                // tests the 0x0800 bit the same way. Both return false while DeviceInfo is null.
                return ((DeviceInfo.Properties & 0x0400) != 0);
            }
        }
        public bool CanRouteRefresh
        {
            get
            {
                if(DeviceInfo == null)
                {
                    return false;
                }
                return ((DeviceInfo.Properties & 0x0800) != 0);
            }
        }
        /// <summary>
        /// EmbeddedMeshMode 値
        /// </summary>
        public bool IsMobile
        {
            get
            {
                // MeshInfo decides when present: its HasProfile flag wins even if StationInfo is
                // set. Only without MeshInfo does the presence of StationInfo count.
                if (MeshInfo != null)
                {
                    return MeshInfo.HasProfile;
                }
                return StationInfo != null;
            }
        }

        /// <summary>
        /// 明示的な誤設定を検出
        /// </summary>
        public bool IsWrongMesh
        {
            get
            {
                // If any one of the four is null, the device counts as misconfigured. This
                // includes a device whose connection or route data has not been stored yet.
                return
                    MeshConnect == null || MeshConnect.ConnectionList == null ||
                    MeshRoute == null || MeshRoute.RouteList == null;
            }
        }

        /// <summary>
        /// 明示的なコンストラクタ
        /// </summary>
        /// <param name="ethAddr"></param>
        public MeshDevice(string ethAddr) : base(ethAddr)
        {
            // StationInfo starts null, so IsMobile is false until MeshInfo or station data is
            // stored.
            StationInfo = null;
        }
    }
}
