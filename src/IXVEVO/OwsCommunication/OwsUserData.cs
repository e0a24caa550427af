namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// The signed-in user's tokens, empty until a sign-in action gives them.
    /// </summary>
    public class OwsUserData
    {
        public string authz_access_token { get; set; }

        public string hpid_id_token { get; set; }
    }
}
