/*
 * View model for the password prompt, carrying the device name and Ethernet address shown in the
 * dialog plus the OK and cancel commands.
 */
using System.Windows.Input;

namespace Garlatix.MeshMonitor {
  public class PasswordDialogModel:ViewModel {
    #region プロパティ

    #region DeviceName

    private string _name;
    public string DeviceName {
      get { return _name; }
      set {
        if (_name != value) {
          _name = value;
          OnPropertyChanged(nameof(DeviceName));
        }
      }
    }
    #endregion

    #region EthernetAddress

    private string _ethernetAddress;
    public string EthernetAddress {
      get { return _ethernetAddress; }
      set {
        if (_ethernetAddress != value) {
          _ethernetAddress = value;
          OnPropertyChanged(nameof(EthernetAddress));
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
    public PasswordDialogModel() {
      // Both fields start null until a presenter fills them. The password itself is never held in
      // this model.
      _name = null;
      _ethernetAddress = null;
    }
  }
}
