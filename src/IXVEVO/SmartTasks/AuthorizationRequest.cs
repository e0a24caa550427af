namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Asks to let Smart Tasks save to a cloud repository of the user's.
    /// </summary>
    public class AuthorizationRequest
    {
        public string Version { get; set; }

        public string DestinationType { get; set; }

        public string RedirectURI { get; set; }

        public bool ChangeSigninUser { get; set; }
    }
}
