using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A tab of the map page: its text over its segment (the tab's background); a tap raises <see cref="Tapped"/>.</summary>
    public class SegmentTab : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentTab),
            propertyChanged: (tab, oldValue, newValue) => ((SegmentTab)tab)._text.Text = (string)newValue);

        private static readonly (double, double, double, double) Identity = (0, 0, 1, 1);

        private readonly BoxView _segment = new BoxView { CornerRadius = 5 };
        private readonly Label _text = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Padding = 8 };
        private readonly (double, double, double, double)[] _textTransforms = { Identity, Identity, Identity, Identity };

        public SegmentTab()
        {
            _segment.SetDynamicResource(BoxView.ColorProperty, "DarkBackgroundColor");
            Children.Add(_segment);
            Children.Add(_text);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Tapped?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }

        public event EventHandler Tapped;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The text's transform at each corner of its box (row 0 top, 1 bottom; column 0 left, 1 right): offset x,
        /// offset y, scale x, scale y. A label takes one transform: the corners' mean.
        /// </summary>
        public (double, double, double, double) TextTransform00 { get => _textTransforms[0]; set => SetTextTransform(0, value); }
        public (double, double, double, double) TextTransform01 { get => _textTransforms[1]; set => SetTextTransform(1, value); }
        public (double, double, double, double) TextTransform10 { get => _textTransforms[2]; set => SetTextTransform(2, value); }
        public (double, double, double, double) TextTransform11 { get => _textTransforms[3]; set => SetTextTransform(3, value); }

        /// <summary>Fades the text to the opacity.</summary>
        public Task<bool> FadeText(uint duration, double opacity) => _text.FadeTo(opacity, duration);

        /// <summary>Fades the segment to the opacity.</summary>
        public Task<bool> FadeSegment(uint duration, double opacity) => _segment.FadeTo(opacity, duration);

        /// <summary>Slides the tab sideways from one offset to another.</summary>
        public Task<bool> AnimateX(double from, double to, uint duration)
        {
            TranslationX = from;
            return this.TranslateTo(to, TranslationY, duration);
        }

        private void SetTextTransform(int corner, (double, double, double, double) transform)
        {
            _textTransforms[corner] = transform;
            _text.TranslationX = _textTransforms.Average(t => t.Item1);
            _text.TranslationY = _textTransforms.Average(t => t.Item2);
            _text.ScaleX = _textTransforms.Average(t => t.Item3);
            _text.ScaleY = _textTransforms.Average(t => t.Item4);
        }
    }
}
