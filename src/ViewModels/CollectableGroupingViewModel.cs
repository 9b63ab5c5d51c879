using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The kinds of the collectables root on one page, a group each under its title and above its description.</summary>
    public class CollectableGroupingViewModel : CollectableListViewModel
    {
        public CollectableGroupingViewModel(IMapEntryDatabaseRepository entries, ISaveDataService saveDataService)
            : base(entries, saveDataService)
        {
        }
    }
}
