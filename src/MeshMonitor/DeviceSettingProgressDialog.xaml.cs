/*
 * Code-behind for the progress dialog: binds the given model, builds the XAML content and sets a
 * default title that a presenter may replace.
 */
namespace Garlatix.MeshMonitor {
  /// <summary>
  /// DeviceSettingProgressDialog.xaml の相互作用ロジック
  /// </summary>
  public partial class DeviceSettingProgressDialog:Dialog {
    public DeviceSettingProgressDialog(DeviceSettingProgressDialogModel model) {
      this.DataContext = model;

      // 初期化
      InitializeComponent();

      Title = App.Title;
    }
  }
}
