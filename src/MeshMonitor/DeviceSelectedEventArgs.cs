/*
 * Event data holding one Device, set in the constructor and exposed read-only through the Device
 * property.
 */
using System.Windows;

namespace Garlatix.MeshMonitor
{
    public class DeviceSelectedEventArgs : System.EventArgs
    {
        private Device _device;
      
        public DeviceSelectedEventArgs(Device device)
        {
            _device = device;
        }

        public Device Device
        {
            get { return _device; }
        }
    }
}
