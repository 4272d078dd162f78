namespace PWA.Client
{
    /// <summary>
    /// Lets one component tell the pages that listen that a key has a new value.
    /// </summary>
    public class NotifierService
    {
        public event Func<string, int, Task> Notify;
    }
}
