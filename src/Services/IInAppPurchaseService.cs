using System.Collections.Generic;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Services
{
    /// <summary>The purchase work done with the store.</summary>
    public interface IInAppPurchaseService
    {
        /// <summary>Acknowledges the store's purchases not yet acknowledged and consumes bought consumables.</summary>
        Task AcknowledgeConsumeOpenPurchases();

        /// <summary>The products of these ids that the store offers, with its prices, in the given order.</summary>
        Task<List<PurchasableProduct>> GetProducts(IEnumerable<string> productIds);

        /// <summary>True when every unlock the product maps to is held.</summary>
        bool IsPurchased(string productId);

        /// <summary>
        /// Buys the product and activates a paid purchase; a paid tip with a sponsor name given
        /// lists the sponsor on the server. Answers the message to show.
        /// </summary>
        Task<string> Purchase(string productId, string sponsorName = null, string sponsorMail = null);

        /// <summary>Activates what the store reports owned; answers the message to show.</summary>
        Task<string> Restore();
    }
}
