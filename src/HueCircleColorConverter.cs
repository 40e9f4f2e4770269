/*
 * Converts a UInt32 within a range into a fully saturated colour that lies along the hue wheel
 * between a start hue and an end hue. Convert clamps the value to the range, scales it onto 512
 * steps and passes the step to GetColor. GetColor interpolates the hue in the chosen direction and
 * turns it into RGB with saturation and value at their maximum. The range comes from the
 * constructor unless a "min,max" string is passed as the converter parameter. ConvertBack is not
 * supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace Garlatix
{
    /// <summary>
    /// 色相環から色を決める
    /// </summary>
    public class HueCircleColorConverter : IValueConverter
    {
        public enum ColorDirection
        {
            Clockwise = 0,
            Counterclockwise,
        }
        /// <summary>
        /// The enum values are hue angles in degrees.
        /// </summary>
        public enum HueCirclePoint
        {
            Red = 0,
            Orange = 30,
            Yellow = 60,
            YellowGreen = 90,
            Green = 120,
            Cyan = 180,
            Blue = 240,
            Magenta = 300,
        }

        /// <summary>
        /// The range is scaled onto this many steps, which sets how finely the hue varies.
        /// </summary>
        private const int Step = 512;
        /// <summary>
        /// The only constructor assigns Begin, End and Direction, so these initial values are
        /// replaced.
        /// </summary>
        private float Begin = (int)HueCirclePoint.Green;
        private float End;
        private ColorDirection Direction = ColorDirection.Counterclockwise;
        private uint MaxValue;
        private uint MinValue;

        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <param name="begin">スタート色</param>
        /// <param name="end">終着色</param>
        /// <param name="direction">センレンの方向</param>
        public HueCircleColorConverter(uint min, uint max, HueCirclePoint begin, HueCirclePoint end, ColorDirection direction)
        {
            this.MinValue = min;
            this.MaxValue = max;
            this.Begin = (int)begin;
            this.End = (int)end;
            this.Direction = direction;
        }

        /// <summary>
        /// 色の割合を求める
        /// </summary>
        /// <param name="begin">始まりの色</param>
        /// <param name="end">終わりの色</param>
        /// <param name="step">ステップ数</param>
        /// <param name="number">現在のステップ数</param>
        /// <param name="direction">センレンの方向</param>
        /// <returns>色</returns>
        private Color GetColor(float begin, float end, int step, int number, ColorDirection direction)
        {
            float hue = 0.0f;    // 色相
            if (direction == ColorDirection.Clockwise)      // 時計回り
            {
                // Clockwise travel increases the hue, so an end below the start is moved up a full
                // turn. From Magenta (300) to Orange (30), end becomes 390, and step 256 of 512
                // gives 300 + 90 × 0.5 = 345.
                if (end < begin)
                {
                    end += 360.0f;
                }
                hue = begin + ((end - begin) / step) * number;
            }
            else                                                    // 反時計回り
            {
                // Counterclockwise travel decreases the hue, so a start below the end is moved up
                // a full turn. From Red (0) to Green (120), begin becomes 360, and step 256 gives
                // 360 − 240 × 0.5 = 240, which is blue.
                if (begin < end)
                {
                    begin += 360.0f;
                }
                hue = begin - ((begin - end) / step) * number;
            }

            int red = 0;    // 赤色
            int green = 0;  // 緑色
            int blue = 0;   // 青色

            int i;          // 段階
            float f;        // 色相の割合
            int q;          // 赤色の割合

            int maxValue = 255;     // 最大値 (RGB)
            int minValue = 0;       // 最小値 (RGB)

            // Wraps hue back into 0..360, exclusive of 360, so exactly 360 becomes 0 (red) and i
            // stays within 0..5.
            while ((hue >= 360) || (hue < 0))
            {
                if (hue >= 360) { hue -= 360; }
                else if (hue < 0) { hue += 360; }
            }

            // i is the 60-degree sector and f the fraction within it; q rises from 0 to 255 across
            // the sector while t falls from 255. At hue 90, i = 1, f = 0.5, q = 127 and t = 128,
            // giving RGB (128, 255, 0).
            i = (int)(hue / 60f);
            f = (hue / 60f) - i;
            q = minValue + (int)(f * (maxValue));
            int t = maxValue - (int)(f * (maxValue));

            switch (i)
            {
                case 0:     //赤に一番近いHueのとき
                    red = maxValue;
                    green = q;
                    blue = minValue;
                    break;
                case 1:     //黄色に一番近いHueのとき
                    red = t;
                    green = maxValue;
                    blue = minValue;
                    break;
                case 2:     //緑に一番近いHueのとき
                    red = minValue;
                    green = maxValue;
                    blue = q;
                    break;
                case 3:     //水色に一番近いHueのとき
                    red = minValue;
                    green = t;
                    blue = maxValue;
                    break;
                case 4:     //青に一番近いHueのとき
                    red = q;
                    green = minValue;
                    blue = maxValue;
                    break;
                case 5:     //ピンクに一番近いHueのとき
                    red = maxValue;
                    green = minValue;
                    blue = t;
                    break;
            }

            // Alpha is always fully opaque.
            return Color.FromArgb(255, (byte)(red), (byte)(green), (byte)(blue));
        }

        /// <summary>
        /// 変換(IValueConverter)
        /// </summary>
        /// <param name="value">変換するUInt32の値</param>
        /// <param name="targetType">変換するタイプ</param>
        /// <param name="parameter">{min,max}の間に範囲内を指定(例:"1,1000"," 0, 100" など)</param>
        /// <param name="culture">Cultureinfo</param>
        /// <returns>変換された色</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws InvalidCastException unless the value is a boxed UInt32.
            UInt32 targetValue = (UInt32)value;
            UInt32 maxValue = this.MaxValue;
            UInt32 minValue = this.MinValue;

            if (parameter != null && parameter is string)
            {
                // Only a string with exactly two comma-separated parts overrides the range.
                // UInt32.Parse accepts surrounding spaces, so " 0, 100" works, but a non-numeric
                // part throws.
                var comp = ((string)parameter).Split(',');
                if (comp.Length == 2)
                {
                    minValue = UInt32.Parse(comp[0]);
                    maxValue = UInt32.Parse(comp[1]);
                }
            }

            // The value is clamped to [min, max] before it is scaled.
            if (maxValue < targetValue)
            {
                targetValue = maxValue;
            }
            else
            if (targetValue < minValue)
            {
                targetValue = minValue;
            }

            // This scales the value onto 0 to 512 steps: with min 0, max 1000 and value 250 it
            // gives 512 / 1000 × 250 = 128.
            int step = (int)(((float)HueCircleColorConverter.Step / (maxValue - minValue)) * (targetValue - minValue));
            return GetColor(this.Begin, this.End, HueCircleColorConverter.Step, step, this.Direction);
        }

        /// <summary>
        /// バック変換(IValueConverter)　※使えない！
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
