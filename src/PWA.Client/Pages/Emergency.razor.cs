/*
 * Builds the call-out time-recording page for one day by hand. It loads a RecordTimeDTO for the
 * route date from the Emergency API. It then renders day navigation, a form that posts the next
 * time stamp, the day's record list, a salary summary and, while unapproved records exist, an
 * approve button. The recordTimeDTO field is both the render source and the form model. Every
 * successful post or day change replaces it through LoadData, re-renders, and then asks the
 * captured child components to refresh. Failures show through the message and messageStyles
 * fields, and successes through a Radzen notification.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared.ResourceFiles;
using PWA.Shared;
using Radzen;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace PWA.Client.Pages
{
    [Authorize]
    [Route("/emergency")]
    [Route("/emergency/{date}")]
    public class Emergency : ComponentBase
    {
        /// <summary>
        /// Route value from "/emergency/{date}". It is empty on the plain route, in which case
        /// LoadData fills it in, and the navigation handlers overwrite it with the day they move
        /// to.
        /// </summary>
        [Parameter]
        public string date { get; set; } = string.Empty;

        private string otherDescription = "";
        /// <summary>
        /// Inline style for the error box. "visibility:hidden" keeps the element in the layout but
        /// invisible, and failures switch it to "color:red" so the text shows.
        /// </summary>
        private string messageStyles = "visibility:hidden";
        /// <summary>
        /// Passed to TimeRecordList as its timeRecordType parameter on every render.
        /// </summary>
        private string type = "emergency";
        private bool isAbsence = false;
        private bool disabled = false;

        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private IStringLocalizer<Resource> Lang { get; set; }

        [Inject]
        NotificationService NotificationService { get; set; }

        [Inject]
        NavigationManager NavManager { get; set; }

        [Inject]
        IAuthorizationService AuthorizationService { get; set; }

        private Task<AuthenticationState> authenticationStateTask { get; set; }

        /// <summary>
        /// Text of the error box, filled either from server validation messages or from a localized
        /// generic error.
        /// </summary>
        private string message = "";
        /// <summary>
        /// Starts as an empty DTO so that the first render, which Blazor runs before
        /// OnInitializedAsync finishes, has values to read. LoadData then replaces it with the
        /// server copy.
        /// </summary>
        private RecordTimeDTO recordTimeDTO = new RecordTimeDTO();
        /// <summary>
        /// Assigned by the component reference capture during render and used by
        /// RefreshTimeRecordList. It stays null until the page has rendered once.
        /// </summary>
        private Shared.TimeRecordList timeRecordList;
        private Shared.SallarySummary sallarySummary;
        private int timeRecordType = 0;

        /// <summary>
        /// Hand-written render tree. Each numeric argument is a sequence id that Blazor's diff uses
        /// to match call sites between renders, so the numbers must stay literal constants, one per
        /// call site.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Label for the submit button, chosen from the step number in
            // CurrentTimeRecordItemType. The values 2, 3 and 4 map to their own resource keys. Any
            // other value, including the 0 of a freshly created DTO, falls back to StartHome.
            string currentTimeRecordItemType;
            switch (recordTimeDTO.CurrentTimeRecordItemType)
            {
                case 2:
                    currentTimeRecordItemType = Lang["StartAssignment"].Value;
                    break;
                case 3:
                    currentTimeRecordItemType = Lang["EndAssignment"].Value;
                    break;
                case 4:
                    currentTimeRecordItemType = Lang["EndHome"].Value;
                    break;
                default:
                    currentTimeRecordItemType = Lang["StartHome"].Value;
                    break;
            }

            string monthName = ((MonthName)recordTimeDTO.DateActive.Month).ToString();
            string weekDay = ((WeekDays)recordTimeDTO.DateActive.DayOfWeek).ToString();
            // Heading built as weekday, day number with a period, month name and year, so day 5
            // reads "<weekday> 5. <month> <year>". The weekday and month names come from the
            // WeekDays and MonthName enums by numeric cast.
            string dateTitle = weekDay + " " + recordTimeDTO.DateActive.Day.ToString() + ". " + monthName + " " + recordTimeDTO.DateActive.Year.ToString();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-1");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigatePrev));
            builder.AddMarkupContent(8, "<span class=\"oi oi-arrow-thick-left\"></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-2 text-left");
            builder.AddContent(12, Lang["Week"].Value);
            builder.AddContent(13, " ");
            builder.AddContent(14, recordTimeDTO.WeekNumber);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-6 text-center");
            builder.AddContent(18, dateTitle);
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-2 text-right");
            builder.AddContent(22, Lang["Now"].Value);
            builder.AddContent(23, " ");
            builder.AddContent(24, recordTimeDTO.DateActive.ToString("HH:mm"));
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-1");
            // The forward arrow appears only while the shown day is earlier than today, so the
            // user cannot step into future days. The back arrow has no such limit.
            if (recordTimeDTO.DateActive.Date < DateTimeOffset.Now.Date)
            {
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateNext));
                builder.AddMarkupContent(30, "<span class=\"oi oi-arrow-thick-right\"></span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            // The heading is fixed markup rather than a resource string, so it does not follow the
            // selected language.
            builder.AddMarkupContent(32, "<div class=\"row\"><div class=\"text-center col-12\"><h1>Utrykning</h1></div></div>");

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "style", messageStyles);
            builder.AddContent(102, message);
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "text-center col-12");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "form-group");
            builder.OpenComponent<EditForm>(39);
            builder.AddAttribute(40, "Model", recordTimeDTO);
            builder.AddAttribute(41, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            // The form body's hidden input binds DateActive so the posted model keeps the
            // displayed day. The model that reaches HandleValidSubmit is this same recordTimeDTO
            // instance.
            builder.AddAttribute(42, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(43);
                formBuilder.CloseComponent();

                formBuilder.OpenElement(45, "input");
                formBuilder.AddAttribute(46, "type", "hidden");
                formBuilder.AddAttribute(47, "value", BindConverter.FormatValue(recordTimeDTO.DateActive));
                formBuilder.AddAttribute(48, "onchange", EventCallback.Factory.CreateBinder(this, (DateTimeOffset value) => recordTimeDTO.DateActive = value, recordTimeDTO.DateActive));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();

                formBuilder.OpenElement(50, "div");
                formBuilder.AddAttribute(51, "class", "form-group");
                formBuilder.OpenElement(52, "label");
                formBuilder.AddAttribute(53, "class", "control-label");
                formBuilder.AddAttribute(54, "for", "CustomerName");
                formBuilder.AddContent(55, Lang["CustomerName"].Value);
                formBuilder.CloseElement();
                // The customer name is editable only while it is empty. Once the server returns a
                // name, it shows as bold text and can no longer be changed from this form.
                if (string.IsNullOrEmpty(recordTimeDTO.CustomerName))
                {
                    formBuilder.OpenComponent<InputText>(56);
                    formBuilder.AddAttribute(57, "id", "CustomerName");
                    formBuilder.AddAttribute(58, "class", "form-control");
                    formBuilder.AddAttribute(59, "Value", recordTimeDTO.CustomerName);
                    formBuilder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => recordTimeDTO.CustomerName = value));
                    // ValueExpression lets InputText and the ValidationMessage below locate
                    // CustomerName in the EditContext, so data-annotation errors appear next to
                    // the box.
                    formBuilder.AddAttribute(61, "ValueExpression", (Expression<Func<string>>)(() => recordTimeDTO.CustomerName));
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<ValidationMessage<string>>(63);
                    formBuilder.AddAttribute(64, "For", (Expression<Func<string>>)(() => recordTimeDTO.CustomerName));
                    formBuilder.CloseComponent();
                }
                else
                {
                    formBuilder.OpenElement(65, "div");
                    formBuilder.AddAttribute(66, "class", "font-weight-bold");
                    formBuilder.AddContent(67, recordTimeDTO.CustomerName);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();

                formBuilder.OpenElement(69, "div");
                formBuilder.AddAttribute(70, "class", "form-group");
                formBuilder.OpenElement(71, "button");
                formBuilder.AddAttribute(72, "type", "submit");
                formBuilder.AddAttribute(73, "class", "btn btn-sq-lg btn-primary");
                formBuilder.AddMarkupContent(74, "<span class=\"oi oi-media-play\"></span><br>");
                formBuilder.AddContent(75, currentTimeRecordItemType);
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // TimeRecordList receives the page type and the current date string. Its instance is
            // captured so that handlers can call Refresh after a post or a day change.
            builder.OpenComponent<Shared.TimeRecordList>(77);
            builder.AddAttribute(78, "timeRecordType", type);
            builder.AddAttribute(79, "dateRequest", date);
            builder.AddComponentReferenceCapture(80, reference => timeRecordList = (Shared.TimeRecordList)reference);
            builder.CloseComponent();

            // The approve form is rendered only while the server reports unapproved records for
            // the day, so it disappears once a reload after approval returns a count of zero.
            if (recordTimeDTO.UnapprovedRecordCount > 0)
            {
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "row");
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "text-center col-12");
                builder.OpenComponent<EditForm>(85);
                builder.AddAttribute(86, "Model", recordTimeDTO);
                builder.AddAttribute(87, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmitApproveDay));
                builder.AddAttribute(88, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenElement(89, "div");
                    formBuilder.AddAttribute(90, "class", "form-group");
                    formBuilder.OpenElement(91, "button");
                    formBuilder.AddAttribute(92, "type", "submit");
                    // The click handler runs before the form's submit handler, so FormId is
                    // already set on the shared model when HandleValidSubmitApproveDay posts it.
                    formBuilder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, changeFormId));
                    formBuilder.AddAttribute(94, "class", "btn btn-info");
                    formBuilder.AddContent(95, Lang["ApproveHours"].Value);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Salary summary for the same date string. Its captured reference lets the navigation
            // handlers refresh it.
            builder.OpenComponent<Shared.SallarySummary>(96);
            builder.AddAttribute(97, "dateRequest", date);
            builder.AddAttribute(98, "salaryReportType", 5);
            builder.AddComponentReferenceCapture(99, reference => sallarySummary = (Shared.SallarySummary)reference);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Moves back one day using the server-supplied DatePrevious. It updates the date string,
        /// reloads the DTO, re-renders so the children get the new dateRequest value, and then
        /// refreshes both child components. NavigateNext mirrors this with DateNext.
        /// </summary>
        private async Task NavigatePrev()
        {
            date = recordTimeDTO.DatePrevious.ToString("yyyy-MM-dd");
            await LoadData();
            StateHasChanged();
            await RefreshTimeRecordList();
            await RefreshSallarySummary();
        }
        private async Task NavigateNext()
        {
            date = recordTimeDTO.DateNext.ToString("yyyy-MM-dd");
            await LoadData();
            StateHasChanged();
            await RefreshTimeRecordList();
            await RefreshSallarySummary();
        }

        protected override async Task OnInitializedAsync()
        {
            // The initial load uses the route date or today. The child components are not
            // refreshed here.
            await LoadData();
            StateHasChanged();
        }

        /// <summary>
        /// Resolves which date to query, fetches that day's DTO and resets page state. An empty
        /// date, or the DateTimeOffset.MinValue string, falls back first to the DateActive of the
        /// DTO already held and then to today. Any other string is sent unchanged in the query.
        /// </summary>
        private async Task LoadData()
        {
            if (string.IsNullOrEmpty(date) || date == DateTimeOffset.MinValue.ToString("yyyy-MM-dd"))
            {
                if (recordTimeDTO.DateActive > DateTimeOffset.MinValue)
                {
                    date = recordTimeDTO.DateActive.ToString("yyyy-MM-dd");
                }
                else if (string.IsNullOrEmpty(date) || date == DateTimeOffset.MinValue.ToString("yyyy-MM-dd"))
                {
                    date = DateTimeOffset.Now.ToString("yyyy-MM-dd");
                }
            }

            // The response replaces the whole DTO, so unsaved edits in the form are discarded and
            // the EditForm receives a new model object.
            recordTimeDTO = await Http.GetFromJsonAsync<RecordTimeDTO>($"/api/Emergency/GetAsync?date={date}");
            // Hides any earlier error text after every load.
            messageStyles = "visibility:hidden";
            // CurrentPage is set on the client after each load, so every later post from this page
            // carries "emergency".
            recordTimeDTO.CurrentPage = "emergency";
        }

        /// <summary>
        /// Both refresh helpers dereference references captured during render, so they rely on the
        /// page having rendered at least once.
        /// </summary>
        private async Task RefreshTimeRecordList()
        {
            await timeRecordList.Refresh();
        }
        private async Task RefreshSallarySummary()
        {
            await sallarySummary.Refresh();
        }

        /// <summary>
        /// Posts the form model. On success it reloads, re-renders, refreshes the record list and
        /// shows a two-second success toast; the salary summary is not refreshed here. On a
        /// non-success status, the body is read as a map from field name to messages and all
        /// messages are joined with spaces. For example,
        /// {"CustomerName":["Required"],"Date":["A","B"]} shows "Required A B" in red.
        /// </summary>
        private async Task HandleValidSubmit(EditContext editContext)
        {
            try
            {
                var result = await Http.PostAsJsonAsync($"/api/Emergency/PostAsync", (RecordTimeDTO)editContext.Model);

                if (result.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    // This local NotificationMessage named message is separate from the message
                    // field shown in the error box.
                    var message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["InformationSaved"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                }
                else
                {
                    messageStyles = "color:red";
                    message = string.Join(" ", (await result.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>()).SelectMany(field => field.Value));
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                // A missing access token leads to Redirect, which sends the browser to sign in.
                // This catch has to come before the general Exception catch to be reached.
                exception.Redirect();
            }
            catch (Exception exception)
            {
                // Any other failure sets disabled and shows the localized generic error without
                // the exception text.
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }

        /// <summary>
        /// Parses a time-span string; for example "1:30" becomes one hour thirty minutes. Text that
        /// does not parse is ignored, and the previous TimeRecordDetailsTime stays.
        /// </summary>
        private void SetTimeRecordDetailsTime(string value)
        {
            TimeSpan timeRecordDetailsTime;
            if (TimeSpan.TryParse(value, out timeRecordDetailsTime))
            {
                recordTimeDTO.TimeRecordDetailsTime = timeRecordDetailsTime;
            }
        }

        /// <summary>
        /// Posts a changed start-from-home time. Before sending, DateStart is copied into
        /// DateStartString using the current culture's default format. After a success it reloads,
        /// refreshes the list and notifies. The body is then read as the field-error map whatever
        /// the status was. Failures other than token errors append the full exception text to the
        /// generic message.
        /// </summary>
        private async Task HandleValidSubmitDateStart(EditContext editContext)
        {
            try
            {
                RecordTimeDTO recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.DateStartString = recordTimeDTO.DateStart.ToString();
                var response = await Http.PostAsJsonAsync($"/api/Emergency/PostDateStartAsync", recordTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["StartHomeChanged"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                }
                Dictionary<string, List<string>> errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"] + exception;
            }
        }
        /// <summary>
        /// Same flow as HandleValidSubmitDateStart, for the first-customer start time: it fills
        /// DateStartFirstCustomerString and posts to its own endpoint.
        /// </summary>
        private async Task HandleValidSubmitDateStartFirstCustomer(EditContext editContext)
        {
            try
            {
                RecordTimeDTO recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.DateStartFirstCustomerString = recordTimeDTO.DateStartFirstCustomer.ToString();
                var response = await Http.PostAsJsonAsync($"/api/Emergency/PostDateStartFirstCustomerAsync", recordTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["StartAssignmentChanged"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                }
                Dictionary<string, List<string>> errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"] + exception;
            }
        }
        /// <summary>
        /// Same flow as HandleValidSubmitDateStart, for the end-of-last-customer time: it fills
        /// DateEndLastCustomerString before posting.
        /// </summary>
        private async Task HandleValidSubmitDateEndLastCustomer(EditContext editContext)
        {
            try
            {
                RecordTimeDTO recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.DateEndLastCustomerString = recordTimeDTO.DateEndLastCustomer.ToString();
                var response = await Http.PostAsJsonAsync($"/api/Emergency/PostDateEndLastCustomerAsync", recordTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["EndAssignmentChanged"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                }
                Dictionary<string, List<string>> errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"] + exception;
            }
        }
        /// <summary>
        /// Same flow as HandleValidSubmitDateStart, for the completion time: it fills
        /// DateCompletedString before posting.
        /// </summary>
        private async Task HandleValidSubmitDateCompleted(EditContext editContext)
        {
            try
            {
                RecordTimeDTO recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.DateCompletedString = recordTimeDTO.DateCompleted.ToString();
                var response = await Http.PostAsJsonAsync($"/api/Emergency/PostDateCompletedAsync", recordTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary = Lang["Updated"],
                        Detail = Lang["EndHomeChanged"],
                        Duration = 2000
                    };
                    NotificationService.Notify(message);
                }
                Dictionary<string, List<string>> errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"] + exception;
            }
        }
        /// <summary>
        /// Posts the day approval. On success it reloads and refreshes the list, with no
        /// notification. A non-success status leaves the page as it was and shows no message.
        /// </summary>
        private async Task HandleValidSubmitApproveDay(EditContext editContext)
        {
            try
            {
                RecordTimeDTO recordTimeDTO = (RecordTimeDTO)editContext.Model;
                var response = await Http.PostAsJsonAsync($"/api/Emergency/PostApproveDayAsync", recordTimeDTO);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }

        /// <summary>
        /// Tags the shared model as the "standbyWeek" form just before the approve submit. A later
        /// LoadData replaces the DTO, and this value with it.
        /// </summary>
        private void changeFormId()
        {
            recordTimeDTO.FormId = "standbyWeek";
        }
    }
}
