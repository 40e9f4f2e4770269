/*
 * Groups the history collected for one device as lists rather than single records.
 * DeviceHistoryList keeps a device and seven lists in private fields behind getter-only
 * properties; DeviceHistoryGroup and its MESH and WDS subclasses hold the same kinds of data
 * through private-setter properties, the WDS one splitting each kind by 2.4GHz and 5GHz band.
 * Element types match the single-record classes in DeviceHistory.cs, and OthersVapList holds lists
 * of the type WDSDeviceHistory.OthersWlanInfoList uses. Each class only stores what its
 * constructor receives.
 */
using System.Collections.Generic;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;

namespace Garlatix.MeshMonitor
{
    /// <summary>DeviceHistoryの一覧を保持します。</summary>
    public class DeviceHistoryList
    {
        /// <summary>
        /// Assigned only in the constructor and never reassigned in this class, so the instance
        /// keeps the references it was given for its whole lifetime.
        /// </summary>
        private Device _device;
        private List<DeviceInfo> _deviceInfoList;
        private List<LanderexTagNetMeshConnect> _connectList;
        private List<LanderexTagNetMeshRoute> _routeList;
        private List<WirelessLanInfo> _meshinfoList;
        private List<WirelessLanInfo> _wlanList;
        private List<WirelessModuleInfo> _halList;

        /// <summary>対象デバイス</summary>
        public Device Device
        {
            get { return _device; }
        }

        /// <summary>取得した DeviceInfo の一覧</summary>
        public List<DeviceInfo> DeviceInfoList
        {
            // Returns the stored list itself, not a copy, so changes a caller makes to its
            // contents are visible through this instance and to whoever passed the list in.
            get { return _deviceInfoList; }
        }

        /// <summary>取得した コネクション の一覧</summary>
        public List<LanderexTagNetMeshConnect> ConnectList
        {
            // Passed through unchanged from the constructor, like every other value here.
            get { return _connectList; }
        }

        /// <summary>取得した ルート の一覧</summary>
        public List<LanderexTagNetMeshRoute> RouteList
        {
            get { return _routeList; }
        }
        
        /// <summary>取得した WirelessLanInfo の一覧(MESH)</summary>
        public List<WirelessLanInfo> MeshList
        {
            // Backed by the meshinfoList argument; WlanList below has the same element type but is
            // a separate list.
            get { return _meshinfoList; }
        }

        /// <summary>取得した WirelessLanInfo の一覧</summary>
        public List<WirelessLanInfo> WlanList
        {
            get { return _wlanList; }
        }

        /// <summary>取得した WirelessModuleInfo の一覧</summary>
        public List<WirelessModuleInfo> HalList
        {
            get { return _halList; }
        }

        /// <summary>
        /// DeviceHistoryList クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="device">対象のデバイスです。</param>
        public DeviceHistoryList(Device device, List<DeviceInfo> deviceInfoList, List<LanderexTagNetMeshConnect> connectList, List<LanderexTagNetMeshRoute> routeList, List<WirelessLanInfo> meshinfoList, List<WirelessLanInfo> wlanList, List<WirelessModuleInfo> halList)
        {
            // No argument is checked for null; a null list is stored and then returned unchanged
            // by its getter.
            this._device = device;
            this._deviceInfoList = deviceInfoList;
            this._connectList = connectList;
            this._routeList = routeList;
            // meshinfoList and wlanList share a type, so swapping them at the call site compiles
            // and silently exchanges MeshList and WlanList.
            this._meshinfoList = meshinfoList;
            this._wlanList = wlanList;
            this._halList = halList;
        }
    }

    /// <summary>DeviceHisoryの所属グループを保持します。</summary>
    public class DeviceHistoryGroup
    {
        /// <summary>対象デバイスを取得または設定します。</summary>
        public Device Device { get; private set; }

        /// <summary>取得した DeviceInfo の一覧を取得または設定します。</summary>
        public List<DeviceInfo> DeviceInfoList { get; private set; }
        
        /// <summary>
        /// DeviceHistory クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="device">対象のデバイスを取得または設定します。</param>
        public DeviceHistoryGroup(Device device, List<DeviceInfo> deviceInfoList)
        {
            this.Device = device;
            // As in the other classes here, the list is kept by reference and may be null; only
            // this constructor sets these properties.
            this.DeviceInfoList = deviceInfoList;
        }
    }

    /// <summary>DeviceHisoryの所属グループを保持します。(MESH)</summary>
    public class MeshDeviceHistoryGroup : DeviceHistoryGroup
    {
        /// <summary>取得した コネクション の一覧を取得または設定します。</summary>
        public List<LanderexTagNetMeshConnect> ConnectList { get; private set; }

        /// <summary>取得した ルート の一覧を取得または設定します。</summary>
        public List<LanderexTagNetMeshRoute> RouteList { get; private set; }

        /// <summary>取得した MESH無線LAN情報の一覧を取得または設定します。</summary>
        public List<WirelessLanInfo> MeshList { get; private set; }

        /// <summary>取得した 無線LAN情報の一覧を取得または設定します。</summary>
        public List<WirelessLanInfo> WirelessInfoList { get; private set; }

