/*
 * A flat row shape with a record's id, customer, four timestamps with their text forms and an
 * approval flag; no logic links the fields.
 */
namespace PWA.Shared
{
    /// <summary>
    /// One row of the standby or emergency list of a day.
    /// </summary>
    public class TimeRecordListDTO
    {
        public int TimeRecordId { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// DateTime here, unlike RecordTimeDTO's DateTimeOffset fields, so no offset travels with
        /// these times.
        /// </summary>
        public DateTime DateStart { get; set; }
        public DateTime DateStartFirstCustomer { get; set; }
        public DateTime DateEndLastCustomer { get; set; }
        public DateTime DateCompleted { get; set; }
        public string DateStartString { get; set; }
        public string DateStartFirstCustomerString { get; set; }
        public string DateEndLastCustomerString { get; set; }
        public string DateCompletedString { get; set; }
        public bool IsUserTimeApproved { get; set; }
    }
}
