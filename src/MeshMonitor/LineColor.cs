/*
 * Turns link quality readings into WPF brushes for drawing lines. Mesh links pick a threshold pair
 * from the wireless mode, map the metric linearly onto a 0 to 120 scale, and pass that number to a
 * shared hue converter. WDS links sort the RSSI into three fixed scale values and use the same
 * converter. Missing readings get a dark gray brush, and one instance is created lazily through
 * Instance and then reused.
 */
using System;
using System.Text;
using System.Windows.Media;

namespace Garlatix.MeshMonitor
{
   public class LineColor
   {
      // Metric thresholds per wireless mode.
      //
      private static MetricThreshold Threshold_11bg = new MetricThreshold { Green = 459, Red = 689 };    // 11bg
      /// <summary>
      /// Only Green and Red are set. Metrics below Green draw fully green and metrics at or above
      /// Red fully red, so the HT20 and HT40 variants get narrower green bands (106 and 51 instead
      /// of 459). The bg and ng sets share Red 689, and the a and na sets share 919.
      /// </summary>
      private static MetricThreshold Threshold_11nbg2 = new MetricThreshold { Green = 106, Red = 689 };    // 11ng2
      private static MetricThreshold Threshold_11nbg4 = new MetricThreshold { Green = 51, Red = 689 };    // 11ng4
      private static MetricThreshold Threshold_11a = new MetricThreshold { Green = 459, Red = 919 };    // 11a
      private static MetricThreshold Threshold_11na2 = new MetricThreshold { Green = 106, Red = 919 };    // 11na2
      private static MetricThreshold Threshold_11na4 = new MetricThreshold { Green = 51, Red = 919 };    // 11na4
      
      // Metric limits for the green and red ends of the scale.
      //
      private class MetricThreshold 
      {
         public int Green { get; set; }
         public int YellowGreen { get; set; }
         public int Yellow { get; set; }
         public int Orange { get; set; }
         public int Red { get; set; }
      }

      /// <summary>
      /// Color used when no metric is available.
      /// </summary>
      public static readonly Color UnsetValueColor = Colors.DarkGray;
      public static readonly Brush BaseLineBrush = new SolidColorBrush(Colors.White);
      private HueCircleColorConverter _colorConverter;
      private HueCircleColorConverter ColorConverter
      {
         get
         {
            if (_colorConverter == null)
            {
               // Built on first use with the 0 to 120 range that GetMetricValue and GetBrushForWDS
               // produce, running from the Red point to the Green point.
               _colorConverter = new HueCircleColorConverter(0, 120, HueCircleColorConverter.HueCirclePoint.Red, HueCircleColorConverter.HueCirclePoint.Green, HueCircleColorConverter.ColorDirection.Clockwise);
            }
            return _colorConverter;
         }
      }
      public static LineColor Instance
      {
         get
         {
            if (_instance == null)
            {
               // Created on first access and returned on every later call.
               _instance = new LineColor();
            }
            return _instance;
         }
      }
      private static LineColor _instance;

      /// <summary>
      /// AC modes reuse the na thresholds, and any unlisted mode, including Unknown, falls back to
      /// the 11bg pair.
      /// </summary>
      private static MetricThreshold GetThreshold(DeviceWirelessMode mode)
      {
         switch (mode)
         {
            case DeviceWirelessMode.Legacy://11bg
               return Threshold_11bg;
            case DeviceWirelessMode.NGB_HT20:
               return Threshold_11nbg2;
            case DeviceWirelessMode.NGB_HT40:
               return Threshold_11nbg4;
            case DeviceWirelessMode.A://11a
               return Threshold_11a;
            case DeviceWirelessMode.NA_HT20:
            case DeviceWirelessMode.AC_HT20:
               return Threshold_11na2;
            case DeviceWirelessMode.NA_HT40:
            case DeviceWirelessMode.AC_HT40:
            case DeviceWirelessMode.AC_HT80:
            case DeviceWirelessMode.AC_HT160:
               return Threshold_11na4;
            default://11bg
               return Threshold_11bg;
         }         
      }

      // Green is 120, red is 0.
      //
      private const double _colorValue_Green = 120;
      private const double _colorValue_Orange = 30; 
      private const double _colorValue_Red = 0;
      /// <summary>
      /// A zero metric counts as red. Between the thresholds the value falls linearly from 120 to
      /// 0; for 11bg (459, 689) a metric of 574 gives 120 - 120/230*115 = 60.
      /// </summary>
      private double GetMetricValue(uint metric, MetricThreshold threshold)
      {
         if (metric == 0)
            return _colorValue_Red;

         // Below green threshold
         //
         if (metric < threshold.Green)
            return _colorValue_Green;

         // Between thresholds
         //
         if (metric >= threshold.Green && metric < threshold.Red)
            return -(_colorValue_Green) / (threshold.Red - threshold.Green) * (metric - threshold.Green) + _colorValue_Green;

         // At or above red threshold
         //
         return _colorValue_Red;
      }

      private double GetColorMetricValue(uint metric, DeviceWirelessMode mode)
      {
         MetricThreshold threshold = LineColor.GetThreshold(mode);
         return GetMetricValue(metric, threshold);
      }

      public Brush GetBrushForMesh(uint? metric, DeviceWirelessMode mode)
      {
         Color color = UnsetValueColor;
         // Null, zero and Unknown all keep the gray default, so GetMetricValue's zero case is
         // never reached from here.
         if (metric != null && metric != 0 && mode != DeviceWirelessMode.Unknown)
         {
            // The cast drops the fraction, so 59.9 becomes 59 before conversion.
            uint colorMetric = (uint)GetColorMetricValue((uint)metric, mode);
            // Value to color
            //
            color = (Color)(ColorConverter.Convert(colorMetric, null, null, null));
         }

         return new SolidColorBrush(color);
      }

      public Brush GetBrushForWDS(sbyte? rssi)
      {
         if (rssi == null)
            return new SolidColorBrush(UnsetValueColor);

         // An RSSI above -61 stays fully green at 120, -70 through -61 gets 30, and -71 or lower
         // gets 0.
         int metric = 120;
         if (rssi <= -71)
         {
            metric = 0;
         }
         else
         {
            if (rssi <= -61)
               metric = 30;
         }

         // Uses the same converter and scale as mesh links, so both kinds of link share one color
         // ramp.
         return new SolidColorBrush((Color)(ColorConverter.Convert(Convert.ToUInt32(metric), null, null, null)));
      }
   }
}
