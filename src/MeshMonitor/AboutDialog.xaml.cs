using System.Reflection;
using System.Windows;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// バージョン情報
    /// </summary>
    public partial class AboutDialog : Dialog
    {
        public AboutDialog(Window owner)
        {
            InitializeComponent();

            Owner = owner;
            // For example "Version 1.0.0.0".
            VersionText.Text = string.Format("{0} {1}", Properties.Resources.Version_Title, Assembly.GetExecutingAssembly().GetName().Version);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Hiding ends ShowDialog and keeps the window for the next time.
            Hide();
        }
    }
}
