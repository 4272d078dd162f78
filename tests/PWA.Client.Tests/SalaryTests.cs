/*
 * Checks the salary and payroll pages against days recorded through the API. RecordDay posts the
 * four stamps of a day and commits the day when asked, so a month can hold both delivered and
 * undelivered days. Other tests sign in as a seeded employee whose approved days and payroll
 * reports the server already holds. Pages that their routes open without parameters are rendered
 * with those parameters null, to check their defaults.
 */
using System.Net.Http.Json;
using PWA.Client.Pages;
using PWA.Client.Shared;
using PWA.Shared;

namespace PWA.Client.Tests;

public class SalaryTests : PageTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    public SalaryTests(ServerFactory server) : base(server)
    {
    }

    /// <summary>Stamps the four times of the day through the API, and delivers it when asked to.</summary>
    private async Task RecordDay(DateTime day, bool deliver)
    {
        // Spanning 07:00 to 15:30 gives 8.5 hours, which the summaries show as 8.50.
        foreach (var time in new[] { "07:00", "07:30", "15:00", "15:30" })
        {
            await Http.PostAsJsonAsync("api/RecordTime/PostAsync", new RecordTimeDTO { DateActive = day.Add(TimeSpan.Parse(time)) });
        }
        // The record is read back so the commit posts the server's own copy, including its id.
        var recorded = await Http.GetFromJsonAsync<RecordTimeDTO>($"api/RecordTime/GetAsync?date={day:yyyy-MM-dd}");
        if (deliver)
        {
            await Http.PostAsJsonAsync("api/RecordTime/PostCommitAsync", recorded);
        }
    }

    [Fact]
    public async Task Salary_without_a_type_shows_the_summary_of_the_completed_day()
    {
        await SignIn();
        await RecordDay(DateTime.Today, deliver: false);

        // the /salary route leaves the date and the type null
        var page = Render<Salary>(parameters => parameters.Add(p => p.date, null).Add(p => p.salaryReportType, null));

        // 15:30 minus 07:00 is 8 hours 30 minutes, shown as 8.50. The pattern allows either a
        // comma or a dot as the separator.
        page.WaitForAssertion(() => Assert.Matches(@"Work hours\s*</td>\s*<td[^>]*>8[.,]50", page.Markup), Wait);
    }

    [Fact]
    public async Task The_month_shows_each_day_s_status()
    {
        await SignIn("Anna Berg");
        // Fourteen days back is the day the test expects the seeded employee to have approved.
        var approved = DateTime.Today.AddDays(-14);
        // Tries the days from six before to six after the approved day, skipping the approved day
        // itself. It takes the first one in the same month that is not on a weekend. For example,
        // if the approved day is Wednesday the 15th, the first candidate, Thursday the 9th, is
        // taken.
        var delivered = Enumerable.Range(-6, 13).Where(day => day != 0).Select(day => approved.AddDays(day))
            .First(day => day.Month == approved.Month && day.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday) && day != DateTime.Today.AddDays(-7));
        await RecordDay(delivered, deliver: true);

        var page = Render<TimeRecordListMonth>(parameters => parameters
            .Add(p => p.yearRequest, approved.Year.ToString()).Add(p => p.monthRequest, approved.Month.ToString()));

        // A row is found by its date label, for example "07. " then the abbreviated month name and
        // " - Monday". Single fails if the label is missing or repeated.
        string Row(DateTime day) => page.FindAll("tr").Single(row => row.TextContent.Contains($"{day:dd}. {(MonthNameAbbr)day.Month} - {day.DayOfWeek}")).OuterHtml;
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Approved by manager", Row(approved));
            Assert.Contains("Delivered timesheet, awaiting approval", Row(delivered));
            Assert.Contains(page.FindAll("tr"), row => row.TextContent.Contains("Saturday") && row.TextContent.Contains("Weekend"));
            Assert.Contains(page.FindAll("tr"), row => row.TextContent.Contains("Monday") && row.TextContent.Contains("Timesheet not delivered"));
        }, Wait);
        // An approved day links to its salary page with report type 1.
        Assert.Contains($"href=\"salary/{approved:yyyy-MM-dd}/1\"", Row(approved));
    }

    [Fact]
    public async Task The_monthly_overview_offers_next_only_for_a_past_month()
    {
        await SignIn();

        var page = Render<TimeRecordMonth>(parameters => parameters
            .Add(p => p.year, DateTime.Today.Year.ToString()).Add(p => p.month, DateTime.Today.Month.ToString()));
        page.WaitForAssertion(() => Assert.Contains($"{(MonthName)DateTime.Today.Month} - {DateTime.Today.Year}", page.Markup), Wait);
        // The current month has no following month to move to, so the right arrow is absent.
        Assert.Empty(page.FindAll(".oi-arrow-thick-right"));

        // The arrow icon sits inside the clickable element, so its parent receives the click.
        await page.Find(".oi-arrow-thick-left").ParentElement!.ClickAsync(new());

        var previous = DateTime.Today.AddMonths(-1);
        page.WaitForAssertion(() => Assert.Contains($"{(MonthName)previous.Month} - {previous.Year}", page.Markup), Wait);
        Assert.NotNull(page.Find(".oi-arrow-thick-right"));
    }

    [Fact]
    public async Task The_monthly_overview_without_a_month_is_the_current_month()
    {
        await SignIn();

        // the /timerecordmonth route leaves the year and the month null
        var page = Render<TimeRecordMonth>(parameters => parameters.Add(p => p.year, null).Add(p => p.month, null));

        page.WaitForAssertion(() =>
        {
            Assert.Contains($"{(MonthName)DateTime.Today.Month} - {DateTime.Today.Year}", page.Markup);
            Assert.Contains($"{DateTime.Today:dd}. {(MonthNameAbbr)DateTime.Today.Month} - {DateTime.Today.DayOfWeek}", page.Find("table").TextContent);
        }, Wait);
    }

    [Fact]
    public async Task The_payroll_overview_links_each_report_to_its_details()
    {
        await SignIn();

        var page = Render<ToSalary>();

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Payroll period 1", page.Find("a[href='tosalarydetails/1']").TextContent);
            Assert.Contains("Payroll period 2", page.Find("a[href='tosalarydetails/2']").TextContent);
        }, Wait);
    }

    [Fact]
    public async Task The_payroll_report_without_an_id_is_the_newest_with_its_period_and_summary()
    {
        await SignIn("Anna Berg");

        // the /tosalarydetails route leaves the id null
        var page = Render<ToSalaryDetails>(parameters => parameters.Add(p => p.salaryReportId, null));

        page.WaitForAssertion(() =>
        {
            // The newest report is period 2, which covers the thirty days up to yesterday.
            Assert.Contains($"Payroll period 2 ({DateTime.Today.AddDays(-30):dd.MM.yyyy} - {DateTime.Today.AddDays(-1):dd.MM.yyyy})", page.Find("h3").TextContent);
            Assert.Matches(@"Work hours\s*</td>\s*<td[^>]*>8[.,]50", page.Markup);
            Assert.Contains("Days without cantina", page.Markup);
        }, Wait);
    }
}
