// Stand-in for the app's web server: a small minimal-API program on Kestrel, bound to loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public sealed record IdRequest(string Id);
    public sealed record SponsorRequest(string Name, string Mail, string ProductId, decimal Value, string App);
    public sealed record MapOption(string Id, string Name, string File);
    public sealed record ReportRequest(string Type, double Longitude, double Latitude, string Region, string Reporter);

    public static class BackendServer
    {
        private const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");

            var dataDir = builder.Configuration["data"];
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location), "Data");
            var mapsDir = Path.GetFullPath(Path.Combine(dataDir, "maps"));
            var state = BackendState.Load(builder.Configuration["state"]);

            var server = builder.Build();

            server.MapPost("/api/uniqueid", (IdRequest body) =>
            {
                if (string.IsNullOrWhiteSpace(body?.Id))
                    return Results.BadRequest();
                lock (state)
                {
                    if (state.Ids.Add(body.Id))
                        state.Save();
                }
                return Results.Ok(new { verified = true });
            });

            server.MapGet("/share/{id}", (string id) =>
            {
                lock (state)
                {
                    state.Visits[id] = state.Visits.GetValueOrDefault(id) + 1;
                    state.Save();
                }
                var html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Invite</title></head>"
                    + "<body><p>This is a shared invite link (" + WebUtility.HtmlEncode(id) + ").</p></body></html>";
                return Results.Content(html, "text/html; charset=utf-8");
            });

            server.MapGet("/api/affiliate/{id}", (string id) =>
            {
                lock (state)
                    return Results.Ok(new { count = state.Visits.GetValueOrDefault(id) });
            });

            // Like any licence server here, it always refuses; the body is not even read.
            server.MapPost("/api/purchases/verify", () => Results.Ok(new { valid = false }));

            server.MapPost("/api/sponsors", (SponsorRequest body) =>
            {
                if (body == null || string.IsNullOrWhiteSpace(body.Name) || string.IsNullOrWhiteSpace(body.Mail))
                    return Results.BadRequest();
                var appName = body.App ?? "";
                var mail = body.Mail.Trim();
                lock (state)
                {
                    var entry = state.Sponsors.FirstOrDefault(s => s.App == appName && s.Name == body.Name
                        && string.Equals(s.Mail, mail, StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                    {
                        entry = new SponsorEntry { App = appName, Name = body.Name, Mail = mail };
                        state.Sponsors.Add(entry);
                    }
                    entry.Count += 1;
                    entry.Value += body.Value;
                    state.Save();
                }
                return Results.Ok(new { ok = true });
            });

            server.MapGet("/api/sponsors", (string scope, string app) =>
            {
                List<SponsorEntry> picked;
                lock (state)
                {
                    if (scope == "app" && app != null)
                        picked = state.Sponsors.Where(s => s.App == app).ToList();
                    else if (scope == "all")
                        picked = state.Sponsors.ToList();
                    else
                        return Results.BadRequest();
                }
                var list = picked
                    .GroupBy(s => (s.Name, Mail: s.Mail.ToLowerInvariant()))
                    .Select(g => new
                    {
                        name = g.Key.Name,
                        imageUrl = "https://www.gravatar.com/avatar/"
                            + Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(g.Key.Mail)))
                            + "?d=identicon",
                        count = g.Sum(s => s.Count),
                        value = g.Sum(s => s.Value),
                    })
                    .OrderByDescending(s => s.value).ThenBy(s => s.name, StringComparer.Ordinal)
                    .ToList();
                return Results.Ok(list);
            });

            server.MapPost("/api/sync", async (HttpRequest request) =>
            {
                string json;
                using (var reader = new StreamReader(request.Body, Encoding.UTF8))
                    json = await reader.ReadToEndAsync();
                try
                {
                    using (JsonDocument.Parse(json)) { }
                }
                catch (JsonException)
                {
                    return Results.BadRequest();
                }
                string id;
                lock (state)
                {
                    do id = RandomNumberGenerator.GetString(IdChars, 8);
                    while (state.Saves.ContainsKey(id));
                    state.Saves[id] = json;
                    state.Save();
                }
                return Results.Ok(new { id });
            });

            server.MapGet("/api/sync/{id}", (string id) =>
            {
                lock (state)
                    return state.Saves.TryGetValue(id, out var json)
                        ? Results.Text(json, "application/json", Encoding.UTF8)
                        : Results.NotFound();
            });

            // A user's map report; the server stamps the time.
            server.MapPost("/api/reports", (ReportRequest body) =>
            {
                if (body == null || string.IsNullOrWhiteSpace(body.Type) || string.IsNullOrWhiteSpace(body.Region))
                    return Results.BadRequest();
                lock (state)
                {
                    state.Reports.Add(new ReportEntry
                    {
                        Type = body.Type, Longitude = body.Longitude, Latitude = body.Latitude,
                        Region = body.Region, Reporter = body.Reporter ?? "", Time = DateTime.UtcNow,
                    });
                    state.Save();
                }
                return Results.Ok(new { ok = true });
            });

            server.MapGet("/api/reports", (string region) =>
            {
                if (string.IsNullOrWhiteSpace(region))
                    return Results.BadRequest();
                lock (state)
                    return Results.Ok(state.Reports.Where(r => r.Region == region).Select(r => new
                    {
                        type = r.Type, longitude = r.Longitude, latitude = r.Latitude,
                        region = r.Region, reporter = r.Reporter, time = r.Time,
                    }).ToList());
            });

            server.MapGet("/api/mapdata", () =>
                Results.Ok(ReadOptions(mapsDir).Select(o => new { id = o.Id, name = o.Name })));

            server.MapGet("/api/mapdata/{id}", (string id) =>
            {
                var option = ReadOptions(mapsDir).FirstOrDefault(o => o.Id == id);
                if (option == null || string.IsNullOrEmpty(option.File))
                    return Results.NotFound();
                var path = Path.GetFullPath(Path.Combine(mapsDir, option.File));
                if (!path.StartsWith(mapsDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(path))
                    return Results.NotFound();
                return Results.File(path, "application/json");
            });

            return server;
        }

        private static List<MapOption> ReadOptions(string mapsDir)
        {
            var file = Path.Combine(mapsDir, "options.json");
            if (!File.Exists(file))
                return new List<MapOption>();
            return JsonSerializer.Deserialize<List<MapOption>>(File.ReadAllText(file), JsonSerializerOptions.Web)
                ?? new List<MapOption>();
        }
    }

    internal static class Program
    {
        private static void Main(string[] args) => BackendServer.Build(args).Run();
    }
}
