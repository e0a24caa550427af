namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// The user's authorization of a repository; while it is not given, the user signs in to the
    /// repository at SigninURL.
    /// </summary>
    public class AuthorizationResponse
    {
        public string AuthorizationId { get; set; }

        public string DestinationType { get; set; }

        public bool IsAuthorized { get; set; }

        public string SigninURL { get; set; }
    }
}
