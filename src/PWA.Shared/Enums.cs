/*
 * Name enums for months, counted from 1 to 12, and for weekdays.
 */
namespace PWA.Shared
{
    public enum MonthName
    {
        January = 1, February, March, April, May, June, July, August, September, October, November, December
    }

    public enum MonthNameAbbr
    {
        Jan = 1, Feb, Mar, Apr, May, Jun, Jul, Aug, Sep, Oct, Nov, Dec
    }

    public enum WeekDays
    {
        /// <summary>
        /// Starting at DayOfWeek.Sunday keeps each value equal to DayOfWeek's, so casts between the
        /// two match.
        /// </summary>
        Sunday = DayOfWeek.Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday
    }
}
