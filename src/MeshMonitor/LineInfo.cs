using System.Collections.Generic;
using System.Windows.Media;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 線の種類
    /// </summary>
    public enum LineMode
    {
        /// <summary>
        /// 接続線
        /// </summary>
        Normal,
        /// <summary>
        /// ルートフィルタ中の接続線
        /// </summary>
        FilteringLine,
        /// <summary>
        /// 経路線
        /// </summary>
        TargetLine,
    }

    /// <summary>
    /// マップに描く二つのノード間の線。
    /// Brushes are built from LineColor only when a view reads them, so a line holds no
    /// PresentationCore value.
    /// </summary>
    public abstract class LineInfo
    {
        public Node SourceNode { get; private set; }
        public Node TargetNode { get; private set; }
        public LineMode Mode { get; set; }

        // Line ends are the icons' anchor points, read each time so they follow a drag.
        public double X1 { get { return SourceNode.PosX + DeviceImage.ImagePoint.X; } }
        public double Y1 { get { return SourceNode.PosY + DeviceImage.ImagePoint.Y; } }
        public double X2 { get { return TargetNode.PosX + DeviceImage.ImagePoint.X; } }
        public double Y2 { get { return TargetNode.PosY + DeviceImage.ImagePoint.Y; } }

        /// <summary>
        /// The line's colour: by metric and wireless mode for a mesh line, by RSSI for a WDS line.
        /// Not virtual, so that the line types load where PresentationCore is missing.
        /// </summary>
        public Brush Stroke
        {
            get
            {
                switch (this)
                {
                    case MeshLine mesh:
                        return LineColor.Instance.GetBrushForMesh(mesh.Metrics, mesh.WirelessMode);
                    case WDSLine wds:
                        return LineColor.Instance.GetBrushForWDS(wds.Rssi);
                    default:
                        return LineColor.BaseLineBrush;
                }
            }
        }

        /// <summary>
        /// Routes are drawn thicker than connections.
        /// </summary>
        public double StrokeThickness { get { return Mode == LineMode.TargetLine ? 5 : 3; } }

        public PenLineCap StrokeDashCap { get { return PenLineCap.Round; } }

        /// <summary>
        /// A filtered connection is dashed.
        /// </summary>
        public DoubleCollection StrokeDashArray
        {
            get { return Mode == LineMode.FilteringLine ? new DoubleCollection { 1, 2 } : new DoubleCollection(); }
        }

        public double Opacity { get { return 1.0; } }

        /// <summary>
        /// The white line under the coloured one, a little wider.
        /// </summary>
        public Brush BaseStroke { get { return LineColor.BaseLineBrush; } }

        public double BaseStrokeThickness { get { return StrokeThickness + 2; } }

        protected LineInfo(Node sourceNode, Node targetNode, LineMode mode)
        {
            SourceNode = sourceNode;
            TargetNode = targetNode;
            Mode = mode;
        }

        /// <summary>
        /// Same pair of nodes, in either direction.
        /// </summary>
        public bool CompareDevice(Node sourceNode, Node targetNode)
        {
            return (SourceNode.Equals(sourceNode) && TargetNode.Equals(targetNode)) ||
                (SourceNode.Equals(targetNode) && TargetNode.Equals(sourceNode));
        }

        public bool CompareDevice(LineInfo other)
        {
            return other != null && CompareDevice(other.SourceNode, other.TargetNode);
        }
    }

    /// <summary>
    /// メッシュ接続線 (経路線)
    /// </summary>
    public class MeshLine : LineInfo
    {
        /// <summary>
        /// メトリック (小さいほど良い。null や 0 は値なし)
        /// </summary>
        public uint? Metrics { get; set; }

        public DeviceWirelessMode WirelessMode { get; private set; }

        /// <summary>
        /// A live line, coloured by the wireless mode of the source device.
        /// </summary>
        public MeshLine(Node sourceNode, Node targetNode, uint? metrics, LineMode mode)
            : this(sourceNode, targetNode, metrics, (sourceNode.Device as MeshDevice)?.WirelessMode ?? DeviceWirelessMode.Unknown, mode)
        {
        }

        public MeshLine(Node sourceNode, Node targetNode, uint? metrics, DeviceWirelessMode wirelessMode, LineMode mode)
            : base(sourceNode, targetNode, mode)
        {
            Metrics = metrics;
            WirelessMode = wirelessMode;
        }

        /// <summary>
        /// This line's metric is higher (worse) than other's; a missing metric is never worse than
        /// a reading, and a tie is not worse.
        /// </summary>
        public bool IsWorse(MeshLine other)
        {
            return (Metrics ?? 0) > (other.Metrics ?? 0);
        }
    }

    /// <summary>
    /// WDS 接続線
    /// </summary>
    public class WDSLine : LineInfo
    {
        public sbyte? Rssi { get; private set; }

        public WDSLine(Node sourceNode, Node targetNode, sbyte? rssi)
            : base(sourceNode, targetNode, LineMode.Normal)
        {
            Rssi = rssi;
        }
    }

    /// <summary>
    /// マップに描く線の一式 (新しいインスタンスで再描画する)
    /// </summary>
    public class MapLines
    {
        public List<LineInfo> ConnectLines { get; private set; }
        public List<LineInfo> RouteLines { get; private set; }

        public MapLines(List<LineInfo> connectLines, List<LineInfo> routeLines)
        {
            ConnectLines = connectLines;
            RouteLines = routeLines;
        }
    }

    /// <summary>
    /// 描画した Line の Tag
    /// </summary>
    public class LineTag
    {
        public string SourceDeviceAddress { get; private set; }
        public string TargetDeviceAddress { get; private set; }

        /// <summary>
        /// 下地の白線か
        /// </summary>
        public bool IsBaseLine { get; private set; }

        public LineTag(string sourceDeviceAddress, string targetDeviceAddress, bool isBaseLine)
        {
            SourceDeviceAddress = sourceDeviceAddress;
            TargetDeviceAddress = targetDeviceAddress;
            IsBaseLine = isBaseLine;
        }
    }
}
