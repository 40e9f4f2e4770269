using System.Windows;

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
            set { SetValue(ref _node, value); }
        }

        /// <summary>
        /// デバイスのタイプを強制的に設定 (null はノードのタイプ)
        /// </summary>
        public DeviceModeType? ForceType
        {
            get { return _forceType; }
            set { SetValue(ref _forceType, value); }
        }

        /// <summary>
        /// APモードを強制的に設定 (null は機器の設定)
        /// </summary>
        public bool? ForceAPMode
        {
            get { return _forceAPMode; }
            set { SetValue(ref _forceAPMode, value); }
        }

        /// <summary>
        /// 配置位置 (Node.PosX)
        /// </summary>
        public double CanvasX
        {
            get { return Node.PosX; }
            set
            {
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

        public DeviceImageModel(Node node)
        {
            _node = node;
        }

        public Point GetPosition()
        {
            return new Point(CanvasX, CanvasY);
        }

        public void SetPosition(Point position)
        {
            CanvasX = position.X;
            CanvasY = position.Y;
        }

        /// <summary>
        /// すべての表示を更新する
        /// </summary>
        public void ReloadControls()
        {
            OnPropertyChanged("");
        }
    }
}
