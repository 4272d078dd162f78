// Stand-in for the real API server's database: an in-memory store, seeded at start from seed.json,
// with the rules of the time records that the client's pages rely on.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using PWA.Shared;

namespace PWA.Server;

/// <summary>A daily registration, standby or emergency record: four stamps, their state and the day's details.</summary>
public class TimeRecord
{
    public int Id { get; set; }
    public string Employee { get; set; }
    public string Type { get; set; } = "daily";
    public DateTime Date { get; set; }
    public DateTimeOffset?[] Times { get; } = new DateTimeOffset?[4];
    public string CustomerName { get; set; }
    public bool IsCommitted { get; set; }
    public bool IsUserTimeApproved { get; set; }
    public bool IsApproved { get; set; }
    public bool IsAbsence { get; set; }
    public int AbsenceDetailId { get; set; }
    public string AbsenceType { get; set; }
    public string AbsenceComment { get; set; }
    public string NoCantinaOrder { get; set; }
    public string MountingOrder { get; set; }
    public TimeSpan MountingTime { get; set; }
    public string DirtSurchargeOrder { get; set; }
    public TimeSpan DirtSurchargeTime { get; set; }
    public string OvernightOrder { get; set; }
    public TimeSpan OvernightTime { get; set; }

    /// <summary>The next of the four stamps to set, 1..4; 0 when all four are set.</summary>
    public int NextItem => Array.IndexOf(Times, null) + 1;

    /// <summary>The set stamps are out of order.</summary>
    public bool IsDateError
    {
        get
        {
            var set = Times.Where(time => time != null).ToList();
            return set.Zip(set.Skip(1)).Any(pair => pair.First > pair.Second);
        }
    }

    /// <summary>From the first stamp to the last, when both are set.</summary>
    public TimeSpan Hours => Times[0] != null && Times[3] != null ? Times[3].Value - Times[0].Value : TimeSpan.Zero;
}

public class TaskTime
{
    public int Id { get; set; }
    public string Employee { get; set; }
    public ProjectList Task { get; set; }
    public DateTimeOffset Started { get; set; }
    public DateTimeOffset? Stopped { get; set; }
    public string Comments { get; set; }
}

public class Store
{
    private static readonly Regex TimeOfDay = new(@"(\d{1,2}):(\d{2})(?::(\d{2}))?\s*([AaPp])?");
    private int lastId;

    public List<string> Employees { get; } = new();
    public List<ProjectList> ProjectTasks { get; } = new();
    public List<ToSalaryDetailsDTO> PayrollReports { get; } = new();
    public List<TimeRecord> TimeRecords { get; } = new();
    public List<TaskTime> TaskTimes { get; } = new();
    public HashSet<(string Employee, DateTime Date)> StandbyDays { get; } = new();

    /// <summary>Access token → the employee it was issued to.</summary>
    public Dictionary<string, string> AccessTokens { get; } = new();

    public int NextId() => Interlocked.Increment(ref lastId);

    private record SeedRecord(string Employee, int DaysAgo, string Start, string StartFirstCustomer, string EndLastCustomer,
        string Completed, string NoCantinaOrder, bool IsCommitted, bool IsApproved);
    private record SeedReport(int Id, string Name, int FromDaysAgo, int EndDaysAgo);
    private record Seed(List<string> Employees, List<ProjectList> ProjectTasks, List<SeedReport> PayrollReports, List<SeedRecord> TimeRecords);

