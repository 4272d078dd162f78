using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.WebUtilities;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;

namespace PWA.Client.Tests;

/// <summary>
/// The stand-in server, in process; one for each test class.
/// </summary>
public class ServerFactory : WebApplicationFactory<global::Program>
{
    /// <summary>An HttpClient for the server, with the access token that its sign-in endpoints issue to the employee.</summary>
    public async Task<HttpClient> SignIn(string employee)
    {
        // CreateDefaultClient adds no redirect handler, so the authorize POST comes back as the
        // redirect itself and its Location header carries the code.
        var http = CreateDefaultClient(new YieldingHandler());
        // Posting the name skips the form. A name the store lacks is added as an employee. The
        // redirect_uri field is needed because the callback is built from it.
        var authorized = await http.PostAsync("connect/authorize", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["name"] = employee,
            ["client_id"] = "PWA.Client",
            ["redirect_uri"] = "http://localhost/authentication/login-callback",
            ["scope"] = "PWA.ServerAPI openid profile",
            ["state"] = "state",
            ["nonce"] = "nonce"
        }));
        var code = QueryHelpers.ParseQuery(authorized.Headers.Location!.Query)["code"].ToString();
        // The code is removed when it is redeemed, so each sign-in needs a fresh authorize call.
        var token = await http.PostAsync("connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["code"] = code
        }));
        var tokens = await token.Content.ReadFromJsonAsync<JsonElement>();
        // The server maps this access token to the employee, so every api call through this client
        // acts as that employee.
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokens.GetProperty("access_token").GetString());
        return http;
    }

    /// <summary>Answers the way a browser's fetch does: never before its caller has awaited the answer.</summary>
    private class YieldingHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await Task.Yield();
            return await base.SendAsync(request, cancellationToken);
        }
    }
}

/// <summary>
/// Renders the client's components with the services that Program registers, their HttpClient signed in
/// to the stand-in server as a new employee of each test.
/// </summary>
public abstract class PageTest : BunitContext, IClassFixture<ServerFactory>
{
    protected PageTest(ServerFactory server)
    {
        Server = server;
        // These are the client's own registrations. The HttpClient added at sign-in is registered
        // later, so it is the one resolved.
        Program.ConfigureServices(Services);
        // JS calls that no test has set up return defaults instead of throwing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Authorization = AddAuthorization();
    }

    protected ServerFactory Server { get; }

    protected BunitAuthorizationContext Authorization { get; }

    /// <summary>
    /// The server is shared by a test class, so a fresh employee per test keeps other tests'
    /// records off its pages.
    /// </summary>
    protected string Employee { get; } = "Employee " + Guid.NewGuid().ToString("N")[..8];

    protected HttpClient Http { get; private set; }

    /// <summary>Signs the test's employee (or a seeded one) in; the components then call the server as that employee.</summary>
    protected async Task SignIn(string employee = null)
    {
        Http = await Server.SignIn(employee ?? Employee);
        // bUnit locks its services at the first render, so SignIn must come before any Render.
        Services.AddSingleton(Http);
        Authorization.SetAuthorized(employee ?? Employee);
    }
}
