using System;
using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>A collectable: a map entry and whether the active mode has it done (the save data the map and statistics share).</summary>
    public class CollectableEntry
    {
        private readonly ISaveDataService _saveDataService;
        private readonly Action _changed;
        private bool _done;

        public CollectableEntry(MapEntry entry, bool done, ISaveDataService saveDataService, Action changed)
        {
            Entry = entry;
            _done = done;
            _saveDataService = saveDataService;
            _changed = changed;
        }

        public MapEntry Entry { get; }

        public string Name => Entry.Name;

        public bool Done
        {
            get => _done;
            set
            {
                if (_done == value) return;
                _done = value;
                _saveDataService.SetDone(Entry.Id, value);
                _changed();
            }
        }
    }

    /// <summary>
    /// The collectables of one kind (map entries of the type of that id), with the kind's title and description (done of total).
    /// Enumerates the entries, then the description: the grouping pages show it as the group's footer.
    /// </summary>
    public class CollectableGroup : List<object>
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public List<CollectableEntry> Entries { get; set; }

        /// <summary>The group header shows the group itself as text.</summary>
        public override string ToString() => Title;
    }

    /// <summary>What the collectable pages share: the kinds they are given, each as a group, read afresh when the page shows and after a toggle.</summary>
    public abstract class CollectableListViewModel : MvxViewModel<string[]>
    {
        private readonly IMapEntryDatabaseRepository _entries;
        private readonly ISaveDataService _saveDataService;
        private string[] _kinds = new string[0];
        private List<CollectableGroup> _groups = new List<CollectableGroup>();

        protected CollectableListViewModel(IMapEntryDatabaseRepository entries, ISaveDataService saveDataService)
        {
            _entries = entries;
            _saveDataService = saveDataService;
        }

        /// <summary>One group per kind, in the order given.</summary>
        public List<CollectableGroup> Groups
        {
            get => _groups;
            private set
            {
                SetProperty(ref _groups, value);
                RaisePropertyChanged(nameof(Kind));
            }
        }

        /// <summary>The first kind: what a page of a single kind shows.</summary>
        public CollectableGroup Kind => Groups.FirstOrDefault();

        public override void Prepare(string[] kinds)
        {
            _kinds = kinds;
            Load();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            Load();
        }

        private void Load()
        {
            var done = _saveDataService.GetActive().DoneEntries;
            var all = _entries.GetAll();
            Groups = _kinds.Select(kind =>
            {
                var entries = all.Where(e => e.Type == kind).Select(e => new CollectableEntry(e, done.Contains(e.Id), _saveDataService, Load)).ToList();
                var group = new CollectableGroup
                {
                    Title = new TranslateExtension { Text = "CollectablePage_" + kind + "_Title" }.ProvideValue(null),
                    Description = entries.Count(e => e.Done) + " / " + entries.Count,
                    Entries = entries
                };
                group.AddRange(entries);
                group.Add(group.Description);
                return group;
            }).ToList();
        }
    }
}
