// Stand-in for the share server that the app uploads panoramas to. It stores each file it receives
// in the folder --store names, serves it back under /files/, and answers as the app expects:
// JSON {status, content, pic, url}, status 0 on success, else 1 with the reason in content.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class ShareServer
{
    public static WebApplication Build(string[] args)
    {
        WebApplication app = WebApplication.CreateBuilder(args).Build();
        string store = Path.GetFullPath(app.Configuration["store"] ?? "share");
        Directory.CreateDirectory(store);
        app.MapPost("/api/pano/upload", delegate (HttpRequest request) { return Upload(request, store, "file[]"); });
        app.MapPost("/api/pano/upload_video", delegate (HttpRequest request) { return Upload(request, store, "file"); });
        app.MapGet("/files/{name}", delegate (string name) { return Results.File(Path.Combine(store, Path.GetFileName(name))); });
        return app;
    }

    static async Task<IResult> Upload(HttpRequest request, string store, string field)
    {
        IFormCollection form = await request.ReadFormAsync();
        IFormFile file = form.Files[field];
        if (file == null)
        {
            return Results.Json(new { status = 1, content = "no file in " + field, pic = "", url = "" });
        }
        IFormFile pic = form.Files["pic"];
        return Results.Json(new
        {
            status = 0,
            content = form["title"].ToString(),
            pic = pic == null ? form["pic"].ToString() : Store(request, store, pic),
            url = Store(request, store, file)
        });
    }

    static string Store(HttpRequest request, string store, IFormFile file)
    {
        string name = Path.GetFileName(file.FileName);
        using (FileStream stream = File.Create(Path.Combine(store, name)))
        {
            file.CopyTo(stream);
        }
        Console.WriteLine("stored " + name);
        return "http://" + request.Host + "/files/" + name;
    }

    public static void Main(string[] args)
    {
        Build(args).Run();
    }
}
