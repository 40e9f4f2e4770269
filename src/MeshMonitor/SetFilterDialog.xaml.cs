/*
 * Code-behind that sets the given view model as DataContext before InitializeComponent, so
 * bindings resolve against it when the markup loads.
 */
using System.Windows;
using System.Windows.Controls;
using LANDEREX = Garlatix.Landerex;
using SR = Garlatix.Landerex.LanderexDefines;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// Interaction logic for SetFilterDialog.xaml
    /// </summary>
    public partial class SetFilterDialog : Dialog
    {
        public SetFilterDialog(SetFilterDialogModel viewModel)
        {
            this.DataContext = viewModel;

            InitializeComponent();
        }
    }
}
