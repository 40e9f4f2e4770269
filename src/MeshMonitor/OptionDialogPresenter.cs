/*
 * Runs the options dialog against the stored ProgramSettings. ReadOptions copies the stored values
 * into a baseline and into a clone that the view model edits, and Apply is enabled while the two
 * differ. WriteOptions checks the interval range, stores and saves the edited values, then raises
 * SettingChanged, whose handler can cancel and so roll the stored values back. After a write that
 * is not cancelled, the baseline becomes a copy of the edited values. ShowDialog must run first,
 * since the commands rely on the objects ReadOptions creates.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
	public class SettingChangedEventArgs : EventArgs
	{
		public bool IsCanceled { get; set; }

		public SettingChangedEventArgs()
		{
			this.IsCanceled = false;
		}
	}

	public class OptionDialogPresenter
	{
		private OptionDialog _dialog = null;
		private OptionDialogModel _viewModel = null;

		private ProgramSettings.SettingData.OptionSettingData _viewSet = null;
		private ProgramSettings.SettingData.OptionSettingData _baseSet = null;

		#region イベント

		public event EventHandler<SettingChangedEventArgs> SettingChanged = null;

		#endregion//イベント /////////////////////////////////////////////////////////////////////////////////////

		public OptionDialogPresenter()
		{
			this._viewModel = new OptionDialogModel();

			// The parameter "Up" or "Down" steps the interval by one, and CanExecute disables each
			// direction at MAX_INTERVAL or MIN_INTERVAL. A missing or other parameter does nothing
			// but leaves the command enabled.
			this._viewModel.NumericUpDown = new RelayCommand(
				(o) =>
				{
					var str = o as string;

					if(string.IsNullOrEmpty(str))
					{
						return;
					}

					switch(str)
					{
					case "Up":
						this._viewModel.IntervalTimeValue++;
						break;

					case "Down":
						this._viewModel.IntervalTimeValue--;
						break;
					}
				},
				(o) =>
				{
					var str = o as string;

					if(string.IsNullOrEmpty(str))
					{
						return true;
					}

					switch(str)
					{
					case "Up":
						return !(this._viewModel.IntervalTimeValue >= ProgramSettings.SettingData.OptionSettingData.MAX_INTERVAL);

					case "Down":
						return !(this._viewModel.IntervalTimeValue <= ProgramSettings.SettingData.OptionSettingData.MIN_INTERVAL);
					}

					return true;
				});


			this._viewModel.OKButton = new RelayCommand(
				(o) =>
				{
					if(WriteOptions())
					{
						DialogClose();
					}
				});

			this._viewModel.ApplyButton = new RelayCommand(
				(o) => { WriteOptions(); },
				(o) =>
				{
					return !this._viewSet.Equals(this._baseSet);
				});

			// Rereading replaces the edited copy with the stored values, so unapplied edits are
			// dropped; values already written by Apply stay stored.
			this._viewModel.CancelButton = new RelayCommand(
				(o) =>
				{
					ReadOptions();
					DialogClose();
				});

			// Any property change makes WPF re-ask every command's CanExecute, which keeps Apply
			// and the Up/Down buttons in step with the edits.
			this._viewModel.PropertyChanged += (s, e) =>
			{
				CommandManager.InvalidateRequerySuggested();
			};
		}

		private void ReadOptions()
		{
			this._baseSet = new ProgramSettings.SettingData.OptionSettingData()
			{
				IntervalTime = ProgramSettings.OptionIntervalTime,
				UseBrightness = ProgramSettings.OptionUseBrightness,
				Brightness = ProgramSettings.OptionBrightness,
				ShowColorBar = ProgramSettings.OptionShowColorBar
			};

			this._viewSet = (ProgramSettings.SettingData.OptionSettingData)this._baseSet.Clone();

			this._viewModel.SetViewData(this._viewSet);
		}

		private bool CheckEntries()
		{
			if(this._viewModel.IntervalTimeValue < ProgramSettings.SettingData.OptionSettingData.MIN_INTERVAL || this._viewModel.IntervalTimeValue > ProgramSettings.SettingData.OptionSettingData.MAX_INTERVAL)
			{
				MessageBox.Show(this._dialog, Properties.Resources.OptionDialog_IntervalError, App.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			return true;
		}

		private bool WriteOptions()
		{
			// With nothing changed this counts as success, so OK simply closes.
			if(this._viewSet.Equals(this._baseSet))
			{
				return true;
			}

			if(!CheckEntries())
			{
				return false;
			}

			ProgramSettings.OptionIntervalTime = this._viewSet.IntervalTime;
			ProgramSettings.OptionShowColorBar = this._viewSet.ShowColorBar;

			ProgramSettings.OptionUseBrightness = this._viewSet.UseBrightness;

			// With brightness turned off, the stored brightness keeps its earlier value.
			if(this._viewSet.UseBrightness)
			{
				ProgramSettings.OptionBrightness = this._viewSet.Brightness;
			}

			ProgramSettings.Save();

			if(this.SettingChanged != null)
			{
				var args = new SettingChangedEventArgs();
				this.SettingChanged(this, args);

				if(args.IsCanceled)
				{
					ProgramSettings.OptionIntervalTime = this._baseSet.IntervalTime;
					ProgramSettings.OptionShowColorBar = this._baseSet.ShowColorBar;

					ProgramSettings.OptionUseBrightness = this._baseSet.UseBrightness;

					// Brightness is restored wherever it was written above.
					if(this._viewSet.UseBrightness)
					{
						ProgramSettings.OptionBrightness = this._baseSet.Brightness;
					}

					ProgramSettings.Save();

					// Returning false keeps the dialog open on OK. The baseline is left as it was,
					// so Apply stays enabled.
					return false;
				}
			}

			this._baseSet = (ProgramSettings.SettingData.OptionSettingData)this._viewSet.Clone();

			return true;
		}


		public void ShowDialog(Window owner)
		{
			// The options are read before the view binds, as Apply's CanExecute compares them.
			ReadOptions();

			this._dialog = new OptionDialog();
			this._dialog.DataContext = this._viewModel;

			this._dialog.Owner = null;
			this._dialog.Owner = owner;

			this._dialog.ShowDialog();
		}

		public void DialogClose()
		{
			this._dialog.Close();
			this._dialog = null;
		}
	}
}
