using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Services;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>How much of the map the active mode has done, per filter grouping and entry type.</summary>
    public class StatisticViewModel : MvxViewModel
    {
        /// <summary>The figures of one entry type.</summary>
        public class TypeStatistic
        {
            /// <summary>The type's id, shown as its image.</summary>
            public string Icon { get; set; }
            public string Name { get; set; }
            /// <summary>Done of total, e.g. "1 / 2".</summary>
            public string CollectedText { get; set; }
            /// <summary>Percent done.</summary>
            public double Progress { get; set; }
        }

        /// <summary>The figures of one filter grouping; enumerates its types.</summary>
        public class GroupStatistic : List<TypeStatistic>
        {
            public string Name { get; set; }
            /// <summary>Percent done of all the grouping's entries.</summary>
            public double Progress { get; set; }
        }

        private readonly IMapEntryTypeDatabaseRepository _types;
        private readonly IMapEntryDatabaseRepository _entries;
        private readonly ISaveDataService _saveDataService;
        private List<GroupStatistic> _statistics = new List<GroupStatistic>();

        public StatisticViewModel(IMapEntryTypeDatabaseRepository types, IMapEntryDatabaseRepository entries, ISaveDataService saveDataService)
        {
            _types = types;
            _entries = entries;
            _saveDataService = saveDataService;
        }

        public List<GroupStatistic> Statistics
        {
            get => _statistics;
            private set => SetProperty(ref _statistics, value);
        }

        /// <summary>Counts afresh each time the page shows, so progress made elsewhere is in.</summary>
        public override void ViewAppearing()
        {
            var done = _saveDataService.GetActive().DoneEntries;
            var entriesByType = _entries.GetAll().ToLookup(e => e.Type);
            var groups = new List<GroupStatistic>();
            foreach (var grouping in _types.GetAll().GroupBy(t => t.GroupingKey))
            {
                var group = new GroupStatistic { Name = grouping.First().GroupingName };
                int groupDone = 0, groupTotal = 0;
                foreach (var type in grouping)
                {
                    var total = entriesByType[type.Id].Count();
                    var typeDone = entriesByType[type.Id].Count(e => done.Contains(e.Id));
                    group.Add(new TypeStatistic { Icon = type.Id, Name = type.Name, CollectedText = typeDone + " / " + total, Progress = Percent(typeDone, total) });
                    groupDone += typeDone;
                    groupTotal += total;
                }
                group.Progress = Percent(groupDone, groupTotal);
                groups.Add(group);
            }
            Statistics = groups;
        }

        private static double Percent(int done, int total) => total == 0 ? 0 : 100.0 * done / total;
    }
}
