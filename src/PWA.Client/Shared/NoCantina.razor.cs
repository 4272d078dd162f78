/*
 * Loads one time record by its route id and lets an authorized user enter the order or reason for
 * the no-cantina case, then posts it back. The record fetched in OnInitializedAsync becomes the
 * EditForm model, so the text input edits recordTimeDTO directly.
 * HandleValidSubmitAddCantinaDetails runs only after the form validates, tags the model and sends
 * it to the cantina endpoint. The dialog closes with "UPDATED" on success; otherwise the server's
 * messages appear in a red div under the form.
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
    [Route("/nocantina/{TimeRecordId:int}")]
    public class NoCantina : ComponentBase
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
        /// The div stays hidden until one of the error paths in the submit handler sets a red
        /// style.
        /// </summary>
        private string messageStyles = "visibility:hidden";

        private bool disabled = false;
        private string? message;

        /// <summary>
        /// A blank DTO lets the form render before the GET returns; the fetched record then
        /// replaces it and triggers a new render.
        /// </summary>
        private RecordTimeDTO recordTimeDTO = new RecordTimeDTO();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h1");
            builder.AddContent(1, Lang["NoCantina"].Value);
            builder.CloseElement();

            // The handler is wired to OnValidSubmit, so Blazor calls it only when the data
            // annotations on the model pass.
            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", recordTimeDTO);
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmitAddCantinaDetails));
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                // Placed directly in the form, not inside the card, so it validates the whole
                // model whatever the card renders.
                formBuilder.OpenComponent<DataAnnotationsValidator>(6);
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<RadzenCard>(7);
                formBuilder.AddAttribute(8, "Style", "margin-bottom: 20px;");
                formBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenElement(10, "div");
                    cardBuilder.AddAttribute(11, "class", "row");
                    cardBuilder.OpenElement(12, "div");
                    cardBuilder.AddAttribute(13, "class", "col-md-12");

                    cardBuilder.OpenElement(14, "h5");
                    cardBuilder.AddContent(15, Lang["NoCantina"].Value);
                    cardBuilder.CloseElement();

                    cardBuilder.OpenElement(16, "div");
                    cardBuilder.AddAttribute(17, "class", "form-group");
                    cardBuilder.AddContent(18, Lang["OrderCustomerReason"].Value);
                    // ValueExpression binds the field to the EditContext, so its validation state
                    // and the message below refer to NoCantinaOrder.
                    cardBuilder.OpenComponent<InputText>(19);
                    cardBuilder.AddAttribute(20, "Value", recordTimeDTO.NoCantinaOrder);
                    cardBuilder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => recordTimeDTO.NoCantinaOrder = value));
                    cardBuilder.AddAttribute(22, "ValueExpression", (Expression<Func<string>>)(() => recordTimeDTO.NoCantinaOrder));
                    cardBuilder.CloseComponent();
                    // Lists the errors for NoCantinaOrder only, matched through the same
                    // expression as the input.
                    cardBuilder.OpenComponent<ValidationMessage<string>>(23);
                    cardBuilder.AddAttribute(24, "For", (Expression<Func<string>>)(() => recordTimeDTO.NoCantinaOrder));
                    cardBuilder.CloseComponent();
                    cardBuilder.CloseElement();

                    cardBuilder.CloseElement();
                    cardBuilder.CloseElement();
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenElement(25, "div");
                formBuilder.AddAttribute(26, "class", "row");
                formBuilder.OpenElement(27, "div");
                formBuilder.AddAttribute(28, "class", "col-md-12");
                // An approved record is rendered without a submit button, so it can be viewed and
                // closed but not saved here.
                if (!recordTimeDTO.IsUserTimeApproved)
                {
                    formBuilder.OpenElement(29, "button");
                    formBuilder.AddAttribute(30, "type", "submit");
                    formBuilder.AddAttribute(31, "class", "btn btn-primary");
                    formBuilder.AddContent(32, Lang["Save"].Value);
                    formBuilder.CloseElement();
                }
                formBuilder.OpenComponent<RadzenButton>(33);
                // Returns false to whoever opened the dialog, so they can tell a plain close from
                // a save.
                formBuilder.AddAttribute(34, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => dialogService.Close(false)));
                formBuilder.AddAttribute(35, "ButtonStyle", ButtonStyle.Secondary);
                formBuilder.AddAttribute(36, "Text", Lang["Close"].Value);
                formBuilder.AddAttribute(37, "Style", "margin-bottom: 10px; width: 150px");
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "style", messageStyles);
            builder.AddContent(40, message);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Builds the query from the route parameter, for example 7 gives
            // "/api/RecordTime/GetAsync?timeRecordId=7".
            recordTimeDTO = await Http.GetFromJsonAsync<RecordTimeDTO>("/api/RecordTime/GetAsync?timeRecordId=" + TimeRecordId.ToString());
        }

        async Task HandleValidSubmitAddCantinaDetails(EditContext editContext)
        {
            try
            {
                // The EditContext was created from recordTimeDTO, so this is the same object the
                // inputs have been writing into.
                RecordTimeDTO? timeRecordDetailsApiModel = (RecordTimeDTO?)editContext.Model;

                //Ange aktuell sida och form
                timeRecordDetailsApiModel.CurrentPage = "popup";
                // Marks the payload as coming from the popup's no-cantina form, as opposed to
                // "frmMontering" in the mounting page.
                timeRecordDetailsApiModel.FormId = "frmNoCantina";

                //Verifiera formuläret
                editContext.Validate();

                // Unlike the mounting page, no time conversion happens before sending; only the
                // order text and the values loaded with the record are posted.
                HttpResponseMessage response = await Http.PostAsJsonAsync("/api/RecordTime/PostAddCantinaDetailsAsync", timeRecordDetailsApiModel);

                //Stäng popup
                if (response.IsSuccessStatusCode)
                {
                    // The method keeps running after the dialog closes and still reads the
                    // response body.
                    dialogService.Close("UPDATED");
                }

                //Hantera felmeddelande
                Dictionary<string, List<string>>? result = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                // On failure the body is read as field names mapped to message lists.
                if (!response.IsSuccessStatusCode)
                {
                    messageStyles = "color:red";
                    // All messages are joined with spaces regardless of field, for example
                    // {"A":["x"],"B":["y","z"]} becomes "x y z".
                    message = string.Join(" ", result.SelectMany(field => field.Value));
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                // A missing or expired access token sends the user to the sign-in flow rather than
                // showing an error.
                exception.Redirect();
            }
            catch (Exception ex)
            {
                disabled = true;
                messageStyles = "color:red";
                // The localized prefix is followed by the exception's full text and shown in red
                // under the form.
                message = Lang["ErrorProcessingForm"] + ex;
            }
        }
    }
}
