/*
 * Renders a centered row of five navigation buttons for the salary and time tracking pages, shown
 * only to an authorized user. The render method first builds the link targets from the current
 * local date, month and year. It then emits a div wrapping an AuthorizeView whose Authorized
 * fragment holds a nav bar of NavLink components. Each label comes from the injected string
 * localizer. No state is kept, so every render rebuilds the links for the day of that render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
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
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {

            // Gehaltsliste ------------------------------
            var salaryLinkUnapproved = "salary/" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "/2";
            var salaryLinkApproved = "salary/" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "/3";


            // Time Tracking Current Day
            var currentMonthStr = DateTime.Now.Month.ToString();
            var currentYearStr = DateTime.Now.Year.ToString();
            var salaryLinkToday = "salary/" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "/1";


            var timeRecordMonthLink = "timerecordmonth/" + currentYearStr + "/" + currentMonthStr;


            // Sequence numbers are hard-coded constants, one per call site, so Blazor's diffing
            // can match frames between renders; new calls need their own fixed numbers, never
            // values computed at run time.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-12 text-center m-3");
            builder.AddAttribute(2, "b-im02md8jvm");
            // Only the Authorized fragment is supplied, so for a user who is not authorized the
            // outer div renders empty.
            builder.OpenComponent<AuthorizeView>(3);
            builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(context => navBuilder =>
            {
                navBuilder.OpenElement(5, "nav");
                navBuilder.AddAttribute(6, "class", "nav nav-pills nav-fill justify-content-center");
                navBuilder.AddAttribute(7, "b-im02md8jvm");
                // Every button follows the same steps: open a NavLink, set class and href, pass a
                // ChildContent fragment with an empty aria-hidden span and the localized label,
                // then close the component.
                navBuilder.OpenComponent<NavLink>(8);
                navBuilder.AddAttribute(9, "class", "btn btn-primary mr-2");
                navBuilder.AddAttribute(10, "href", salaryLinkToday);
                navBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.AddMarkupContent(12, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    linkBuilder.AddContent(13, Lang["Today"]);
                }
                ));
                navBuilder.CloseComponent();
                // Whitespace markup between the inline buttons keeps the small gap the browser
                // shows between them.
                navBuilder.AddMarkupContent(14, "\r\n                ");
                navBuilder.OpenComponent<NavLink>(15);
                navBuilder.AddAttribute(16, "class", "btn btn-primary mr-2");
                navBuilder.AddAttribute(17, "href", timeRecordMonthLink);
                navBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.AddMarkupContent(19, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    linkBuilder.AddContent(20, Lang["MonthlyOverview"]);
                }
                ));
                navBuilder.CloseComponent();
                navBuilder.AddMarkupContent(21, "\r\n                ");
                navBuilder.OpenComponent<NavLink>(22);
                navBuilder.AddAttribute(23, "class", "btn btn-primary mr-2");
                navBuilder.AddAttribute(24, "href", salaryLinkUnapproved);
                navBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.AddMarkupContent(26, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    linkBuilder.AddContent(27, Lang["BtnDeliveredAwaitingApproval"]);
                }
                ));
                navBuilder.CloseComponent();
                navBuilder.AddMarkupContent(28, "\r\n                ");
                navBuilder.OpenComponent<NavLink>(29);
                navBuilder.AddAttribute(30, "class", "btn btn-primary mr-2");
                navBuilder.AddAttribute(31, "href", salaryLinkApproved);
                navBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.AddMarkupContent(33, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    linkBuilder.AddContent(34, Lang["BtnApprovedReadyForPayout"]);
                }
                ));
                navBuilder.CloseComponent();
                navBuilder.AddMarkupContent(35, "\r\n                ");
                navBuilder.OpenComponent<NavLink>(36);
                // Unlike the other four links, tosalary carries no date; this last button also
                // omits mr-2 because no button follows it.
                navBuilder.AddAttribute(37, "class", "btn btn-primary");
                navBuilder.AddAttribute(38, "href", "tosalary");
                navBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.AddMarkupContent(40, "<span aria-hidden=\"true\" b-im02md8jvm></span> ");
                    linkBuilder.AddContent(41, Lang["BtnOverviewPayroll"]);
                }
                ));
                navBuilder.CloseComponent();
                navBuilder.CloseElement();
            }
            ));
            builder.CloseComponent();
            builder.CloseElement();
        }
        #endregion

        #region Methods

        #endregion
    }
}
