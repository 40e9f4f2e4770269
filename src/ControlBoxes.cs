using System;

namespace Garlatix
{
    /// <summary>
    /// タイトルバーに表示するボックスアイテム
    /// </summary>
    [Flags]
    public enum ControlBoxes
    {
        None = 0,
        /// <summary>
        /// 最小化ボタン
        /// </summary>
        Minimize = 0x01,
        /// <summary>
        /// 最大化ボタン (元に戻すを含む)
        /// </summary>
        Maximize = 0x02,
        /// <summary>
        /// システムメニュー (閉じるボタンを含む)
        /// </summary>
        Control = 0x04,
        /// <summary>
        /// システムメニューのサイズ変更
        /// </summary>
        Resize = 0x08,
        /// <summary>
        /// タイトルバーのアイコン
        /// </summary>
        Icon = 0x10,
        All = Minimize | Maximize | Control | Resize | Icon
    }

    /// <summary>
    /// ダイアログを閉じるときの動作
    /// </summary>
    public enum DialogClosingMode
    {
        /// <summary>
        /// 閉じる
        /// </summary>
        Close,
        /// <summary>
        /// 閉じずに非表示にする (再表示できる)
        /// </summary>
        Cancel
    }
}
