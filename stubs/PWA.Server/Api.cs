// Stand-in for the real API server's endpoints: only those that a rendered page or dialog of the client calls,
// each doing its work on the in-memory store. Every POST answers field → messages, {} when it saved, 400 when it refused.
using System.Globalization;
using PWA.Shared;

namespace PWA.Server;

public static class Api
{
    private static readonly string[] Stamps = { "DateStart", "DateStartFirstCustomer", "DateEndLastCustomer", "DateCompleted" };

    private static IResult Saved => Results.Json(new Dictionary<string, List<string>>());

    private static IResult Refused(string field, string message) =>
        Results.BadRequest(new Dictionary<string, List<string>> { [field] = new() { message } });

    private static string Me(HttpContext http) => (string)http.Items["employee"];

    private static TimeSpan Duration(string text) =>
        TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var duration) ? duration : TimeSpan.Zero;

    /// <summary>The record with its details, each detail time as HH:mm.</summary>
    private static RecordTimeDTO Dto(TimeRecord record) => new()
    {
        TimeRecordId = record.Id,
        CustomerName = record.CustomerName,
        DateStart = record.Times[0] ?? DateTimeOffset.MinValue,
        DateStartFirstCustomer = record.Times[1] ?? DateTimeOffset.MinValue,
        DateEndLastCustomer = record.Times[2] ?? DateTimeOffset.MinValue,
        DateCompleted = record.Times[3] ?? DateTimeOffset.MinValue,
        CurrentTimeRecordItemType = record.NextItem,
        DayCompleted = record.NextItem == 0 || record.IsAbsence,
        IsDateError = record.IsDateError,
        IsCommitted = record.IsCommitted,
        IsUserTimeApproved = record.IsUserTimeApproved,
        IsApproved = record.IsApproved,
        IsAbsence = record.IsAbsence,
        AbsenceTimeRecordDetailId = record.AbsenceDetailId,
        AbsenceType = record.AbsenceType,
        AbsenceTypeName = record.AbsenceDetailId > 0 ? record.AbsenceType : null,
        AbsenceComment = record.AbsenceComment,
        NoCantinaOrder = record.NoCantinaOrder,
        MountingOrder = record.MountingOrder,
        MountingTime = record.MountingTime,
        MountingTimeString = record.MountingTime.ToString(@"hh\:mm"),
        DirtSurchargeOrder = record.DirtSurchargeOrder,
        DirtSurchargeTime = record.DirtSurchargeTime,
        DirtSurchargeTimeString = record.DirtSurchargeTime.ToString(@"hh\:mm"),
        OvernightOrder = record.OvernightOrder,
        OvernightTime = record.OvernightTime,
        OvernightTimeString = record.OvernightTime.ToString(@"hh\:mm")
    };

    /// <summary>
    /// The employee's day for a page: the day's record of the type (for standby and emergency the one still open;
    /// blank with the first stamp next when there is none), dated that day at the current time of day.
    /// </summary>
    private static RecordTimeDTO Day(Store store, string employee, DateTime date, string type)
    {
        var records = store.TimeRecords.Where(record => record.Employee == employee && record.Type == type && record.Date == date).ToList();
        var open = records.FirstOrDefault(record => type == "daily" || record.NextItem != 0);
        var day = open != null ? Dto(open) : new RecordTimeDTO { CurrentTimeRecordItemType = 1 };
        day.DateActive = Store.At(date, DateTime.Now.TimeOfDay);
        day.DatePrevious = date.AddDays(-1);
        day.DateNext = date.AddDays(1);
        day.WeekNumber = ISOWeek.GetWeekOfYear(date);
        day.DayNumber = (int)date.DayOfWeek;
        day.UnapprovedRecordCount = records.Count(record => !record.IsUserTimeApproved);
        day.IsStandbyWeekSet = store.StandbyDays.Contains((employee, date));
        day.IsNotTaskTimeCompleted = store.RunningTask(employee) != null;
        return day;
    }

    private static ProjectTaskTimeDTO Dto(TaskTime taskTime) => new()
    {
        CustomerName = taskTime.Task.CustomerName,
        ProjectName = taskTime.Task.ProjectName,
        ProjectTaskTitle = taskTime.Task.TaskTitle,
        Comments = taskTime.Comments,
        DateStarted = taskTime.Started,
        DateStopped = taskTime.Stopped ?? DateTimeOffset.MinValue,
        TaskTime = (taskTime.Stopped ?? DateTimeOffset.Now) - taskTime.Started
    };

    /// <summary>Sets the record's next stamp.</summary>
    private static IResult Stamp(TimeRecord record, DateTimeOffset time)
    {
        if (record.NextItem == 0 || record.IsAbsence || record.IsUserTimeApproved)
        {
            return Refused("DateActive", "All the times of this record are set");
        }
        record.Times[record.NextItem - 1] = time;
        return Saved;
    }

    /// <summary>Sets one stamp of the record to the time of day in the text, on the record's own date.</summary>
    private static IResult EditTime(TimeRecord record, int item, string text)
    {
        var timeOfDay = Store.ParseTimeOfDay(text);
        if (record == null || timeOfDay == null)
        {
            return Refused(Stamps[item], "No such time record, or no time");
        }
        record.Times[item] = Store.At(record.Date, timeOfDay.Value);
        return Saved;
    }

    /// <summary>Saves a detail of the day when its order or reason is filled in.</summary>
    private static IResult Detail(TimeRecord record, string field, string order, Action<TimeRecord> save)
    {
        if (record == null || string.IsNullOrWhiteSpace(order))
        {
            return Refused(field, "Please fill in the order, customer or reason");
        }
        save(record);
        return Saved;
    }

    public static void MapApi(this WebApplication app, Store store)
    {
        var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
        {
            var authorization = context.HttpContext.Request.Headers.Authorization.ToString();
            if (!authorization.StartsWith("Bearer ") || !store.AccessTokens.TryGetValue(authorization[7..], out var employee))
            {
                return Results.Unauthorized();
            }
            context.HttpContext.Items["employee"] = employee;
            return await next(context);
        });

        api.MapGet("/RecordTime/GetAsync", (HttpContext http, string date, int? timeRecordId) => timeRecordId == null
            ? Results.Json(Day(store, Me(http), Store.ParseDate(date), "daily"))
            : store.Record(Me(http), timeRecordId.Value) is { } record ? Results.Json(Dto(record)) : Results.NotFound());

        api.MapPost("/RecordTime/PostAsync", (HttpContext http, RecordTimeDTO dto) =>
        {
            var record = store.TimeRecords.FirstOrDefault(record => record.Employee == Me(http) && record.Type == "daily" && record.Date == dto.DateActive.Date);
            if (record == null)
            {
                store.TimeRecords.Add(record = new TimeRecord { Id = store.NextId(), Employee = Me(http), Date = dto.DateActive.Date });
            }
            return Stamp(record, dto.DateActive);
        });

        for (var item = 0; item < Stamps.Length; item++)
        {
            var stamp = Stamps[item];
            var index = item;
            string Text(object dto) => (string)dto.GetType().GetProperty(stamp + "String").GetValue(dto);
            api.MapPost($"/RecordTime/Post{stamp}Async", (HttpContext http, RecordTimeDTO dto) => EditTime(store.Record(Me(http), dto.TimeRecordId), index, Text(dto)));
            api.MapPost($"/TimeRecordList/Post{stamp}Async", (HttpContext http, TimeRecordListDTO dto) => EditTime(store.Record(Me(http), dto.TimeRecordId), index, Text(dto)));
        }

        api.MapPost("/RecordTime/PostCommitAsync", (HttpContext http, RecordTimeDTO dto) =>
        {
            var record = store.Record(Me(http), dto.TimeRecordId);
            if (record == null || record.NextItem != 0 || record.IsDateError)
            {
                return Refused("TimeRecordId", "The day is not completed, or its times are out of order");
            }
            record.IsCommitted = record.IsUserTimeApproved = true;
            return Saved;
        });

        api.MapPost("/RecordTime/PostRecordLeaveOfAbsenseAsync", (HttpContext http, RecordTimeDTO dto) =>
        {
            var date = dto.DateActive.Date;
            if (date.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday
                || store.TimeRecords.Any(record => record.Employee == Me(http) && record.Type == "daily" && record.Date == date))
            {
                return Refused("DateActive", "Leave of absence is for a weekday without a record");
            }
            store.TimeRecords.Add(new TimeRecord { Id = store.NextId(), Employee = Me(http), Date = date, IsAbsence = true, IsUserTimeApproved = true });
            return Saved;
        });

        api.MapPost("/RecordTime/PostAddAbsensceDetailsAsync", (HttpContext http, RecordTimeDTO dto) =>
            Detail(store.Record(Me(http), dto.TimeRecordId) is { IsAbsence: true } record ? record : null, "AbsenceType", dto.AbsenceType, record =>
            {
                record.AbsenceDetailId = store.NextId();
                record.AbsenceType = dto.AbsenceType;
                record.AbsenceComment = dto.TimeRecordDetailsComment;
            }));

        api.MapPost("/RecordTime/PostAddCantinaDetailsAsync", (HttpContext http, RecordTimeDTO dto) =>
            Detail(store.Record(Me(http), dto.TimeRecordId), "NoCantinaOrder", dto.NoCantinaOrder, record => record.NoCantinaOrder = dto.NoCantinaOrder));

        api.MapPost("/RecordTime/PostAddMountingDetailsAsync", (HttpContext http, RecordTimeDTO dto) =>
            Detail(store.Record(Me(http), dto.TimeRecordId), "MountingOrder", dto.MountingOrder, record =>
            {
                record.MountingOrder = dto.MountingOrder;
                record.MountingTime = Duration(dto.MountingTimeString);
            }));

        api.MapPost("/RecordTime/PostAddDirtSurchargeDetailsAsync", (HttpContext http, RecordTimeDTO dto) =>
            Detail(store.Record(Me(http), dto.TimeRecordId), "DirtSurchargeOrder", dto.DirtSurchargeOrder, record =>
            {
                record.DirtSurchargeOrder = dto.DirtSurchargeOrder;
                record.DirtSurchargeTime = Duration(dto.DirtSurchargeTimeString);
            }));

        api.MapPost("/RecordTime/PostAddOvernightDetailsAsync", (HttpContext http, RecordTimeDTO dto) =>
            Detail(store.Record(Me(http), dto.TimeRecordId), "OvernightOrder", dto.OvernightOrder, record =>
            {
                record.OvernightOrder = dto.OvernightOrder;
                record.OvernightTime = Duration(dto.OvernightTimeString);
            }));

        foreach (var type in new[] { "standby", "emergency" })
        {
            var page = type == "standby" ? "Standby" : "Emergency";
            api.MapGet($"/{page}/GetAsync", (HttpContext http, string date) => Results.Json(Day(store, Me(http), Store.ParseDate(date), type)));

            api.MapPost($"/{page}/PostAsync", (HttpContext http, RecordTimeDTO dto) =>
            {
                var record = store.Record(Me(http), dto.TimeRecordId);
                if (record == null)
                {
                    if (string.IsNullOrWhiteSpace(dto.CustomerName))
                    {
                        return Refused("CustomerName", "Please fill in the customer name");
                    }
                    store.TimeRecords.Add(record = new TimeRecord { Id = store.NextId(), Employee = Me(http), Type = type, Date = dto.DateActive.Date, CustomerName = dto.CustomerName });
                }
                return Stamp(record, dto.DateActive);
            });

            api.MapPost($"/{page}/PostApproveDayAsync", (HttpContext http, RecordTimeDTO dto) =>
            {
                foreach (var record in store.TimeRecords.Where(record => record.Employee == Me(http) && record.Type == type && record.Date == dto.DateActive.Date))
                {
                    record.IsUserTimeApproved = true;
                }
                return Saved;
            });
        }

        api.MapPost("/Standby/PostAddStandbyWeekAsync", (HttpContext http, RecordTimeDTO dto) =>
        {
            store.StandbyDays.Add((Me(http), dto.DateActive.Date));
            return Saved;
        });

        api.MapGet("/TimeRecordList/GetAsync", (HttpContext http, string type, string date) => Results.Json(store.TimeRecords
            .Where(record => record.Employee == Me(http) && record.Type == type && record.Date == Store.ParseDate(date))
            .Select(record => new TimeRecordListDTO
            {
                TimeRecordId = record.Id,
                CustomerName = record.CustomerName,
                DateStart = record.Times[0]?.DateTime ?? DateTime.MinValue,
                DateStartFirstCustomer = record.Times[1]?.DateTime ?? DateTime.MinValue,
                DateEndLastCustomer = record.Times[2]?.DateTime ?? DateTime.MinValue,
                DateCompleted = record.Times[3]?.DateTime ?? DateTime.MinValue,
                IsUserTimeApproved = record.IsUserTimeApproved
            }).ToList()));

        api.MapGet("/Project/GetAsync", (HttpContext http, string date) =>
        {
            var day = Store.ParseDate(date);
            var running = store.RunningTask(Me(http));
            return Results.Json(new RecordProjectTimeDTO
            {
                DateActive = Store.At(day, DateTime.Now.TimeOfDay),
                DatePrevious = day.AddDays(-1),
                DateNext = day.AddDays(1),
                WeekNumber = ISOWeek.GetWeekOfYear(day),
                ProjectList = store.ProjectTasks,
                ProjectTaskId = store.ProjectTasks.FirstOrDefault()?.ProjectTaskId ?? 0,
                ProjectTaskTimeDTO = running == null ? null : Dto(running)
            });
        });

        // Ends the running task with its comments, or starts the chosen one.
        api.MapPost("/Project/PostAsync", (HttpContext http, RecordProjectTimeDTO dto) =>
        {
            var running = store.RunningTask(Me(http));
            if (dto.ProjectTaskTimeDTO != null && running != null)
            {
                running.Stopped = dto.DateActive;
                running.Comments = dto.ProjectTaskTimeDTO.Comments;
                return Saved;
            }
            var task = store.ProjectTasks.FirstOrDefault(task => task.ProjectTaskId == dto.ProjectTaskId);
            if (task == null || running != null)
            {
                return Refused("ProjectTaskId", "Please choose a project task, with no task running");
            }
            store.TaskTimes.Add(new TaskTime { Id = store.NextId(), Employee = Me(http), Task = task, Started = dto.DateActive });
            return Saved;
        });

        api.MapGet("/TaskTimeRecordList/GetAsync", (HttpContext http) => Results.Json(store.TaskTimes
            .Where(taskTime => taskTime.Employee == Me(http))
            .OrderByDescending(taskTime => taskTime.Started)
            .Select(Dto).ToList()));

        api.MapGet("/Employees/GetEmployeesAsync", () =>
            Results.Json(store.Employees.Select(name => new EmployeeDTO { Name = name }).ToList()));

        api.MapGet("/Salary/GetAsync", (string date) => Results.Json(new SalaryDTO { DateRequest = Store.ParseDate(date) }));

        api.MapGet("/TimeRecordMonth/GetAsync", (int year, int month) =>
        {
            var first = new DateTime(year, month, 1);
            var last = first.AddMonths(1).AddDays(-1);
            return Results.Json(new TimeRecordMonthDTO
            {
                DateNow = first <= DateTime.Today && DateTime.Today <= last ? DateTime.Today : last,
                MonthPrev = first.AddMonths(-1).Month,
                YearPrev = first.AddMonths(-1).Year,
                MonthNext = first.AddMonths(1).Month,
                YearNext = first.AddMonths(1).Year
            });
        });

        // One row a day of the month up to today, with that day's record (the daily one first) and its state.
        api.MapGet("/TimeRecordListMonth/GetAsync", (HttpContext http, int year, int month) => Results.Json(Enumerable
            .Range(0, DateTime.DaysInMonth(year, month))
            .Select(day => new DateTime(year, month, 1).AddDays(day))
            .Where(day => day <= DateTime.Today)
            .Select(day =>
            {
                var record = store.TimeRecords.Where(record => record.Employee == Me(http) && record.Date == day).OrderBy(record => record.Type != "daily").FirstOrDefault();
                return new TimeRecordListMonthDTO
                {
                    DateWorked = day,
                    DayNumber = (int)day.DayOfWeek,
                    WeekNumber = ISOWeek.GetWeekOfYear(day),
                    TimeRecordId = record?.Id ?? 0,
                    IsApproved = record?.IsApproved == true,
                    IsCommitted = record?.IsCommitted == true,
                    IsStandbyWeek = store.StandbyDays.Contains((Me(http), day))
                };
            }).ToList()));

        api.MapGet("/ToSalary/GetAsync", () => Results.Json(store.PayrollReports.OrderByDescending(report => report.DateEnd).ToList()));

        api.MapGet("/ToSalaryDetails/GetAsync", (int salaryReportId) =>
            store.PayrollReport(salaryReportId) is { } report ? Results.Json(report) : Results.NotFound());

        api.MapGet("/SallarySummary/GetAsync", (HttpContext http, string date, int salaryReportType, int salaryReportId) =>
            Results.Json(Store.SalaryItems(store.SalaryRecords(Me(http), salaryReportType, Store.ParseDate(date), salaryReportId))));
    }
}
