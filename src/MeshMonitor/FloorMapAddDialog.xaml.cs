/*
 * View code for the floor-map dialog. The path box accepts a dropped file, and pressing Return
 * runs the OK command only while the OK button is enabled. Keyboard entry therefore passes the
 * same CanExecute check as a click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// FloorMapAddDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class FloorMapAddDialog : Dialog
    {
        public FloorMapAddDialog(FloorMapAddDialogModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void FilePath_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Only file-drop data gets the copy cursor. Marking the event handled stops the text
            // box's own drag handling from replacing that effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) == true)
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void FilePath_Drop(object sender, DragEventArgs e)
        {
            string[] paths = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            if (paths == null)
            {
                return;
            }

            // When several files are dropped, only the first path is used.
            this.FilePath.Text = paths[0];

            // Asks the commands to re-check CanExecute, so the OK button can become enabled once
            // the path is filled.
            CommandManager.InvalidateRequerySuggested();
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            MainKeyDown(sender, e);
        }
        private void MainKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Button_OK.IsEnabled == true)
                {
                    Button_OK.Command.Execute(Button_OK.CommandParameter);
                }
            }
        }
    }
}
