/*
 * Defines one detail row of a device, with a type, a name and a text value, plus a subclass whose
 * value is built from a host name and an address. Setting either of those rebuilds Value through
 * the resource format string, so Value follows them without being set directly. Type, IsExpand and
 * IsHighLighting are plain auto-properties outside SetValue.
 */
using System;

namespace Garlatix.MeshMonitor
{
    public class DeviceInfoDetailItem : ViewModel
    {
        public DeviceInfoType Type { get; set; }
        public bool IsExpand { get; set; }
        public bool IsHighLighting { get; set; }

        string _itemName;
        public string ItemName
        {
            get { return _itemName; }
            set { SetValue(ref _itemName, value, nameof(ItemName)); }
        }


        string _value;
        public string Value
        {
            get { return _value; }
            set { SetValue(ref _value, value, nameof(Value)); }
        }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetValue(ref _isSelected, value, nameof(IsSelected)); }
        }


        public DeviceInfoDetailItem(DeviceInfoType type)
        {
            Type = type;
            IsExpand = false;
            IsHighLighting = false;
            IsSelected = false;
        }
    }

    public class DeviceInfoNameItem : DeviceInfoDetailItem
    {
        string _hostName;
        public string HostName
        {
            get { return _hostName; }
            // UpdateValue runs only when SetValue returns true.
            set { if (SetValue(ref _hostName, value, nameof(HostName))) { UpdateValue(); } }
        }

        string _address;
        public string Address
        {
            get { return _address; }
            set { if (SetValue(ref _address, value, nameof(Address))) { UpdateValue(); } }
        }

        private void UpdateValue()
        {
            // HostName and Address fill format arguments 0 and 1; until both are set, the unset
            // one is null and formats as empty text.
            Value = string.Format(Properties.Resources.RootAPNameFormat, HostName, Address);
        }

        public DeviceInfoNameItem(DeviceInfoType type) : base(type)
        {
        }
    }

}
