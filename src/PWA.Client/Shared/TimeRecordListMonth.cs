using Faso.Blazor.SpinKit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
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

        [Parameter]
        public string monthRequest { get; set; } = DateTime.Now.Month.ToString();
        [Parameter]
        public string yearRequest { get; set; } = DateTime.Now.Year.ToString();

        [CascadingParameter]
        private Task<AuthenticationState>? authenticationStateTask { get; set; }


        private List<TimeRecordListMonthDTO> timeRecordListMonth;
        #endregion


        #region Builder
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container");

            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "col-12 text-center");
            if (timeRecordListMonth?.Any() == true)
            {
                __builder.OpenElement(4, "table");
                __builder.AddAttribute(5, "class", "table table-bordered table-striped");

                __builder.OpenComponent<Virtualize<PWA.Shared.TimeRecordListMonthDTO>>(6);
                __builder.AddAttribute(7, "Items", this.timeRecordListMonth);
                __builder.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<PWA.Shared.TimeRecordListMonthDTO>)((PWA.Shared.TimeRecordListMonthDTO item) => (__builder2) => {
                    if (item.DayNumber == 1 || item.DateWorked.Day == 1)
                    {
                        __builder2.OpenElement(9, "tr");
                        __builder2.OpenElement(10, "td");
                        __builder2.AddAttribute(11, "colspan", "2");
                        __builder2.AddAttribute(12, "class", "text-left");
                        __builder2.OpenElement(13, "span");
                        __builder2.AddAttribute(14, "class", "font-weight-bold");
                        __builder2.AddContent(15, Lang["Week"]);
                        __builder2.AddContent(16, " ");
                        __builder2.AddContent(17, item.WeekNumber);
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }

                    var salaryLink = "salary/" + item.DateWorked.Date.ToString("yyyy-MM-dd") + "/1";
                    var status = "";
                    var color = "bg-light";

                    var currentDay = item.DateWorked.ToString("dd") + ". " + ((MonthNameAbbr)item.DateWorked.Month).ToString() + " - " + ((WeekDays)item.DateWorked.DayOfWeek).ToString();

                    if (item.IsApproved) { status = Lang["ApprovedByManager"]; color = "bg-success"; }
                    else if (item.IsCommitted || (item.IsStandbyWeek && !item.IsApproved)) { status = Lang["DeliveredTimesheetAwaitingApproval"]; color = "bg-warning"; }
                    else if ((item.DayNumber == 6 || item.DayNumber == 0) & item.TimeRecordId == 0)
                    { status = Lang["NotDeliveredTimesheetWeekend"]; color = "bg-light"; }
                    else if (item.TimeRecordId == 0)
                    { status = Lang["NotDeliveredTimesheet"]; color = "bg-danger"; }

                    __builder2.OpenElement(18, "tr");
                    __builder2.AddAttribute(19, "class", color);
                    __builder2.OpenElement(20, "td");
                    __builder2.AddAttribute(21, "class", "text-left"); 
                    if (item.TimeRecordId > 0)
                    {
                        __builder2.OpenComponent<NavLink>(22);
                        __builder2.AddAttribute(23, "class", "nav-link");
                        __builder2.AddAttribute(24, "href", salaryLink);
                        __builder2.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.AddMarkupContent(26, "<span aria-hidden=\"true\"></span> ");
                            __builder3.AddContent(27, currentDay);
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                    else
                    {
                        __builder2.OpenElement(28, "div");
                        __builder2.AddAttribute(29, "class", "nav-link");
                        __builder2.AddContent(30, currentDay);
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(31, "\r\n                            ");
                    __builder2.OpenElement(32, "td");
                    __builder2.AddAttribute(33, "class", "text-left"); 
                    if (item.TimeRecordId > 0)
                    {
                        __builder2.OpenComponent<NavLink>(34);
                        __builder2.AddAttribute(35, "class", "nav-link");
                        __builder2.AddAttribute(36, "href", salaryLink);
                        __builder2.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.AddMarkupContent(38, "<span aria-hidden=\"true\"></span> ");
                            __builder3.AddContent(39, status);
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                    else
                    {
                        __builder2.OpenElement(40, "div");
                        __builder2.AddAttribute(41, "class", "nav-link");
                        __builder2.OpenElement(42, "span");
                        __builder2.AddAttribute(43, "aria-hidden", "true");
                        __builder2.AddContent(44, status);
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }));
                __builder.AddAttribute(45, "Placeholder", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Web.Virtualization.PlaceholderContext>) ((Microsoft.AspNetCore.Components.Web.Virtualization.PlaceholderContext item) => (__builder2) => {
                    __builder2.OpenElement(46, "tr");
                    __builder2.OpenElement(47, "td");
                    __builder2.OpenComponent<SpinKitFoldingCube>(48);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();

                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
        #endregion
        }



        #region Methods
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        public async Task Refresh()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            timeRecordListMonth = await Http.GetFromJsonAsync<List<TimeRecordListMonthDTO>>(
                "api/TimeRecordListMonth/GetAsync?year=" + yearRequest + "&month=" + monthRequest);
            StateHasChanged();
        }
        #endregion
    }
}
