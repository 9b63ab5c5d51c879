/*
 * Drives the map page. Initialize loads every entry and entry type, builds the levels, the filter
 * groups and the layer list, and applies the filter stored in the settings. The map control then
 * draws each layer by asking GetShownEntries per type. It learns of changes only through
 * UpdateLayerForType, so every action that changes what a layer shows ends by raising that event
 * for the affected type, or for all types. The filter is a key-to-value-index dictionary in
 * _filter that the popup edits through MapFilterEntry objects and only commits on save. Done
 * states and user markers belong to the active save data and are written back through the save
 * data service after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Resources;
using Mapsui;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>
    /// The map: the entries of each type that the filters, the level and the active mode's save
    /// data allow, the search, the selected entry and the user markers; the community view of the reports the
    /// server holds, and the user's reports on teleporters.
    /// </summary>
    public class MapViewModel : MvxViewModel
    {
        /// <summary>
        /// Raised with the coordinates to centre on; the search passes a null resolution.
        /// </summary>
        public delegate void NavigateToMapPositionEventHandler(object sender, double longitude, double latitude, double? resolution);

        /// <summary>The most user markers one mode keeps.</summary>
        public const int UserMarkerLimit = 10;

        /// <summary>The user marker types, one per colour button, left to right.</summary>
        public static readonly string[] UserMarkerTypes = { "usermarker_red", "usermarker_yellow", "usermarker_green", "usermarker_aqua", "usermarker_blue", "usermarker_purple" };

        /// <summary>The filter entry choosing between all, done or undone entries.</summary>
        private const string ShowDoneKey = "show_done";
        /// <summary>
        /// Indexes into the show-done choices: 0 all, 1 done, 2 undone, in the order the filter
        /// entry lists them.
        /// </summary>
        private const int ShowDoneAll = 0, ShowDoneDone = 1;

        /// <summary>A search hit.</summary>
        public class SearchResult
        {
            public MapEntry Entry { get; set; }
            public string DisplayName { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// All dependencies come from the container and are held for the view model's lifetime.
        /// </summary>
        private readonly IMapEntryDatabaseRepository _entryRepository;
        private readonly IMapEntryTypeDatabaseRepository _typeRepository;
        private readonly ISaveDataService _saveDataService;
        private readonly IAppSettings _appSettings;
        private readonly IMvxNavigationService _navigationService;
        private readonly IHttpClientService _httpClientService;
        private readonly IReportMessageService _reportService;

        /// <summary>
        /// Every entry of every level, loaded once in Initialize; the level filter is applied per
        /// query.
        /// </summary>
        private List<MapEntry> _entries = new List<MapEntry>();
        /// <summary>
        /// Starts with the user marker types so LayerTypes is never empty, even before Initialize
        /// runs.
        /// </summary>
        private List<string> _layerTypes = new List<string>(UserMarkerTypes);
        /// <summary>
        /// Entry key to value index. A missing key falls back to a default in FilterValue, so types
        /// absent from a stored filter still show.
        /// </summary>
        private Dictionary<string, int> _filter = new Dictionary<string, int>();
        /// <summary>
        /// Ensures the missing-data prompt appears at most once per view model, however often the
        /// page appears.
        /// </summary>
        private bool _noMapDataShown;
        private List<MapLevel> _mapLevels = new List<MapLevel>();
        private MapLevel _selectedMapLevel;
        private List<MapFilterGroup> _filterGroups = new List<MapFilterGroup>();
        private string _searchText;
        private List<SearchResult> _searchResults = new List<SearchResult>();
        private List<MapEntry> _selectableEntries = new List<MapEntry>();
        private MapEntry _selectedEntry;
        private bool _showPopup, _showSelectionPopup, _showFilterPopup, _showSearchResults;
        private string _chosenUserMarkerType;
        private bool _communityDataVisibility;
        private string _lastUpdatedBy;
        private DateTime? _lastUpdated;

        public MapViewModel(IMapEntryDatabaseRepository entryRepository, IMapEntryTypeDatabaseRepository typeRepository,
            ISaveDataService saveDataService, IAppSettings appSettings, IMvxNavigationService navigationService,
            IHttpClientService httpClientService, IReportMessageService reportService)
        {
            _entryRepository = entryRepository;
            _typeRepository = typeRepository;
            _saveDataService = saveDataService;
            _appSettings = appSettings;
            _navigationService = navigationService;
            _httpClientService = httpClientService;
            _reportService = reportService;
            // The local user holds the user's reports; the teleporter filter below reads them.
            User = new LocalUser(appSettings, httpClientService);
            // The callback turns a redraw request from the teleporter logic into this view model's
            // layer event.
            TeleportComponent = new TeleportComponent(User, type => UpdateLayerForType?.Invoke(this, type));

            SelectMapLevelCommand = new MvxCommand<MapLevel>(SelectMapLevel);
            // Wraps around with the modulo. With levels 0, -1 and -2 and -2 selected, the index
            // becomes (2 + 1) % 3 = 0, which is level 0. It can only run when levels exist.
            NextMapLevelCommand = new MvxCommand(() => SelectMapLevel(MapLevels[(MapLevels.IndexOf(SelectedMapLevel) + 1) % MapLevels.Count]), () => MapLevels.Count > 0);
            SearchCommand = new MvxAsyncCommand(Search);
            SelectSearchResultCommand = new MvxCommand<SearchResult>(SelectSearchResult);
            MapEntrySelectedCommand = new MvxCommand<MapEntry>(SelectEntry);
            CloseSelectionPopupCommand = new MvxCommand(() => ShowSelectionPopup = false);
            ClosePopupCommand = new MvxCommand(() => ShowPopup = false);
            RemoveUserMarkerCommand = new MvxCommand(RemoveUserMarker);
            // Only records the colour; the next PlaceUserMarker call consumes it.
            ChooseUserMarkerCommand = new MvxCommand<string>(type => _chosenUserMarkerType = type);
            OpenFilterCommand = new MvxCommand(() => { CloseAll(); ShowFilterPopup = true; });
            // Changes only the popup's entries; _filter stays as stored until the filter is saved.
            ResetFilterCommand = new MvxCommand(() => ForEachFilterEntry(e => e.CurrentValueIndex = e.DefaultValueIndex));
            SaveFilterCommand = new MvxCommand(SaveFilter);
            // Restores the popup's entries from _filter, dropping unsaved edits before hiding.
            CloseFilterCommand = new MvxCommand(() => { ApplyStoredFilter(); ShowFilterPopup = false; });
            ReportCommand = new MvxCommand<string>(Report);
        }

        public event NavigateToMapPositionEventHandler NavigateToMapPosition;

        /// <summary>Raised with an entry type whose layer must be drawn again.</summary>
        public event EventHandler<string> UpdateLayerForType;

        /// <summary>The map's entries, every level.</summary>
        public IReadOnlyList<MapEntry> MapEntries => _entries;

        /// <summary>Each type drawn as a layer: the map data's types, then the user marker types.</summary>
        public IReadOnlyList<string> LayerTypes => _layerTypes;

        /// <summary>The ids of the entries the active mode has done.</summary>
        public HashSet<int> DoneEntries => _saveDataService.GetActive().DoneEntries;

        /// <summary>
        /// Entries and types must be loaded before levels and filter groups are built, and the
        /// groups must exist before the stored filter can be applied to them.
        /// </summary>
        public override Task Initialize()
        {
            _entries = _entryRepository.GetAll();
            var types = _typeRepository.GetAll();
            // Map data types come first and user marker types last, which fixes the order layers
            // are redrawn in.
            _layerTypes = types.Select(t => t.Id).Concat(UserMarkerTypes).ToList();

            // One level per distinct entry level, highest first. Levels 0, -1 and -2 give buttons
            // in that order, with images "maplevel_0.png", "maplevel_-1.png" and
            // "maplevel_-2.png".
            MapLevels = _entries.Select(e => e.Level).Distinct().OrderByDescending(l => l)
                .Select(l => new MapLevel(l, ImageSource.FromStream(() => ResourceAccess.GetImageStream("maplevel_" + l + ".png")))).ToList();
            // The surface is chosen when present, otherwise the highest level. With no entries
            // there are no levels, and nothing is selected.
            SelectMapLevel(MapLevels.FirstOrDefault(l => l.Level == 0) ?? MapLevels.FirstOrDefault());

            // The first group has no title and holds only the done/undone choice, defaulting to
            // all.
            var groups = new List<MapFilterGroup>
            {
                new MapFilterGroup(null, new List<MapFilterEntry>
                {
                    new MapFilterEntry(ShowDoneKey, null, Translate("MapFilterEntry_show_done"),
                        new[] { "All", "Done", "Undone" }.Select(v => Translate("MapFilterEntry_show_done_" + v)).ToList(), ShowDoneAll)
                })
            };
            // One group per grouping key, titled by its first type's grouping name. Each type is
            // an on/off entry that starts on (1) and uses its id as its icon name.
            groups.AddRange(types.GroupBy(t => t.GroupingKey).Select(g => new MapFilterGroup(g.First().GroupingName,
                g.Select(t => new MapFilterEntry(t.Id, t.Id + ".png", t.Name, null, 1)).ToList())));
            // User marker colours form the last group, each on by default.
            groups.Add(new MapFilterGroup(Translate("MapFilterGrouping_usermarkers"),
                UserMarkerTypes.Select(t => new MapFilterEntry(t, t + ".png", Translate("MapFilterEntry_" + t), null, 1)).ToList()));
            FilterGroups = groups;
            // _filter and the filter-set slot both point to the dictionary the settings return.
            ActiveFilterData[MapFilterCategories.Category] = _filter = _appSettings.MapFilter;
            // The map is named after the first entry's map; without entries the network name is
            // null.
            SelectedRegion = new MapRegion(_entries.FirstOrDefault()?.Map);
            // Copies the stored values onto the freshly built filter entries, so the popup opens
            // showing the saved state.
            ApplyStoredFilter();
            return Task.CompletedTask;
        }

        /// <summary>Without map data the map has nothing to show: says so once and leads to the map download.</summary>
        public override void ViewAppeared()
        {
            // Only an empty map triggers the prompt, and only the first time.
            if (_entries.Count > 0 || _noMapDataShown) return;
            _noMapDataShown = true;
            // Not awaited, so ViewAppeared returns while the alert is still open.
            _ = LeadToMapDownload();
        }

        private async Task LeadToMapDownload()
        {
            await Application.Current.MainPage.DisplayAlert(AppResources.AlertDialog_Title_Warning, AppResources.AlertDialog_Message_NoMapDownloaded, AppResources.AlertDialog_Action_OK);
            await _navigationService.Navigate<MapDownloadViewModel>();
        }

        /// <summary>
        /// The entries of a type on the selected level that the filter and the save data let the map show: the map
        /// data's but those whose marker is taken off, or in the community view the community's markers.
        /// </summary>
        public IEnumerable<MapEntry> GetShownEntries(string type)
        {
            // A type missing from the filter counts as on (1); only an explicit 0 hides it. This
            // applies to user marker types as well.
            if (FilterValue(type, 1) == 0) return Enumerable.Empty<MapEntry>();
            var level = SelectedMapLevel?.Level ?? 0;
            var saveData = _saveDataService.GetActive();
            // User markers of that colour on this level, taken from the active save data; the done
            // filter and teleporter hiding do not apply to them.
            if (UserMarkerTypes.Contains(type)) return saveData.UserMarkers.Where(m => m.Type == type && m.Level == level);
            // For example, with value 2 (undone), an entry passes only when the done set does not
            // contain it; with 0 every entry passes.
            var showDone = FilterValue(ShowDoneKey, ShowDoneAll);
            // The community view replaces the map data's entries entirely; hidden teleporters are
            // filtered only in the normal view.
            var source = CommunityDataVisibility ? CommunityObject.Markers : _entries.Where(TeleportComponent.Shows());
            // Materialised here, so the layer gets the entries as they are now rather than a query
            // re-run later.
            return source.Where(e => e.Type == type && e.Level == level
                                       && (showDone == ShowDoneAll || saveData.DoneEntries.Contains(e.Id) == (showDone == ShowDoneDone))).ToList();
        }

        /// <summary>
        /// Reads a filter value, or the given default when the key is not stored.
        /// </summary>
        private int FilterValue(string key, int defaultValue) => _filter.TryGetValue(key, out var value) ? value : defaultValue;

        private void UpdateAllLayers()
        {
            // Raises one event per layer type, user marker layers included.
            foreach (var type in LayerTypes) UpdateLayerForType?.Invoke(this, type);
        }

        /// <summary>
        /// Every popup opener calls this first, so at most one popup is open at a time.
        /// </summary>
        private void CloseAll()
        {
            ShowPopup = false;
            ShowSelectionPopup = false;
            ShowFilterPopup = false;
            ShowSearchResults = false;
        }

        private static string Translate(string key) => new TranslateExtension { Text = key }.ProvideValue(null);

        private static Task Alert(string title, string message) => Application.Current.MainPage.DisplayAlert(title, message, AppResources.AlertDialog_Action_OK);

        #region Levels

        public List<MapLevel> MapLevels
        {
            get => _mapLevels;
            private set
            {
                SetProperty(ref _mapLevels, value);
                RaisePropertyChanged(nameof(ShowMapLevel));
            }
        }

        public MapLevel SelectedMapLevel
        {
            get => _selectedMapLevel;
            private set => SetProperty(ref _selectedMapLevel, value);
        }

        public IMvxCommand SelectMapLevelCommand { get; }

        /// <summary>The level icon's command: the next level, after the last the first.</summary>
        public IMvxCommand NextMapLevelCommand { get; }

        /// <summary>The level selector shows where the setting says, when the map has more than one level.</summary>
        public bool ShowMapLevel => _appSettings.MapLevelSelector != MapLevelSelector.None && MapLevels.Count > 1;

        /// <summary>
        /// The "Both" placements count for both the icon and the buttons.
        /// </summary>
        public bool ShowMapLevelIcon => _appSettings.MapLevelSelector is MapLevelSelector.LeftIcon or MapLevelSelector.LeftBoth or MapLevelSelector.RightIcon or MapLevelSelector.RightBoth;

        public bool ShowMapLevelButtons => _appSettings.MapLevelSelector is MapLevelSelector.LeftButtons or MapLevelSelector.LeftBoth or MapLevelSelector.RightButtons or MapLevelSelector.RightBoth;

        public bool MapLevelOrientationRight => _appSettings.MapLevelSelector is MapLevelSelector.RightIcon or MapLevelSelector.RightButtons or MapLevelSelector.RightBoth;

        private void SelectMapLevel(MapLevel level)
        {
            // Ignores null (no levels) and the level already selected, which spares a full redraw.
            if (level == null || level == SelectedMapLevel) return;
            // Exactly one level button ends up marked as selected.
            foreach (var mapLevel in MapLevels) mapLevel.Selected = mapLevel == level;
            SelectedMapLevel = level;
            UpdateAllLayers();
        }

        #endregion

        #region Search

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public IMvxAsyncCommand SearchCommand { get; }

        public List<SearchResult> SearchResults
        {
            get => _searchResults;
            private set => SetProperty(ref _searchResults, value);
        }

        public bool ShowSearchResults
        {
            get => _showSearchResults;
            private set => SetProperty(ref _showSearchResults, value);
        }

        public IMvxCommand SelectSearchResultCommand { get; }

        /// <summary>The map's entries and the user markers whose name holds the search text.</summary>
        private async Task Search()
        {
            // Popups close even when the search text turns out empty.
            CloseAll();
            // Surrounding blanks are ignored, and whitespace-only text does nothing, with no
            // alert.
            var text = SearchText?.Trim();
            if (string.IsNullOrEmpty(text)) return;
            // Searches every level's entries plus the active mode's user markers, ignoring case
            // under the current culture. An entry without a name gives null, and null >= 0 is
            // false, so it never matches.
            SearchResults = _entries.Concat(_saveDataService.GetActive().UserMarkers)
                .Where(e => e.Name?.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .Select(e => new SearchResult { Entry = e, DisplayName = e.Name, Description = e.Description }).ToList();
            // Only an empty result shows the alert; any hit opens the list instead.
            if (SearchResults.Count == 0) await Alert(AppResources.AlertDialog_Title_State, AppResources.MapViewModel_OnSearchCommandExecute_NoEntry);
            else ShowSearchResults = true;
        }

        /// <summary>Moves the map to the result, on its level.</summary>
        private void SelectSearchResult(SearchResult result)
        {
            ShowSearchResults = false;
            // Switches to the hit's level first so the target is drawn. If no level button
            // matches, the level stays as it is.
            SelectMapLevel(MapLevels.FirstOrDefault(l => l.Level == result.Entry.Level));
            // Sends the hit's coordinates to the map control to move there.
            NavigateToMapPosition?.Invoke(this, result.Entry.Longitude, result.Entry.Latitude, null);
        }

        #endregion

        #region Selection

        /// <summary>The entries at a tapped place when there are several.</summary>
        public List<MapEntry> SelectableEntries
        {
            get => _selectableEntries;
            private set => SetProperty(ref _selectableEntries, value);
        }

        public bool ShowSelectionPopup
        {
            get => _showSelectionPopup;
            private set => SetProperty(ref _showSelectionPopup, value);
        }

        public IMvxCommand CloseSelectionPopupCommand { get; }

        public IMvxCommand MapEntrySelectedCommand { get; }

        public MapEntry SelectedEntry
        {
            get => _selectedEntry;
            private set
            {
                // Every property derived from the selection is re-raised, since the popup binds
                // them directly.
                SetProperty(ref _selectedEntry, value);
                RaisePropertyChanged(nameof(IsUserMarkerSelected));
                RaisePropertyChanged(nameof(IsMapEntrySelected));
                RaisePropertyChanged(nameof(IsTeleporterSelected));
                RaisePropertyChanged(nameof(SelectedEntryDone));
                RaisePropertyChanged(nameof(UserMarkerName));
                RaisePropertyChanged(nameof(UserMarkerDescription));
            }
        }

        public bool ShowPopup
        {
            get => _showPopup;
            private set => SetProperty(ref _showPopup, value);
        }

        public IMvxCommand ClosePopupCommand { get; }

        public bool IsUserMarkerSelected => SelectedEntry is UserMarker;

        public bool IsMapEntrySelected => SelectedEntry != null && !IsUserMarkerSelected;

        /// <summary>The selected entry's done state in the active mode.</summary>
        public bool SelectedEntryDone
        {
            // User markers and no selection always read as not done.
            get => IsMapEntrySelected && DoneEntries.Contains(SelectedEntry.Id);
            set
            {
                // Skips non-entries and unchanged values, so no write or redraw happens for a
                // no-op.
                if (!IsMapEntrySelected || value == SelectedEntryDone) return;
                // Stored in the active save data; the getter reads it back from there.
                _saveDataService.SetDone(SelectedEntry.Id, value);
                RaisePropertyChanged();
                // Redraws the entry's type layer, since the done filter may now hide or show it.
                UpdateLayerForType?.Invoke(this, SelectedEntry.Type);
            }
        }

        /// <summary>The map control's answer to a tap: one entry opens its popup, several the selection list.</summary>
        public void SelectEntries(IList<MapEntry> entries)
        {
            // An empty tap result does nothing.
            if (entries.Count == 1) SelectEntry(entries[0]);
            else if (entries.Count > 1)
            {
                CloseAll();
                // Copied, so later changes to the caller's list do not reach the popup.
                SelectableEntries = entries.ToList();
                ShowSelectionPopup = true;
            }
        }

        /// <summary>
        /// Opening the popup always closes the others first.
        /// </summary>
        private void SelectEntry(MapEntry entry)
        {
            CloseAll();
            SelectedEntry = entry;
            ShowPopup = true;
        }

        #endregion

        #region User markers

        public bool ShowAddUserMarker => _appSettings.ShowAddUserMarker;

        /// <summary>A colour button's command: the marker of that type is placed with the next placing gesture.</summary>
        public IMvxCommand ChooseUserMarkerCommand { get; }

        public bool IsPlacingUserMarker => _chosenUserMarkerType != null;

        /// <summary>How to place the chosen marker, for the gesture set.</summary>
        public string PlaceUserMarkerInfo => Translate("MapPage_PlaceUserMarkerInfo_" + _appSettings.AddUserMarkerAction);

        public string UserMarkerName
        {
            get => (SelectedEntry as UserMarker)?.CustomName;
            set => ChangeUserMarker(m => m.CustomName = value);
        }

        public string UserMarkerDescription
        {
            get => (SelectedEntry as UserMarker)?.Description;
            set => ChangeUserMarker(m => m.Description = value);
        }

        public IMvxCommand RemoveUserMarkerCommand { get; }

        /// <summary>Places the chosen marker on the selected level and opens it; past the limit, says so instead.</summary>
        public async Task PlaceUserMarker(double longitude, double latitude)
        {
            // The chosen type is cleared before any check, so each gesture places at most one
            // marker. A rejected placement also ends placing mode.
            var type = _chosenUserMarkerType;
            _chosenUserMarkerType = null;
            if (type == null) return;
            var markers = _saveDataService.GetActive().UserMarkers;
            // The limit counts the active mode's markers across all levels.
            if (markers.Count >= UserMarkerLimit)
            {
                await Alert(AppResources.AlertDialog_Title_Warning, AppResources.MapViewModel_OnPlaceUserMarkerCommandExecute_LimitExceeded);
                return;
            }
            // The colour part drives the default name: "usermarker_red" gives "red", then "Red",
            // then the key "UserMarker_DefaultName_Red".
            var colour = type.Substring("usermarker_".Length);
            // Ids are always negative and below every existing marker id. With ids -1 and -3 the
            // new id is min(-1, -3, 0) - 1 = -4; with no markers it is -1.
            var marker = new UserMarker
            {
                Id = markers.Select(m => m.Id).Append(0).Min() - 1,
                Type = type,
                CustomName = Translate("UserMarker_DefaultName_" + char.ToUpperInvariant(colour[0]) + colour.Substring(1)),
                Description = string.Empty,
                Longitude = longitude,
                Latitude = latitude,
                Level = SelectedMapLevel?.Level ?? 0
            };
            // The new marker is added, and the updated list is stored back into the active save
            // data.
            markers.Add(marker);
            _saveDataService.SetUserMarkers(markers);
            UpdateLayerForType?.Invoke(this, type);
            // Selecting the new marker opens its popup right away for naming.
            SelectEntry(marker);
        }

        /// <summary>
        /// Applies an edit to the selected user marker and to the one in the stored list, then
        /// saves and redraws.
        /// </summary>
        private void ChangeUserMarker(Action<UserMarker> change)
        {
            if (!(SelectedEntry is UserMarker selected)) return;
            var markers = _saveDataService.GetActive().UserMarkers;
            // The stored marker is matched by id, so the edit lands in the saved list whether or
            // not it is the same object as the selection.
            var stored = markers.FirstOrDefault(m => m.Id == selected.Id);
            // A marker no longer stored (for example, removed in between) is left unedited.
            if (stored == null) return;
            change(selected);
            change(stored);
            _saveDataService.SetUserMarkers(markers);
            // Raised by hand because the selection reference did not change, so its setter would
            // not notify.
            RaisePropertyChanged(nameof(SelectedEntry));
            UpdateLayerForType?.Invoke(this, selected.Type);
        }

        private void RemoveUserMarker()
        {
            if (!(SelectedEntry is UserMarker selected)) return;
            var markers = _saveDataService.GetActive().UserMarkers;
            // Removes by id, so the stored list is updated regardless of which instance is
            // selected.
            markers.RemoveAll(m => m.Id == selected.Id);
            _saveDataService.SetUserMarkers(markers);
            // The popup is hidden before the selection is cleared, so it never shows an empty
            // selection.
            ShowPopup = false;
            SelectedEntry = null;
            UpdateLayerForType?.Invoke(this, selected.Type);
        }

        #endregion

        #region Filter

        public List<MapFilterGroup> FilterGroups
        {
            get => _filterGroups;
            private set => SetProperty(ref _filterGroups, value);
        }

        public bool ShowFilterPopup
        {
            get => _showFilterPopup;
            private set => SetProperty(ref _showFilterPopup, value);
        }

        public IMvxCommand OpenFilterCommand { get; }

        /// <summary>Sets every filter entry to its default; kept only on save.</summary>
        public IMvxCommand ResetFilterCommand { get; }

        /// <summary>Keeps the filter in the settings and draws the map with it.</summary>
        public IMvxCommand SaveFilterCommand { get; }

        /// <summary>Closes the filter, dropping the changes not saved.</summary>
        public IMvxCommand CloseFilterCommand { get; }

        private void SaveFilter()
        {
            // Built from every popup entry, so the saved filter holds a value for each type and
            // for the show-done choice.
            var filter = new Dictionary<string, int>();
            ForEachFilterEntry(e => filter[e.Key] = e.CurrentValueIndex);
            _filter = filter;
            // The community view's filter is kept only in memory; the normal view's filter goes to
            // the settings and the filter-set slot.
            if (CommunityDataVisibility) CommunityObject.Theme = filter;
            else _appSettings.MapFilter = ActiveFilterData[MapFilterCategories.Category] = filter;
            ShowFilterPopup = false;
            // Redraws every layer, since any type's visibility may have changed.
            UpdateAllLayers();
        }

        /// <summary>The filter set of each view; the filter popup saves into the one shown.</summary>
        public Dictionary<MapFilterCategories, Dictionary<string, int>> ActiveFilterData { get; } = new Dictionary<MapFilterCategories, Dictionary<string, int>>();

        /// <summary>Shows on the map the entries a filter set selects.</summary>
        public void ShowFilterSet(Dictionary<string, int> filterSet)
        {
            // Switches the drawn filter without storing it in the settings.
            _filter = filterSet;
            ApplyStoredFilter();
            UpdateAllLayers();
        }

        /// <summary>
        /// Sets each popup entry to its stored value, or to its default when its key is absent.
        /// </summary>
        private void ApplyStoredFilter() => ForEachFilterEntry(e => e.CurrentValueIndex = FilterValue(e.Key, e.DefaultValueIndex));

        private void ForEachFilterEntry(Action<MapFilterEntry> action)
        {
            // Walks every entry of every group, including the show-done entry.
            foreach (var entry in FilterGroups.SelectMany(g => g.Entries)) action(entry);
        }

        #endregion

        #region Community and reports

        /// <summary>True while the community view is shown; showing it loads the reports the server holds for the map.</summary>
        public bool CommunityDataVisibility
        {
            get => _communityDataVisibility;
            set
            {
                // Loads only when the view actually turns on. Turning it off just changes the
                // flag.
                if (SetProperty(ref _communityDataVisibility, value) && value) _ = LoadCommunityData();
            }
        }

        public CommunityData CommunityObject { get; } = new CommunityData();

        /// <summary>The map shown: the map of the map data's entries.</summary>
        public MapRegion SelectedRegion { get; private set; }

        public LocalUser User { get; }

        /// <summary>Whether the user's reports are sent to the server.</summary>
        public bool UserSync => _appSettings.UserSync;

        public TeleportComponent TeleportComponent { get; }

        /// <summary>Who sent the latest report on the map, and when (UTC).</summary>
        public string LastUpdatedBy
        {
            get => _lastUpdatedBy;
            set => SetProperty(ref _lastUpdatedBy, value);
        }

        public DateTime? LastUpdated
        {
            get => _lastUpdated;
            set => SetProperty(ref _lastUpdated, value);
        }

        /// <summary>
        /// Teleporters are recognised by their type id, and user markers are excluded.
        /// </summary>
        public bool IsTeleporterSelected => IsMapEntrySelected && SelectedEntry.Type == "teleporter";

        /// <summary>A report button's command (the name of a <see cref="ReportEventArgs.ReportType"/>): reports the selected teleporter's place.</summary>
        public IMvxCommand ReportCommand { get; }

        private void Report(string type)
        {
            // The selection is taken before popups close, and it is the teleporter the report is
            // about.
            var teleporter = SelectedEntry;
            CloseAll();
            // Remembered so that a later despawn call acts on this teleporter.
            TeleportComponent.Reported = teleporter;
            // The command's string is parsed as a report type name; a name that is not one throws.
            // The point carries longitude as X and latitude as Y, the same axes the teleporter
            // filter compares.
            _reportService.Report(new ReportEventArgs((ReportEventArgs.ReportType)Enum.Parse(typeof(ReportEventArgs.ReportType), type),
                new MPoint(teleporter.Longitude, teleporter.Latitude)));
        }

        /// <summary>The community's markers: on each reported place's map entry, its latest report.</summary>
        private async Task LoadCommunityData()
        {
            try
            {
                // Sorted oldest first, so the last report of each place is its latest.
                var reports = (await _httpClientService.GetReports(SelectedRegion.NetworkName)).OrderBy(r => r.Time).ToList();
                // Reports are grouped by exact coordinates, and each place keeps its latest
                // report. That report is paired with the entry on the same map at the same
                // coordinates, and places without such an entry are dropped. Two reports on one
                // teleporter at times t1 < t2 yield one marker showing the t2 report.
                CommunityObject.Markers = reports.GroupBy(r => (r.Longitude, r.Latitude)).Select(g => g.Last())
                    .Select(r => (Report: r, Entry: _entries.FirstOrDefault(e => e.Map == r.Region && e.Longitude == r.Longitude && e.Latitude == r.Latitude)))
                    .Where(m => m.Entry != null).Select(m => (MapEntry)new CommunityMarker(m.Entry, m.Report)).ToList();
                // With no reports, the previous "last updated" values are kept.
                if (reports.Count > 0)
                {
                    LastUpdatedBy = reports.Last().Reporter;
                    LastUpdated = reports.Last().Time;
                }
                // Redraws every layer so the community markers replace the normal entries.
                UpdateAllLayers();
            }
            catch (Exception e)
            {
                // On failure the error is recorded, the markers keep their last contents, and the
                // user is told.
                Crashes.TrackError(e);
                await Alert(AppResources.AlertDialog_Title_Error, Translate("MapPage_Community_LoadError"));
            }
        }

        #endregion
    }
}
