/*
 * Code-behind for the password prompt: exposes the typed password, read from the password box on
 * demand, and lets Enter press OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlatix.MeshMonitor {
  /// <summary>
  /// PasswordDialog.xaml の相互作用ロジック
  /// </summary>
  public partial class PasswordDialog:Dialog {
    public PasswordDialog(PasswordDialogModel viewModel) {
      this.DataContext = viewModel;

      // 初期化
      InitializeComponent();
    }

    public string Password {
      get { return Text_Password.Password; }
    }

    private void MainKeyDown(object sender, KeyEventArgs e) {
      // Enter runs the OK button's command only while the button is enabled, so it follows the
      // same path and checks as a click.
      if (e.Key == Key.Return && Button_OK.IsEnabled) {
        Button_OK.Command.Execute(Button_OK.CommandParameter);
      }
    }
  }
}
