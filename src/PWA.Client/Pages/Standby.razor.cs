/*
 * Runs an authorized standby time-recording page, reachable as /standby or /standby/{date}, and
 * builds its markup by hand in BuildRenderTree. LoadData resolves the date, fetches a
 * RecordTimeDTO from the Standby API and replaces the shared recordTimeDTO field. The edit forms
 * rendered from that field submit it through the HandleValidSubmit* handlers. Each handler posts
 * to its own endpoint and, on success, reloads and re-renders the page, then asks the captured
 * TimeRecordList child to refresh. Navigation follows the same reload path and also refreshes the
 * SallarySummary child. The component subscribes to NotifierService when it initializes and
 * unsubscribes in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using PWA.Client.Utilities;
using PWA.Client.Shared;
using PWA.Client.Shared.ResourceFiles;
using PWA.Shared;
using System.Net.Http.Json;

namespace PWA.Client.Pages
{
    /// <summary>
    /// The page needs an authenticated user and answers two routes; the second binds its segment to
    /// the date parameter as a raw string, which LoadData later sends to the API unchanged.
    /// </summary>
    [Authorize]
    [Route("/standby")]
    [Route("/standby/{date}")]
    public class Standby : ComponentBase, IDisposable
    {
        [Inject] HttpClient Http { get; set; }
        [Inject] IStringLocalizer<Resource> Lang { get; set; }
        [Inject] NotifierService Notifier { get; set; }
        [Inject] Radzen.NotificationService NotificationService { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        [Inject] IAuthorizationService AuthorizationService { get; set; }
        /// <summary>
        /// otherDescription starts empty.
        /// </summary>
        private string otherDescription = "";
        /// <summary>
        /// Inline style for the message div: hidden after every LoadData, set to red text when a
        /// submit fails.
        /// </summary>
        private string messageStyles = "visibility:hidden";
        /// <summary>
        /// Passed to TimeRecordList as timeRecordType on every render.
        /// </summary>
        private string type = "standby";
        /// <summary>
        /// Stays empty here and is copied into recordTimeDTO.FormId on every LoadData, so a FormId
        /// set by changeFormId lasts only until the next reload.
        /// </summary>
        private string formId = string.Empty;

        /// <summary>
        /// Holds the yyyy-MM-dd string the page is showing; the route fills it, and LoadData and
        /// the navigation handlers overwrite it.
        /// </summary>
        [Parameter]
        public string date { get; set; } = string.Empty;

        /// <summary>
        /// authenticationStateTask is a Task&lt;AuthenticationState&gt; property.
        /// </summary>
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        /// <summary>
        /// Shared by all three EditForms as their Model. LoadData replaces the whole object, and
        /// EditForm builds a fresh EditContext when its Model reference changes.
        /// </summary>
        private RecordTimeDTO recordTimeDTO = new RecordTimeDTO();
        private bool isAbsence;
        /// <summary>
        /// Set to true when a submit throws an exception other than a missing access token.
        /// </summary>
        private bool disabled;
        private string message;
        /// <summary>
        /// Holds the most recent key/value pair received from NotifierService.
        /// </summary>
        private (string key, int value) lastNotification;

        /// <summary>
        /// Both child references are assigned by AddComponentReferenceCapture when the render tree
        /// is applied, so they stay null until the first render. The refresh helpers rely on them
        /// being set.
        /// </summary>
        TimeRecordList timeRecordList;
        SallarySummary sallarySummary;

        /// <summary>
        /// Builds the page in five stacked blocks: a navigation header, a standby-week form or
        /// confirmation, a title with an error-message line, the main time-record form, and the
        /// TimeRecordList, optional approve form and SallarySummary. Sequence numbers are fixed
        /// constants so the renderer can diff successive renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Picks the main submit button's caption from the record item type. The values 2, 3
            // and 4 have their own labels; any other value, including an unset one, falls back to
            // StartHome.
            string currentTimeRecordItemType = recordTimeDTO.CurrentTimeRecordItemType switch
            {
                2 => Lang["StartAssignment"],
                3 => Lang["EndAssignment"],
                4 => Lang["EndHome"],
                _ => Lang["StartHome"]
            };
            // The month number and DayOfWeek value are cast to the MonthName and WeekDays enums,
            // so the label text is their member names, formatted as day name, day number with a
            // period, month name and year.
            string monthName = ((MonthName)recordTimeDTO.DateActive.Month).ToString();
            string dayName = ((WeekDays)recordTimeDTO.DateActive.DayOfWeek).ToString();
            string dateLabel = dayName + " " + recordTimeDTO.DateActive.Day + ". " + monthName + " " + recordTimeDTO.DateActive.Year;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-1");
            builder.OpenElement(6, "button");
            // The previous-day button is always shown.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigatePrev));
            builder.AddMarkupContent(8, "<span class=\"oi oi-arrow-thick-left\"></span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n        ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-2 text-left");
            builder.AddContent(12, Lang["Week"]);
            builder.AddContent(13, " ");
            builder.AddContent(14, recordTimeDTO.WeekNumber);
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n        ");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-6 text-center");
            builder.AddContent(18, dateLabel);
            builder.AddMarkupContent(19, "<br>");
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n        ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-2 text-right");
            builder.AddContent(23, Lang["Now"]);
            builder.AddContent(24, " ");
            // Shows the time part of DateActive as returned by the API, in 24-hour form.
            builder.AddContent(25, recordTimeDTO.DateActive.ToString("HH:mm"));
            builder.CloseElement();
            builder.AddMarkupContent(26, "\r\n        ");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-1");
            // The next-day button only appears while the shown day is before today. Once
            // DateActive falls on the current date, the column stays empty and the user cannot
            // page forward.
            if (recordTimeDTO.DateActive.Date < DateTime.Now.Date)
            {
                builder.OpenElement(29, "button");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateNext));
                builder.AddMarkupContent(31, "<span class=\"oi oi-arrow-thick-right\"></span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(32, "\r\n    ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col-12 text-center");
            // Offers the register-standby-day button until the API reports IsStandbyWeekSet; after
            // that only a success alert is shown.
            if (!recordTimeDTO.IsStandbyWeekSet)
            {
                builder.OpenComponent<EditForm>(37);
                builder.AddAttribute(38, "Model", recordTimeDTO);
                builder.AddAttribute(39, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmitStandByWeek));
                // The form body has just a submit button, so no validator is attached and
                // submission always reaches HandleValidSubmitStandByWeek.
                builder.AddAttribute(40, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenElement(41, "div");
                    formBuilder.AddAttribute(42, "class", "form-group");
                    formBuilder.OpenElement(43, "button");
                    formBuilder.AddAttribute(44, "type", "submit");
                    formBuilder.AddAttribute(45, "class", "btn btn-sq-lg btn-info");
                    formBuilder.AddContent(46, Lang["RegisterStandByDay"]);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "alert alert-success col-6 offset-3");
                builder.AddAttribute(49, "role", "alert");
                builder.AddContent(50, Lang["StandByDayRegisteredForDate"]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(51, "\r\n    ");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "row");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "text-center col-12");
            builder.OpenElement(56, "h1");
            builder.AddContent(57, Lang["StandByAssignment"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(126, "div");
            // The text shows only once a failing handler sets messageStyles to a colour; LoadData
            // hides it again.
            builder.AddAttribute(127, "style", messageStyles);
            builder.AddContent(128, message);
            builder.CloseElement();

            builder.AddMarkupContent(58, "\r\n    ");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "row");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "text-center col-12");
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "form-group");
            // The main form validates recordTimeDTO with data annotations before HandleValidSubmit
            // runs; failed rules show through the ValidationMessage below.
            builder.OpenComponent<EditForm>(65);
            builder.AddAttribute(66, "Model", recordTimeDTO);
            builder.AddAttribute(67, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddAttribute(68, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(69);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(70, "\r\n                    ");
                formBuilder.OpenElement(71, "input");
                formBuilder.AddAttribute(72, "type", "hidden");
                // The hidden input round-trips DateActive with BindConverter formatting, so the
                // posted model keeps the day that was loaded.
                formBuilder.AddAttribute(73, "value", BindConverter.FormatValue(recordTimeDTO.DateActive));
                formBuilder.AddAttribute(74, "onchange", EventCallback.Factory.CreateBinder(this, value => recordTimeDTO.DateActive = value, recordTimeDTO.DateActive));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(75, "\r\n                    ");
                formBuilder.OpenElement(76, "div");
                formBuilder.AddAttribute(77, "class", "form-group");
                formBuilder.OpenElement(78, "label");
                formBuilder.AddAttribute(79, "class", "control-label");
                formBuilder.AddAttribute(80, "for", "CustomerName");
                formBuilder.AddContent(81, Lang["CustomerName"]);
                formBuilder.CloseElement();
                // The customer name is editable only while it is null or empty. Once the reloaded
                // DTO carries a name, it is shown in bold and can no longer be changed here.
                if (string.IsNullOrEmpty(recordTimeDTO.CustomerName))
                {
                    formBuilder.OpenComponent<InputText>(82);
                    formBuilder.AddAttribute(83, "id", "CustomerName");
                    formBuilder.AddAttribute(84, "class", "form-control");
                    formBuilder.AddAttribute(85, "Value", recordTimeDTO.CustomerName);
                    formBuilder.AddAttribute(86, "ValueChanged", EventCallback.Factory.Create<string>(this, value => recordTimeDTO.CustomerName = value));
                    // ValueExpression lets InputText and validation find CustomerName as a field
                    // of the EditContext, so its validation errors attach to this input.
                    formBuilder.AddAttribute(87, "ValueExpression", (Expression<Func<string>>)(() => recordTimeDTO.CustomerName));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(88, "\r\n                            ");
                    formBuilder.OpenComponent<ValidationMessage<string>>(89);
                    formBuilder.AddAttribute(90, "For", (Expression<Func<string>>)(() => recordTimeDTO.CustomerName));
                    formBuilder.CloseComponent();
                }
                else
                {
                    formBuilder.OpenElement(91, "div");
                    formBuilder.AddAttribute(92, "class", "font-weight-bold");
                    formBuilder.AddContent(93, recordTimeDTO.CustomerName);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(94, "\r\n                    ");
                formBuilder.OpenElement(95, "div");
                formBuilder.AddAttribute(96, "class", "form-group");
                formBuilder.OpenElement(97, "button");
                formBuilder.AddAttribute(98, "type", "submit");
                formBuilder.AddAttribute(99, "class", "btn btn-sq-lg btn-primary");
                formBuilder.AddMarkupContent(100, "<span class=\"oi oi-media-play\"></span><br>");
                // The button caption is the label chosen at the top of this method from
                // CurrentTimeRecordItemType.
                formBuilder.AddContent(101, currentTimeRecordItemType);
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(102, "\r\n    ");
            builder.OpenComponent<TimeRecordList>(103);
            builder.AddAttribute(104, "timeRecordType", type);
            // Both children get the current date string as dateRequest on each render, so a
            // re-render after navigation hands them the new day.
            builder.AddAttribute(105, "dateRequest", date);
            // Captures the rendered TimeRecordList instance into timeRecordList for
            // RefreshTimeRecordList.
            builder.AddComponentReferenceCapture(106, value => timeRecordList = (TimeRecordList)value);
            builder.CloseComponent();

            // The approve form is rendered only while the API reports at least one unapproved
            // record. With a count of 0 or less the block is omitted.
            if (recordTimeDTO.UnapprovedRecordCount > 0)
            {
                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "row");
                builder.OpenElement(109, "div");
                builder.AddAttribute(110, "class", "text-center col-12");
                builder.OpenComponent<EditForm>(111);
                builder.AddAttribute(112, "Model", recordTimeDTO);
                builder.AddAttribute(113, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmitApproveDay));
                builder.AddAttribute(114, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenElement(115, "div");
                    formBuilder.AddAttribute(116, "class", "form-group");
                    formBuilder.OpenElement(117, "button");
                    formBuilder.AddAttribute(118, "type", "submit");
                    // The click handler sets FormId on the shared model to the standby-week value;
                    // the form then submits the same model to HandleValidSubmitApproveDay.
                    formBuilder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, changeFormId));
                    formBuilder.AddAttribute(120, "class", "btn btn-info");
                    formBuilder.AddContent(121, Lang["ApproveHours"]);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenComponent<SallarySummary>(122);
            builder.AddAttribute(123, "dateRequest", date);
            // salaryReportType is passed as the literal 4.
            builder.AddAttribute(124, "salaryReportType", 4);
            builder.AddComponentReferenceCapture(125, value => sallarySummary = (SallarySummary)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Subscribes to NotifierService before the first load; Dispose removes the handler again.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Notifier.Notify += OnNotify;

            await LoadData();
        }

        /// <summary>
        /// Resolves which day to fetch, then replaces recordTimeDTO with the server's version. It
        /// is called on first load, after every successful submit, and after navigation.
        /// </summary>
        private async Task LoadData()
        {
            // An empty or null date, or the MinValue string "0001-01-01", means no usable date. In
            // that case the DateActive already held by the DTO is reused if it is later than
            // DateTime.MinValue; otherwise today's date in yyyy-MM-dd form is used.
            if (string.IsNullOrEmpty(date) || date == DateTime.MinValue.ToString("yyyy-MM-dd"))
            {
                if (recordTimeDTO.DateActive > DateTime.MinValue)
                {
                    date = recordTimeDTO.DateActive.ToString("yyyy-MM-dd");
                }
                else if (string.IsNullOrEmpty(date) || date == DateTime.MinValue.ToString("yyyy-MM-dd"))
                {
                    date = DateTime.Now.ToString("yyyy-MM-dd");
                }
            }
            // The date string is appended to the query without further checks. GetFromJsonAsync
            // throws on a non-success status, which the calling handlers' catch blocks turn into
            // the error message.
            recordTimeDTO = await Http.GetFromJsonAsync<RecordTimeDTO>("/api/Standby/GetAsync?date=" + date);
            messageStyles = "visibility:hidden";
            // CurrentPage and FormId are restamped after every fetch because the deserialized
            // object replaces the previous one with whatever the server sent.
            recordTimeDTO.CurrentPage = "standby";
            recordTimeDTO.FormId = formId;
        }

        /// <summary>
        /// Asks the captured TimeRecordList to reload its own data; callers invoke it after
        /// StateHasChanged so the child has the current parameters first.
        /// </summary>
        private async Task RefreshTimeRecordList()
        {
            await timeRecordList.Refresh();
        }

        /// <summary>
        /// Same as above for the salary summary; only the navigation handlers call it.
        /// </summary>
        private async Task RefreshSallarySummary()
        {
            await sallarySummary.Refresh();
        }

        /// <summary>
        /// Posts the main form's model. On success it reloads, re-renders, then refreshes the list.
        /// On a failure status it shows the server's validation messages.
        /// </summary>
        private async Task HandleValidSubmit(EditContext editContext)
        {
            try
            {
                var response = await Http.PostAsJsonAsync("/api/Standby/PostAsync", (RecordTimeDTO)editContext.Model);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                }
                else
                {
                    messageStyles = "color:red";
                    // The error body is read as a map from field name to message list, and all
                    // messages are flattened and joined with spaces. For example,
                    // {"CustomerName":["Required."],"Date":["Bad","Late"]} becomes "Required. Bad
                    // Late".
                    message = string.Join(" ", (await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>()).SelectMany(field => field.Value));
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                // A missing or expired token sends the browser to the authentication flow via
                // Redirect, so no error message is set.
                exception.Redirect();
            }
            catch (Exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }

        /// <summary>
        /// Marks the model as coming from the standby page and the standby-week form before posting
        /// it to the add-standby-week endpoint. Only a success status triggers the reload; other
        /// statuses leave the page as it was.
        /// </summary>
        private async Task HandleValidSubmitStandByWeek(EditContext editContext)
        {
            try
            {
                var dto = (RecordTimeDTO)editContext.Model;
                dto.CurrentPage = "standby";
                dto.FormId = "standbyWeek";
                var response = await Http.PostAsJsonAsync("/api/Standby/PostAddStandbyWeekAsync", dto);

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
            catch (Exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }

        /// <summary>
        /// Parses text such as "01:30" into a TimeSpan of one hour thirty minutes. Input TryParse
        /// rejects leaves TimeRecordDetailsTime at its previous value.
        /// </summary>
        private void SetTimeRecordDetailsTime(string value)
        {
            if (TimeSpan.TryParse(value, out var timeRecordDetailsTime))
            {
                recordTimeDTO.TimeRecordDetailsTime = timeRecordDetailsTime;
            }
        }

        /// <summary>
        /// Copies DateStart into DateStartString with ToString() before posting. On success it
        /// reloads, refreshes the list and shows a two-second Radzen success toast about the
        /// changed start time.
        /// </summary>
        private async Task HandleValidSubmitDateStart(EditContext editContext)
        {
            try
            {
                var dto = (RecordTimeDTO)editContext.Model;
                dto.DateStartString = dto.DateStart.ToString();
                var response = await Http.PostAsJsonAsync("/api/Standby/PostDateStartAsync", dto);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new Radzen.NotificationMessage { Severity = Radzen.NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["StartHomeChanged"], Duration = 2000 };
                    NotificationService.Notify(message);
                }

                var result = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception e)
            {
                disabled = true;
                messageStyles = "color:red";
                // The message is the localized error text followed directly by the exception's
                // string form.
                message = Lang["ErrorProcessingForm"] + e;
            }
        }

        /// <summary>
        /// Same flow as the start-date handler, but for DateStartFirstCustomer and its string copy,
        /// with the assignment-start toast.
        /// </summary>
        private async Task HandleValidSubmitDateStartFirstCustomer(EditContext editContext)
        {
            try
            {
                var dto = (RecordTimeDTO)editContext.Model;
                dto.DateStartFirstCustomerString = dto.DateStartFirstCustomer.ToString();
                var response = await Http.PostAsJsonAsync("/api/Standby/PostDateStartFirstCustomerAsync", dto);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new Radzen.NotificationMessage { Severity = Radzen.NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["StartAssignmentChanged"], Duration = 2000 };
                    NotificationService.Notify(message);
                }

                var result = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception e)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"] + e;
            }
        }

        /// <summary>
        /// Same flow for DateEndLastCustomer, posting to the end-of-assignment endpoint and
        /// toasting EndAssignmentChanged.
        /// </summary>
        private async Task HandleValidSubmitDateEndLastCustomer(EditContext editContext)
        {
            try
            {
                var dto = (RecordTimeDTO)editContext.Model;
                dto.DateEndLastCustomerString = dto.DateEndLastCustomer.ToString();
                var response = await Http.PostAsJsonAsync("/api/Standby/PostDateEndLastCustomerAsync", dto);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new Radzen.NotificationMessage { Severity = Radzen.NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndAssignmentChanged"], Duration = 2000 };
                    NotificationService.Notify(message);
                }

                var result = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception e)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"] + e;
            }
        }

        /// <summary>
        /// Same flow for DateCompleted, posting to the completed endpoint and toasting
        /// EndHomeChanged.
        /// </summary>
        private async Task HandleValidSubmitDateCompleted(EditContext editContext)
        {
            try
            {
                var dto = (RecordTimeDTO)editContext.Model;
                dto.DateCompletedString = dto.DateCompleted.ToString();
                var response = await Http.PostAsJsonAsync("/api/Standby/PostDateCompletedAsync", dto);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshTimeRecordList();
                    var message = new Radzen.NotificationMessage { Severity = Radzen.NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndHomeChanged"], Duration = 2000 };
                    NotificationService.Notify(message);
                }

                var result = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception e)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"] + e;
            }
        }

        /// <summary>
        /// Posts the model as it stands, including any FormId set by changeFormId, to the
        /// approve-day endpoint. After a successful approval the reload usually returns fewer
        /// unapproved records, so the approve form may disappear.
        /// </summary>
        private async Task HandleValidSubmitApproveDay(EditContext editContext)
        {
            try
            {
                var dto = (RecordTimeDTO)editContext.Model;
                var response = await Http.PostAsJsonAsync("/api/Standby/PostApproveDayAsync", dto);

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
            catch (Exception)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }
        /// <summary>
        /// Records the pair and requests a re-render of this page.
        /// </summary>
        public async Task OnNotify(string key, int value)
        {
            // notifications can arrive at any time; must use InvokeAsync
            // to marshal the call to the render thread
            await InvokeAsync(() =>
            {
                lastNotification = (key, value);
                StateHasChanged();
            });
        }
        /// <summary>
        /// Runs from the approve button's click, changing only the model's FormId; the field formId
        /// is left untouched.
        /// </summary>
        private void changeFormId()
        {
            recordTimeDTO.FormId = "standbyWeek";
        }
        /// <summary>
        /// Moves to the day the server reported as DatePrevious, reloads, and re-renders so both
        /// children receive the new dateRequest. It then refreshes the list and the salary summary
        /// in that order.
        /// </summary>
        private async Task NavigatePrev()
        {
            date = recordTimeDTO.DatePrevious.ToString("yyyy-MM-dd");
            await LoadData();
            StateHasChanged();
            await RefreshTimeRecordList();
            await RefreshSallarySummary();
        }
        /// <summary>
        /// The mirror of NavigatePrev using DateNext. The button that calls it exists only for days
        /// before today.
        /// </summary>
        private async Task NavigateNext()
        {
            date = recordTimeDTO.DateNext.ToString("yyyy-MM-dd");
            await LoadData();
            StateHasChanged();
            await RefreshTimeRecordList();
            await RefreshSallarySummary();
        }
        /// <summary>
        /// Detaches OnNotify so the notifier no longer holds this component or calls
        /// StateHasChanged on it after it leaves the page.
        /// </summary>
        public void Dispose()
        {
            Notifier.Notify -= OnNotify;
        }
    }
}
