/*
 * Runs the dialog for adding or editing a floor map. The parameterless constructor builds the view
 * model, wires the browse, OK and Cancel commands as closures over this instance, and then creates
 * the dialog. The MapInfo constructor chains to it and records the original name and path. A null
 * _oldName is what marks add mode. OK validates the image with CheckFilePath, then adds a new
 * MapInfo or renames and re-paths the existing one through DataManager. ShowDialog clears the
 * dialog reference, so each presenter shows its dialog once.
 */
using Microsoft.Win32;
using Garlatix.MeshMonitor.Properties;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using WinForms = System.Windows.Forms;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// フロアマップ登録ツール
    /// FloorMapAddDialog表示クラス
    /// </summary>
    class FloorMapAddDialogPresenter
    {
        private string _oldName;
        private string _oldPath;
        /// <summary>
        /// Extensions accepted before the file itself is opened. The match is case-insensitive.
        /// </summary>
        private static string _imageExtensionPattern = @"\.(bmp|png|jpeg|jpg|jpe)$";
        /// <summary>
        /// Built on the first check and shared by all instances.
        /// </summary>
        private static Regex _extentionReg = null;
        private FloorMapAddDialog _dialog;
        private FloorMapAddDialogModel _viewModel;

        /// <summary>
        /// 新規追加用コンストラクター
        /// </summary>
        public FloorMapAddDialogPresenter()
        {
            _viewModel = new FloorMapAddDialogModel();
            _oldName = null;
            _oldPath = null;

            // Browse starts in the last folder used when that folder still exists, and on the
            // desktop otherwise.
            _viewModel.ReferenceButton = new RelayCommand(o =>
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = Resources.FloorMapDialog_Reference_Title;
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (string.IsNullOrEmpty(ProgramSettings.MainWindowCurrentDirectory) == false && Directory.Exists(ProgramSettings.MainWindowCurrentDirectory) == true)
                {
                    dialog.InitialDirectory = ProgramSettings.MainWindowCurrentDirectory;
                }
                dialog.Filter = Resources.Filter_ImageFile;
                dialog.FilterIndex = 1;

                if (dialog.ShowDialog() == true)
                {
                    //ファイル選択が完了した場合
                    if (string.IsNullOrEmpty(_viewModel.MapName) == true)
                    {//名称が指定されていない場合には、ファイルパスから名称部を作成して名称として入力する
                        string name = Path.GetFileNameWithoutExtension(dialog.FileName);

                        _viewModel.MapName = name;
                    }
                    _viewModel.MapPath = dialog.FileName;

                    // Remembers the folder so the next browse opens there.
                    ProgramSettings.MainWindowCurrentDirectory = Path.GetDirectoryName(dialog.FileName);
                }
            });

            _viewModel.OKButton = new RelayCommand(o =>
            {
                DataManager manager = DataManager.Instance;

                // Add mode: the path must pass CheckFilePath. CanExecute has already required it
                // to be non-empty.
                if (_oldName == null)
                {
                    if(CheckFilePath(_viewModel.MapPath) == false)
                    {
                        return;
                    }

                    //新規登録
                    MapInfo newMap = new MapInfo(_viewModel.MapName, _viewModel.MapPath);
                    // If AddMapInfo refuses, the invalid-name message is shown and the dialog
                    // stays open.
                    if (manager.AddMapInfo(newMap) == false)
                    {
                        //通常起こらない
                        MessageBox.Show(_dialog,
                            string.Format(Resources.Message_InvalidFloorName, newMap.Name),
                            App.Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return;
                    }
                }
                else
                {
                    // Edit mode: an empty path keeps the current image, so only a non-empty path
                    // is checked.
                    if(string.IsNullOrEmpty(_viewModel.MapPath) == false && CheckFilePath(_viewModel.MapPath) == false)
                    {
                        return;
                    }
                    //上書き登録
                    if (string.Compare(_oldName, _viewModel.MapName) != 0 && manager.MapList.ContainsKey(_viewModel.MapName))
                    {
                        // Renaming to a name already in MapList is refused. Keeping the same name
                        // skips this check.
                        MessageBox.Show(_dialog,
                            string.Format(Resources.Message_InvalidFloorName, _viewModel.MapName),
                            App.Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return;
                    }
                    // Wraps the original name and path, captured at construction, for
                    // ResetMapInfoName.
                    MapInfo oldInfo = new MapInfo(_oldName, _oldPath);

                    if (string.Compare(_oldName, _viewModel.MapName) != 0)
                    {
                        manager.ResetMapInfoName(_viewModel.MapName, oldInfo);
                    }
                    // Looked up under the current name, which after a rename is the new one.
                    MapInfo targetInfo = manager.MapList[_viewModel.MapName];

                    // A new path goes to ResetMapInfoPath. With no path, the entry is only passed
                    // to MapDataManager.UpdateMapInfo.
                    if(string.IsNullOrEmpty(_viewModel.MapPath) == false)
                    {
                        manager.ResetMapInfoPath(_viewModel.MapPath, targetInfo);
                    }else
                    {
                        MapDataManager.Instance.UpdateMapInfo(targetInfo);
                    }
                }
                // Reached only when every check passes. Each failure above returns early and
                // leaves the dialog open.
                _dialog.DialogResult = true;
                _dialog.Close();
            },
            o =>
            {
                // In edit mode, OK is enabled when the name is non-empty and either differs from
                // the original or comes with a new path. In add mode, both name and path are
                // required. Example: editing a map with its name unchanged and the path empty
                // keeps OK disabled.
                if(_oldName != null)
                {
                    if (string.IsNullOrEmpty(_viewModel.MapName) == false && 
                        (_viewModel.MapName != _oldName || string.IsNullOrEmpty(_viewModel.MapPath) == false))
                    {
                        return true;
                    }
                }else
                {
                    if (string.IsNullOrEmpty(_viewModel.MapName) == false && string.IsNullOrEmpty(_viewModel.MapPath) == false)
                    {
                        return true;
                    }
                }
                return false;
            });
            _viewModel.CancelButton = new RelayCommand(o =>
            {
                _dialog.DialogResult = false;
                _dialog.Close();
            });

            // Created last, after every command property is set. Those properties raise no
            // notices, so the bindings only see commands that exist by this point.
            _dialog = new FloorMapAddDialog(_viewModel);
            _dialog.Title = Resources.Title_FloorMapAddDialog;
        }
        /// <summary>
        /// 既存編集用コンストラクター
        /// </summary>
        /// <param name="editMap"></param>
        public FloorMapAddDialogPresenter(MapInfo editMap) : this()
        {
            _viewModel.MapName = editMap.Name;
            // In edit mode the path stays empty and the watermark shows in its place. An empty
            // path on OK keeps the current file.
            _viewModel.MapPath = null;
            _oldPath = editMap.FilePath;
            // A non-null value switches both the OK command and its CanExecute into edit mode.
            _oldName = editMap.Name;
            _viewModel.WaterMarkText = Resources.FloorMapDialog_DefaultSetting;

            _dialog.Title = Resources.Title_FloorMapEditDialog;
        }
        /// <summary>
        /// ファイルパスの内容チェック
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool CheckFilePath(string filePath)
        {
            //ファイルのチェック
            if (string.IsNullOrEmpty(filePath) == false && File.Exists(filePath) == false)
            {//不適切なファイルパス
                MessageBox.Show(_dialog,
                    Resources.Message_InvalidPath,
                    App.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            if (_extentionReg == null)
            {//ファイル拡張子の判定
                _extentionReg = new Regex(_imageExtensionPattern, RegexOptions.IgnoreCase);
            }
            // The extension must match the pattern: "plan.JPG" passes, "plan.gif" fails. An empty
            // path has an empty extension and fails here too.
            if (_extentionReg.IsMatch(Path.GetExtension(filePath)) == false)
            {
                MessageBox.Show(Resources.Message_ReadImageFailed,
                    App.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }


            // Any exception, whether Image.FromFile cannot decode the file or the format is not
            // BMP, JPEG or PNG, lands in the catch and shows the invalid-file message.
            try
            {
                //ImageFormatのチェック
                //*完全ではないが、中のヘッダーを軽くチェック
                using (Image bmp = Image.FromFile(filePath))
                {
                    if (bmp == null || 
                        (bmp.RawFormat.Equals(ImageFormat.Bmp) == false && bmp.RawFormat.Equals(ImageFormat.Jpeg) == false && bmp.RawFormat.Equals(ImageFormat.Png) == false))
                    {
                        throw new Exception();
                    }
                }

            }
            catch
            {//不正な図面
                MessageBox.Show(_dialog,
                    Resources.Message_InvalidFile,
                    App.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            // Last, the file must load through ImageControl.ReadImage. Only success matters; the
            // loaded bitmap is not kept.
            WriteableBitmap image = null;
            
            //イメージの読み込みチェック
            if(ImageControl.ReadImage(filePath, ref image) == false)
            {
                MessageBox.Show(Resources.Message_ReadImageFailed,
                    App.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ダイアログを表示
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public WinForms.DialogResult ShowDialog(Window owner)
        {
            // Makes the calling window the owner of the modal dialog.
            _dialog.Owner = owner;
            bool? result = _dialog.ShowDialog();
            // The reference is dropped after the dialog closes, so ShowDialog can be called only
            // once per presenter.
            _dialog = null;
            // Any result other than true maps to Cancel.
            if(result == true)
            {
                return WinForms.DialogResult.OK;
            }
            return WinForms.DialogResult.Cancel;
        }
    }
}
