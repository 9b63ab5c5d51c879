using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The kinds of the more tabs on one page, grouped as <see cref="CollectableGroupingViewModel"/>.</summary>
    public class CollectableGroupingMoreViewModel : CollectableListViewModel
    {
        public CollectableGroupingMoreViewModel(IMapEntryDatabaseRepository entries, ISaveDataService saveDataService)
            : base(entries, saveDataService)
        {
        }
    }
}
