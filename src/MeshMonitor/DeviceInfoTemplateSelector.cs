/*
 * Picks the tree template for an item: null gets no template, any sequence of DeviceConnectInfo
 * gets ConnectTemplate, and every other item, whatever its type, falls through to RouteTemplate.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Garlatix.MeshMonitor
{
    public class DeviceInfoTemplateSelector : DataTemplateSelector
    {
        public HierarchicalDataTemplate ConnectTemplate { get; set; }
        public HierarchicalDataTemplate RouteTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }
            
            if (item is IEnumerable<DeviceConnectInfo>)
            {
                return ConnectTemplate;
            }
            
            return RouteTemplate;
        }
    }
}
