using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace GenshinCompanion.Core.Services
{
    /// <summary>The store plug-in's purchase verification, with an overload for purchases that carry their bundle id.</summary>
    public interface IInAppBillingVerifyPurchaseEx : IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string bundleId, string signedData, string signature, string productId, string transactionId);
    }
}
