using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared.ResourceFiles;
using Radzen;
using Radzen.Blazor;

namespace PWA.Client.Shared
{
    public class SalaryMenu: ComponentBase
    {

        #region Injections
        [Inject]
        HttpClient Http { get; set; }

        [Inject]
        IStringLocalizer<Resource> Lang { get; set; }

        #endregion

        #region Builder
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {

            // Gehaltsliste ------------------------------
            var salaryLinkUnapproved = "salary/" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "/2";
            var salaryLinkApproved = "salary/" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "/3";


            // Time Tracking Current Day
            var currentMonthStr = DateTime.Now.Month.ToString();
            var currentYearStr = DateTime.Now.Year.ToString();
            var salaryLinkToday = "salary/" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "/1";


            var timeRecordMonthLink = "timerecordmonth/" + currentYearStr + "/" + currentMonthStr;


            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "col-12 text-center m-3");
            __builder.AddAttribute(2, "b-im02md8jvm");
            __builder.OpenComponent<AuthorizeView>(3);
            __builder.AddAttribute(4, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<AuthenticationState>)((AuthenticationState context) => (__builder2) =>
            {
                __builder2.OpenElement(5, "nav");
                __builder2.AddAttribute(6, "class", "nav nav-pills nav-fill justify-content-center");
                __builder2.AddAttribute(7, "b-im02md8jvm");
                __builder2.OpenComponent<NavLink>(8);
                __builder2.AddAttribute(9, "class", "btn btn-primary mr-2");
                __builder2.AddAttribute(10, "href", salaryLinkToday);
                __builder2.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddMarkupContent(12, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    __builder3.AddContent(13, Lang["Today"]);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(14, "\r\n                ");
                __builder2.OpenComponent<NavLink>(15);
                __builder2.AddAttribute(16, "class", "btn btn-primary mr-2");
                __builder2.AddAttribute(17, "href", timeRecordMonthLink);
                __builder2.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddMarkupContent(19, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    __builder3.AddContent(20, Lang["MonthlyOverview"]);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(21, "\r\n                ");
                __builder2.OpenComponent<NavLink>(22);
                __builder2.AddAttribute(23, "class", "btn btn-primary mr-2");
                __builder2.AddAttribute(24, "href", salaryLinkUnapproved);
                __builder2.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddMarkupContent(26, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    __builder3.AddContent(27, Lang["BtnDeliveredAwaitingApproval"]);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(28, "\r\n                ");
                __builder2.OpenComponent<NavLink>(29);
                __builder2.AddAttribute(30, "class", "btn btn-primary mr-2");
                __builder2.AddAttribute(31, "href", salaryLinkApproved);
                __builder2.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddMarkupContent(33, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    __builder3.AddContent(34, Lang["BtnApprovedReadyForPayout"]);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(35, "\r\n                ");
                __builder2.OpenComponent<NavLink>(36);
                __builder2.AddAttribute(37, "class", "btn btn-primary");
                __builder2.AddAttribute(38, "href", "tosalary");
                __builder2.AddAttribute(39, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddMarkupContent(40, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    __builder3.AddContent(41, Lang["BtnOverviewPayroll"]);
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        #endregion

        #region Methods

        #endregion
    }
}
