/*
 * Places a shared Device on a floor map, passing the device's address, name, status and type
 * through unchanged and adding state that belongs to this placement: selection, end-point flag,
 * parent map name and icon position. The constructor subscribes to the device's PropertyChanged
 * and re-raises the relevant changes under the node's own property names, so bindings to the node
 * follow the device. Equality and hashing go by Ethernet address, so nodes holding the same device
 * compare equal.
 */
using System.ComponentModel;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// フロアマップに配置された機器
    /// </summary>
    public class Node : ViewModel
    {
        private bool _isSelected;
        private bool _isEndpoint;
        private int _posX;
        private int _posY;

        /// <summary>
        /// 配置されている機器 (同じ MAC の機器は一つのインスタンスを共有する)
        /// </summary>
        public Device Device { get; private set; }

        public DeviceStatus DeviceStatus
        {
            get { return Device.DeviceStatus; }
        }

        public string EthernetAddress
        {
            get { return Device.EthernetAddress; }
        }

        /// <summary>
        /// メッシュ機器の WLAN アドレス (WDS 機器は null)
        /// </summary>
        public string WlanEthernetAddress
        {
            // The as-cast yields null for any device that is not a MeshDevice, so the result is
            // null rather than an exception.
            get { return (Device as MeshDevice)?.WlanAddress; }
        }

        /// <summary>
        /// 表示名 (機器のホスト名)
        /// </summary>
        public string Name
        {
            get { return Device.HostName; }
        }

        public DeviceModeType Type
        {
            get { return Device.Type; }
        }

        public bool IsMeshDevice
        {
            get { return Device is MeshDevice; }
        }

        public bool IsAmcMeshDevice
        {
            get { return Device is WdsDevice; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetValue(ref _isSelected, value); }
        }

        public bool IsEndpoint
        {
            get { return _isEndpoint; }
            set { SetValue(ref _isEndpoint, value); }
        }

        /// <summary>
        /// 配置先のマップ名
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// アイコン左上の位置 (現在の縮尺でのキャンバス座標)
        /// </summary>
        public int PosX
        {
            get { return _posX; }
            set { SetValue(ref _posX, value); }
        }

        public int PosY
        {
            get { return _posY; }
            set { SetValue(ref _posY, value); }
        }

        public Node(Device device)
        {
            Device = device;
            // The node shows its device, so the device's changes are announced under the node's
            // names too.
            Device.PropertyChanged += OnDevicePropertyChanged;
        }

        /// <summary>
        /// Forwards only four device properties. HostName becomes Name and WlanAddress becomes
        /// WlanEthernetAddress, while DeviceStatus and Type already share their names with node
        /// properties and pass through as they are. Any other device change raises nothing on the
        /// node.
        /// </summary>
        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HostName":
                    OnPropertyChanged(nameof(Name));
                    break;
                case "DeviceStatus":
                case "Type":
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "WlanAddress":
                    OnPropertyChanged(nameof(WlanEthernetAddress));
                    break;
            }
        }

        /// <summary>
        /// 同じ機器 (EthernetAddress) か
        /// </summary>
        public bool CompareEthernetAddr(Node other)
        {
            // The comparison is case-sensitive and culture-aware. Two nodes whose addresses are
            // both null count as the same device, because string.Compare treats two nulls as
            // equal.
            return other != null && string.Compare(EthernetAddress, other.EthernetAddress) == 0;
        }

        /// <summary>
        /// A node equals another node of the same device, by EthernetAddress.
        /// </summary>
        public override bool Equals(object obj)
        {
            return CompareEthernetAddr(obj as Node);
        }

        public override int GetHashCode()
        {
            // Hashes the same address that Equals compares, so nodes that are equal also get equal
            // hash codes, as hash-based collections require.
            return EthernetAddress.GetHashCode();
        }
    }
}
