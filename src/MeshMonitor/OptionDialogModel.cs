/*
 * View model for the options window, bound to one OptionSettingData object whose fields its
 * properties read and write directly. The interval appears twice: IntervalTime holds the raw text
 * box text and IntervalTimeValue holds the number. A change through either raises change notices
 * for both. SetViewData swaps in the object to edit, so edits land in whatever object the caller
 * passed.
 */
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
	public class OptionDialogModel : ViewModel
	{
		private ProgramSettings.SettingData.OptionSettingData _viewSet;

		private string _brightness;
		private string _interval;

		/// <summary>
		/// Text that does not parse, such as "abc", is kept for display but leaves the stored
		/// interval as it was and raises no notice; "15" stores 15 if it differs.
		/// </summary>
		public string IntervalTime
		{
			get//view交換用。バインド先
			{
				return this._interval;
			}
			set
			{
				this._interval = value;

				int interval = 0;
				if(int.TryParse(value, out interval) && interval != this._viewSet.IntervalTime)
				{
					this._viewSet.IntervalTime = interval;
					this.OnPropertyChanged("IntervalTime");
					this.OnPropertyChanged("IntervalTimeValue");
				}
			}
		}

		public int IntervalTimeValue
		{
			get
			{
				return this._viewSet.IntervalTime;
			}
			set
			{
				// The number and its text copy are updated together so the text box shows the new
				// value after Up/Down steps.
				if(value != this._viewSet.IntervalTime)
				{
					this._viewSet.IntervalTime = value;
					this._interval = value.ToString();

					this.OnPropertyChanged("IntervalTime");
					this.OnPropertyChanged("IntervalTimeValue");
				}
			}
		}
		public bool ShowColorBar
		{
			get { return this._viewSet.ShowColorBar; }
			set
			{
				if(value != this._viewSet.ShowColorBar)
				{
					this._viewSet.ShowColorBar = value;
					this.OnPropertyChanged("ShowColorBar");
				}
			}
		}

		public bool UseBrightness
		{
			get
			{
				return this._viewSet.UseBrightness;
			}
			set
			{
				if(value != this._viewSet.UseBrightness)
				{
					this._viewSet.UseBrightness = value;
					this.OnPropertyChanged("UseBrightness");
				}
			}
		}

		public int BrightnessValue
		{
			get
			{
				return this._viewSet.Brightness;
			}
			set
			{
				if(value != _viewSet.Brightness)
				{
					_viewSet.Brightness = value;
					_brightness = value.ToString();
					OnPropertyChanged("Brightness");
					OnPropertyChanged("BrightnessValue");
				}
			}
		}

		public ICommand NumericUpDown { get; set; }

		public ICommand OKButton { get; set; }

		public ICommand CancelButton { get; set; }

		public ICommand ApplyButton { get; set; }

		public OptionDialogModel()
		{
			this._viewSet = new ProgramSettings.SettingData.OptionSettingData(true);
			this._interval = this._viewSet.IntervalTime.ToString();
			this._brightness = this._viewSet.Brightness.ToString();
		}

		public void SetViewData(ProgramSettings.SettingData.OptionSettingData viewSet)
		{
			this._viewSet = viewSet;
			this._interval = this._viewSet.IntervalTime.ToString();
			this._brightness = this._viewSet.Brightness.ToString();
			// An empty property name tells WPF bindings that every property may have changed, so
			// the whole view rereads the new object.
			this.OnPropertyChanged("");
		}
	}
}
