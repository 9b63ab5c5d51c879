using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using Microsoft.AppCenter.Crashes;

namespace GenshinCompanion.Core.Services
{
    /// <summary>
    /// The install's local user (there is no sign-in): names from the settings. The places the user reports are
    /// kept in the settings and, while the user syncs, sent to the server.
    /// </summary>
    public class LocalUser
    {
        private readonly IAppSettings _appSettings;
        private readonly IHttpClientService _httpClientService;

        public LocalUser(IAppSettings appSettings, IHttpClientService httpClientService)
        {
            _appSettings = appSettings;
            _httpClientService = httpClientService;
        }

        public string Forename => _appSettings.UserForename;
        public string Surname => _appSettings.UserSurname;

        /// <summary>The user's reports of a kind, oldest first.</summary>
        public List<MapPin> Reports(ReportEventArgs.ReportType type)
            => _appSettings.UserReports.TryGetValue(type, out var pins) ? pins : new List<MapPin>();

        public void PushDormant(MapPin pin) => _ = Push(ReportEventArgs.ReportType.DormantLocation, pin);
        public void PushRevival(MapPin pin) => _ = Push(ReportEventArgs.ReportType.UndormantLocation, pin);
        public void PushNotPresent(MapPin pin) => _ = Push(ReportEventArgs.ReportType.NotPresent, pin);

        private async Task Push(ReportEventArgs.ReportType type, MapPin pin)
        {
            var reports = _appSettings.UserReports;
            if (!reports.TryGetValue(type, out var pins)) reports[type] = pins = new List<MapPin>();
            pins.Add(pin);
            _appSettings.UserReports = reports;
            if (!_appSettings.UserSync) return;
            try
            {
                await _httpClientService.AddReport(new MapReport
                {
                    Type = type,
                    Longitude = pin.Location.X,
                    Latitude = pin.Location.Y,
                    Region = pin.Region,
                    Reporter = $"{Forename} {Surname}".Trim()
                });
            }
            catch (Exception e)
            {
                // The report stays kept here; it is not sent again.
                Crashes.TrackError(e);
            }
        }
    }
}
