using System.Collections.Generic;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.DependencyServices
{
    /// <summary>What the head project knows about the install; the head provides it.</summary>
    public interface ICoreService
    {
        /// <summary>The install's own id, the same on every start.</summary>
        string GetIdentifier();

        /// <summary>The libraries the app is built on.</summary>
        IEnumerable<UsedLibrary> GetUsedLibraries();

        /// <summary>The older installs' data the head found on the device.</summary>
        IEnumerable<SpecialMigration> GetSpecialMigrations();
    }
}
