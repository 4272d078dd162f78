/*
 * Tests the day's time-recording page. A day is stamped through its four steps by submitting the
 * large button, and each step is submitted only after the button's label names it. The day's
 * summary, approval, validation and failure paths are then checked. Dialogs and routed pages read
 * data saved either by the page or directly through the API with the same signed-in client.
 * Failure cases dispose that client, which the page shares as a singleton, so its next post
 * throws.
 */
using System.Net.Http.Json;
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using PWA.Client.Pages;
using PWA.Shared;
using Radzen.Blazor;

namespace PWA.Client.Tests;

public class RecordTimeTests : PageTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    public RecordTimeTests(ServerFactory server) : base(server)
    {
    }

    /// <summary>Submits the form that holds the element, and waits for the page to have handled it.</summary>
    private static Task Submit(IRenderedComponent<RecordTime> page, string selector) =>
        page.Find(selector).Closest("form")!.SubmitAsync();

    private static async Task Stamp(IRenderedComponent<RecordTime> page, string next)
    {
        // The label shows the next step only after the previous post has returned and the page has
        // re-rendered; submitting earlier would stamp the wrong step.
        page.WaitForAssertion(() => Assert.Contains(next, page.Find("button.btn-sq-lg").TextContent), Wait);
        await Submit(page, "button.btn-sq-lg");
    }

    private static void WaitForDay(IRenderedComponent<RecordTime> page, DateTime day) =>
        page.WaitForAssertion(() => Assert.Contains($"{day.Day}. {(MonthName)day.Month} {day.Year}", page.Markup), Wait);

    private async Task<IRenderedComponent<RecordTime>> StampedDay()
    {
        await SignIn();
        var page = Render<RecordTime>();
        WaitForDay(page, DateTime.Today);
        // The order matters, because each stamp moves the button on to the next label.
        foreach (var next in new[] { "Start home", "Start assignment", "End assignment", "End home" })
        {
            await Stamp(page, next);
        }
        page.WaitForAssertion(() => Assert.Contains("Summary for the day", page.Markup), Wait);
        return page;
    }

    [Fact]
    public async Task The_four_stamps_lead_to_the_day_summary_which_is_sent_for_approval()
    {
        var page = await StampedDay();

        Assert.Equal(4, page.FindAll("input[type=time]").Count);
        await Submit(page, "input[value='Send for approval']");

        page.WaitForAssertion(() => Assert.Contains("Day sent for approval", page.Markup), Wait);
        Assert.Empty(page.FindAll("input[value='Send for approval']"));
    }

    [Fact]
    public async Task A_stamp_whose_post_fails_shows_the_error()
    {
        await SignIn();
        var page = Render<RecordTime>();
        WaitForDay(page, DateTime.Today);
        // Disposing the client that the page holds makes its next request throw, which simulates a
        // lost network.
        Http.Dispose();

        await Submit(page, "button.btn-sq-lg");

        // This is checked right after the submit without waiting, since the failed post ends the
        // handler.
        Assert.Contains("There was an error processing the form", page.Find("div[style='color:red']").TextContent);
    }

    [Fact]
    public async Task A_time_edited_out_of_order_shows_the_date_error_instead_of_send_for_approval()
    {
        var page = await StampedDay();

        // A start just before midnight falls after the other three stamps, which puts the times
        // out of order.
        page.Find("#DateStart").Change("23:59:59");
        await Submit(page, "#DateStart");

        page.WaitForAssertion(() => Assert.Contains("Please check that the hours are correct", page.Markup), Wait);
        Assert.Empty(page.FindAll("input[value='Send for approval']"));
        // The edited value stays in the input instead of being reset.
        Assert.Equal("23:59:59", page.Find("#DateStart").GetAttribute("value"));
    }

    [Fact]
    public async Task Leave_of_absence_on_a_weekday_then_its_details_show_the_cause_and_comment()
    {
        await SignIn();
        // The date is passed as the page's parameter in yyyy-MM-dd form instead of defaulting to
        // today.
        var page = Render<RecordTime>(parameters => parameters.Add(p => p.date, "2026-12-07"));
        WaitForDay(page, new DateTime(2026, 12, 7));

        await Submit(page, "button.btn-success");
        page.WaitForAssertion(() => Assert.Contains("Absence in working hours, please specify", page.Markup), Wait);
        page.Find("select").Change("Vacation");
        page.Find("textarea").Change("Family trip");
        await Submit(page, "textarea");

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Cause: Vacation", page.Markup);
            Assert.Contains("Comment: Family trip", page.Markup);
        }, Wait);
    }

    [Fact]
    public async Task A_dialog_refuses_an_empty_order_then_saves_its_order_and_time_on_the_day()
    {
        await SignIn();
        // The dialog host is rendered on its own and before the page, so dialogs opened from the
        // page render into it and are searched through it.
        var dialogs = Render<RadzenDialog>();
        var page = Render<RecordTime>();
        WaitForDay(page, DateTime.Today);
        await Stamp(page, "Start home");
        // The click is made inside the retry so it happens as soon as the button appears, since
        // Find throws until then.
        page.WaitForAssertion(() => page.Find("button:contains('Mounting')").Click(), Wait);
        dialogs.WaitForAssertion(() => Assert.NotNull(dialogs.Find("input[type=time]")), Wait);

        // An empty form is refused, and the message appears without any wait.
        await dialogs.Find("form").SubmitAsync();
        Assert.Contains("Order / customer / reason", dialogs.Markup);

        dialogs.Find("input:not([type])").Change("Order 17");
        dialogs.Find("input[type=time]").Change("01:30");
        dialogs.Find("form").Submit();

        dialogs.WaitForAssertion(() => Assert.DoesNotContain("Order / customer / reason", dialogs.Markup), Wait);
        // 01:30 is one and a half hours and shows as 1.50. The pattern accepts a comma or a dot,
        // so cultures with either separator pass.
        page.WaitForAssertion(() => Assert.Matches(@"Mounting hours\s*</td>\s*<td[^>]*>1[.,]50", page.Markup), Wait);
    }

    /// <summary>Stamps the start of today's record and returns it.</summary>
    private async Task<RecordTimeDTO> StampedRecord()
    {
        await SignIn();
        // An empty date query asks for today's record, which is the one just stamped.
        await Http.PostAsJsonAsync("api/RecordTime/PostAsync", new RecordTimeDTO { DateActive = DateTimeOffset.Now });
        return await Http.GetFromJsonAsync<RecordTimeDTO>("api/RecordTime/GetAsync?date=");
    }

    [Fact]
    public async Task A_dialog_opened_by_its_own_route_shows_the_records_saved_order()
    {
        var day = await StampedRecord();
        day.MountingOrder = "Order 17";
        day.MountingTimeString = "01:30";
        await Http.PostAsJsonAsync("api/RecordTime/PostAddMountingDetailsAsync", day);
        // Navigating before rendering App lets the router open the dialog page on the record's
        // route.
        Services.GetRequiredService<NavigationManager>().NavigateTo($"mounting/{day.TimeRecordId}");

        var app = Render<App>();

        app.WaitForAssertion(() => Assert.Equal("Order 17", app.Find("input:not([type])").GetAttribute("value")), Wait);
    }

    [Fact]
    public async Task No_cantina_shows_why_the_server_refused_it_and_that_a_failed_post_failed()
    {
        var day = await StampedRecord();
        day.NoCantinaOrder = "Order 9";
        await Http.PostAsJsonAsync("api/RecordTime/PostAddCantinaDetailsAsync", day);
        Services.GetRequiredService<NavigationManager>().NavigateTo($"nocantina/{day.TimeRecordId}");
        var app = Render<App>();
        app.WaitForAssertion(() => Assert.Equal("Order 9", app.Find("input:not([type])").GetAttribute("value")), Wait);

        // Clearing the saved order trips the page's check before any post, so no wait is needed.
        // Disposing the client afterwards makes the second submit fail at the post.
        app.Find("input:not([type])").Change("");
        await app.Find("form").SubmitAsync();
        Assert.Contains("Please fill in the order, customer or reason", app.Find("div[style='color:red']").TextContent);

        app.Find("input:not([type])").Change("Order 17");
        Http.Dispose();
        await app.Find("form").SubmitAsync();
        Assert.Contains("There was an error processing the form", app.Find("div[style='color:red']").TextContent);
    }
}
