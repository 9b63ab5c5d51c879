/*
 * Makes a frame tappable. Its constructor adds a tap recognizer whose command and parameter are
 * bound to the frame's own bindable properties. A page can then bind Command and CommandParameter
 * on the frame, and a tap runs whatever values they hold at that moment.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A frame that runs <see cref="Command"/> with <see cref="CommandParameter"/> when tapped.</summary>
    public class CommandFrame : Frame
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandFrame));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandFrame));

        public CommandFrame()
        {
            var tap = new TapGestureRecognizer();
            // These are bindings with the frame as source, not copied values, so a later change to
            // Command or CommandParameter reaches the recognizer without rebuilding it.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
}
