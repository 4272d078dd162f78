// Stand-in for the app's sign-in service, an OpenID Connect provider: it serves what the client's
// AddApiAuthorization() needs, signs an employee in by name on a one-field form, and issues the tokens.
// No password, no real security.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;

namespace PWA.Server;

public static class SignIn
{
    private const int Lifetime = 10 * 60 * 60;
    private static readonly byte[] SigningKey = RandomNumberGenerator.GetBytes(32);

    public static void MapSignIn(this WebApplication app, Store store)
    {
        var codes = new Dictionary<string, (string Employee, string Nonce, string ClientId, string Scope)>();

        app.MapGet("/_configuration/{clientId}", (string clientId, HttpRequest request) => Results.Json(new Dictionary<string, object>
        {
            ["authority"] = Origin(request),
            ["client_id"] = clientId,
            ["redirect_uri"] = Origin(request) + "/authentication/login-callback",
            ["post_logout_redirect_uri"] = Origin(request) + "/authentication/logout-callback",
            ["response_type"] = "code",
            ["scope"] = "PWA.ServerAPI openid profile",
            ["loadUserInfo"] = false
        }));

        // This stub's discovery document holds only these fields, unlike an OpenID Connect
        // provider, whose metadata must also give jwks_uri, subject_types_supported and
        // id_token_signing_alg_values_supported.
        app.MapGet("/.well-known/openid-configuration", (HttpRequest request) => Results.Json(new Dictionary<string, object>
        {
            ["issuer"] = Origin(request),
            ["authorization_endpoint"] = Origin(request) + "/connect/authorize",
            ["token_endpoint"] = Origin(request) + "/connect/token",
            ["end_session_endpoint"] = Origin(request) + "/connect/endsession",
            ["response_types_supported"] = new[] { "code" }
        }));

        // A silent sign-in (prompt=none) has no session to use: it is told that the employee must sign in.
        app.MapGet("/connect/authorize", (HttpRequest request) => request.Query["prompt"] == "none"
            ? Results.Redirect(Callback(request.Query, "error=login_required"))
            : Form(request.Query));

        app.MapPost("/connect/authorize", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var name = form["name"].ToString().Trim();
            if (name == "")
            {
                return Form(form);
            }
            if (!store.Employees.Contains(name))
            {
                store.Employees.Add(name);
            }
            var code = Guid.NewGuid().ToString("N");
            codes[code] = (name, form["nonce"], form["client_id"], form["scope"]);
            return Results.Redirect(Callback(form, "code=" + code));
        });

        // Here only the code is checked, and each code works once; the client_id, redirect_uri and
        // PKCE code_verifier sent with it are ignored, whereas an OAuth 2.0 provider must match
        // them against the authorize request.
        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            if (!codes.Remove(form["code"].ToString(), out var grant))
            {
                return Results.BadRequest(new { error = "invalid_grant" });
            }
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var accessToken = Guid.NewGuid().ToString("N");
            store.AccessTokens[accessToken] = grant.Employee;
            return Results.Json(new Dictionary<string, object>
            {
                ["id_token"] = Jwt(new Dictionary<string, object>
                {
                    ["iss"] = Origin(request),
                    ["aud"] = grant.ClientId,
                    ["sub"] = grant.Employee,
                    ["name"] = grant.Employee,
                    ["nonce"] = grant.Nonce,
                    ["iat"] = now,
                    ["exp"] = now + Lifetime
                }),
                ["access_token"] = accessToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = Lifetime,
                ["scope"] = grant.Scope
            });
        });

        app.MapGet("/connect/endsession", (HttpRequest request) =>
            Results.Redirect(QueryHelpers.AddQueryString(request.Query["post_logout_redirect_uri"].FirstOrDefault() ?? "/", "state", request.Query["state"].ToString())));
    }

    private static string Origin(HttpRequest request) => $"{request.Scheme}://{request.Host}";

    private static string Callback(IEnumerable<KeyValuePair<string, StringValues>> fields, string result)
    {
        var values = fields.ToDictionary(field => field.Key, field => field.Value.ToString());
        return $"{values["redirect_uri"]}?{result}&state={Uri.EscapeDataString(values.GetValueOrDefault("state", ""))}";
    }

    /// <summary>The sign-in form: the employee's name, with the authorize request's fields carried along.</summary>
    private static IResult Form(IEnumerable<KeyValuePair<string, StringValues>> fields)
    {
        var html = new StringBuilder("<!DOCTYPE html><html><head><title>Sign in</title></head><body><h1>Sign in</h1><form method=\"post\" action=\"/connect/authorize\">");
        foreach (var field in fields.Where(field => field.Key != "name"))
        {
            html.Append($"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(field.Key)}\" value=\"{WebUtility.HtmlEncode(field.Value.ToString())}\" />");
        }
        html.Append("<label>Employee name <input name=\"name\" autofocus /></label> <button type=\"submit\">Sign in</button></form></body></html>");
        return Results.Content(html.ToString(), "text/html");
    }

    private static string Jwt(Dictionary<string, object> claims)
    {
        var header = WebEncoders.Base64UrlEncode(JsonSerializer.SerializeToUtf8Bytes(new { alg = "HS256", typ = "JWT" }));
        var payload = WebEncoders.Base64UrlEncode(JsonSerializer.SerializeToUtf8Bytes(claims));
        var signature = WebEncoders.Base64UrlEncode(HMACSHA256.HashData(SigningKey, Encoding.ASCII.GetBytes(header + "." + payload)));
        return $"{header}.{payload}.{signature}";
    }
}
