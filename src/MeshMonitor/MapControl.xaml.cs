/*
 * Shows a floor map as a WPF user control: device icons for the nodes of Map, connection and route
 * lines from MapLines, and mask and scale settings, all exposed as dependency properties that the
 * control's XAML binds to through its own DataContext. Property-change callbacks keep the view in
 * step: a new MapLines value or a filtering-mode change redraws every line, a new image or
 * MaskSetting reloads the mask values, and fit mode recomputes CanvasScale. Pointer input is
 * turned into requests rather than applied here. Selection, filter toggles and zoom steps leave as
 * tunneling routed events, and device menu actions go to DeviceContextMenuCommand. In edit mode a
 * left press on an icon arms a drag whose state lives in three private fields; mouse or touch
 * moves then reposition the icon and its lines, and a release or leaving the control ends the
 * drag.
 */
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// MapControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MapControl : UserControl
    {
        /// <summary>
        /// Command that receives device menu choices as an object[] of { DeviceContextMenu item,
        /// DeviceImage }; both the context menu items and the double-click handler send this shape.
        /// </summary>
        public static readonly DependencyProperty DeviceContextMenuCommandProperty =
            DependencyProperty.Register("DeviceContextMenuCommand", typeof(ICommand), typeof(MapControl));

        /// <summary>
        /// Assigning a different MapLines value calls OnMapLinesChanged, which redraws all lines;
        /// editing the lists inside the current object does not by itself trigger a redraw.
        /// </summary>
        public static readonly DependencyProperty MapLinesProperty =
            DependencyProperty.Register("MapLines", typeof(MapLines), typeof(MapControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnMapLinesChanged)));

        public static readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register("IsEditMode", typeof(bool), typeof(MapControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Toggling filtering mode redraws the lines; while it is false, clicks on lines and filter
        /// icons are ignored.
        /// </summary>
        public static readonly DependencyProperty IsFilteringModeProperty =
            DependencyProperty.Register("IsFilteringMode", typeof(bool), typeof(MapControl), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsFilteringChanged)));

        public static readonly DependencyProperty IsFilterDoingProperty =
            DependencyProperty.Register("IsFilterDoing", typeof(bool), typeof(MapControl), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsRssiEnabledProperty =
            DependencyProperty.Register("IsRssiEnabled", typeof(bool), typeof(MapControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Turning fit mode on recomputes CanvasScale from the viewport; turning it off keeps the
        /// last scale, because ApplyFitMode returns early.
        /// </summary>
        public static readonly DependencyProperty IsFitModeProperty =
            DependencyProperty.Register("IsFitMode", typeof(bool), typeof(MapControl), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsFitModeChanged)));

        public static readonly DependencyProperty ShowColorBarProperty =
            DependencyProperty.Register("ShowColorBar", typeof(bool), typeof(MapControl), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty MapProperty =
            DependencyProperty.Register("Map", typeof(MapInfo), typeof(MapControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// A new image reloads the mask values from MaskSetting; it does not recompute the fit
        /// scale, which happens only on a fit-mode change or a size change of the control.
        /// </summary>
        public static readonly DependencyProperty MapImageSourceProperty =
            DependencyProperty.Register("MapImageSource", typeof(WriteableBitmap), typeof(MapControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnMapImageChanged)));

        public static readonly DependencyProperty MapWidthProperty =
            DependencyProperty.Register("MapWidth", typeof(int), typeof(MapControl), new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty MapHeightProperty =
            DependencyProperty.Register("MapHeight", typeof(int), typeof(MapControl), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// The null default is replaced by a fresh collection in the constructor, so the handlers
        /// here can assume a non-null DeviceImages unless a caller assigns null.
        /// </summary>
        public static readonly DependencyProperty DeviceImagesProperty =
            DependencyProperty.Register("DeviceImages", typeof(ObservableCollection<DeviceImage>), typeof(MapControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty SelectedNodeProperty =
            DependencyProperty.Register("SelectedNode", typeof(Node), typeof(MapControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EndpointNodeProperty =
            DependencyProperty.Register("EndpointNode", typeof(Node), typeof(MapControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Default 1.0; ApplyFitMode writes values between 0.5 and 4.0 in steps of 0.01. The change
        /// callback is empty, so changing the scale runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty CanvasScaleProperty =
            DependencyProperty.Register("CanvasScale", typeof(double), typeof(MapControl), new FrameworkPropertyMetadata(1.0, new PropertyChangedCallback(OnCanvasScaleChanged)));

        public static readonly DependencyProperty RssiListProperty =
            DependencyProperty.Register("RssiList", typeof(List<RSSIInfo>), typeof(MapControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty FilterListProperty =
            DependencyProperty.Register("FilterList", typeof(List<FilterIconInfo>), typeof(MapControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Assigning a MaskSetting copies its UseMask, color and opacity into the three properties
        /// below through LoadMaskSetting.
        /// </summary>
        public static readonly DependencyProperty MaskSettingProperty =
            DependencyProperty.Register("MaskSetting", typeof(MaskSetting), typeof(MapControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnMaskSettingChanged)));

        public static readonly DependencyProperty UseMaskProperty =
            DependencyProperty.Register("UseMask", typeof(bool), typeof(MapControl), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty MaskColorProperty =
            DependencyProperty.Register("MaskColor", typeof(SolidColorBrush), typeof(MapControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MaskOpacityProperty =
            DependencyProperty.Register("MaskOpacity", typeof(double), typeof(MapControl), new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty FloorMapImageSizeProperty =
            DependencyProperty.Register("FloorMapImageSize", typeof(Size), typeof(MapControl), new FrameworkPropertyMetadata(new Size(0.0, 0.0)));

        /// <summary>
        /// Flags that choose which menu entries a right press shows; each entry of
        /// DeviceContextMenuItems is tested against this value with HasFlag.
        /// </summary>
        public static readonly DependencyProperty DeviceContextProperty =
            DependencyProperty.Register("DeviceContext", typeof(DeviceContextMenu), typeof(MapControl), new FrameworkPropertyMetadata(DeviceContextMenu.All));

        public static readonly DependencyProperty MapParentProperty =
            DependencyProperty.Register("MapParent", typeof(MapParentType), typeof(MapControl), new FrameworkPropertyMetadata(MapParentType.MainWindow));

        public ICommand DeviceContextMenuCommand
        {
            get => (ICommand)GetValue(DeviceContextMenuCommandProperty);
            set => SetValue(DeviceContextMenuCommandProperty, value);
        }

        /// <summary>
        /// Each wrapper skips SetValue when the new value equals the current one; bindings and
        /// animations set the property directly and do not pass through these setters.
        /// </summary>
        public MapLines MapLines
        {
            get => (MapLines)GetValue(MapLinesProperty);
            set { if (MapLines != value) { SetValue(MapLinesProperty, value); } }
        }

        public bool IsEditMode
        {
            get => (bool)GetValue(IsEditModeProperty);
            set { if (IsEditMode != value) { SetValue(IsEditModeProperty, value); } }
        }

        public bool IsFilteringMode
        {
            get => (bool)GetValue(IsFilteringModeProperty);
            set { if (IsFilteringMode != value) { SetValue(IsFilteringModeProperty, value); } }
        }

        public bool IsFilterDoing
        {
            get => (bool)GetValue(IsFilterDoingProperty);
            set { if (IsFilterDoing != value) { SetValue(IsFilterDoingProperty, value); } }
        }

        public bool IsRssiEnabled
        {
            get => (bool)GetValue(IsRssiEnabledProperty);
            set { if (IsRssiEnabled != value) { SetValue(IsRssiEnabledProperty, value); } }
        }

        public bool IsFitMode
        {
            get => (bool)GetValue(IsFitModeProperty);
            set { if (IsFitMode != value) { SetValue(IsFitModeProperty, value); } }
        }

        public bool ShowColorBar
        {
            get => (bool)GetValue(ShowColorBarProperty);
            set { if (ShowColorBar != value) { SetValue(ShowColorBarProperty, value); } }
        }

        public MapInfo Map
        {
            get => (MapInfo)GetValue(MapProperty);
            set { if (Map != value) { SetValue(MapProperty, value); } }
        }

        public WriteableBitmap MapImageSource
        {
            get => (WriteableBitmap)GetValue(MapImageSourceProperty);
            set { if (MapImageSource != value) { SetValue(MapImageSourceProperty, value); } }
        }

        public int MapWidth
        {
            get => (int)GetValue(MapWidthProperty);
            set { if (MapWidth != value) { SetValue(MapWidthProperty, value); } }
        }

        public int MapHeight
        {
            get => (int)GetValue(MapHeightProperty);
            set { if (MapHeight != value) { SetValue(MapHeightProperty, value); } }
        }

        public ObservableCollection<DeviceImage> DeviceImages
        {
            get => (ObservableCollection<DeviceImage>)GetValue(DeviceImagesProperty);
            set { if (DeviceImages != value) { SetValue(DeviceImagesProperty, value); } }
        }

        public Node SelectedNode
        {
            get => (Node)GetValue(SelectedNodeProperty);
            set { if (SelectedNode != value) { SetValue(SelectedNodeProperty, value); } }
        }

        public Node EndpointNode
        {
            get => (Node)GetValue(EndpointNodeProperty);
            set { if (EndpointNode != value) { SetValue(EndpointNodeProperty, value); } }
        }

        public double CanvasScale
        {
            get => (double)GetValue(CanvasScaleProperty);
            set { if (CanvasScale != value) { SetValue(CanvasScaleProperty, value); } }
        }

        public List<RSSIInfo> RssiList
        {
            get => (List<RSSIInfo>)GetValue(RssiListProperty);
            set { if (RssiList != value) { SetValue(RssiListProperty, value); } }
        }

        public List<FilterIconInfo> FilterList
        {
            get => (List<FilterIconInfo>)GetValue(FilterListProperty);
            set { if (FilterList != value) { SetValue(FilterListProperty, value); } }
        }

        public MaskSetting MaskSetting
        {
            get => (MaskSetting)GetValue(MaskSettingProperty);
            set { if (MaskSetting != value) { SetValue(MaskSettingProperty, value); } }
        }

        public bool UseMask
        {
            get => (bool)GetValue(UseMaskProperty);
            set { if (UseMask != value) { SetValue(UseMaskProperty, value); } }
        }

        public SolidColorBrush MaskColor
        {
            get => (SolidColorBrush)GetValue(MaskColorProperty);
            set { if (MaskColor != value) { SetValue(MaskColorProperty, value); } }
        }

        public double MaskOpacity
        {
            get => (double)GetValue(MaskOpacityProperty);
            set { if (MaskOpacity != value) { SetValue(MaskOpacityProperty, value); } }
        }

        public Size FloorMapImageSize
        {
            get => (Size)GetValue(FloorMapImageSizeProperty);
            set { if (FloorMapImageSize != value) { SetValue(FloorMapImageSizeProperty, value); } }
        }

        public DeviceContextMenu DeviceContext
        {
            get => (DeviceContextMenu)GetValue(DeviceContextProperty);
            set { if (DeviceContext != value) { SetValue(DeviceContextProperty, value); } }
        }

        public MapParentType MapParent
        {
            get => (MapParentType)GetValue(MapParentProperty);
            set { if (MapParent != value) { SetValue(MapParentProperty, value); } }
        }

        /// <summary>
        /// Tunneling events raised on the control travel from the root of the tree down to this
        /// control, so handlers on ancestors run before handlers attached through the accessors
        /// below.
        /// </summary>
        public static RoutedEvent FilterChangeRequestEvent =
            EventManager.RegisterRoutedEvent("FilterChangeRequest", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MapControl));
        public event RoutedEventHandler FilterChangeRequest
        {
            add => AddHandler(FilterChangeRequestEvent, value);
            remove => RemoveHandler(FilterChangeRequestEvent, value);
        }

        /// <summary>
        /// Raised with an Ethernet address and an empty target when a device icon is pressed, and
        /// with two empty strings when the map background is pressed.
        /// </summary>
        public static RoutedEvent NodeSelectionChangeRequestEvent =
            EventManager.RegisterRoutedEvent("NodeSelectionChangeRequest", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MapControl));
        public event RoutedEventHandler NodeSelectionChangeRequest
        {
            add => AddHandler(NodeSelectionChangeRequestEvent, value);
            remove => RemoveHandler(NodeSelectionChangeRequestEvent, value);
        }

        /// <summary>
        /// Raised with true for a Ctrl+wheel step up and false for a step down; the control does
        /// not change CanvasScale itself.
        /// </summary>
        public static RoutedEvent ScaleChangeRequestEvent =
            EventManager.RegisterRoutedEvent("ScaleChangeRequest", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MapControl));
        public event RoutedEventHandler ScaleChangeRequest
        {
            add => AddHandler(ScaleChangeRequestEvent, value);
            remove => RemoveHandler(ScaleChangeRequestEvent, value);
        }

        /// <summary>
        /// Checked at the start of DrawLines, which returns without drawing while this is true.
        /// </summary>
        private bool _drawingLine = false;
        /// <summary>
        /// Icon chosen by a left press in edit mode; a non-null value means a drag is armed.
        /// Cleared by DragEnd.
        /// </summary>
        private DeviceImage _draggingDevice = null;
        /// <summary>
        /// Canvas point of the previous move; it stays null until the first move after the press,
        /// and that move only records it.
        /// </summary>
        private Point? _dragStartPoint = null;
        /// <summary>
        /// Lines touching the dragged node, mapped to true when the node is the line's source end
        /// (X1, Y1) and to false when it is the target end (X2, Y2).
        /// </summary>
        private Dictionary<Line, bool> _draggingDeviceLines = null;

        public MapControl()
        {
            // Setting DataContext to the control before InitializeComponent lets the XAML bind to
            // these properties without a source. It also means that bindings written on a
            // MapControl in a parent's XAML without an explicit source resolve against the
            // control, not against the parent's DataContext.
            DataContext = this;
            // Created before InitializeComponent so elements bound to DeviceImages find a
            // collection when the XAML loads.
            DeviceImages = new ObservableCollection<DeviceImage>();
            InitializeComponent();
        }

        /// <summary>
        /// Sends both addresses exactly as given; ChangeFilterState passes them in click order, not
        /// in the order stored in the filter entry.
        /// </summary>
        private void RaiseFilterChangeRequestEvent(string sourceAddr, string targetAddr)
        {
            // 送信元アドレス、送信先アドレスのペアを作成し、イベントパラメータにセット
            FilterChangeRequestEventArgs arg = new FilterChangeRequestEventArgs(sourceAddr, targetAddr);
            // RaiseEvent throws if the args carry no RoutedEvent, so the event is assigned before
            // raising.
            arg.RoutedEvent = FilterChangeRequestEvent;
            RaiseEvent(arg);
        }

        private void RaiseNodeSelectionChangeRequestEvent(string sourceAddr, string targetAddr)
        {
            // ノードのアドレスをイベントパラメータにセット
            NodeSelectionChangeEventArgs arg = new NodeSelectionChangeEventArgs(sourceAddr, targetAddr);
            arg.RoutedEvent = NodeSelectionChangeRequestEvent;
            RaiseEvent(arg);
        }

        private void RaiseScaleChangeRequestEvent(bool zoomup)
        {
            // ズーム方向をイベントパラメータにセット
            ScaleChangeRequestEventArgs arg = new ScaleChangeRequestEventArgs(zoomup);
            arg.RoutedEvent = ScaleChangeRequestEvent;
            RaiseEvent(arg);
        }

        private static void OnMapLinesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MapControl target = obj as MapControl;
            if (target != null)
            {
                target.DrawLines(false);
            }
        }

        private static void OnIsFilteringChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MapControl target = obj as MapControl;
            if (target != null)
            {
                target.DrawLines(false);
            }
        }

        private static void OnIsFitModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MapControl target = obj as MapControl;
            if (target != null)
            {
                target.ApplyFitMode();
            }
        }

        private static void OnMapImageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MapControl target = obj as MapControl;
            if (target != null)
            {
                target.LoadMaskSetting();
            }
        }

        private static void OnCanvasScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnMaskSettingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MapControl target = obj as MapControl;
            if (target != null)
            {
                target.LoadMaskSetting();
            }
        }

        private static void OnDeviceContextMenuChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the three mask values out of MaskSetting. With no MaskSetting only UseMask is
        /// cleared, and MaskColor and MaskOpacity keep their previous values.
        /// </summary>
        private void LoadMaskSetting()
        {
            if (MaskSetting == null)
            {
                UseMask = false;
                return;
            }

            // UseMask
            UseMask = MaskSetting.UseMask;

            // MaskColor
            MaskColor = MaskSetting.GetMaskColor();

            // MaskOpacity
            MaskOpacity = MaskSetting.GetMaskOpacity();
        }

        /// <summary>
        /// Returns the Line children of MapCanvas in reverse child order, last-added first;
        /// children of other types are skipped.
        /// </summary>
        private List<Line> GetLines()
        {
            List<Line> lines = new List<Line>();
            UIElementCollection children = MapCanvas.Children;
            for (int i = children.Count - 1; i >= 0; --i)
            {
                Line line;
                if ((line = children[i] as Line) != null)
                {
                    lines.Add(line);
                }
            }

            return lines;
        }

        private void RemoveLines()
        {
            UIElementCollection children = MapCanvas.Children;
            // Walks backwards so that removing a child does not shift indices still to be visited.
            // Base lines were never hooked to Line_MouseDown, and removing a handler that is not
            // attached does nothing.
            for (int i = children.Count - 1; i >= 0; --i)
            {
                Line line;
                if ((line = children[i] as Line) != null)
                {
                    line.MouseDown -= Line_MouseDown;
                    MapCanvas.Children.Remove(line);
                }
            }
        }

        /// <summary>
        /// Rebuilds DeviceImages from scratch. Every existing image is unhooked from the three
        /// mouse handlers and removed, back to front; then one new, hooked image is created per
        /// node in Map.NodeList. With Map null, the collection ends up empty.
        /// </summary>
        private void LoadMapDeviceImages()
        {
            if (DeviceImages == null)
            {
                return;
            }

            for (int i = DeviceImages.Count - 1; i >= 0; --i)
            {
                DeviceImage image = DeviceImages[i];
                image.MouseLeftButtonDown -= DeviceImage_MouseLeftButtonDown;
                image.MouseRightButtonDown -= DeviceImage_MouseRightButtonDown;
                image.MouseDoubleClick -= DeviceImage_MouseDoubleClick;
                DeviceImages.Remove(image);
            }

            if (Map != null)
            {
                foreach (Node node in Map.NodeList)
                {
                    DeviceImage image = new DeviceImage(node);
                    image.MouseLeftButtonDown += DeviceImage_MouseLeftButtonDown;
                    image.MouseRightButtonDown += DeviceImage_MouseRightButtonDown;
                    image.MouseDoubleClick += DeviceImage_MouseDoubleClick;
                    DeviceImages.Add(image);
                }

            }
        }

        /// <summary>
        /// Reconciles DeviceImages with Map.NodeList by Ethernet address instead of rebuilding; Map
        /// and DeviceImages must be non-null. With more images than nodes it only removes images
        /// whose node has no match, then returns; otherwise it only adds images for unmatched
        /// nodes. Examples: 5 images and 4 nodes removes the one stale image, and 3 images and 4
        /// nodes adds the missing one. With equal counts and one node swapped, the new node gets an
        /// image and the stale image stays.
        /// </summary>
        private void NodeListNumChanged()
        {
            ObservableCollection<Node> nodeList = Map.NodeList;

            if (DeviceImages.Count > nodeList.Count)
            {
                // The reverse loop keeps the RemoveAt indices valid while items are removed.
                for (int i = DeviceImages.Count - 1; i >= 0; --i)
                {
                    DeviceImage image = DeviceImages[i];
                    if (nodeList.FirstOrDefault((node) => node.CompareEthernetAddr(image.Node)) == null)
                    {
                        DeviceImages.RemoveAt(i);
                    }
                }
                return;
            }

            foreach (Node node in nodeList)
            {
                if (DeviceImages.FirstOrDefault((image) => image.Node.CompareEthernetAddr(node)) == null)
                {
                    DeviceImage image = new DeviceImage(node);
                    image.MouseLeftButtonDown += DeviceImage_MouseLeftButtonDown;
                    image.MouseRightButtonDown += DeviceImage_MouseRightButtonDown;
                    image.MouseDoubleClick += DeviceImage_MouseDoubleClick;
                    DeviceImages.Add(image);
                }
            }
            return;
        }

        /// <summary>
        /// Clears all drag state, so after a new press the first move records a fresh start point
        /// instead of moving the icon.
        /// </summary>
        private void DragEnd()
        {
            _draggingDevice = null;
            _draggingDeviceLines = null;
            _dragStartPoint = null;
        }

        /// <summary>
        /// Collects canvas lines whose Tag is a LineTag that touches the node. A node that is the
        /// source is recorded as source even if it is also the target. Each line is visited once,
        /// so Dictionary.Add never meets a duplicate key.
        /// </summary>
        private void SetDraggingLines(Node node)
        {
            Dictionary<Line, bool> lineList = new Dictionary<Line, bool>();
            foreach (var child in MapCanvas.Children)
            {
                Line line;
                if ((line = child as Line) != null)
                {
                    LineTag tag;
                    if ((tag = line.Tag as LineTag) != null)
                    {
                        // string.Compare without options is culture-sensitive and case-sensitive,
                        // so addresses must match in letter case.
                        if (string.Compare(node.EthernetAddress, tag.SourceDeviceAddress) == 0)
                        {
                            lineList.Add(line, true);
                        }
                        else if (string.Compare(node.EthernetAddress, tag.TargetDeviceAddress) == 0)
                        {
                            lineList.Add(line, false);
                        }
                    }
                }
            }
            _draggingDeviceLines = lineList;
        }

        /// <summary>
        /// Moves the dragged icon by the pointer's travel since the previous move and clamps its
        /// anchor point to the canvas. It then moves the matching ends of the lines collected for
        /// its node.
        /// </summary>
        private void MoveDevice(Point currentPoint)
        {
            if (_draggingDevice == null)
            {
                return;
            }

            // First move after the press: only record the start point and gather the node's lines,
            // so the icon does not jump.
            if (!_dragStartPoint.HasValue)
            {
                _dragStartPoint = currentPoint;
                SetDraggingLines(_draggingDevice.Node);
                return;
            }

            // The pointer position inside the icon, minus the icon's anchor ImagePoint, is added
            // to the travel, which brings the anchor under the pointer. Example with ImagePoint
            // (16,16), previous point (200,200), current (205.7,198.2) and the pointer at (20,18)
            // inside the icon: mousePoint is (4,2), xoffset = 205-200+4 = 9 and yoffset =
            // 198-200+2 = 0. With Canvas.Left 100 this gives drawX 109, and drawY stays at
            // Canvas.Top.
            Point mousePoint = Mouse.GetPosition(_draggingDevice);
            mousePoint.X -= DeviceImage.ImagePoint.X;
            mousePoint.Y -= DeviceImage.ImagePoint.Y;
            double xoffset = (int)currentPoint.X - (int)_dragStartPoint.Value.X + mousePoint.X;
            double yoffset = (int)currentPoint.Y - (int)_dragStartPoint.Value.Y + mousePoint.Y;
            double x = (double)_draggingDevice.GetValue(Canvas.LeftProperty);
            double y = (double)_draggingDevice.GetValue(Canvas.TopProperty);
            double drawX = x + xoffset;
            double drawY = y + yoffset;

            // Clamps so that the anchor point, not the icon's corner, stays within
            // 0..MapCanvas.Width and 0..MapCanvas.Height. Example with ImagePoint.X 16: drawX -30
            // puts the anchor at -14, so drawX becomes -16 and the anchor sits at 0.
            if (drawX + DeviceImage.ImagePoint.X < 0)
            {
                drawX = -DeviceImage.ImagePoint.X;
            }
            if (drawX + DeviceImage.ImagePoint.X > MapCanvas.Width)
            {
                drawX = MapCanvas.Width - DeviceImage.ImagePoint.X;
            }
            if (drawY + DeviceImage.ImagePoint.Y < 0)
            {
                drawY = -DeviceImage.ImagePoint.Y;
            }
            if (drawY + DeviceImage.ImagePoint.Y > MapCanvas.Height)
            {
                drawY = MapCanvas.Height - DeviceImage.ImagePoint.Y;
            }

            // Positions are stored truncated to whole pixels, and the current point becomes the
            // start of the next step.
            _draggingDevice.CanvasX = (int)drawX;
            _draggingDevice.CanvasY = (int)drawY;
            _dragStartPoint = currentPoint;

            // Line ends follow the anchor point: source ends move X1/Y1 and target ends move
            // X2/Y2.
            double linePtX = _draggingDevice.CanvasX + DeviceImage.ImagePoint.X;
            double linePtY = _draggingDevice.CanvasY + DeviceImage.ImagePoint.Y;
            foreach (var item in _draggingDeviceLines)
            {
                if (item.Value)
                {
                    item.Key.X1 = linePtX;
                    item.Key.Y1 = linePtY;
                }
                else
                {
                    item.Key.X2 = linePtX;
                    item.Key.Y2 = linePtY;
                }
            }
            // DrawLines then removes every Line and recreates each one from the LineInfo
            // coordinates in MapLines.
            DrawLines(false);
        }

        /// <summary>
        /// Replaces all lines on the canvas with two lines per LineInfo, connection lines first and
        /// route lines after: a base line underneath and a styled line on top. Only the styled line
        /// gets Line_MouseDown.
        /// </summary>
        private void DrawLines(bool rebuilt)
        {
            if (_drawingLine)
            {
                return;
            }

            // Old lines are removed before the checks, so a null Map or MapLines, or two empty
            // lists, leaves the canvas with no lines.
            RemoveLines();
            
            // && binds tighter than ||, so drawing stops when Map or MapLines is null, or when
            // both lists are empty.
            if (Map == null || MapLines == null || MapLines.ConnectLines.Count == 0 && MapLines.RouteLines.Count == 0)
            {
                return;
            }

            List<LineInfo> connectLines = MapLines.ConnectLines;
            List<LineInfo> routeLines   = MapLines.RouteLines;
            List<Line> lines = GetLines();
            List<LineInfo> newLines = new List<LineInfo>();

            // 生成したラインを追加
            newLines.AddRange(connectLines);
            newLines.AddRange(routeLines);

            foreach (LineInfo info in newLines)
            {
                Line baseLine = CreateBaseLine(info);
                Line line = CreateLine(info);
                line.MouseDown += Line_MouseDown;
                // The base line is added first, so the styled line added after it is drawn above
                // it on the canvas.
                MapCanvas.Children.Add(baseLine);
                MapCanvas.Children.Add(line);
            }
            _drawingLine = false;
            return;
        }

        /// <summary>
        /// Underlay for a link. It uses BaseStroke and BaseStrokeThickness with no dash pattern,
        /// and a LineTag whose last argument is true; the Tag addresses come from each node's
        /// Device.
        /// </summary>
        private Line CreateBaseLine(LineInfo info)
        {
            Line line = new Line
            {
                X1 = info.X1,
                X2 = info.X2,
                Y1 = info.Y1,
                Y2 = info.Y2,
                Stroke = info.BaseStroke,
                StrokeThickness = info.BaseStrokeThickness,
                Opacity = info.Opacity,
                Tag = new LineTag(info.SourceNode.Device.EthernetAddress, info.TargetNode.Device.EthernetAddress, true),
            };
            return line;
        }

        /// <summary>
        /// Visible, clickable line for a link. Stroke, thickness, dash cap and dash array come from
        /// the LineInfo, and the LineTag gets false as its last argument.
        /// </summary>
        private Line CreateLine(LineInfo info)
        {
            Line line = new Line
            {
                X1 = info.X1,
                X2 = info.X2,
                Y1 = info.Y1,
                Y2 = info.Y2,
                Stroke = info.Stroke,
                StrokeThickness = info.StrokeThickness,
                StrokeDashCap = info.StrokeDashCap,
                StrokeDashArray = info.StrokeDashArray,
                Opacity = info.Opacity,
                Tag = new LineTag(info.SourceNode.Device.EthernetAddress, info.TargetNode.Device.EthernetAddress, false),
            };
            return line;
        }

        /// <summary>
        /// Writes the same fields as CreateBaseLine into an existing line and leaves its Tag
        /// untouched.
        /// </summary>
        private void UpdateBaseLine(Line line, LineInfo info)
        {
            line.X1 = info.X1;
            line.X2 = info.X2;
            line.Y1 = info.Y1;
            line.Y2 = info.Y2;
            line.Stroke = info.BaseStroke;
            line.StrokeThickness = info.BaseStrokeThickness;
            line.Opacity = info.Opacity;
        }

        /// <summary>
        /// Counterpart of CreateLine for an existing line; the Tag is left as it was.
        /// </summary>
        private void UpdateLine(Line line, LineInfo info)
        {
            line.X1 = info.X1;
            line.X2 = info.X2;
            line.Y1 = info.Y1;
            line.Y2 = info.Y2;
            line.Stroke = info.Stroke;
            line.StrokeThickness = info.StrokeThickness;
            line.StrokeDashCap = info.StrokeDashCap;
            line.StrokeDashArray = info.StrokeDashArray;
            line.Opacity = info.Opacity;
        }

        /// <summary>
        /// Toggles the filter entry for a link and announces the change. The match ignores
        /// direction, so a click on A to B finds an entry stored as B to A, and only the first
        /// match is toggled. A null FilterList or no match changes nothing and raises no event.
        /// </summary>
        private void ChangeFilterState(string sourceAddr, string targetAddr)
        {
            if (FilterList == null)
            {
                return;
            }
            Predicate<FilterIconInfo> match =
                (info) => { return (StringHelper.IsSameValue(info.SourceDeviceAddress, sourceAddr) && StringHelper.IsSameValue(info.TargetDeviceAddress, targetAddr)) || (StringHelper.IsSameValue(info.TargetDeviceAddress, sourceAddr) && StringHelper.IsSameValue(info.SourceDeviceAddress, targetAddr)); };

            FilterIconInfo data = FilterList.Find(match);
            if (data != null)
            {
                data.IsFiltered = !data.IsFiltered;
                RaiseFilterChangeRequestEvent(sourceAddr, targetAddr);
            }
        }

        /// <summary>
        /// Acts only in filtering mode and only for lines tagged with a LineTag; the tag's two
        /// addresses identify the link.
        /// </summary>
        private void LineClicked(Line line)
        {
            if (!IsFilteringMode || line == null)
            {
                return;
            }
            LineTag tag;
            if ((tag = line.Tag as LineTag) == null)
            {
                return;
            }
            string sourceAddr = tag.SourceDeviceAddress;
            string targetAddr = tag.TargetDeviceAddress;

            ChangeFilterState(sourceAddr, targetAddr);
        }

        /// <summary>
        /// Same path as a line click, but the addresses come from the icon itself.
        /// </summary>
        private void FilterIconClicked(FilterIcon icon)
        {
            if (!IsFilteringMode || icon == null)
            {
                return;
            }
            string sourceAddr = icon.SourceDeviceAddress;
            string targetAddr = icon.TargetDeviceAddress;

            ChangeFilterState(sourceAddr, targetAddr);
        }

        /// <summary>
        /// True when the LineInfo and the tag name the same two nodes in either direction; a null
        /// argument gives false.
        /// </summary>
        private bool CompareLineOwner(LineInfo info, LineTag tag)
        {
            if (info == null || tag == null)
            {
                return false;
            }
            if ((StringHelper.IsSameValue(info.SourceNode.EthernetAddress, tag.SourceDeviceAddress) &&
                 StringHelper.IsSameValue(info.TargetNode.EthernetAddress, tag.TargetDeviceAddress)) ||
                (StringHelper.IsSameValue(info.SourceNode.EthernetAddress, tag.TargetDeviceAddress) &&
                 StringHelper.IsSameValue(info.TargetNode.EthernetAddress, tag.SourceDeviceAddress)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets CanvasScale so that the image width fits the visible area of MapScrollViewer. It
        /// does this only when fit mode is on and an image is set.
        /// </summary>
        private void ApplyFitMode()
        {
            if (MapImageSource == null || !IsFitMode)
            {
                return;
            }

            Thickness margin = MapCanvas.Margin;
            double imageWidth = MapImageSource.Width;
            double imageHeight = MapImageSource.Height;
            double width = MapScrollViewer.ActualWidth - margin.Left - margin.Right;
            double height = MapScrollViewer.ActualHeight - margin.Top - margin.Bottom;

            // If scaling by width would make the image taller than the room left above a
            // horizontal scroll bar, a vertical scroll bar is expected and its width is
            // subtracted. Example: viewport 1000x700, margins of 10 on each side, image 800x600,
            // both scroll bar sizes 17. Width is 980 and f = 1.225; the scaled height of 735 is
            // more than 680-17 = 663, so width becomes 963 and ratio becomes 1.20375.
            double f = width / imageWidth;
            if ((imageHeight * f) > (height - System.Windows.SystemParameters.ScrollHeight))
            {
                // スクロールバー分だけ幅を減らす
                width -= System.Windows.SystemParameters.ScrollWidth;
            }
            // Clamps to 0.5..4.0, then floors to two decimals: 1.20375 becomes 120.375, which
            // floors to 120 and gives 1.20.
            double ratio = width / imageWidth;
            if (ratio < 0.5)
            {
                ratio = 0.5;
            }
            if (ratio > 4.0)
            {
                ratio = 4.0;
            }
            double denormalized = ratio * 100;
            double normalized = Math.Floor(denormalized) / 100;

            CanvasScale = normalized;
        }

        #region イベントハンドラ
        /// <summary>
        /// Leaving the control, releasing a mouse button and lifting a touch each end a drag.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            DragEnd();
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DragEnd();
        }

        private void UserControl_TouchUp(object sender, TouchEventArgs e)
        {
            DragEnd();
        }

        /// <summary>
        /// Mouse and touch moves feed the same MoveDevice path; nothing moves unless a device was
        /// picked in edit mode.
        /// </summary>
        private void MapCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point movedPoint = Mouse.GetPosition(MapCanvas);
            MoveDevice(movedPoint);
        }

        private void MapCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            Point movedPoint = e.GetTouchPoint(MapCanvas).Position;
            MoveDevice(movedPoint);
        }

        /// <summary>
        /// A press on the map asks for the selection to be cleared by sending two empty addresses;
        /// nothing is raised while Map is null.
        /// </summary>
        private void Map_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Map != null)
            {
                RaiseNodeSelectionChangeRequestEvent(string.Empty, string.Empty);
            }
        }

        private void Map_TouchDown(object sender, TouchEventArgs e)
        {
            if (Map != null)
            {
                RaiseNodeSelectionChangeRequestEvent(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// In edit mode the pressed icon becomes the drag target, and the drag itself starts on the
        /// next canvas move. Selection is requested in every mode.
        /// </summary>
        private void DeviceImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DeviceImage image;
            if ((image = sender as DeviceImage) != null)
            {
                if (IsEditMode)
                {
                    _draggingDevice = image;
                }

                RaiseNodeSelectionChangeRequestEvent(image.Node.EthernetAddress, string.Empty);
                // Marking the press handled keeps it from reaching later handlers on its route
                // that skip handled events.
                e.Handled = true;
            }
        }

        private void DeviceImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The image's menu offers the items of DeviceContext; each sends the item and the image
            // to DeviceContextMenuCommand.
            if (sender is DeviceImage image && image.ContextMenu != null)
            {
                // The menu is rebuilt on every right press, so it reflects the current
                // DeviceContext and command. With no ContextMenu on the image nothing is built,
                // but the press is still marked handled.
                image.ContextMenu.Items.Clear();
                // HasFlag is true only when every bit of the entry's value is also set in
                // DeviceContext.
                foreach (var item in DeviceContextMenuItems.Where(i => DeviceContext.HasFlag(i.Key)))
                {
                    image.ContextMenu.Items.Add(new MenuItem { Header = item.Value, Command = DeviceContextMenuCommand, CommandParameter = new object[] { item.Key, image } });
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Menu labels come from the resource strings; a DeviceContextMenu value missing from this
        /// table never appears, whatever DeviceContext allows.
        /// </summary>
        private static readonly Dictionary<DeviceContextMenu, string> DeviceContextMenuItems = new Dictionary<DeviceContextMenu, string>
        {
            { DeviceContextMenu.Setting, Properties.Resources.ContextMenu_DeviceSetting },
            { DeviceContextMenu.RouteRefresh, Properties.Resources.ContextMenu_RouteRefresh },
            { DeviceContextMenu.Endpoint, Properties.Resources.ContextMenu_EndPoint },
            { DeviceContextMenu.Remove, Properties.Resources.ContextMenu_RemoveDevice },
            { DeviceContextMenu.Refresh, Properties.Resources.ContextMenu_Refresh },
        };

        /// <summary>
        /// A double-click runs the Setting action directly, with the same { item, image } parameter
        /// the menu uses and without calling CanExecute; DeviceContextMenuCommand must be set.
        /// </summary>
        private void DeviceImage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DeviceImage image;
            if ((image = sender as DeviceImage) != null)
            {
                DeviceContextMenuCommand.Execute(new object[] { DeviceContextMenu.Setting, image });
            }
        }

        /// <summary>
        /// Only styled lines are hooked to this handler, so base lines never reach LineClicked.
        /// </summary>
        private void Line_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LineClicked(sender as Line);
            e.Handled = true;
        }

        private void FilterIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FilterIconClicked(sender as FilterIcon);
            e.Handled = true;
        }

        /// <summary>
        /// Fit mode follows the control's size; ApplyFitMode returns at once when fit mode is off.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ApplyFitMode();
        }

        /// <summary>
        /// Ctrl+wheel requests one zoom step per wheel event, whatever the size of Delta. A zero
        /// Delta raises nothing, but the event is still marked handled; without Ctrl the event is
        /// left unhandled.
        /// </summary>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None)
            {
                if (e.Delta > 0)
                {
                    RaiseScaleChangeRequestEvent(true);
                }
                else if (e.Delta < 0)
                {
                    RaiseScaleChangeRequestEvent(false);
                }
                e.Handled = true;
            }
        }
        #endregion
    }
}
