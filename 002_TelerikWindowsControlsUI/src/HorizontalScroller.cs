/*
 * Holds a horizontal scroll offset for an owning element and applies it as a translation during
 * arrange. Setting a new offset invalidates the owner's arrange. The owner's ArrangeOverride then
 * passes the negated offset to ConfigureHorizontalOffsetRenderTransform.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.UI
{
    internal class HorizontalScroller
    {
        private double horizontalScrollOffset = 0;
        private UIElement owner;

        public HorizontalScroller(UIElement ownerElement)
        {
            this.owner = ownerElement; 
        }

        public double HorizontalScrollOffset
        {
            get { return this.horizontalScrollOffset; }
        }

        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            // An equal value skips InvalidateArrange, so no layout pass runs when nothing moved.
            if (this.horizontalScrollOffset != newHorizontalOffset)
            {
                this.horizontalScrollOffset = newHorizontalOffset;
                this.owner.InvalidateArrange();
            }
        }

        public static void ConfigureHorizontalOffsetRenderTransform(UIElement visual, double horizontalScrollOffset)
        {
            // An existing TranslateTransform is reused, and any other kind of RenderTransform on
            // the visual is replaced by a new one.
            TranslateTransform transform = visual.RenderTransform as TranslateTransform;

            if (transform == null)
            {
                transform = new TranslateTransform();
                visual.RenderTransform = transform;
            }

            if (transform.X != horizontalScrollOffset)
                transform.X = horizontalScrollOffset;
        }
    }
}
