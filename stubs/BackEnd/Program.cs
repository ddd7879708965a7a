// Stand-in for the picture server and the web API that the UploadFile library talks to;
// the real servers can't be had here. Uploaded files are kept in a folder, JSON data in memory.
using System.Collections.Concurrent;
using System.Text.Json;

var app = WebApplication.CreateBuilder(args).Build();
var folder = Path.Combine(AppContext.BaseDirectory, "uploads");
Directory.CreateDirectory(folder);
var store = new ConcurrentDictionary<string, string>();

// 图片服务器: field "file" of the multipart form, as WebClient.UploadFile sends it
app.MapPost("/upload", async (HttpRequest request) =>
{
    var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files["file"] : null;
    if (file == null)
        return Results.Json(new { code = "0", msg = "no file in form field \"file\"" });
    var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
    using (var stream = File.Create(Path.Combine(folder, name)))
        await file.CopyToAsync(stream);
    return Results.Json(new { code = "1", msg = "", name, response = $"{request.Scheme}://{request.Host}/files/{name}" });
});

app.MapGet("/files/{name}", (string name) =>
{
    var path = Path.Combine(folder, Path.GetFileName(name));
    return File.Exists(path) ? Results.File(path) : Results.NotFound();
});

// Web API: keeps a JSON body under a name
app.MapPost("/data/{name}", async (string name, HttpRequest request) =>
{
    var body = await new StreamReader(request.Body).ReadToEndAsync();
    try
    {
        JsonDocument.Parse(body).Dispose();
    }
    catch (JsonException ex)
    {
        return Results.Json(new { code = "0", message = ex.Message }, statusCode: 400);
    }
    store[name] = body;
    return Results.Json(new { code = "1", message = $"kept {body.Length} characters under {name}" });
});

app.MapGet("/data/{name}", (string name) =>
    store.TryGetValue(name, out var body) ? Results.Content(body, "application/json") : Results.NotFound());

app.Run();
