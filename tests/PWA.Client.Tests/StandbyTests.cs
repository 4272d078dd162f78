/*
 * Exercises the standby and emergency pages, which share one layout. That layout has a customer
 * name, one large button that stamps four steps, and a list of assignments with editable times.
 * Open and Assignment are generic over the page type, so one set of steps serves both pages. Each
 * test opens a fixed date and waits until the page has loaded before acting.
 */
using System.Net.Http.Json;
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using PWA.Client.Pages;
using PWA.Shared;

namespace PWA.Client.Tests;

public class StandbyTests : PageTest
{
    /// <summary>
    /// Both classes are required so the selector hits the stamp button and not the page's other
    /// large or primary buttons.
    /// </summary>
    private const string StampButton = "button.btn-primary.btn-sq-lg";
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    public StandbyTests(ServerFactory server) : base(server)
    {
    }

    private static Task Submit<T>(IRenderedComponent<T> page, string selector) where T : IComponent =>
        page.Find(selector).Closest("form")!.SubmitAsync();

    private async Task<IRenderedComponent<T>> Open<T>(string date) where T : IComponent
    {
        await SignIn();
        // The date is given by parameter name, so the same call works for either page type.
        var page = Render<T>(parameters => parameters.TryAdd("date", date));
        page.WaitForAssertion(() => Assert.Contains("Now ", page.Markup), Wait);
        // Waiting for "January 1" to disappear keeps the test from acting on a page that has not
        // yet shown its date.
        page.WaitForAssertion(() => Assert.DoesNotContain("January 1", page.Markup), Wait);
        return page;
    }

    /// <summary>Starts an assignment for the customer and sets as many of its times.</summary>
    private static async Task Assignment<T>(IRenderedComponent<T> page, string customer, int times) where T : IComponent
    {
        page.Find("#CustomerName").Change(customer);
        // Take stops after the given number of steps, so 1 only starts the assignment and 4
        // completes it.
        foreach (var next in new[] { "Start home", "Start assignment", "End assignment", "End home" }.Take(times))
        {
            page.WaitForAssertion(() => Assert.Contains(next, page.Find(StampButton).TextContent), Wait);
            await Submit(page, StampButton);
        }
    }

    [Fact]
    public async Task Registering_the_standby_day_replaces_the_button_with_the_notice()
    {
        var page = await Open<Standby>("2026-12-07");

        await Submit(page, "button.btn-info");

        page.WaitForAssertion(() => Assert.Contains("Standby day registered for this date", page.Markup), Wait);
        Assert.DoesNotContain("Register standby day", page.Markup);
    }

    [Fact]
    public async Task A_standby_assignment_stamped_through_its_four_times_is_listed_and_approving_locks_the_day()
    {
        var page = await Open<Standby>("2026-12-07");

        await Assignment(page, "Nordbygg AS", 4);

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Nordbygg AS", page.Find("table").TextContent);
            Assert.Equal(4, page.FindAll("table input[type=time]").Count);
            // A completed assignment lists four times, each with its own save button. Approving
            // removes every save button, which locks the day.
            Assert.Equal(4, page.FindAll("table button[type=submit]").Count);
        }, Wait);
        await Submit(page, "button:contains('Approve hours')");

        page.WaitForAssertion(() =>
        {
            Assert.DoesNotContain("Approve hours", page.Markup);
            Assert.Empty(page.FindAll("table button[type=submit]"));
        }, Wait);
    }

    [Fact]
    public async Task An_emergency_time_edited_in_the_list_stays_on_the_record_s_date()
    {
        var page = await Open<Emergency>("2026-12-07");
        await Assignment(page, "Fjord Hotel", 1);
        page.WaitForAssertion(() => Assert.Contains("Fjord Hotel", page.Find("table").TextContent), Wait);

        // Only the time is entered; the API check then shows the page keeps it on the record's
        // date rather than today.
        page.Find("table #DateStart").Change("05:30:00");
        await Submit(page, "table #DateStart");

        page.WaitForAssertion(() => Assert.Equal("05:30:00", page.Find("table #DateStart").GetAttribute("value")), Wait);
        var list = await Http.GetFromJsonAsync<List<TimeRecordListDTO>>("api/TimeRecordList/GetAsync?type=emergency&date=2026-12-07");
        // Single also proves that only one emergency record exists for that date.
        Assert.Equal(new DateTime(2026, 12, 7, 5, 30, 0), Assert.Single(list!).DateStart);
    }

    [Fact]
    public async Task An_empty_customer_name_starts_nothing_and_says_why()
    {
        var page = await Open<Emergency>("2026-12-07");

        // With the name empty the page refuses before posting, so the results are checked without
        // waiting.
        await Submit(page, StampButton);

        Assert.Empty(page.FindAll("table"));
        Assert.Contains("Start home", page.Find(StampButton).TextContent);
        Assert.NotNull(page.Find("#CustomerName"));
        Assert.Contains("Please fill in the customer name", page.Find("div[style='color:red']").TextContent);
    }

    /// <summary>A post that throws, as when the network is gone, shows the page's error under its heading.</summary>
    private async Task AFailedPostShowsTheError<T>() where T : IComponent
    {
        var page = await Open<T>("2026-12-07");
        page.Find("#CustomerName").Change("Nordbygg AS");
        // Disposing the shared client makes the page's post throw.
        Http.Dispose();

        await Submit(page, StampButton);

        Assert.Contains("There was an error processing the form", page.Find("div[style='color:red']").TextContent);
    }

    [Fact]
    public Task A_failed_standby_post_shows_the_error() => AFailedPostShowsTheError<Standby>();

    [Fact]
    public Task A_failed_emergency_post_shows_the_error() => AFailedPostShowsTheError<Emergency>();
}
