/*
 * View model for an RSSI badge drawn between two nodes, holding the node pair and an optional
 * signal value that are fixed at construction. Top and Left recompute the badge position from the
 * nodes' current coordinates on each read, and Update raises change notifications so bindings read
 * them again after the nodes move.
 */
using System;
using System.Windows;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 電界強度情報表示用の Viewmodel
    /// </summary>
    public class RSSIInfo : ViewModel
    {
        /// <summary>
        /// 画像サイズ
        /// </summary>
        public static readonly Size ImageSize = new Size()
        {
            Width = 22,
            Height = 22,
        };

        /// <summary>
        /// 電界強度の始点となるノード
        /// </summary>
        private Node _sourceNode;

        /// <summary>
        /// 電界強度の終点となるノード
        /// </summary>
        private Node _targetNode;

        /// <summary>
        /// 電界強度(RSSI)値
        /// </summary>
        private sbyte? _rssi;

        /// <summary>
        /// 要素の配置位置(上端)
        /// </summary>
        public double Top
        {
            get
            {
                // Each read calls AdjustPoint, so both nodes must be set; the parameterless
                // constructor leaves them null.
                return AdjustPoint().Y;
            }
        }

        /// <summary>
        /// 要素の配置位置(左端)
        /// </summary>
        public double Left
        {
            get
            {
                return AdjustPoint().X;
            }
        }

        /// <summary>
        /// 電界強度(RSSI)値
        /// </summary>
        public sbyte? RSSI
        {
            get
            {
                return _rssi;
            }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public RSSIInfo()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sourceNode">電界強度情報の始点となるデバイス</param>
        /// <param name="targetNode">電界強度情報の終点となるデバイス</param>
        /// <param name="rssi">RSSI値</param>
        public RSSIInfo(Node sourceNode, Node targetNode, sbyte? rssi)
        {
            _sourceNode = sourceNode;
            _targetNode = targetNode;
            _rssi = rssi;
        }

        /// <summary>
        /// 座標調整
        /// </summary>
        /// <returns></returns>
        private Point AdjustPoint()
        {
            // Both ends are offset by DeviceImage.ImagePoint, and the badge sits a quarter of the
            // way from source to target; for example, x1=100 and x2=20 give hx=80, which is left
            // of x1 and so moves 22 further, to 58.
            double y1 = _sourceNode.PosY + DeviceImage.ImagePoint.Y;
            double y2 = _targetNode.PosY + DeviceImage.ImagePoint.Y;
            double x1 = _sourceNode.PosX + DeviceImage.ImagePoint.X;
            double x2 = _targetNode.PosX + DeviceImage.ImagePoint.X;

            double hx = 0;
            double hy = 0;

            hx = ((x2 - x1) * 0.25) + x1;
            hy = ((y2 - y1) * 0.25) + y1;

            if (hx < x1)
            {
                hx -= ImageSize.Width;
            }

            if (hy < y1)
            {
                hy -= ImageSize.Height;
            }

            // After the shifts, only a target less than 8 left of and less than 8 above the source
            // lands here; source (100,100) and target (96,96) give (77,77), which snaps to
            // (76,76).
            if ((hx > x1 - 24) && (hx < x1) && (hy > y1 - 24) && (hy < y1))
            {
                hx = x1 - 24;
                hy = y1 - 24;
            }

            // Convert.ToInt32 rounds halves to the even integer, so 58.5 becomes 58.
            return new Point(Convert.ToInt32(hx), Convert.ToInt32(hy));
        }

        /// <summary>
        /// 各値の更新を通知
        /// </summary>
        public void Update()
        {
            OnPropertyChanged("Top");
            OnPropertyChanged("Left");
        }

        /// <summary>
        /// 指定の２ノードで同じ組み合わせを標すか
        /// </summary>
        /// <param name="sourceNode">電界強度の始点となるノード</param>
        /// <param name="targetNode">電界強度の終点となるノード</param>
        /// <returns>同じ組み合わせならtrue、そうではないときはfalse</returns>
        public bool CompareDevice(Node sourceNode, Node targetNode)
        {
            // Matches the pair in either direction, so (A,B) and (B,A) count as the same badge.
            return (_sourceNode.Equals(sourceNode) && _targetNode.Equals(targetNode)) ||
                (_targetNode.Equals(sourceNode) && _sourceNode.Equals(targetNode));
        }
    }
}
