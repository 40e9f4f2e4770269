using System.Collections.ObjectModel;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// フロアマップ
    /// </summary>
    public class MapInfo : ViewModel
    {
        private string _name;
        private string _filePath;
        private bool _isExpanded;
        private bool _isSelectedMap;

        /// <summary>
        /// マップ名 (一意)
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value); }
        }

        /// <summary>
        /// マップ画像のファイルパス
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { SetValue(ref _filePath, value); }
        }

        /// <summary>
        /// マップID (履歴テーブル名と画像ファイル名に使う)
        /// </summary>
        public int MapId { get; set; }

        /// <summary>
        /// 履歴に保存したマップ画像のID
        /// </summary>
        public long MapImageId { get; set; }

        /// <summary>
        /// 表示倍率 (1.0 = 100%)
        /// </summary>
        public double Scale { get; set; } = 1.0;

        public ObservableCollection<Node> NodeList { get; } = new ObservableCollection<Node>();

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetValue(ref _isExpanded, value); }
        }

        /// <summary>
        /// 表示中のマップか
        /// </summary>
        public bool IsSelected_Map
        {
            get { return _isSelectedMap; }
            set { SetValue(ref _isSelectedMap, value); }
        }

        public MapInfo(string name, string filePath)
        {
            _name = name;
            _filePath = filePath;
        }

        public void AddNode(Node node)
        {
            NodeList.Add(node);
        }

        public bool RemoveNode(Node node)
        {
            return NodeList.Remove(node);
        }

        /// <summary>
        /// Selects exactly this node of the map; null clears the selection.
        /// </summary>
        public void SetSelectedNode(Node node)
        {
            foreach (var item in NodeList)
            {
                item.IsSelected = item.Equals(node);
            }
        }

        /// <summary>
        /// Marks exactly this node of the map as the endpoint; null clears it.
        /// </summary>
        public void SetEndpointNode(Node node)
        {
            foreach (var item in NodeList)
            {
                item.IsEndpoint = item.Equals(node);
            }
        }
    }
}
