/*
 * Holds the dialog's bindable state: the map name, the image path, a watermark for the path box,
 * and the OK, Cancel and browse commands. The commands are plain properties assigned after
 * construction, so they must be set before the view binds to them. Each string setter raises
 * OnPropertyChanged only when its value actually changes.
 */
using System.Windows.Input;
using Garlatix.MeshMonitor;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// FloorMapAddDialog ViewModel 設定関連クラス
    /// </summary>
    public class FloorMapAddDialogModel : ViewModel
    {
        private string _mapName;

        /// <summary>
        /// 名称
        /// </summary>
        public string MapName
        {
            get
            {
                return _mapName;
            }

            set
            {
                if(_mapName != value)
                {
                    _mapName = value;
                    OnPropertyChanged("MapName");
                }
            }
        }

        private string _mapPath;

        /// <summary>
        /// 図面パス
        /// </summary>
        public string MapPath
        {
            get
            {
                return _mapPath;
            }

            set
            {
                if(_mapPath != value)
                {
                    _mapPath = value;
                    OnPropertyChanged("MapPath");
                }
            }
        }

        /// <summary>
        /// OKボタンで実行するコマンド
        /// </summary>
        public ICommand OKButton { get; set; }

        /// <summary>
        /// Cancelボタンで実行するコマンド
        /// </summary>
        public ICommand CancelButton { get; set; }

        /// <summary>
        /// 参照ボタンで実行するコマンド
        /// </summary>
        public ICommand ReferenceButton { get; set; }

        private string _waterMarkText;

        /// <summary>
        /// 図面パスのWaterMark
        /// </summary>
        public string WaterMarkText
        {
            get
            {
                return _waterMarkText;
            }
            set
            {
                if (_waterMarkText != value)
                {
                    _waterMarkText = value;
                    OnPropertyChanged("WaterMarkText");
                }
            }
        }

        public FloorMapAddDialogModel()
        {
            // Writes the field directly, so no notice is raised. The watermark stays null unless
            // edit mode sets one.
            _waterMarkText = null;
        }
    }
}
