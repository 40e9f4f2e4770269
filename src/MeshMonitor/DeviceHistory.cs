/*
 * Holds one snapshot of a device's state as read-only objects: a base pairing a device with its
 * DeviceInfo, a MESH variant adding a connection, a route, MESH and ordinary wireless LAN records
 * and a module record, and a WDS variant adding per-band (2.4GHz and 5GHz) module, connection,
 * child and VAP records plus a list of other-root wireless LAN records. Every property has a
 * private setter and is set once by its constructor, so an instance does not change after
 * creation. The one computed member, WDS IsDisabled, compares the VAP timestamps with the module
 * update time.
 */
using System;
using System.Collections.Generic;
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;

namespace Garlatix.MeshMonitor
{
    /// <summary>DeviceHisoryの詳細情報を保持します。</summary>
    public class DeviceHistory
    {
        /// <summary>対象デバイスを取得または設定します。</summary>
        public Device Device { get; private set; }

        /// <summary>取得した DeviceInfo を取得または設定します。</summary>
        public DeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// DeviceHistory クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="device">対象のデバイスを取得または設定します。</param>
        public DeviceHistory(Device device, DeviceInfo deviceInfo)
        {
            // Stored as given, with no null checks; the MESH and WDS constructors pass their first
            // two arguments through here.
            this.Device = device;
            this.DeviceInfo = deviceInfo;
        }
    }

    /// <summary>DeviceHisoryの詳細情報を保持します。(MESH)</summary>
    public class MeshDeviceHistory : DeviceHistory
    {
        /// <summary>取得した コネクション を取得または設定します。</summary>
        public LanderexTagNetMeshConnect Connect { get; private set; }

        /// <summary>取得した ルート を取得または設定します。</summary>
        public LanderexTagNetMeshRoute Route { get; private set; }

        /// <summary>取得した MESH無線LAN情報 を取得または設定します。</summary>
        public WirelessLanInfo Mesh { get; private set; }

        /// <summary>取得した 無線LAN情報 を取得または設定します。</summary>
        public WirelessLanInfo Wlan { get; private set; }

        /// <summary>取得した 無線モジュール情報 を取得または設定します。</summary>
        public WirelessModuleInfo Hal { get; private set; }

        /// <summary>
        /// MeshDeviceHistory クラスのインスタンスを生成します。
        /// </summary>
        public MeshDeviceHistory(Device device, DeviceInfo deviceInfo, LanderexTagNetMeshConnect connection, LanderexTagNetMeshRoute route, WirelessLanInfo mesh, WirelessLanInfo wlan, WirelessModuleInfo hal)
            : base(device, deviceInfo)
        {
            this.Connect = connection;
            this.Route = route;
            // Mesh and Wlan take the same type, so swapping the mesh and wlan arguments at a call
            // site compiles without error.
            this.Mesh = mesh;
            this.Wlan = wlan;
            this.Hal = hal;
        }
    }

    /// <summary>DeviceHisoryの詳細情報を保持します。(WDS)</summary>
    public class WDSDeviceHistory : DeviceHistory
    {
        /// <summary>取得した 無線モジュール情報 2.4GHz を取得または設定します。</summary>
        public WirelessModuleInfo WirelessModuleInfo24 { get; private set; }

        /// <summary>取得した 無線モジュール情報 5GHz を取得または設定します。</summary>
        public WirelessModuleInfo WirelessModuleInfo5 { get; private set; }
        /// <summary>取得した ルート AP 情報 を取得または設定します。</summary>
        public LanderexTagNetMeshAmcRoot RootAPInfo { get; private set; }

        /// <summary>取得した コネクション 情報 2.4GHz を取得または設定します。</summary>
        public LanderexTagNetMeshAmcConnection Connection24 { get; private set; }

        /// <summary>取得した コネクション 情報 5GHz を取得または設定します。</summary>
        public LanderexTagNetMeshAmcConnection Connection5 { get; private set; }

        /// <summary>取得した 子情報 を取得または設定します。</summary>
        public LanderexTagNetMeshAmcChildren Children24 { get; private set; }

        /// <summary>取得した 子情報 を取得または設定します。</summary>
        public LanderexTagNetMeshAmcChildren Children5 { get; private set; }

        /// <summary>取得した ルート AP　の 無線LAN(VAP AP) 情報 2.4GHz を取得または設定します。</summary>
        public WirelessLanInfo VapAp24 { get; private set; }

