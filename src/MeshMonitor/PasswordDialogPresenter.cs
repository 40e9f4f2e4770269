/*
 * Shows the password prompt modally and returns what was entered. The OK command copies the
 * password from the dialog before it closes, and ShowDialog returns it only when the dialog result
 * is true.
 */
using System.Windows;

using Garlatix.Landerex;

namespace Garlatix.MeshMonitor {
  public class PasswordDialogPresenter {
    /// <summary>
    /// ダイアログ
    /// </summary>
    private PasswordDialog _dialog;

    private PasswordDialogModel _viewModel;

    private string _password;

    #region コンストラクタ

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public PasswordDialogPresenter() {
      _viewModel = new PasswordDialogModel();
      _viewModel.OKButton = new RelayCommand((o) => {
        _password = _dialog.Password;
        // An empty box still yields "" rather than null, so the caller can tell an empty password
        // from a cancelled prompt.
        if (string.IsNullOrEmpty(_password)) {
          _password = "";
        }
        _dialog.DialogResult = true;
        _dialog.Close();
      });
      _viewModel.CancelButton = new RelayCommand((o) => {
        _dialog.DialogResult = false;
        _dialog.Close();
      });
      _dialog = new PasswordDialog(_viewModel);
    }

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public PasswordDialogPresenter(Device device, LanderexSocket socket)
      : this() {
      _viewModel.DeviceName = device.HostName;
      _viewModel.EthernetAddress = device.EthernetAddress;
    }

    #endregion

    /// <summary>
    /// ダイアログを開いて、パスワードを取得します。
    /// </summary>
    public string ShowDialog(Window owner) {
      _dialog.Owner = owner;

      // パスワードを取得
      bool? result = _dialog.ShowDialog();

      // ダイアログ非表示
      _dialog = null;

      // 結果を返します
      if (result != null && (bool)result == true) {
        return _password;
      }
      // Cancel, closing the window, or a null result all return null.
      return null;
    }
  }
}
