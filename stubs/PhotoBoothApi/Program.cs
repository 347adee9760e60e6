// Stand-in for the booth's web API, which these machines cannot reach: a small working replacement
// written from the calls APIUtil (002) makes, with only the endpoints the desktop program calls.
// Its data comes from the JSON file named last on the command line and is kept in memory; uploaded
// files are kept in a folder (--files, a temp folder by default) and served back under /files/.
// Every answer is an APIResponse {Data, IsValid, Message}; every /api call but sign-in needs a
// session token in the header "noe-auth". Each print job update is written to the console.
//   dotnet run --project stubs/PhotoBoothApi -- --urls http://127.0.0.1:5080 stubs/PhotoBoothApi/sample-data.json
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var web = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(args[^1]), web)!;
var filesDir = Directory.CreateDirectory(app.Configuration["files"] ?? Path.Combine(Path.GetTempPath(), "PhotoBoothApi")).FullName;
var sessions = new ConcurrentDictionary<string, Session>();
var photos = new ConcurrentDictionary<Guid, Photo>();
var jobs = new ConcurrentDictionary<Guid, PrintJob>(data.PrintQueues.ToDictionary(j => j.GUID));
var cancels = new ConcurrentDictionary<Guid, bool>(data.Cancellations.ToDictionary(l => l, l => true));
// A print item's URL that is only a file name names a file beside the data file, served from the files folder.
foreach (var name in data.PrintQueues.SelectMany(j => j.Items).Select(i => (string)i["URL"]!).Where(u => !u.Contains("://")))
{
    File.Copy(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[^1]))!, name), Path.Combine(filesDir, name), true);
}
long lastID = 1000;

app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(filesDir), RequestPath = "/files" });

app.MapPost("/api/user/authenticate", async (HttpRequest request) =>
{
    var body = await Body.Read(request);
    var user = data.Users.FirstOrDefault(u => string.Equals(u.Email, body.Get("email"), StringComparison.OrdinalIgnoreCase) && u.Password == body.Get("password"));
    if (user is null)
    {
        return Answer.Fail("Invalid email or password");
    }
    return Answer.Ok(new { session = NewSession(user.GUID, TimeSpan.FromDays(1), user.AccountID) });
});

var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
{
    var token = context.HttpContext.Request.Headers["noe-auth"].ToString();
    if (!sessions.TryGetValue(token, out var session) || session.DateExpires < DateTime.UtcNow)
    {
        return Answer.Fail("Invalid or expired session", StatusCodes.Status401Unauthorized);
    }
    context.HttpContext.Items["session"] = session;
    return await next(context);
});

api.MapPost("/location/get-by-user", async (HttpRequest request) =>
{
    var userID = (await Body.Read(request)).GetGuid("userID");
    var user = data.Users.FirstOrDefault(u => u.GUID == userID);
    return user is null ? Answer.Fail("User not found") : Answer.Ok(data.Locations.Where(l => l.AccountID == user.AccountID));
});

api.MapPost("/location/create-session", async (HttpContext context) =>
{
    var session = (Session)context.Items["session"]!;
    var locationID = (await Body.Read(context.Request)).GetGuid("locationID");
    var location = data.Locations.FirstOrDefault(l => l.GUID == locationID);
    if (location is null || location.AccountID != session.AccountID)
    {
        return Answer.Fail("Location not found");
    }
    return Answer.Ok(NewSession(location.GUID, TimeSpan.FromDays(30), location.AccountID));
});

api.MapPut("/photo/upload", async (HttpRequest request) =>
{
    var body = await Body.Read(request);
    var uploaded = new List<Photo>();
    foreach (var file in body.Files)
    {
        var size = ImageSize.Read(file.Bytes);
        if (file.Bytes.Length > 0 && size is null)
        {
            return Answer.Fail($"{file.Name} is not an image");
        }
        var guid = Guid.NewGuid();
        var name = guid + Path.GetExtension(file.Name).ToLowerInvariant();
        File.WriteAllBytes(Path.Combine(filesDir, name), file.Bytes);
        var photo = new Photo
        {
            ID = Interlocked.Increment(ref lastID),
            GUID = guid,
            URL = FileURL(request, name),
            WidthInPx = size?.Width ?? 0,
            HeightInPx = size?.Height ?? 0,
            DateCreated = DateTime.UtcNow,
            DateTaken = DateTime.TryParse(file.Date, out var taken) ? taken : null,
        };
        photos[guid] = photo;
        uploaded.Add(photo);
    }
    return Answer.Ok(uploaded);
});

api.MapPut("/photo/replace", async (HttpRequest request) =>
{
    var body = await Body.Read(request);
    var file = body.Files.FirstOrDefault();
    if (!photos.TryGetValue(body.GetGuid("oldGuid"), out var photo) || file is null)
    {
        return Answer.Fail("Photo not found");
    }
    var size = ImageSize.Read(file.Bytes);
    if (size is null)
    {
        return Answer.Fail($"{file.Name} is not an image");
    }
    File.WriteAllBytes(Path.Combine(filesDir, Path.GetFileName(photo.URL)), file.Bytes);
    (photo.WidthInPx, photo.HeightInPx) = size.Value;
    return Answer.Ok(photo);
});

