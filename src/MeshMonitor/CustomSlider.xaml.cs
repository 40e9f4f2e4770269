/*
 * Implements a zoom control that keeps a slider, a combo box of preset percentages and a
 * percentage text field in step. Outside code sets Value or Position, and each one's change
 * callback copies it into the other. The slider's change handler selects the matching preset in
 * the combo. For a value that is not a preset, it clears the selection and shows the percentage as
 * text. The up and down buttons, and ZoomUp and ZoomDown, move the slider to the next preset, and
 * IsFitMode is cleared by each button step and by any slider change that does not follow a change
 * of Value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// CustomSlider.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomSlider : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        static readonly System.Collections.ObjectModel.ReadOnlyCollection<int> ScaleList =
            new System.Collections.Generic.List<int> { 50, 75, 100, 125, 150, 175, 200, 250, 300, 400 }.AsReadOnly();

        /// <summary>
        /// An index in this list is used directly as Combo.SelectedIndex, so its order has to match
        /// the combo's items. The descending order is also what the buttons step through: index + 1
        /// zooms out and index - 1 zooms in.
        /// </summary>
        static readonly System.Collections.ObjectModel.ReadOnlyCollection<int> ComboScaleList =
            new System.Collections.Generic.List<int> { 400, 300, 250, 200, 175, 150, 125, 100, 75, 50 }.AsReadOnly();

        string _scaleText;
        /// <summary>
        /// Zoom percentage, default 100; its change callback mirrors it into Position.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(int),
            typeof(CustomSlider),
            new FrameworkPropertyMetadata(100, OnValueChanged));

        public int Value
        {
            get
            {
                return (int)GetValue(ValueProperty);
            }
            set
            {
                if (Value != value)
                {
                    SetValue(ValueProperty, value);
                }
            }
        }


        /// <summary>
        /// Kept equal to Value: each property's callback copies it into the other, and the copy
        /// back stops because the setter finds no difference.
        /// </summary>
        public static readonly DependencyProperty PositionProperty
            = DependencyProperty.Register(
            "Position",
            typeof(int),
            typeof(CustomSlider),
            new FrameworkPropertyMetadata(100, OnPositionChanged));

        public int Position
        {
            get
            {
                return (int)GetValue(PositionProperty);
            }
            set
            {
                if (Position != value)
                {
                    SetValue(PositionProperty, value);
                }
            }
        }
        
        public static readonly DependencyProperty IsFitModeProperty = DependencyProperty.Register(
            "IsFitMode",
            typeof(bool),
            typeof(CustomSlider),
            new PropertyMetadata(false));

        public bool IsFitMode
        {
            get
            {
                return (bool)GetValue(IsFitModeProperty);
            }
            set
            {
                SetValue(IsFitModeProperty, value);
            }
        }
       
        public string ScaleString
        {
            get { return _scaleText; }

            set
            {
                if (_scaleText != value)
                {
                    _scaleText = value;
                    OnPropertyChanged("ScaleString");
                }
            }
        }

        public CustomSlider()
        {
            InitializeComponent();

            // Bindings in the markup resolve against this control's own properties, such as
            // ScaleString.
            DataContext = this;
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as CustomSlider;
            if (control != null)
            {
                // Marks the coming slider change as caused by Value, so Slider_ValueChanged keeps
                // IsFitMode; that handler clears the flag again.
                control._updateNotMyself = true;
                control.Position = control.Value;
            }
        }

        private static void OnPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as CustomSlider;
            if (control != null)
            {
                control.Value = control.Position;
            }
        }

        public void ZoomUp()
        {
            // The button handlers ignore sender and arguments, so null is passed for both.
            Button_Up_Clicked(null, null);
        }

        public void ZoomDown()
        {
            Button_Down_Clicked(null, null);
        }

        private void SetButtonStatus()
        {
            if (Slider.Value == Slider.Minimum)
            {
                Button_Down.IsEnabled = false;
            }
            else
            {
                Button_Down.IsEnabled = true;
            }

            if (Slider.Value == Slider.Maximum)
            {
                Button_Up.IsEnabled = false;
            }
            else
            {
                Button_Up.IsEnabled = true;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(
                    this,
                    new System.ComponentModel.PropertyChangedEventArgs(
                        propertyName
                    )
                );
            }
        }

        /// <summary>
        /// Sliderの値が変更され時の処理。
        /// Comboboxの値と現在の値が一致する場合は、Comboboxの項目を切り替える
        /// </summary>
        protected void Slider_ValueChanged(object sender, System.EventArgs e)
        {
            // Slider values are doubles; Convert.ToInt32 rounds, so 99.6 becomes 100 and selects
            // that preset.
            var value = System.Convert.ToInt32(Slider.Value);

            if (Combo != null)
            {
                var scaleIndex = ComboScaleList.IndexOf(value);
                
                // IndexOf gives -1 for a value that is not a preset, which clears the combo's
                // selection; e.g. 110 leaves nothing selected and shows "110%".
                Combo.SelectedIndex = scaleIndex;
                if (scaleIndex < 0)
                {
                    ScaleString = $"{value}%";
                    
                    if (ScaleTextView != null)
                        ScaleTextView.Visibility = Visibility.Visible;
                }
                else
                {
                    if (ScaleTextView != null)
                        ScaleTextView.Visibility = Visibility.Hidden;
                }
            }

            // Any change not flagged by OnValueChanged, such as a drag or a combo choice, ends fit
            // mode; the flag is then reset so it covers only this one change.
            if (!_updateNotMyself)
            {
                IsFitMode = false;
            }
            _updateNotMyself = false;
        }

        /// <summary>
        /// ComboBoxの選択が変更された時の処理。
        /// ComboBoxの値と異なる場合のみ値を変更する(Slider_ValueChanged()で再度呼び出される)
        /// </summary>
        protected void ComboSelectionChanged(object sender, System.EventArgs e)
        {
            int scaleIndex = Combo.SelectedIndex;
            if (scaleIndex < 0)
            {
                // With nothing selected, show the slider's own value as text instead, truncated by
                // the cast.
                ScaleString = $"{(int)Slider.Value}%";
                
                if (ScaleTextView != null)
                    ScaleTextView.Visibility = Visibility.Visible;
                
                return;
            }

            if(ScaleTextView != null)
                ScaleTextView.Visibility = Visibility.Hidden;

            int scale = ComboScaleList[scaleIndex];
            if( Slider != null ) Slider.Value = scale;
        }

        bool _updateNotMyself;

        protected void Button_Down_Clicked(object sender, System.EventArgs e)
        {
            if (Slider.Value <= Slider.Minimum)
            {
                return;
            }
            // For a value between presets, find the smallest preset above it: with 110, Last over
            // the descending list picks 125 at index 6, so the step down lands on index 7, which
            // is 100. A value that is a preset, such as 100 at index 7, steps to 75.
            int Index = ComboScaleList.IndexOf((int)Slider.Value);
            if (Index < 0)
            {
                int value = System.Linq.Enumerable.Last(ComboScaleList, scale => scale > (int)Slider.Value);
                Index = ComboScaleList.IndexOf(value);
            }
            // The last entry, 50, has nothing below it.
            if (Index >= ComboScaleList.Count - 1 || Index < -1)
            {
                return;
            }

            Slider.Value = ComboScaleList[Index + 1];
            IsFitMode = false;
        }

        protected void Button_Up_Clicked(object sender, System.EventArgs e)
        {
            if (Slider.Value >= Slider.Maximum)
            {
                return;
            }
            // For a value between presets, the index is set one past the smallest preset above it,
            // so the step up lands on that preset: 110 gives index 7 and moves to 125 at index 6.
            // A preset such as 100 at index 7 also moves to 125.
            int Index = ComboScaleList.IndexOf((int)Slider.Value);
            if (Index < 0)
            {
                int value = System.Linq.Enumerable.Last(ComboScaleList, scale => scale > (int)Slider.Value);
                Index = ComboScaleList.IndexOf(value) + 1;
            }
            // Index 0 is 400, the largest preset, with nothing above it.
            if (Index > ComboScaleList.Count || Index <= 0)
            {
                return;
            }
            Slider.Value = ComboScaleList[Index - 1];
            IsFitMode = false;
        }

        #region INotifyPropertyChanged メンバ

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
