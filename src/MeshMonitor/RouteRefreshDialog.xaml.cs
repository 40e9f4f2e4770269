/*
 * Code-behind that sets the given model as DataContext before loading the markup, then sets the
 * title to App.Title.
 */
using System.Windows;
using System.Windows.Controls;


namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// Interaction logic for RouteRefreshDialog.xaml
    /// </summary>
    public partial class RouteRefreshDialog : Dialog
    {
        public RouteRefreshDialog(RouteRefreshDialogModel model)
        {
            this.DataContext = model;

            InitializeComponent();

            Title = App.Title;
        }
    }
}
