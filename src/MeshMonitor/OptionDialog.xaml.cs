/*
 * Code-behind for the options window: Enter runs the OK button's command, Escape runs the Cancel
 * button's, and key presses in a text box go to the same handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// Interaction logic for OptionDialog.xaml
	/// </summary>
	public partial class OptionDialog : Dialog
	{
		public OptionDialog()
		{
			this.InitializeComponent();
		}

		private void TextBoxKeyDown(object sender, KeyEventArgs e)
		{
			this.MainKeyDown(sender, e);
		}

		private void MainKeyDown(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Return)
			{
				// Execute is called directly, without asking CanExecute first.
				this.OkBtn.Command.Execute(this.OkBtn.CommandParameter);
			}
			else if(e.Key == Key.Escape)
			{
				this.CancelBtn.Command.Execute(this.CancelBtn.CommandParameter);
			}
		}
	}
}
