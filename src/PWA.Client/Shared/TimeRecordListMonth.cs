/*
 * Shows one month of days as a table, one row per day, colored by the state of that day's
 * timesheet and broken up by week heading rows. On initialization LoadData fetches the list for
 * yearRequest and monthRequest from the API, stores it in timeRecordListMonth and re-renders;
 * Refresh repeats that fetch. The render method reads only that list: when it is null or empty
 * just the two container divs are output, otherwise a Virtualize component renders each item
 * through a row fragment. Days with a stored record link to the salary page for their date, and
 * days without one appear as plain text.
 */
using Faso.Blazor.SpinKit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared.ResourceFiles;
using PWA.Shared;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Json;
namespace PWA.Client.Shared
{
    [Authorize]
    [Route("/timerecordlistmonth")]
    public class TimeRecordListMonth: ComponentBase
    {
        #region Properties & Parameters

        [Inject]
        HttpClient Http { get; set; }

        [Inject]
        IStringLocalizer<Resource> Lang { get; set; }

        [Inject]
        NotificationService NotificationService { get; set; }

        [Inject]
        NavigationManager NavManager { get; set; }

        [Inject]
        IAuthorizationService AuthorizationService { get; set; }

        /// <summary>
        /// Both defaults are taken when the component is created and can be overridden by a parent;
        /// because only OnInitializedAsync and Refresh fetch data, a later change takes effect only
        /// after Refresh.
        /// </summary>
        [Parameter]
        public string monthRequest { get; set; } = DateTime.Now.Month.ToString();
        [Parameter]
        public string yearRequest { get; set; } = DateTime.Now.Year.ToString();

        [CascadingParameter]
        private Task<AuthenticationState>? authenticationStateTask { get; set; }


        /// <summary>
        /// Null until the first fetch completes; the render method treats null and an empty list
        /// alike.
        /// </summary>
        private List<TimeRecordListMonthDTO> timeRecordListMonth;
        #endregion


