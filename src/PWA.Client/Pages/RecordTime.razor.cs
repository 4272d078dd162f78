/*
 * A Blazor page where a signed-in user records one day's working times as a series of steps,
 * corrects them, and sends the day for approval. LoadData fetches a RecordTimeDTO for the chosen
 * date, and BuildRenderTree builds the whole page by hand from that one object. Each form is an
 * EditForm whose model is that object. Its submit handler posts the object to a matching server
 * endpoint and, on a success status, calls LoadData again, so the page then shows the server's
 * view of the day. A SallarySummary child is refreshed after loads, dialogs opened through
 * DialogService report back through Close, and Dispose removes the handlers that
 * OnInitializedAsync subscribed.
 */
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Net.Http.Json;
using Microsoft.Extensions.Localization;
using PWA.Client.Shared;
using PWA.Client.Shared.ResourceFiles;
using PWA.Client.Utilities;
using PWA.Shared;

namespace PWA.Client.Pages;

/// <summary>
/// Only authenticated users reach the page. On the bare root route, date stays empty and LoadData
/// chooses the day to show.
/// </summary>
[Microsoft.AspNetCore.Authorization.Authorize]
[Route("/")]
[Route("/recordtime/{date}")]
public class RecordTime  : ComponentBase, IDisposable
{
    /// <summary>
    /// A raw submit button placed inside an EditForm: clicking it validates the form and then calls
    /// that form's OnValidSubmit handler.
    /// </summary>
    private const string SaveButtonMarkup = "<span>&nbsp;<button type=\"submit\"><i class=\"fa fa-save fa-2x\"></i></button></span>";
    /// <summary>
    /// The same button with the disabled attribute, so the save icon still shows but the form
    /// cannot be submitted from it.
    /// </summary>
    private const string DisabledSaveButtonMarkup = "<span>&nbsp;<button type=\"submit\" disabled><i class=\"fa fa-save fa-2x\"></i></button></span>";
    /// <summary>
    /// Rendered beside a disabled button while IsNotTaskTimeCompleted is true.
    /// </summary>
    private const string CompleteLastTaskMarkup = "<div class=\"alert alert-danger col-6 offset-3 mt-2\" role=\"alert\">Please complete last task first!</div>";

    /// <summary>
    /// The day to show, in yyyy-MM-dd form. It is filled from the route and rewritten by LoadData
    /// and by the navigation methods before each fetch. It is also passed to the salary summary as
    /// its dateRequest.
    /// </summary>
    [Parameter]
    public string date { get; set; } = String.Empty;
    
    private Task<AuthenticationState> authenticationStateTask { get; set; }

    [Inject] DialogService DialogService { get; set; }
    /// <summary>
    /// Requests use relative /api paths, so the client's configured base address decides which
    /// server is called.
    /// </summary>
    [Inject] HttpClient Http { get; set; }
    [Inject] IStringLocalizer<Resource> Lang { get; set; }
    [Inject] NotifierService Notifier { get; set; }
    [Inject] NotificationService NotificationService { get; set; }
    [Inject] NavigationManager NavManager { get; set; }
    [Inject] IAuthorizationService AuthorizationService { get; set; }

    private string otherDescription = "";

    private bool isAbsence = false;
    /// <summary>
    /// Set to true by the general catch blocks of the submit handlers.
    /// </summary>
    private bool disabled = false;

    /// <summary>
    /// Inline style of the message line under the header row. LoadData hides it, and the error
    /// paths switch it to red text.
    /// </summary>
    string messageStyles { get; set; } = "visibility:hidden";

    private string message {get; set;}

    /// <summary>
    /// The current day's state as last returned by the server. LoadData replaces the whole object,
    /// every render branch reads it, and every EditForm uses it as its model. Handlers therefore
    /// read form input from it and post it back.
    /// </summary>
    private RecordTimeDTO recordTimeDTO = new RecordTimeDTO();

    (string key, int value) lastNotification;

    /// <summary>
    /// Copied into the DTO's FormId by the submit handlers before they post.
    /// </summary>
    private string formId;

    /// <summary>
    /// Makes the handlers that check it drop overlapping submissions. It is also bound to the
    /// disabled attribute of the leave button and of the start-home time input.
    /// </summary>
    private bool isSubmitting;

    /// <summary>
    /// The rendered SallarySummary instance, assigned by the component reference capture in
    /// BuildRenderTree. RefreshSallarySummary calls through it.
    /// </summary>
    private SallarySummary sallarySummary;

    /// <summary>
    /// Subscribes to dialog and notifier events before the first fetch. Dispose removes the same
    /// three handlers, so both lists must change together.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        DialogService.OnOpen += Open;
        DialogService.OnClose += Close;
        Notifier.Notify += OnNotify;

