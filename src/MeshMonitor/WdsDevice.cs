/*
 * Models a device in a WDS mesh. Per band (2.4G and 5G) it holds the virtual AP and station
 * interface records, the wireless module record and the AMC mesh connection and children records,
 * plus the mesh info and root AP records, and raises change notifications through the base
 * Device's OnPropertyChanged. Assigning an AP or station record also rewrites that interface's
 * byte TagsIfIndex and its colon-separated hex MAC string, so callers set the record rather than
 * those derived values. Assigning a wireless module record copies its HAL TagsIfIndex.
 * isMeshDisabled is computed from the four derived MAC strings.
 */
using Garlatix.Landerex;
using Garlatix.Landerex.ServiceController;
using System.Collections.Generic;
using System.Linq;

namespace Garlatix.MeshMonitor
{
    public class WdsDevice : Device
    {
        #region フィールド変数
        /// <summary>
        /// Writing these VAP fields directly skips the property setters, which leaves the derived
        /// TagsIfIndex and MAC string values stale.
        /// </summary>
        LanderexTagIfVapInfo _apInfo_24 = null;
        LanderexTagIfVapInfo _apInfo_5 = null;
        LanderexTagIfVapInfo _staInfo_24 = null;
        LanderexTagIfVapInfo _staInfo_5 = null;
        WirelessModuleInfo _wlanModuleInfo_24 = null;
        WirelessModuleInfo _wlanModuleInfo_5 = null;
        /// <summary>
        /// The MAC strings stay null until the matching record setter first runs. After that they
        /// hold "" for a null record, or the colon-joined hex bytes.
        /// </summary>
        string _vapAp24Address = null;
        string _vapAp5Address = null;
        string _vapSta24Address = null;
        string _vapSta5Address = null;
        /// <summary>
        /// Backs both AmcMeshInfo and the overridden MeshID.
        /// </summary>
        LanderexTagNetMeshAmcInfo _amcMeshInfo = null;
        LanderexTagNetMeshAmcConnection _amcMeshConnect_24 = null;
        LanderexTagNetMeshAmcConnection _amcMeshConnect_5 = null;
        LanderexTagNetMeshAmcChildren _amcMeshChildren_24 = null;
        LanderexTagNetMeshAmcChildren _amcMeshChildren_5 = null;
        LanderexTagNetMeshAmcRoot _rootAPInfo = null;
        #endregion

        #region プロパティ
        public override string MeshID
        {
            get {
                // The null-conditional access makes MeshID null while no AMC mesh info is
                // assigned.
                return _amcMeshInfo?.MeshId; }
        }

        /// <summary>
        /// AMC 子機情報
        /// </summary>
        public LanderexTagNetMeshAmcConnection AMCMeshConnect_24
        {
            get { return _amcMeshConnect_24; }
            set
            {
                _amcMeshConnect_24 = value;
                OnPropertyChanged("AMCMeshConnect_24");
            }
        }

        /// <summary>
        /// AMC 子機情報
        /// </summary>
        public LanderexTagNetMeshAmcConnection AMCMeshConnect_5
        {
            get { return _amcMeshConnect_5; }
            set
            {
                _amcMeshConnect_5 = value;
                OnPropertyChanged("AMCMeshConnect_5");
            }
        }

