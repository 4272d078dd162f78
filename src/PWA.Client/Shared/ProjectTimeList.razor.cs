/*
 * Shows a list of project task times and lets the user change four dates on an entry: start, start
 * at the first customer, end at the last customer, and completion. LoadData fetches the whole list
 * and re-renders. It runs on initialization, through the public Refresh, and after each successful
 * save. Each submit handler posts the form's model to its own endpoint. On success it reloads the
 * list and shows a two-second localized success notification. A failed status shows nothing, and a
 * missing access token redirects to sign-in.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using PWA.Shared;
using System.Net.Http.Json;
using PWA.Client.Shared.ResourceFiles;
using Microsoft.Extensions.Localization;
using Radzen;

namespace PWA.Client.Shared
{

    [Route("/projecttimelist")]
    [Authorize]
    public partial class ProjectTimeList
    {
        [CascadingParameter]
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private IStringLocalizer<Resource> Lang { get; set; }

        [Inject]
        private NotificationService NotificationService { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }

        private string formId = string.Empty;
        /// <summary>
        /// Stays null until the first LoadData completes, so anything rendering it must allow for
        /// null.
        /// </summary>
        private List<ProjectTaskTimeDTO> projectTaskTimeList;

        private ProjectTaskTimeDTO projectTaskTimeDTO = new ProjectTaskTimeDTO();

        /// <summary>
        /// On initialized
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        /// <summary>
        /// Public so code holding a reference to this component can reload the list from outside
        /// its own events.
        /// </summary>
        public async Task Refresh()
        {
            await LoadData();
        }

        /// <summary>
        /// Load data
        /// </summary>
        /// <returns></returns>
        async Task LoadData()
        {
            // Replaces the whole list on each call; entries are not merged. A failed request
            // throws out of this method to the caller.
            projectTaskTimeList = await Http.GetFromJsonAsync<List<ProjectTaskTimeDTO>>($"api/TaskTimeRecordList/GetAsync");

            // Needed when LoadData runs from Refresh outside the component's own event cycle,
            // where no automatic re-render follows.
            StateHasChanged();
        }

        /// <summary>
        ///  On submit date started
        /// </summary>
        /// <param name="editContext"></param>
        /// <returns></returns>
        async Task HandleValidSubmitDateStart(EditContext editContext)
        {
            try
            {
                ProjectTaskTimeDTO projectTaskTimeDTO = (ProjectTaskTimeDTO)editContext.Model;
                // Only this handler also sends the date as text; the other three post the model as
                // it is.
                projectTaskTimeDTO.DateStartedString = projectTaskTimeDTO.DateStarted.ToString();

                var response = await Http.PostAsJsonAsync($"/api/TimeRecordList/PostDateStartAsync", projectTaskTimeDTO);
                // Non-success responses are ignored with no message and no reload, so the form
                // keeps the user's values.
                if (response.IsSuccessStatusCode)
                {                 
                    await LoadData();
                    StateHasChanged();

                    // Duration is in milliseconds, so the notification closes after two seconds.
                    NotificationMessage message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["StartHomeChanged"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                    
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                // Only token errors are caught; any other exception, such as a failed reload,
                // propagates out of the handler.
                exception.Redirect();
            }
        }

        /// <summary>
        ///  On submit date started first customer
        /// </summary>
        /// <param name="editContext"></param>
        /// <returns></returns>
        async Task HandleValidSubmitDateStartFirstCustomer(EditContext editContext)
        {
            try
            {
                ProjectTaskTimeDTO projectTaskTimeDTO = (ProjectTaskTimeDTO)editContext.Model;

                // Uses the same flow as the date-start handler but without setting a string copy
                // of the date.
                var response = await Http.PostAsJsonAsync($"/api/TimeRecordList/PostDateStartFirstCustomerAsync", projectTaskTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    // Reloads so the list shows the values as the server now holds them rather
                    // than the form's copy.
                    await LoadData();
                    StateHasChanged();

                    NotificationMessage message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["StartAssignmentChanged"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
        }

        /// <summary>
        ///  On submit date end last customer
        /// </summary>
        /// <param name="editContext"></param>
        /// <returns></returns>
        async Task HandleValidSubmitDateEndLastCustomer(EditContext editContext)
        {
            try
            {
                ProjectTaskTimeDTO projectTaskTimeDTO = (ProjectTaskTimeDTO)editContext.Model;

                // Differs from the other handlers only in its endpoint and notification text.
                var response = await Http.PostAsJsonAsync($"/api/TimeRecordList/PostDateEndLastCustomerAsync", projectTaskTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    // Reloading replaces every entry object, so forms bound to old entries see
                    // fresh models on the next render.
                    await LoadData();
                    StateHasChanged();

                    NotificationMessage message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["EndAssignmentChanged"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
        }

        /// <summary>
        /// On submit date completed
        /// </summary>
        /// <param name="editContext"></param>
        /// <returns></returns>
        async Task HandleValidSubmitDateCompleted(EditContext editContext)
        {
            try
            {
                ProjectTaskTimeDTO projectTaskTimeDTO = (ProjectTaskTimeDTO)editContext.Model;

                // Posts the completion date; a non-success status leaves the list untouched and
                // shows no feedback.
                var response = await Http.PostAsJsonAsync($"/api/TimeRecordList/PostDateCompletedAsync", projectTaskTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();

                    NotificationMessage message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["EndHomeChanged"],
                        Duration = 2000
                    };
                    // Shown only after both the post and the reload have succeeded.
                    NotificationService.Notify(message);
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
        }
    }
}
