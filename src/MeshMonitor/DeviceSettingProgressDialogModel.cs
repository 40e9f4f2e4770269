/*
 * View model for the progress dialog, exposing a running flag and the OK and cancel commands that
 * a presenter fills in.
 */
using System.Windows.Input;

namespace Garlatix.MeshMonitor {
  public class DeviceSettingProgressDialogModel:ViewModel {
    #region プロパティ

    #region IsRunning

    private bool _isRunning;
    public bool IsRunning {
      get { return _isRunning; }
      set {
        if (_isRunning != value) {
          _isRunning = value;
          OnPropertyChanged(nameof(IsRunning));
        }
      }
    }
    #endregion

    /// <summary>
    /// OKボタン
    /// </summary>
    public ICommand OKButton { get; set; }
    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public ICommand CancelButton { get; set; }

    #endregion

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public DeviceSettingProgressDialogModel() {
      // A new model starts idle; the presenter turns IsRunning on when it sends the first command
      // and off when a result is reported.
      _isRunning = false;
    }
  }
}
