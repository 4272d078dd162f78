namespace PWA.Shared
{
    public class SalaryDTO
    {
        public DateTime DateRequest { get; set; }
    }

    public class TimeRecordMonthDTO
    {
        public DateTime DateNow { get; set; }
        public int MonthPrev { get; set; }
        public int YearPrev { get; set; }
        public int MonthNext { get; set; }
        public int YearNext { get; set; }
    }

    /// <summary>
    /// One day of the monthly overview.
    /// </summary>
    public class TimeRecordListMonthDTO
    {
        public DateTime DateWorked { get; set; }
        public int DayNumber { get; set; }
        public int WeekNumber { get; set; }
        public int TimeRecordId { get; set; }
        public bool IsApproved { get; set; }
        public bool IsCommitted { get; set; }
        public bool IsStandbyWeek { get; set; }
    }

    /// <summary>
    /// A payroll report: its name and period.
    /// </summary>
    public class ToSalaryDetailsDTO
    {
        public int SalaryReportId { get; set; }
        public string ReportName { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateEnd { get; set; }
    }

    public class EmployeeDTO
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// One row of the salary summary: a salary item and its total.
    /// </summary>
    public class SallarySummaryDTO
    {
        public string SalaryItem { get; set; }
        public decimal Total { get; set; }
    }
}
