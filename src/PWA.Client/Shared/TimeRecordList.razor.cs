/*
 * Shows an authorized user a table of time records fetched from the server for a record type and
 * date, with one row per record: the customer name and four editable time-of-day cells. LoadData
 * fills the timeRecords list, which BuildRenderTree reads. It runs on initialization, on Refresh
 * and after every successful save. Each time cell wraps an EditForm bound to that row's record.
 * Editing the input replaces only the time part of one DateTime field, and submitting posts the
 * whole record to that field's endpoint, then reloads the list and shows a success notification.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared.ResourceFiles;
using PWA.Shared;
using Radzen;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;

namespace PWA.Client.Shared
{
    [Authorize]
    [Route("/timerecordlist")]
    public class TimeRecordList : ComponentBase
    {
        [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; }

        [Inject] private HttpClient Http { get; set; }
        [Inject] private IStringLocalizer<Resource> Lang { get; set; }
        [Inject] private NotificationService NotificationService { get; set; }
        /// <summary>
        /// Both route parameters are appended unchanged to the query string in LoadData;
        /// dateRequest defaults to DateTime.MinValue formatted with the culture current when the
        /// component is created.
        /// </summary>
        [Parameter] public string timeRecordType { get; set; }
        [Parameter] public string dateRequest { get; set; } = DateTime.MinValue.ToString();
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private IAuthorizationService AuthorizationService { get; set; }
        private string formId = string.Empty;
        private TimeRecordListDTO timeRecordListDTO = new();

        /// <summary>
        /// Localization keys for the header cells, in column order: the customer name, then the
        /// cells for DateStart, DateStartFirstCustomer, DateEndLastCustomer and DateCompleted. The
        /// same keys prefix the matching "...Changed" notification texts.
        /// </summary>
        private static readonly string[] headerKeys = { "CustomerName", "StartHome", "StartAssignment", "EndAssignment", "EndHome" };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The three wrapper divs always render; the table is added only when the list is
            // non-null and non-empty, so before the first response arrives, or for an empty
            // result, only the empty wrappers appear.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-12");
            if (timeRecords != null && timeRecords.Any())
            {
                builder.OpenElement(6, "table");
                builder.AddAttribute(7, "class", "table table-bordered table-striped");
                builder.OpenElement(8, "tr");
                // Reusing sequence numbers 9 and 10 inside the loop is allowed; Blazor matches
                // repeated sibling frames by position.
                foreach (var key in headerKeys)
                {
                    builder.OpenElement(9, "th");
                    builder.AddContent(10, Lang[key].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
                foreach (var item in timeRecords)
                {
                    builder.OpenElement(11, "tr");
                    builder.OpenElement(12, "td");
                    builder.AddContent(13, item.CustomerName);
                    builder.CloseElement();
                    // Only the DateStart cell always shows its form; each later cell shows one
                    // only once its value is after DateTime.MinValue. The distinct sequences 14 to
                    // 17 give each cell its own region.
                    AddTimeCell(builder, 14, item, true, "DateStart",
                        () => item.DateStart, value => item.DateStart = value, HandleValidSubmitDateStart);
                    AddTimeCell(builder, 15, item, item.DateStartFirstCustomer > DateTime.MinValue, "DateStartFirstCustomer",
                        () => item.DateStartFirstCustomer, value => item.DateStartFirstCustomer = value, HandleValidSubmitDateStartFirstCustomer);
                    AddTimeCell(builder, 16, item, item.DateEndLastCustomer > DateTime.MinValue, "DateEndLastCustomer",
                        () => item.DateEndLastCustomer, value => item.DateEndLastCustomer = value, HandleValidSubmitDateEndLastCustomer);
                    AddTimeCell(builder, 17, item, item.DateCompleted > DateTime.MinValue, "DateCompleted",
                        () => item.DateCompleted, value => item.DateCompleted = value, HandleValidSubmitDateCompleted);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one table cell that edits any of the four DateTime fields through the getValue
        /// and setValue accessors. OpenRegion gives the cell a private sequence-number scope, so
        /// the numbers 0 to 19 inside it can repeat for all four cells without clashing.
        /// </summary>
        private void AddTimeCell(RenderTreeBuilder builder, int sequence, TimeRecordListDTO item, bool showForm, string inputId,
            Func<DateTime> getValue, Action<DateTime> setValue, Func<EditContext, Task> onValidSubmit)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "class", "text-center");
            // When showForm is false an empty centered cell is still written, which keeps the
            // columns aligned.
            if (showForm)
            {
                builder.OpenComponent<EditForm>(2);
                builder.AddAttribute(3, "Model", item);
                builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmit));
                // The EditContext argument is ignored; the fragment reads and writes the row
                // record captured as item.
                builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // A hidden input bound two-way to TimeRecordId, so the record's id sits inside
                    // each form.
                    form.OpenElement(6, "input");
                    form.AddAttribute(7, "type", "hidden");
                    form.AddAttribute(8, "id", "TimeRecordId");
                    form.AddAttribute(9, "value", BindConverter.FormatValue(item.TimeRecordId));
                    form.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, value => item.TimeRecordId = value, item.TimeRecordId));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.OpenElement(11, "div");
                    form.AddAttribute(12, "class", "form-group");
                    form.OpenElement(13, "input");
                    form.AddAttribute(14, "id", inputId);
                    form.AddAttribute(15, "type", "time");
                    form.AddAttribute(16, "style", "font-size:20px;");
                    // The fixed HH:mm:ss invariant format gives the browser's time input a value
                    // such as "08:00:00" whatever the user's culture.
                    form.AddAttribute(17, "value", BindConverter.FormatValue(getValue(), "HH:mm:ss", CultureInfo.InvariantCulture));
                    // The binder parses the input with the same format. Only the parsed TimeOfDay
                    // is kept and added to the current value's date, so a stored 08:00 changed to
                    // "09:15:00" becomes 09:15 on the same day.
                    form.AddAttribute(18, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => setValue(getValue().Date + value.TimeOfDay), getValue(), "HH:mm:ss", CultureInfo.InvariantCulture));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    // The save button is rendered only while IsUserTimeApproved is false.
                    if (!item.IsUserTimeApproved)
                    {
                        form.AddMarkupContent(19, "<button type=\"submit\"><i class=\"fa fa-save fa-2x\"></i></button>");
                    }
                    form.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Data is loaded once here; later reloads come only from Refresh or from a successful
        /// save.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        /// <summary>
        /// Public so a caller holding a reference to this component can force a reload, for example
        /// after changing its parameters.
        /// </summary>
        public async Task Refresh()
        {
            await LoadData();
        }

        /// <summary>
        /// Stays null until the first response arrives; BuildRenderTree checks for null before
        /// rendering rows.
        /// </summary>
        private List<TimeRecordListDTO> timeRecords;

        private async Task LoadData()
        {
            // GetFromJsonAsync throws on a non-success status code, and nothing here catches it.
            timeRecords = await Http.GetFromJsonAsync<List<TimeRecordListDTO>>("api/TimeRecordList/GetAsync?type=" + timeRecordType + "&date=" + dateRequest);
            // Needed when LoadData runs from Refresh outside a Blazor event, where no re-render
            // would otherwise be scheduled.
            this.StateHasChanged();
        }

        /// <summary>
        /// The model is the same DTO instance as the row, because EditForm received item as Model.
        /// DateStart is copied into DateStartString using current-culture formatting, then the
        /// whole record is posted. A success reloads the list and shows a 2000 ms notification; a
        /// non-success status shows nothing. A missing access token redirects to sign-in through
        /// Redirect.
        /// </summary>
        private async Task HandleValidSubmitDateStart(EditContext editContext)
        {
            try
            {
                TimeRecordListDTO tr = (TimeRecordListDTO) editContext.Model;
                tr.DateStartString = tr.DateStart.ToString(); //Fix serialization error of date time with timezone
                var response = await Http.PostAsJsonAsync("/api/TimeRecordList/PostDateStartAsync", tr);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    this.StateHasChanged();
                    var notificationMessage = new NotificationMessage
                    { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["StartHomeChanged"], Duration = 2000 };
                    NotificationService.Notify(notificationMessage);
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
        }

        /// <summary>
        /// Same flow as the DateStart handler, but it copies DateStartFirstCustomer into its string
        /// field, posts to the first-customer endpoint and reports StartAssignmentChanged.
        /// </summary>
        private async Task HandleValidSubmitDateStartFirstCustomer(EditContext editContext)
        {
            try
            {
                TimeRecordListDTO tr = (TimeRecordListDTO) editContext.Model;
                tr.DateStartFirstCustomerString = tr.DateStartFirstCustomer.ToString(); //Fix serialization error of date time with timezone
                var response = await Http.PostAsJsonAsync("/api/TimeRecordList/PostDateStartFirstCustomerAsync", tr);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    this.StateHasChanged();
                    var notificationMessage = new NotificationMessage
                    { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["StartAssignmentChanged"], Duration = 2000 };
                    NotificationService.Notify(notificationMessage);
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
        }

        /// <summary>
        /// Same flow for DateEndLastCustomer, reporting EndAssignmentChanged on success.
        /// </summary>
        private async Task HandleValidSubmitDateEndLastCustomer(EditContext editContext)
        {
            try
            {
                TimeRecordListDTO tr = (TimeRecordListDTO) editContext.Model;
                tr.DateEndLastCustomerString = tr.DateEndLastCustomer.ToString(); //Fix serialization error of date time with timezone
                var response = await Http.PostAsJsonAsync("/api/TimeRecordList/PostDateEndLastCustomerAsync", tr);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    this.StateHasChanged();
                    var notificationMessage = new NotificationMessage
                    { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndAssignmentChanged"], Duration = 2000 };
                    NotificationService.Notify(notificationMessage);
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
        }

        /// <summary>
        /// Same flow for DateCompleted, the last column, reporting EndHomeChanged on success.
        /// </summary>
        private async Task HandleValidSubmitDateCompleted(EditContext editContext)
        {
            try
            {
                TimeRecordListDTO tr = (TimeRecordListDTO) editContext.Model;
                tr.DateCompletedString = tr.DateCompleted.ToString(); //Fix serialization error of date time with timezone
                HttpResponseMessage response = await Http.PostAsJsonAsync("/api/TimeRecordList/PostDateCompletedAsync", tr);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    this.StateHasChanged();
                    var notificationMessage = new NotificationMessage
                    { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndHomeChanged"], Duration = 2000 };
                    NotificationService.Notify(notificationMessage);
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
        }
    }
}
