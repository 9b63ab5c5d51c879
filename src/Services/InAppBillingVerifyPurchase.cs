/*
 * Answers the store plug-in's verification requests by passing them to the web server client. The
 * plug-in's own overload carries no bundle id, so null goes in its place.
 */
using System.Threading.Tasks;

namespace GenshinCompanion.Core.Services
{
    /// <summary>Verifies purchases by asking the web server.</summary>
    public class InAppBillingVerifyPurchase : IInAppBillingVerifyPurchaseEx
    {
        private readonly IHttpClientService _httpClientService;

        public InAppBillingVerifyPurchase(IHttpClientService httpClientService)
        {
            _httpClientService = httpClientService;
        }

        /// <summary>
        /// The plug-in's own signature; productId and transactionId may be left null and are sent
        /// as given.
        /// </summary>
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
            => _httpClientService.VerifyPurchase(null, signedData, signature, productId, transactionId);

        public Task<bool> VerifyPurchase(string bundleId, string signedData, string signature, string productId, string transactionId)
            => _httpClientService.VerifyPurchase(bundleId, signedData, signature, productId, transactionId);
    }
}
