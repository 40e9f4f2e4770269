/*
 * Code-behind for the device settings window: it takes the view model as its DataContext and maps
 * Return and Escape to the commands bound to its OK and Cancel buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// DeviceSettingDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class DeviceSettingDialog : Dialog
    {
        public DeviceSettingDialog(DeviceSettingDialogModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            MainKeyDown(sender, e);
        }

        private void MainKeyDown(object sender, KeyEventArgs e)
        {
            // Return runs OK only while that button is enabled, so the keyboard cannot get past a
            // disabled OK.
            if (e.Key == Key.Return && Button_OK.IsEnabled)
            {
                Button_OK.Command.Execute(Button_OK.CommandParameter);
            }
            else if (e.Key == Key.Escape)
            {
                Button_Cancel.Command.Execute(Button_Cancel.CommandParameter);
            }
        }
    }
}
