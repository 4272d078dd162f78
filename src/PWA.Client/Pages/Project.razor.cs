/*
 * Renders a day page for recording time against project tasks. It has a header with previous and
 * next arrows, a start form for picking a task or, while a task runs, an end form that takes a
 * comment, and a child time list below. LoadData turns the date parameter into a request and
 * replaces the whole RecordProjectTimeDTO with the server's copy, so each render and submit works
 * on the latest fetched model. Navigation and each successful submit follow one order: reload
 * data, re-render, then tell the captured ProjectTimeList to refresh. Notifier events are
 * subscribed on init, removed in Dispose, and trigger re-renders through the dispatcher.
 */
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Authorization;
using Radzen;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.WebUtilities;
using PWA.Client.Shared;
using PWA.Client.Shared.ResourceFiles;
using PWA.Client.Utilities;
using PWA.Shared;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PWA.Client.Pages
{
    /// <summary>
    /// The page is reachable both as /project and /project/{date}. The date segment binds to the
    /// date parameter, which LoadData puts into the query string unchanged, or replaces with a
    /// fallback when it is empty.
    /// </summary>
    [Authorize]
    [Route("/project")]
    [Route("/project/{date}")]

    public class Project : ComponentBase, IDisposable
    {
        private bool isAbsence;
        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private IStringLocalizer<Resource> Lang { get; set; }

        /// <summary>
        /// Set to true by the error paths of the submit handlers.
        /// </summary>
        private bool disabled = false;
        private string? otherDescription = "";
        /// <summary>
        /// Text for the message div. It is filled from server validation errors or a localized
        /// error string.
        /// </summary>
        private string message;
        /// <summary>
        /// Inline style for the message div. It starts hidden, switches to red text on failure, and
        /// LoadData sets it back to hidden on every fetch.
        /// </summary>
        private string messageStyles = "visibility:hidden";

        [Inject]
        private NotifierService? Notifier { get; set; }

        /// <summary>
        /// Radzen service that shows the success notices in the date update handlers.
        /// </summary>
        [Inject]
        private NotificationService? NotificationService { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }

        /// <summary>
        /// Holds the day to load as yyyy-MM-dd text. Besides the route, the navigation handlers and
        /// LoadData's fallback also overwrite it.
        /// </summary>
        [Parameter]
        public string date { get; set; } = string.Empty;

        /// <summary>
        /// Key and value of the most recent Notifier event, written by OnNotify.
        /// </summary>
        private (string key, int value) lastNotification;

        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }

        private Task<AuthenticationState> authenticationStateTask { get; set; }

        /// <summary>
        /// Model for the whole page: DateActive, WeekNumber, the previous and next dates, the task
        /// list and the running task all come from it. LoadData replaces the instance instead of
        /// updating it, so unsaved edits on the old object are dropped after a reload.
        /// </summary>
        private RecordProjectTimeDTO recordProjectTimeDTO = new RecordProjectTimeDTO();

        private string type = "project";

        /// <summary>
        /// LoadData copies this into the model's FormId after every fetch.
        /// </summary>
        private string formId = string.Empty;



        public List<ProjectList> ProjectList { get; set; } = new List<ProjectList>();
        public ProjectTaskTimeDTO ProjectTaskTime { get; set; } = null;

        /// <summary>
        /// Stays null until CaptureProjectTimeList runs after the child's first render. Refresh
        /// calls depend on the page having rendered once.
        /// </summary>
        private ProjectTimeList projectTimeList = null;

        /// <summary>
        /// Builds the markup by hand. Blazor's diffing matches frames between renders by these
        /// sequence numbers, so each call site keeps its constant, and an existing number should
        /// not be changed when markup is added.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The month number and the DayOfWeek value are cast to the MonthName and WeekDays
            // enums, and the member names become the label. For example, DayOfWeek 3, day 5 and
            // month 3 produce the WeekDays name for 3, then "5.", then the MonthName name for 3,
            // then the year.
            string month = ((MonthName)recordProjectTimeDTO.DateActive.Month).ToString();
            string day = ((WeekDays)recordProjectTimeDTO.DateActive.DayOfWeek).ToString();
            string dateText = day + " " + recordProjectTimeDTO.DateActive.Day.ToString() + ". " + month + " " + recordProjectTimeDTO.DateActive.Year.ToString();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-1");
            builder.OpenElement(6, "button");
            // The previous arrow is always drawn. NavigatePrev moves to the server-supplied
            // DatePrevious.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigatePrev));
            builder.AddMarkupContent(8, "<span class=\"oi oi-arrow-thick-left\"></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-2 text-left");
            builder.AddContent(12, Lang["Week"]);
            builder.AddContent(13, " ");
            builder.AddContent(14, recordProjectTimeDTO.WeekNumber);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-6 text-center");
            builder.AddContent(18, dateText);
            builder.AddMarkupContent(19, "<br>");
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-2 text-right");
            builder.AddContent(23, Lang["Now"]);
            builder.AddContent(24, " ");
            // Shows the time of day carried by DateActive as returned by the server, in 24-hour
            // format.
            builder.AddContent(25, recordProjectTimeDTO.DateActive.ToString("HH:mm"));
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-1");
            // The next arrow is drawn only when the active day is before today's local date, so
            // the user can't step beyond today. The surrounding col-1 div is still emitted, which
            // keeps the row's column layout.
            if (recordProjectTimeDTO.DateActive.Date < DateTime.Now.Date)
            {
                builder.OpenElement(29, "button");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateNext));
                builder.AddMarkupContent(31, "<span class=\"oi oi-arrow-thick-right\"></span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "text-center col-12");
            builder.OpenElement(37, "h1");
            builder.AddContent(38, Lang["Project"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The message div is always rendered. Its visibility is controlled only through
            // messageStyles.
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "style", messageStyles);
            builder.AddContent(140, message);
            builder.CloseElement();

            // A null ProjectTaskTimeDTO means no task is running, so the start form is shown;
            // otherwise the end form for the running task appears. Both forms submit the same
            // model through HandleValidSubmit, and only their child content differs.
            if (recordProjectTimeDTO.ProjectTaskTimeDTO == null)
            {
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "row");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "text-center col-12");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "form-group text-center");
                builder.OpenComponent<EditForm>(45);
                builder.AddAttribute(46, "Model", recordProjectTimeDTO);
                builder.AddAttribute(47, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                builder.AddAttribute(48, "ChildContent", (RenderFragment<EditContext>)StartTaskFormContent);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "row");
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "text-center col-12");
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "form-group");
                builder.OpenComponent<EditForm>(94);
                builder.AddAttribute(95, "Model", recordProjectTimeDTO);
                builder.AddAttribute(96, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                builder.AddAttribute(97, "ChildContent", (RenderFragment<EditContext>)EndTaskFormContent);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The day's time list takes no parameters. Its instance is captured after render so
            // handlers can ask it to refresh once new data is loaded.
            builder.OpenComponent<ProjectTimeList>(136);
            builder.AddComponentReferenceCapture(137, CaptureProjectTimeList);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Content for the start form: a hidden input bound to DateActive, a select over the day's
        /// ProjectList bound to ProjectTaskId, and a start submit button. All fields bind straight
        /// to recordProjectTimeDTO.
        /// </summary>
        private RenderFragment StartTaskFormContent(EditContext context)
        {
            return formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(49);
                formBuilder.CloseComponent();

                formBuilder.OpenElement(51, "input");
                formBuilder.AddAttribute(52, "type", "hidden");
                // This is the hand-written form of @bind on a hidden input. BindConverter formats
                // DateActive for the value attribute, the binder parses changes back, and
                // SetUpdatesAttributeName tells the renderer that the event updates value.
                formBuilder.AddAttribute(53, "value", BindConverter.FormatValue(recordProjectTimeDTO.DateActive));
                formBuilder.AddAttribute(54, "onchange", EventCallback.Factory.CreateBinder(this, (DateTimeOffset value) => recordProjectTimeDTO.DateActive = value, recordProjectTimeDTO.DateActive));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();

                formBuilder.OpenElement(56, "div");
                formBuilder.AddAttribute(57, "class", "form-group text-center");
                formBuilder.OpenElement(58, "div");
                formBuilder.AddAttribute(59, "class", "row justify-content-center");
                formBuilder.OpenElement(60, "div");
                formBuilder.AddAttribute(61, "class", "col-lg-6");
                formBuilder.OpenElement(62, "label");
                formBuilder.AddAttribute(63, "class", "control-label");
                formBuilder.AddAttribute(64, "for", "CustomerName");
                formBuilder.AddContent(65, Lang["CustomerName"]);
                formBuilder.CloseElement();

                formBuilder.OpenComponent<InputSelect<int>>(67);
                formBuilder.AddAttribute(68, "class", "form-control w-lg-50 valid");
                // InputSelect needs Value, ValueChanged and ValueExpression together, as
                // @bind-Value would generate. The expression lets the EditContext identify the
                // ProjectTaskId field for validation messages.
                formBuilder.AddAttribute(69, "Value", recordProjectTimeDTO.ProjectTaskId);
                formBuilder.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<int>(this, value => recordProjectTimeDTO.ProjectTaskId = value));
                formBuilder.AddAttribute(71, "ValueExpression", (Expression<Func<int>>)(() => recordProjectTimeDTO.ProjectTaskId));
                formBuilder.AddAttribute(72, "ChildContent", (RenderFragment)(optionBuilder =>
                {
                    // A null list renders a select with no options. Each option's value is the
                    // ProjectTaskId written back to the model, and its label joins customer,
                    // project and task title with " - ".
                    if (recordProjectTimeDTO?.ProjectList != null)
                    {
                        foreach (var item in recordProjectTimeDTO.ProjectList)
                        {
                            optionBuilder.OpenElement(73, "option");
                            optionBuilder.AddAttribute(74, "value", item.ProjectTaskId);
                            optionBuilder.AddContent(75, item.CustomerName);
                            optionBuilder.AddContent(76, " - ");
                            optionBuilder.AddContent(77, item.ProjectName);
                            optionBuilder.AddContent(78, " - ");
                            optionBuilder.AddContent(79, item.TaskTitle);
                            optionBuilder.CloseElement();
                        }
                    }
                }));
                formBuilder.CloseComponent();

                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                formBuilder.OpenElement(81, "div");
                formBuilder.AddAttribute(82, "class", "form-group");
                formBuilder.OpenElement(83, "button");
                formBuilder.AddAttribute(84, "type", "submit");
                formBuilder.AddAttribute(85, "class", "btn btn-sq-lg btn-primary");
                formBuilder.AddMarkupContent(86, "<span class=\"oi oi-media-play\"></span><br>");
                formBuilder.AddContent(87, Lang["StartTask"]);
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            };
        }

        /// <summary>
        /// Content for the end form: it names the running task's customer, project and title, binds
        /// a text area to its Comments, and has a stop submit button. ProjectTaskTimeDTO is
        /// dereferenced without a null check, which relies on BuildRenderTree choosing this form
        /// only when it is set.
        /// </summary>
        private RenderFragment EndTaskFormContent(EditContext context)
        {
            return formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(98);
                formBuilder.CloseComponent();

                formBuilder.OpenElement(100, "input");
                formBuilder.AddAttribute(101, "type", "hidden");
                formBuilder.AddAttribute(102, "value", BindConverter.FormatValue(recordProjectTimeDTO.DateActive));
                formBuilder.AddAttribute(103, "onchange", EventCallback.Factory.CreateBinder(this, (DateTimeOffset value) => recordProjectTimeDTO.DateActive = value, recordProjectTimeDTO.DateActive));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();

                formBuilder.OpenElement(105, "div");
                formBuilder.AddAttribute(106, "class", "text-center");
                formBuilder.OpenElement(107, "div");
                formBuilder.AddContent(108, recordProjectTimeDTO.ProjectTaskTimeDTO.CustomerName);
                formBuilder.CloseElement();
                formBuilder.OpenElement(110, "div");
                formBuilder.AddContent(111, recordProjectTimeDTO.ProjectTaskTimeDTO.ProjectName);
                formBuilder.AddContent(112, " - ");
                formBuilder.AddContent(113, recordProjectTimeDTO.ProjectTaskTimeDTO.ProjectTaskTitle);
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                formBuilder.OpenElement(115, "div");
                formBuilder.AddAttribute(116, "class", "form-group text-center");
                formBuilder.OpenElement(117, "label");
                formBuilder.AddAttribute(118, "class", "control-label");
                formBuilder.AddAttribute(119, "for", "Comments");
                formBuilder.AddContent(120, Lang["Comment"]);
                formBuilder.CloseElement();
                formBuilder.OpenComponent<InputTextArea>(122);
                formBuilder.AddAttribute(123, "class", "w-100 h-100");
                formBuilder.AddAttribute(124, "rows", "5");
                // The value expression points at the nested ProjectTaskTimeDTO, so the EditContext
                // treats Comments as a field of that nested object, not of the top-level model.
                formBuilder.AddAttribute(125, "Value", recordProjectTimeDTO.ProjectTaskTimeDTO.Comments);
                formBuilder.AddAttribute(126, "ValueChanged", EventCallback.Factory.Create<string>(this, value => recordProjectTimeDTO.ProjectTaskTimeDTO.Comments = value));
                formBuilder.AddAttribute(127, "ValueExpression", (Expression<Func<string>>)(() => recordProjectTimeDTO.ProjectTaskTimeDTO.Comments));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(129, "div");
                formBuilder.AddAttribute(130, "class", "form-group");
                formBuilder.OpenElement(131, "button");
                formBuilder.AddAttribute(132, "type", "submit");
                formBuilder.AddAttribute(133, "class", "btn btn-sq-lg btn-primary");
                formBuilder.AddMarkupContent(134, "<span class=\"oi oi-media-stop\"></span><br>");
                formBuilder.AddContent(135, Lang["EndTask"]);
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            };
        }

        /// <summary>
        /// Receives the child instance from AddComponentReferenceCapture and keeps it for later
        /// Refresh calls.
        /// </summary>
        private void CaptureProjectTimeList(object value)
        {
            projectTimeList = (ProjectTimeList)value;
        }

        /// <summary>
        /// Steps to the day the server reported as previous. It sets the date text, reloads,
        /// re-renders so the header and forms show the new day, and then refreshes the list. The
        /// address bar keeps its current route.
        /// </summary>
        private async Task NavigatePrev()
        {
            date = recordProjectTimeDTO.DatePrevious.ToString("yyyy-MM-dd");
            await LoadData();
            StateHasChanged();
            await RefreshProjectTimeList();
        }

        /// <summary>
        /// Mirror of NavigatePrev using DateNext. It is reachable only while the next arrow is
        /// shown, which happens for days before today.
        /// </summary>
        private async Task NavigateNext()
        {
            date = recordProjectTimeDTO.DateNext.ToString("yyyy-MM-dd");
            await LoadData();
            StateHasChanged();
            await RefreshProjectTimeList();
        }

        /// <summary>
        /// The handler is attached before the first load, so a Notifier event raised while the
        /// request is pending still reaches this page. Dispose removes it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Notifier.Notify += OnNotify;
            await LoadData();
        }

        /// <summary>
        /// An empty date, or one equal to MinValue's text, falls back first to the current model's
        /// DateActive if that is later than MinValue, and otherwise to today. For example, opening
        /// /project with DateActive still at MinValue sets date to today's yyyy-MM-dd before the
        /// request.
        /// </summary>
        private async Task LoadData()
        {
            if (String.IsNullOrEmpty(date) || date == DateTimeOffset.MinValue.ToString("yyyy-MM-dd"))
            {
                if (recordProjectTimeDTO.DateActive > DateTimeOffset.MinValue)
                {
                    date = recordProjectTimeDTO.DateActive.ToString("yyyy-MM-dd");
                }
                else if (string.IsNullOrEmpty(date) || date == DateTimeOffset.MinValue.ToString("yyyy-MM-dd"))
                {
                    date = DateTimeOffset.Now.ToString("yyyy-MM-dd");
                }
            }

            // The response is deserialized into a new instance that replaces the field.
            recordProjectTimeDTO = await Http.GetFromJsonAsync<RecordProjectTimeDTO>("/api/Project/GetAsync?date=" + date);
            // Each fetch hides any earlier error, and CurrentPage and FormId are set on the new
            // instance so the next submit carries them.
            messageStyles = "visibility:hidden";
            recordProjectTimeDTO.CurrentPage = "project";
            recordProjectTimeDTO.FormId = formId;
        }

        /// <summary>
        /// Requires projectTimeList to have been captured by an earlier render.
        /// </summary>
        private async Task RefreshProjectTimeList()
        {
            await projectTimeList.Refresh();
        }

        /// <summary>
        /// Posts the EditForm's model, which is the recordProjectTimeDTO bound above, to PostAsync.
        /// On success the reload sequence runs, and the re-render switches between the start and
        /// end forms according to the fetched ProjectTaskTimeDTO.
        /// </summary>
        private async Task HandleValidSubmit(EditContext editContext)
        {
            try
            {
                var response = await Http.PostAsJsonAsync<RecordProjectTimeDTO>("/api/Project/PostAsync", (RecordProjectTimeDTO)editContext.Model);
                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshProjectTimeList();

                }
                else
                {
                    messageStyles = "color:red";
                    // A non-success body is read as a map from field name to messages, and every
                    // message is joined with spaces. For example,
                    // {"ProjectTaskId":["A","B"],"Comments":["C"]} shows "A B C" in red.
                    message = string.Join(" ", (await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>()).SelectMany(field => field.Value));
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                // With no usable access token, Redirect sends the browser to sign in, so no page
                // message is set.
                exception.Redirect();
            }
            catch (Exception e)
            {
                // Any other failure, including a response body that does not deserialize into the
                // expected map, lands here and shows the localized error.
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }

        /// <summary>
        /// Casts the EditContext model to RecordTimeDTO and stamps CurrentPage and FormId
        /// "standbyWeek" before posting. If the model is another type, the cast throws and the
        /// generic catch shows the error. A non-success status leaves the page as it was, with no
        /// message.
        /// </summary>
        private async Task HandleValidSubmitStandByWeek(EditContext editContext)
        {
            try
            {
                var recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.CurrentPage = "project";
                recordTimeDTO.FormId = "standbyWeek";

                var response = await Http.PostAsJsonAsync<RecordTimeDTO>("/api/Project/PostAddStandbyWeekAsync", recordTimeDTO);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshProjectTimeList();

                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception e)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }

        #region Updates

        /// <summary>
        /// TimeSpan.TryParse accepts text such as "08:30" (8 hours 30 minutes). Text it cannot
        /// parse is ignored, and TimeRecordDetailsTime keeps its previous value.
        /// </summary>
        private void SetTimeRecordDetailsTime(string value)
        {
            if (TimeSpan.TryParse(value, out TimeSpan timeRecordDetailsTime))
            {
                recordProjectTimeDTO.TimeRecordDetailsTime = timeRecordDetailsTime;
            }
        }

        /// <summary>
        /// Posts the start-time change with its value also copied to DateStartString. On success it
        /// runs the reload sequence and then shows a Radzen success notice.
        /// </summary>
        private async Task HandleValidSubmitDateStart(EditContext editContext)
        {
            try
            {
                var recordTimeDTO = (RecordTimeDTO)editContext.Model;
                // ToString() without a format is used, so the text layout depends on the current
                // culture.
                recordTimeDTO.DateStartString = recordTimeDTO.DateStart.ToString();
                var response = await Http.PostAsJsonAsync<RecordTimeDTO>("/api/Project/PostDateStartAsync", recordTimeDTO);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshProjectTimeList();

                    // Duration is in milliseconds, so the notice stays for two seconds.
                    var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["StartHomeChanged"], Duration = 2000 };
                    NotificationService.Notify(message);

                }
                var problemDetails = await response.Content?.ReadFromJsonAsync<Dictionary<string, List<string>>>(); // if bad request -> get message
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception e)
            {
                disabled = true;
                messageStyles = "color:red";
                // Unlike HandleValidSubmit, this appends the exception's text to the localized
                // message, so the details appear on the page.
                message = Lang["ErrorProcessingForm"] + e;
            }
        }

        /// <summary>
        /// Same flow as HandleValidSubmitDateStart for DateStartFirstCustomer, with its own
        /// endpoint and notice text.
        /// </summary>
        private async Task HandleValidSubmitDateStartFirstCustomer(EditContext editContext)
        {
            try
            {
                var recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.DateStartFirstCustomerString = recordTimeDTO.DateStartFirstCustomer.ToString();

                var response = await Http.PostAsJsonAsync<RecordTimeDTO>("/api/Project/PostDateStartFirstCustomerAsync", recordTimeDTO);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshProjectTimeList();

                    var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["StartAssignmentChanged"], Duration = 2000 };
                    NotificationService.Notify(message);

                }
                var problemDetails = await response.Content?.ReadFromJsonAsync<Dictionary<string, List<string>>>(); // if bad request -> get message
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
        /// Same flow as HandleValidSubmitDateStart for DateEndLastCustomer, with its own endpoint
        /// and notice text.
        /// </summary>
        private async Task HandleValidSubmitDateEndLastCustomer(EditContext editContext)
        {
            try
            {
                var recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.DateEndLastCustomerString = recordTimeDTO.DateEndLastCustomer.ToString();

                var response = await Http.PostAsJsonAsync<RecordTimeDTO>("/api/Project/PostDateEndLastCustomerAsync", recordTimeDTO);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshProjectTimeList();

                    var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndAssignmentChanged"], Duration = 2000 };
                    NotificationService.Notify(message);

                }
                var problemDetails = await response.Content?.ReadFromJsonAsync<Dictionary<string, List<string>>>(); // if bad request -> get message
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
        /// Same flow as HandleValidSubmitDateStart for DateCompleted, with its own endpoint and
        /// notice text.
        /// </summary>
        private async Task HandleValidSubmitDateCompleted(EditContext editContext)
        {
            try
            {
                var recordTimeDTO = (RecordTimeDTO)editContext.Model;
                recordTimeDTO.DateCompletedString = recordTimeDTO.DateCompleted.ToString();

                var response = await Http.PostAsJsonAsync<RecordTimeDTO>("/api/Project/PostDateCompletedAsync", recordTimeDTO);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshProjectTimeList();

                    var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndHomeChanged"], Duration = 2000 };
                    NotificationService.Notify(message);
                }
                var problemDetails = await response.Content?.ReadFromJsonAsync<Dictionary<string, List<string>>>(); // if bad request -> get message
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
        /// Posts the model unchanged to the approve-day endpoint. Only a success status triggers
        /// the reload sequence, and there is no notice or message otherwise.
        /// </summary>
        private async Task HandleValidSubmitApproveDay(EditContext editContext)
        {
            try
            {
                var recordTimeDTO = (RecordTimeDTO)editContext.Model;

                var response = await Http.PostAsJsonAsync<RecordTimeDTO>("/api/Project/PostApproveDayAsync", recordTimeDTO);

                if (response.IsSuccessStatusCode)
                {
                    await LoadData();
                    StateHasChanged();
                    await RefreshProjectTimeList();
                }
            }
            catch (AccessTokenNotAvailableException exception)
            {
                exception.Redirect();
            }
            catch (Exception e)
            {
                disabled = true;
                messageStyles = "color:red";
                message = Lang["ErrorProcessingForm"];
            }
        }

        /// <summary>
        /// The event may be raised outside the renderer's synchronization context, so the update
        /// and StateHasChanged run through InvokeAsync on the component's dispatcher.
        /// </summary>
        public async Task OnNotify(string key, int value)
        {
            await InvokeAsync(() =>
            {
                lastNotification = (key, value);
                StateHasChanged();
            });
        }

        /// <summary>
        /// Marks the current model as the standby week form. LoadData overwrites FormId with formId
        /// on the next fetch, so the mark lasts only until then.
        /// </summary>
        private void changeFormId()
        {
            recordProjectTimeDTO.FormId = "standbyWeek";
        }

        /// <summary>
        /// Detaches the handler added in OnInitializedAsync, so the notifier no longer holds this
        /// component or calls StateHasChanged on it after disposal.
        /// </summary>
        public void Dispose()
        {
            Notifier.Notify -= OnNotify;
        }
        #endregion
    }
}
