using Microsoft.AspNetCore.Components;
using PWA.Shared;
using System.Net.Http.Json;

namespace PWA.Client.Shared
{
    /// <summary>
    /// The salary items, with their totals, of the records that salaryReportType selects for dateRequest
    /// (1 today, 2 delivered awaiting approval, 3 approved ready for payout, 4 standby, 5 emergency,
    /// 6 daily registration, 7 the payroll report salaryReportId).
    /// </summary>
    public partial class SallarySummary
    {
        [Inject] private HttpClient Http { get; set; }

        [Parameter] public string dateRequest { get; set; }
        [Parameter] public int salaryReportType { get; set; }
        [Parameter] public int salaryReportId { get; set; }

        private List<SallarySummaryDTO> salaryItems;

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
            salaryItems = await Http.GetFromJsonAsync<List<SallarySummaryDTO>>(
                $"api/SallarySummary/GetAsync?date={dateRequest}&salaryReportType={salaryReportType}&salaryReportId={salaryReportId}");
            StateHasChanged();
        }
    }
}
