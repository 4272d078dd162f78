/*
 * Loads one time record by the route's record id and lets the user set its overnight time, then
 * posts it back. OnInitializedAsync fills the record field from the API, and
 * SetTimeRecordDetailsTime writes a parsed time span into that field. The submit handler sends the
 * form's model instead. On success it closes the surrounding Radzen dialog with "UPDATED"; on
 * failure it shows the server's error messages through message and messageStyles.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using PWA.Shared;
using System.Net.Http.Json;
using PWA.Client.Shared.ResourceFiles;
using Microsoft.Extensions.Localization;
using Radzen;
using Microsoft.JSInterop;
using Timer = System.Timers.Timer;

namespace PWA.Client.Shared
{
    [Route("/overnight/{TimeRecordId:int}")]
    [Authorize]
    public partial class Overnight
    {
        [Parameter]
        public int TimeRecordId { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private DialogService dialogService { get; set; }

        [Inject]
        private IStringLocalizer<Resource> Lang { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }

        /// <summary>
        /// Inline style for the message element; it stays hidden until a failed submit or an
        /// exception sets it to red text.
        /// </summary>
        string messageStyles = "visibility:hidden";
        /// <summary>
        /// Set only when the submit throws an exception other than a token error; nothing here
        /// clears it again.
        /// </summary>
        bool disabled;
        private string message;
        private RecordTimeDTO recordTimeDTO = new RecordTimeDTO();

        /// <summary>
        /// On Initialized
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // Replaces the empty placeholder record when the request completes; until then the
            // form binds to the default-constructed one.
            recordTimeDTO = await Http.GetFromJsonAsync<RecordTimeDTO>($"/api/RecordTime/GetAsync?timeRecordId=" + TimeRecordId);
        }

        /// <summary>
        /// Valid submit - Submit add  overnight details
        /// </summary>
        /// <param name="editContext"></param>
        /// <returns></returns>
        async Task HandleValidSubmitAddOvernightDetails(EditContext editContext)
        {
            try
            {
                // This local shadows the field and is whatever object the form was bound to.
                RecordTimeDTO recordTimeDTO = (RecordTimeDTO)editContext.Model;
                // Also sends the time as text, so 8 h 30 min becomes "08:30:00".
                recordTimeDTO.OvernightTimeString = recordTimeDTO.OvernightTime.ToString();
                recordTimeDTO.CurrentPage = "popup";
                recordTimeDTO.FormId = "frmOvernatting";
                editContext.Validate();
                var response = await Http.PostAsJsonAsync($"/api/RecordTime/PostAddOvernightDetailsAsync", recordTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    // The string lets the code that opened the dialog tell a saved record from a
                    // dismissed one.
                    dialogService.Close("UPDATED");                    
                }
                // The body is read as field name to message list. Messages from all fields are
                // joined with spaces, so {"A":["x"],"B":["y","z"]} gives "x y z".
                var dict = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                if (!response.IsSuccessStatusCode)
                {
                    messageStyles = "color:red";
                    message = string.Join(" ", dict.SelectMany(field => field.Value));
                }
                

            }
            catch (AccessTokenNotAvailableException exception)
            {
                // Sends the user to sign in when no access token can be obtained.
                exception.Redirect();
            }
            catch (Exception ex)
            {
                disabled = true;
                messageStyles = "color:red";
                // The full exception text is appended to the localized message.
                message = Lang["ErrorProcessingForm"] + ex;
            }
            
        }

        /// <summary>
        /// Set Time record details time
        /// </summary>
        /// <param name="value"></param>
        private void SetTimeRecordDetailsTime(string value)
        {
            TimeSpan result;
            // Unparsable input is ignored and the previous overnight time stays; "01:30" sets 1 h
            // 30 min.
            if (TimeSpan.TryParse(value, out result))
            {
                recordTimeDTO.OvernightTime = result;
            }
        }
    }
}
