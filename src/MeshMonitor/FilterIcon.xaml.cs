/*
 * A user control that shows the route filter symbol between two devices. It exposes the source and
 * target device addresses as dependency properties, so both can be set by binding. Its appearance
 * comes from the XAML loaded by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 二つの機器間のルートフィルタ記号 (FilterIconInfo の表示)
    /// </summary>
    public partial class FilterIcon : UserControl
    {
        /// <summary>
        /// Registered with a null default and no change callback, so setting the value only stores
        /// it for bindings and styles to read.
        /// </summary>
        public static readonly DependencyProperty SourceDeviceAddressProperty =
            DependencyProperty.Register("SourceDeviceAddress", typeof(string), typeof(FilterIcon), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty TargetDeviceAddressProperty =
            DependencyProperty.Register("TargetDeviceAddress", typeof(string), typeof(FilterIcon), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 送信元機器の EthernetAddress
        /// </summary>
        public string SourceDeviceAddress
        {
            get => (string)GetValue(SourceDeviceAddressProperty);
            set => SetValue(SourceDeviceAddressProperty, value);
        }

        /// <summary>
        /// 送信先機器の EthernetAddress
        /// </summary>
        public string TargetDeviceAddress
        {
            get => (string)GetValue(TargetDeviceAddressProperty);
            set => SetValue(TargetDeviceAddressProperty, value);
        }

        public FilterIcon()
        {
            // Loads the XAML-defined content of the control.
            InitializeComponent();
        }
    }
}
