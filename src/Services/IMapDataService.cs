using System.Collections.Generic;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Services
{
    /// <summary>Stores downloaded map data in the app's database.</summary>
    public interface IMapDataService
    {
        /// <summary>
        /// Replaces all map data with the rows of these files, in one transaction: when it
        /// throws, the data stored before is kept.
        /// </summary>
        void Import(IReadOnlyCollection<MapData> files);
    }
}
