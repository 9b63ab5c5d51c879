using System.Collections.Generic;
using System.Linq;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Repositories;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The map data's enemies, grouped by category.</summary>
    public class EnemyViewModel : MvxViewModel
    {
        /// <summary>The enemies of one category; the group header shows the category of its key.</summary>
        public class EnemyGroup : List<Enemy>
        {
            public EnemyGroup(IEnumerable<Enemy> enemies) : base(enemies)
            {
            }

            /// <summary>The group's first enemy; all of them share its category.</summary>
            public Enemy Key => this[0];
        }

        private readonly IEnemyDatabaseRepository _enemies;
        private List<EnemyGroup> _groups = new List<EnemyGroup>();

        public EnemyViewModel(IEnemyDatabaseRepository enemies)
        {
            _enemies = enemies;
        }

        public List<EnemyGroup> Enemies
        {
            get => _groups;
            private set => SetProperty(ref _groups, value);
        }

        /// <summary>Reads the enemies each time the page shows, so a download made meanwhile is in.</summary>
        public override void ViewAppearing()
            => Enemies = _enemies.GetAll().GroupBy(e => e.CategoryKey).Select(g => new EnemyGroup(g)).ToList();
    }
}
