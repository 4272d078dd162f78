/*
 * Shows the details of one salary report, chosen by route id, and keeps a child salary summary
 * component in step with it. Every load fetches the details for the current id, re-renders, then
 * asks the summary component to refresh, so the child always reloads after the parent's data has
 * arrived.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using PWA.Shared;
using Radzen;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using PWA.Client.Shared;

namespace PWA.Client.Pages
{
    [Authorize]
    [Route("/tosalarydetails")]
    [Route("/tosalarydetails/{salaryReportId}")]
    public partial class ToSalaryDetails
    {
        [CascadingParameter]
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        [Inject] private HttpClient Http { get; set; }
        [Inject] private NotificationService NotificationService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }

        [Inject] private IAuthorizationService AuthorizationService { get; set; }

        [Parameter]
        public string salaryReportId { get; set; } = "0";
        private string date { get; set; } = DateTime.Now.ToString();

        private ToSalaryDetailsDTO toSalaryDetailsDTO = new ToSalaryDetailsDTO();
        private SallarySummary sallarySummary;

        protected override async Task OnInitializedAsync()
        {
            // The route without an id leaves it null: that is the newest report, id 0
            salaryReportId ??= "0";
            await LoadData();
        }

        public async Task Refresh()
        {
            // Goes through the same load, so the summary component is refreshed as well.
            await LoadData();
        }

        private async Task LoadData()
        {
            // The id is sent as the raw route string, for example "0" when the route has none.
            toSalaryDetailsDTO = await Http.GetFromJsonAsync<ToSalaryDetailsDTO>($"api/ToSalaryDetails/GetAsync?salaryReportId={salaryReportId}");
            StateHasChanged();
            await RefreshSallarySummary();
        }

        private async Task RefreshSallarySummary()
        {
            await sallarySummary.Refresh();
        }
    }
}