        await LoadData();
    }

    /// <summary>
    /// Moves to the day the server reported as previous. Setting date before LoadData matters:
    /// LoadData falls back to DateActive or to today only when date is empty, so the value set here
    /// is the one fetched.
    /// </summary>
    private async Task NavigatePrev()
    {
        this.date = recordTimeDTO.DatePrevious.ToString("yyyy-MM-dd");
        await this.LoadData();
        this.StateHasChanged();
        await RefreshSallarySummary();
    }

    /// <summary>
    /// Works like NavigatePrev but uses the server's DateNext. The button that calls it is rendered
    /// only for days before today.
    /// </summary>
    private async Task NavigateNext()
    {
        this.date = recordTimeDTO.DateNext.ToString("yyyy-MM-dd");
        await this.LoadData();
        this.StateHasChanged();
        await RefreshSallarySummary();
    }

    /// <summary>
    /// Decides which day to fetch, loads it, and refreshes the summary. An empty date, or one equal
    /// to DateTimeOffset.MinValue in yyyy-MM-dd form, counts as no date.
    /// </summary>
    private async Task LoadData()
    {
        if(String.IsNullOrEmpty(this.date) || this.date == DateTimeOffset.MinValue.ToString("yyyy-MM-dd"))
        {
            // Prefers the day currently shown, as long as a DateActive later than MinValue has
            // been loaded. Otherwise it falls back to today's local date in the same format.
            if(recordTimeDTO.DateActive > DateTimeOffset.MinValue)
            { 
                this.date = recordTimeDTO.DateActive.ToString("yyyy-MM-dd");
            }
            else if (this.date == null || this.date == DateTimeOffset.MinValue.ToString() || recordTimeDTO.DateActive == DateTimeOffset.MinValue)
            {
                this.date = DateTimeOffset.Now.ToString("yyyy-MM-dd");
            }
        }

        // date goes into the query string unchanged, so it must already be in yyyy-MM-dd form. A
        // failed request throws here, leaves the previous DTO in place, and passes the exception
        // to the caller.
        recordTimeDTO = await Http.GetFromJsonAsync<RecordTimeDTO>($"/api/RecordTime/GetAsync?date={this.date}");
        // A successful load hides any earlier error message.
        messageStyles = "visibility:hidden";

        recordTimeDTO.CurrentPage = "RecordTime";

        // Queues a re-render with the new data before the summary refresh is awaited.
        this.StateHasChanged();

        await RefreshSallarySummary();
    }

    /// <summary>
    /// The label of the step that the main button records. Types 1 to 4 map to start home, start
    /// assignment, end assignment and end home. Any other value, such as 0, falls back to the
    /// start-home label.
    /// </summary>
    private string currentTimeRecordItemType
    {
        get
        {
            switch (recordTimeDTO.CurrentTimeRecordItemType)
            {
                case 1:
                    return Lang["StartHome"];
                case 2:
                    return Lang["StartAssignment"];
                case 3:
                    return Lang["EndAssignment"];
                case 4:
                    return Lang["EndHome"];
                default:
                    return Lang["StartHome"];
            }
        }
    }

    /// <summary>
    /// Localized name of the stored absence type. The cases match the option values of the absence
    /// select, with Leave shown under the LeaveOfAbsence text. Any other value, including null,
    /// gives an empty string.
    /// </summary>
    private string absenceTypeName
    {
        get
        {
            return recordTimeDTO.AbsenceType switch
            {
                "Vacation" => Lang["Vacation"],
                "Other" => Lang["Other"],
                "Sick" => Lang["Sick"],
                "Leave" => Lang["LeaveOfAbsence"],
                _ => "",
            };
        }
    }

    /// <summary>
    /// Builds the heading as day name, day number with a period, month name and year. The names
    /// come from the member names of the MonthName and WeekDays enums via ToString, not from a
    /// culture.
    /// </summary>
    private string date_formatted
    {
        get
        {
            String monthString = ((MonthName)recordTimeDTO.DateActive.Month).ToString();
            String dayName = ((WeekDays)recordTimeDTO.DateActive.DayOfWeek).ToString();

            return dayName + " " + recordTimeDTO.DateActive.Day + ". " + monthString + " " + recordTimeDTO.DateActive.Year;
        }
    }

    /// <summary>
    /// Renders the page by hand. Sequence numbers must stay fixed for each source position so the
    /// diff can match frames between renders. Each helper uses the number passed in plus a few
    /// after it, which is why callers leave gaps. Content inside a RenderFragment lambda starts
    /// again at 0 because it is a separate fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        // Header row: back button, week number, formatted date, clock time of DateActive, and a
        // forward button when it is allowed.
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row pb-3");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-1");
        builder.OpenElement(6, "button");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigatePrev));
        builder.AddMarkupContent(8, "<span class=\"oi oi-arrow-thick-left\"></span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "col-2 text-left");
        builder.AddContent(12, Lang["Week"]);
        builder.AddContent(13, " ");
        builder.AddContent(14, recordTimeDTO.WeekNumber);
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col-6 text-center");
        builder.AddContent(18, date_formatted);
        builder.CloseElement();

        // Shows the time part of DateActive in 24-hour hours and minutes.
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "col-2 text-right");
        builder.AddContent(22, Lang["Now"]);
        builder.AddContent(23, " ");
        builder.AddContent(24, recordTimeDTO.DateActive.ToString("HH:mm"));
        builder.AddMarkupContent(25, "<br>");
        builder.CloseElement();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "col-1");
        // Forward navigation is offered only for days before today's local date. When today is
        // shown, this column stays empty, so the user cannot move into the future.
        if (recordTimeDTO.DateActive.Date < DateTimeOffset.Now.Date)
        {
            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateNext));
            builder.AddMarkupContent(31, "<span class=\"oi oi-arrow-thick-right\"></span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();

        // Message line for load and submit errors. It uses the high numbers 364 to 366, which must
        // not collide with any other sequence number in this frame.
        builder.OpenElement(364, "div");
        builder.AddAttribute(365, "style", messageStyles);
        builder.AddContent(366, message);
        builder.CloseElement();

        // Before the day is completed, the page shows step entry. After completion, it shows the
        // four recorded times side by side for correction.
        if (!recordTimeDTO.DayCompleted)
        {
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "text-center col-12 pb-3");
            builder.OpenElement(36, "h1");
            builder.AddContent(37, Lang["TimeRegistration"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "row");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "col-12 text-center");

            // Once the type is above 1, an editor for one earlier time is shown above the main
            // button, chosen by the type. Type 2 edits DateStart, 3 edits DateStartFirstCustomer,
            // and 4 edits DateEndLastCustomer.
            if (recordTimeDTO.CurrentTimeRecordItemType > 1)
            {
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-12 text-center");

                if (recordTimeDTO.CurrentTimeRecordItemType == 2)
                {
                    // DateStart is the only time input that is disabled while isSubmitting is
                    // true. AddEditForm takes sequence numbers 47 to 50 here.
                    AddEditForm(builder, 47, HandleValidSubmitDateStart, formBuilder =>
                    {
                        formBuilder.OpenElement(0, "div");
                        formBuilder.AddAttribute(1, "class", "form-group");
                        formBuilder.AddContent(2, TimeInput("DateStart", "StartedHome", () => recordTimeDTO.DateStart, value => recordTimeDTO.DateStart = value, true));
                        formBuilder.AddMarkupContent(3, SaveButtonMarkup);
                        formBuilder.CloseElement();
                    });
                }
                else if (recordTimeDTO.CurrentTimeRecordItemType == 3)
                {
                    AddEditForm(builder, 67, HandleValidSubmitDateStartFirstCustomer, formBuilder =>
                    {
                        formBuilder.OpenElement(0, "div");
                        formBuilder.AddAttribute(1, "class", "form-group");
                        formBuilder.AddContent(2, TimeInput("DateStartFirstCustomer", "StartedAssignment", () => recordTimeDTO.DateStartFirstCustomer, value => recordTimeDTO.DateStartFirstCustomer = value, false));
                        // While IsNotTaskTimeCompleted is set, the save button renders disabled
                        // with the warning beside it.
                        if (recordTimeDTO.IsNotTaskTimeCompleted)
                        {
                            formBuilder.AddMarkupContent(3, DisabledSaveButtonMarkup);
                            formBuilder.AddMarkupContent(4, CompleteLastTaskMarkup);
                        }
                        else
                        {
                            formBuilder.AddMarkupContent(5, SaveButtonMarkup);
                        }
                        formBuilder.CloseElement();
                    });
                }
                else if (recordTimeDTO.CurrentTimeRecordItemType == 4)
                {
                    AddEditForm(builder, 87, HandleValidSubmitDateEndLastCustomer, formBuilder =>
                    {
                        formBuilder.OpenElement(0, "div");
                        formBuilder.AddAttribute(1, "class", "form-group");
                        formBuilder.AddContent(2, TimeInput("DateEndLastCustomer", "EndedAssignment", () => recordTimeDTO.DateEndLastCustomer, value => recordTimeDTO.DateEndLastCustomer = value, false));
                        // For type 4, this editor always renders its save button disabled, so the
                        // end-assignment time cannot be saved from this form.
                        formBuilder.AddMarkupContent(3, DisabledSaveButtonMarkup);
                        formBuilder.CloseElement();
                    });
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            // Main step form. Its button submits to HandleValidSubmit, which posts the whole DTO
            // and reloads, and its text names the step through currentTimeRecordItemType.
            AddEditForm(builder, 106, HandleValidSubmit, formBuilder =>
            {
                // A hidden input bound both ways to DateActive, so the form carries that value
                // along. SetUpdatesAttributeName tells the renderer that the binder updates value,
                // which keeps the attribute in sync after a change.
                formBuilder.OpenElement(0, "input");
                formBuilder.AddAttribute(1, "type", "hidden");
                formBuilder.AddAttribute(2, "value", BindConverter.FormatValue(recordTimeDTO.DateActive));
                formBuilder.AddAttribute(3, "onchange", EventCallback.Factory.CreateBinder(this, value => recordTimeDTO.DateActive = value, recordTimeDTO.DateActive));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();

                formBuilder.OpenElement(4, "div");
                formBuilder.AddAttribute(5, "class", "form-group");
                // Same rule as for the editors: an unfinished task disables the step button and
                // shows the warning.
                if (recordTimeDTO.IsNotTaskTimeCompleted)
                {
                    formBuilder.OpenElement(6, "button");
                    formBuilder.AddAttribute(7, "type", "submit");
                    formBuilder.AddAttribute(8, "class", "btn btn-sq-lg btn-primary");
                    formBuilder.AddAttribute(9, "disabled");
                    formBuilder.AddMarkupContent(10, "<span class=\"oi oi-media-play\"></span><br>");
                    formBuilder.AddContent(11, currentTimeRecordItemType);
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(12, CompleteLastTaskMarkup);
                }
                else
                {
                    formBuilder.OpenElement(13, "button");
                    formBuilder.AddAttribute(14, "type", "submit");
                    formBuilder.AddAttribute(15, "class", "btn btn-sq-lg btn-primary");
                    formBuilder.AddMarkupContent(16, "<span class=\"oi oi-media-play\"></span><br>");
                    formBuilder.AddContent(17, currentTimeRecordItemType);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
            });

            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "row pb-5");
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "text-center col-12");
            builder.OpenElement(134, "h1");
            builder.AddContent(135, Lang["SummaryForTheDay"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(137, "div");
            builder.AddAttribute(138, "class", "row");
            // Four editable columns, one per recorded time, each with its own form and handler.
            // Each column uses its sequence number plus the next five, so the starting numbers are
            // 21 apart with room to spare.
            AddSummaryColumn(builder, 139, HandleValidSubmitDateStart, "DateStart", "StartedHome", () => recordTimeDTO.DateStart, value => recordTimeDTO.DateStart = value);
            AddSummaryColumn(builder, 160, HandleValidSubmitDateStartFirstCustomer, "DateStartFirstCustomer", "StartedAssignment", () => recordTimeDTO.DateStartFirstCustomer, value => recordTimeDTO.DateStartFirstCustomer = value);
            AddSummaryColumn(builder, 181, HandleValidSubmitDateEndLastCustomer, "DateEndLastCustomer", "EndedAssignment", () => recordTimeDTO.DateEndLastCustomer, value => recordTimeDTO.DateEndLastCustomer = value);
            AddSummaryColumn(builder, 202, HandleValidSubmitDateCompleted, "DateCompleted", "EndedHome", () => recordTimeDTO.DateCompleted, value => recordTimeDTO.DateCompleted = value);
            builder.CloseElement();
        }

        // The leave-of-absence button appears only when no time record exists yet and DayNumber
        // lies strictly between Sunday (0) and Saturday (6). For example, DayNumber 3 shows it,
        // while 0 or 6 hide it.
        if (recordTimeDTO.TimeRecordId == 0 && recordTimeDTO.DayNumber > (int)DayOfWeek.Sunday && recordTimeDTO.DayNumber < (int)DayOfWeek.Saturday)
        {
            builder.OpenElement(222, "div");
            builder.AddAttribute(223, "class", "row");
            builder.OpenElement(224, "div");
            builder.AddAttribute(225, "class", "col-12 text-center");
            AddEditForm(builder, 226, HandleValidSubmitRecordLeaveOfAbsense, formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(0);
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<ValidationSummary>(1);
                formBuilder.CloseComponent();
                formBuilder.OpenComponent<RadzenButton>(2);
                formBuilder.AddAttribute(3, "type", "submit");
                formBuilder.AddAttribute(4, "class", "btn btn-sq-lg btn-success");
                // Disabled while a submission is in progress, matching the guard in
                // HandleValidSubmitRecordLeaveOfAbsense.
                formBuilder.AddAttribute(5, "disabled", isSubmitting);
                formBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(0, "<span class=\"oi oi-media-step-forward\"></span><br>");
                    buttonBuilder.AddContent(1, Lang["LeaveOfAbsense"]);
                }));
                formBuilder.CloseComponent();
            });
            builder.CloseElement();
            builder.CloseElement();
        }

        if (recordTimeDTO != null)
        {
            // Asks for absence details only when all of these hold: the day has an absence, it has
            // no detail record yet, the user's time is approved, and the day passes the same
            // DayNumber weekday test as above.
            if (recordTimeDTO.IsAbsence && recordTimeDTO.AbsenceTimeRecordDetailId == 0 && recordTimeDTO.IsUserTimeApproved && recordTimeDTO.DayNumber > (int)DayOfWeek.Sunday && recordTimeDTO.DayNumber < (int)DayOfWeek.Saturday)
            {
                builder.OpenElement(241, "div");
                builder.AddAttribute(242, "class", "row");
                builder.OpenElement(243, "div");
                builder.AddAttribute(244, "class", "col-12 text-center");

                builder.OpenElement(245, "div");
                builder.AddAttribute(246, "class", "alert alert-danger col-6 offset-3");
                builder.AddAttribute(247, "role", "alert");
                builder.AddContent(248, Lang["AbsenceInWorkingHoursPleaseSpecify"]);
                builder.CloseElement();

                builder.OpenElement(250, "h5");
                builder.AddContent(251, Lang["AbsenceInWorkingHours"]);
                builder.CloseElement();

                AddEditForm(builder, 253, HandleValidSubmitAddAbsensceDetails, formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(0);
                    formBuilder.CloseComponent();

                    formBuilder.OpenElement(1, "div");
                    formBuilder.AddAttribute(2, "class", "form-group");
                    // A select bound to AbsenceType with ValueChanged and ValueExpression, which
                    // InputSelect needs for binding and validation. Its option values Leave,
                    // Vacation, Sick and Other are the strings that absenceTypeName maps back to
                    // text.
                    formBuilder.OpenComponent<InputSelect<string>>(3);
                    formBuilder.AddAttribute(4, "Value", recordTimeDTO.AbsenceType);
                    formBuilder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => recordTimeDTO.AbsenceType = value));
                    formBuilder.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => recordTimeDTO.AbsenceType));
                    formBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(optionBuilder =>
                    {
                        optionBuilder.OpenElement(0, "option");
                        optionBuilder.AddAttribute(1, "value", "Leave");
                        optionBuilder.AddContent(2, Lang["LeaveOfAbsence"]);
                        optionBuilder.CloseElement();
                        optionBuilder.OpenElement(3, "option");
                        optionBuilder.AddAttribute(4, "value", "Vacation");
                        optionBuilder.AddContent(5, Lang["Vacation"]);
                        optionBuilder.CloseElement();
                        optionBuilder.OpenElement(6, "option");
                        optionBuilder.AddAttribute(7, "value", "Sick");
                        optionBuilder.AddContent(8, Lang["Sick"]);
                        optionBuilder.CloseElement();
                        optionBuilder.OpenElement(9, "option");
                        optionBuilder.AddAttribute(10, "value", "Other");
                        optionBuilder.AddContent(11, Lang["OtherExplain"]);
                        optionBuilder.CloseElement();
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(8, "div");
                    formBuilder.AddAttribute(9, "class", "form-group");
                    // Comment box. The ValidationMessage for the same expression shows any
                    // data-annotation error that DataAnnotationsValidator reports for that field.
                    formBuilder.OpenComponent<InputTextArea>(10);
                    formBuilder.AddAttribute(11, "rows", "5");
                    formBuilder.AddAttribute(12, "class", "w-100 h-100");
                    formBuilder.AddAttribute(13, "Value", recordTimeDTO.TimeRecordDetailsComment);
                    formBuilder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => recordTimeDTO.TimeRecordDetailsComment = value));
                    formBuilder.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => recordTimeDTO.TimeRecordDetailsComment));
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<ValidationMessage<string>>(16);
                    formBuilder.AddAttribute(17, "For", (Expression<Func<string>>)(() => recordTimeDTO.TimeRecordDetailsComment));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(18, "div");
                    formBuilder.AddAttribute(19, "class", "form-group");
                    formBuilder.OpenElement(20, "input");
                    formBuilder.AddAttribute(21, "type", "submit");
                    formBuilder.AddAttribute(22, "class", "btn btn-success");
                    formBuilder.AddAttribute(23, "value", Lang["SendForApproval"]);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                });

                builder.CloseElement();
                builder.CloseElement();
            }

            // The completion area appears from type 4 onward, or once the day is completed.
            if (recordTimeDTO.CurrentTimeRecordItemType == 4 || recordTimeDTO.DayCompleted)
            {
                builder.OpenElement(300, "div");
                builder.AddAttribute(301, "class", "row");
                // Absence details are listed when the server supplied an absence type name. The
                // cause text comes from absenceTypeName, which reads AbsenceType rather than
                // AbsenceTypeName.
                if (recordTimeDTO.AbsenceTypeName != null)
                {
                    builder.OpenElement(302, "div");
                    builder.AddAttribute(303, "class", "pt-3");
                    builder.AddContent(304, Lang["AbsenceInWorkingHours"]);
                    builder.AddMarkupContent(305, "<br>");
                    builder.AddContent(306, Lang["Cause"]);
                    builder.AddContent(307, ": ");
                    builder.AddContent(308, absenceTypeName);
                    builder.AddMarkupContent(309, "<br>");
                    builder.AddContent(310, Lang["Comment"]);
                    builder.AddContent(311, ": ");
                    builder.AddContent(312, recordTimeDTO.AbsenceComment);
                    builder.AddMarkupContent(313, "<br>");
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Commit is offered only for a completed day that is neither committed nor
                // approved by the user and has no date error. A date error shows a warning to
                // check the hours instead.
                if (!recordTimeDTO.IsCommitted && !recordTimeDTO.IsUserTimeApproved && recordTimeDTO.DayCompleted && !recordTimeDTO.IsDateError)
                {
                    builder.OpenElement(314, "div");
                    builder.AddAttribute(315, "class", "row");
                    builder.OpenElement(316, "div");
                    builder.AddAttribute(317, "class", "col-12 text-center");
                    AddEditForm(builder, 318, HandleValidSubmitCommit, formBuilder =>
                    {
                        formBuilder.OpenComponent<DataAnnotationsValidator>(0);
                        formBuilder.CloseComponent();
                        formBuilder.OpenElement(1, "div");
                        formBuilder.AddAttribute(2, "class", "form-group");
                        formBuilder.OpenElement(3, "input");
                        formBuilder.AddAttribute(4, "type", "submit");
                        formBuilder.AddAttribute(5, "class", "btn btn-success");
                        formBuilder.AddAttribute(6, "value", Lang["SendForApproval"]);
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();
                    });
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (recordTimeDTO.IsDateError)
                {
                    builder.OpenElement(330, "div");
                    builder.AddAttribute(331, "class", "alert alert-danger col-6 offset-3");
                    builder.AddAttribute(332, "role", "alert");
                    builder.AddContent(333, Lang["CheckIfHoursCorrect"]);
                    builder.CloseElement();
                }

                // Status line: committed but not approved shows an info alert, approved shows a
                // success alert, and otherwise nothing appears.
                if (recordTimeDTO.IsCommitted && !recordTimeDTO.IsApproved)
                {
                    builder.OpenElement(334, "div");
                    builder.AddAttribute(335, "class", "alert alert-info col-6 offset-3");
                    builder.AddAttribute(336, "role", "alert");
                    builder.AddContent(337, Lang["DaySentForApproval"]);
                    builder.CloseElement();
                }
                else if (recordTimeDTO.IsApproved)
                {
                    builder.OpenElement(338, "div");
                    builder.AddAttribute(339, "class", "alert alert-success col-6 offset-3");
                    builder.AddAttribute(340, "role", "alert");
                    builder.AddContent(341, Lang["DayApproved"]);
                    builder.CloseElement();
                }
            }
        }

        // The extra-detail dialogs need an existing time record, because each dialog receives its
        // TimeRecordId.
        if (recordTimeDTO.TimeRecordId > 0)
        {
            builder.OpenElement(346, "div");
            builder.AddAttribute(347, "class", "row pt-3");
            AddDialogButton<NoCantina>(builder, 348, "NoCantina");
            AddDialogButton<Mounting>(builder, 352, "Mounting");
            AddDialogButton<DirtSurcharge>(builder, 356, "DirtSurcharge");
            AddDialogButton<Overnight>(builder, 360, "Overnight");
            builder.CloseElement();
        }

        // Salary summary for the current date, with 6 passed through unchanged.
        // AddComponentReferenceCapture stores the rendered instance in sallarySummary so
        // RefreshSallarySummary can call it.
        builder.OpenComponent<SallarySummary>(342);
        builder.AddAttribute(343, "dateRequest", date);
        builder.AddAttribute(344, "salaryReportType", 6);
        builder.AddComponentReferenceCapture(345, value => sallarySummary = (SallarySummary)value);
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps content in an EditForm on the current DTO. It uses sequence to sequence+3, so callers
    /// must leave at least four numbers free. ChildContent ignores the EditContext argument and
    /// always renders the given fragment. Creating the callback with this as receiver makes the
    /// page re-render after the handler's task completes.
    /// </summary>
    private void AddEditForm(RenderTreeBuilder builder, int sequence, Func<EditContext, Task> onValidSubmit, RenderFragment content)
    {
        builder.OpenComponent<EditForm>(sequence);
        builder.AddAttribute(sequence + 1, "Model", recordTimeDTO);
        builder.AddAttribute(sequence + 2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmit));
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment<EditContext>)(context => content));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a Radzen button that opens TDialog, titled with the localized titleKey. It passes
    /// the TimeRecordId read at click time, not at render time. It uses sequence to sequence+3, so
    /// the four calls are spaced four apart, and the dialog's close result reaches Close.
    /// </summary>
    private void AddDialogButton<TDialog>(RenderTreeBuilder builder, int sequence, string titleKey) where TDialog : ComponentBase
    {
        builder.OpenComponent<RadzenButton>(sequence);
        builder.AddAttribute(sequence + 1, "Text", Lang[titleKey].Value);
        builder.AddAttribute(sequence + 2, "Style", "margin-right: 10px");
        builder.AddAttribute(sequence + 3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            DialogService.Open<TDialog>(Lang[titleKey], new Dictionary<string, object> { { "TimeRecordId", recordTimeDTO.TimeRecordId } })));
        builder.CloseComponent();
    }

    /// <summary>
    /// One summary column: a time input plus a save button, with the button left out once the
    /// user's time is approved. It uses sequence and sequence+1 itself, and sequence+2 to
    /// sequence+5 through AddEditForm.
    /// </summary>
    private void AddSummaryColumn(RenderTreeBuilder builder, int sequence, Func<EditContext, Task> onValidSubmit, string id, string labelKey, Func<DateTimeOffset> getter, Action<DateTimeOffset> setter)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "col-3 text-center");
        AddEditForm(builder, sequence + 2, onValidSubmit, formBuilder =>
        {
            formBuilder.OpenElement(0, "div");
            formBuilder.AddAttribute(1, "class", "form-group");
            formBuilder.AddContent(2, TimeInput(id, labelKey, getter, setter, false));
            if (!recordTimeDTO.IsUserTimeApproved)
            {
                formBuilder.AddMarkupContent(3, SaveButtonMarkup);
            }
            formBuilder.CloseElement();
        });
        builder.CloseElement();
    }

    /// <summary>
    /// Builds a labelled time input for one DTO field, reading through getter and writing through
    /// setter. The value is shown as HH:mm:ss in the invariant culture and parsed back with the
    /// same format and culture.
    /// </summary>
    private RenderFragment TimeInput(string id, string labelKey, Func<DateTimeOffset> getter, Action<DateTimeOffset> setter, bool disableWhileSubmitting) => inputBuilder =>
    {
        // Read once per render. The change handler below keeps this copy's date and offset.
        DateTimeOffset value = getter();

        inputBuilder.OpenElement(0, "label");
        inputBuilder.AddAttribute(1, "for", id);
        inputBuilder.AddAttribute(2, "class", "control-label");
        inputBuilder.AddContent(3, Lang[labelKey]);
        inputBuilder.CloseElement();
        inputBuilder.AddMarkupContent(4, "<br>");
        inputBuilder.OpenElement(5, "input");
        inputBuilder.AddAttribute(6, "id", id);
        inputBuilder.AddAttribute(7, "type", "time");
        inputBuilder.AddAttribute(8, "style", "font-size:20px;");
        if (disableWhileSubmitting)
        {
            inputBuilder.AddAttribute(9, "disabled", isSubmitting);
        }
        inputBuilder.AddAttribute(10, "value", BindConverter.FormatValue(value, "HH:mm:ss", CultureInfo.InvariantCulture));
        // Only the time of day from the input replaces the stored value. For example, with a
        // stored value of some day at 07:30 and offset +01:00, choosing 08:15 gives that same day
        // at 08:15:00, still at +01:00. Whatever date the parser assigns to the input is dropped.
        inputBuilder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, (DateTimeOffset time) => setter(new DateTimeOffset(value.Date + time.TimeOfDay, value.Offset)), value, "HH:mm:ss", CultureInfo.InvariantCulture));
        inputBuilder.SetUpdatesAttributeName("value");
        inputBuilder.CloseElement();
    };

    /// <summary>
    /// Nothing happens when a dialog opens. The method exists so it can be subscribed and
    /// unsubscribed alongside Close.
    /// </summary>
    private void Open(string title, Type type, Dictionary<string, object> parameters, DialogOptions options) {  }

    /// <summary>
    /// Called when any DialogService dialog closes. Only a result whose string form is UPDATED
    /// shows a notification and reloads; null or any other result does nothing. Because the method
    /// is async void, a failed reload is caught here and shown as the red error message.
    /// </summary>
    private async void Close(dynamic result)
    {
        if (result != null)
        {
            if (Convert.ToString(result) == "UPDATED")
            {
                var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["InformationSaved"], Duration = 2000 };

                NotificationService.Notify(message);

                try
                {
                    await this.LoadData();
                }
                catch (Exception)
                {
                    messageStyles = "color:red";
                    this.message = Lang["ErrorProcessingForm"];
                    this.StateHasChanged();
                }
            }

        }
    }

    /// <summary>
    /// Calls through the reference captured during rendering, so it must run after a render that
    /// included the SallarySummary component.
    /// </summary>
    private async Task RefreshSallarySummary()
    {
        await sallarySummary.Refresh();
    }

    /// <summary>
    /// Posts the whole DTO for the next step. The isSubmitting check drops a second call while one
    /// is still running, and the finally block resets the flag even after errors.
    /// </summary>
    private async Task HandleValidSubmit(EditContext editContext)
    {
        if (isSubmitting)
        {
            return;
        }

        isSubmitting = true;

        try
        {
            recordTimeDTO.FormId = this.formId;

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostAsync",(RecordTimeDTO)editContext.Model);
            
            var success = response.IsSuccessStatusCode;

            // Only a success status reloads the day and notifies the user. The error message comes
            // only from exceptions.
            if (success)
            {
                await this.LoadData();
                this.StateHasChanged();
                await RefreshSallarySummary();

                var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["InformationSaved"], Duration = 2000 };
                NotificationService.Notify(message);
            }

            // Keeps isSubmitting true for one more second, so repeated clicks in that time are
            // ignored and the inputs bound to it stay disabled.
            await Task.Delay(1000);

        }
        catch (AccessTokenNotAvailableException exception)
        {
            // Redirect sends the browser to sign in when no access token can be obtained.
            exception.Redirect();
        }
        catch (Exception)
        {
            // Any other failure marks the page as disabled and shows the localized error in red.
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"];
        }
        finally
        {
            isSubmitting = false;
        }
    }

    /// <summary>
    /// Sends the details entered in the absence form. It has no isSubmitting guard, so every submit
    /// posts.
    /// </summary>
    private async Task HandleValidSubmitAddAbsensceDetails(EditContext editContext)
    {
        try
        {
            RecordTimeDTO recordTimeDTO = ((RecordTimeDTO)editContext.Model);
            recordTimeDTO.CurrentPage = "RecordTime";
            recordTimeDTO.FormId = "AbsentForm";

            // While the bound value is null, the select shows its first option, Leave, and raises
            // no change unless the user picks another option. Null is therefore stored as Leave to
            // match what was displayed.
            if(recordTimeDTO.AbsenceType == null)
            {
                recordTimeDTO.AbsenceType = "Leave";
            }

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostAddAbsensceDetailsAsync", recordTimeDTO);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
            }

            // Reads the body as a map of field names to message lists. A body that cannot be read
            // that way throws and is handled by the general catch below.
            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            // The message shown is the localized error text followed by the exception's text.
            message = Lang["ErrorProcessingForm"] + ex;
        }
    }

    /// <summary>
    /// Posts the DTO to the default-day endpoint and reloads on a success status. It uses the same
    /// isSubmitting guard and one-second hold as HandleValidSubmit.
    /// </summary>
    private async Task HandleValidSubmitRecordDefaultDay(EditContext editContext)
    {
        if (isSubmitting)
        {
            return;
        }

        isSubmitting = true;

        try
        {
            recordTimeDTO.FormId = this.formId;

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostRecordDefaultDayAsync", (RecordTimeDTO)editContext.Model);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

            await Task.Delay(1000);

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }
        finally
        {
            isSubmitting = false;
        }
    }

    /// <summary>
    /// Records a leave of absence for a day with no time record. The guard and hold here pair with
    /// the leave button's disabled binding to isSubmitting.
    /// </summary>
    private async Task HandleValidSubmitRecordLeaveOfAbsense(EditContext editContext)
    {
        if (isSubmitting)
        {
            return;
        }

        isSubmitting = true;

        try
        {
            recordTimeDTO.FormId = this.formId;

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostRecordLeaveOfAbsenseAsync", (RecordTimeDTO)editContext.Model);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

            await Task.Delay(1000);

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }
        finally
        {
            isSubmitting = false;
        }
    }

    /// <summary>
    /// Posts the DTO to the cantina-details endpoint and reloads on success, without the
    /// isSubmitting guard.
    /// </summary>
    private async Task HandleValidSubmitAddCantinaDetails(EditContext editContext)
    {
        try
        {
            recordTimeDTO.FormId = this.formId;

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostAddCantinaDetailsAsync", (RecordTimeDTO)editContext.Model);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }
    }

    /// <summary>
    /// Copies TimeRecordDetailsTime into its string field before posting, so the server also
    /// receives the duration as text. For example, one and a half hours is sent as 01:30:00.
    /// </summary>
    private async Task HandleValidSubmitAddMountingDetails(EditContext editContext)
    {
        try
        {
            recordTimeDTO.FormId = this.formId;

            RecordTimeDTO model = ((RecordTimeDTO)editContext.Model);

            model.TimeRecordDetailsTimeString = model.TimeRecordDetailsTime.ToString();

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostAddMountingDetailsAsync", model);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }
    }

    /// <summary>
    /// Same flow as HandleValidSubmitAddMountingDetails, sent to the dirt-surcharge endpoint.
    /// </summary>
    private async Task HandleValidSubmitAddDirtSurchargeDetails(EditContext editContext)
    {
        try
        {
            recordTimeDTO.FormId = this.formId;

            RecordTimeDTO model = ((RecordTimeDTO)editContext.Model);

            model.TimeRecordDetailsTimeString = model.TimeRecordDetailsTime.ToString();

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostAddDirtSurchargeDetailsAsync", model);


            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }
    }

    /// <summary>
    /// Parses text such as 01:30 into TimeRecordDetailsTime. Text that TimeSpan.TryParse rejects,
    /// such as abc, leaves the previous value unchanged.
    /// </summary>
    private void SetTimeRecordDetailsTime(String value)
    {
        TimeSpan newValue;
        bool success = TimeSpan.TryParse(value, out newValue);

        if (success)
        {
            recordTimeDTO.TimeRecordDetailsTime = newValue;
        }
    }

    /// <summary>
    /// Saves a corrected start-home time. The local name hides the field: FormId is set on the
    /// field, and the string copy on the form's model.
    /// </summary>
    private async Task HandleValidSubmitDateStart(EditContext editContext)
    {
        try
        {
            this.recordTimeDTO.FormId = this.formId;
            RecordTimeDTO recordTimeDTO = ((RecordTimeDTO)editContext.Model);

            // The time is also sent as text in the current culture's default DateTimeOffset
            // format.
            recordTimeDTO.DateStartString = recordTimeDTO.DateStart.ToString();

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostDateStartAsync", recordTimeDTO);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
                this.StateHasChanged();

                var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"],
                    Detail = Lang["StartHomeChanged"], Duration = 2000 };

                NotificationService.Notify(message);
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }

    }

    /// <summary>
    /// Same flow for the first-assignment start time, posted to its own endpoint with its own
    /// notification text.
    /// </summary>
    private async Task HandleValidSubmitDateStartFirstCustomer(EditContext editContext)
    {
        try
        {
            this.recordTimeDTO.FormId = this.formId;
            RecordTimeDTO recordTimeDTO = ((RecordTimeDTO)editContext.Model);

            recordTimeDTO.DateStartFirstCustomerString = recordTimeDTO.DateStartFirstCustomer.ToString();

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostDateStartFirstCustomerAsync", recordTimeDTO);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
                this.StateHasChanged();

                var message = new NotificationMessage
                {
                    Severity = NotificationSeverity.Success,
                    Summary = Lang["Updated"],
                    Detail = Lang["StartAssignmentChanged"],
                    Duration = 2000
                };

                NotificationService.Notify(message);
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }

    }

    /// <summary>
    /// Same flow for the end of the last assignment, posted to its own endpoint.
    /// </summary>
    private async Task HandleValidSubmitDateEndLastCustomer(EditContext editContext)
    {
        try
        {
            this.recordTimeDTO.FormId = this.formId;
            RecordTimeDTO recordTimeDTO = ((RecordTimeDTO)editContext.Model);

            recordTimeDTO.DateEndLastCustomerString = recordTimeDTO.DateEndLastCustomer.ToString();

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostDateEndLastCustomerAsync", recordTimeDTO);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
                this.StateHasChanged();

                var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndAssignmentChanged"], Duration = 2000 };
                NotificationService.Notify(message);

            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }

    }

    /// <summary>
    /// Saves the end-of-day time. Unlike the other time handlers, it also refreshes the salary
    /// summary, as HandleValidSubmit does.
    /// </summary>
    private async Task HandleValidSubmitDateCompleted(EditContext editContext)
    {
        try
        {
            this.recordTimeDTO.FormId = this.formId;
            RecordTimeDTO recordTimeDTO = ((RecordTimeDTO)editContext.Model);

            recordTimeDTO.DateCompletedString = recordTimeDTO.DateCompleted.ToString();

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostDateCompletedAsync", recordTimeDTO);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
                this.StateHasChanged();
                await RefreshSallarySummary();

                var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["EndHomeChanged"], Duration = 2000 };
                NotificationService.Notify(message);
            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }

    }

    /// <summary>
    /// Sends the completed day for approval, then reloads and refreshes the summary on success. The
    /// commit form renders only while IsCommitted and IsUserTimeApproved are both false.
    /// </summary>
    private async Task HandleValidSubmitCommit(EditContext editContext)
    {
        try
        {
            this.recordTimeDTO.FormId = this.formId;
            RecordTimeDTO recordTimeDTO = ((RecordTimeDTO)editContext.Model);

            var response = await Http.PostAsJsonAsync("/api/RecordTime/PostCommitAsync", recordTimeDTO);

            var success = response.IsSuccessStatusCode;

            if (success)
            {
                await this.LoadData();
                this.StateHasChanged();
                await RefreshSallarySummary();

                var message = new NotificationMessage { Severity = NotificationSeverity.Success, Summary = Lang["Updated"], Detail = Lang["YouHaveApprovedDay"], Duration = 3000 };
                NotificationService.Notify(message);

            }

            var results = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

        }
        catch (AccessTokenNotAvailableException exception)
        {
            exception.Redirect();
        }
        catch (Exception ex)
        {
            this.disabled = true;
            messageStyles = "color:red";
            message = Lang["ErrorProcessingForm"] + ex;
        }

    }

    /// <summary>
    /// Handler for the notifier's event, which may be raised outside this component's render
    /// context. InvokeAsync runs the update there before StateHasChanged re-renders.
    /// </summary>
    public async Task OnNotify(string key, int value)
    {
        await InvokeAsync(() =>
        {
            // Only the latest key and value are kept; each notification overwrites the previous
            // one.
            this.lastNotification = (key, value);
            this.StateHasChanged();
        });
    }

    /// <summary>
    /// Removes the three handlers added in OnInitializedAsync, so the services no longer call into
    /// the disposed page or keep a reference to it.
    /// </summary>
    public void Dispose()
    {
        DialogService.OnOpen -= Open;
        DialogService.OnClose -= Close;
        Notifier.Notify -= OnNotify;
    }
}
