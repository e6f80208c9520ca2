// Stand-in of the game's web server: player ids (create.php), check-ins of saves (checkin.php) and
// another player's latest save (random.php). Routes match the script's file name whatever its
// folder, so the scripts' fixed addresses reach it through http_proxy=http://127.0.0.1:PORT.
// Saves are kept in memory while it runs; all that it answers comes from what players sent.
using System.Collections.Concurrent;
using System.Text.Json;

public static class ServerStandIn
{
    public static void Main(string[] args)
    {
        Build(args.Length > 0 ? args[0] : "8080").Run();
    }

    /// <summary>The server on 127.0.0.1 at the port (0 picks a free one).</summary>
    public static WebApplication Build(string port)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var saves = new ConcurrentDictionary<string, string>();

        app.Run(async context =>
        {
            var request = context.Request;
            string uid = request.Query["uid"];
            switch (Path.GetFileName(request.Path.Value))
            {
                case "create.php":
                    await context.Response.WriteAsync(Guid.NewGuid().ToString("N"));
                    break;
                case "checkin.php":
                    saves[uid] = (await request.ReadFormAsync())["save"];
                    await context.Response.WriteAsync("Saved for " + uid);
                    break;
                case "random.php":
                    var others = saves.Where(s => s.Key != uid).ToList();
                    if (others.Count == 0)
                    {
                        context.Response.StatusCode = 404;
                        await context.Response.WriteAsync("No save of another player");
                        break;
                    }
                    var other = others[Random.Shared.Next(others.Count)];
                    await context.Response.WriteAsync(JsonSerializer.Serialize(new { id = other.Key, save = other.Value }));
                    break;
                default:
                    context.Response.StatusCode = 404;
                    break;
            }
        });
        return app;
    }
}
