/*
 * Edits the dirt surcharge time of one time record, given by its route id, inside a dialog. The
 * record is fetched on initialization, and the time input is parsed into it. A valid submit posts
 * the form model back and closes the dialog with "UPDATED" on success. On failure it shows the
 * server's field messages in red instead.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared.ResourceFiles;
using PWA.Shared;
using Radzen;
using Microsoft.AspNetCore.Components.Web;

namespace PWA.Client.Shared
{
    [Authorize]
    [Route("/dirtsurcharge/{TimeRecordId:int}")]
    public partial class DirtSurcharge
    {
        [Inject] private HttpClient Http { get; set; }
        [Inject] private DialogService dialogService { get; set; }
        [Inject] IStringLocalizer<Resource> Lang { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private IAuthorizationService AuthorizationService { get; set; }

        /// <summary>
        /// Hidden until a submit fails; it is then set to a red colour so the message shows.
        /// </summary>
        private string messageStyles = "visibility:hidden";
        private bool disabled = false;
        private string? message;

        [Parameter]
        public int TimeRecordId { get; set; }
        private RecordTimeDTO recordTimeDTO = new RecordTimeDTO();

        protected override async Task OnInitializedAsync()
        {
            recordTimeDTO = await Http.GetFromJsonAsync<RecordTimeDTO>($"/api/RecordTime/GetAsync?timeRecordId={TimeRecordId.ToString()}");
        }

        private async Task HandleValidSubmitAddDirtSurchargeDetails(EditContext editContext)
        {
            try
            {

                var newModel = (RecordTimeDTO)editContext.Model;
                // The time span is also sent as a string, for example "01:30:00" for one and a
                // half hours.
                newModel.DirtSurchargeTimeString = newModel.DirtSurchargeTime.ToString();
                newModel.CurrentPage = "popup";
                newModel.FormId = "frmDirtSurcharge";
                editContext.Validate();

                var response = await Http.PostAsJsonAsync("/api/RecordTime/PostAddDirtSurchargeDetailsAsync", newModel);

                if (response.IsSuccessStatusCode)
                {
                    // The code that opened the dialog receives "UPDATED" as its result.
                    dialogService.Close("UPDATED");
                }

                var errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                if (!response.IsSuccessStatusCode)
                {
                    messageStyles = "color:red";
                    // Every message of every field is joined with spaces:
                    // {"Time":["a","b"],"Date":["c"]} gives "a b c".
                    message = string.Join(" ", errors.SelectMany(field => field.Value));
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                // Lets the authentication library navigate to sign-in so that a token can be
                // obtained.
                exception.Redirect();
            }
            catch (Exception ex)
            {
                // Any other failure disables the form and shows the localized error text followed
                // by the exception.
                disabled = true; messageStyles = "color:red";
                this.message = Lang["ErrorProcessingForm"] + ex;
            }
        }
        private void SetTimeRecordDetailsTime(string value) 
        {
            // Text that does not parse as a time span is ignored and the previous value stays;
            // "1:30" becomes one hour thirty minutes.
            if (TimeSpan.TryParse(value, out var newDirtSurchargeTime))
            {
                recordTimeDTO.DirtSurchargeTime = newDirtSurchargeTime; 
            }
        }
    }
}
