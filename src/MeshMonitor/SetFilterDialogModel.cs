/*
 * View model for the filter dialog: exposes start and close commands for the view to bind,
 * assigned from outside, and an IsRunning flag that notifies only when its value changes.
 */
using System.Windows;
using System.Windows.Input;
using SR = Garlatix.Landerex.LanderexDefines;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// フィルタ初期化ダイアログのVM
    /// </summary>
    public class SetFilterDialogModel : ViewModel
    {
        /// <summary>
        /// 開始ボタンをクリックしたときのイベント
        /// </summary>
        public ICommand StartButtonClicked { get; set; }

        /// <summary>
        /// 閉じるボタンをクリックしたときのイベント
        /// </summary>
        public ICommand CloseButtonClicked { get; set; }

        /// <summary>
        /// ダイアログが動いているか
        /// </summary>
        private bool _isRunning;


        /// <summary>
        /// ダイアログが動いているかを取得・設定する
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }

            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SetFilterDialogModel()
        {
            // Goes through the setter, but the field already defaults to false, so no notification
            // is raised.
            IsRunning = false;
        }
    }
}
