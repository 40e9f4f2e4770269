using System.Windows;
using System.Windows.Controls;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// MetricsColorBar.xaml の相互作用ロジック
    /// </summary>
    public partial class MetricsColorBar : UserControl
    {
        /// <summary>
        /// Loads the markup, which draws the colour bar: its title, the gradient of line colours and its labels.
        /// </summary>
        public MetricsColorBar()
        {
            InitializeComponent();
        }
    }
}
