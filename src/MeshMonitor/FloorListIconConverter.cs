using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 機器アイコン画像の選択。フロアツリーではノードのアイコン
    /// (Node.Type, Node.DeviceStatus, Node.IsSelected の順に受け取る)
    /// </summary>
    public class FloorListIconConverter : IMultiValueConverter
    {
        /// <summary>
        /// アイコン画像の置き場所 (プログラムのリソース)
        /// </summary>
        private const string IconFolder = "pack://application:,,,/MeshMonitor;component/Resources/Images/";

        /// <summary>
        /// ファイル名に使うモード名 (列挙子の名前)
        /// </summary>
        public static string GetModeTypeName(DeviceModeType modeType)
        {
            return modeType.ToString();
        }

        /// <summary>
        /// ファイル名に使う状態名。見つかっている機器は "Running"、エラーは "NotFound"、
        /// そのほかは "Unknown" (DeviceLogIconConverter と同じ区分)
        /// </summary>
        public static string GetStatusName(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.DeviceFound:
                    return "Running";
                case DeviceStatus.DeviceError:
                    return "NotFound";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// リソースのアイコン画像を読み込む
        /// </summary>
        /// <param name="fileName">Resources/Images 内のファイル名</param>
        public static ImageSource GetNodeIcon(string fileName)
        {
            return new BitmapImage(new Uri(IconFolder + fileName, UriKind.Absolute));
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Until every value is bound (a value may still be DependencyProperty.UnsetValue)
            // no icon is shown.
            if (values.Length != 3 || !(values[0] is DeviceModeType modeType) || !(values[1] is DeviceStatus status) || !(values[2] is bool selected))
            {
                return null;
            }
            // Example: a selected, found mesh point gives "MeshPoint_Running_List_Select.png".
            string isSelect = selected ? "_Select" : "";
            return GetNodeIcon($"{GetModeTypeName(modeType)}_{GetStatusName(status)}_List{isSelect}.png");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
