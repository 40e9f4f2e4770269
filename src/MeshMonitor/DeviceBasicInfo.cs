/*
 * Holds a device's basic details as an observable list of detail items, created empty in the
 * constructor and exposed read-only.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Garlatix.MeshMonitor
{
    public class DeviceBasicInfo : ViewModel
    {
        public ObservableCollection<DeviceInfoDetailItem> List { get { return _list; } }
        ObservableCollection<DeviceInfoDetailItem> _list;

        public DeviceBasicInfo()
        {
            _list = new ObservableCollection<DeviceInfoDetailItem>();
        }
    }
}
