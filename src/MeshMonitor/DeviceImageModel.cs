/*
 * Wraps a Node for its map icon. Reads and writes of the position go straight to the node's PosX
 * and PosY. The icon is rebuilt from the node's type, status, selection and endpoint flags, with
 * optional overrides applied on top. The model listens to the node's PropertyChanged, turns
 * changes of those flags into an Icon notification, and copies a new node name into Name. The Node
 * setter moves that subscription from the old node to the new one, so only the current node is
 * listened to.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// DeviceImage の ViewModel。位置はノードの位置そのもの
    /// </summary>
    public class DeviceImageModel : ViewModel
    {
        private string _name;
        private Node _node;
        private DeviceModeType? _forceType;
        private bool? _forceAPMode;

        /// <summary>
        /// 表示名
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value); }
        }

        public Node Node
        {
            get { return _node; }
            set
            {
                if (_node != null)
                {
                    _node.PropertyChanged -= OnNodePropertyChanged;
                }
                SetValue(ref _node, value);
                if (_node != null)
                {
                    _node.PropertyChanged += OnNodePropertyChanged;
                }
            }
        }

        /// <summary>
        /// デバイスのタイプを強制的に設定 (null はノードのタイプ)
        /// </summary>
        public DeviceModeType? ForceType
        {
            get { return _forceType; }
            set
            {
                // Icon is derived from this override, so it is announced only when SetValue
                // reports a change.
                if (SetValue(ref _forceType, value))
                {
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }

        /// <summary>
        /// APモードを強制的に設定 (null は機器の設定)
        /// </summary>
        public bool? ForceAPMode
        {
            get { return _forceAPMode; }
            set
            {
                if (SetValue(ref _forceAPMode, value))
                {
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }

        /// <summary>
        /// 配置位置 (Node.PosX)
        /// </summary>
        public double CanvasX
        {
            get { return Node.PosX; }
            set
            {
                // The node holds whole numbers, so the cast drops the fraction. For example, 12.7
                // is stored as 12 and -3.9 as -3, and the getter then returns 12, not 12.7.
                Node.PosX = (int)value;
                OnPropertyChanged(nameof(CanvasX));
            }
        }

        /// <summary>
        /// 配置位置 (Node.PosY)
        /// </summary>
        public double CanvasY
        {
            get { return Node.PosY; }
            set
            {
                Node.PosY = (int)value;
                OnPropertyChanged(nameof(CanvasY));
            }
        }

        /// <summary>
        /// 表示するアイコンのファイル名 ("{モード}_{状態}.png"、選択中は "_Select"、
        /// エンドポイントは "_EndPoint" が付く)
        /// </summary>
        public string IconFileName
        {
            get
            {
                // Example: no ForceType, node type MeshPoint, ForceAPMode true, status DeviceLost,
                // not selected, endpoint set gives "MeshAccessPoint_Unknown_EndPoint.png".
                DeviceModeType type = ForceType ?? Node.Type;
                // The forced AP mode only switches between the two fixed mesh modes, as
                // Device.Type does with APMode.
                if (ForceAPMode.HasValue && (type == DeviceModeType.MeshPoint || type == DeviceModeType.MeshAccessPoint))
                {
                    type = ForceAPMode.Value ? DeviceModeType.MeshAccessPoint : DeviceModeType.MeshPoint;
                }
                // Selection takes precedence, so a selected endpoint gets only "_Select".
                string suffix = Node.IsSelected ? "_Select" : (Node.IsEndpoint ? "_EndPoint" : "");
                return $"{FloorListIconConverter.GetModeTypeName(type)}_{FloorListIconConverter.GetStatusName(Node.DeviceStatus)}{suffix}.png";
            }
        }

        /// <summary>
        /// 表示するアイコン
        /// </summary>
        public ImageSource Icon
        {
            // Every read builds a new bitmap from the current file name, so each Icon notification
            // makes bindings load the image again.
            get { return FloorListIconConverter.GetNodeIcon(IconFileName); }
        }

        public DeviceImageModel(Node node)
        {
            // Name is not copied here. It is filled only when the node raises a Name change or
            // when Name is set directly.
            _node = node;
            _node.PropertyChanged += OnNodePropertyChanged;
        }

        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property name, including the position ones, is ignored.
            switch (e.PropertyName)
            {
                case "Type":
                case "DeviceStatus":
                case "IsSelected":
                case "IsEndpoint":
                    OnPropertyChanged(nameof(Icon));
                    break;
                case "Name":
                    Name = _node.Name;
                    break;
            }
        }

        public Point GetPosition()
        {
            return new Point(CanvasX, CanvasY);
        }

        public void SetPosition(Point position)
        {
            // X is set before Y, so CanvasX and CanvasY are announced as two separate changes.
            CanvasX = position.X;
            CanvasY = position.Y;
        }

        /// <summary>
        /// すべての表示を更新する
        /// </summary>
        public void ReloadControls()
        {
            // An empty property name tells WPF bindings that every property of this object may
            // have changed.
            OnPropertyChanged("");
        }
    }
}
