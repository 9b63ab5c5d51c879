namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A subscription of the store as the subscriptions tab lists it.</summary>
    public class PurchasableSubscription
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>The store's price for the subscription.</summary>
        public string TierLevel { get; set; }
        public string RedeemCodes { get; set; }
    }
}
