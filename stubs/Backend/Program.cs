// Stand-in for the app's backend server: starts the minimal API on the SDK's Kestrel, bound to
// 127.0.0.1, either from the command line (Program.Main) or in-process (BackendHost.Start).
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace DrameMex.Backend;

public static class BackendHost
{
    /// <summary>The store of the host started last (each host owns its own).</summary>
    public static Store Store { get; private set; }

    /// <summary>The bound address of the host started last, e.g. "http://127.0.0.1:41234" (no slash).</summary>
    public static string Address { get; private set; }

    /// <summary>Starts a host on <paramref name="url"/> (port 0 picks a free one) with the store kept in
    /// the state file, or a fresh one from the seed file, and returns it running. Stop it with StopAsync/DisposeAsync.</summary>
    public static WebApplication Start(string url = "http://127.0.0.1:0", string seedFile = null, string stateFile = null)
    {
        var store = Store.Load(seedFile, stateFile);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        Api.Map(app, store);
        app.StartAsync().GetAwaiter().GetResult();
        Store = store;
        Address = AddressOf(app);
        return app;
    }

    public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

    public static string AddressOf(WebApplication app) =>
        app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
}

public static class Program
{
    public static void Main(string[] args)
    {
        var i = Array.IndexOf(args, "--urls");
        var url = i >= 0 && i + 1 < args.Length ? args[i + 1]
            : args.FirstOrDefault(a => a.StartsWith("--urls="))?["--urls=".Length..] ?? "http://127.0.0.1:5080";
        var app = BackendHost.Start(url, stateFile: Environment.GetEnvironmentVariable("DRAMEMEX_BACKEND_DATA"));
        Console.WriteLine($"Backend stand-in listening on {BackendHost.Address} (set DRAMEMEX_API_URL={BackendHost.Address}/ and DRAMEMEX_LINKEDIN_URL={BackendHost.Address})");
        app.WaitForShutdown();
    }
}
