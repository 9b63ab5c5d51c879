using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>A level of the map (0 the surface, below it negative), shown as a level button.</summary>
    public class MapLevel : MvxNotifyPropertyChanged
    {
        private bool _selected;

        public MapLevel(int level, ImageSource source)
        {
            Level = level;
            Source = source;
        }

        public int Level { get; }

        public ImageSource Source { get; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }
}
