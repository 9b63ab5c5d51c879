using System.Collections.Generic;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Services
{
    /// <summary>The user's progress, kept per mode; the map, the statistics and the collectables share it.</summary>
    public interface ISaveDataService
    {
        /// <summary>The save data of the active mode (<c>IAppSettings.ActiveMode</c>); a copy, changed through the methods below.</summary>
        SaveData GetActive();

        /// <summary>Marks a map entry of the active mode done or not done.</summary>
        void SetDone(int entryId, bool done);

        /// <summary>Replaces the user markers of the active mode.</summary>
        void SetUserMarkers(List<UserMarker> userMarkers);

        /// <summary>The target mode gets a copy of the source mode's save data.</summary>
        void Copy(string sourceMode, string targetMode);

        /// <summary>The target mode gets the source mode's save data; the source mode is left empty.</summary>
        void Move(string sourceMode, string targetMode);

        /// <summary>The two modes exchange their save data.</summary>
        void Swap(string firstMode, string secondMode);

        /// <summary>The save data of every mode, keyed by mode id.</summary>
        Dictionary<string, SaveData> GetAll();

        /// <summary>Replaces the save data of every mode.</summary>
        void ReplaceAll(Dictionary<string, SaveData> saveData);
    }
}
