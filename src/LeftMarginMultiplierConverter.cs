/*
 * Turns a TreeViewItem into a left margin equal to Length times the depth that
 * ExpandedFunctions.GetDepth returns for it, which indents each item by its level. A value that is
 * not a TreeViewItem gives a zero margin, and ConvertBack is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Garlatix
{
    /// <summary>
    /// TreeViewの階層分左に空間を作る
    /// </summary>
    public class LeftMarginMultiplierConverter : IValueConverter
    {
        public double Length { get; set; }

        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = value as TreeViewItem;
            if (item == null)
            {
                return new Thickness(0);
            }
            // If GetDepth returns 2 and Length is 19, the margin is Thickness(38, 0, 0, 0).
            return new Thickness(Length * ExpandedFunctions.GetDepth(item), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