api.MapPost("/photo/delete/{guid:guid}", (Guid guid) =>
{
    if (!photos.TryRemove(guid, out var photo))
    {
        return Answer.Fail("Photo not found");
    }
    File.Delete(Path.Combine(filesDir, Path.GetFileName(photo.URL)));
    return Answer.Ok(true);
});

api.MapPost("/template/v2/get-active-by-location", async (HttpRequest request) =>
{
    var body = await Body.Read(request);
    var (accountID, locationID) = (body.GetGuid("accountID"), body.GetGuid("locationID"));
    var templates = data.Templates.Where(t => t.IsActive && t.AccountID == accountID && (t.LocationID is null || t.LocationID == locationID));
    // The template's layers, static images and tokens travel as JSON text, as the V2 template stores them.
    return Answer.Ok(templates.Select(t => new
    {
        t.ID, t.GUID, t.Name, t.TemplateType, t.AccountID, t.LocationID, t.IsActive, t.WidthPx, t.HeightPx,
        RawLayers = t.Layers.ToJsonString(),
        RawStaticImages = t.StaticImages.ToJsonString(),
        RawTokens = t.Tokens.ToJsonString(),
    }));
});

api.MapPost("/template/save-rendering-files", async (HttpRequest request) =>
{
    var body = await Body.Read(request);
    var renderings = JsonNode.Parse(body.Get("renderedTemplates") ?? "[]")!.AsArray();
    if (renderings.Count != body.Files.Count)
    {
        return Answer.Fail("Each rendered template needs one file");
    }
    for (var i = 0; i < renderings.Count; i++)
    {
        var guid = Guid.NewGuid();
        var name = guid + Path.GetExtension(body.Files[i].Name).ToLowerInvariant();
        File.WriteAllBytes(Path.Combine(filesDir, name), body.Files[i].Bytes);
        renderings[i]!["ID"] = Interlocked.Increment(ref lastID);
        renderings[i]!["GUID"] = guid;
        renderings[i]!["URL"] = FileURL(request, name);
        renderings[i]!["DateCreated"] = DateTime.UtcNow;
    }
    return Answer.Ok(renderings);
});

api.MapPost("/printer/get-default-by-location", async (HttpRequest request) =>
{
    var locationID = (await Body.Read(request)).GetGuid("locationID");
    var printer = data.Printers.FirstOrDefault(p => p.LocationID == locationID && p.IsDefault && p.IsActive);
    return printer is null ? Answer.Fail("No default printer found") : Answer.Ok(printer);
});

api.MapPost("/printer/get-all-by-location", async (HttpRequest request) =>
{
    var locationID = (await Body.Read(request)).GetGuid("locationID");
    return Answer.Ok(data.Printers.Where(p => p.LocationID == locationID && p.IsActive));
});

// The ten oldest Pending or Retry jobs of the location.
api.MapPost("/printer/get-queue-by-location", async (HttpRequest request) =>
{
    var locationID = (await Body.Read(request)).GetGuid("locationID");
    var pending = jobs.Values.Where(j => j.LocationID == locationID && j.Status is PrintStatus.Pending or PrintStatus.Retry)
        .OrderBy(j => j.DateCreated).Take(10).ToList();
    foreach (var item in pending.SelectMany(j => j.Items).Where(i => !((string)i["URL"]!).Contains("://")))
    {
        item["URL"] = FileURL(request, (string)item["URL"]!);
    }
    return Answer.Ok(pending);
});

api.MapPost("/printer/check-for-cancels", async (HttpRequest request) =>
    Answer.Ok(cancels.ContainsKey((await Body.Read(request)).GetGuid("locationID"))));

api.MapPost("/printer/clear-cancellations", async (HttpRequest request) =>
{
    cancels.TryRemove((await Body.Read(request)).GetGuid("locationID"), out _);
    return Answer.Ok(true);
});

// As a save on the server, a job not held yet is added.
api.MapPost("/printqueue/update/{guid:guid}", async (Guid guid, HttpRequest request) =>
{
    var sent = (await request.ReadFromJsonAsync<PrintJob>(web))!;
    var job = jobs.GetOrAdd(guid, _ => new PrintJob
    {
        ID = Interlocked.Increment(ref lastID), GUID = guid, PrinterGUID = sent.PrinterGUID, LocationID = sent.LocationID, DateCreated = DateTime.UtcNow,
    });
    (job.Status, job.Attempts, job.StatusMessage, job.IsComplete, job.Items) = (sent.Status, sent.Attempts, sent.StatusMessage, sent.IsComplete, sent.Items);
    Console.WriteLine($"Print job {guid}: {job.Status}, attempts {job.Attempts}, {job.Items.Count(i => (bool?)i["IsComplete"] == true)} of {job.Items.Count} item(s) complete. {job.StatusMessage}");
    return Answer.Ok(job);
});

app.Run();

