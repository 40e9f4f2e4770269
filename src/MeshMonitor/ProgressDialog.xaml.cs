/*
 * Shows a title and message over a progress bar. Code closes it and can stop the bar through
 * IsIndeterminate.
 */
namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 処理中の表示 (コードからのみ閉じる)
    /// </summary>
    public partial class ProgressDialog : Dialog
    {
        /// <summary>
        /// プログレスバーを動かすか (エラー表示の前に止める)
        /// </summary>
        public bool IsIndeterminate
        {
            get { return Progress.IsIndeterminate; }
            set { Progress.IsIndeterminate = value; }
        }

        public ProgressDialog(string title, string message)
        {
            InitializeComponent();

            // Set after InitializeComponent, because Label_Text exists only once the XAML has
            // loaded.
            Title = title;
            Label_Text.Content = message;
        }
    }
}
