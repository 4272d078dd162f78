/*
 * Fetches employees from the Employees API when the page initializes and renders each name in its
 * own div under a heading, showing a placeholder until the list arrives.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using PWA.Shared;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace PWA.Client.Pages
{
    [Authorize]
    [Route("/employee")]

    public class Employee : ComponentBase
    {
        [Inject]
        private HttpClient? Http { get; set; }

        [CascadingParameter]
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        private EmployeeDTO employeeDTO = new EmployeeDTO();
        private List<EmployeeDTO>? employees;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Employee</h3>");
            // employees stays null until the GET completes, so the first render, which Blazor runs
            // before async initialization finishes, shows the placeholder. An empty list shows
            // only the heading.
            if (employees == null)
            {
                builder.AddMarkupContent(1, "<p><em>No records yet</em></p>");
                return;
            }
            foreach (var employee in employees)
            {
                builder.OpenElement(2, "div");
                builder.AddContent(3, employee.Name);
                builder.CloseElement();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // The relative URL is resolved against the injected HttpClient's base address. A JSON
            // null body leaves employees null, so the placeholder stays.
            employees = await Http.GetFromJsonAsync<List<EmployeeDTO>>($"api/Employees/GetEmployeesAsync");
        }
    }

}
