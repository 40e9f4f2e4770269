/*
 * View-model nodes for two trees of AMC mesh links. A parent-AP node holds one node per band, and
 * each band holds detail rows. A per-band node of children holds one node per child device, and
 * each child holds its own detail rows. Only HostName raises change notices, through
 * ViewModel.SetValue, so a name can arrive after the node is built. Each List is a get-only
 * property whose one instance is filled in place.
 */
using System.Collections.Generic;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 中継機の親 AP (接続先)
    /// </summary>
    public class AmcMeshConnectInfo_Level1 : ViewModel
    {
        string _hostName;
        public string HostName
        {
            get { return _hostName; }
            set { SetValue(ref _hostName, value, nameof(HostName)); }
        }

        /// <summary>
        /// Address24, Address5 and IsExpand are plain properties; setting them after a view has
        /// read them raises no change notice.
        /// </summary>
        public string Address24 { get; set; }
        public string Address5 { get; set; }
        public bool IsExpand { get; set; }

        /// <summary>
        /// 帯域ごとの接続
        /// </summary>
        public List<AmcMeshConnectInfo_Level2> List { get; } = new List<AmcMeshConnectInfo_Level2>();

        public AmcMeshConnectInfo_Level1(string hostName)
        {
            HostName = hostName;
        }
    }

    /// <summary>
    /// 親 AP との一つの帯域の接続
    /// </summary>
    public class AmcMeshConnectInfo_Level2 : ViewModel
    {
        public AmcMeshBandType BandType { get; private set; }
        public bool IsExpand { get; set; }
        public List<DeviceInfoDetailItem> List { get; } = new List<DeviceInfoDetailItem>();

        public AmcMeshConnectInfo_Level2(AmcMeshBandType bandType)
        {
            BandType = bandType;
        }
    }

    /// <summary>
    /// 一つの帯域の子機
    /// </summary>
    public class AmcMeshChildrenInfo_Level1 : ViewModel
    {
        public AmcMeshBandType BandType { get; private set; }
        public bool IsExpand { get; set; }
        public List<AmcMeshChildrenInfo_Level2> List { get; } = new List<AmcMeshChildrenInfo_Level2>();

        public AmcMeshChildrenInfo_Level1(AmcMeshBandType bandType)
        {
            BandType = bandType;
        }
    }

    /// <summary>
    /// 子機一台
    /// </summary>
    public class AmcMeshChildrenInfo_Level2 : ViewModel
    {
        /// <summary>
        /// The address is fixed at construction and identifies the child, while HostName may be set
        /// later and notifies.
        /// </summary>
        public string Address { get; private set; }

        string _hostName;
        public string HostName
        {
            get { return _hostName; }
            set { SetValue(ref _hostName, value, nameof(HostName)); }
        }

        public bool IsExpand { get; set; }
        public List<DeviceInfoDetailItem> List { get; } = new List<DeviceInfoDetailItem>();

        public AmcMeshChildrenInfo_Level2(string address)
        {
            Address = address;
        }
    }
}