        /// <summary>
        /// WDSのAP情報
        /// [2.4G]
        /// </summary>
        public LanderexTagIfVapInfo APInfo_24
        {
            get { return _apInfo_24; }
            set
            {
                // This notification fires on every assignment, even a repeat of the same record,
                // while the address setter below notifies only when the string differs.
                _apInfo_24 = value;
                // A null record resets the index to 0 and the address to "". Otherwise each
                // EthernetAddress byte becomes two uppercase hex digits joined by colons, so bytes
                // 0x0A, 0x1B, 0xFF give "0A:1B:FF".
                OnPropertyChanged("APInfo_24");

                //2.4GのAPのTagsIfIndexを取得する(AMCのWDS情報取得のため)
                VapAp24TagsIfIndex = (_apInfo_24 == null) ?
                    (byte)0 : _apInfo_24.TagsId.TagsIfIndex;

                //2.4GのVAPのMACアドレスを取得する
                VapAp24Address =
                (_apInfo_24 == null) ? "" : string.Join(":", _apInfo_24.EthernetAddress.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// WDSのAP情報
        /// [5G]
        /// </summary>
        public LanderexTagIfVapInfo APInfo_5
        {
            get { return _apInfo_5; }
            set
            {
                // Same derivation as APInfo_24, here for the 5G AP index and address.
                _apInfo_5 = value;
                OnPropertyChanged("APInfo_5");

                //5GのAPのTagsIfIndexを取得する(AMCのWDS情報取得のため)
                VapAp5TagsIfIndex = (_apInfo_5 == null) ?
                    (byte)0 : _apInfo_5.TagsId.TagsIfIndex;

                //5GのVAPのMACアドレスを取得する
                VapAp5Address =
                    (_apInfo_5 == null) ? "" : string.Join(":", _apInfo_5.EthernetAddress.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// WDSのSTA情報
        /// [2.4G]
        /// </summary>
        public LanderexTagIfVapInfo StationInfo_24
        {
            get { return _staInfo_24; }
            set
            { 
                // Same derivation as APInfo_24, here for the 2.4G station index and address.
                _staInfo_24 = value;
                OnPropertyChanged("StationInfo_24");

                //2.4GのSTAのTagsIfIndexを取得する(AMCのWDS情報取得のため)
                VapSta24TagsIfIndex = (_staInfo_24 == null) ?
                    (byte)0 : _staInfo_24.TagsId.TagsIfIndex;

                //2.4GのVAPのMACアドレスを取得する
                VapSta24Address
                    = (_staInfo_24 == null) ? "" : string.Join(":", this._staInfo_24.EthernetAddress.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// WDSのSTA情報
        /// [5G]
        /// </summary>
        public LanderexTagIfVapInfo StationInfo_5
        {
            get { return _staInfo_5; }
            set
            {
                // Same derivation as APInfo_24, here for the 5G station index and address.
                _staInfo_5 = value;
                OnPropertyChanged("StationInfo_5");

                // 5GのSTAのTagsIfIndexを取得する(AMCのWDS情報取得のため)
                VapSta5TagsIfIndex = (_staInfo_5 == null) ?
                    (byte)0 : _staInfo_5.TagsId.TagsIfIndex;

                // 5GのVAPのMACアドレスを取得する
                VapSta5Address =
                    (_staInfo_5 == null) ? "" : string.Join(":", this._staInfo_5.EthernetAddress.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// AMCのMESH子機情報
        /// </summary>
        public LanderexTagNetMeshAmcChildren AmcMeshChildren_24
        {
            // This is a plain store plus notification, and no derived value depends on the
            // children records.
            get { return _amcMeshChildren_24; }
            set
            {
                _amcMeshChildren_24 = value;
                OnPropertyChanged("AmcMeshChildren_24");
            }
        }

        /// <summary>
        /// AMCのMESH子機情報
        /// </summary>
        public LanderexTagNetMeshAmcChildren AmcMeshChildren_5
        {
            get { return _amcMeshChildren_5; }
            set
            {
                _amcMeshChildren_5 = value;
                OnPropertyChanged("AmcMeshChildren_5");
            }
        }

        /// <summary>
        /// 2.4GのWLAN無線モジュール情報
        /// </summary>
        public WirelessModuleInfo WlanModuleInfo_24
        {
            get { return _wlanModuleInfo_24; }
            set
            {
                // Assigning the same object again does nothing, and this setter raises no change
                // notification at all.
                if (_wlanModuleInfo_24 != value)
                {
                    _wlanModuleInfo_24 = value;
                    // A null module leaves HAL24TagsIfIndex at its previous value rather than
                    // resetting it.
                    if (_wlanModuleInfo_24 != null)
                    {
                        // 2.4GのHALインデックス
                        HAL24TagsIfIndex = _wlanModuleInfo_24.HalInfo.TagsId.TagsIfIndex;
                    }
                }
            }
        }

        /// <summary>
        /// 5GのWLAN無線モジュール情報
        /// </summary>
        public WirelessModuleInfo WlanModuleInfo_5
        {
            get { return _wlanModuleInfo_5; }
            set
            {
                // Same behaviour as WlanModuleInfo_24, for the 5G HAL index.
                if (_wlanModuleInfo_5 != value)
                {
                    _wlanModuleInfo_5 = value;
                    if (_wlanModuleInfo_5 != null)
                    {
                        // 5GのHALインデックス
                        HAL5TagsIfIndex = _wlanModuleInfo_5.HalInfo.TagsId.TagsIfIndex;
                    }
                }
            }
        }

        /// <summary>
        /// 2.4G VAPのMACアドレス
        /// </summary>
        public string VapAp24Address
        {
            get { return _vapAp24Address; }
            set
            {
                // String equality suppresses notifications for equal values. Null and "" still
                // differ, so the first change from null to "" does notify.
                if (_vapAp24Address != value)
                {
                    _vapAp24Address = value;
                    OnPropertyChanged(nameof(VapAp24Address));
                }
            }
        }

        /// <summary>
        /// 5G VAPのMACアドレス
        /// </summary>
        public string VapAp5Address
        {
            get { return _vapAp5Address; }
            set
            {
                if (_vapAp5Address != value)
                {
                    _vapAp5Address = value;
                    OnPropertyChanged(nameof(VapAp5Address));
                }
            }
        }

        /// <summary>
        /// 2.4G VAPのMACアドレス
        /// </summary>
        public string VapSta24Address
        {
            get { return _vapSta24Address; }
            set
            {
                if (_vapSta24Address != value)
                {
                    _vapSta24Address = value;
                    OnPropertyChanged(nameof(VapSta24Address));
                }
            }
        }

        /// <summary>
        /// 5G VAPのMACアドレス
        /// </summary>
        public string VapSta5Address
        {
            get { return _vapSta5Address; }
            set
            {
                if (_vapSta5Address != value)
                {
                    _vapSta5Address = value;
                    OnPropertyChanged(nameof(VapSta5Address));
                }
            }
        }

        /// <summary>
        /// AMCのMESH情報
        /// </summary>
        public LanderexTagNetMeshAmcInfo AmcMeshInfo
        {
            get { return _amcMeshInfo; }
            set
            {
                // The notification is raised under MeshID, not AmcMeshInfo, since MeshID is read
                // from this field.
                if (_amcMeshInfo != value)
                {
                    _amcMeshInfo = value;
                    OnPropertyChanged(nameof(MeshID));
                }
            }
        }

        /// <summary>
        /// AMCのMESHルートAP情報
        /// </summary>
        public LanderexTagNetMeshAmcRoot RootAPInfo
        {
            get { return _rootAPInfo; }
            set
            {
                if (_rootAPInfo != value)
                {
                    _rootAPInfo = value;
                    OnPropertyChanged(nameof(RootAPInfo));
                }
            }
        }

        public bool isMeshDisabled 
        {   get
            {
                // This is true only when all four VAP MAC strings are null or empty. Any assigned
                // AP or station record with at least one EthernetAddress byte, on either band,
                // makes it false.
                return 
                    string.IsNullOrEmpty(VapAp24Address)&&
                    string.IsNullOrEmpty(VapAp5Address)&&
                    string.IsNullOrEmpty(VapSta24Address)&&
                    string.IsNullOrEmpty(VapSta5Address);
            } 
        }
        #endregion

        #region プロパティ(TagsIfIndex)
        /// <summary>
        /// The VAP indexes are written by the AP and station setters and the HAL indexes by the
        /// module setters. They default to 0 and raise no change notifications.
        /// </summary>
        public byte HAL24TagsIfIndex { get; set; }
        public byte HAL5TagsIfIndex { get; set; }
        public byte VapAp24TagsIfIndex { get; set; }
        public byte VapAp5TagsIfIndex { get; set; }
        public byte VapSta24TagsIfIndex { get; set; }
        public byte VapSta5TagsIfIndex { get; set; }
        /// <summary>
        /// Starts as an empty list after construction.
        /// </summary>
        public List<byte> OthersIfIndexList { get; set; }
        #endregion

        /// <summary>
        /// Assigning null through StationInfo_24 and StationInfo_5 runs their setters, so both
        /// station addresses start as "" and their indexes as 0, with notifications raised. The AP
        /// addresses stay null until APInfo_24 or APInfo_5 is set.
        /// </summary>
        public WdsDevice(string ethAddr) : base(ethAddr)
        {
            StationInfo_24 = null;
            StationInfo_5 = null;
            OthersIfIndexList = new List<byte>();
        }
    }
}
