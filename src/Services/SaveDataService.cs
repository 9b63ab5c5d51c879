/*
 * Keeps each mode's save data in one dictionary held by the app settings, keyed by mode name.
 * Every change goes through Change, which reads the dictionary, lets a lambda edit it and assigns
 * it back so the settings see each edit. Get stands in an empty SaveData for a missing or null
 * entry.
 */
using System;
using System.Collections.Generic;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;

namespace GenshinCompanion.Core.Services
{
    /// <summary>Keeps the save data in the settings (<see cref="IAppSettings.ModeSaveData"/>).</summary>
    public class SaveDataService : ISaveDataService
    {
        private readonly IAppSettings _appSettings;

        public SaveDataService(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        /// <summary>
        /// A mode with no data yields a new empty SaveData, which is not stored until a change
        /// writes it.
        /// </summary>
        public SaveData GetActive() => Get(_appSettings.ModeSaveData, _appSettings.ActiveMode);

        public void SetDone(int entryId, bool done)
            => Change(all =>
            {
                var saveData = Get(all, _appSettings.ActiveMode);
                if (done) saveData.DoneEntries.Add(entryId);
                else saveData.DoneEntries.Remove(entryId);
                // Assigning back is needed when the mode had no entry, since Get then returned an
                // object not yet in the dictionary.
                all[_appSettings.ActiveMode] = saveData;
            });

        public void SetUserMarkers(List<UserMarker> userMarkers)
            => Change(all =>
            {
                var saveData = Get(all, _appSettings.ActiveMode);
                saveData.UserMarkers = userMarkers;
                all[_appSettings.ActiveMode] = saveData;
            });

        // Each stored object is read afresh from the settings, so the modes never share one instance.
        public void Copy(string sourceMode, string targetMode) => Change(all => all[targetMode] = Get(_appSettings.ModeSaveData, sourceMode));

        public void Move(string sourceMode, string targetMode)
            => Change(all =>
            {
                var saveData = Get(all, sourceMode);
                // Reading before clearing keeps the data when both names match; otherwise the
                // target's old data is overwritten and the source is left empty.
                all[sourceMode] = new SaveData();
                all[targetMode] = saveData;
            });

        public void Swap(string firstMode, string secondMode)
            => Change(all =>
            {
                var first = Get(all, firstMode);
                // The first value is held before it is overwritten; with one mode given twice, it
                // is written back unchanged.
                all[firstMode] = Get(all, secondMode);
                all[secondMode] = first;
            });

        public Dictionary<string, SaveData> GetAll() => _appSettings.ModeSaveData;

        public void ReplaceAll(Dictionary<string, SaveData> saveData) => _appSettings.ModeSaveData = saveData;

        private static SaveData Get(Dictionary<string, SaveData> all, string mode)
            => all.TryGetValue(mode, out var saveData) && saveData != null ? saveData : new SaveData();

        private void Change(Action<Dictionary<string, SaveData>> change)
        {
            var all = _appSettings.ModeSaveData;
            change(all);
            _appSettings.ModeSaveData = all;
        }
    }
}
