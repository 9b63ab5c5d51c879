using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>A page of one collectable kind of its own: its entries under its title, above its description.</summary>
    public class CollectableViewModel : CollectableListViewModel
    {
        public CollectableViewModel(IMapEntryDatabaseRepository entries, ISaveDataService saveDataService)
            : base(entries, saveDataService)
        {
        }
    }
}
