using System;
using System.Windows.Data;
using System.Globalization;

namespace Garlatix.MeshMonitor
{
    // 拡大率 (%) と倍率の変換クラス
    /// <summary>
    /// Binds MapControl.CanvasScale (a factor, e.g. 1.22) to a window model's ScaleValue (a
    /// percentage, e.g. 122), so the fitted scale of floor fit becomes the window's scale.
    /// </summary>
    public class PercentToScale : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value / 100D;
        }

        /// <summary>
        /// Rounds, as the factor is a two-decimal value that doubles do not hold exactly, e.g.
        /// 0.29 × 100 is 28.999999999999996 and becomes 29.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)Math.Round((double)value * 100);
        }
    }
}