        /// <summary>取得した ルート AP　の 無線LAN(VAP AP) 情報 5GHz を取得または設定します。</summary>
        public WirelessLanInfo VapAp5 { get; private set; }

        /// <summary>取得した 子機情報　無線LAN(VAP STA) 情報 を取得または設定します。</summary>
        public WirelessLanInfo VapSta24 { get; private set; }

        /// <summary>取得した 子機情報　無線LAN(VAP STA) 情報 を取得または設定します。</summary>
        public WirelessLanInfo VapSta5 { get; private set; }

        /// <summary>取得した 他ルート情報　無情LAN(WAP AP) 情報 を取得または設定します。</summary>
        public List<WirelessLanInfo> OthersWlanInfoList { get; private set; }

        /// <summary>廃止済かどうか</summary>
        public bool IsDisabled
        {
            get
            {
                // With no module record on either band there is no reference time, so the device
                // counts as disabled.
                if (this.WirelessModuleInfo24 == null && this.WirelessModuleInfo5 == null)
                {
                    return true;
                }
                // The 5GHz record is preferred whenever it exists, even if its LastUpdate is empty
                // while the 2.4GHz one has a value; an empty reference time matches no VAP time
                // below, because DateTime.CompareTo ranks any value above a null argument.
                DateTime? wirelessModuleUpdateTime = (WirelessModuleInfo5 != null) ? this.WirelessModuleInfo5.LastUpdate : this.WirelessModuleInfo24.LastUpdate;

                // A VAP counts as current only when its GetTime equals the reference time exactly,
                // to the tick; a missing VAP or one without a time never matches. Example: module
                // LastUpdate 10:00:00 and VapSta24 time 10:00:00 give a match.
                bool vapAp24Matches = (VapAp24 != null && VapAp24.GetTime.HasValue) ? VapAp24.GetTime.Value.CompareTo(wirelessModuleUpdateTime) == 0 : false;
                bool vapAp5Matches = (VapAp5 != null && VapAp5.GetTime.HasValue) ? VapAp5.GetTime.Value.CompareTo(wirelessModuleUpdateTime) == 0 : false;
                bool vapSta24Matches = (VapSta24 != null && VapSta24.GetTime.HasValue) ? VapSta24.GetTime.Value.CompareTo(wirelessModuleUpdateTime) == 0 : false;
                bool vapSta5Matches = (VapSta5 != null && VapSta5.GetTime.HasValue) ? VapSta5.GetTime.Value.CompareTo(wirelessModuleUpdateTime) == 0 : false;

                // Disabled means none of the four VAP records was taken at the module's update
                // time: with the example above IsDisabled is false, and if all four times were
                // 09:59:59 it would be true.
                return !(vapAp24Matches || vapAp5Matches || vapSta24Matches || vapSta5Matches);
            }

        }
        /// <summary>
        /// WDSDeviceHistory クラスのインスタンスを生成します。
        /// </summary>
        public WDSDeviceHistory(Device device, DeviceInfo deviceInfo, LanderexTagNetMeshAmcRoot rootAPInfo, LanderexTagNetMeshAmcConnection connection24, LanderexTagNetMeshAmcConnection connection5, LanderexTagNetMeshAmcChildren children24, LanderexTagNetMeshAmcChildren children5, List<WirelessLanInfo> othersList,
            WirelessModuleInfo wirelessModuleInfo24, WirelessModuleInfo wirelessModuleInfo5, WirelessLanInfo vapAp24, WirelessLanInfo vapAp5, WirelessLanInfo vapSta24, WirelessLanInfo vapSta5)
            : base(device, deviceInfo)
        {
            // All fourteen constructor values are stored as given; the two module and four VAP
            // values may be null, which IsDisabled handles, and the others list is kept by
            // reference, not copied.
            this.WirelessModuleInfo24 = wirelessModuleInfo24;
            this.WirelessModuleInfo5 = wirelessModuleInfo5;
            this.VapAp24 = vapAp24;
            this.VapAp5 = vapAp5;
            this.VapSta24 = vapSta24;
            this.VapSta5 = vapSta5;
            this.RootAPInfo = rootAPInfo;
            this.Connection24 = connection24;
            this.Connection5 = connection5;
            this.Children24 = children24;
            this.Children5 = children5;
            this.OthersWlanInfoList = othersList;
        }
    }
}
