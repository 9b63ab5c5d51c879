/*
 * Every server call goes through Send, which resolves a relative path against the server address
 * from the settings, sends an optional JSON body and parses the JSON answer. Each method then
 * reads one field of that answer or converts it whole to the wanted type. The address is read at
 * each call, so a changed setting applies to the next request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GenshinCompanion.Core.Services
{
    /// <summary>Talks to the web server at the address the settings hold.</summary>
    public class HttpClientService : IHttpClientService
    {
        /// <summary>
        /// One client serves all instances; a request over ten seconds is cancelled and surfaces as
        /// TaskCanceledException.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly IAppSettings _appSettings;

        public HttpClientService(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        /// <summary>
        /// The answer is a JSON object whose verified field is the result.
        /// </summary>
        public async Task<bool> VerifyUniqueID(string identifier)
            => (bool)(await Send(HttpMethod.Post, "api/uniqueid", new { id = identifier }))["verified"];

        /// <summary>
        /// EscapeDataString also escapes slashes, so the whole identifier stays one path segment.
        /// </summary>
        public async Task<int> GetAffiliateCount(string identifier)
            => (int)(await Send(HttpMethod.Get, "api/affiliate/" + Uri.EscapeDataString(identifier)))["count"];

        public async Task<bool> VerifyPurchase(string bundleId, string signedData, string signature, string productId, string transactionId)
            => (bool)(await Send(HttpMethod.Post, "api/purchases/verify", new { bundleId, signedData, signature, productId, transactionId }))["valid"];

        public Task AddSponsor(string name, string mail, string productId, decimal value, string app)
            => Send(HttpMethod.Post, "api/sponsors", new { name, mail, productId, value, app });

        /// <summary>
        /// A null app key asks for all apps; otherwise the key goes escaped into the query.
        /// </summary>
        public async Task<List<Sponsor>> GetSponsors(string app)
            => (await Send(HttpMethod.Get, app == null ? "api/sponsors?scope=all" : "api/sponsors?scope=app&app=" + Uri.EscapeDataString(app))).ToObject<List<Sponsor>>();

        /// <summary>
        /// The answer is a JSON array; each element's id and name become one tuple, in the server's
        /// order.
        /// </summary>
        public async Task<List<(string Id, string Name)>> GetMapDataOptions()
            => (await Send(HttpMethod.Get, "api/mapdata")).Select(o => ((string)o["id"], (string)o["name"])).ToList();

        public async Task<MapData> GetMapData(string optionId)
            => (await Send(HttpMethod.Get, "api/mapdata/" + Uri.EscapeDataString(optionId))).ToObject<MapData>();

        public async Task<string> UploadSaveData(Dictionary<string, SaveData> saveData)
            => (string)(await Send(HttpMethod.Post, "api/sync", saveData))["id"];

        public async Task<Dictionary<string, SaveData>> DownloadSaveData(string syncId)
            => (await Send(HttpMethod.Get, "api/sync/" + Uri.EscapeDataString(syncId))).ToObject<Dictionary<string, SaveData>>();

        public Task AddReport(MapReport report)
            => Send(HttpMethod.Post, "api/reports", report);

        public async Task<List<MapReport>> GetReports(string region)
            => (await Send(HttpMethod.Get, "api/reports?region=" + Uri.EscapeDataString(region))).ToObject<List<MapReport>>();

        /// <summary>The address of a path on the server.</summary>
        protected Uri ServerUri(string path) => new Uri(new Uri(_appSettings.ServerAddress), path);

        /// <summary>Sends the request (the body as JSON) and reads the JSON answer; a failure status throws HttpRequestException.</summary>
        protected async Task<JToken> Send(HttpMethod method, string path, object body = null)
        {
            // A relative path replaces the address's last segment unless the address ends with a
            // slash: an address ending in /v1/ keeps v1, one ending in /v1 drops it.
            using (var request = new HttpRequestMessage(method, ServerUri(path)))
            {
                // Only a body given is sent; GET calls pass none.
                if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await Client.SendAsync(request))
                {
                    // A failure status throws before the answer is read, so no error page is
                    // parsed.
                    response.EnsureSuccessStatusCode();
                    return JToken.Parse(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
