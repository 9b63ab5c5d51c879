using System.Collections.Generic;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Repositories;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The map data's tips.</summary>
    public class TipsAndTricksViewModel : MvxViewModel
    {
        private readonly ITipsAndTricksDatabaseRepository _tipsAndTricks;
        private List<TipsAndTricks> _tips = new List<TipsAndTricks>();

        public TipsAndTricksViewModel(ITipsAndTricksDatabaseRepository tipsAndTricks)
        {
            _tipsAndTricks = tipsAndTricks;
        }

        public List<TipsAndTricks> TipsAndTricks
        {
            get => _tips;
            private set => SetProperty(ref _tips, value);
        }

        /// <summary>Reads the tips each time the page shows, so a download made meanwhile is in.</summary>
        public override void ViewAppearing() => TipsAndTricks = _tipsAndTricks.GetAll();
    }
}
