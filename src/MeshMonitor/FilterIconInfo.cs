using System.Windows;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 二つのノード間のルートフィルタ記号
    /// </summary>
    public class FilterIconInfo : ViewModel
    {
        private bool _isFiltered;

        public Node SourceNode { get; private set; }
        public Node TargetNode { get; private set; }

        public string SourceDeviceAddress
        {
            get { return SourceNode.EthernetAddress; }
        }

        public string TargetDeviceAddress
        {
            get { return TargetNode.EthernetAddress; }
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
