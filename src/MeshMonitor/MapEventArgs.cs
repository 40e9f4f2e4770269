/*
 * Carries the map's selection and zoom requests as event data. The floor-tree args are a plain
 * EventArgs that the window passes to the model's callback. The node-selection and zoom args are
 * routed events that the map view raises and the main window checks by type before acting.
 */
using System;
using System.Windows;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// フロアツリーの選択変更 (マップ項目では Node が null)
    /// </summary>
    public class TreeViewSelectedChangedEventArgs : EventArgs
    {
        public MapInfo MapInfo { get; private set; }
        /// <summary>
        /// Null when a map item was selected; for a node item, MapInfo is the map that holds that
        /// node.
        /// </summary>
        public Node Node { get; private set; }

        public TreeViewSelectedChangedEventArgs(MapInfo mapInfo, Node node)
        {
            MapInfo = mapInfo;
            Node = node;
        }
    }

    /// <summary>
    /// ノード選択の変更要求 (機器の EthernetAddress。null や空は選択なし)
    /// </summary>
    public class NodeSelectionChangeEventArgs : RoutedEventArgs
    {
        public string SelectedNodeAddr { get; private set; }
        public string EndpointNodeAddr { get; private set; }

        public NodeSelectionChangeEventArgs(string selectedNodeAddr, string endpointNodeAddr)
        {
            SelectedNodeAddr = selectedNodeAddr;
            EndpointNodeAddr = endpointNodeAddr;
        }
    }

    /// <summary>
    /// 拡大・縮小の要求
    /// </summary>
    public class ScaleChangeRequestEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// True zooms in one step and false zooms out; the window calls ZoomUp or ZoomDown to
        /// match.
        /// </summary>
        public bool ZoomUp { get; private set; }

        public ScaleChangeRequestEventArgs(bool zoomUp)
        {
            ZoomUp = zoomUp;
        }
    }
}
