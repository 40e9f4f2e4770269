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
        /// Loads the markup, which holds only an empty Grid.
        /// </summary>
        public MetricsColorBar()
        {
            InitializeComponent();
        }
    }
}
