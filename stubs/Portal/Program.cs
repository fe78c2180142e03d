// Stand-in for the customer-zone portal's REST API, which can't be had here. It keeps the
// collections in memory and does their work for real: ids, filters, the unique and existing-parent
// rules, Basic authentication and password resets.
// Start: dotnet run --project stubs/Portal -- --urls http://127.0.0.1:PORT --username U --password P
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
string credentials = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(app.Configuration["username"] + ":" + app.Configuration["password"]));
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var collections = new[] { "customers", "users", "persons", "invoices", "contracts", "licenses", "events" }
    .ToDictionary(name => name, name => new SortedDictionary<int, JsonObject>());
int nextId = 0;
var oneAtATime = new SemaphoreSlim(1);

app.Use(async (context, next) =>
{
    if (context.Request.Headers.Authorization != credentials)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await oneAtATime.WaitAsync();
    try
    {
        await next();
    }
    finally
    {
        oneAtATime.Release();
    }
});

app.MapGet("/api/{name}/", (string name, HttpRequest request) =>
{
    if (!collections.TryGetValue(name, out var items))
        return Results.NotFound();
    var found = items.Values.Where(item => request.Query.All(q => item[q.Key]?.ToString() == q.Value.ToString())).ToList();
    return Results.Json(new { count = found.Count, next = (string?)null, previous = (string?)null, results = found }, json);
});

app.MapGet("/api/{name}/{id:int}/", (string name, int id) =>
    collections.TryGetValue(name, out var items) && items.TryGetValue(id, out var item) ? Results.Json(item, json) : Results.NotFound());

app.MapPost("/api/{name}/", async (string name, HttpRequest request) =>
{
    if (!collections.TryGetValue(name, out var items))
        return Results.NotFound();
    JsonObject item = await Read(request);
    string? error = Check(name, item, 0);
    if (error != null)
        return Results.Text(error, "application/json", Encoding.UTF8, StatusCodes.Status400BadRequest);
    item["id"] = ++nextId;
    items[nextId] = item;
    return Results.Json(item, json, statusCode: StatusCodes.Status201Created);
});

app.MapPut("/api/{name}/{id:int}/", async (string name, int id, HttpRequest request) =>
{
    if (!collections.TryGetValue(name, out var items) || !items.TryGetValue(id, out var old))
        return Results.NotFound();
    JsonObject item = await Read(request);
    string? error = Check(name, item, id);
    if (error != null)
        return Results.Text(error, "application/json", Encoding.UTF8, StatusCodes.Status400BadRequest);
    item["id"] = id;
    if (old["password_resets"] != null)
        item["password_resets"] = old["password_resets"]!.DeepClone();
    items[id] = item;
    return Results.Json(item, json);
});

app.MapDelete("/api/{name}/{id:int}/", (string name, int id) =>
    collections.TryGetValue(name, out var items) && items.Remove(id) ? Results.NoContent() : Results.NotFound());

app.MapGet("/api/users/{id:int}/reset_password/", (int id) =>
{
    if (!collections["users"].TryGetValue(id, out var user))
        return Results.NotFound();
    user["password_resets"] = (user["password_resets"]?.GetValue<int>() ?? 0) + 1;
    return Results.Json(user, json);
});

app.Run();

// A JSON body, or form fields with each file part kept by its file name.
async Task<JsonObject> Read(HttpRequest request)
{
    if (!request.HasFormContentType)
        return (JsonObject)(await JsonNode.ParseAsync(request.Body))!;
    var form = await request.ReadFormAsync();
    var item = new JsonObject();
    foreach (var field in form)
        item[field.Key] = field.Value.ToString();
    foreach (var file in form.Files)
        item[file.Name] = file.FileName;
    return item;
}

// The portal's rules; the error body, or null when the item may be stored under id.
string? Check(string name, JsonObject item, int id)
{
    bool Taken(string collection, string field) =>
        collections[collection].Any(other => other.Key != id && other.Value[field]?.ToString() == item[field]?.ToString());
    bool Exists(string collection, string field) =>
        int.TryParse(item[field]?.ToString(), out int parent) && collections[collection].ContainsKey(parent);

    if (name == "users" && Taken("users", "username"))
        return "{\"username\":[\"Používateľ s týmto menom už existuje.\"]}";
    if (name == "events" && Taken("events", "original_id"))
        return "{\"original_id\":[\"udalosť s týmto originálne ID už existuje.\"]}";
    if (name is "persons" or "invoices" or "contracts" && !Exists("customers", "customer"))
        return "{\"customer\":[\"Neplatný zákazník.\"]}";
    if (name == "licenses" && !Exists("contracts", "contract"))
        return "{\"contract\":[\"Neplatná zmluva.\"]}";
    return null;
}
