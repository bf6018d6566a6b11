/*
 * Shows a picture of the dragged header cell over the items control while a column is dragged.
 * The picture is a cell-sized rectangle painted with a VisualBrush of the cell, so the cell itself
 * stays in its row; LeftOffset and TopOffset move it to the pointer. It is never hit-test visible,
 * so the mouse-up that ends the drag reaches the header cell or the group panel beneath it.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls.UI
{
    internal class DragAdorner : Adorner
    {
        private Rectangle child;
        private double leftOffset;
        private double topOffset;

        public DragAdorner(UIElement adornedElement, UIElement draggedElement, bool useVisualBrush, double opacity)
            : base(adornedElement)
        {
            this.IsHitTestVisible = false;

            Size size = draggedElement.RenderSize;
            this.child = new Rectangle();
            this.child.Width = size.Width;
            this.child.Height = size.Height;
            this.child.Opacity = opacity;
            this.child.IsHitTestVisible = false;

            if (useVisualBrush)
            {
                this.child.Fill = new VisualBrush(draggedElement);
            }

            this.AddVisualChild(this.child);
        }

        public double LeftOffset
        {
            get { return this.leftOffset; }
            set
            {
                this.leftOffset = value;
                this.UpdatePosition();
            }
        }

        public double TopOffset
        {
            get { return this.topOffset; }
            set
            {
                this.topOffset = value;
                this.UpdatePosition();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.child.Measure(constraint);
            return this.child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.child.Arrange(new Rect(this.child.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(this.leftOffset, this.topOffset));
            return result;
        }

        private void UpdatePosition()
        {
            AdornerLayer layer = this.Parent as AdornerLayer;
            if (layer != null)
            {
                layer.Update(this.AdornedElement);
            }
        }
    }
}
