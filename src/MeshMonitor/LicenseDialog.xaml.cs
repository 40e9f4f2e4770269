/*
 * Shows licence details in a dialog whose DataContext is the model passed in. The model holds
 * plain strings, which stay null when no licence was obtained.
 */
namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// ライセンス情報
    /// </summary>
    public partial class LicenseDialog : Dialog
    {
        public LicenseDialog(LicenseDialogModel viewModel)
        {
            // Set before InitializeComponent, so the bindings find the model as the XAML loads;
            // the setters raise no change notice, so fill the model first.
            DataContext = viewModel;
            InitializeComponent();
        }
    }

    /// <summary>
    /// ライセンス情報の表示内容 (ライセンスが得られないときは空)
    /// </summary>
    public class LicenseDialogModel : ViewModel
    {
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string LicenseKey { get; set; }

        /// <summary>
        /// 有効期限の表示 (日付、無期限、期限切れ、フリーライセンス)
        /// </summary>
        public string DateText { get; set; }
    }
}
