/*
 * Both layout passes go through one routine: measuring calls Arrange without an origin and only
 * totals the size, while layout calls it with the origin and places each visible child. Rows are
 * stacked with no gap between them, and a change to ColumnSpacing invalidates the layout so both
 * passes run again.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>Lays its children out left to right, starting a new row where the next one would not fit.</summary>
    public class WrapLayout : Layout<View>
    {
        public static readonly BindableProperty ColumnSpacingProperty =
            BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(WrapLayout), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((WrapLayout)bindable).InvalidateLayout());

        public double ColumnSpacing
        {
            get => (double)GetValue(ColumnSpacingProperty);
            set => SetValue(ColumnSpacingProperty, value);
        }

        /// <summary>
        /// The height constraint is ignored, because rows grow downward as far as the children
        /// need.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(Arrange(widthConstraint, null));

        protected override void LayoutChildren(double x, double y, double width, double height) => Arrange(width, new Point(x, y));

        /// <summary>Places the children (only measures them without an origin); answers the size they take.</summary>
        private Size Arrange(double width, Point? origin)
        {
            double left = 0, top = 0, rowHeight = 0, usedWidth = 0;
            // Hidden children take no space and add no spacing.
            foreach (var child in Children.Where(c => c.IsVisible))
            {
                // Each child is measured against the full width with unbounded height, so its own
                // request decides its row's height.
                var size = child.Measure(width, double.PositiveInfinity).Request;
                // The left > 0 check keeps a child wider than the whole layout from leaving an
                // empty row before it; such a child takes a row of its own.
                if (left > 0 && left + size.Width > width)
                {
                    top += rowHeight;
                    left = 0;
                    rowHeight = 0;
                }
                if (origin.HasValue) LayoutChildIntoBoundingRegion(child, new Rectangle(origin.Value.X + left, origin.Value.Y + top, size.Width, size.Height));
                // Spacing is added after this line, so the trailing gap after a row's last child
                // never counts toward the used width. With width 100, spacing 10 and three
                // children 40 wide, the first two sit at 0 and 50 (used width 90) and the third
                // wraps to the next row.
                usedWidth = Math.Max(usedWidth, left + size.Width);
                left += size.Width + ColumnSpacing;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            return new Size(usedWidth, top + rowHeight);
        }
    }
}
