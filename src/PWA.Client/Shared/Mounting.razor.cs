/*
 * Loads one time record by its route id and lets an authorized user enter an order or reason and a
 * time of day for it, then posts it back. OnInitializedAsync fills recordTimeDTO from the
 * RecordTime API, and that same object is the EditForm model, so every input writes straight into
 * it. The time input goes through SetTimeRecordDetailsTime into MountingTime. On a valid submit,
 * HandleValidSubmitAddMountingDetails copies that time into MountingTimeString, tags the form and
 * posts the object. Success closes the Radzen dialog with "UPDATED"; failure shows the server's
 * messages in a red div below the form.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared.ResourceFiles;
using PWA.Shared;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using System.Net.Http.Json;

namespace PWA.Client.Shared
{
    [Authorize]
    [Route("/mounting/{TimeRecordId:int}")]
    public class Mounting : ComponentBase
    {
        [Inject]
        private HttpClient Http { get; set; }
        [Inject]
        private DialogService? dialogService { get; set; }
        [Inject]
        private IStringLocalizer<Resource>? Lang { get; set; }
        [Inject]
        private NavigationManager? NavManager { get; set; }
        [Inject]
        IAuthorizationService AuthorizationService { get; set; }

        [Parameter]
        public int TimeRecordId { get; set; }

        /// <summary>
        /// Keeps the message div invisible until an error path switches it to "color:red"; both the
        /// style and the text are rendered on every pass.
        /// </summary>
        private string messageStyles = "visibility:hidden";

        private bool disabled = false;
        private string? message;

        /// <summary>
        /// The initializer gives the first render a non-null model while the GET in
        /// OnInitializedAsync is still pending; the loaded object then replaces it and the
        /// component renders again.
        /// </summary>
        private RecordTimeDTO recordTimeDTO= new RecordTimeDTO();

        /// <summary>
        /// Sequence numbers are fixed constants, not counters, so Blazor's diff can match elements
        /// across renders even when the Save button is left out.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h1");
            builder.AddContent(1, Lang["Mounting"].Value);
            builder.CloseElement();

            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", recordTimeDTO);
            // EditForm calls this only after its own validation of recordTimeDTO passes, so an
            // empty required order never reaches the POST.
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmitAddMountingDetails));
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<RadzenCard>(6);
                formBuilder.AddAttribute(7, "Style", "margin-bottom: 20px;");
                formBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenComponent<DataAnnotationsValidator>(9);
                    cardBuilder.CloseComponent();

                    // Round-trips DateActive through a hidden input so it stays bound to the form;
                    // BindConverter formats the value and the binder writes a changed value back
                    // to the DTO.
                    cardBuilder.OpenElement(10, "input");
                    cardBuilder.AddAttribute(11, "type", "hidden");
                    cardBuilder.AddAttribute(12, "value", BindConverter.FormatValue(recordTimeDTO.DateActive));
                    cardBuilder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, value => recordTimeDTO.DateActive = value, recordTimeDTO.DateActive));
                    cardBuilder.SetUpdatesAttributeName("value");
                    cardBuilder.CloseElement();

                    cardBuilder.OpenElement(14, "div");
                    cardBuilder.AddAttribute(15, "class", "row");
                    cardBuilder.OpenElement(16, "div");
                    cardBuilder.AddAttribute(17, "class", "col-md-12");

                    cardBuilder.OpenElement(18, "h5");
                    cardBuilder.AddContent(19, Lang["Mounting"].Value);
                    cardBuilder.CloseElement();

                    cardBuilder.OpenElement(20, "div");
                    cardBuilder.AddAttribute(21, "class", "form-group");
                    cardBuilder.AddContent(22, Lang["OrderCustomerReason"].Value);
                    // InputText needs Value, ValueChanged and ValueExpression together: the
                    // expression tells the EditContext which field to track for validation.
                    cardBuilder.OpenComponent<InputText>(23);
                    cardBuilder.AddAttribute(24, "Value", recordTimeDTO.MountingOrder);
                    cardBuilder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => recordTimeDTO.MountingOrder = value));
                    cardBuilder.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => recordTimeDTO.MountingOrder));
                    cardBuilder.CloseComponent();
                    // Shows the data-annotation errors for MountingOrder, found through the same
                    // expression used by the InputText.
                    cardBuilder.OpenComponent<ValidationMessage<string>>(27);
                    cardBuilder.AddAttribute(28, "For", (Expression<Func<string>>)(() => recordTimeDTO.MountingOrder));
                    cardBuilder.CloseComponent();
                    cardBuilder.CloseElement();

                    cardBuilder.OpenElement(29, "div");
                    cardBuilder.AddAttribute(30, "class", "form-group");
                    cardBuilder.AddContent(31, Lang["FillHours"].Value);
                    cardBuilder.OpenElement(32, "input");
                    cardBuilder.AddAttribute(33, "type", "time");
                    // The displayed value comes from MountingTimeString, but a change only updates
                    // MountingTime; the string is refreshed from MountingTime only on submit.
                    cardBuilder.AddAttribute(34, "value", recordTimeDTO.MountingTimeString);
                    cardBuilder.AddAttribute(35, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, eventArgs => SetTimeRecordDetailsTime(eventArgs.Value.ToString())));
                    cardBuilder.CloseElement();
                    cardBuilder.CloseElement();

                    cardBuilder.CloseElement();
                    cardBuilder.CloseElement();
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenElement(36, "div");
                formBuilder.AddAttribute(37, "class", "row");
                formBuilder.OpenElement(38, "div");
                formBuilder.AddAttribute(39, "class", "col-md-12");
                // An approved record gets no Save button, so the form cannot be submitted, but it
                // can still be closed.
                if (!recordTimeDTO.IsUserTimeApproved)
                {
                    formBuilder.OpenElement(40, "button");
                    formBuilder.AddAttribute(41, "type", "submit");
                    formBuilder.AddAttribute(42, "class", "btn btn-primary");
                    formBuilder.AddContent(43, Lang["Save"].Value);
                    formBuilder.CloseElement();
                }
                formBuilder.OpenComponent<RadzenButton>(44);
                // Closing with false tells the dialog's opener that nothing was saved, unlike the
                // "UPDATED" result on a successful save.
                formBuilder.AddAttribute(45, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => dialogService.Close(false)));
                formBuilder.AddAttribute(46, "ButtonStyle", ButtonStyle.Secondary);
                formBuilder.AddAttribute(47, "Text", Lang["Close"].Value);
                formBuilder.AddAttribute(48, "Style", "margin-bottom: 10px; width: 150px");
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "style", messageStyles);
            builder.AddContent(51, message);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The route id goes into the query string, for example TimeRecordId 42 gives
            // "/api/RecordTime/GetAsync?timeRecordId=42".
            recordTimeDTO = await Http.GetFromJsonAsync<RecordTimeDTO>("/api/RecordTime/GetAsync?timeRecordId=" + TimeRecordId.ToString());

        }

        async Task HandleValidSubmitAddMountingDetails(EditContext editContext)
        {
            try
            {
                // EditForm built its EditContext from recordTimeDTO, so this cast returns that
                // same instance and the edits below also change the rendered model.
                RecordTimeDTO? timeRecordDetailsApiModel = (RecordTimeDTO?)editContext.Model;

                //Konvertera tiden till string
                timeRecordDetailsApiModel.MountingTimeString = timeRecordDetailsApiModel.MountingTime.ToString();

                //Ange aktuell sida och form
                timeRecordDetailsApiModel.CurrentPage = "popup";
                // CurrentPage and FormId tell the server which page and form sent the data.
                timeRecordDetailsApiModel.FormId = "frmMontering";

                //Verifiera formuläret
                editContext.Validate();

                // The whole DTO is serialized as JSON, including DateActive from the hidden input
                // and the time string set above.
                HttpResponseMessage response = await Http.PostAsJsonAsync("/api/RecordTime/PostAddMountingDetailsAsync", timeRecordDetailsApiModel);

                //Stäng popup
                if (response.IsSuccessStatusCode)
                {
                    // Closing the dialog does not stop this method; the response body is still
                    // read below.
                    dialogService.Close("UPDATED");
                }

                //Hantera felmeddelande
                Dictionary<string, List<string>>? result = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                // The error body is expected as field names mapped to message lists.
                if (!response.IsSuccessStatusCode)
                {
                    messageStyles = "color:red";
                    // Flattens all fields' messages into one line, for example
                    // {"A":["x","y"],"B":["z"]} becomes "x y z".
                    message = string.Join(" ", result.SelectMany(field => field.Value));
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                // Without a usable access token, the user is sent to sign in instead of seeing an
                // error.
                exception.Redirect();
            }
            catch (Exception ex)
            {
                disabled = true;
                messageStyles = "color:red";
                // The localized prefix is joined with the full exception text, including its stack
                // trace, and shown in the now visible red div.
                message = Lang["ErrorProcessingForm"] + ex;
            }
        }

        // Ta emot den valda tiden i tidsfältet
        private void SetTimeRecordDetailsTime(string value)
        {
            TimeSpan selectedTime;
            // Only a parsable value changes MountingTime, for example "08:30" becomes 8 hours 30
            // minutes and is later sent as "08:30:00". A cleared or invalid value leaves the
            // previous time in place.
            if (TimeSpan.TryParse(value, out selectedTime))
            {
                recordTimeDTO.MountingTime = selectedTime;
            }
        }
    }
}