// A user session lasts a day, a location session 30 days, as the library's AppConfig has them.
Session NewSession(Guid objectGUID, TimeSpan length, Guid accountID)
{
    var session = new Session(objectGUID, Convert.ToHexString(RandomNumberGenerator.GetBytes(18)), DateTime.UtcNow + length, accountID);
    sessions[session.Token] = session;
    return session;
}

static string FileURL(HttpRequest request, string name) => $"{request.Scheme}://{request.Host}/files/{name}";

record User(Guid GUID, string Email, string Password, Guid AccountID);
record Location(long ID, Guid GUID, string Name, string DescriptiveName, Guid AccountID);
record Template(long ID, Guid GUID, string Name, string TemplateType, Guid AccountID, Guid? LocationID, bool IsActive, int WidthPx, int HeightPx,
    JsonArray Layers, JsonArray StaticImages, JsonArray Tokens);
record Printer(long ID, Guid GUID, string Name, string Alias, string PaperType, Guid? LocationID, Guid AccountID, bool IsDefault, bool IsActive, string RawSizes);
record Data(List<User> Users, List<Location> Locations, List<Template> Templates, List<Printer> Printers, List<PrintJob> PrintQueues, List<Guid> Cancellations);

record Session(Guid ObjectGUID, string Token, DateTime DateExpires, Guid AccountID);

class Photo
{
    public long ID { get; set; }
    public Guid GUID { get; set; }
    public string URL { get; set; } = "";
    public int WidthInPx { get; set; }
    public int HeightInPx { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime? DateTaken { get; set; }
}

enum PrintStatus { Pending, Retry, InProgress, Complete, Error, Cancelled }

/// <summary>
/// A print queue: its items (GUID, RenderedTemplateGUID, URL, Orientation, IsComplete) are kept as sent.
/// </summary>
class PrintJob
{
    public long ID { get; set; }
    public Guid GUID { get; set; }
    public Guid PrinterGUID { get; set; }
    public Guid? LocationID { get; set; }
    public PrintStatus Status { get; set; }
    public string? StatusMessage { get; set; }
    public int Attempts { get; set; }
    public bool IsComplete { get; set; }
    public DateTime DateCreated { get; set; }
    public List<JsonObject> Items { get; set; } = new();
}

static class Answer
{
    public static IResult Ok(object? data) => Results.Json(new { Data = data, IsValid = true });

    public static IResult Fail(string message, int status = StatusCodes.Status400BadRequest) =>
        Results.Json(new { Data = (object?)null, IsValid = false, Message = message, IsAuthorized = status != StatusCodes.Status401Unauthorized }, statusCode: status);
}

record UploadedFile(string Name, byte[] Bytes, string? Date);

/// <summary>
/// A request's values, from a JSON body or from the multipart form GetWebResponse builds when files
/// go along (file0, fileDate0, then file1 and so on, beside one part per value).
/// </summary>
class Body
{
    private readonly Dictionary<string, string?> _values = new(StringComparer.OrdinalIgnoreCase);
    public List<UploadedFile> Files { get; } = new();

    public string? Get(string key) => _values.GetValueOrDefault(key);

    public Guid GetGuid(string key) => Guid.TryParse(Get(key), out var guid) ? guid : Guid.Empty;

    public static async Task<Body> Read(HttpRequest request)
    {
        var body = new Body();
        if (request.HasFormContentType)
        {
            // A multipart body of no parts (no files to save) comes as one empty section, which
            // ASP.NET Core refuses; it is read as an empty form.
            IFormCollection form;
            try
            {
                form = await request.ReadFormAsync();
            }
            catch (InvalidDataException)
            {
                return body;
            }
            foreach (var field in form)
            {
                body._values[field.Key] = field.Value.ToString();
            }
            for (var i = 0; form.Files.GetFile("file" + i) is { } file; i++)
            {
                using var stream = new MemoryStream();
                await file.CopyToAsync(stream);
                body.Files.Add(new UploadedFile(file.FileName, stream.ToArray(), form["fileDate" + i]));
            }
        }
        else if (await JsonNode.ParseAsync(request.Body) is JsonObject json)
        {
            foreach (var (key, value) in json)
            {
                body._values[key] = value is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : value?.ToJsonString();
            }
        }
        return body;
    }
}

/// <summary>
/// Width and height from a JPEG's frame header or a PNG's header; null for anything else.
/// </summary>
static class ImageSize
{
    public static (int Width, int Height)? Read(byte[] b)
    {
        if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
        {
            return (BigEndian(b, 16, 4), BigEndian(b, 20, 4));
        }
        if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
        {
            return null;
        }
        // JPEG segments: FF, marker, 2-byte length; the frame (SOF) markers C0-CF, but for C4, C8 and
        // CC, hold height and width after the sample precision.
        for (var i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + BigEndian(b, i + 2, 2))
        {
            var marker = b[i + 1];
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
            {
                return (BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
            }
        }
        return null;
    }

    private static int BigEndian(byte[] b, int start, int count)
    {
        var value = 0;
        for (var i = 0; i < count; i++)
        {
            value = (value << 8) | b[start + i];
        }
        return value;
    }
}
