using System;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 機器アイコンのコンテキストメニュー項目 (MapControl.DeviceContext は表示する項目の組み合わせ)
    /// </summary>
    [Flags]
    public enum DeviceContextMenu
    {
        None = 0,
        /// <summary>
        /// 機器設定
        /// </summary>
        Setting = 0x01,
        /// <summary>
        /// ルート更新
        /// </summary>
        RouteRefresh = 0x02,
        /// <summary>
        /// エンドポイントに設定
        /// </summary>
        Endpoint = 0x04,
        /// <summary>
        /// 機器の削除
        /// </summary>
        Remove = 0x08,
        /// <summary>
        /// 再読み込み
        /// </summary>
        Refresh = 0x10,
        All = Setting | RouteRefresh | Endpoint | Remove | Refresh,
    }
}
