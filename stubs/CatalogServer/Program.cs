// Stand-in for the app catalog web service: serves <catalog folder>/catalog.json at /App, and the package
// and certificate that an app's Appx and Cer name at /App/Appx/{id} and /App/Cer/{id}.
using System.Text.Json;

var folder = Path.GetFullPath(args[0]);
var catalog = Path.Combine(folder, "catalog.json");
var app = WebApplication.Create(args[1..]);

app.MapGet("/App", () => Results.File(catalog, "application/json"));
foreach (var kind in new[] { "Appx", "Cer" })
{
    app.MapGet("/App/" + kind + "/{id}", (string id, HttpResponse response) =>
    {
        using var apps = JsonDocument.Parse(File.ReadAllText(catalog));
        var file = apps.RootElement.EnumerateArray()
            .Where(a => a.GetProperty("AppId").ToString() == id && a.TryGetProperty(kind, out _))
            .Select(a => Path.Combine(folder, a.GetProperty(kind).GetString())).FirstOrDefault();
        if (file == null || !File.Exists(file))
            return Results.NotFound();
        response.Headers.ContentDisposition = "attachment; filename=" + Path.GetFileName(file);
        return Results.File(file, "application/octet-stream");
    });
}

app.Run();
