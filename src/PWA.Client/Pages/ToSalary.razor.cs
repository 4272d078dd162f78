using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared.ResourceFiles;
using PWA.Shared;
using System.Net.Http.Json;

namespace PWA.Client.Pages
{
    /// <summary>
    /// The payroll overview that SalaryMenu links to: the payroll reports, each linking to its details.
    /// </summary>
    [Authorize]
    [Route("/tosalary")]
    public partial class ToSalary
    {
        [Inject] private HttpClient Http { get; set; }
        [Inject] IStringLocalizer<Resource> Lang { get; set; }

        private List<ToSalaryDetailsDTO> salaryReports;

        protected override async Task OnInitializedAsync()
        {
            salaryReports = await Http.GetFromJsonAsync<List<ToSalaryDetailsDTO>>("api/ToSalary/GetAsync");
        }
    }
}
