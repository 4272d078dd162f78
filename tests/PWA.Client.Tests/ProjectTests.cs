/*
 * Drives the Project page against the in-process server. Each test signs a new employee in, waits
 * for the task list, then chooses a task by option value and submits it. The first test follows a
 * task through start, comment and end, then reads the saved task times back over the API to
 * confirm the comment reached the server. The second checks that an unknown value is refused on
 * the page.
 */
using System.Net.Http.Json;
using AngleSharp.Dom;
using PWA.Client.Pages;
using PWA.Shared;

namespace PWA.Client.Tests;

public class ProjectTests : PageTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    public ProjectTests(ServerFactory server) : base(server)
    {
    }

    private async Task<IRenderedComponent<Project>> Open()
    {
        await SignIn();
        var page = Render<Project>();
        // Three options mean the task list has arrived from the server; choosing before then would
        // change a select that is still empty.
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("select option").Count), Wait);
        return page;
    }

    [Fact]
    public async Task A_chosen_task_runs_and_is_listed_as_ongoing_until_ended_with_its_comment()
    {
        var page = await Open();

        page.Find("select").Change("2");
        await page.Find("select").Closest("form")!.SubmitAsync();

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Office block - Lighting", page.Find("form").TextContent);
            Assert.Contains("Ongoing", page.Find("table").TextContent);
        }, Wait);
        page.Find("textarea").Change("Wired floor 2");
        await page.Find("textarea").Closest("form")!.SubmitAsync();

        page.WaitForAssertion(() =>
        {
            Assert.NotNull(page.Find("select"));
            Assert.DoesNotContain("Ongoing", page.Find("table").TextContent);
            // Exactly two cells carry today's date in the table's own format, and the last cell
            // holds a time in hours and minutes.
            Assert.Equal(2, page.FindAll("table td").Count(cell => cell.TextContent.Contains(DateTime.Today.ToString("dd. MMM, yyyy"))));
            Assert.Matches(@"^\d\d:\d\d$", page.FindAll("table td").Last().TextContent);
        }, Wait);
        var taskTimes = await Http.GetFromJsonAsync<List<ProjectTaskTimeDTO>>("api/TaskTimeRecordList/GetAsync");
        Assert.Equal("Wired floor 2", Assert.Single(taskTimes!).Comments);
    }

    [Fact]
    public async Task An_unknown_task_starts_nothing()
    {
        var page = await Open();

        // No option has the value 99, so the page's own check must refuse it. The asserts run
        // right after the submit with no wait, because nothing is fetched.
        page.Find("select").Change("99");
        await page.Find("select").Closest("form")!.SubmitAsync();

        Assert.NotNull(page.Find("select"));
        Assert.Empty(page.FindAll("table"));
        Assert.Contains("Please choose a project task", page.Find("div[style='color:red']").TextContent);
    }
}
