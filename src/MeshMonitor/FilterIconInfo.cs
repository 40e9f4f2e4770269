/*
 * Positions a filter symbol at the midpoint of the line between two nodes' icons and tracks
 * whether that link is filtered. Also defines the routed event arguments that carry the two device
 * addresses of a filter change request, and the ordered steps of a filter job.
 */
using System.Windows;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 二つのノード間のルートフィルタ記号
    /// </summary>
    public class FilterIconInfo : ViewModel
    {
        /// <summary>
        /// 記号の大きさ (FilterIcon)
        /// </summary>
        public static readonly Size IconSize = new Size(20, 20);

        private bool _isFiltered;

        public Node SourceNode { get; private set; }
        public Node TargetNode { get; private set; }

        public string SourceDeviceAddress
        {
            // Read from the node on each access, not copied at construction.
            get { return SourceNode.EthernetAddress; }
        }

        public string TargetDeviceAddress
        {
            get { return TargetNode.EthernetAddress; }
        }

        /// <summary>
        /// 要素の配置位置(左端): 二つのアイコンを結ぶ線の中点に記号の中心を置く
        /// </summary>
        public double Left
        {
            // Example: PosX values 101 and 300 give 200.5; adding ImagePoint.X moves this to the
            // icon centre, and subtracting 10 (half of IconSize.Width) centres the symbol there.
            get { return (SourceNode.PosX + TargetNode.PosX) / 2.0 + DeviceImage.ImagePoint.X - IconSize.Width / 2; }
        }

        /// <summary>
        /// 要素の配置位置(上端)
        /// </summary>
        public double Top
        {
            // Same rule as Left, using PosY, ImagePoint.Y and half of IconSize.Height.
            get { return (SourceNode.PosY + TargetNode.PosY) / 2.0 + DeviceImage.ImagePoint.Y - IconSize.Height / 2; }
        }

        /// <summary>
        /// 枝切りされているか
        /// </summary>
        public bool IsFiltered
        {
            get { return _isFiltered; }
            set { SetValue(ref _isFiltered, value); }
        }

        public FilterIconInfo(Node sourceNode, Node targetNode)
        {
            SourceNode = sourceNode;
            TargetNode = targetNode;
        }
    }

    /// <summary>
    /// フィルタ変更要求 (二つの機器の EthernetAddress)
    /// </summary>
    public class FilterChangeRequestEventArgs : RoutedEventArgs
    {
        public string SourceAddress { get; private set; }
        public string TargetAddress { get; private set; }

        /// <summary>
        /// The base RoutedEventArgs constructor is used, so the routed event must be assigned
        /// before the args are raised.
        /// </summary>
        public FilterChangeRequestEventArgs(string sourceAddress, string targetAddress)
        {
            SourceAddress = sourceAddress;
            TargetAddress = targetAddress;
        }
    }

    /// <summary>
    /// フィルタ設定の進行状態 (この順に進む)
    /// </summary>
    public enum FilterJobStatus
    {
        None,
        Connected,
        TrySetFilter,
        WaitReboot,
        TryReboot,
        Complete,
    }
}
