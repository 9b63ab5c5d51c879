using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>The filter sets the map keeps: <see cref="Category"/> is the one the filter view shows.</summary>
    public enum MapFilterCategories
    {
        Category
    }

    /// <summary>One entry of the map filter: an entry type shown or hidden, or a choice among values.</summary>
    public class MapFilterEntry : MvxNotifyPropertyChanged
    {
        private int _currentValueIndex;

        /// <param name="key">The entry type's id, or the key of a filter that is not a type.</param>
        /// <param name="translatedValues">The values to choose from; null for an on/off entry (off 0, on 1).</param>
        public MapFilterEntry(string key, string icon, string name, List<string> translatedValues, int defaultValueIndex)
        {
            Key = key;
            Icon = icon;
            Name = name;
            TranslatedValues = translatedValues;
            DefaultValueIndex = defaultValueIndex;
            _currentValueIndex = defaultValueIndex;
        }

        public string Key { get; }
        /// <summary>The name of the entry's embedded image, or null.</summary>
        public string Icon { get; }
        public string Name { get; }
        public List<string> TranslatedValues { get; }
        public int DefaultValueIndex { get; }

        public int CurrentValueIndex
        {
            get => _currentValueIndex;
            set
            {
                if (SetProperty(ref _currentValueIndex, value)) RaisePropertyChanged(nameof(CurrentValue));
            }
        }

        /// <summary>An on/off entry's value.</summary>
        public bool CurrentValue
        {
            get => CurrentValueIndex != 0;
            set => CurrentValueIndex = value ? 1 : 0;
        }
    }

    /// <summary>A group of map filter entries under a title; its switch turns all its on/off entries on or off.</summary>
    public class MapFilterGroup : MvxNotifyPropertyChanged
    {
        public MapFilterGroup(string title, List<MapFilterEntry> entries)
        {
            Title = title;
            Entries = entries;
            foreach (var entry in entries) entry.PropertyChanged += OnEntryChanged;
        }

        public string Title { get; }
        public bool ShowTitle => !string.IsNullOrEmpty(Title);
        public List<MapFilterEntry> Entries { get; }
        public bool AllBooleanValues => Entries.All(e => e.TranslatedValues == null);

        /// <summary>On while every entry is on.</summary>
        public bool CurrentValue
        {
            get => Entries.All(e => e.CurrentValue);
            set
            {
                if (value == CurrentValue) return;
                foreach (var entry in Entries) entry.CurrentValue = value;
            }
        }

        private void OnEntryChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MapFilterEntry.CurrentValue)) RaisePropertyChanged(nameof(CurrentValue));
        }
    }
}
