/*
 * Makes a grid tappable like CommandFrame, but with no parameter. The recognizer added in the
 * constructor is bound to the grid's Command, so a tap runs whichever command is bound at the
 * time.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A grid that runs <see cref="Command"/> when tapped.</summary>
    public class CommandGrid : Grid
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandGrid));

        public CommandGrid()
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
