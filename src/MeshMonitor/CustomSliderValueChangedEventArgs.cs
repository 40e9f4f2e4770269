/*
 * Event data holding one double, set in the constructor and exposed read-only through Value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlatix.MeshMonitor
{
    public class CustomSliderValueChangedEventArgs : System.EventArgs
    {
        double _value;

        public CustomSliderValueChangedEventArgs(double value)
        {
            _value = value;
        }

        public double Value
        {
            get { return _value; }
        }
    }
}
