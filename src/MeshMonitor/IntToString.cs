/*
 * WPF binding converter between a number and its text; text that cannot be parsed reads back as 0.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Garlatix.MeshMonitor
{
    // 数値と文字列変換クラス
    public class IntToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "12" gives 12, while "12a" gives 0.
            int outValue = 0;
            return
                int.TryParse(value.ToString(), out outValue) ? outValue : 0;
        }
    }
}
