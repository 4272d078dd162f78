/*
 * Shows one month of time records, chosen by the year and month route values. It loads that
 * month's summary from the server and drives a child time-record list. Initialization fills in any
 * missing route values and then loads the summary. The previous and next handlers take the
 * neighbouring month and year from the loaded summary, reload it, re-render and then ask the list
 * to refresh. The month and year strings are the shared state that each load reads.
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
using PWA.Client.Shared.ResourceFiles;

namespace PWA.Client.Pages
{
    [Authorize]
    [Route("/timerecordmonth")]
    [Route("/timerecordmonth/{year}/{month}")]
    public partial class TimeRecordMonth
    {
        private TimeRecordMonthDTO timeRecordMonth = new TimeRecordMonthDTO();
        private TimeRecordListMonth timeRecordListMonth;

        [CascadingParameter]
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        [Inject] private HttpClient Http { get; set; }
        [Inject] IStringLocalizer<Resource> Lang { get; set; }
        [Inject] private NotificationService NotificationService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }

        [Inject] private IAuthorizationService AuthorizationService { get; set; }

        private TimeRecordMonthDTO timeRecordMonthDTO = new TimeRecordMonthDTO();

        [Parameter]
        public string month { get; set; } = DateTime.Now.Month.ToString();

        [Parameter]
        public string year { get; set; } = DateTime.Now.Year.ToString();

        private async Task NavigatePrev()
        {
            // The target month comes from the summary the server last returned, so the client does
            // no month arithmetic and moving into another year depends on the values the server
            // sends.
            month = timeRecordMonthDTO.MonthPrev.ToString();
            year = timeRecordMonthDTO.YearPrev.ToString();

            await LoadData();
            // Re-render with the new summary before the child list is told to refresh.
            StateHasChanged();
            await RefreshTimeRecordListMonth();
        }

        private async Task NavigateNext()
        {
            month = timeRecordMonthDTO.MonthNext.ToString();
            year = timeRecordMonthDTO.YearNext.ToString();

            await LoadData();
            StateHasChanged();
            await RefreshTimeRecordListMonth();
        }

        protected override async Task OnInitializedAsync()
        {
            // The route without a year and month leaves them null: that is the current month
            year ??= DateTime.Now.Year.ToString();
            month ??= DateTime.Now.Month.ToString();
            await LoadData();
        }

        /// <summary>
        /// Public so that code holding a reference to this page can reload the summary; it does not
        /// refresh the child list.
        /// </summary>
        public async Task Refresh()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            // Year and month go into the query as the raw strings held in the parameters, and the
            // response replaces the whole summary object.
            timeRecordMonthDTO = await Http.GetFromJsonAsync<TimeRecordMonthDTO>($"api/TimeRecordMonth/GetAsync?year={year}&month={month}");
            StateHasChanged();
        }

        private async Task RefreshTimeRecordListMonth()
        {
            await timeRecordListMonth.Refresh();

        }
    }
}
