using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>A page of one of the kinds the more tabs hold (they have no page in the collectables root), shown as <see cref="CollectableViewModel"/>.</summary>
    public class CollectableMoreViewModel : CollectableListViewModel
    {
        public CollectableMoreViewModel(IMapEntryDatabaseRepository entries, ISaveDataService saveDataService)
            : base(entries, saveDataService)
        {
        }
    }
}
