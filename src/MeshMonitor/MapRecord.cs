using System;
using System.Linq;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// MapDataManager が保存するマップの一行 (マップのレイアウト履歴)
    /// </summary>
    public class MapRecord
    {
        private const string MeshKind = "Mesh";
        private const string AmcKind = "Amc";

        public int MapId { get; set; }
        public string MapName { get; set; }

        /// <summary>
        /// 画像ファイルのパス (画像を保存するときに読む)
        /// </summary>
        public string MapFilePath { get; set; }

        public long MapImageId { get; set; }

        /// <summary>
        /// 配置された機器の一覧。One line per node, sorted by Ethernet address, of tab-separated
        /// address, kind (Mesh or Amc), X, Y and host name; never null, and the same nodes always
        /// give the same text.
        /// </summary>
        public string DevicesString { get; set; } = "";

        /// <summary>
        /// 保存時刻 (ローカル時刻)
        /// </summary>
        public DateTime ModifiedTime { get; set; }

        public static MapRecord CreateRecord(MapInfo map)
        {
            return new MapRecord
            {
                MapId = map.MapId,
                MapName = map.Name,
                MapFilePath = map.FilePath,
                MapImageId = map.MapImageId,
                DevicesString = string.Join("\n", map.NodeList
                    .OrderBy(node => node.EthernetAddress, StringComparer.Ordinal)
                    .Select(node => string.Join("\t", node.EthernetAddress, node.IsAmcMeshDevice ? AmcKind : MeshKind,
                        node.PosX, node.PosY, node.Name ?? ""))),
            };
        }

        /// <summary>
        /// The map as this row holds it, its nodes on devices of their own (not DataManager's);
        /// it has no file path: its image is MapDataManager.LoadMapImage(MapImageId).
        /// </summary>
        public MapInfo CreateMapInfo()
        {
            var map = new MapInfo(MapName, null)
            {
                MapId = MapId,
                MapImageId = MapImageId,
            };
            foreach (var line in DevicesString.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = line.Split('\t');
                Device device = (fields[1] == AmcKind) ? (Device)new WdsDevice(fields[0]) : new MeshDevice(fields[0]);
                device.HostName = (fields[4].Length > 0) ? fields[4] : null;
                map.AddNode(new Node(device)
                {
                    Parent = MapName,
                    PosX = int.Parse(fields[2]),
                    PosY = int.Parse(fields[3]),
                });
            }
            return map;
        }
    }
}
