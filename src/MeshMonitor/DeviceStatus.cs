namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 機器の状態
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// 機器が見つかり、応答している
        /// </summary>
        DeviceFound,
        /// <summary>
        /// DeviceFound と同じ状態 (線の描画で使う名前)
        /// </summary>
        Ok = DeviceFound,
        /// <summary>
        /// 機器が見つからない
        /// </summary>
        DeviceLost,
        /// <summary>
        /// 機器がエラーを返した
        /// </summary>
        DeviceError,
    }

    /// <summary>
    /// 機器モード
    /// </summary>
    public enum DeviceModeType
    {
        MeshPoint,
        MeshAccessPoint,
        EmbMeshPoint,
        EmbStation,
        RootAP,
        Repeater,
    }

    /// <summary>
    /// 無線モード (規格と帯域幅)
    /// </summary>
    public enum DeviceWirelessMode
    {
        Unknown,
        /// <summary>
        /// 11b/g
        /// </summary>
        Legacy,
        /// <summary>
        /// 11a
        /// </summary>
        A,
        NGB_HT20,
        NGB_HT40,
        NA_HT20,
        NA_HT40,
        AC_HT20,
        AC_HT40,
        AC_HT80,
        AC_HT160,
    }

    /// <summary>
    /// 機器情報ペインの項目
    /// </summary>
    public enum DeviceInfoType
    {
        Sys_DeviceName,
        Sys_HostName,
        Sys_IPAddr,
        Sys_EtherAddr,
        Sys_WlanAddr,
        Sys_RootAP_Title,
        Sys_RootAP,
        Sys_HopCount,
        Sys_Version,
        Con_Address,
        Con_Rssi,
        Con_Metrics,
        Con_Filter,
        Con_TxRate,
        Con_TxPacket,
        Con_RxRate,
        Con_RxPacket,
        Rou_Metrics,
        Rou_HopCount,
        Rou_ViaAddr,
    }

    /// <summary>
    /// AMC メッシュの帯域
    /// </summary>
    public enum AmcMeshBandType
    {
        Band24,
        Band5,
    }

    /// <summary>
    /// MapControl を置いているウィンドウ
    /// </summary>
    public enum MapParentType
    {
        MainWindow,
        TroubleShoot,
    }

    /// <summary>
    /// エンドポイントを設定した場所
    /// </summary>
    public enum SetEndPointSource
    {
        FromConnect,
        FromRoute,
        Others,
    }

    /// <summary>
    /// 選択できるツリー項目
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
