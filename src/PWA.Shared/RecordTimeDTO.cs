/*
 * A flat data shape for one time record and the day around it, grouped as navigation and status,
 * the four day timestamps with their text forms, flags, absence, logged time and surcharge orders.
 * It holds no logic, so each field is only what the sender sets, and unset ones keep their type
 * defaults.
 */
namespace PWA.Shared
{
    /// <summary>
    /// One time record (daily registration, standby or emergency) as the pages and dialogs read and post it.
    /// </summary>
    public class RecordTimeDTO
    {
        public int TimeRecordId { get; set; }
        public DateTimeOffset DateActive { get; set; }
        public DateTimeOffset DatePrevious { get; set; }
        public DateTimeOffset DateNext { get; set; }
        public int WeekNumber { get; set; }
        public int DayNumber { get; set; }
        public int CurrentTimeRecordItemType { get; set; }
        public int UnapprovedRecordCount { get; set; }

        /// <summary>
        /// Each timestamp has a string twin below, and nothing in this class derives one from the
        /// other.
        /// </summary>
        public DateTimeOffset DateStart { get; set; }
        public DateTimeOffset DateStartFirstCustomer { get; set; }
        public DateTimeOffset DateEndLastCustomer { get; set; }
        public DateTimeOffset DateCompleted { get; set; }
        public string DateStartString { get; set; }
        public string DateStartFirstCustomerString { get; set; }
        public string DateEndLastCustomerString { get; set; }
        public string DateCompletedString { get; set; }

        /// <summary>
        /// Flags default to false, so a record read without them shows as not completed, approved
        /// or committed.
        /// </summary>
        public bool DayCompleted { get; set; }
        public bool IsNotTaskTimeCompleted { get; set; }
        public bool IsUserTimeApproved { get; set; }
        public bool IsCommitted { get; set; }
        public bool IsApproved { get; set; }
        public bool IsDateError { get; set; }
        public bool IsStandbyWeekSet { get; set; }

        public string CustomerName { get; set; }
        public string CurrentPage { get; set; }
        public string FormId { get; set; }

        public bool IsAbsence { get; set; }
        /// <summary>
        /// Stays 0 when no absence detail is set.
        /// </summary>
        public int AbsenceTimeRecordDetailId { get; set; }
        public string AbsenceType { get; set; }
        public string AbsenceTypeName { get; set; }
        public string AbsenceComment { get; set; }

        public TimeSpan TimeRecordDetailsTime { get; set; }
        public string TimeRecordDetailsTimeString { get; set; }
        public string TimeRecordDetailsComment { get; set; }

        /// <summary>
        /// Apart from NoCantinaOrder, each surcharge pairs an order string with a time and that
        /// time's text form; unset times stay TimeSpan.Zero.
        /// </summary>
        public string NoCantinaOrder { get; set; }
        public string MountingOrder { get; set; }
        public TimeSpan MountingTime { get; set; }
        public string MountingTimeString { get; set; }
        public string DirtSurchargeOrder { get; set; }
        public TimeSpan DirtSurchargeTime { get; set; }
        public string DirtSurchargeTimeString { get; set; }
        public string OvernightOrder { get; set; }
        public TimeSpan OvernightTime { get; set; }
        public string OvernightTimeString { get; set; }
    }
}
