// Stand-in for the app's Azure Mobile Apps backend on this machine: its tables (Tables.cs), the SASToken API for
// blob storage (served by Azurite), and plain stand-ins for Facebook sign-in, GPX mail, weather and elevation data.
// Options: --urls http://127.0.0.1:<port> --data <folder> --blob <Azurite blob endpoint> [--answers <json file>]
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var dataFolder = builder.Configuration["data"] ?? "backend-data";
Directory.CreateDirectory(dataFolder);
var app = builder.Build();

Tables.Map(app, new TableStore(Path.Combine(dataFolder, "tables.db")));

// Facebook sign-in stand-in: any non-empty access token signs in, the same token as the same user.
app.MapPost("/.auth/login/facebook", async (HttpRequest request) =>
{
    var accessToken = (string)(await Backend.ReadBody(request))["access_token"];
    if (string.IsNullOrEmpty(accessToken))
    {
        return Backend.Error(401, "No Facebook access token.");
    }
    var userId = "facebook|" + Backend.Hash(accessToken);
    return Backend.Json(200, new JsonObject { ["authenticationToken"] = userId, ["user"] = new JsonObject { ["userId"] = userId } });
});

// A SAS for the signed-in user's container of run files on the blob server (Azurite, signed with its account key).
app.MapPost("/api/SASToken", async (HttpRequest request) =>
{
    var user = Backend.UserOf(request);
    var blob = app.Configuration["blob"];
    if (user == null || blob == null)
    {
        return Backend.Error(user == null ? 401 : 503, user == null ? "Sign in first." : "No blob server.");
    }
    var credential = new StorageSharedKeyCredential(Backend.AzuriteAccount, Backend.AzuriteKey);
    var container = new BlobContainerClient(new Uri(blob.TrimEnd('/') + "/runs-" + Backend.Hash(user)), credential);
    await container.CreateIfNotExistsAsync();
    var permissions = BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Write | BlobContainerSasPermissions.Create
        | BlobContainerSasPermissions.List | BlobContainerSasPermissions.Delete;
    return Backend.Json(200, new JsonObject { ["token"] = container.GenerateSasUri(permissions, DateTimeOffset.UtcNow.AddHours(2)).ToString() });
});

// GPX mail stand-in: no mail is sent, the request is written to standard output.
app.MapPost("/api/GpxExport", async (HttpRequest request) =>
{
    var body = await Backend.ReadBody(request);
    var ids = (body["Identifiers"] as JsonArray ?? new JsonArray()).Select(id => (string)id);
    Console.WriteLine("GpxExport: mail to " + (string)body["Email"] + ": runs " + string.Join(", ", ids));
    return Results.Ok();
});

// Weather and elevation stand-ins: the nearest entry of the --answers file, else 503 so the app's own error path runs.
// The file: {"WeatherData": [{"Latitude", "Longitude", "Windspeed", "Temperature", "WindDirection", "WeatherCondition"}, ...],
//            "ElevationData": [{"Latitude", "Longitude", "Elevation"}, ...]}
var answers = app.Configuration["answers"] is string file ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();

app.MapPost("/api/WeatherData", async (HttpRequest request) =>
{
    var nearest = Backend.Nearest(answers["WeatherData"] as JsonArray, await Backend.ReadBody(request));
    if (nearest == null)
    {
        return Backend.Error(503, "No weather data.");
    }
    var weather = nearest.DeepClone().AsObject();
    weather.Remove("Latitude");
    weather.Remove("Longitude");
    return Backend.Json(200, weather);
});

app.MapPost("/api/ElevationData", async (HttpRequest request) =>
{
    var entries = answers["ElevationData"] as JsonArray;
    var locations = (await Backend.ReadBody(request))["locations"] as JsonArray ?? new JsonArray();
    if (entries == null || entries.Count == 0)
    {
        return Backend.Error(503, "No elevation data.");
    }
    var elevations = new JsonArray(locations.Select(l => (JsonNode)(double)Backend.Nearest(entries, l.AsObject())["Elevation"]).ToArray());
    return Backend.Json(200, new JsonObject { ["elevations"] = elevations });
});

app.Run();

static class Backend
{
    // Azurite's own development account.
    public const string AzuriteAccount = "devstoreaccount1";
    public const string AzuriteKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    // The signed-in user: sign-in answers the user id as the token the client then sends.
    public static string UserOf(HttpRequest request)
    {
        var token = request.Headers["X-ZUMO-AUTH"].ToString();
        return token.Length > 0 ? token : null;
    }

    public static string Hash(string text)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)))[..16].ToLowerInvariant();
    }

    public static async Task<JsonObject> ReadBody(HttpRequest request)
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
    }

    // The entry nearest to the place's Latitude/Longitude (in any case), or null when there is none.
    public static JsonObject Nearest(JsonArray entries, JsonObject place)
    {
        double Coordinate(JsonObject o, string name) => (double)o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        var latitude = Coordinate(place, "Latitude");
        var longitude = Coordinate(place, "Longitude");
        return entries?.Select(e => e.AsObject())
            .OrderBy(e => Math.Pow(Coordinate(e, "Latitude") - latitude, 2) + Math.Pow(Coordinate(e, "Longitude") - longitude, 2))
            .FirstOrDefault();
    }

    public static IResult Json(int status, JsonNode body)
    {
        return Results.Text(body.ToJsonString(), "application/json", Encoding.UTF8, status);
    }

    public static IResult Error(int status, string message)
    {
        return Json(status, new JsonObject { ["error"] = message });
    }
}