        #region Builder
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 text-center");
            // The table is emitted only once at least one day has been loaded, so a fetch
            // returning an empty list or JSON null leaves the page blank.
            if (timeRecordListMonth?.Any() == true)
            {
                builder.OpenElement(4, "table");
                builder.AddAttribute(5, "class", "table table-bordered table-striped");

                builder.OpenComponent<Virtualize<TimeRecordListMonthDTO>>(6);
                builder.AddAttribute(7, "Items", this.timeRecordListMonth);
                builder.AddAttribute(8, "ChildContent", (RenderFragment<TimeRecordListMonthDTO>)(item => rowBuilder => {
                    // DayNumber is compared with DayOfWeek's integer values (Sunday 0, Monday 1,
                    // Saturday 6), so a heading row precedes every Monday and also the first of
                    // the month, giving a partial first week its own heading.
                    if (item.DayNumber == (int)DayOfWeek.Monday || item.DateWorked.Day == 1)
                    {
                        rowBuilder.OpenElement(9, "tr");
                        rowBuilder.OpenElement(10, "td");
                        rowBuilder.AddAttribute(11, "colspan", "2");
                        rowBuilder.AddAttribute(12, "class", "text-left");
                        rowBuilder.OpenElement(13, "span");
                        rowBuilder.AddAttribute(14, "class", "font-weight-bold");
                        rowBuilder.AddContent(15, Lang["Week"]);
                        rowBuilder.AddContent(16, " ");
                        rowBuilder.AddContent(17, item.WeekNumber);
                        rowBuilder.CloseElement();
                        rowBuilder.CloseElement();
                        rowBuilder.CloseElement();
                    }

                    // Same date-plus-/1 form as the menu's Today link, but built from this row's
                    // date.
                    var salaryLink = "salary/" + item.DateWorked.Date.ToString("yyyy-MM-dd") + "/1";
                    var status = "";
                    var color = "bg-light";

                    // Two-digit day, then the names of the MonthNameAbbr and WeekDays members cast
                    // from the month number and DayOfWeek value; where no member matches, ToString
                    // prints the number.
                    var currentDay = item.DateWorked.ToString("dd") + ". " + ((MonthNameAbbr)item.DateWorked.Month).ToString() + " - " + ((WeekDays)item.DateWorked.DayOfWeek).ToString();

                    // Checked in order, first match wins: approved gives green, committed or
                    // standby week gives yellow, weekend without record gives light with weekend
                    // text, any other day without record gives red. A day with a record but no
                    // flag keeps empty status and bg-light; a Saturday with TimeRecordId 0 and no
                    // flags gets the weekend text.
                    if (item.IsApproved) { status = Lang["ApprovedByManager"]; color = "bg-success"; }
                    else if (item.IsCommitted || (item.IsStandbyWeek && !item.IsApproved)) { status = Lang["DeliveredTimesheetAwaitingApproval"]; color = "bg-warning"; }
                    else if ((item.DayNumber == (int)DayOfWeek.Saturday || item.DayNumber == (int)DayOfWeek.Sunday) & item.TimeRecordId == 0)
                    { status = Lang["NotDeliveredTimesheetWeekend"]; color = "bg-light"; }
                    else if (item.TimeRecordId == 0)
                    { status = Lang["NotDeliveredTimesheet"]; color = "bg-danger"; }

                    rowBuilder.OpenElement(18, "tr");
                    rowBuilder.AddAttribute(19, "class", color);
                    rowBuilder.OpenElement(20, "td");
                    rowBuilder.AddAttribute(21, "class", "text-left"); 
                    // A day is clickable only when TimeRecordId is positive; the status cell
                    // applies the same test, so a day without a record has no link at all.
                    if (item.TimeRecordId > 0)
                    {
                        rowBuilder.OpenComponent<NavLink>(22);
                        rowBuilder.AddAttribute(23, "class", "nav-link");
                        rowBuilder.AddAttribute(24, "href", salaryLink);
                        rowBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(linkBuilder =>
                        {
                            linkBuilder.AddMarkupContent(26, "<span aria-hidden=\"true\"></span> ");
                            linkBuilder.AddContent(27, currentDay);
                        }
                        ));
                        rowBuilder.CloseComponent();
                    }
                    else
                    {
                        rowBuilder.OpenElement(28, "div");
                        rowBuilder.AddAttribute(29, "class", "nav-link");
                        rowBuilder.AddContent(30, currentDay);
                        rowBuilder.CloseElement();
                    }
                    rowBuilder.CloseElement();
                    rowBuilder.AddMarkupContent(31, "\r\n                            ");
                    rowBuilder.OpenElement(32, "td");
                    rowBuilder.AddAttribute(33, "class", "text-left"); 
                    if (item.TimeRecordId > 0)
                    {
                        rowBuilder.OpenComponent<NavLink>(34);
                        rowBuilder.AddAttribute(35, "class", "nav-link");
                        rowBuilder.AddAttribute(36, "href", salaryLink);
                        rowBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(linkBuilder =>
                        {
                            linkBuilder.AddMarkupContent(38, "<span aria-hidden=\"true\"></span> ");
                            linkBuilder.AddContent(39, status);
                        }
                        ));
                        rowBuilder.CloseComponent();
                    }
                    else
                    {
                        rowBuilder.OpenElement(40, "div");
                        rowBuilder.AddAttribute(41, "class", "nav-link");
                        rowBuilder.OpenElement(42, "span");
                        rowBuilder.AddAttribute(43, "aria-hidden", "true");
                        rowBuilder.AddContent(44, status);
                        rowBuilder.CloseElement();
                        rowBuilder.CloseElement();
                    }
                    rowBuilder.CloseElement();
                    rowBuilder.CloseElement();
                }));
                // Rows Virtualize has not yet rendered are filled with a single cell holding a
                // spinner.
                builder.AddAttribute(45, "Placeholder", (RenderFragment<PlaceholderContext>)(placeholder => rowBuilder => {
                    rowBuilder.OpenElement(46, "tr");
                    rowBuilder.OpenElement(47, "td");
                    rowBuilder.OpenComponent<SpinKitFoldingCube>(48);
                    rowBuilder.CloseComponent();
                    rowBuilder.CloseElement();
                    rowBuilder.CloseElement();
                }));
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion



        #region Methods
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        /// <summary>
        /// Lets a holder of a component reference reload with the current yearRequest and
        /// monthRequest.
        /// </summary>
        public async Task Refresh()
        {
            await LoadData();
        }

        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, so the old list is kept and the
        /// exception reaches the caller; year and month are appended to the query string unchanged.
        /// </summary>
        private async Task LoadData()
        {
            timeRecordListMonth = await Http.GetFromJsonAsync<List<TimeRecordListMonthDTO>>(
                "api/TimeRecordListMonth/GetAsync?year=" + yearRequest + "&month=" + monthRequest);
            // Needed when Refresh is called from outside this component, since nothing else would
            // make it render the new list.
            StateHasChanged();
        }
        #endregion
    }
}
