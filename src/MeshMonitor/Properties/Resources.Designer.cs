namespace Garlatix.MeshMonitor.Properties {
    /// <summary>
    ///   指定された型の、ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garlatix.MeshMonitor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。このリソース クラスを使用して
        ///   すべてのリソース ルックアップを実行します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon AtomLogo {
            get {
                object obj = ResourceManager.GetObject("AtomLogo", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string BandWidth_24 {
            get {
                return ResourceManager.GetString("BandWidth_24", resourceCulture);
            }
        }
        
        public static string BandWidth_5 {
            get {
                return ResourceManager.GetString("BandWidth_5", resourceCulture);
            }
        }
        
        public static string Button_Apply {
            get {
                return ResourceManager.GetString("Button_Apply", resourceCulture);
            }
        }
        
        public static string Button_Cancel {
            get {
                return ResourceManager.GetString("Button_Cancel", resourceCulture);
            }
        }
        
        public static string Button_Close {
            get {
                return ResourceManager.GetString("Button_Close", resourceCulture);
            }
        }
        
        public static string Button_License {
            get {
                return ResourceManager.GetString("Button_License", resourceCulture);
            }
        }
        
        public static string Button_OK {
            get {
                return ResourceManager.GetString("Button_OK", resourceCulture);
            }
        }
        
        public static string Button_Reference {
            get {
                return ResourceManager.GetString("Button_Reference", resourceCulture);
            }
        }
        
        public static string Button_Show {
            get {
                return ResourceManager.GetString("Button_Show", resourceCulture);
            }
        }
        
        public static string Button_Start {
            get {
                return ResourceManager.GetString("Button_Start", resourceCulture);
            }
        }
        
        public static string ColorBar_Bad {
            get {
                return ResourceManager.GetString("ColorBar_Bad", resourceCulture);
            }
        }
        
        public static string ColorBar_Good {
            get {
                return ResourceManager.GetString("ColorBar_Good", resourceCulture);
            }
        }
        
        public static string ColorBar_Title {
            get {
                return ResourceManager.GetString("ColorBar_Title", resourceCulture);
            }
        }
        
        public static string Column_Detail {
            get {
                return ResourceManager.GetString("Column_Detail", resourceCulture);
            }
        }
        
        public static string Column_EthernetAddress {
            get {
                return ResourceManager.GetString("Column_EthernetAddress", resourceCulture);
            }
        }
        
        public static string Column_HostName {
            get {
                return ResourceManager.GetString("Column_HostName", resourceCulture);
            }
        }
        
        public static string Column_Item {
            get {
                return ResourceManager.GetString("Column_Item", resourceCulture);
            }
        }
        
        public static string Column_MeshID {
            get {
                return ResourceManager.GetString("Column_MeshID", resourceCulture);
            }
        }
        
        public static string Column_Status {
            get {
                return ResourceManager.GetString("Column_Status", resourceCulture);
            }
        }
        
        public static string Column_WlanAddress {
            get {
                return ResourceManager.GetString("Column_WlanAddress", resourceCulture);
            }
        }
        
        public static string Combo_10sec {
            get {
                return ResourceManager.GetString("Combo_10sec", resourceCulture);
            }
        }
        
        public static string Combo_1min {
            get {
                return ResourceManager.GetString("Combo_1min", resourceCulture);
            }
        }
        
        public static string Combo_1sec {
            get {
                return ResourceManager.GetString("Combo_1sec", resourceCulture);
            }
        }
        
        public static string Connection_Address {
            get {
                return ResourceManager.GetString("Connection_Address", resourceCulture);
            }
        }
        
        public static string Connection_Filter {
            get {
                return ResourceManager.GetString("Connection_Filter", resourceCulture);
            }
        }
        
        public static string Connection_FilterDisable {
            get {
                return ResourceManager.GetString("Connection_FilterDisable", resourceCulture);
            }
        }
        
        public static string Connection_FilterEnable {
            get {
                return ResourceManager.GetString("Connection_FilterEnable", resourceCulture);
            }
        }
        
        public static string Connection_Metrics {
            get {
                return ResourceManager.GetString("Connection_Metrics", resourceCulture);
            }
        }
        
        public static string Connection_Packet_Format {
            get {
                return ResourceManager.GetString("Connection_Packet_Format", resourceCulture);
            }
        }
        
        public static string Connection_Rate_Format {
            get {
                return ResourceManager.GetString("Connection_Rate_Format", resourceCulture);
            }
        }
        
        public static string Connection_RSSI {
            get {
                return ResourceManager.GetString("Connection_RSSI", resourceCulture);
            }
        }
        
        public static string Connection_RSSI_Format {
            get {
                return ResourceManager.GetString("Connection_RSSI_Format", resourceCulture);
            }
        }
        
        public static string Connection_RxPacket {
            get {
                return ResourceManager.GetString("Connection_RxPacket", resourceCulture);
            }
        }
        
        public static string Connection_RxRate {
            get {
                return ResourceManager.GetString("Connection_RxRate", resourceCulture);
            }
        }
        
        public static string Connection_TxPacket {
            get {
                return ResourceManager.GetString("Connection_TxPacket", resourceCulture);
            }
        }
        
        public static string Connection_TxRate {
            get {
                return ResourceManager.GetString("Connection_TxRate", resourceCulture);
            }
        }
        
        public static string ContextMenu_AddFloor {
            get {
                return ResourceManager.GetString("ContextMenu_AddFloor", resourceCulture);
            }
        }
        
        public static string ContextMenu_DeviceSetting {
            get {
                return ResourceManager.GetString("ContextMenu_DeviceSetting", resourceCulture);
            }
        }
        
        public static string ContextMenu_EditFloor {
            get {
                return ResourceManager.GetString("ContextMenu_EditFloor", resourceCulture);
            }
        }
        
        public static string ContextMenu_EndPoint {
            get {
                return ResourceManager.GetString("ContextMenu_EndPoint", resourceCulture);
            }
        }
        
        public static string ContextMenu_Export {
            get {
                return ResourceManager.GetString("ContextMenu_Export", resourceCulture);
            }
        }
        
        public static string ContextMenu_History {
            get {
                return ResourceManager.GetString("ContextMenu_History", resourceCulture);
            }
        }
        
        public static string ContextMenu_Import {
            get {
                return ResourceManager.GetString("ContextMenu_Import", resourceCulture);
            }
        }
        
        public static string ContextMenu_Refresh {
            get {
                return ResourceManager.GetString("ContextMenu_Refresh", resourceCulture);
            }
        }
        
        public static string ContextMenu_RemoveDevice {
            get {
                return ResourceManager.GetString("ContextMenu_RemoveDevice", resourceCulture);
            }
        }
        
        public static string ContextMenu_RemoveFloor {
            get {
                return ResourceManager.GetString("ContextMenu_RemoveFloor", resourceCulture);
            }
        }
        
        public static string ContextMenu_RouteRefresh {
            get {
                return ResourceManager.GetString("ContextMenu_RouteRefresh", resourceCulture);
            }
        }
        
        public static string DeviceInfo_Connect {
            get {
                return ResourceManager.GetString("DeviceInfo_Connect", resourceCulture);
            }
        }
        
        public static string DeviceInfo_Destination {
            get {
                return ResourceManager.GetString("DeviceInfo_Destination", resourceCulture);
            }
        }
        
        public static string DeviceInfo_Repeater {
            get {
                return ResourceManager.GetString("DeviceInfo_Repeater", resourceCulture);
            }
        }
        
        public static string DeviceInfo_Route {
            get {
                return ResourceManager.GetString("DeviceInfo_Route", resourceCulture);
            }
        }
        
        public static string DeviceInfo_System {
            get {
                return ResourceManager.GetString("DeviceInfo_System", resourceCulture);
            }
        }
        
        public static string DeviceLog_Connect {
            get {
                return ResourceManager.GetString("DeviceLog_Connect", resourceCulture);
            }
        }
        
        public static string DeviceLog_Destination {
            get {
                return ResourceManager.GetString("DeviceLog_Destination", resourceCulture);
            }
        }
        
        public static string DeviceLog_Repeater {
            get {
                return ResourceManager.GetString("DeviceLog_Repeater", resourceCulture);
            }
        }
        
        public static string DeviceLog_Route {
            get {
                return ResourceManager.GetString("DeviceLog_Route", resourceCulture);
            }
        }
        
        public static string DeviceLog_Stations {
            get {
                return ResourceManager.GetString("DeviceLog_Stations", resourceCulture);
            }
        }
        
        public static string DeviceSetting_ProgressMsg {
            get {
                return ResourceManager.GetString("DeviceSetting_ProgressMsg", resourceCulture);
            }
        }
        
        public static string DeviceSetting_Text {
            get {
                return ResourceManager.GetString("DeviceSetting_Text", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_Combo_FullRefresh {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_Combo_FullRefresh", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_Combo_QuickRefresh {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_Combo_QuickRefresh", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_EnableAP {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_EnableAP", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_EnableAutoUpdate {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_EnableAutoUpdate", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_EnableLoopAvoidance {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_EnableLoopAvoidance", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_HostName {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_HostName", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_SystemName {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_SystemName", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_Text {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_Text", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_UpdateAlgorithm {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_UpdateAlgorithm", resourceCulture);
            }
        }
        
        public static string DeviceSettingDialog_UpdateInterval {
            get {
                return ResourceManager.GetString("DeviceSettingDialog_UpdateInterval", resourceCulture);
            }
        }
        
        public static string Filter_ImageFile {
            get {
                return ResourceManager.GetString("Filter_ImageFile", resourceCulture);
            }
        }
        
        public static string Filter_xml {
            get {
                return ResourceManager.GetString("Filter_xml", resourceCulture);
            }
        }
        
        public static string FloorMapDialog_DefaultSetting {
            get {
                return ResourceManager.GetString("FloorMapDialog_DefaultSetting", resourceCulture);
            }
        }
        
        public static string FloorMapDialog_Reference_Title {
            get {
                return ResourceManager.GetString("FloorMapDialog_Reference_Title", resourceCulture);
            }
        }
        
        public static string History_Device {
            get {
                return ResourceManager.GetString("History_Device", resourceCulture);
            }
        }
        
        public static string Import_CheckOverWrite {
            get {
                return ResourceManager.GetString("Import_CheckOverWrite", resourceCulture);
            }
        }
        
        public static string Label_Brightness {
            get {
                return ResourceManager.GetString("Label_Brightness", resourceCulture);
            }
        }
        
        public static string Label_DeviceInformation {
            get {
                return ResourceManager.GetString("Label_DeviceInformation", resourceCulture);
            }
        }
        
        public static string Label_FloorInformation {
            get {
                return ResourceManager.GetString("Label_FloorInformation", resourceCulture);
            }
        }
        
        public static string Label_FloorSettings {
            get {
                return ResourceManager.GetString("Label_FloorSettings", resourceCulture);
            }
        }
        
        public static string Label_FoundDevice {
            get {
                return ResourceManager.GetString("Label_FoundDevice", resourceCulture);
            }
        }
        
        public static string Label_SecondsUnit {
            get {
                return ResourceManager.GetString("Label_SecondsUnit", resourceCulture);
            }
        }
        
        public static string Label_ShowColorBar {
            get {
                return ResourceManager.GetString("Label_ShowColorBar", resourceCulture);
            }
        }
        
        public static string Label_Update {
            get {
                return ResourceManager.GetString("Label_Update", resourceCulture);
            }
        }
        
        public static string Label_UpdateSettings {
            get {
                return ResourceManager.GetString("Label_UpdateSettings", resourceCulture);
            }
        }
        
        public static string License_Address {
            get {
                return ResourceManager.GetString("License_Address", resourceCulture);
            }
        }
        
        public static string License_Company {
            get {
                return ResourceManager.GetString("License_Company", resourceCulture);
            }
        }
        
        public static string License_Date {
            get {
                return ResourceManager.GetString("License_Date", resourceCulture);
            }
        }
        
        public static string License_Expried {
            get {
                return ResourceManager.GetString("License_Expried", resourceCulture);
            }
        }
        
        public static string License_Free {
            get {
                return ResourceManager.GetString("License_Free", resourceCulture);
            }
        }
        
        public static string License_Indefinite {
            get {
                return ResourceManager.GetString("License_Indefinite", resourceCulture);
            }
        }
        
        public static string License_LicenseInfo {
            get {
                return ResourceManager.GetString("License_LicenseInfo", resourceCulture);
            }
        }
        
        public static string License_LicenseKey {
            get {
                return ResourceManager.GetString("License_LicenseKey", resourceCulture);
            }
        }
        
        public static string License_Name {
            get {
                return ResourceManager.GetString("License_Name", resourceCulture);
            }
        }
        
        public static string License_Text {
            get {
                return ResourceManager.GetString("License_Text", resourceCulture);
            }
        }
        
        public static string License_Text_AWS {
            get {
                return ResourceManager.GetString("License_Text_AWS", resourceCulture);
            }
        }
        
        public static string License_Title {
            get {
                return ResourceManager.GetString("License_Title", resourceCulture);
            }
        }
        
        public static string License_UserInfo {
            get {
                return ResourceManager.GetString("License_UserInfo", resourceCulture);
            }
        }
        
        public static string MenuItem_AddFloor {
            get {
                return ResourceManager.GetString("MenuItem_AddFloor", resourceCulture);
            }
        }
        
        public static string MenuItem_Close {
            get {
                return ResourceManager.GetString("MenuItem_Close", resourceCulture);
            }
        }
        
        public static string MenuItem_DeleteDevice {
            get {
                return ResourceManager.GetString("MenuItem_DeleteDevice", resourceCulture);
            }
        }
        
        public static string MenuItem_DeleteFloor {
            get {
                return ResourceManager.GetString("MenuItem_DeleteFloor", resourceCulture);
            }
        }
        
        public static string MenuItem_DeviceInfo {
            get {
                return ResourceManager.GetString("MenuItem_DeviceInfo", resourceCulture);
            }
        }
        
        public static string MenuItem_DeviceSetting {
            get {
                return ResourceManager.GetString("MenuItem_DeviceSetting", resourceCulture);
            }
        }
        
        public static string MenuItem_Edit {
            get {
                return ResourceManager.GetString("MenuItem_Edit", resourceCulture);
            }
        }
        
        public static string MenuItem_EditFilter {
            get {
                return ResourceManager.GetString("MenuItem_EditFilter", resourceCulture);
            }
        }
        
        public static string MenuItem_EditFloor {
            get {
                return ResourceManager.GetString("MenuItem_EditFloor", resourceCulture);
            }
        }
        
        public static string MenuItem_Export {
            get {
                return ResourceManager.GetString("MenuItem_Export", resourceCulture);
            }
        }
        
        public static string MenuItem_File {
            get {
                return ResourceManager.GetString("MenuItem_File", resourceCulture);
            }
        }
        
        public static string MenuItem_FloorFit {
            get {
                return ResourceManager.GetString("MenuItem_FloorFit", resourceCulture);
            }
        }
        
        public static string MenuItem_Help {
            get {
                return ResourceManager.GetString("MenuItem_Help", resourceCulture);
            }
        }
        
        public static string MenuItem_History {
            get {
                return ResourceManager.GetString("MenuItem_History", resourceCulture);
            }
        }
        
        public static string MenuItem_Import {
            get {
                return ResourceManager.GetString("MenuItem_Import", resourceCulture);
            }
        }
        
        public static string MenuItem_License {
            get {
                return ResourceManager.GetString("MenuItem_License", resourceCulture);
            }
        }
        
        public static string MenuItem_MoveDevice {
            get {
                return ResourceManager.GetString("MenuItem_MoveDevice", resourceCulture);
            }
        }
        
        public static string MenuItem_Option {
            get {
                return ResourceManager.GetString("MenuItem_Option", resourceCulture);
            }
        }
        
        public static string MenuItem_Reload {
            get {
                return ResourceManager.GetString("MenuItem_Reload", resourceCulture);
            }
        }
        
        public static string MenuItem_RouteFilter {
            get {
                return ResourceManager.GetString("MenuItem_RouteFilter", resourceCulture);
            }
        }
        
        public static string MenuItem_RouteRefresh {
            get {
                return ResourceManager.GetString("MenuItem_RouteRefresh", resourceCulture);
            }
        }
        
        public static string MenuItem_RSSIVisible {
            get {
                return ResourceManager.GetString("MenuItem_RSSIVisible", resourceCulture);
            }
        }
        
        public static string MenuItem_SearchedList {
            get {
                return ResourceManager.GetString("MenuItem_SearchedList", resourceCulture);
            }
        }
        
        public static string MenuItem_SetFilter {
            get {
                return ResourceManager.GetString("MenuItem_SetFilter", resourceCulture);
            }
        }
        
        public static string MenuItem_Tool {
            get {
                return ResourceManager.GetString("MenuItem_Tool", resourceCulture);
            }
        }
        
        public static string MenuItem_Version {
            get {
                return ResourceManager.GetString("MenuItem_Version", resourceCulture);
            }
        }
        
        public static string MenuItem_View {
            get {
                return ResourceManager.GetString("MenuItem_View", resourceCulture);
            }
        }
        
        public static string MenuItem_Web {
            get {
                return ResourceManager.GetString("MenuItem_Web", resourceCulture);
            }
        }
        
        public static string MenuItem_Zoom {
            get {
                return ResourceManager.GetString("MenuItem_Zoom", resourceCulture);
            }
        }
        
        public static string MenuItem_ZoomDown {
            get {
                return ResourceManager.GetString("MenuItem_ZoomDown", resourceCulture);
            }
        }
        
        public static string MenuItem_ZoomUp {
            get {
                return ResourceManager.GetString("MenuItem_ZoomUp", resourceCulture);
            }
        }
        
        public static string Message_ClearRouteFilter {
            get {
                return ResourceManager.GetString("Message_ClearRouteFilter", resourceCulture);
            }
        }
        
        public static string Message_ConnectionFailed {
            get {
                return ResourceManager.GetString("Message_ConnectionFailed", resourceCulture);
            }
        }
        
        public static string Message_ExportFailed {
            get {
                return ResourceManager.GetString("Message_ExportFailed", resourceCulture);
            }
        }
        
        public static string Message_InvalidFile {
            get {
                return ResourceManager.GetString("Message_InvalidFile", resourceCulture);
            }
        }
        
        public static string Message_InvalidFloorName {
            get {
                return ResourceManager.GetString("Message_InvalidFloorName", resourceCulture);
            }
        }
        
        public static string Message_InvalidInterval {
            get {
                return ResourceManager.GetString("Message_InvalidInterval", resourceCulture);
            }
        }
        
        public static string Message_InvalidPath {
            get {
                return ResourceManager.GetString("Message_InvalidPath", resourceCulture);
            }
        }
        
        public static string Message_LicenseError {
            get {
                return ResourceManager.GetString("Message_LicenseError", resourceCulture);
            }
        }
        
        public static string Message_MaxDevice {
            get {
                return ResourceManager.GetString("Message_MaxDevice", resourceCulture);
            }
        }
        
        public static string Message_MaxFloor {
            get {
                return ResourceManager.GetString("Message_MaxFloor", resourceCulture);
            }
        }
        
        public static string Message_ReadImageFailed {
            get {
                return ResourceManager.GetString("Message_ReadImageFailed", resourceCulture);
            }
        }
        
        public static string Message_RemoveFloorMap {
            get {
                return ResourceManager.GetString("Message_RemoveFloorMap", resourceCulture);
            }
        }
        
        public static string Message_RouteFilterNotSupport {
            get {
                return ResourceManager.GetString("Message_RouteFilterNotSupport", resourceCulture);
            }
        }
        
        public static string Message_RouteFilterWarning {
            get {
                return ResourceManager.GetString("Message_RouteFilterWarning", resourceCulture);
            }
        }
        
        public static string Message_RouteRefresh {
            get {
                return ResourceManager.GetString("Message_RouteRefresh", resourceCulture);
            }
        }
        
        public static string Message_RouteRefreshComplete {
            get {
                return ResourceManager.GetString("Message_RouteRefreshComplete", resourceCulture);
            }
        }
        
        public static string Message_RouteRefreshFailed {
            get {
                return ResourceManager.GetString("Message_RouteRefreshFailed", resourceCulture);
            }
        }
        
        public static string Message_ServiceError {
            get {
                return ResourceManager.GetString("Message_ServiceError", resourceCulture);
            }
        }
        
        public static string Message_SetFilterComplete {
            get {
                return ResourceManager.GetString("Message_SetFilterComplete", resourceCulture);
            }
        }
        
        public static string Message_SetFilterFailed {
            get {
                return ResourceManager.GetString("Message_SetFilterFailed", resourceCulture);
            }
        }
        
        public static string Message_SetRouteFilter {
            get {
                return ResourceManager.GetString("Message_SetRouteFilter", resourceCulture);
            }
        }
        
        public static string Message_SettingComplete {
            get {
                return ResourceManager.GetString("Message_SettingComplete", resourceCulture);
            }
        }
        
        public static string Message_SettingFailed {
            get {
                return ResourceManager.GetString("Message_SettingFailed", resourceCulture);
            }
        }
        
        public static string OptionDialog_Content {
            get {
                return ResourceManager.GetString("OptionDialog_Content", resourceCulture);
            }
        }
        
        public static string OptionDialog_Content_AWS {
            get {
                return ResourceManager.GetString("OptionDialog_Content_AWS", resourceCulture);
            }
        }
        
        public static string OptionDialog_IntervalError {
            get {
                return ResourceManager.GetString("OptionDialog_IntervalError", resourceCulture);
            }
        }
        
        public static string PasswordDialog_Label_DeviceName {
            get {
                return ResourceManager.GetString("PasswordDialog_Label_DeviceName", resourceCulture);
            }
        }
        
        public static string PasswordDialog_Label_EthernetAddress {
            get {
                return ResourceManager.GetString("PasswordDialog_Label_EthernetAddress", resourceCulture);
            }
        }
        
        public static string PasswordDialog_Label_Password {
            get {
                return ResourceManager.GetString("PasswordDialog_Label_Password", resourceCulture);
            }
        }
        
        public static string PasswordDialog_Txt {
            get {
                return ResourceManager.GetString("PasswordDialog_Txt", resourceCulture);
            }
        }
        
        public static string RootAPNameFormat {
            get {
                return ResourceManager.GetString("RootAPNameFormat", resourceCulture);
            }
        }
        
        public static string Route_HopCount {
            get {
                return ResourceManager.GetString("Route_HopCount", resourceCulture);
            }
        }
        
        public static string Route_Metrics {
            get {
                return ResourceManager.GetString("Route_Metrics", resourceCulture);
            }
        }
        
        public static string Route_ViaAddress {
            get {
                return ResourceManager.GetString("Route_ViaAddress", resourceCulture);
            }
        }
        
        public static string RouteFilterDialog_Text {
            get {
                return ResourceManager.GetString("RouteFilterDialog_Text", resourceCulture);
            }
        }
        
        public static string RouteRefresh_Text {
            get {
                return ResourceManager.GetString("RouteRefresh_Text", resourceCulture);
            }
        }
        
        public static string SettingDialog_ConfirmMessage {
            get {
                return ResourceManager.GetString("SettingDialog_ConfirmMessage", resourceCulture);
            }
        }
        
        public static string Status_Complete {
            get {
                return ResourceManager.GetString("Status_Complete", resourceCulture);
            }
        }
        
        public static string Status_Failed {
            get {
                return ResourceManager.GetString("Status_Failed", resourceCulture);
            }
        }
        
        public static string Status_Rebooting {
            get {
                return ResourceManager.GetString("Status_Rebooting", resourceCulture);
            }
        }
        
        public static string Status_Running {
            get {
                return ResourceManager.GetString("Status_Running", resourceCulture);
            }
        }
        
        public static string Status_Waiting {
            get {
                return ResourceManager.GetString("Status_Waiting", resourceCulture);
            }
        }
        
        public static string Status_WaitReboot {
            get {
                return ResourceManager.GetString("Status_WaitReboot", resourceCulture);
            }
        }
        
        public static string StatusText_Default {
            get {
                return ResourceManager.GetString("StatusText_Default", resourceCulture);
            }
        }
        
        public static string StatusText_IsEdit {
            get {
                return ResourceManager.GetString("StatusText_IsEdit", resourceCulture);
            }
        }
        
        public static string StatusText_IsFiltering {
            get {
                return ResourceManager.GetString("StatusText_IsFiltering", resourceCulture);
            }
        }
        
        public static string StatusText_NoDevice {
            get {
                return ResourceManager.GetString("StatusText_NoDevice", resourceCulture);
            }
        }
        
        public static string StatusText_NoMap {
            get {
                return ResourceManager.GetString("StatusText_NoMap", resourceCulture);
            }
        }
        
        public static string StatusText_SelectedAmcMesh {
            get {
                return ResourceManager.GetString("StatusText_SelectedAmcMesh", resourceCulture);
            }
        }
        
        public static string StatusText_SelectedOne {
            get {
                return ResourceManager.GetString("StatusText_SelectedOne", resourceCulture);
            }
        }
        
        public static string StatusText_SelectedTwo {
            get {
                return ResourceManager.GetString("StatusText_SelectedTwo", resourceCulture);
            }
        }
        
        public static string System_Device {
            get {
                return ResourceManager.GetString("System_Device", resourceCulture);
            }
        }
        
        public static string System_DeviceName {
            get {
                return ResourceManager.GetString("System_DeviceName", resourceCulture);
            }
        }
        
        public static string System_EthernetAddr {
            get {
                return ResourceManager.GetString("System_EthernetAddr", resourceCulture);
            }
        }
        
        public static string System_HopCount {
            get {
                return ResourceManager.GetString("System_HopCount", resourceCulture);
            }
        }
        
        public static string System_HostName {
            get {
                return ResourceManager.GetString("System_HostName", resourceCulture);
            }
        }
        
        public static string System_IPAddr {
            get {
                return ResourceManager.GetString("System_IPAddr", resourceCulture);
            }
        }
        
        public static string System_RootAPInfo {
            get {
                return ResourceManager.GetString("System_RootAPInfo", resourceCulture);
            }
        }
        
        public static string System_Version {
            get {
                return ResourceManager.GetString("System_Version", resourceCulture);
            }
        }
        
        public static string System_WlanAddr {
            get {
                return ResourceManager.GetString("System_WlanAddr", resourceCulture);
            }
        }
        
        public static string System_WlanAddr_24 {
            get {
                return ResourceManager.GetString("System_WlanAddr_24", resourceCulture);
            }
        }
        
        public static string System_WlanAddr_5 {
            get {
                return ResourceManager.GetString("System_WlanAddr_5", resourceCulture);
            }
        }
        
        public static string TabItem_General {
            get {
                return ResourceManager.GetString("TabItem_General", resourceCulture);
            }
        }
        
        public static string Text_FloorMapPath {
            get {
                return ResourceManager.GetString("Text_FloorMapPath", resourceCulture);
            }
        }
        
        public static string Text_FloorName {
            get {
                return ResourceManager.GetString("Text_FloorName", resourceCulture);
            }
        }
        
        public static string Text_RouteFIlter {
            get {
                return ResourceManager.GetString("Text_RouteFIlter", resourceCulture);
            }
        }
        
        public static string Title_Application {
            get {
                return ResourceManager.GetString("Title_Application", resourceCulture);
            }
        }
        
        public static string Title_Application_AWS {
            get {
                return ResourceManager.GetString("Title_Application_AWS", resourceCulture);
            }
        }
        
        public static string Title_DeviceSettingDialog {
            get {
                return ResourceManager.GetString("Title_DeviceSettingDialog", resourceCulture);
            }
        }
        
        public static string Title_DeviceSettingProgress {
            get {
                return ResourceManager.GetString("Title_DeviceSettingProgress", resourceCulture);
            }
        }
        
        public static string Title_FloorMapAddDialog {
            get {
                return ResourceManager.GetString("Title_FloorMapAddDialog", resourceCulture);
            }
        }
        
        public static string Title_FloorMapEditDialog {
            get {
                return ResourceManager.GetString("Title_FloorMapEditDialog", resourceCulture);
            }
        }
        
        public static string Title_HistoryProgress {
            get {
                return ResourceManager.GetString("Title_HistoryProgress", resourceCulture);
            }
        }
        
        public static string Title_MainWindow {
            get {
                return ResourceManager.GetString("Title_MainWindow", resourceCulture);
            }
        }
        
        public static string Title_MainWindow_AWS {
            get {
                return ResourceManager.GetString("Title_MainWindow_AWS", resourceCulture);
            }
        }
        
        public static string Title_OptionDialog {
            get {
                return ResourceManager.GetString("Title_OptionDialog", resourceCulture);
            }
        }
        
        public static string Title_Password {
            get {
                return ResourceManager.GetString("Title_Password", resourceCulture);
            }
        }
        
        public static string Title_RouteRefresh {
            get {
                return ResourceManager.GetString("Title_RouteRefresh", resourceCulture);
            }
        }
        
        public static string Title_SetFilterDialog {
            get {
                return ResourceManager.GetString("Title_SetFilterDialog", resourceCulture);
            }
        }
        
        public static string Title_TroubleShoot {
            get {
                return ResourceManager.GetString("Title_TroubleShoot", resourceCulture);
            }
        }
        
        public static string ToolTip_AddFloorMap {
            get {
                return ResourceManager.GetString("ToolTip_AddFloorMap", resourceCulture);
            }
        }
        
        public static string ToolTip_Cancel {
            get {
                return ResourceManager.GetString("ToolTip_Cancel", resourceCulture);
            }
        }
        
        public static string ToolTip_DeleteDevice {
            get {
                return ResourceManager.GetString("ToolTip_DeleteDevice", resourceCulture);
            }
        }
        
        public static string ToolTip_DeleteFloorMap {
            get {
                return ResourceManager.GetString("ToolTip_DeleteFloorMap", resourceCulture);
            }
        }
        
        public static string ToolTip_DevEther {
            get {
                return ResourceManager.GetString("ToolTip_DevEther", resourceCulture);
            }
        }
        
        public static string ToolTip_DeviceMove {
            get {
                return ResourceManager.GetString("ToolTip_DeviceMove", resourceCulture);
            }
        }
        
        public static string ToolTip_DeviceMoveExit {
            get {
                return ResourceManager.GetString("ToolTip_DeviceMoveExit", resourceCulture);
            }
        }
        
        public static string ToolTip_DeviceSetting {
            get {
                return ResourceManager.GetString("ToolTip_DeviceSetting", resourceCulture);
            }
        }
        
        public static string ToolTip_DevWlan {
            get {
                return ResourceManager.GetString("ToolTip_DevWlan", resourceCulture);
            }
        }
        
        public static string ToolTip_Done {
            get {
                return ResourceManager.GetString("ToolTip_Done", resourceCulture);
            }
        }
        
        public static string ToolTip_EditFloorMap {
            get {
                return ResourceManager.GetString("ToolTip_EditFloorMap", resourceCulture);
            }
        }
        
        public static string ToolTip_FitMode {
            get {
                return ResourceManager.GetString("ToolTip_FitMode", resourceCulture);
            }
        }
        
        public static string ToolTip_NextError {
            get {
                return ResourceManager.GetString("ToolTip_NextError", resourceCulture);
            }
        }
        
        public static string ToolTip_Option {
            get {
                return ResourceManager.GetString("ToolTip_Option", resourceCulture);
            }
        }
        
        public static string ToolTip_Play {
            get {
                return ResourceManager.GetString("ToolTip_Play", resourceCulture);
            }
        }
        
        public static string ToolTip_PrevError {
            get {
                return ResourceManager.GetString("ToolTip_PrevError", resourceCulture);
            }
        }
        
        public static string ToolTip_Reload {
            get {
                return ResourceManager.GetString("ToolTip_Reload", resourceCulture);
            }
        }
        
        public static string ToolTip_RouteFilter {
            get {
                return ResourceManager.GetString("ToolTip_RouteFilter", resourceCulture);
            }
        }
        
        public static string ToolTip_RouteRefresh {
            get {
                return ResourceManager.GetString("ToolTip_RouteRefresh", resourceCulture);
            }
        }
        
        public static string ToolTip_StatusHistory {
            get {
                return ResourceManager.GetString("ToolTip_StatusHistory", resourceCulture);
            }
        }
        
        public static string ToolTip_Stop {
            get {
                return ResourceManager.GetString("ToolTip_Stop", resourceCulture);
            }
        }
        
        public static string ToolTip_ZoomDown {
            get {
                return ResourceManager.GetString("ToolTip_ZoomDown", resourceCulture);
            }
        }
        
        public static string ToolTip_ZoomUp {
            get {
                return ResourceManager.GetString("ToolTip_ZoomUp", resourceCulture);
            }
        }
        
        public static string TroubleShoot_Label {
            get {
                return ResourceManager.GetString("TroubleShoot_Label", resourceCulture);
            }
        }
        
        public static string TroubleShoot_NoHistoryMsg {
            get {
                return ResourceManager.GetString("TroubleShoot_NoHistoryMsg", resourceCulture);
            }
        }
        
        public static string TroubleShoot_PlaySpeed_x1 {
            get {
                return ResourceManager.GetString("TroubleShoot_PlaySpeed_x1", resourceCulture);
            }
        }
        
        public static string TroubleShoot_PlaySpeed_x2 {
            get {
                return ResourceManager.GetString("TroubleShoot_PlaySpeed_x2", resourceCulture);
            }
        }
        
        public static string TroubleShoot_ProgressMsg {
            get {
                return ResourceManager.GetString("TroubleShoot_ProgressMsg", resourceCulture);
            }
        }
        
        public static string TroubleShoot_SpeedLabel {
            get {
                return ResourceManager.GetString("TroubleShoot_SpeedLabel", resourceCulture);
            }
        }
        
        public static string TroubleShoot_StationFormat {
            get {
                return ResourceManager.GetString("TroubleShoot_StationFormat", resourceCulture);
            }
        }
        
        public static string TroubleShoot_StatusTxt_Disconnected {
            get {
                return ResourceManager.GetString("TroubleShoot_StatusTxt_Disconnected", resourceCulture);
            }
        }
        
        public static string TroubleShoot_StatusTxt_NetworkError {
            get {
                return ResourceManager.GetString("TroubleShoot_StatusTxt_NetworkError", resourceCulture);
            }
        }
        
        public static string TroubleShoot_TimeText {
            get {
                return ResourceManager.GetString("TroubleShoot_TimeText", resourceCulture);
            }
        }
        
        public static string TroubleShoot_UnknownHost {
            get {
                return ResourceManager.GetString("TroubleShoot_UnknownHost", resourceCulture);
            }
        }
        
        public static string Unit_Second {
            get {
                return ResourceManager.GetString("Unit_Second", resourceCulture);
            }
        }
        
        public static string Version_Reserved {
            get {
                return ResourceManager.GetString("Version_Reserved", resourceCulture);
            }
        }
        
        public static string Version_Title {
            get {
                return ResourceManager.GetString("Version_Title", resourceCulture);
            }
        }
        
        public static string Web_URL {
            get {
                return ResourceManager.GetString("Web_URL", resourceCulture);
            }
        }
    }
}
