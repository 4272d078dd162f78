/*
 * A routed Blazor page, open only to authorized users, that shows a salary menu and a summary
 * component for one date, report type and report id. Each time parameters are set it settles on a
 * date, loads that day's SalaryDTO from the API and then asks the summary child to refresh. The
 * child is reached through a reference captured while rendering.
 */
using Microsoft.AspNetCore.Authorization;
using PWA.Client.Shared;
using PWA.Shared;
using Radzen;
using Microsoft.AspNetCore.Components.Authorization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http.Json;

namespace PWA.Client.Pages
{
	[Authorize]
	[Route("/salary")]
	[Route("/salary/{date}/{salaryReportType}")]
	public class Salary : ComponentBase
	{
		[Inject] private System.Net.Http.HttpClient Http { get; set; }
		[Inject] private NotificationService NotificationService { get; set; }
		[Inject] private NavigationManager NavManager { get; set; }
		[Inject] private IAuthorizationService AuthorizationService { get; set; }

		/// <summary>
		/// The "/salary" route gives no date, so this culture-formatted default stays in place.
		/// </summary>
		[Parameter] public string date { get; set; } = DateTime.Now.ToString();
		[Parameter] public string salaryReportType { get; set; } = "0";
		[Parameter] public string salaryReportId { get; set; } = "0";

		// This property will store the long date format
		public string longDate { get; set; } = string.Empty;

        private SalaryDTO salaryDTO = new SalaryDTO();
        private SallarySummary sallarySummary;
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenComponent<SalaryMenu>(4);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(5, "\r\n    ");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "text-center col-12 mt-4");
            builder.OpenComponent<SallarySummary>(10);
            builder.AddAttribute(11, "dateRequest", date);
            // A non-numeric type segment makes int.Parse throw during rendering; a last URL
            // segment of "1" passes type 1.
            builder.AddAttribute(12, "salaryReportType", int.Parse(salaryReportType));
            // No route template fills salaryReportId, so it passes 0 unless a parent sets the
            // parameter.
            builder.AddAttribute(13, "salaryReportId", int.Parse(salaryReportId));
            // Stores the child instance once it renders so RefreshSallarySummary can call into it.
            builder.AddComponentReferenceCapture(14, component => sallarySummary = (SallarySummary)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            // The route without a type leaves it null: that is the day's summary, type 0
            salaryReportType ??= "0";
            // If the date is empty or invalid, set to DateTime.Now
            if (string.IsNullOrEmpty(date) || date == DateTime.MinValue.ToString("yyyy-MM-dd"))
            {
                // Prefers the date of the previously loaded DTO, so parameters arriving without a
                // date keep the last loaded day instead of jumping to today.
                if (salaryDTO.DateRequest > DateTime.MinValue)
                {
                    date = salaryDTO.DateRequest.ToString("yyyy-MM-dd");
                    longDate = salaryDTO.DateRequest.ToString("dddd, dd MMMM yyyy");

                }
                else if (string.IsNullOrEmpty(date) || date == DateTime.MinValue.ToString("yyyy-MM-dd"))
                {
                    date = DateTime.Now.ToString("yyyy-MM-dd");   // Initialize the date field with today's date
                    longDate = DateTime.Now.ToString("dddd, dd MMMM yyyy"); 
                }
            }
            // The response replaces salaryDTO, which the next empty-date pass reads as its
            // fallback.
            salaryDTO = await Http.GetFromJsonAsync<SalaryDTO>("api/Salary/GetAsync?date=" + date);
            await RefreshSallarySummary();
        }
        /// <summary>
        /// Runs after each fetch, so the summary reloads once for each parameter change.
        /// </summary>
        private async Task RefreshSallarySummary()
        {
            await sallarySummary.Refresh();
        }
    }
}
