namespace SelroVik.Services
{
    /// <summary>
    /// A push or local notification: its text, and the action it opens (ActionParameter holds the action's
    /// link).
    /// </summary>
    public class Notification
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Action { get; set; }

        public string ActionParameter { get; set; }
    }
}
