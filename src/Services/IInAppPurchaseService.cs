using System.Threading.Tasks;

namespace GenshinCompanion.Core.Services
{
    /// <summary>The purchase work done with the store.</summary>
    public interface IInAppPurchaseService
    {
        /// <summary>Acknowledges the store's purchases not yet acknowledged and consumes bought consumables.</summary>
        Task AcknowledgeConsumeOpenPurchases();
    }
}