        /// <summary>取得した 無線モジュール情報の一覧を取得または設定します。</summary>
        public List<WirelessModuleInfo> HalList { get; private set; }

        /// <summary>
        /// MeshDeviceHitory クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="device">対象のデバイスを取得または設定します。</param>
        public MeshDeviceHistoryGroup(Device device,
            List<DeviceInfo> deviceInfoList,
            List<LanderexTagNetMeshConnect> connectList,
            List<LanderexTagNetMeshRoute> routeList,
            List<WirelessLanInfo> meshinfoList,
            List<WirelessLanInfo> wlanList,
            List<WirelessModuleInfo> halList) : base (device, deviceInfoList)
        {
            this.ConnectList = connectList;
            this.RouteList = routeList;
            this.MeshList = meshinfoList;
            // The wlanList argument is exposed here as WirelessInfoList, while DeviceHistoryList
            // exposes the same argument as WlanList.
            this.WirelessInfoList = wlanList;
            this.HalList = halList;
        }
    }

    /// <summary>DeviceHisoryの所属グループを保持します。(WDS)</summary>
    public class WDSDeviceHistoryGroup : DeviceHistoryGroup
    {
        /// <summary>取得した ルート AP 情報の一覧を取得または設定します。</summary>
        public IList<LanderexTagNetMeshAmcRoot> RootAPInfoList { get; private set; }

        /// <summary>取得した コネクション 情報の一覧 2.4GHz を取得または設定します。</summary>
        public IList<LanderexTagNetMeshAmcConnection> ConnectionList_24 { get; private set; }

        /// <summary>取得した コネクション 情報の一覧 5GHz を取得または設定します。</summary>
        public IList<LanderexTagNetMeshAmcConnection> ConnectionList_5 { get; private set; }

        /// <summary>取得した 子情報 の一覧 2.4GHz を取得または設定します。</summary>
        public IList<LanderexTagNetMeshAmcChildren> ChildrenList_24 { get; private set; }

        /// <summary>取得した 子情報 の一覧 5GHz を取得または設定します。</summary>
        public IList<LanderexTagNetMeshAmcChildren> ChildrenList_5 { get; private set; }

        /// <summary>取得した 他ルート AP の無線LAN情報の一覧を取得または設定します。</summary>
        public List<List<WirelessLanInfo>> OthersVapList { get; private set; }

        /// <summary>取得した 無線モジュール情報の一覧 2.4GHz / 5GHz を取得します。</summary>
        public IList<WirelessModuleInfo> HalList_24 { get; private set; }
        /// <summary>
        /// 5GHz counterpart of HalList_24; the summary above covers both.
        /// </summary>
        public IList<WirelessModuleInfo> HalList_5 { get; private set; }

        /// <summary>取得した 無線LAN(VAP AP / VAP STA) 情報の一覧 2.4GHz / 5GHz を取得します。</summary>
        public IList<WirelessLanInfo> VapApList_24 { get; private set; }
        /// <summary>
        /// This and the next two share the summary above VapApList_24: the AP and STA lists for
        /// each band.
        /// </summary>
        public IList<WirelessLanInfo> VapApList_5 { get; private set; }
        public IList<WirelessLanInfo> VapStaList_24 { get; private set; }
        public IList<WirelessLanInfo> VapStaList_5 { get; private set; }

        /// <summary>
        /// WDSDeviceHitory クラスのインスタンスを生成します。
        /// </summary>
        public WDSDeviceHistoryGroup(Device device,
            List<DeviceInfo> deviceInfoList,
            IList<LanderexTagNetMeshAmcRoot> rootAPInfoList,
            IList<LanderexTagNetMeshAmcConnection> connectList24,
            IList<LanderexTagNetMeshAmcConnection> connectList5,
            IList<LanderexTagNetMeshAmcChildren> childList24,
            IList<LanderexTagNetMeshAmcChildren> childList5,
            List<List<WirelessLanInfo>> othersVapList,
            IList<WirelessModuleInfo> halList24,
            IList<WirelessModuleInfo> halList5,
            IList<WirelessLanInfo> vapApList24,
            IList<WirelessLanInfo> vapApList5,
            IList<WirelessLanInfo> vapStaList24,
            IList<WirelessLanInfo> vapStaList5) : base(device, deviceInfoList)
        {
            // Stored as given with no null or count checks; the two connection lists, the two
            // children lists, the two module lists and the four VAP lists each share a type, so a
            // swapped argument compiles and lands in the wrong band or role.
            this.HalList_24 = halList24;
            this.HalList_5 = halList5;
            this.VapApList_24 = vapApList24;
            this.VapApList_5 = vapApList5;
            this.VapStaList_24 = vapStaList24;
            this.VapStaList_5 = vapStaList5;
            this.RootAPInfoList = rootAPInfoList;
            this.ConnectionList_24 = connectList24;
            this.ConnectionList_5 = connectList5;
            this.ChildrenList_24 = childList24;
            this.ChildrenList_5 = childList5;
            this.OthersVapList = othersVapList;
        }
    }
}
