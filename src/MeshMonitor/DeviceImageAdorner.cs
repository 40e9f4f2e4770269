/*
 * Draws one DeviceImage as the only visual child of an adorner and shifts it from the adorned
 * element by LeftOffset and TopOffset. Setting either offset stores it and asks the owning
 * AdornerLayer to update, which makes the layer read GetDesiredTransform again and move the image.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 一覧からマップへドラッグ中の機器アイコンを表示する装飾
    /// </summary>
    public class DeviceImageAdorner : Adorner
    {
        /// <summary>
        /// Added as the visual child in the constructor and reported as the single child below.
        /// </summary>
        private readonly DeviceImage _image;
        private double _leftOffset;
        private double _topOffset;

        /// <summary>
        /// 装飾対象要素からの横位置 (アイコン左上)
        /// </summary>
        public double LeftOffset
        {
            get { return _leftOffset; }
            set
            {
                _leftOffset = value;
                UpdatePosition();
            }
        }

        /// <summary>
        /// 装飾対象要素からの縦位置 (アイコン左上)
        /// </summary>
        public double TopOffset
        {
            get { return _topOffset; }
            set
            {
                _topOffset = value;
                UpdatePosition();
            }
        }

        public DeviceImageAdorner(UIElement adornedElement, DeviceImage image)
            : base(adornedElement)
        {
            _image = image;
            // The drop is found by hit-testing under the pointer, which must reach the map and
            // not this image.
            IsHitTestVisible = false;
            AddVisualChild(_image);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Any index returns the image, since the child count is fixed at 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _image;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _image.Measure(constraint);
            return _image.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The image is laid out at its own desired size from the origin, so its placement
            // comes only from the translation in GetDesiredTransform.
            _image.Arrange(new Rect(_image.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The offset is applied after the layer's own transform. For example, offsets 30 and
            // 12 move the icon 30 right and 12 down from the adorned element's corner.
            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
            return result;
        }

        private void UpdatePosition()
        {
            // The layer asks for GetDesiredTransform again only when told to update.
            AdornerLayer layer = Parent as AdornerLayer;
            // Before the adorner is in a layer, Parent is not an AdornerLayer, so the offset is
            // only stored and is used when the layer first asks for the transform.
            if (layer != null)
            {
                layer.Update(AdornedElement);
            }
        }
    }
}
