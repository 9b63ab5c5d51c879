using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Resources;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>One sponsors' tab: the sponsors of this app or of all apps, narrowed by a name filter.</summary>
    public class SponsorViewModel : MvxViewModel<SponsorViewModel.SponsorList>
    {
        /// <summary>Which list the tab shows, and its download (started by the root).</summary>
        public class SponsorList
        {
            public SponsorList(bool allApps, Task<List<Sponsor>> download)
            {
                AllApps = allApps;
                Download = download;
            }

            public bool AllApps { get; }
            public Task<List<Sponsor>> Download { get; }
        }

        private SponsorList _list;
        private List<SponsorViewModelEntry> _all = new List<SponsorViewModelEntry>();
        private List<SponsorViewModelEntry> _sponsors = new List<SponsorViewModelEntry>();
        private bool _isLoading = true;

        public SponsorViewModel()
        {
            SearchCommand = new MvxCommand(Search);
        }

        public string Title => _list.AllApps ? AppResources.SponsorPage_AllApps : AppResources.SponsorPage_ThisApp;
        public string Icon => _list.AllApps ? "Tab_SponsorAllApps.png" : "Tab_SponsorThisApp.png";
        public List<SponsorViewModelEntry> Sponsors { get => _sponsors; private set { SetProperty(ref _sponsors, value); RaisePropertyChanged(nameof(NoDataAvailableMessageVisibility)); } }
        public string Filter { get; set; }
        public IMvxCommand SearchCommand { get; }
        public bool IsLoading { get => _isLoading; private set { SetProperty(ref _isLoading, value); RaisePropertyChanged(nameof(NoDataAvailableMessageVisibility)); } }
        public bool NoDataAvailableMessageVisibility => !IsLoading && Sponsors.Count == 0;

        public override void Prepare(SponsorList parameter) => _list = parameter;

        public override Task Initialize()
        {
            _ = Load();
            return base.Initialize();
        }

        private async Task Load()
        {
            try
            {
                // The places count in the whole list, so a filtered sponsor keeps its place.
                _all = (await _list.Download).Select((sponsor, index) => new SponsorViewModelEntry(index + 1, sponsor)).ToList();
            }
            catch (Exception)
            {
                // The root reports the failed download; the tab shows that it has no data.
            }
            IsLoading = false;
            Search();
        }

        private void Search()
            => Sponsors = _all.Where(s => string.IsNullOrWhiteSpace(Filter) || s.Name.IndexOf(Filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0).ToList();
    }

    /// <summary>A sponsor's row: the place (with a medal for the first three), picture, name, tip count and value.</summary>
    public class SponsorViewModelEntry
    {
        public SponsorViewModelEntry(int placement, Sponsor sponsor)
        {
            Placement = placement;
            Icon = placement <= 3 ? "Sponsor_Placement" + placement + ".png" : null;
            // A medal holds its number a little above the middle.
            PlacementOffset = placement <= 3 ? new Thickness(0, 0, 0, 4) : new Thickness(0);
            ImageUrl = sponsor.ImageUrl;
            Name = sponsor.Name;
            Count = string.Format(AppResources.SponsorViewModelEntry_SinglePurchasesCount, sponsor.Count);
            Value = sponsor.Value;
        }

        public int Placement { get; }
        public Thickness PlacementOffset { get; }
        public string Icon { get; }
        public string ImageUrl { get; }
        public string Name { get; }
        public string Count { get; }
        public decimal Value { get; }
    }
}
