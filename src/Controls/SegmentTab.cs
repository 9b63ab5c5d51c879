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

        /// <summary>Pops the text: from the opacity and the transform set back to full opacity and the identity over the duration.</summary>
        public Task<bool> FadeText(uint duration, double opacity) => Pop(_text, duration, opacity);

        /// <summary>Pops the segment: from the opacity back to full opacity over the duration.</summary>
        public Task<bool> FadeSegment(uint duration, double opacity) => Pop(_segment, duration, opacity);

        /// <summary>Slides the tab sideways from one offset to another.</summary>
        public Task<bool> AnimateX(double from, double to, uint duration)
        {
            TranslationX = from;
            return this.TranslateTo(to, TranslationY, duration);
        }

        private Task<bool> Pop(View view, uint duration, double opacity)
        {
            var done = new TaskCompletionSource<bool>();
            view.Opacity = opacity;
            // The text's transform is read at each step, so one set after the call (as the map page does) is where it starts.
            view.Animate(nameof(Pop), back =>
            {
                view.Opacity = opacity + (1 - opacity) * back;
                if (view == _text) ShowTextTransform(back);
            }, length: duration, finished: (back, cancelled) =>
            {
                if (view == _text) Array.Fill(_textTransforms, Identity);
                done.SetResult(cancelled);
            });
            return done.Task;
        }

        private void SetTextTransform(int corner, (double, double, double, double) transform)
        {
            _textTransforms[corner] = transform;
            ShowTextTransform(0);
        }

        /// <summary>Shows the corners' mean transform, the part <paramref name="back"/> (0 to 1) of the way back to the identity.</summary>
        private void ShowTextTransform(double back)
        {
            _text.TranslationX = _textTransforms.Average(t => t.Item1) * (1 - back);
            _text.TranslationY = _textTransforms.Average(t => t.Item2) * (1 - back);
            _text.ScaleX = 1 + (_textTransforms.Average(t => t.Item3) - 1) * (1 - back);
            _text.ScaleY = 1 + (_textTransforms.Average(t => t.Item4) - 1) * (1 - back);
        }
    }
}
