using MvvmCross.ViewModels;

namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A product of the store as the purchase pages list it.</summary>
    public class PurchasableProduct : MvxNotifyPropertyChanged
    {
        private bool _purchased;

        public string Identifier { get; set; }
        /// <summary>The id without the common product prefix, e.g. "removeads".</summary>
        public string ShortIdentifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>The store's price text.</summary>
        public string Price { get; set; }

        public bool Purchased
        {
            get => _purchased;
            set
            {
                if (SetProperty(ref _purchased, value)) RaisePropertyChanged(nameof(NotPurchased));
            }
        }

        public bool NotPurchased => !Purchased;
    }
}
