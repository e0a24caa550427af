namespace IXVEVO.Jarvis.Storage.Credentials
{
    /// <summary>
    /// A stored credential: the name it is kept under and its secret value (e.g. a bearer token).
    /// </summary>
    public class UserCredential
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
