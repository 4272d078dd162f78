// Stand-in for the app's real API server and sign-in service, which are not part of this project:
// it hosts the Blazor WebAssembly client, signs employees in (SignIn.cs) and answers the client's
// api/... calls (Api.cs) on an in-memory store seeded from seed.json (Store.cs).
using PWA.Server;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var app = builder.Build();
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));

// One request at a time reads or changes the store.
var gate = new SemaphoreSlim(1);
app.UseWhen(context => context.Request.Path.StartsWithSegments("/api") || context.Request.Path.StartsWithSegments("/connect"),
    branch => branch.Use(async (context, next) =>
    {
        await gate.WaitAsync();
        try
        {
            await next();
        }
        finally
        {
            gate.Release();
        }
    }));

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.MapSignIn(store);
app.MapApi(store);
app.MapFallbackToFile("index.html");

app.Run();
