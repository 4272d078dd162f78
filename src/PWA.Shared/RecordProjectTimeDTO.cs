/*
 * Plain data shapes for one day of project time: the list of tasks to choose from, plus the
 * customer, project, title, comments, start, stop and duration of one task; they hold no logic.
 */
namespace PWA.Shared
{
    /// <summary>
    /// The project page's day: the tasks to choose from and the task that runs, if any.
    /// </summary>
    public class RecordProjectTimeDTO
    {
        public DateTimeOffset DateActive { get; set; }
        public DateTimeOffset DatePrevious { get; set; }
        public DateTimeOffset DateNext { get; set; }
        public int WeekNumber { get; set; }
        /// <summary>
        /// Starts as an empty list, so a page can loop over it even when no tasks are set.
        /// </summary>
        public List<ProjectList> ProjectList { get; set; } = new List<ProjectList>();
        public int ProjectTaskId { get; set; }
        /// <summary>
        /// Not initialised, so it stays null until set; readers must check before use.
        /// </summary>
        public ProjectTaskTimeDTO ProjectTaskTimeDTO { get; set; }
        public string CurrentPage { get; set; }
        public string FormId { get; set; }
        public TimeSpan TimeRecordDetailsTime { get; set; }
    }

    public class ProjectList
    {
        public int ProjectTaskId { get; set; }
        public string CustomerName { get; set; }
        public string ProjectName { get; set; }
        public string TaskTitle { get; set; }
    }

    public class ProjectTaskTimeDTO
    {
        public string CustomerName { get; set; }
        public string ProjectName { get; set; }
        public string ProjectTaskTitle { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Nothing here derives DateStartedString from DateStarted; each is set on its own.
        /// </summary>
        public DateTimeOffset DateStarted { get; set; }
        public DateTimeOffset DateStopped { get; set; }
        public string DateStartedString { get; set; }
        public TimeSpan TaskTime { get; set; }
    }
}
