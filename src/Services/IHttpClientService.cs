using System.Collections.Generic;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Services
{
    /// <summary>
    /// The calls to the app's web server. Network failures surface as HttpRequestException and
    /// timeouts as TaskCanceledException.
    /// </summary>
    public interface IHttpClientService
    {
        /// <summary>Registers the install's id; true when the server accepted it.</summary>
        Task<bool> VerifyUniqueID(string identifier);

        /// <summary>How often the install's share link was visited.</summary>
        Task<int> GetAffiliateCount(string identifier);

        /// <summary>Asks the server whether a purchase is genuine.</summary>
        Task<bool> VerifyPurchase(string bundleId, string signedData, string signature, string productId, string transactionId);

        /// <summary>Lists the sponsor of a paid tip (value: the price paid) under the app key.</summary>
        Task AddSponsor(string name, string mail, string productId, decimal value, string app);

        /// <summary>The sponsors of the app key, or of all apps when it is null; highest value first.</summary>
        Task<List<Sponsor>> GetSponsors(string app);

        /// <summary>The map data download options the server offers: their ids and names (string keys).</summary>
        Task<List<(string Id, string Name)>> GetMapDataOptions();

        /// <summary>The map data file of a download option.</summary>
        Task<MapData> GetMapData(string optionId);

        /// <summary>Stores the save data on the server; answers the sync id to fetch it with.</summary>
        Task<string> UploadSaveData(Dictionary<string, SaveData> saveData);

        /// <summary>The save data stored under a sync id; an unknown id throws HttpRequestException with status NotFound.</summary>
        Task<Dictionary<string, SaveData>> DownloadSaveData(string syncId);

        /// <summary>Sends a user's map report; the server stamps its time.</summary>
        Task AddReport(MapReport report);

        /// <summary>The reports the server holds for a map (its name on the server).</summary>
        Task<List<MapReport>> GetReports(string region);
    }
}
