using GenshinCompanion.Core.Model.Data;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>A step of the run shown: done (with its split time), current or open.</summary>
    public class SpeedrunStepWrapperViewModel : MvxNotifyPropertyChanged
    {
        private string _time;
        private bool _isCurrent;

        public SpeedrunStepWrapperViewModel(SpeedrunStep step)
        {
            Step = step;
        }

        public SpeedrunStep Step { get; }

        /// <summary>The run's time when the step was done; null while it is open.</summary>
        public string Time
        {
            get => _time;
            internal set
            {
                if (SetProperty(ref _time, value)) RaisePropertyChanged(nameof(Opacity));
            }
        }

        public bool IsDone => Time != null;

        /// <summary>The first open step of a run going: the one the next step marks done.</summary>
        public bool IsCurrent
        {
            get => _isCurrent;
            internal set
            {
                if (SetProperty(ref _isCurrent, value)) RaisePropertyChanged(nameof(BackgroundColor));
            }
        }

        public Color BackgroundColor => (Color)Application.Current.Resources[IsCurrent ? "PrimaryDarkColor" : "DarkerBackgroundColor"];

        public double Opacity => IsDone ? 0.5 : 1;
    }
}
