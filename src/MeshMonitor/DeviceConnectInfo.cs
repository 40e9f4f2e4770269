/*
 * Represents one connected device, identified by the address given to the constructor, with a host
 * name, highlight and selection state, and an observable list of detail items that starts empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Garlatix.MeshMonitor
{
    public class DeviceConnectInfo : ViewModel
    {
        /// <summary>
        /// Address and IsExpand are plain auto-properties that do not go through SetValue, unlike
        /// HostName and the two flags.
        /// </summary>
        public string Address { get; set; }
        public bool IsExpand { get; set; }

        string _hostName;
        public string HostName
        {
            get { return _hostName; }
            set { SetValue(ref _hostName, value, nameof(HostName)); }
        }


        bool _isHighLighting;
        public bool IsHighLighting
        {
            get { return _isHighLighting; }
            set { SetValue(ref _isHighLighting, value, nameof(IsHighLighting)); }
        }


        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetValue(ref _isSelected, value, nameof(IsSelected)); }
        }

        public ObservableCollection<DeviceInfoDetailItem> List { get { return _list; } }
        ObservableCollection<DeviceInfoDetailItem> _list;


        public DeviceConnectInfo(string address)
        {
            Address = address;
            _list = new ObservableCollection<DeviceInfoDetailItem>();
            IsExpand = false;
            IsHighLighting = false;
        }
    }
}