    /// <summary>The store with the employees, project tasks, payroll reports and past records of the seed file,
    /// its days counted back from today.</summary>
    public static Store Load(string path)
    {
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), JsonSerializerOptions.Web);
        var store = new Store();
        store.Employees.AddRange(seed.Employees);
        store.ProjectTasks.AddRange(seed.ProjectTasks);
        store.PayrollReports.AddRange(seed.PayrollReports.Select(report => new ToSalaryDetailsDTO
        {
            SalaryReportId = report.Id,
            ReportName = report.Name,
            DateFrom = DateTime.Today.AddDays(-report.FromDaysAgo),
            DateEnd = DateTime.Today.AddDays(-report.EndDaysAgo)
        }));
        foreach (var seeded in seed.TimeRecords)
        {
            var record = new TimeRecord
            {
                Id = store.NextId(),
                Employee = seeded.Employee,
                Date = DateTime.Today.AddDays(-seeded.DaysAgo),
                NoCantinaOrder = seeded.NoCantinaOrder,
                IsCommitted = seeded.IsCommitted,
                IsUserTimeApproved = seeded.IsCommitted,
                IsApproved = seeded.IsApproved
            };
            string[] times = { seeded.Start, seeded.StartFirstCustomer, seeded.EndLastCustomer, seeded.Completed };
            for (var item = 0; item < 4; item++)
            {
                record.Times[item] = At(record.Date, ParseTimeOfDay(times[item]).Value);
            }
            store.TimeRecords.Add(record);
        }
        return store;
    }

    /// <summary>The date of a request: yyyy-MM-dd or a date and time as the client's culture wrote it; today when neither.</summary>
    public static DateTime ParseDate(string text) =>
        DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.Date : DateTime.Today;

    /// <summary>The time of day in a time, or a date and time, as the client's culture wrote it (24-hour or AM/PM).</summary>
    public static TimeSpan? ParseTimeOfDay(string text)
    {
        var match = TimeOfDay.Match(text ?? "");
        if (!match.Success)
        {
            return null;
        }
        var hour = int.Parse(match.Groups[1].Value);
        if (match.Groups[4].Success)
        {
            hour = hour % 12 + (char.ToUpperInvariant(match.Groups[4].Value[0]) == 'P' ? 12 : 0);
        }
        var second = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0;
        return new TimeSpan(hour, int.Parse(match.Groups[2].Value), second);
    }

    public static DateTimeOffset At(DateTime date, TimeSpan timeOfDay) => new(date.Date.Add(timeOfDay));

    public TimeRecord Record(string employee, int timeRecordId) =>
        TimeRecords.FirstOrDefault(record => record.Id == timeRecordId && record.Employee == employee);

    /// <summary>The employee's task that has started and not yet stopped, if any.</summary>
    public TaskTime RunningTask(string employee) => TaskTimes.FirstOrDefault(task => task.Employee == employee && task.Stopped == null);

    /// <summary>The records that a salary report type selects (see SallarySummary).</summary>
    public IEnumerable<TimeRecord> SalaryRecords(string employee, int salaryReportType, DateTime date, int salaryReportId)
    {
        var mine = TimeRecords.Where(record => record.Employee == employee);
        var report = PayrollReport(salaryReportId);
        return salaryReportType switch
        {
            2 => mine.Where(record => record.IsUserTimeApproved && !record.IsApproved),
            3 => mine.Where(record => record.IsApproved),
            4 => mine.Where(record => record.Date == date && record.Type == "standby"),
            5 => mine.Where(record => record.Date == date && record.Type == "emergency"),
            6 => mine.Where(record => record.Date == date && record.Type == "daily"),
            7 => mine.Where(record => record.IsApproved && report != null && record.Date >= report.DateFrom && record.Date <= report.DateEnd),
            _ => mine.Where(record => record.Date == date)
        };
    }

    /// <summary>The salary items of the records, each with its total; items without any are left out.</summary>
    public static List<SallarySummaryDTO> SalaryItems(IEnumerable<TimeRecord> selected)
    {
        var records = selected.ToList();
        decimal Hours(IEnumerable<TimeSpan> times) => Math.Round((decimal)times.Sum(time => time.TotalHours), 2);
        decimal HoursOf(string type) => Hours(records.Where(record => record.Type == type).Select(record => record.Hours));
        var items = new List<SallarySummaryDTO>
        {
            new() { SalaryItem = "Work hours", Total = HoursOf("daily") },
            new() { SalaryItem = "Standby hours", Total = HoursOf("standby") },
            new() { SalaryItem = "Emergency hours", Total = HoursOf("emergency") },
            new() { SalaryItem = "Mounting hours", Total = Hours(records.Select(record => record.MountingTime)) },
            new() { SalaryItem = "Dirt surcharge hours", Total = Hours(records.Select(record => record.DirtSurchargeTime)) },
            new() { SalaryItem = "Overnight hours", Total = Hours(records.Select(record => record.OvernightTime)) },
            new() { SalaryItem = "Days without cantina", Total = records.Count(record => !string.IsNullOrEmpty(record.NoCantinaOrder)) }
        };
        return items.Where(item => item.Total != 0).ToList();
    }

    /// <summary>The payroll report with that id; the newest for 0.</summary>
    public ToSalaryDetailsDTO PayrollReport(int salaryReportId) => salaryReportId == 0
        ? PayrollReports.MaxBy(report => report.DateEnd)
        : PayrollReports.FirstOrDefault(report => report.SalaryReportId == salaryReportId);
}
