/*
 * A WPF control that shows one device node and keeps all of its state in a DeviceImageModel, which
 * is also its DataContext. Every instance property reads or writes that model, so the constructor
 * creates the model before setting any of them. Setting Node also reloads the model's controls.
 * Touch down opens the icon's tooltip, placed relative to DeviceImagePanel, and touch up closes
 * it. Left click, double click and two other handlers each raise a public event that carries this
 * control's Node, and the clicks are marked handled only when something listens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// DeviceImage.xaml の相互作用ロジック
    /// </summary>
    public partial class DeviceImage : UserControl
    {
        /// <summary>
        /// デフォルトのイメージ位置
        /// </summary>
        public readonly static Point ImagePoint = new Point()
        {
            X = 75, 
            Y = 40
        };

        /// <summary>
        /// Backs every instance property of this control; it is assigned first in the constructor
        /// and is null until then.
        /// </summary>
        private DeviceImageModel _viewModel;

        /// <summary>
        /// 表示名
        /// </summary>
        public string HostName
        {
            get { return _viewModel.Name; }
            set { _viewModel.Name = value; }
        }

        /// <summary>
        /// デバイス情報
        /// </summary>
        public Node Node
        {
            get { return _viewModel.Node; }
            set
            {
                // The node is stored before ReloadControls runs, so the reload works on the new
                // node.
                _viewModel.Node = value;

                _viewModel.ReloadControls();
            }
        }

        /// <summary>
        /// デバイスのタイプを強制的に設定
        /// </summary>
        public DeviceModeType? ForceType
        {
            get { return _viewModel.ForceType; }
            set { _viewModel.ForceType = value; }
        }

        /// <summary>
        /// APモードを強制的に設定
        /// </summary>
        public bool? ForceAPMode
        {
            get { return _viewModel.ForceAPMode; }
            set { _viewModel.ForceAPMode = value; }
        }

        /// <summary>
        /// 配置位置
        /// </summary>
        public double CanvasX
        {
            get { return _viewModel.CanvasX; }
            set { _viewModel.CanvasX = value; }
        }

        /// <summary>
        /// 配置位置
        /// </summary>
        public double CanvasY
        {
            get { return _viewModel.CanvasY; }
            set { _viewModel.CanvasY = value; }
        }

        /// <summary>
        /// 画像ポジション
        /// </summary>
        public Point Position
        {
            get { return _viewModel.GetPosition(); }
            set { _viewModel.SetPosition(value); }
        }

        public DeviceImage(Node node)
        {
            // node must not be null, because node.Name is read below. The model receives the node
            // here, and then the Node setter stores it again and triggers ReloadControls.
            _viewModel = new DeviceImageModel(node);

            this.Node = node;
            this.HostName = node.Name;
            // DataContext is set before InitializeComponent, so the bindings created while the
            // XAML loads already find the model.
            this.DataContext = _viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// テキストをつける
        /// </summary>
        private void _TouchDown(object sender, TouchEventArgs e)
        {
            // The cast gives null when the tooltip is not a ToolTip object, for example plain
            // text, and then nothing opens.
            var toolTip = this.Icon.ToolTip as ToolTip;
            if (toolTip != null)
            {
                // Relative placement puts the tooltip at an offset from the panel's top-left
                // corner rather than at the touch point.
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                toolTip.PlacementTarget = DeviceImagePanel;
                toolTip.IsOpen = true;
            }
        }

        private void _TouchUp(object sender, TouchEventArgs e)
        {
            var toolTip = this.Icon.ToolTip as ToolTip;
            if (toolTip != null)
            {
                // Closing it only when it is a ToolTip mirrors the check in _TouchDown.
                toolTip.IsOpen = false;
            }
        }

        /// <summary>
        /// Device ドラッグが要求されるとき発生
        /// </summary>
        public event EventHandler<DeviceImageEvent> DeviceImageMouseLeftButtonDown;

        /// <summary>
        /// マウスカーソル
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With no subscriber, the click stays unhandled and keeps routing to other elements.
            // The sender passed on is the element that reported the click, not necessarily this
            // control.
            if (DeviceImageMouseLeftButtonDown != null )
            {
                DeviceImageMouseLeftButtonDown(sender, new DeviceImageEvent(this.Node));
                e.Handled = true;
            }
        }

        /// <summary>
        /// 設定追加
        /// </summary>
        public event EventHandler<DeviceImageEvent> DeviceImageSettings;

        /// <summary>
        /// 設定追加メニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuClicked_DeviceSetting(object sender, EventArgs e)
        {
            // This is raised only when something has subscribed. The subscriber gets the clicked
            // element as sender and this control's Node as event data.
            if (DeviceImageSettings != null)
            {
                DeviceImageSettings(sender, new DeviceImageEvent(this.Node));
            }
        }

        /// <summary>
        /// エンドポイント追加
        /// </summary>
        public event EventHandler<DeviceImageEvent> DeviceImageEndPoint;

        /// <summary>
        /// エンドポイント追加メニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuClicked_EndPoint(object sender, EventArgs e)
        {
            // Same pattern as the settings handler, but it raises DeviceImageEndPoint.
            if (DeviceImageEndPoint != null)
            {
                DeviceImageEndPoint(sender, new DeviceImageEvent(this.Node));
            }
        }

        /// <summary>
        /// ダブルクリック
        /// </summary>
        public event EventHandler<DeviceImageEvent> DeviceImageDoubleClick;

        /// <summary>
        /// ダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void _MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // As with the left click, the double click is marked handled only when a subscriber
            // received it.
            if (DeviceImageDoubleClick != null)
            {
                DeviceImageDoubleClick(sender, new DeviceImageEvent(this.Node));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs the same reload as the Node setter, without replacing the node.
        /// </summary>
        public void ReloadControls()
        {
            _viewModel.ReloadControls();
        }
    }

    /// <summary>
    /// Event data holding the Node reference given to its constructor. All four DeviceImage events
    /// use it.
    /// </summary>
    public class DeviceImageEvent : EventArgs
    {
        private Node _node;

        public DeviceImageEvent(Node node)
        {
            _node = node;
        }

        public Node Node
        {
            get { return _node; }
        }
    }
}
