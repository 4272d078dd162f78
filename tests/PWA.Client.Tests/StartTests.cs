/*
 * Covers what surrounds the pages: the router sending a signed-out user to sign in, the employee
 * list, and the TryGetQueryString helper that reads typed values from the current address. The
 * sign-in test swaps in RedirectingSignIn so the sign-in page can run without a browser script.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using PWA.Client.Pages;
using PWA.Client.Utilities;

namespace PWA.Client.Tests;

public class StartTests : PageTest
{
    public StartTests(ServerFactory server) : base(server)
    {
    }

    [Fact]
    public void A_signed_out_user_is_sent_to_sign_in_with_the_page_to_come_back_to()
    {
        // There is no SignIn call here, so the test's authorization state stays signed out.
        Services.AddApiAuthorization();
        // This is registered after AddApiAuthorization so that this implementation is the one
        // resolved.
        Services.AddSingleton<IRemoteAuthenticationService<RemoteAuthenticationState>>(new RedirectingSignIn());
        var navigation = Services.GetRequiredService<NavigationManager>();
        // Navigating before App renders makes this page the one the user must come back to.
        navigation.NavigateTo("employee");

        Render<App>();

        Assert.Equal("http://localhost/authentication/login", navigation.Uri);
        // The return address travels in the history entry's state, not in the query.
        Assert.Contains("\"returnUrl\":\"http://localhost/employee\"", navigation.HistoryEntryState);
    }

    [Fact]
    public async Task Employee_lists_every_employee_with_the_one_signed_in()
    {
        await SignIn();

        var page = Render<Employee>();

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Anna Berg", page.Markup);
            Assert.Contains("Per Olsen", page.Markup);
            // The employee created by this test's sign-in is listed as well.
            Assert.Contains(Employee, page.Markup);
        });
    }

    [Fact]
    public void TryGetQueryString_reads_an_int_a_string_a_decimal_and_a_date()
    {
        // With the invariant culture, "12.5" parses with a dot as the decimal separator.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var navigation = Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("/?id=42&name=Anna&amount=12.5&date=2026-12-10");

        Assert.True(navigation.TryGetQueryString<int>("id", out var id));
        Assert.True(navigation.TryGetQueryString<string>("name", out var name));
        Assert.True(navigation.TryGetQueryString<decimal>("amount", out var amount));
        Assert.True(navigation.TryGetQueryString<DateTime>("date", out var date));
        Assert.Equal((42, "Anna", 12.5m, new DateTime(2026, 12, 10)), (id, name, amount, date));
    }

    [Fact]
    public void TryGetQueryString_is_false_for_a_missing_or_unparsable_value()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("/?id=forty&date=soon");

        Assert.False(navigation.TryGetQueryString<int>("id", out var id));
        Assert.False(navigation.TryGetQueryString<DateTime>("date", out _));
        Assert.False(navigation.TryGetQueryString<string>("name", out var name));
        // Failed reads leave the default values, 0 for the int and null for the string.
        Assert.Equal((0, null), (id, name));
    }
}

/// <summary>
/// Stands in for the browser's sign-in script behind the sign-in page: it only answers that it redirects.
/// </summary>
public class RedirectingSignIn : IRemoteAuthenticationService<RemoteAuthenticationState>
{
    /// <summary>
    /// Every method answers with an already completed task whose status is Redirect, so no sign-in
    /// or sign-out is ever finished.
    /// </summary>
    private static Task<RemoteAuthenticationResult<RemoteAuthenticationState>> Redirect() =>
        Task.FromResult(new RemoteAuthenticationResult<RemoteAuthenticationState> { Status = RemoteAuthenticationStatus.Redirect });

    public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> SignInAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) => Redirect();

    public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> CompleteSignInAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) => Redirect();

    public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> SignOutAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) => Redirect();

    public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> CompleteSignOutAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) => Redirect();
}
